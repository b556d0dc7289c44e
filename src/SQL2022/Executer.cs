/*
 * Runs a PowerShell script file in a hidden, non-interactive process, waits for it to end, logs
 * its exit code with its captured output and error text, and returns that exit code, or -1 when
 * any step throws.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SQLExpr.De.BradeFen.SQLExpr2019.Forms.SQL2022
{
    class Executer
    {
        public Executer()
        { }

        public int ExecPowershellSkript(string skriptPathAndFilename)
        {
            try
            {
                ProcessStartInfo start = new ProcessStartInfo
                {
                    FileName = "powershell.exe",
                    Arguments = $"-ExecutionPolicy Bypass -NoProfile -NonInteractive -WindowStyle Hidden -File \"{skriptPathAndFilename}\"",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Verb = "runas"
                };

                using (Process process = Process.Start(start))
                {
                    // Stderr is read asynchronously while stdout is drained synchronously, so
                    // neither full pipe can block the child while the other is read.
                    Task<string> errorTask = process.StandardError.ReadToEndAsync();
                    string output = process.StandardOutput.ReadToEnd();
                    string error = errorTask.Result;

                    process.WaitForExit();

                    int exitCode = process.ExitCode;

                    Logger.Log($"Ausführung abgeschlossen.\n\nExitCode: {exitCode}\n\nOutput:\n{output}\n\nFehler:\n{error}");
                    return exitCode;
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"Fehler beim Ausführen des Powershell '{skriptPathAndFilename}' Skriptes:\n{ex.ToString()}");
                // This -1 can't be told apart from a script that itself exits with -1.
                return -1;
            }
        }
    }
}
