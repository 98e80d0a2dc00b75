using CommandLine.Utility;
using PaxScript.Net;

namespace CSSCRIPT
{
    class Program
    {
        const bool   fDefaultWarnings = false;
        const bool   fDefaultErrors = true;
        const bool   fDefaultSilent = false;
        const string sDefaultFileName = "test.cs";
        private static bool Warnings = fDefaultWarnings;
        private static bool Errors = fDefaultErrors;
        private static bool Silent = fDefaultSilent;

        /// <summary>
        /// Returns fDefault only when the switch is absent. Any other value, compared
        /// case-sensitively with sText, gives false: a bare "/warnings" is stored as "true", which
        /// is not "yes".
        /// </summary>
        static bool CheckArg(string[] sInArgs, string sArg, string sText, bool fDefault)
        {
            Arguments  arguments = new Arguments(sInArgs);
            
            if (arguments[sArg] == null) return fDefault;
            else if (arguments[sArg] == sText) return true;
            else return false;

        }
        private static string GetParams(string[] sInArgs, string sDefault)
        {
            Arguments arguments = new Arguments(sInArgs);

            if (arguments["params"] == null) return sDefault;
            else return arguments["params"];

        }
        /// <summary>
        /// Returns an empty string, not null, when /params is absent.
        /// </summary>
        private static string GetParams(string[] sInArgs)
        {
            Arguments arguments = new Arguments(sInArgs);

            if (arguments["params"] == null) return "";
            else return arguments["params"];

        }

        private static string GetLogFile(string[] sInArgs)
        {
            Arguments arguments = new Arguments(sInArgs);

            if (arguments["logfile"] == null) return "";
            else return arguments["logfile"];

        }
        private static string GetLogFile(string[] sInArgs, string sDefault)
        {
            Arguments arguments = new Arguments(sInArgs);

            if (arguments["logfile"] == null) return sDefault;
            else return arguments["logfile"];

        }
        private static string GetFileName(string[] sInArgs, string sDefault)
        {
            Arguments arguments = new Arguments(sInArgs);

            if (arguments["file"] == null) return sDefault;
            else return arguments["file"];

        }
        
        static void Main(string[] args)
        {

            ScriptRunner sr = new ScriptRunner();

 
            // Help is checked before any setting is applied, so a help run shows only the message
            // box and logs nothing.
            if (IsHelpRequested(args))
            {
                sr.ShowHelp("/file=<filename> script file to execute (default=test.cs), example: /file=my.cs\r\n"+
                            "/errors=<yes|no>, displays errors (default=yes)\r\n" +
                            "/warnings=<yes|no>, displays warnings (default=no)\r\n" +
                            "/silent=<yes|no> yes=display errors/warnings to screen or file (default=no)");
                return;
            }

            Warnings = CheckArg(args, "warnings", "yes", fDefaultWarnings);
            Errors = CheckArg(args, "errors", "yes", fDefaultErrors);
            Silent = CheckArg(args, "silent", "yes", fDefaultSilent);

            sr.Params = GetParams(args);
            // Logging is always on: without /logfile the log goes to scscript.log in the current
            // directory.
            sr.LogFile = GetLogFile(args, "scscript.log");
            sr.Name = GetFileName(args, sDefaultFileName);
            sr.ShowErrors = Errors;
            sr.ShowWarnings = Warnings;
            sr.Silent = Silent;

            // LogFile is assigned above before this first Log call, because Log writes straight to
            // that path.
            sr.Log("CSSCRIPT: Start...");
            sr.Log("CSSCRIPT: filename = " + sr.Name);
            sr.Execute();
            sr.Log("CSSCRIPT: ...Stop");

        }


        /// <summary>
        /// Returns true when the command line contains either
        /// "help" or "?"
        /// </summary>
        private static bool IsHelpRequested(string[] sInArgs)
        {
            Arguments arguments = new Arguments(sInArgs);

            if (arguments["help"] != null) return true;
            if (arguments["?"] != null) return true;
            return false;
        }
    }
}
