/*
 * Tests the update check against a local HTTP server and the parsing of its reply. The first test
 * sends a real request through NetMsgConnector. It checks the path, the body fields and the
 * signature, then parses the reply the callback received. The other tests only parse NEW_RELEASE
 * or a refusal, either directly or after a config round trip. Consts.UPDATE_URL is static, so the
 * server test changes shared state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using Microsoft.Win32;
using WindowsUI.scripts;
using Xunit;

namespace WindowsUI.Tests
{
    public class VersionTests
    {
        /// <summary>
        /// A reply with one package, whose "instrodution" field holds a second JSON string;
        /// VersionName "1.1.0" and the intro text are read from that inner string.
        /// </summary>
        private const string NEW_RELEASE = "{\"code\":0,\"msg\":\"ok\",\"timestamp\":\"1\",\"data\":[{\"packageName\":\"eldalia_windows\",\"versionCode\":20230301,"
            + "\"md5\":\"0123abcd\",\"ossUrl\":\"http://localhost/package/p.zip\","
            + "\"instrodution\":\"{\\\"versionName\\\":\\\"1.1.0\\\",\\\"instrodution\\\":\\\"fixes\\\",\\\"nextStartExe\\\":\\\"WindowsUI.exe\\\"}\"}]}";

        /// <summary>
        /// The server's side of the signature: sorted keys without "signature" or blank values,
        /// then the app secret, signed with HMAC-SHA256.
        /// </summary>
        private static string ExpectedSignature(Dictionary<string, string> fields)
        {
            // Both the "signature" key and keys with whitespace-only values are left out of the
            // signed text.
            List<string> keys = fields.Keys.Where(k => k != "signature" && fields[k].Trim().Length > 0).ToList();
            keys.Sort();
            // For example, {b:"2", a:" 1 "} gives "a=1&b=2&appSecret=YOUR_APP_SECRET".
            string text = string.Concat(keys.Select(k => k + "=" + fields[k].Trim() + "&")) + "appSecret=YOUR_APP_SECRET";
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes("YOUR_APP_SECRET")))
            {
                // BitConverter gives uppercase hex pairs joined by dashes; removing the dashes
                // gives one 64-character string.
                return BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
            }
        }

        [Fact]
        public void VersionCheckSendsASignedRequestAndHandsOnTheReply()
        {
            // Fixes the productName registry value so the request's systemversion field has a
            // known value to assert.
            Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "productName", "Test System");
            string path = null;
            Dictionary<string, object> body = null;
            using (LocalServer server = new LocalServer(context =>
            {
                path = context.Request.RawUrl;
                // The body is kept as parsed JSON, so nested values such as resourceList arrive as
                // objects rather than text.
                body = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(new StreamReader(context.Request.InputStream).ReadToEnd());
                LocalServer.Reply(context, NEW_RELEASE);
            }))
            {
                Consts.UPDATE_URL = server.Url;
                string reply = null;
                ManualResetEvent done = new ManualResetEvent(false);
                // The callback runs asynchronously, so the event lets the test wait for the reply.
                NetMsgConnector.ins.CheckVersion(text => { reply = text; done.Set(); });

                // Bounded at ten seconds so a request that never completes fails the test instead
                // of hanging it.
                Assert.True(done.WaitOne(10000));
                Assert.Equal("/tdp-api/f-operate/v1/getOperateUpgradeList", path);
                Assert.Equal("Test System", body["systemversion"]);
                Dictionary<string, string> fields = body.ToDictionary(p => p.Key,
                    p => p.Value as string ?? new JavaScriptSerializer().Serialize(p.Value));
                Assert.Equal("[{\"packageName\":\"eldalia_windows\",\"versionCode\":0}]", fields["resourceList"]);
                Assert.Equal(ExpectedSignature(fields), fields["signature"]);

                JALLANORUpdateOSSResData data = JALLANORUpdateOSSResData.DeserializeJson(reply);
                Assert.True(data.HasNewVersion());
                Assert.Equal(new[] { "1.1.0", "fixes", "0123abcd", "http://localhost/package/p.zip" },
                    new[] { data.VersionName, data.Instrodution, data.Md5, data.DownloadUrl });
            }
        }

        [Fact]
        public void SavedReplyStillShowsTheNewVersion()
        {
            using (new WorkFolder())
            {
                CfgHandler.WriteCfg(CfgHandler.NEW_VERSION_INFO, JALLANORUpdateOSSResData.DeserializeJson(NEW_RELEASE));
                JALLANORUpdateOSSResData cached = CfgHandler.ReadCfg<JALLANORUpdateOSSResData>(CfgHandler.NEW_VERSION_INFO);
                // The object read back from the config is given Init before it is queried.
                cached.Init();
                Assert.True(cached.HasNewVersion());
                Assert.Equal("1.1.0", cached.VersionName);
            }
        }

        [Fact]
        public void NoNewVersionForTheSameCodeOrAReplyWithoutData()
        {
            // With versionCode changed to 20230210, HasNewVersion must return false.
            JALLANORUpdateOSSResData same = JALLANORUpdateOSSResData.DeserializeJson(NEW_RELEASE.Replace("20230301", "20230210"));
            Assert.False(same.HasNewVersion());

            JALLANORUpdateOSSResData refused = JALLANORUpdateOSSResData.DeserializeJson("{\"code\":401,\"msg\":\"bad signature\",\"timestamp\":\"1\"}");
            Assert.False(refused.HasNewVersion());
            // A reply with no data array must yield empty strings, not nulls.
            Assert.Equal(new[] { "", "", "" }, new[] { refused.VersionName, refused.Md5, refused.DownloadUrl });
        }
    }
}
