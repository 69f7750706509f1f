/*
 * Starts the built program under Mono to check its start-up side effects. Also drives MainForm's
 * connection-type combo to check the static PGWUtil fields it sets, and reads the log written
 * beside the test binaries.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Solvavex.PGW;
using Xunit;

namespace PGW.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void StartWritesStartupShortcutAndKeepsWindowOpen()
        {
            string workDir = Path.Combine(Path.GetTempPath(), "pgw-start-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(workDir);
            string exe = typeof(MainForm).Assembly.Location;
            // On Mono the startup folder is empty, so the shortcut lands in the working directory.
            string shortcut = Path.Combine(workDir, "\\PGW.lnk");
            using (Process pgw = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { WorkingDirectory = workDir, UseShellExecute = false }))
            {
                // Polls for up to 200 × 100 ms (about 20 s) for the shortcut, then waits one more
                // second. An exit soon after the shortcut is written therefore shows up in
                // HasExited.
                for (int i = 0; i < 200 && !File.Exists(shortcut); i++)
                    System.Threading.Thread.Sleep(100);
                System.Threading.Thread.Sleep(1000);
                bool running = !pgw.HasExited;
                // The process is killed before the assertions, so a failing assertion does not
                // leave it running.
                if (running)
                    pgw.Kill();
                Assert.True(running, "PGW exited at start");
                Assert.Contains("TargetPath=" + exe, File.ReadAllText(shortcut));
            }
        }

        [Fact]
        public void ChoosingTerminalSetsConnectionTypeAndTerminal()
        {
            using (var form = new MainForm())
            {
                var combo = (ComboBox)form.Controls.Find("connectionTypeCombo", true)[0];
                // Setting SelectedItem raises SelectedIndexChanged synchronously, so PGWUtil has
                // been updated by the time the next line runs.
                combo.SelectedItem = ConnectionTypes.Neoleap;
                Assert.Equal(ConnectionTypes.Neoleap, PGWUtil.connectionType);
                Assert.IsType<Neoleap>(PGWUtil.pgwTerminal);
                combo.SelectedItem = ConnectionTypes.Interpay;
                Assert.Equal(ConnectionTypes.Interpay, PGWUtil.connectionType);
                Assert.IsType<Interpay>(PGWUtil.pgwTerminal);
            }
        }

        [Fact]
        public void LogLinesGoToPgwLogBesideTheProgram()
        {
            LoggingUtil.error(new InvalidOperationException("terminal gone"));
            string log = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pgw.log"));
            Assert.Contains("[Error] ---> [", log);
            Assert.Contains("InvalidOperationException: terminal gone", log);
        }
    }
}
