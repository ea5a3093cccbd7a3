/*
 * Turns an update-check JSON response into this object and exposes details from the first entry of
 * its data list. DeserializeJson deserializes with a custom converter, then calls Init, which
 * parses that entry's instrodution text as nested JSON into fixData. Accessors return an empty
 * string when data is empty or fixData is unset.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace WindowsUI.scripts
{
    public class JALLANORUpdateOSSResData
    {
        public int code;
        public string msg;
        public List<JALLANORUpdateAPPData> data = new List<JALLANORUpdateAPPData>();
        public string timestamp;
        public InstrodutionFixData fixData;

        public static JALLANORUpdateOSSResData DeserializeJson(string json)
        {
            JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
            javaScriptSerializer.RegisterConverters(new[] { new DataObjectJavaScriptConverter() });
            JALLANORUpdateOSSResData updateData = javaScriptSerializer.Deserialize<JALLANORUpdateOSSResData>(json);
            // Init must run after deserialization because fixData comes from data, not directly
            // from the JSON.
            updateData.Init();
            return updateData;
        }

        public void Init()
        {
            if (data.Count<=0)
            {
                return;
            }
            // Only data[0] is read; later entries are ignored.
            fixData = new JavaScriptSerializer().Deserialize<InstrodutionFixData>(
                data[0].instrodution);
        }

        /// <summary>
        /// 检查是否有新版本OTA升级
        /// </summary>
        public bool HasNewVersion()
        {
            if (data.Count <= 0)
            {
                return false;
            }
            // True only when the first entry's versionCode is strictly greater than
            // Consts.VERSION_CODE, so an equal code means no update.
            return Consts.VERSION_CODE < data[0].versionCode;
        }

        public string DownloadUrl
        {
            get
            {
                if (data.Count <= 0)
                {
                    return "";
                }
                return data[0].ossUrl;
            }
        }

        public string Md5 
        {
            get
            {
                if (data.Count <= 0)
                {
                    return "";
                }
                return data[0].md5;
            }
        }

        public string VersionName
        {
            get
            {
                if (fixData==null)
                {
                    return "";
                }
                return fixData.versionName;
            }
        }

        public string Instrodution
        {
            get
            {
                if (fixData == null)
                {
                    return "";
                }
                return fixData.instrodution;
            }
        }
    }
}
