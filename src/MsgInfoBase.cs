using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Messages travel as name=value pairs built from the public fields of the subclass.
/// </summary>
public class MsgInfoBase
{
    public void DecodeParams(Dictionary<string, string> getParams)
    {
        FieldInfo[] fields = GetType().GetFields();
        for (int i = 0; i < fields.Length; i++)
        {
            string name = fields[i].Name;
            string value;
            if (getParams.TryGetValue(name, out value))
            {
                fields[i].SetValue(this, NetMsgEvents.ConvertType(fields[i].FieldType, value));
            }
        }
    }

    public void DecodeParams(string p)
    {
        if (p == null || p == "")
        {
            return;
        }
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        // EncodeParams escapes each value and then the whole string, separators included, so it is
        // unescaped as a whole before splitting and each value once more after. A pair without '='
        // or a repeated name throws.
        p = Uri.UnescapeDataString(p);
        string[] pairs = p.Split('&');
        for (int i = 0; i < pairs.Length; i++)
        {
            string[] pair = pairs[i].Split('=');
            dictionary.Add(pair[0], Uri.UnescapeDataString(pair[1]));
        }
        DecodeParams(dictionary);
    }

    /// <summary>
    /// Null fields are skipped, and the result is null if every field is null. Each value is
    /// escaped, so '&amp;' and '=' in it survive. For example, CModifyWindowType with type 2 gives
    /// "type%3D2".
    /// </summary>
    public string EncodeParams()
    {
        FieldInfo[] fields = GetType().GetFields();
        string text = "";
        bool hasValue = false;
        for (int i = 0; i < fields.Length; i++)
        {
            string name = fields[i].Name;
            object value = fields[i].GetValue(this);
            if (value != null)
            {
                text = string.Concat(text, name, "=", Uri.EscapeDataString(value.ToString()), (i == fields.Length - 1) ? "" : "&");
                hasValue = true;
            }
        }
        if (hasValue)
        {
            return Uri.EscapeDataString(text);
        }
        return null;
    }
}
public class CPutWindows : MsgInfoBase
{
	public int mPid;

	public long mHwd;

	public string mFileName;

	public long mReplacePid;

	public int position;
}
public class SPutWindowRes : MsgInfoBase
{
	public int retCode = 1;
}
public class CModifyWindowType : MsgInfoBase
{
	public int type;
}
public class CDefaultResult : MsgInfoBase
{
	public int retCode = -1;
}
