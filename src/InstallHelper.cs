/*
 * Small static helpers: a string check, running an action on a control's UI thread, decrypting
 * Base64 content into text, and a lookup of embedded resource names in the executing assembly.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using De.BradeFen.CryptoLib;

namespace SQLExpr.De.BradeFen.SQLExpr2019.Forms
{
    class InstallHelper
    {
        public  static  bool IsNullOrEmpty(string str)
        { 
            return str == null || str == string.Empty;
        }
        
        public static void SafeInvoke(Control control, Action action)
        {
            // Called from a worker thread, Invoke blocks until the action has run on the control's
            // UI thread.
            if (control.InvokeRequired)
            {
                control.Invoke(new MethodInvoker(() => {
                    action.Invoke();
                }));
            }
            else
            {
                action.Invoke();
            }
        }

        public static string GetEntschluesseltenContent(string content, string key)
        { 
            Cipher cipher = new Cipher();
            // Content and key must both be valid Base64, or FromBase64String throws; the decrypted
            // bytes become text via Encoding.Default.
            byte[] bytes = Convert.FromBase64String(content);
            byte[] entschluesselteDaten = cipher.entschluesselByteDataMitAES256(bytes, Convert.FromBase64String(key));
            return System.Text.Encoding.Default.GetString(entschluesselteDaten);
        }

        public static bool ResourceExists(string resourceName)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceNames().Contains(resourceName);
        }
    }
}
