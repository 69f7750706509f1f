using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Solvavex.PGW;
using Xunit;

namespace PGW.Tests
{
    public class UpgraderTests
    {
        // Needs downloads.example at 127.0.0.1 and the stand-in's certificate trusted (.ci/run).
        [Fact]
        public void OldVersionOnlyWhileANewerOneIsServed()
        {
            // A served number one above Program.versionNumber makes the running version old; the
            // same number does not.
            using (new Standin(443, "downloads", (Program.versionNumber + 1).ToString()))
                Assert.True(PGWUpgrader.isOldVersion());
            using (new Standin(443, "downloads", Program.versionNumber.ToString()))
                Assert.False(PGWUpgrader.isOldVersion());
        }

        // upgradeVersionIfNeeded runs the installer only when the download completes.
        [Fact]
        public async Task FailedDownloadFailsTheUpgrade()
        {
            Assert.True(Standin.waitForPort(443, false));
            // The method is private and static, so it is reached by reflection. With nothing on
            // 443 the call must fail with some exception, and no installer file may be left at the
            // path.
            MethodInfo download = typeof(PGWUpgrader).GetMethod("downloadInstallerAsync", BindingFlags.NonPublic | BindingFlags.Static);
            string installerPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".msi");
            await Assert.ThrowsAnyAsync<Exception>(() => (Task)download.Invoke(null, new object[] { "https://downloads.example/bin/PGW-setup.msi", installerPath }));
            Assert.False(File.Exists(installerPath));
        }
    }
}
