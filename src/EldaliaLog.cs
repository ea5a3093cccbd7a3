/*
 * Writes timestamped log lines to one file per process under ./Logs. Init opens the file and logs
 * environment details once; Info, Waring and Error prefix a level letter and the time, any call
 * before Init is dropped, and Debug does nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;

using WindowsUI.scripts;

public class EldaliaLog
{
	private static string LogPath = string.Empty;

	private static StreamWriter m_logWriter;

	public static void Init(string tag = "")
	{
		if (m_logWriter != null)
		{
			return;
		}
		// The name holds the tag and the start time to the second; Init returns early once a
		// writer exists, so a later tag is ignored.
		string fileName = "/" + DateTime.Now.ToString($"[LOG_Space{tag}]MM_dd HH_mm_ss") + ".log";
		string logPath = GetLogPath();
		if (!Directory.Exists(logPath))
		{
			Directory.CreateDirectory(logPath);
		}
		LogPath = logPath + fileName;
		m_logWriter = new StreamWriter(LogPath);
		// Each line reaches the file at once, so lines written before a crash are kept.
		m_logWriter.AutoFlush = true;
		Info("日志初始化成功!");
		TagEnv();
	}

	private static void TagEnv()
	{
		Info("env-----------------------");
		Info("当前运行路径:" + Environment.CurrentDirectory);
		Info("平台标识符和版本号:" + Environment.OSVersion.ToString());
		Info("是否是64位:" + Environment.Is64BitOperatingSystem.ToString());
		Info("cpu:" + CommonHelper.GetCpuInfo());
		List<string> displayAdapterInfo = CommonHelper.GetDisplayAdapterInfo();
		// Logs only the last adapter; an empty list makes this index throw.
		Info("gpu:" + displayAdapterInfo[displayAdapterInfo.Count - 1]);
		Info("ram:" + CommonHelper.GetTotalMemoryInGB().ToString());
		Info("dxVersion:" + CommonHelper.GetDirectxmajorVersion().ToString());
		Info("env-----------------------end");
	}

	private static string GetLogPath()
	{
		return "./Logs";
	}

	private static string GetTime()
	{
		return DateTime.Now.ToString("[MM-dd HH:mm:ss fff]");
	}

	public static void Debug(params object[] ps)
	{
	}

	public static void Info(params object[] ps)
	{
		Flush("[I]" + GetTime() + List2Str(" ", ps));
	}

	public static void Waring(params object[] ps)
	{
		Flush("[W]" + GetTime() + List2Str(" ", ps));
	}

	public static void Error(params object[] ps)
	{
		Flush("[E]" + GetTime() + List2Str(" ", ps));
	}

	/// <summary>
	/// Joins values with the separator and writes null as the text null; e.g. Info("a", null, 3)
	/// logs [I], the time, then directly a null 3.
	/// </summary>
	private static string List2Str(string spe, params object[] content)
	{
		string text = string.Empty;
		for (int i = 0; i < content.Length; i++)
		{
			if (i > 0)
			{
				text += spe;
			}
			if (content[i] == null)
			{
				text += "null";
			}
			else
			{
				text += content[i].ToString();
			}
		}
		return text;
	}

	private static void Flush(object content)
	{
		if (m_logWriter != null)
		{
			m_logWriter.WriteLine(content);
		}
	}
}
