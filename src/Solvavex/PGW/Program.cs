/*
 * Starts the gateway as a single Windows Forms instance. Main first checks a named mutex and stops
 * with a message if another instance holds it. It then puts a shortcut in the user's Startup
 * folder, starts the local HTTP API on a background worker and runs MainForm on this STA thread.
 */
using Newtonsoft.Json.Serialization;
using System;
using System.Net.Http;
using System.Threading;
using System.Windows.Forms;

namespace Solvavex.PGW
{
    static class Program
    {
        private static System.Threading.Mutex _mutex;
        public static MainForm mainForm;
        /// <summary>
        /// PGWUpgrader compares this with the remote version number, so it must be raised with each
        /// release.
        /// </summary>
        public static int versionNumber = 8;
        /// <summary>
        /// If OpenExisting succeeds, another process created the mutex and the result is false. Any
        /// exception, usually because the mutex does not exist, leads to creating and owning it.
        /// </summary>
        static Boolean IsSingleInstance()
        {
            try
            {
                Mutex.OpenExisting("PERL");
            }
            catch
            {
                // Kept in a static field so the owned mutex is not collected and stays held for
                // the whole life of the process.
                _mutex = new Mutex(true, "PERL");
                return true;
            }
            return false;
        }

        [STAThread]
        static void Main(string[] args)
        {
            if (!IsSingleInstance())
            {
                string text = "Another instance of Solvavex payment gateway is already running!";
                MessageBox.Show(text, "Run");
                LoggingUtil.error(text);
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            addToStartupApps();
            // Started before Application.Run, so the API serves requests on its own thread while
            // the form runs.
            ServerUtil server = new ServerUtil();
            server.start();
            Application.Run(new MainForm());
        }
        private static void addToStartupApps()
        {
            try
            {
                var wsh = new IWshRuntimeLibrary.WshShell();
                String mystartuppath = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
                // Named after the product, so each launch overwrites the same shortcut instead of
                // adding another.
                IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)wsh.CreateShortcut(mystartuppath + @"\" + Application.ProductName + ".lnk");
                shortcut.TargetPath = Application.ExecutablePath;
                shortcut.WorkingDirectory = Application.StartupPath;
                shortcut.Description = "Launch PGW";
                shortcut.Save();
            }
            catch (Exception e)
            {                
                // Failures are only logged, and startup continues without the shortcut.
                Console.WriteLine(e.Message);
                LoggingUtil.error(e);
            }
        }
    }
}
