/*
 * Provides test helpers. WorkFolder points the process's working folder at a new temporary folder,
 * then restores the old one and deletes the new one on Dispose. LocalServer runs an HttpListener
 * on a given or free local port, hands each request to the test's callback on its own task, and
 * stops on Dispose. Reply sends a UTF-8 body with a status code.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

// The program's paths are relative to the working folder, which the tests change.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WindowsUI.Tests
{
    /// <summary>
    /// Makes a new empty folder the working folder for one test; the program's files land there.
    /// </summary>
    sealed class WorkFolder : IDisposable
    {
        private readonly string mOld = Environment.CurrentDirectory;
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each instance gets a fresh folder
        /// name.
        /// </summary>
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "wui-" + Guid.NewGuid().ToString("N"));

        public WorkFolder()
        {
            Directory.CreateDirectory(Path);
            Environment.CurrentDirectory = Path;
        }

        public void Dispose()
        {
            // The old working folder is restored first, because Windows will not delete a folder
            // that is the process's current directory.
            Environment.CurrentDirectory = mOld;
            Directory.Delete(Path, true);
        }
    }

    /// <summary>
    /// An HTTP server on this machine that hands each request to the test.
    /// </summary>
    sealed class LocalServer : IDisposable
    {
        private readonly HttpListener mListener = new HttpListener();
        public readonly string Url;

        public LocalServer(Action<HttpListenerContext> handle, int port = 0)
        {
            if (port == 0)
            {
                // Binding port 0 lets the OS choose a free port, and the probe stops so
                // HttpListener can take that port.
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = "http://localhost:" + port;
            // HttpListener prefixes must end with a slash.
            mListener.Prefixes.Add(Url + "/");
            mListener.Start();
            Task.Run(delegate
            {
                while (true)
                {
                    HttpListenerContext context;
                    // GetContext blocks until a request arrives and throws once the listener is
                    // closed, which ends this loop.
                    try { context = mListener.GetContext(); }
                    catch (Exception) { return; }
                    // Each request runs on its own task, so a slow handler does not hold up
                    // accepting the next one.
                    Task.Run(() => handle(context));
                }
            });
        }

        public static void Reply(HttpListenerContext context, string body, int status = 200)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            // The length is set before the body is written, so the response is not sent chunked.
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            // Closing makes the pending GetContext throw, which stops the accept loop.
            mListener.Close();
        }
    }
}
