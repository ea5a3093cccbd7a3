/*
 * Key-value store that CfgHandler saves to and loads from JSON.
 */
using System.Collections.Generic;

[System.Serializable]
public class LocalDb
{
    public Dictionary<string,object> localInfo = new Dictionary<string,object>();
    public T Get<T>(string key)
    {
        return Get(key, default(T));
    }
    public T Get<T>(string key, T defaultValue)
    {
        object value;
        if (localInfo.TryGetValue(key, out value))
        {
            // Unboxing to another type throws, e.g. an int read as long; numbers loaded from JSON
            // may come back as other types.
            return (T)value;
        }
        return defaultValue;
    }
}
