/*
 * Appends timestamped entries to Log.txt in the application startup folder and can empty that
 * file. Both do nothing while isDirectoryWritable is false, which is its default, so callers must
 * set it first.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace SQLExpr.De.BradeFen.SQLExpr2019.Forms
{
    public static class Logger
    {
        private static readonly object locker = new object();

        public static bool isDirectoryWritable = false;

        public  static  void Log(string logMessage)
        {
            if (!isDirectoryWritable)
            {
                return;
            }
            try
            {
                string logFilePath = Path.Combine(Application.StartupPath, "Log.txt");
                
                WriteToLog(logMessage, logFilePath);
            }
            catch (Exception  e)
            {
                // Write failures are shown in a message box and not passed on, so a failed log
                // write does not stop the caller.
                MessageBox.Show("Log-File Fehler: " + e.Message, "Achtung");
                
            }
        }

        private static void WriteToLog(string logMessage, string logFilePath)
        {
            lock (locker)
            {
                // The lock keeps concurrent writers in this process from interleaving; {0} is the
                // newline, {1} and {2} are the date and time, and {3} is the message.
                File.AppendAllText(logFilePath, string.Format("Logged on {1} at: {2}{0}Message: {3}{0}---------------------{0}", Environment.NewLine, DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString(), logMessage));
            }
        }

        public static void  ClearLog()
        {
            if (!isDirectoryWritable)
            {
                return;
            }
            try
            {
                string filePath = Path.Combine(Application.StartupPath, "Log.txt");
                File.WriteAllText(filePath, string.Empty);
            }
            catch (Exception e)
            {
                
                // Unlike Log, failures here are rethrown, wrapped in a new exception.
                throw new Exception("Fehler" + e.Message);
            }
        }
        
        
    }
}
