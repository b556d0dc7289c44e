/*
 * Runs two PowerShell scripts named by the first two arguments, one after the other, and takes any
 * non-zero exit code as a failed install. On failure it shows HotlineForm with both codes. On
 * success it builds an encrypted connection string from arguments three to seven and opens a test
 * connection. The log is cleared before anything else, because whether clearing works decides
 * whether later Logger.Log calls write at all. The result is logged with the password removed, and
 * Main returns 0 only when the test connection opened.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using SQLExpr.De.BradeFen.SQLExpr2019.Forms.SQL2022;

namespace SQLExpr.De.BradeFen.SQLExpr2019.Forms
{
    static class Program
    {
        /// <summary>
        /// SQLExpr.exe SQL-Server-Skript.ps1 SSMS-Skript.ps1 Server Instanz Datenbank Benutzer Passwort
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // The flag is set before ClearLog so that clearing can be tried; if clearing throws,
            // the flag goes false and later Log calls write nothing.
            Logger.isDirectoryWritable = true;
            try
            {
                Logger.ClearLog();
            }
            catch (Exception)
            {
                Logger.isDirectoryWritable = false;
            }

            // The second script runs even when the first fails. Both codes are needed, because
            // HotlineForm shows each one on its own.
            int sqlServerExitCode = new Executer().ExecPowershellSkript(args[0]);
            int ssmsExitCode = new Executer().ExecPowershellSkript(args[1]);
            InstallResult result = new InstallResult();
            if (sqlServerExitCode != 0 || ssmsExitCode != 0)
            {
                // The SQL Server code wins when both fail: codes 3 and 7 report 3, while codes 0
                // and 5 report 5.
                result.ExitCode = sqlServerExitCode != 0 ? sqlServerExitCode : ssmsExitCode;
                result.ErrorMessage = $"Installation fehlgeschlagen, Exit Code: {result.ExitCode}";
                // Application.Run blocks until the form closes. Success is still false, so Main
                // returns 1.
                Application.Run(new HotlineForm(sqlServerExitCode, ssmsExitCode));
            }
            else
            {
                result.ConnectionString = SqlConnectionHelper.CreateEncryptedConnectionString(args[2], args[3], args[4], args[5], args[6], true);
                result.Success = SqlConnectionHelper.TestConnectionAsync(result.ConnectionString).GetAwaiter().GetResult();
                if (!result.Success)
                {
                    result.ErrorMessage = "Die verschlüsselte Verbindung zum SQL Server konnte nicht geöffnet werden.";
                }
            }

            // On the failure path ConnectionString is null; the empty-string fallback gives an
            // empty builder, so removing the key and logging still work.
            var ohnePasswort = new SqlConnectionStringBuilder(result.ConnectionString ?? string.Empty);
            ohnePasswort.Remove("Password");
            Logger.Log($"Ergebnis: Success: {result.Success}, ExitCode: {result.ExitCode}, ErrorMessage: {result.ErrorMessage}, ConnectionString: {ohnePasswort.ConnectionString}");
            return result.Success ? 0 : 1;
        }
    }
}
