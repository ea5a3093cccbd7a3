/*
 * Tests the HTTP message link in both directions through the shared connector singleton, which the
 * static constructor sets up once for every test in the class. One test runs a LocalServer on the
 * viewer port, sends an encoded window message, and checks the path, the decoded fields and the
 * decoded reply. Another sends with no server running and expects the callback never to run. The
 * third calls the connector's own listener directly and decodes its answer.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using Xunit;

namespace WindowsUI.Tests
{
    /// <summary>
    /// The program's side of the link to the viewer: it listens on 39998 and sends to 39997.
    /// </summary>
    public class NetMsgTests
    {
        private const int VIEWER_PORT = 39997;
        /// <summary>
        /// Written by the registered handler for each incoming message and read by the listener
        /// test once its response has returned.
        /// </summary>
        private static MsgInfoBase sLastRequest;

        static NetMsgTests()
        {
            // The handler is registered before Init; it records the decoded message and answers
            // every request with retCode 0.
            NetMsgConnector.ins.RegEventCall(msg =>
            {
                sLastRequest = msg;
                return new CDefaultResult { retCode = 0 };
            });
            NetMsgConnector.ins.Init(NetType.UI);
        }

        [Fact]
        public void AddWindowReachesTheViewerAndItsReplyDecodes()
        {
            string path = null;
            CPutWindows received = new CPutWindows();
            using (new LocalServer(context =>
            {
                // The part before '?' is the message path and the part after it is the encoded
                // parameters, so url[1] relies on a query being present.
                string[] url = context.Request.RawUrl.Split('?');
                path = url[0];
                received.DecodeParams(url[1]);
                LocalServer.Reply(context, new SPutWindowRes { retCode = 0 }.EncodeParams());
            }, VIEWER_PORT))
            {
                MsgInfoBase reply = null;
                ManualResetEvent done = new ManualResetEvent(false);
                NetMsgConnector.ins.SendHttpMsg("/addWindow", res => { reply = res; done.Set(); },
                    new CPutWindows { mPid = 1234, mHwd = 5678, mFileName = "R&D=1.exe", position = 2 });

                // The callback runs on another thread, so the test waits up to 10 seconds for the
                // event before reading reply.
                Assert.True(done.WaitOne(10000));
                Assert.Equal("/addWindow", path);
                // The literal 5678L has to match mHwd's type, because boxed int and long values
                // never compare equal.
                Assert.Equal(new object[] { 1234, 5678L, 2, "R&D=1.exe" }, new object[] { received.mPid, received.mHwd, received.position, received.mFileName });
                Assert.Equal(0, Assert.IsType<SPutWindowRes>(reply).retCode);
            }
        }

        [Fact]
        public void NoReplyWhenTheViewerIsNotRunning()
        {
            bool called = false;
            NetMsgConnector.ins.SendHttpMsg("/modifyWinMode", res => called = true, new CModifyWindowType { type = 1 });
            // Nothing listens on 39997 here, and 1.5 seconds is the window in which a stray
            // callback would have to appear.
            Thread.Sleep(1500);
            Assert.False(called);
        }

        [Fact]
        public void ListenerDecodesARequestAndAnswersWithTheHandlersReply()
        {
            WebRequest request = WebRequest.Create("http://localhost:39998//modifyWinMode?" + new CModifyWindowType { type = 2 }.EncodeParams());
            string body;
            // GetResponse blocks until the listener has run the handler, so sLastRequest is
            // already set when it is checked.
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                body = reader.ReadToEnd();
            }
            Assert.Equal(2, Assert.IsType<CModifyWindowType>(sLastRequest).type);
            CDefaultResult result = new CDefaultResult();
            result.DecodeParams(body);
            Assert.Equal(0, result.retCode);

            // A path with no message type is still answered, with an empty body.
            request = WebRequest.Create("http://localhost:39998/unknown");
            // The timeout stops the test from hanging if the unknown path is never answered.
            request.Timeout = 5000;
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                Assert.Equal("", reader.ReadToEnd());
            }
        }
    }
}
