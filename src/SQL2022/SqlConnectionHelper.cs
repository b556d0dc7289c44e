/*
 * Builds connection strings that require encryption, and checks that a connection string really
 * gives an encrypted session. The tester opens a connection, asks the server for the current
 * session's encryption flag, and turns any failure into false instead of throwing.
 */
using System;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace SQLExpr.De.BradeFen.SQLExpr2019.Forms.SQL2022
{
    public static class SqlConnectionHelper
    {
        public static string CreateEncryptedConnectionString(
        string serverName,
        string instanceName,
        string database,
        string userId,
        string password,
        bool trustServerCertificate = false)
        {
            // With no instance name the data source is the server alone; server db1 with instance
            // SQLEXPRESS gives db1\SQLEXPRESS.
            var builder = new SqlConnectionStringBuilder()
            {
                DataSource = string.IsNullOrEmpty(instanceName)
                    ? serverName
                    : $@"{serverName}\{instanceName}",
                InitialCatalog = database,
                UserID = userId,
                Password = password,
                Encrypt = true,
                TrustServerCertificate = trustServerCertificate,
                MultipleActiveResultSets = true,
                ApplicationName = "SqlServerInstaller"
            };

            return builder.ConnectionString;
        }

        public static async Task<bool> TestConnectionAsync(string connectionString)
        {
            try
            {
                using (var connection = new SqlConnection(connectionString))
                {
                    await connection.OpenAsync();
                    // Verbindung ist verschlüsselt, wenn SSL/TLS verwendet wird
                    using (var cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = "SELECT encrypt_option FROM sys.dm_exec_connections WHERE session_id = @@SPID";
                        var result = await cmd.ExecuteScalarAsync();
                        // A null result, or any value other than TRUE, counts as unencrypted; the
                        // throw is caught below, so callers only get false.
                        if (result?.ToString() != "TRUE")
                            throw new Exception("Verbindung ist nicht verschlüsselt!");
                    }
                    return true;
                }
            }
            catch
            {
                // Open errors, query errors and missing encryption all end here, so the caller
                // cannot tell them apart.
                return false;
            }
        }
    }
}
