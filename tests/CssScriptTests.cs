/*
 * Runs CSSCRIPT.exe under mono as a child process, one script at a time, and checks what it prints
 * and the files it leaves; PcdDataConverter and Arguments are also called directly. Run writes the
 * script as s.cs into a folder unique to the test instance. It then starts the program whose
 * assembly holds PcdDataConverter, passing /file=s.cs and any extra arguments, and returns
 * standard output followed by standard error. FileIn reads what a run left in that folder, so a
 * test can run several times and inspect the cache, log and error files between runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using CommandLine.Utility;
using CSSCRIPT;
using Xunit;

namespace Tests
{
    /// <summary>CSSCRIPT.exe run with mono in a fresh folder, as a user starts it.</summary>
    public class CssScriptTests
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "css-" + Guid.NewGuid().ToString("N"));

        string Run(string script, params string[] args)
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "s.cs"), script);
            // CodeBase is a file URI, and LocalPath turns it back into a path. The quotes keep a
            // path with spaces as one argument.
            var info = new ProcessStartInfo("mono", "\"" + new Uri(typeof(PcdDataConverter).Assembly.CodeBase).LocalPath + "\" /file=s.cs " + string.Join(" ", args))
            { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var p = Process.Start(info))
            {
                // Both streams are read to their end before WaitForExit, so the returned text is
                // complete once the process has closed them.
                string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        string FileIn(string name) => File.ReadAllText(Path.Combine(dir, name));

        [Fact]
        public void RunsScriptWithHostObjectsParamsAndLog()
        {
            string output = Run("class S { static void Main() { System.Console.WriteLine(PcdDataConverter.ToPCDStringFromIP(TorderiaSystem.CommandLine, 4) + \" \" + (TorderiaSystem.PhysicalMemoryTotal > 0)); } }",
                "/params=10.0.0.200", "/logfile=run.log");
            Assert.Contains("C800000A True", output);
            Assert.Contains("CSSCRIPT: filename = s.cs", FileIn("run.log"));
            Assert.Contains("CSSCRIPT: ...Stop", FileIn("run.log"));
        }

        [Fact]
        public void CompiledCacheIsWrittenReusedAndRenewedOnEdit()
        {
            const string script = "//css_compiled true;\nclass S { static void Main() { System.Console.WriteLine(\"one\"); } }";
            Assert.Contains("Saving compiled module", Run(script));
            byte[] bin = File.ReadAllBytes(Path.Combine(dir, "s.cs.bin"));
            // The cache file starts with the 16-byte MD5 hash of the source it was built from.
            Assert.Equal(System.Security.Cryptography.MD5.Create().ComputeHash(File.ReadAllBytes(Path.Combine(dir, "s.cs"))), bin.Take(16));
            string again = Run(script);
            Assert.Contains("Loading compiled module", again);
            Assert.Contains("one", again);
            // Hashes that differ only in a byte that isn't valid text must still differ.
            int i = Enumerable.Range(0, 16).First(k => bin[k] >= 0x80 && bin[k] < 0xC0 && (k == 0 || bin[k - 1] < 0x80));
            bin[i] ^= 1;
            File.WriteAllBytes(Path.Combine(dir, "s.cs.bin"), bin);
            // The stored hash no longer matches, so the run must compile and save again rather
            // than load the cache.
            Assert.Contains("Saving compiled module", Run(script));
            // Changing the source changes its hash, so the cache is passed over and the new text
            // runs.
            string edited = Run(script.Replace("one", "two"));
            Assert.Contains("Compiling", edited);
            Assert.Contains("two", edited);
        }

        [Fact]
        public void SilentRunWritesErrorAndWarningFiles()
        {
            // /silent=yes sends the failures to files instead of the screen. The script also names
            // an assembly that does not exist.
            Run("//css_reference NoSuchAssembly;\nclass S { static void Main() {\nint x = \"a\"; } }", "/silent=yes");
            string errors = FileIn("csscript_errors.txt");
            Assert.Contains("File Name: s.cs", errors);
            // CS0029 is the compiler's error for assigning a string to an int, which stands on the
            // script's third line.
            Assert.Contains("CS0029", errors);
            Assert.Contains("Line #: 3", errors);
            Run("class S { static void Main() { int unused; throw new System.InvalidOperationException(\"boom\"); } }", "/silent=yes", "/warnings=yes");
            Assert.Contains("boom", FileIn("csscript_errors.txt"));
            // The call stack follows its label after a CR LF line break.
            Assert.Contains("CallStack:\r\nS.Main", FileIn("csscript_errors.txt"));
            // CS0168 flags the declared but unused local, and /warnings=yes makes the run write it
            // to csscript_warnings.txt.
            Assert.Contains("CS0168", FileIn("csscript_warnings.txt"));
        }

        [Fact]
        public void HostEventsReachTheScriptsHandlers()
        {
            // S calls Load and KeyDown without a class name, though only H declares them. The
            // output shows that both handlers ran with the arguments S passed.
            string output = Run("using System; using System.Windows.Forms;\n" +
                "class S { static void Main() { Load(null, EventArgs.Empty); KeyDown(null, new KeyEventArgs(Keys.F5)); } }\n" +
                "class H { static void Load(object s, EventArgs e) { Console.WriteLine(\"loaded\"); }\n" +
                "static void KeyDown(object s, KeyEventArgs e) { Console.WriteLine(\"key \" + e.KeyCode); } }");
            Assert.Contains("loaded", output);
            Assert.Contains("key F5", output);
        }

        [Fact]
        public void PcdDataConverterRoundTrips()
        {
            var c = new PcdDataConverter();
            Assert.Equal("C801A8C0", c.ToPCDStringFromIP("192.168.1.200", 4));
            Assert.Equal("192.168.1.200", c.ToIPAddressString("C801A8C0"));
            // AB becomes its ASCII codes 41 42, padded with zeros to 8 hex digits.
            Assert.Equal("41420000", c.ToPCDString("AB", 8));
            Assert.Equal("AB", c.ToString("4142"));
            // Bytes 0A 00 00 01 read in little-endian order give 0x0100000A, which is 16777226.
            Assert.Equal(16777226, c.ToInt32("0A000001"));
            // Only the first byte, FF, is read, giving 255.
            Assert.Equal(255, c.ToInt8("FF00"));
            // The pcditem with id 3 and size 2 has its content 0000 replaced by 0A0B, and the text
            // around it is kept.
            Assert.Equal("x<pcditem id=\"3\" size=\"2\">0A0B</pcditem>", c.UpdateXmlStringItem("x<pcditem id=\"3\" size=\"2\">0000</pcditem>", 3, 2, "0000", "0A0B"));
        }

        [Fact]
        public void ArgumentsParsesEachForm()
        {
            // The arguments cover /key=value, -flag, --key followed by a quoted value whose quotes
            // are stripped, /key:value whose value keeps its '=', and a repeated /file where the
            // first value stays. Lookups ignore case, flags without a value read as "true", and an
            // absent key gives null.
            var a = new Arguments(new[] { "/file=a.cs", "-silent", "--logfile", "'my log'", "/params:x=y", "/file=b.cs", "/warnings", "-dir", @"C:\scripts" });
            Assert.Equal("a.cs", a["FILE"]);
            Assert.Equal("true", a["silent"]);
            Assert.Equal("my log", a["logfile"]);
            Assert.Equal("x=y", a["params"]);
            Assert.Equal("true", a["warnings"]);
            Assert.Equal(@"C:\scripts", a["dir"]);
            Assert.Null(a["help"]);
        }
    }
}
