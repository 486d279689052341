/*
 * Runs a shell command through cmd.exe with /C and returns what it wrote to standard output as one
 * string. The one-argument overload waits up to 60 seconds. The process is always closed
 * afterwards. Any failure to start or read is swallowed, so the caller gets an empty string.
 */
using System;
using System.Diagnostics;

namespace PDFConverter
{
    class DosCommandOutput
    {
        public static string Execute(String dosCommand)
        {
            return Execute(dosCommand, 60000);
        }

        /**
        *  功能：执行指定的命令，并在milliseconds时间后终止命令, 并返回异常
        *  dosCommand:执行的命令
        *  milliseconds:等待的时间，0表示无限等待
        */
        public static string Execute(String dosCommand, int milliseconds)
        {
            String output = "";
            // A null or empty command skips starting a process and returns "".
            if (dosCommand != null && "" != dosCommand)
            {
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = "cmd.exe";
                startInfo.Arguments = "/C " + dosCommand;
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardInput = false;
                startInfo.RedirectStandardOutput = true;
                startInfo.CreateNoWindow = true;
                process.StartInfo = startInfo;
                try
                {
                    if (process.Start())
                    {
                        if (milliseconds == 0)
                            process.WaitForExit();
                        else
                            process.WaitForExit(milliseconds);

                        // Output is read only after the wait returns, whether the process ended or
                        // the wait timed out.
                        output = process.StandardOutput.ReadToEnd();
                    }
                }
                catch
                {
                }
                finally
                {
                    if (process != null)
                        process.Close();
                }
            }
            return output;
        }
    }
}
