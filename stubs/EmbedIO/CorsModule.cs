// Stand-in for EmbedIO's CORS module: adds the allowed origin to every answer and answers an
// OPTIONS request with the allowed headers and methods.
using System.Threading.Tasks;

namespace EmbedIO.Cors
{
    public class CorsModule : WebModuleBase
    {
        private readonly string origins, headers, methods;

        public CorsModule(string baseRoute, string origins, string headers, string methods) : base(baseRoute)
        {
            this.origins = origins;
            this.headers = headers;
            this.methods = methods;
        }

        internal override Task<bool> HandleAsync(HttpContext context, string path)
        {
            context.ResponseHeaders["Access-Control-Allow-Origin"] = origins;
            if (context.Verb != "OPTIONS")
                return Task.FromResult(false);
            context.ResponseHeaders["Access-Control-Allow-Headers"] = headers;
            context.ResponseHeaders["Access-Control-Allow-Methods"] = methods;
            return Task.FromResult(true);
        }
    }
}
