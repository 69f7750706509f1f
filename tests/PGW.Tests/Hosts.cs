using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using Solvavex.PGW;
using Xunit;

// The stand-ins share port 8080 and the tests share PGWUtil's static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PGW.Tests
{
    /// <summary>
    /// Starts one of stubs/standins.py's hosts and stops it when disposed.
    /// </summary>
    sealed class Standin : IDisposable
    {
        public static readonly string RepoRoot = findRepoRoot(AppDomain.CurrentDomain.BaseDirectory);
        private readonly Process process;

        public Standin(int port, params string[] args)
        {
            process = Process.Start(new ProcessStartInfo("python3", "stubs/standins.py " + string.Join(" ", args))
            {
                WorkingDirectory = RepoRoot,
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Process.Start returns before the script is listening, so the constructor polls the
            // port. If the port does not open, it fails the test from inside the constructor.
            Assert.True(waitForPort(port, true), "stand-in " + args[0] + " did not start");
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }

        public static bool waitForPort(int port, bool open)
        {
            // Makes up to 100 tries, 100 ms apart (about 10 s). When open is true, a successful
            // connect ends the loop; when open is false, a refused one does. Otherwise it returns
            // false.
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        if (open) return true;
                }
                catch (SocketException)
                {
                    if (!open) return true;
                }
            return false;
        }

        private static string findRepoRoot(string dir)
        {
            // Climbs from the test binaries' folder until a folder holds stubs. TrimEnd removes
            // BaseDirectory's trailing separator; without it, GetDirectoryName would only strip
            // that separator and never go up a level.
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }
    }

    /// <summary>
    /// PGW's own API server, started once as Program.Main starts it, and a point-of-sale caller.
    /// </summary>
    static class Api
    {
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// A static constructor runs once, before the first post, so every test shares the one
        /// server on port 7842.
        /// </summary>
        static Api()
        {
            new ServerUtil().start();
            Assert.True(Standin.waitForPort(7842, true), "API server did not start");
        }

        public static PaymentLine post(string pathAndQuery)
        {
            // Blocking on Result keeps callers synchronous. A non-success status throws in
            // EnsureSuccessStatusCode before any JSON is read.
            HttpResponseMessage response = client.PostAsync("http://localhost:7842/" + pathAndQuery, null).Result;
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<PaymentLine>(response.Content.ReadAsStringAsync().Result);
        }
    }
}
