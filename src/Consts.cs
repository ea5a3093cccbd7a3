/// <summary>
/// Application-wide constants and static settings; UPDATE_URL, UPDATE_EXE, HelpContent and
/// FilterFiles are filled by CfgHandler.ReadConstCfg, which also derives UPDATE_VERSION_URL.
/// </summary>
public class Consts {
	public const bool DEBUG = false;

	public const string PAGE_COMPATIBILITY_TEST = "pages/CompatibilityTest.xaml";
	public const string PAGE_ENTER_CHECK = "pages/EnterCheckPage.xaml";
	public const string BEGIN_INTERACTION = "pages/IntercationPage.xaml";

	public static string AppName = "";

	public static string CopyRight = "";

	public static string HelpContent = "";

	public static string FilterFiles = "";

	/// <summary>
	/// Stays null until ReadConstCfg reads an updateUrl line.
	/// </summary>
	public static string UPDATE_URL;

	public static string UPDATE_VERSION_URL;

	public static string UPDATE_EXE;

	public const string UPDATE_SAVE_PATH = "./lib/temp";

	public const long VERSION_CODE = 20230210L;

	public const string VERSION_NAME = "1.0.0";
}
