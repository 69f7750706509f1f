// Stand-in for the EmbedIO web server, which NuGet does not serve here: only the members that PGW
// calls. It speaks plain HTTP/1.1 over a TcpListener, one request a connection, since Mono's
// HttpListener refuses a POST that has no body and no Content-Length (411).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace EmbedIO
{
    public enum HttpVerbs { Any, Delete, Get, Head, Options, Patch, Post, Put }

    /// <summary>
    /// One request and its answer, as the modules read and write them.
    /// </summary>
    public class HttpContext
    {
        public string Verb, Path;
        public NameValueCollection Query = new NameValueCollection();
        public int StatusCode = 200;
        public NameValueCollection ResponseHeaders = new NameValueCollection();
        public byte[] ResponseBody = new byte[0];
    }

    public abstract class WebModuleBase
    {
        protected WebModuleBase(string baseRoute)
        {
            BaseRoute = baseRoute;
        }

        public string BaseRoute { get; }

        // Answers the request and returns true, or returns false to leave it to the next module.
        internal abstract Task<bool> HandleAsync(HttpContext context, string path);
    }

    public class WebServer
    {
        private readonly int port;
        private readonly List<WebModuleBase> modules = new List<WebModuleBase>();

        public WebServer(int port)
        {
            this.port = port;
        }

        public WebServer WithModule(WebModuleBase module)
        {
            modules.Add(module);
            return this;
        }

        public async Task RunAsync()
        {
            var listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            // RunAsync never returns in this stub. EmbedIO's RunAsync takes a cancellation token
            // and stops when it is cancelled.
            while (true)
            {
                TcpClient client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => handleAsync(client));
            }
        }

        private async Task handleAsync(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                string[] requestLine = (await reader.ReadLineAsync() ?? "").Split(' ');
                if (requestLine.Length < 2)
                    return;
                int contentLength = 0;
                // Only Content-Length is read from the request headers and the rest are dropped. A
                // body is consumed and then discarded, and a chunked body is not read at all.
                // EmbedIO exposes the request headers and body to handlers.
                for (string header; !string.IsNullOrEmpty(header = await reader.ReadLineAsync());)
                    if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        int.TryParse(header.Substring(15).Trim(), out contentLength);
                if (contentLength > 0)
                    await reader.ReadBlockAsync(new char[contentLength], 0, contentLength);

                string[] target = requestLine[1].Split(new[] { '?' }, 2);
                var context = new HttpContext { Verb = requestLine[0], Path = Uri.UnescapeDataString(target[0]) };
                if (target.Length > 1)
                    foreach (string field in target[1].Split('&'))
                    {
                        string[] pair = field.Split(new[] { '=' }, 2);
                        context.Query[unescape(pair[0])] = pair.Length > 1 ? unescape(pair[1]) : "";
                    }
                await dispatchAsync(context);

                var head = new StringBuilder("HTTP/1.1 " + context.StatusCode + " " + (HttpStatusCode)context.StatusCode + "\r\n");
                foreach (string name in context.ResponseHeaders)
                    head.Append(name + ": " + context.ResponseHeaders[name] + "\r\n");
                head.Append("Content-Length: " + context.ResponseBody.Length + "\r\nConnection: close\r\n\r\n");
                byte[] headBytes = Encoding.ASCII.GetBytes(head.ToString());
                await stream.WriteAsync(headBytes, 0, headBytes.Length);
                await stream.WriteAsync(context.ResponseBody, 0, context.ResponseBody.Length);
            }
        }

        private async Task dispatchAsync(HttpContext context)
        {
            try
            {
                foreach (WebModuleBase module in modules)
                    if (context.Path.StartsWith(module.BaseRoute) &&
                        await module.HandleAsync(context, "/" + context.Path.Substring(module.BaseRoute.Length).TrimStart('/')))
                        return;
                context.StatusCode = 404;
            }
            catch (Exception)
            {
                context.StatusCode = 500;
            }
        }

        private static string unescape(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }
    }
}
