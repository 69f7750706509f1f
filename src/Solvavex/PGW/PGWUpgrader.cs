/*
 * Checks for a newer release of the gateway and, if the user agrees, installs it and restarts the
 * program. upgradeVersionIfNeeded calls isOldVersion, which reads a version number from a web file
 * and compares it with Program.versionNumber. On Yes it downloads the MSI into the user's
 * Documents folder through downloadInstallerAsync and writeBytesAsync, then hands the file to
 * runInstaller. runInstaller runs msiexec elevated, waits for it, starts the program again and
 * exits this one.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Diagnostics;

namespace Solvavex.PGW
{
    class PGWUpgrader
    {
  
            /// <summary>
            /// async void, so callers cannot await it or catch its errors; every failure from the
            /// check, download or install launch ends in the catch below with a "not installed"
            /// dialog.
            /// </summary>
            public static async void upgradeVersionIfNeeded()
            {
                try
                {
                    if (isOldVersion())
                    {
                        DialogResult result = MessageBox.Show("There is new version of PGW, Do you want to install it?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (result == DialogResult.Yes)
                        {
                            string installerUrl = "https://downloads.example/bin/PGW-setup.msi";
                            string installerPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "BrasanixPGWInstalller.msi");
                            
                            // The download must finish before msiexec is started, because
                            // runInstaller opens the file at installerPath.
                            await downloadInstallerAsync(installerUrl, installerPath);
                            runInstaller(installerPath);
                        }
                    }
                    else
                    {
                        MessageBox.Show("You have already the last version!", "Status");

                    }
                    
                }
                catch (Exception e)
                {
                    LoggingUtil.error("Error occurred while upgrading");
                    LoggingUtil.error(e);
                    MessageBox.Show("New version is not installed", "Error");
                    Console.Write(e.StackTrace);
                }
            }
        /// <summary>
        /// Returns true only when the first line of the remote file parses to a larger integer than
        /// Program.versionNumber; for example, with versionNumber 8 a line "9" gives true, while
        /// "8" or "7" gives false.
        /// </summary>
        public static bool isOldVersion()
        {
            try
            {
                String url = "https://downloads.example/bin/pgw-version.txt";
                WebRequest request = WebRequest.Create(url);
                request.Method = "GET";
                String latestVersionString = null;
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    latestVersionString = reader.ReadLine();
                }
                // ReadLine returns null only for an empty response, and that counts as "not
                // newer"; a blank or non-integer first line such as "8.1" makes int.Parse throw
                // instead.
                if (latestVersionString == null) return false;
                int latestVersionNumber = int.Parse(latestVersionString);
                if (Program.versionNumber<latestVersionNumber) return true;

            }catch(Exception e)
            {
                LoggingUtil.error(e);
                Console.Write(e.StackTrace);
                // Rethrows after logging, so upgradeVersionIfNeeded shows its error dialog rather
                // than the "already the last version" message.
                throw;
            }
            return false;
        }

        private static async Task downloadInstallerAsync(string url, string localPath)
            {
                using (var client = new HttpClient())
                {
                    try
                    {
                        byte[] data = await client.GetByteArrayAsync(url);
                        await writeBytesAsync(localPath, data);
                        LoggingUtil.info("PGW Installer downloaded successfully");
                    }
                    catch (Exception ex)
                    {
                        LoggingUtil.error("Error downloading pgw installer from url "+ url);
                        LoggingUtil.error(ex);
                        Console.Write(ex.StackTrace);
                        // Rethrows so the caller skips runInstaller when the download or file
                        // write fails.
                        throw;
                    }
                }
            }

        private static async Task writeBytesAsync(string filePath, byte[] data)
        {
            // FileMode.Create replaces any earlier installer at this path, and the last argument
            // opens the stream for asynchronous I/O.
            using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, 4096, true))
            {
                await fileStream.WriteAsync(data, 0, data.Length);
            }
        }

        private static void runInstaller(string installerPath)
        {
            try
            {
                // The "runas" verb needs shell execution, which is the default for Process.Start
                // on .NET Framework.
                ProcessStartInfo startInfo = new ProcessStartInfo("msiexec.exe")
                {
                    Arguments = $"/i \"{installerPath}\"", // Use /i for initial install
                    Verb = "runas" // Run as administrator
                };
                LoggingUtil.info("Upgrader is running");
                using (Process process = Process.Start(startInfo))
                {

                    // Blocks the calling thread, here the UI thread, until msiexec exits.
                    process.WaitForExit();
                    if (process.ExitCode == 0)
                    {
                        LoggingUtil.info("Installation completed successfully.");
                    }
                    else
                    {
                        LoggingUtil.error($"Installation failed with exit code {process.ExitCode}.");
                    }

                    // Restart the current application after installation
                    string currentAppPath = Application.ExecutablePath;
                    // Runs whatever the exit code was, so the program restarts after a failed
                    // install as well.
                    Process.Start(currentAppPath);
                    Application.Exit();
                }
            }
            catch (Exception ex)
            {
                // Also reached when Process.Start throws, for example when the user declines the
                // elevation prompt; the program then keeps running without restarting.
                LoggingUtil.error("Error running pgw installer from url " + installerPath);
                LoggingUtil.error(ex);
                Console.Write(ex.StackTrace);
            }           
        }
    }
}
