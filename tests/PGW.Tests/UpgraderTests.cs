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
            using (new Standin(443, "downloads", (Program.versionNumber + 1).ToString()))
                Assert.True(PGWUpgrader.isOldVersion());
            using (new Standin(443, "downloads", Program.versionNumber.ToString()))
                Assert.False(PGWUpgrader.isOldVersion());
        }
    }
}
