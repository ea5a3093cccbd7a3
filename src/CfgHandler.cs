/*
 * Loads and saves the program's settings: ReadConstCfg parses key=value lines from the const file
 * into Consts, and the rest of the methods map JSON files under ./lib to typed objects through
 * WriteCfg and ReadCfg, both with JavaScriptSerializer and UTF-8. The relative paths resolve
 * against the process's current directory. The key-value store is read from disk on its first use
 * and then kept in mLocalDb, and each SetLocalDb rewrites the whole file from that cached copy.
 */
using System;
using System.IO;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Threading;

using WindowsUI;
using WindowsUI.scripts;

public class CfgHandler
{
	public const string CFG_ROOT = "./lib/cfgs";
	public const string TMP_ROOT = "./lib/temp";

	public const string blacklist_sub_file = "./lib/cfgs/Blacklist_sub.json";

	public const string blacklist_file = "./lib/cfgs/Blacklist.json";

	/// <summary>
	/// Reads and writes share one file, so ReadProcessCfg returns what WriteProcessCfg last saved.
	/// </summary>
	private const string SHOW_PROCESS_CFG = "./lib/temp/WindowsCfg.json";

	private const string SHOW_PROCESS_CFG_WRITE_PATH = "./lib/temp/WindowsCfg.json";

	public const string COMPATIBILITY_CHECK_RESULT_CFG = "./lib/cfgs/compatibility.json";

	public const string COMPATIBILITY_LIMIT_CFG = "./lib/cfgs/compatibility_limit.json";

	public const string CONST_CFG = "./lib/cfgs/const.txt";

	public const string NEW_VERSION_INFO = "./lib/temp/newVersionInfo.json";

	public const string UNITY_CFG_INFO = "./lib/temp/unity_cfg.json";

	private static LocalDb mLocalDb;
	public const string LOCAL_DB = "./lib/temp/win_ui_localdb.json";

	public static void ReadConstCfg()
	{
		// Only the first two parts of each '=' split are used, so a value holding '=' is cut
		// there; a matched key with no '=' throws IndexOutOfRangeException, and any other line is
		// skipped.
		string[] lines = File.ReadAllLines(CONST_CFG, Encoding.UTF8);
		foreach (string line in lines)
		{
			string[] parts = line.Split('=');
			if (parts[0].Equals("updateUrl"))
			{
				Consts.UPDATE_URL = parts[1];
				EldaliaLog.Info("Consts.UPDATE_URL:" + Consts.UPDATE_URL);
			}
			else if (parts[0].Equals("update_exe"))
			{
				Consts.UPDATE_EXE = parts[1];
				EldaliaLog.Info("Consts.UPDATE_EXE:" + Consts.UPDATE_EXE);
			}
			else if (parts[0].Equals("help"))
			{
				Consts.HelpContent = parts[1];
				EldaliaLog.Info("Consts.HelpContent:" + Consts.HelpContent);
			}
			else if (parts[0].Equals("filter_files"))
			{
				Consts.FilterFiles = parts[1];
				EldaliaLog.Info("Consts.filter_files:" + Consts.FilterFiles);
			}
		}
		// Set after the loop: updateUrl=abc gives abc/version.txt, and with no updateUrl ever read
		// the null concatenates as empty, giving /version.txt.
		Consts.UPDATE_VERSION_URL = Consts.UPDATE_URL + "/version.txt";
	}

	public static void WriteProcessCfg(WindowsCfg wc)
	{
		WriteCfg(SHOW_PROCESS_CFG_WRITE_PATH, wc);
	}

	public static void SetLocalDb(string key, object value)
	{
		CheckAndCreateLocalDb();
		mLocalDb.localInfo[key] = value;
		WriteCfg(LOCAL_DB, mLocalDb);
	}


	public static T GetLocalDbValue<T>(string key, T defaultValue = default(T))
	{
		CheckAndCreateLocalDb();
		return mLocalDb.Get(key, defaultValue);
	}

	/// <summary>
	/// Leaves mLocalDb non-null: loaded from the file if it exists, otherwise a new empty store.
	/// </summary>
	private static void CheckAndCreateLocalDb()
	{
		if (mLocalDb == null)
		{

			mLocalDb = ReadCfg<LocalDb>(LOCAL_DB);
		}
		if (mLocalDb == null)
		{
			mLocalDb = new LocalDb();
		}
	}

	public static WindowsCfg ReadProcessCfg()
	{
		return ReadCfg<WindowsCfg>(SHOW_PROCESS_CFG);
	}

	public static CompatibilityInfo ReadLimitCompatibilityCfg()
	{
		// A missing file gives null from ReadCfg, and this call then throws
		// NullReferenceException.
		CompatibilityInfo compatibilityInfo = ReadCfg<CompatibilityInfo>(COMPATIBILITY_LIMIT_CFG);
		compatibilityInfo.InitLimitInfos();
		return compatibilityInfo;
	}

	public static CompatibilityInfo ReadCompatibilityCfg()
	{
		return ReadCfg<CompatibilityInfo>(COMPATIBILITY_CHECK_RESULT_CFG);
	}

	public static void WriteCompatibilityCfg(CompatibilityInfo cfg)
	{
		WriteCfg(COMPATIBILITY_CHECK_RESULT_CFG, cfg);
	}

	public static void WriteCfg(string path, object o)
	{
		string contents = new JavaScriptSerializer().Serialize(o);
		string directoryName = Path.GetDirectoryName(path);
		if (!Directory.Exists(directoryName))
		{
			Directory.CreateDirectory(directoryName);
		}
		File.WriteAllText(path, contents, Encoding.UTF8);
	}

	/// <summary>
	/// A missing file gives default(T), which is null for classes; malformed JSON throws from
	/// Deserialize.
	/// </summary>
	public static T ReadCfg<T>(string path)
	{
		if (!File.Exists(path))
		{
			return default(T);
		}
		string input = File.ReadAllText(path, Encoding.UTF8);
		return new JavaScriptSerializer().Deserialize<T>(input);
	}
}
