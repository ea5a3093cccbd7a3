/*
 * Holds the message paths and turns query text into field values: strings as they are, int and
 * long parsed, and any other type null.
 */
using System;

using WindowsUI;

public class UrlBeanLink
{
	public string mUrl;

	public Type mLinkObj;
}
public class NetMsgEvents
{
	private static Type intType = typeof(int);

	private static Type longType = typeof(long);

	private static Type stringType = typeof(string);

	public const string MODIFY_WINDOWS_MODE = "/modifyWinMode";

	public const string ADD_WINDOWS = "/addWindow";

	public static object ConvertType(Type t, string v)
	{
		if (t == stringType)
		{
			return v;
		}
		if (t == intType)
		{
			// Parse throws FormatException on non-numeric text, which HandleMsg logs.
			return int.Parse(v);
		}
		if (t == longType)
		{
			return long.Parse(v);
		}
		return null;
	}
}
