/*
 * Adds keep-alive headers to each Web API response after its action runs, asking the client to
 * keep the connection open for up to 120 seconds and 200 requests.
 */
using System.Net.Http;
using System.Web.Http.Filters;

namespace Solvavex.PGW
{
    /// <summary>
    /// Keep alive for webserver
    /// </summary>
    public class KeepAliveHeaderAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// On Action Execute Block
        /// </summary>
        /// <param name="actionExecutedContext"></param>
        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            HttpResponseMessage response = actionExecutedContext.Response;
            // Response is null when the action threw, so no headers are added in that case.
            if (response != null)
            {
                response.Headers.Add("Connection", "keep-alive");
                response.Headers.Add("Keep-Alive", "timeout=120, max=200");
            }
            base.OnActionExecuted(actionExecutedContext);
        }
    }
}
