/*
 * Starts the console tool's exe as a child process from the ConsoleTool folder under the test
 * output, with the temp folder as its working directory. The report descriptor and the log are
 * then looked for under ToolDir, so the tests show where they are placed regardless of the current
 * directory. One test checks the JSON descriptor and the log line for a small PDF. The other
 * checks that no argument, or a path to a missing file, adds no entry anywhere under the tool
 * folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PDFConverter.Tests
{
    // The console tool runs as a person starts it: its exe in its own folder, the file as argument.
    public class ConsoleToolTests
    {
        /// <summary>
        /// BaseDirectory is the test output folder, and the tool's files are expected in its
        /// ConsoleTool subfolder.
        /// </summary>
        private static readonly string ToolDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConsoleTool");

        // The tool's Md5Helper.GetMD5: MD5 of the default code page's bytes, lowercase hex. Computed here because a type
        // of the tool would load the WPF program's PDFConverter.dll instead (assembly names ignore case).
        private static string Md5Of(string s)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                // "x2" gives two lowercase hex digits per byte, so the 16-byte hash becomes the
                // 32-character id used as the .dat file name.
                return string.Concat(md5.ComputeHash(System.Text.Encoding.Default.GetBytes(s)).Select(b => b.ToString("x2")));
            }
        }

        private static void RunTool(params string[] args)
        {
            var exe = Path.Combine(ToolDir, "PdfConverter.exe");
            // Each argument is quoted, so a path with spaces, like the test's " report.pdf" name,
            // stays a single argument.
            var quoted = string.Join(" ", args.Select(a => "\"" + a + "\""));
            // Under Mono the exe can't be started directly, so mono is started instead with the
            // quoted exe path as its first argument.
            var onMono = Type.GetType("Mono.Runtime") != null;
            var info = new ProcessStartInfo(onMono ? "mono" : exe, onMono ? "\"" + exe + "\" " + quoted : quoted)
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                WorkingDirectory = Path.GetTempPath(),
            };
            // This makes Mono ignore case and backslash differences in paths; other runtimes don't
            // read the variable.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(info))
            {
                // Reading stderr to the end before waiting avoids a hang if the tool fills the
                // pipe buffer.
                var errors = process.StandardError.ReadToEnd();
                process.WaitForExit(120000);
                Assert.True(process.ExitCode == 0, errors);
            }
        }

        [Fact]
        public void WritesTheReportDescriptorOfAFinishedPdf()
        {
            // A unique name containing a space, to check both the quoting and that the id is taken
            // from the exact path.
            var pdf = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + " report.pdf");
            // Only a header and an end marker, which is enough for the tool to log the file as OK.
            File.WriteAllText(pdf, "%PDF-1.4\n%%EOF\n");
            try
            {
                RunTool(pdf);

                var id = Md5Of(pdf);
                var dat = Path.Combine(ToolDir, "reportMessage", id + ".dat");
                var json = JObject.Parse(File.ReadAllText(dat));
                Assert.Equal(id, (string)json["FileId"]);
                Assert.Equal(Path.GetFileName(pdf), (string)json["FileName"]);
                Assert.Equal(pdf, (string)json["FilePath"]);
                // CreateDay is the file's creation date as a yyyyMMdd number read as an int.
                Assert.Equal(int.Parse(File.GetCreationTime(pdf).ToString("yyyyMMdd")), (int)json["CreateDay"]);
                Assert.Contains(pdf + " >> OK", File.ReadAllText(Path.Combine(ToolDir, "pdfConverter_" + DateTime.Now.ToString("yyyyMMdd") + ".log")));
            }
            finally
            {
                File.Delete(pdf);
            }
        }

        [Fact]
        public void NoArgumentOrAMissingFileWritesNothing()
        {
            // Every file and folder under ToolDir is counted, so any report, log or folder made by
            // the two runs changes the total.
            var before = Directory.GetFileSystemEntries(ToolDir, "*", SearchOption.AllDirectories).Length;
            var missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");

            RunTool();
            RunTool(missing);

            Assert.Equal(before, Directory.GetFileSystemEntries(ToolDir, "*", SearchOption.AllDirectories).Length);
            // This also checks that no descriptor was written under the id that the missing path
            // would have had.
            Assert.False(File.Exists(Path.Combine(ToolDir, "reportMessage", Md5Of(missing) + ".dat")));
        }
    }
}
