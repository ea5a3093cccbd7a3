/*
 * Carries request and reply messages between two local processes over HTTP GET, and also runs
 * version checks and file downloads. Init picks a side: the UI listens on 39998 and sends to
 * 39997, the other side the reverse, and both register the same path-to-type pairs. An incoming
 * request's path selects a request type, its query fills the fields, the handler given to
 * RegEventCall returns the reply, and the reply is escaped into the body; outgoing calls take the
 * reverse path on a pool thread. Downloads are tracked per URL in mDownloadingMaps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

using WindowsUI.scripts;


public class NetMsgConnector
{
	private const int UI_LISNTEN_PORT = 39998;

	private const int UNITYLISNTEN_PORT = 39997;

	private static NetMsgConnector mConnector = new NetMsgConnector();

	private static string HTTP_LISTEN_URL;

	private static string HTTP_SEND_URL;

	private MemoryStream mBinaryStream = new MemoryStream();

	private BinaryFormatter formatter = new BinaryFormatter();

	private NetType mType;

	private AsyncCallback mAsyncCallBack;

	/// <summary>
	/// Maps a path to its request type (Key) and reply type (Value); a path not in the map throws
	/// KeyNotFoundException on both the receiving and the sending side.
	/// </summary>
	private Dictionary<string, KeyValuePair<Type, Type>> mUrlBeanCache = new Dictionary<string, KeyValuePair<Type, Type>>();

	/// <summary>
	/// One entry per URL; DownloadFile replaces an entry only once it is neither downloading nor
	/// stopping.
	/// </summary>
	private Dictionary<string, DownloadThread> mDownloadingMaps = new Dictionary<string, DownloadThread>();

	public delegate void OnHttpResultDelegate(MsgInfoBase data);

	public delegate MsgInfoBase OnNewMsgDelegate(MsgInfoBase data);

	public delegate void OnVersionResultDelegate(string data);

	private OnNewMsgDelegate mNewMsgCall;

	public static NetMsgConnector ins => mConnector;

	private HttpListener mListener { get; set; }

	public void Init(NetType type)
	{
		mType = type;
		int listenPort = type == NetType.UI ? UI_LISNTEN_PORT : UNITYLISNTEN_PORT;
		int sendPort = type == NetType.UI ? UNITYLISNTEN_PORT : UI_LISNTEN_PORT;
		// HttpListener prefixes must end in '/'; the send URL has none because both path constants
		// start with '/'.
		HTTP_LISTEN_URL = "http://localhost:" + listenPort + "/";
		HTTP_SEND_URL = "http://localhost:" + sendPort;
		mUrlBeanCache[NetMsgEvents.MODIFY_WINDOWS_MODE] = new KeyValuePair<Type, Type>(typeof(CModifyWindowType), typeof(CDefaultResult));
		mUrlBeanCache[NetMsgEvents.ADD_WINDOWS] = new KeyValuePair<Type, Type>(typeof(CPutWindows), typeof(SPutWindowRes));
		mAsyncCallBack = GetContextCallBack;
		BeginHttp();
	}

	/// <summary>
	/// Only one handler is held; a later call replaces it, and with none set every request gets an
	/// empty reply.
	/// </summary>
	public void RegEventCall(OnNewMsgDelegate newMsgCall)
	{
		mNewMsgCall = newMsgCall;
	}

	private void BeginHttp()
	{
		mListener = new HttpListener();
		mListener.Prefixes.Add(HTTP_LISTEN_URL);
		mListener.Start();
		mListener.BeginGetContext(mAsyncCallBack, mListener);
	}

	private void GetContextCallBack(IAsyncResult ar)
	{
		HttpListener httpListener = ar.AsyncState as HttpListener;
		if (!httpListener.IsListening)
		{
			return;
		}
		HttpListenerContext context = httpListener.EndGetContext(ar);
		// Re-armed before handling, so the next request can be accepted while this one is decoded
		// and answered.
		httpListener.BeginGetContext(mAsyncCallBack, httpListener);
		// Doubled slashes are collapsed and the text after '?' is the query; e.g.
		// //addWindow?mPid%3D5 gives the path /addWindow and the query mPid%3D5.
		string[] urlParts = context.Request.RawUrl.Replace("//", "/").Split('?');
		string urlEndFix = urlParts[0];
		string getParams = null;
		if (urlParts.Length > 1)
		{
			getParams = urlParts[1];
		}
		MsgInfoBase data = HandleMsg(urlEndFix, getParams);
		HttpListenerResponse response = context.Response;
		response.StatusCode = 200;
		response.ContentType = "charset=UTF-8";
		response.ContentEncoding = Encoding.ASCII;
		response.AppendHeader("Content-Type", "application/json;charset=UTF-8");
		string value = EncodeObjs(data);
		using (StreamWriter streamWriter = new StreamWriter(response.OutputStream, Encoding.UTF8))
		{
			streamWriter.Write(value);
			streamWriter.Close();
			response.Close();
		}
	}

	/// <summary>
	/// An unknown path throws KeyNotFoundException, which is logged and gives null, answered with an
	/// empty body. CreateInstance is given the simple Name, so message types must be declared
	/// outside any namespace.
	/// </summary>
	private MsgInfoBase HandleMsg(string urlEndFix, string getParams)
	{
		try
		{
			MsgInfoBase msgInfoBase = (MsgInfoBase)mUrlBeanCache[urlEndFix].Key.Assembly.CreateInstance(mUrlBeanCache[urlEndFix].Key.Name);
			// A bad number or a malformed query throws here and, like an exception from the
			// handler, is logged below and answered with an empty body.
			msgInfoBase.DecodeParams(getParams);
			return mNewMsgCall?.Invoke(msgInfoBase);
		}
		catch (Exception ex)
		{
            EldaliaLog.Error("e:"+ex.ToString());
		}
		return null;
	}

	/// <summary>
	/// No reply message, as HandleMsg gives for an unknown path, encodes as null: an empty body.
	/// </summary>
	private string EncodeObjs(MsgInfoBase info)
	{
		return info?.EncodeParams();
	}

	private T DecodeBytes<T>(byte[] bs)
	{
		mBinaryStream.SetLength(0L);
		mBinaryStream.Seek(0L, SeekOrigin.Begin);
		mBinaryStream.Write(bs, 0, bs.Length);
		mBinaryStream.Position = 0L;
		return (T)formatter.Deserialize(mBinaryStream);
	}

	public static byte[] ObjectToBytes(object obj)
	{
		using (MemoryStream memoryStream = new MemoryStream())
		{
			new BinaryFormatter().Serialize(memoryStream, obj);
			return memoryStream.ToArray();
		}
	}

	public static object BytesToObject(byte[] Bytes)
	{
		using (MemoryStream serializationStream = new MemoryStream(Bytes))
		{
			return new BinaryFormatter().Deserialize(serializationStream);
		}
	}

	/// <summary>
	/// Returns at once; the request and the callback run on a pool thread, and on any failure the
	/// callback is never called.
	/// </summary>
	public void SendHttpMsg(string urlEndFix, OnHttpResultDelegate call, MsgInfoBase cib)
	{
		Task.Run(delegate
		{
			SendHttpAsync(HTTP_SEND_URL, urlEndFix, call, cib);
		});
	}

	private void SendHttpAsync(string preFix, string urlEndFix, OnHttpResultDelegate call, MsgInfoBase cib)
	{

		// The reply object is created before the request; a path missing from mUrlBeanCache throws
		// here, inside the task, with no callback.
		MsgInfoBase msgInfoBase = (MsgInfoBase)mUrlBeanCache[urlEndFix].Value.Assembly.CreateInstance(mUrlBeanCache[urlEndFix].Value.Name);
		if (cib != null)
		{
			string query = cib.EncodeParams();
			if (query != null)
			{
				// e.g. CModifyWindowType with type 2 gives the path /modifyWinMode?type%3D2 on
				// port 39997 when Init was given NetType.UI.
				urlEndFix = urlEndFix + "?" + query;
			}
		}
		HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(preFix + urlEndFix);
		httpWebRequest.Method = "GET";
		httpWebRequest.UserAgent = null;
		HttpWebResponse httpWebResponse = null;
		try
		{
			httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
			StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8);
			string getParams = streamReader.ReadToEnd();
			// The body is the other side's escaped reply, decoded into the reply type's fields; an
			// empty body leaves the defaults, e.g. SPutWindowRes keeps retCode 1.
			msgInfoBase.DecodeParams(getParams);
			streamReader.Close();
			httpWebResponse.Close();
			if (call != null)
			{
				call(msgInfoBase);
			}
		}
		catch (Exception)
		{
			// Closing the response also closes its stream, so a failed decode leaves no connection
			// open.
			httpWebResponse?.Close();
		}
	}

	public static string ToHexString(byte[] bytes)
	{
		string result = string.Empty;
		if (bytes != null)
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach (byte b in bytes)
			{
				stringBuilder.AppendFormat("{0:x2}", b);
			}
			result = stringBuilder.ToString();
		}
		return result;
	}

	/// <summary>
	/// Keys are sorted with the culture-sensitive default comparer, the signature key and values
	/// blank after Trim are left out, each pair is written as key=value&amp;, and appSecret= plus
	/// the secret is appended; the HMAC-SHA256 is keyed with the secret's UTF-8 bytes and returned
	/// as uppercase hex. E.g. appId a and mac b sign the text appId=a&amp;mac=b&amp;appSecret=
	/// followed by the secret.
	/// </summary>
	private string GenHMacSHA256(Dictionary<string, string> jsonMap, string appSecret)
	{
		List<string> keys = new List<string>(jsonMap.Keys);
		keys.Sort();
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < keys.Count; i++)
		{
			if (!keys[i].Equals("signature"))
			{
				string value = jsonMap[keys[i]].Trim();
				if (value.Length > 0)
				{
					stringBuilder.Append(keys[i]).Append("=").Append(value)
						.Append("&");
				}
			}
		}
		stringBuilder.Append("appSecret=").Append(appSecret);
		// Debug writes nothing; the text passed to it stops short of the secret by cutting the
		// secret's length off the end.
		EldaliaLog.Debug("签名拼的字符串:" + stringBuilder.ToString(0, stringBuilder.Length - (appSecret ?? "").Length));
		using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(appSecret)))
		{
			return ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(stringBuilder.ToString()))).ToUpper();
		}
	}

	/// <summary>
	/// Values starting with [{ are inserted as raw JSON, all others are wrapped in quotes as they
	/// stand, and the trailing comma is then removed.
	/// </summary>
	private string Convert2Json(Dictionary<string, string> jsonMap)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("{");
		foreach (KeyValuePair<string, string> item in jsonMap)
		{
			if (item.Value.StartsWith("[{"))
			{
				stringBuilder.Append("\"").Append(item.Key).Append("\":")
					.Append(item.Value)
					.Append(",");
			}
			else
			{
				stringBuilder.Append("\"").Append(item.Key).Append("\":\"")
					.Append(item.Value)
					.Append("\",");
			}
		}
		stringBuilder.Remove(stringBuilder.Length - 1, 1);
		stringBuilder.Append("}");
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Builds the upgrade query, signs it and posts it as JSON on a pool thread; the raw response
	/// text goes to call, and a failure to get or read the response is swallowed without calling
	/// it.
	/// </summary>
	public void CheckVersion(OnVersionResultDelegate call)
    {
        string appSecret = "YOUR_APP_SECRET";
        string url = Consts.UPDATE_URL + "/tdp-api/f-operate/v1/getOperateUpgradeList";
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary.Add("appId", "YOUR_APP_ID");
        dictionary.Add("clientType", "eldalia_windows");
        string cpuId = CommonHelper.GetCpuId();
        // The fixed fallbacks keep dnum and mac from being empty.
        if (string.IsNullOrEmpty(cpuId))
        {
            dictionary.Add("dnum", "eldalia_windows");
        }
        else
        {
            dictionary.Add("dnum", cpuId);
        }
        List<string> macByWMI = CommonHelper.GetMacByWMI();
        if (macByWMI.Count > 0)
        {
            dictionary.Add("mac", macByWMI[0]);
        }
        else
        {
            dictionary.Add("mac", "D1:AA:59:19:E9:61");
        }
        // Starts with [{, so Convert2Json inserts it as a JSON array rather than a string.
        dictionary.Add("resourceList", "[{\"packageName\":\"eldalia_windows\",\"versionCode\":0}]");
        string systemVersion = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "productName", "").ToString();
        if (string.IsNullOrEmpty(systemVersion))
        {
            systemVersion = "Unknow System Version";
        }
        dictionary.Add("systemversion", systemVersion);
        // Signed before the signature key is added; GenHMacSHA256 would skip that key anyway.
        string signature = GenHMacSHA256(dictionary, appSecret);
        dictionary.Add("signature", signature);
        string jsonData = Convert2Json(dictionary);
        EldaliaLog.Info("发送版本的json:" + jsonData);
        Task.Run(delegate
        {
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/json;charset=utf-8";
            // The body is written outside the try, so a connection failure here throws inside the
            // task and call is not invoked.
            using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
            {
                streamWriter.Write(jsonData);
                streamWriter.Close();
            }
            try
            {
                HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8);
                string result = streamReader.ReadToEnd();
                EldaliaLog.Info("版本json返回:" + result);
                streamReader.Close();
                httpWebResponse.Close();
                call?.Invoke(result);
            }
            catch (Exception)
            {
            }
        });
    }

	/// <summary>
	/// Plain GET whose whole body goes to call on a pool thread; failures after the request is
	/// created are swallowed.
	/// </summary>
	public void SendVersionHttp(string url, OnVersionResultDelegate call)
	{
		Task.Run(delegate
		{
			HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
			httpWebRequest.Method = "GET";
			httpWebRequest.UserAgent = null;
			try
			{
				HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8);
				string data = streamReader.ReadToEnd();
				streamReader.Close();
				httpWebResponse.Close();
				call?.Invoke(data);
			}
			catch (Exception)
			{
			}
		});
	}

	/// <summary>
	/// If this URL has a thread that is downloading or stopping, the call is ignored, callback
	/// included; a finished or unstarted one is replaced by a new thread.
	/// </summary>
	public void DownloadFile(string url, string saveFileName, DownloadThread.UIThreadDelegate call)
	{
		DownloadThread downloadThread;
		if (mDownloadingMaps.TryGetValue(url, out downloadThread))
		{
			if (downloadThread.downloadState == DownloadState.DOWNLOADING || downloadThread.downloadState == DownloadState.STOPING)
			{
				return;
			}
			mDownloadingMaps.Remove(url);
		}
		downloadThread = new DownloadThread();
		mDownloadingMaps.Add(url, downloadThread);
		downloadThread.BeginDownload(url, saveFileName, call);
	}

	/// <summary>
	/// Removes the entry at once while the old thread runs on until it next checks its flag, so a
	/// later DownloadFile for the URL starts a fresh thread without waiting.
	/// </summary>
	public bool CancelDownload(string url)
	{
		DownloadThread downloadThread;
		if (mDownloadingMaps.TryGetValue(url, out downloadThread))
		{
			downloadThread.StopDownload();
			mDownloadingMaps.Remove(url);
			return true;
		}
		return false;
	}

	public DownloadThread GetDownloadThread(string url)
	{
		DownloadThread downloadThread;
		if (mDownloadingMaps.TryGetValue(url, out downloadThread))
		{
			return downloadThread;
		}
		return null;
	}

	/// <summary>
	/// Stops and closes the listener; its pending accept then meets the IsListening check in
	/// GetContextCallBack.
	/// </summary>
	public void Destory()
	{
		if (mListener != null)
		{
			mListener.Stop();
			mListener.Close();
			mListener = null;
		}
	}
}
