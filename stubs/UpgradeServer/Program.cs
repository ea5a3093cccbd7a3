// Stand-in for the maker's upgrade API, which cannot be had. It answers the version check that the
// program posts (checking its signature) with one release, and serves that release's package.
// Usage: UpgradeServer <port> <package.zip> <versionCode> <versionName> <notes> <exe to start after the update>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;

static class Program
{
    private const string APP_SECRET = "YOUR_APP_SECRET";
    private const string CHECK_PATH = "/tdp-api/f-operate/v1/getOperateUpgradeList";
    private static readonly JavaScriptSerializer sJson = new JavaScriptSerializer();

    static void Main(string[] args)
    {
        if (args.Length < 6)
        {
            Console.WriteLine("usage: UpgradeServer <port> <package.zip> <versionCode> <versionName> <notes> <exe to start after the update>");
            Environment.Exit(2);
        }
        string package = Path.GetFullPath(args[1]);
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://localhost:" + args[0] + "/");
        listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
        listener.Start();
        Console.WriteLine("upgrade server on port " + args[0] + ", release " + args[2] + " (" + args[3] + ")");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            try
            {
                if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == CHECK_PATH)
                {
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    Reply(context, Encoding.UTF8.GetBytes(CheckVersion(body, context.Request.Url.Authority, package, args)));
                }
                else if (context.Request.Url.AbsolutePath == "/package/" + Path.GetFileName(package))
                {
                    Reply(context, File.ReadAllBytes(package));
                }
                else
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                context.Response.Abort();
            }
        }
    }

    private static void Reply(HttpListenerContext context, byte[] bytes)
    {
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    private static string CheckVersion(string body, string host, string package, string[] args)
    {
        // Array values (resourceList) were signed as the JSON text they were sent as.
        Dictionary<string, string> fields = ((Dictionary<string, object>)sJson.DeserializeObject(body))
            .ToDictionary(p => p.Key, p => p.Value as string ?? sJson.Serialize(p.Value));
        Dictionary<string, object> reply = new Dictionary<string, object>();
        reply["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
        string signature;
        if (!fields.TryGetValue("signature", out signature) || signature != Sign(fields))
        {
            Console.WriteLine("version check refused: bad signature");
            reply["code"] = 401;
            reply["msg"] = "signature mismatch";
            return sJson.Serialize(reply);
        }
        long asked = Convert.ToInt64(((Dictionary<string, object>)((object[])sJson.DeserializeObject(fields["resourceList"]))[0])["versionCode"]);
        long release = long.Parse(args[2]);
        List<object> data = new List<object>();
        if (release > asked)
        {
            Dictionary<string, string> notes = new Dictionary<string, string> { { "versionName", args[3] }, { "instrodution", args[4] }, { "nextStartExe", args[5] } };
            data.Add(new Dictionary<string, object>
            {
                { "packageName", "eldalia_windows" },
                { "versionCode", release },
                { "versionName", args[3] },
                { "md5", Hex(MD5.Create().ComputeHash(File.ReadAllBytes(package))).ToLowerInvariant() },
                { "appSize", new FileInfo(package).Length },
                { "ossUrl", "http://" + host + "/package/" + Path.GetFileName(package) },
                { "instrodution", sJson.Serialize(notes) },
            });
        }
        Console.WriteLine("version check from " + fields["dnum"] + ": asked " + asked + ", " + data.Count + " release(s) listed");
        reply["code"] = 0;
        reply["msg"] = "success";
        reply["data"] = data;
        return sJson.Serialize(reply);
    }

    /// <summary>
    /// HMAC-SHA256 over the sorted "key=value&amp;" pairs (no signature, no blank values) followed by
    /// "appSecret=" and the secret, as uppercase hex.
    /// </summary>
    private static string Sign(Dictionary<string, string> fields)
    {
        List<string> keys = fields.Keys.Where(k => k != "signature" && fields[k].Trim().Length > 0).ToList();
        keys.Sort();
        string text = string.Concat(keys.Select(k => k + "=" + fields[k].Trim() + "&")) + "appSecret=" + APP_SECRET;
        using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(APP_SECRET)))
        {
            return Hex(hmac.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }
    }

    private static string Hex(byte[] bytes)
    {
        return BitConverter.ToString(bytes).Replace("-", "");
    }
}
