/*
 * Describes saved window layouts: WindowsCfg keeps one WindowsTabCfg per type value, each with a
 * list of ProcessCfgInfo entries that record a window's slot index, process id, handle and
 * executable path, and CfgHandler saves and loads it as JSON.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;

[System.Serializable]
public class ProcessCfgInfo
{
	public int pid;

	public int index;

	public long hwd;

	public string fileName;

	public void RefreshValue(InteractionImgCacheInfo info)
	{
		index = info.index;
		pid = info.mPid;
		hwd = info.mHwd.ToInt64();
		// A pid of 0 or less, such as the -1 left by Free, stores an empty path; for a pid with no
		// running process GetProcessById throws ArgumentException.
		if (pid > 0)
		{
			using (Process process = Process.GetProcessById(pid))
			{
				if (process != null)
				{
					fileName = process.MainModule.FileName;
				}
			}
		}
		else
		{
			fileName = "";
		}
	}
}
public class WindowsCfg
{
	public List<WindowsTabCfg> tabCacheInfos = new List<WindowsTabCfg>();

	public int type;

	public bool closeBg;

	public void UpdateTableContent(int type, List<ProcessCfgInfo> infoList)
	{
		WindowsTabCfg windowsTabCfg = null;
		for (int i = 0; i < tabCacheInfos.Count; i++)
		{
			if (tabCacheInfos[i].type == type)
			{
				windowsTabCfg = tabCacheInfos[i];
				break;
			}
		}
		if (windowsTabCfg == null)
		{
			windowsTabCfg = new WindowsTabCfg();
			windowsTabCfg.type = type;
			tabCacheInfos.Add(windowsTabCfg);
		}
		// Stores the caller's list itself, replacing the tab's previous list.
		windowsTabCfg.infoList = infoList;
	}

	public WindowsTabCfg GetTabCfg(int type)
	{
		for (int i = 0; i < tabCacheInfos.Count; i++)
		{
			if (tabCacheInfos[i].type == type)
			{
				return tabCacheInfos[i];
			}
		}
		return null;
	}
}
[System.Serializable]
public class WindowsTabCfg
{
	public List<ProcessCfgInfo> infoList = new List<ProcessCfgInfo>();

	public int type;
}
