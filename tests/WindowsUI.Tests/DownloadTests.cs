using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using WindowsUI.scripts;
using Xunit;

namespace WindowsUI.Tests
{
    public class DownloadTests
    {
        private static readonly byte[] sPackage = new byte[200 * 1024];

        static DownloadTests()
        {
            new Random(5).NextBytes(sPackage);
        }

        /// <summary>
        /// Sends the package in small pieces with a pause between them, so a download takes a while.
        /// </summary>
        private static void ServeSlowly(System.Net.HttpListenerContext context)
        {
            context.Response.ContentLength64 = sPackage.Length;
            try
            {
                for (int i = 0; i < sPackage.Length; i += 4096)
                {
                    context.Response.OutputStream.Write(sPackage, i, Math.Min(4096, sPackage.Length - i));
                    context.Response.OutputStream.Flush();
                    Thread.Sleep(50);
                }
                context.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        [Fact]
        public void PackageDownloadsWholeAndItsMd5Matches()
        {
            using (WorkFolder folder = new WorkFolder())
            using (LocalServer server = new LocalServer(context =>
            {
                context.Response.ContentLength64 = sPackage.Length;
                context.Response.OutputStream.Write(sPackage, 0, sPackage.Length);
                context.Response.Close();
            }))
            {
                ManualResetEvent done = new ManualResetEvent(false);
                long total = 0;
                NetMsgConnector.ins.DownloadFile(server.Url + "/pack.zip", "updatePack.zip", (cur, all, state) =>
                {
                    if (state == DownloadUpdateState.DOWNLOAD_SUC)
                    {
                        total = all;
                        done.Set();
                    }
                });

                Assert.True(done.WaitOne(10000));
                Assert.Equal(sPackage.Length, total);
                Assert.Equal(sPackage, File.ReadAllBytes("updatePack.zip"));
                File.WriteAllText("abc.txt", "abc");
                Assert.Equal("900150983cd24fb0d6963f7d28e17f72", CommonHelper.GetMD5HashFromFile("abc.txt"));
            }
        }

        [Fact]
        public void CancelStopsARunningDownload()
        {
            using (new WorkFolder())
            using (LocalServer server = new LocalServer(ServeSlowly))
            {
                string url = server.Url + "/slow.zip";
                ManualResetEvent progressed = new ManualResetEvent(false);
                ManualResetEvent cancelled = new ManualResetEvent(false);
                NetMsgConnector.ins.DownloadFile(url, "slow.zip", (cur, all, state) =>
                {
                    if (state == DownloadUpdateState.UPDATE_PROGRESS) progressed.Set();
                    if (state == DownloadUpdateState.CANCEL_SUC) cancelled.Set();
                });

                Assert.True(progressed.WaitOne(10000));
                Assert.True(NetMsgConnector.ins.CancelDownload(url));
                Assert.True(cancelled.WaitOne(10000));
                Assert.Null(NetMsgConnector.ins.GetDownloadThread(url));
            }
        }

        [Fact]
        public void DownloadBrokenOffMidwayIsRetriedToTheEnd()
        {
            // The first connection is reset after part of the body, the next one gets it whole.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task.Run(delegate
            {
                for (int i = 0; i < 2; i++)
                {
                    using (Socket socket = listener.AcceptSocket())
                    {
                        StreamReader request = new StreamReader(new NetworkStream(socket));
                        while (request.ReadLine().Length > 0) { }
                        socket.Send(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + sPackage.Length + "\r\nConnection: close\r\n\r\n"));
                        socket.Send(sPackage, i == 0 ? 64 * 1024 : sPackage.Length, SocketFlags.None);
                        if (i == 0) socket.LingerState = new LingerOption(true, 0);
                    }
                }
            });
            using (new WorkFolder())
            {
                string url = "http://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/broken.zip";
                ManualResetEvent done = new ManualResetEvent(false);
                NetMsgConnector.ins.DownloadFile(url, "broken.zip", (cur, all, state) =>
                {
                    if (state == DownloadUpdateState.DOWNLOAD_SUC) done.Set();
                });

                bool finished = done.WaitOne(10000);
                NetMsgConnector.ins.CancelDownload(url);
                listener.Stop();
                Assert.True(finished);
                Assert.Equal(sPackage, File.ReadAllBytes("broken.zip"));
            }
        }

        [Fact]
        public void FailedDownloadRetriesUntilCancelled()
        {
            using (new WorkFolder())
            using (LocalServer server = new LocalServer(context => LocalServer.Reply(context, "gone", 404)))
            {
                string url = server.Url + "/missing.zip";
                List<DownloadUpdateState> states = new List<DownloadUpdateState>();
                ManualResetEvent cancelled = new ManualResetEvent(false);
                NetMsgConnector.ins.DownloadFile(url, "missing.zip", (cur, all, state) =>
                {
                    lock (states) states.Add(state);
                    if (state == DownloadUpdateState.CANCEL_SUC) cancelled.Set();
                });

                Thread.Sleep(1500);
                Assert.True(NetMsgConnector.ins.CancelDownload(url));
                Assert.True(cancelled.WaitOne(10000));
                Assert.True(states.FindAll(s => s == DownloadUpdateState.DOWNLOAD_ERROR_RETRY).Count >= 2);
                Assert.DoesNotContain(DownloadUpdateState.DOWNLOAD_SUC, states);
            }
        }
    }
}
