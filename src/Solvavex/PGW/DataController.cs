/*
 * Exposes two POST routes whose query fields are bound to the method parameters and whose
 * PaymentLine is sent back as JSON. Both hand off to PGWUtil.connect: pay passes the caller's
 * amount with false, and fetchLastTrxInfo passes 0 with true.
 */
using System.Threading.Tasks;
using EmbedIO;
using EmbedIO.Routing;
using EmbedIO.WebApi;

namespace Solvavex.PGW
{
    /// <summary>
    /// The point-of-sale API: each route answers PGWUtil.connect's PaymentLine as JSON.
    /// </summary>
    class DataController : WebApiController
    {
        [Route(HttpVerbs.Post, "/pay")]
        public Task<PaymentLine> pay([QueryField] decimal amount, [QueryField] string txnRefNumber)
        {
            return PGWUtil.connect(amount, txnRefNumber, false);
        }

        [Route(HttpVerbs.Post, "/fetchLastTrxInfo")]
        public Task<PaymentLine> fetchLastTrxInfo([QueryField] string txnRefNumber)
        {
            return PGWUtil.connect(0, txnRefNumber, true);
        }
    }
}
