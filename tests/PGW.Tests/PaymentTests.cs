using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Solvavex.PGW;
using Xunit;

namespace PGW.Tests
{
    public class PaymentTests
    {
        [Fact]
        public void FetchThroughApiWithNoTerminalAppGivesEmptyProperties()
        {
            // Nothing is started on 8080 here. Even so, the reply must still carry a non-null
            // PGWProperties, just with null fields.
            PGWUtil.pgwTerminal = new Neoleap();
            PGWProperties props = Api.post("fetchLastTrxInfo?txnRefNumber=R1").pgwProperties;
            Assert.NotNull(props);
            Assert.Null(props.ecrRefNum);
            Assert.Null(props.authCode);
        }

        [Fact]
        public void NeoleapPaymentIsApprovedAboveZeroAndDeclinedAtZero()
        {
            PGWUtil.pgwTerminal = new Neoleap();
            using (new Standin(8080, "neoleap"))
            {
                PGWProperties approved = Api.post("pay?amount=12.50&txnRefNumber=N1").pgwProperties;
                Assert.NotNull(approved.authCode);
                Assert.Equal("N1", approved.ecrRefNum);
                // An amount of 0 is the declining case. The reference is still echoed back on a
                // decline.
                PGWProperties declined = Api.post("pay?amount=0&txnRefNumber=N2").pgwProperties;
                Assert.Null(declined.authCode);
                Assert.Equal("N2", declined.ecrRefNum);
            }
        }

        [Fact]
        public void InterpayPaymentIsApprovedAboveZeroAndDeclinedAtZero()
        {
            PGWUtil.pgwTerminal = new Interpay();
            using (new Standin(8080, "softpos"))
            {
                PGWProperties approved = Api.post("pay?amount=12.50&txnRefNumber=I1").pgwProperties;
                Assert.NotNull(approved.authCode);
                Assert.False(approved.failed);
                Assert.Equal("I1", approved.ecrRefNum);
                PGWProperties declined = Api.post("pay?amount=0&txnRefNumber=I2").pgwProperties;
                Assert.Null(declined.authCode);
                Assert.True(declined.failed);
            }
        }

        [Theory]
        [InlineData("neoleap")]
        [InlineData("softpos")]
        public async Task AmountIsSentWithAPointUnderACommaCulture(string standin)
        {
            PgwTerminal terminal = standin == "neoleap" ? (PgwTerminal)new Neoleap() : new Interpay();
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE formats 12.50m as "12,50". The test passes only if the terminal sends the
            // amount with a point whatever the thread culture is. The old culture is restored in
            // finally.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (new Standin(8080, standin))
                    Assert.NotNull((await terminal.pay(12.50m, "C1")).pgwProperties.authCode);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public async Task NeoleapReplyLongerThanOneReceiveBufferIsReadWhole()
        {
            // A 5000-character reference is echoed back, which makes the reply long enough that it
            // must be read in pieces and joined before it is parsed.
            string txnRefNumber = new string('R', 5000);
            using (new Standin(8080, "neoleap"))
                Assert.Equal(txnRefNumber, (await new Neoleap().pay(5, txnRefNumber)).pgwProperties.ecrRefNum);
        }

        [Theory]
        [InlineData("neoleap")]
        [InlineData("softpos")]
        public void LastTransactionIsGivenOnlyForItsOwnReference(string standin)
        {
            PGWUtil.pgwTerminal = standin == "neoleap" ? (PgwTerminal)new Neoleap() : new Interpay();
            using (new Standin(8080, standin))
            {
                // Paying F1 makes it the last transaction. Fetching F1 returns the same auth code,
                // while F2, which was never paid, must give null fields rather than F1's data.
                string authCode = Api.post("pay?amount=5&txnRefNumber=F1").pgwProperties.authCode;
                PGWProperties own = Api.post("fetchLastTrxInfo?txnRefNumber=F1").pgwProperties;
                Assert.Equal("F1", own.ecrRefNum);
                Assert.Equal(authCode, own.authCode);
                PGWProperties other = Api.post("fetchLastTrxInfo?txnRefNumber=F2").pgwProperties;
                Assert.Null(other.ecrRefNum);
                Assert.Null(other.authCode);
            }
        }

        [Fact]
        public async Task CheckStatusSucceedsOnlyWithTheTerminalAppUp()
        {
            // Waits until 8080 refuses connections, so the first two checks run with no terminal
            // app. Each terminal has its own failure text.
            Assert.True(Standin.waitForPort(8080, false));
            Assert.Equal("Failed! please check setup, the connection and cable", await new Neoleap().checkStatus(null, null, null, null, null));
            Assert.Equal("Please run softpos application", await new Interpay().checkStatus(null, null, null, null, null));
            using (new Standin(8080, "neoleap"))
                Assert.Equal("Success", await new Neoleap().checkStatus(null, null, null, null, null));
            using (new Standin(8080, "softpos"))
                Assert.Equal("Success", await new Interpay().checkStatus(null, null, null, null, null));
        }

        [Fact]
        public void NeoleapFailureStatusGivesEmptyLine()
        {
            Assert.Null(new Neoleap().toPaymentLine("{\"API_Status\":\"2\"}").pgwProperties);
        }
    }
}
