/*
 * Hosts the local HTTP API on port 7842 on a BackgroundWorker, with CORS open to any origin and
 * DataController routed at the root.
 */
using System.ComponentModel;
using EmbedIO;
using EmbedIO.WebApi;
using EmbedIO.Cors;
using System.Windows.Forms;

namespace Solvavex.PGW
{
    class ServerUtil : UserControl
    {
        public void start()
        {
            BackgroundWorker apiServerStarter = new BackgroundWorker();
            apiServerStarter.DoWork += new DoWorkEventHandler(createAndStartServer);
            // Also runs after normal completion, when e.Error is null.
            apiServerStarter.RunWorkerCompleted += (sender, e) => LoggingUtil.error(e.Error);
            apiServerStarter.RunWorkerAsync();
        }

        private void createAndStartServer(object sender, DoWorkEventArgs e)
        {
            var server = new WebServer(7842);
            server.WithModule(new CorsModule("/", "*", "*", "*"));
            server.WithModule(new WebApiModule("/").WithController<DataController>());
            var task = server.RunAsync();
            // Blocks the worker thread for as long as the server runs; any exception from the
            // server surfaces through RunWorkerCompleted above.
            task.Wait();
        }
    }
}
