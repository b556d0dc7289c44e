using System;
using System.Data.SqlClient;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using SQLExpr.De.BradeFen.SQLExpr2019.Forms;
using SQLExpr.De.BradeFen.SQLExpr2019.Forms.SQL2022;
using Xunit;

public class ExecuterTests
{
    [Fact]
    public void ReturnsTheScriptsExitCodeAndLogsItsOutput()
    {
        string script = Path.Combine(Path.GetTempPath(), "exit3.ps1");
        // The script prints a line and exits with 3; both the returned code and the logged output
        // are checked.
        File.WriteAllText(script, "Write-Output 'Skript laeuft'\nexit 3\n");
        Logger.isDirectoryWritable = true;
        Logger.ClearLog();
        Assert.Equal(3, new Executer().ExecPowershellSkript(script));
        Assert.Contains("Skript laeuft", File.ReadAllText(Path.Combine(Application.StartupPath, "Log.txt")));
    }

    [Fact]
    public void ReturnsMinusOneWhenPowershellCannotStart()
    {
        string path = Environment.GetEnvironmentVariable("PATH");
        // With PATH pointing only at the temp folder, PowerShell cannot be found, and -1 is
        // expected. The finally block restores PATH even if the assertion fails.
        Environment.SetEnvironmentVariable("PATH", Path.GetTempPath());
        try
        {
            Assert.Equal(-1, new Executer().ExecPowershellSkript("egal.ps1"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }
}

// Needs the SQL Server stand-in that .ci/run starts: stubs/SqlServer <port> sa Stand-in-Passwort-1.
public class SqlConnectionHelperTests
{
    internal const string Password = "Stand-in-Passwort-1";

    [Fact]
    public void CreateEncryptedConnectionStringNamesTheInstance()
    {
        // An empty instance gives the bare server name, while a named one gives server\instance.
        // The last argument decides TrustServerCertificate, and Encrypt is set either way.
        var standard = new SqlConnectionStringBuilder(SqlConnectionHelper.CreateEncryptedConnectionString("srv", "", "db", "u", "p", false));
        var named = new SqlConnectionStringBuilder(SqlConnectionHelper.CreateEncryptedConnectionString("srv", "SQLEXPRESS", "db", "u", "p", true));
        Assert.Equal("srv", standard.DataSource);
        Assert.Equal(@"srv\SQLEXPRESS", named.DataSource);
        Assert.True(standard.Encrypt && named.Encrypt);
        Assert.False(standard.TrustServerCertificate);
        Assert.True(named.TrustServerCertificate);
    }

    [Theory]
    [InlineData(Password, true)]
    [InlineData("falsch", false)]
    public async Task TestConnectionAsyncOpensOnlyAValidLogin(string password, bool opens)
    {
        // User sa and the password must match the ones the server process was started with. A
        // wrong password must yield false rather than throw.
        string connection = SqlConnectionHelper.CreateEncryptedConnectionString("127.0.0.1", "SQLEXPRESS", "master", "sa", password, true);
        Assert.Equal(opens, await SqlConnectionHelper.TestConnectionAsync(connection));
    }
}

public class ProgramTests
{
    [Fact]
    public void MainInstallsConnectsAndLogsTheResultWithoutThePassword()
    {
        string script = Path.Combine(Path.GetTempPath(), "exit0.ps1");
        File.WriteAllText(script, "exit 0\n");
        string[] args = { script, script, "127.0.0.1", "SQLEXPRESS", "master", "sa", SqlConnectionHelperTests.Password };
        // Main takes one string[] parameter, so the arguments are wrapped in an object[]. Both
        // scripts exit 0, which sends Main down the connection branch; the boxed 0 means the
        // connection opened.
        Assert.Equal(0, typeof(Logger).Assembly.EntryPoint.Invoke(null, new object[] { args }));
        string log = File.ReadAllText(Path.Combine(Application.StartupPath, "Log.txt"));
        Assert.Contains("Success: True", log);
        // This shows that the password key was stripped from the connection string before the
        // result line was logged.
        Assert.DoesNotContain(SqlConnectionHelperTests.Password, log);
    }
}
