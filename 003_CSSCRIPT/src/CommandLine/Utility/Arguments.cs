using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace CommandLine.Utility
{
    //
    // Parses command line arguments of the forms -name value, --name=value, /name:value
    //
    public class Arguments
    {
        private StringDictionary Parameters;

        public Arguments(string[] Args)
        {
            Parameters = new StringDictionary();
            // The split is capped at three parts. "/file=my.cs" gives ["", "file", "my.cs"],
            // "/silent" gives ["", "silent"], and a bare "my.cs" gives ["my.cs"]. Only the first =
            // or : separates, so "/a=b:c" keeps "b:c" as the value.
            Regex splitter = new Regex(@"^-{1,2}|^/|=|:", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            // Strips one optional quote at each end, so 'a b' becomes a b.
            Regex quoteRemover = new Regex(@"^['""]?(.*?)['""]?$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            string parameter = null;
            string[] parts;

            foreach (string arg in Args)
            {
                parts = splitter.Split(arg, 3);
                // After a switch, an argument that does not start with a switch prefix is its value.
                if (parameter != null && parts[0].Length > 0)
                {
                    parts = new string[] { arg };
                }
                switch (parts.Length)
                {
                    case 1:
                        // a value for the pending parameter
                        if (parameter != null)
                        {
                            // The first value given for a name wins, and later duplicates are
                            // dropped.
                            if (!Parameters.ContainsKey(parameter))
                            {
                                parts[0] = quoteRemover.Replace(parts[0], "$1");
                                Parameters.Add(parameter, parts[0]);
                            }
                            parameter = null;
                        }
                        break;

                    case 2:
                        // a parameter without value
                        if (parameter != null && !Parameters.ContainsKey(parameter))
                        {
                            Parameters.Add(parameter, "true");
                        }
                        parameter = parts[1];
                        break;

                    case 3:
                        // a parameter with its value
                        if (parameter != null && !Parameters.ContainsKey(parameter))
                        {
                            Parameters.Add(parameter, "true");
                        }
                        parameter = parts[1];
                        if (!Parameters.ContainsKey(parameter))
                        {
                            parts[2] = quoteRemover.Replace(parts[2], "$1");
                            Parameters.Add(parameter, parts[2]);
                        }
                        parameter = null;
                        break;
                }
            }

            // A switch still pending at the end is a flag and reads as "true".
            if (parameter != null && !Parameters.ContainsKey(parameter))
            {
                Parameters.Add(parameter, "true");
            }
        }

        /// <summary>
        /// StringDictionary keys are case-insensitive, and the indexer returns null for a name
        /// never given.
        /// </summary>
        public string this[string Param]
        {
            get { return Parameters[Param]; }
        }
    }
}
