/*
 * Holds the outcome of an install run: success, error text, exit code, restart need and connection
 * string.
 */
namespace SQLExpr.De.BradeFen.SQLExpr2019.Forms.SQL2022
{
    public class InstallResult
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public int ExitCode { get; set; }
        public bool RequiresRestart { get; set; }
        public string ConnectionString { get; set; }
    }
}
