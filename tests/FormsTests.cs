/*
 * Checks three things. HotlineForm's labels and OK button react to the two exit codes, Logger
 * writes to and empties Log.txt under the startup folder, and InstallHelper's small helpers behave
 * as expected. Tests that touch Logger set isDirectoryWritable themselves before clearing, because
 * that static flag is shared by every test.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using SQLExpr.De.BradeFen.SQLExpr2019.Forms;
using Xunit;

// Logger and the start share Log.txt in the startup folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class HotlineFormTests
{
    /// <summary>
    /// The search includes nested containers; indexing [0] throws if no control has that name,
    /// which fails the test.
    /// </summary>
    private static string LabelText(Form form, string name) => form.Controls.Find(name, true)[0].Text;

    [Fact]
    public void BothExitCodesNonZeroShowBothCodes()
    {
        using (var form = new HotlineForm(3, 7))
        {
            Assert.EndsWith("Exit Code: 3", LabelText(form, "lcSqlServerExitCode"));
            Assert.EndsWith("Exit Code: 7", LabelText(form, "lcSsmsExitCode"));
        }
    }

    [Fact]
    public void OnlyTheFailedStepShowsItsCode()
    {
        using (var form = new HotlineForm(0, 5))
        {
            // A step whose code is 0 keeps the bare title with no number appended, as the (0, 5)
            // case shows.
            Assert.Equal("SQL Server - Exit Code", LabelText(form, "lcSqlServerExitCode"));
            Assert.EndsWith("Exit Code: 5", LabelText(form, "lcSsmsExitCode"));
        }
    }

    [Fact]
    public void OkClosesTheDialog()
    {
        // The form is not in a using block, because pressing OK is expected to close it, and
        // closing a form shown with Show disposes it.
        var form = new HotlineForm(1, 0);
        form.Show();
        ((Button)form.Controls.Find("btnOK", true)[0]).PerformClick();
        Assert.True(form.IsDisposed);
    }
}

public class LoggerTests
{
    [Fact]
    public void LogAppendsOnlyWhileWritableAndClearLogEmpties()
    {
        string log = Path.Combine(Application.StartupPath, "Log.txt");
        Logger.isDirectoryWritable = true;
        Logger.ClearLog();
        Logger.Log("erster Eintrag");
        Logger.isDirectoryWritable = false;
        // With the flag off this call must add nothing, so the file holds only the three lines of
        // the first entry: header, message and separator.
        Logger.Log("nicht geschrieben");
        string[] lines = File.ReadAllLines(log);
        Assert.Equal(3, lines.Length);
        Assert.StartsWith("Logged on ", lines[0]);
        Assert.Contains(" at: ", lines[0]);
        Assert.Equal("Message: erster Eintrag", lines[1]);
        Assert.Equal("---------------------", lines[2]);
        // The flag is turned back on before clearing, so the file is actually emptied and the flag
        // is left on for the other tests.
        Logger.isDirectoryWritable = true;
        Logger.ClearLog();
        Assert.Equal("", File.ReadAllText(log));
    }
}

public class InstallHelperTests
{
    [Fact]
    public void IsNullOrEmpty()
    {
        Assert.True(InstallHelper.IsNullOrEmpty(null));
        Assert.True(InstallHelper.IsNullOrEmpty(""));
        Assert.False(InstallHelper.IsNullOrEmpty(" "));
    }

    [Fact]
    public void SafeInvokeRunsTheActionOnTheControlsThread()
    {
        using (var control = new Control())
        {
            // Creating the control gives it a window handle, which Invoke needs to marshal calls
            // to this thread.
            control.CreateControl();
            int uiThread = Thread.CurrentThread.ManagedThreadId, ranOn = 0;
            Task other = Task.Run(() => InstallHelper.SafeInvoke(control, () => ranOn = Thread.CurrentThread.ManagedThreadId));
            // This test thread owns the control, so it pumps messages instead of waiting on the
            // task; a blocking Wait would deadlock while the marshalled call waits for this
            // thread.
            while (!other.IsCompleted)
            {
                Application.DoEvents();
            }
            Assert.Equal(uiThread, ranOn);
            bool ran = false;
            // Called from the owning thread, the action has run by the time SafeInvoke returns.
            InstallHelper.SafeInvoke(control, () => ran = true);
            Assert.True(ran);
        }
    }

    [Fact]
    public void ResourceExistsIsFalseForANameNotEmbedded()
    {
        Assert.False(InstallHelper.ResourceExists("SQLExpr.NichtVorhanden.ps1"));
    }

    [Fact]
    public void GetEntschluesseltenContentRejectsContentThatIsNotBase64()
    {
        Assert.Throws<FormatException>(() => InstallHelper.GetEntschluesseltenContent("kein base64!", "AAAA"));
    }
}
