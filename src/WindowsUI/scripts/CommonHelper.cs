/*
 * Collects facts about this PC and its files. Most hardware facts come from QueryWmi, which runs
 * one WMI query and returns one trimmed property per result object, or an empty list on failure;
 * callers either take the first entry or count the entries. GetDirectxmajorVersion instead probes
 * the system folder for Direct3D DLLs. GenCurPCInfo combines the CPU, GPU, memory, free disk space
 * and Direct3D answers on a worker task and hands them to CfgHandler.WriteCompatibilityCfg. The
 * remaining helpers read the screen DPI ratio, a file's associated icon and a file's MD5 hash.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Management;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WindowsUI.scripts
{
    /// <summary>
    /// Reads this PC's hardware and files: WMI through System.Management, icons, md5.
    /// </summary>
    public static class CommonHelper
    {
        /// <summary>
        /// Bytes per gigabyte, 1024³, held as a float so that byte counts divide into fractional
        /// gigabytes.
        /// </summary>
        private const float GB = 1024f * 1024f * 1024f;

        /// <summary>
        /// One property of every object the WMI query returns; an empty list when WMI cannot be read.
        /// </summary>
        private static List<string> QueryWmi(string query, string property)
        {
            List<string> values = new List<string>();
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
                {
                    foreach (ManagementBaseObject obj in searcher.Get())
                    {
                        // A property that is present but null is skipped, so the list holds only
                        // real values.
                        object value = obj[property];
                        if (value != null)
                        {
                            // Trimming strips surrounding whitespace so callers get bare values.
                            values.Add(value.ToString().Trim());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Values already collected before an exception stay in the list, so a failure part
                // way through returns a partial list rather than an empty one.
                EldaliaLog.Waring("WMI " + query + ":" + ex.Message);
            }
            return values;
        }

        public static string GetCpuInfo()
        {
            List<string> names = QueryWmi("SELECT Name FROM Win32_Processor", "Name");
            // Only the first processor's name is kept, and it is an empty string when none is
            // returned.
            return names.Count > 0 ? names[0] : "";
        }

        public static string GetCpuId()
        {
            List<string> ids = QueryWmi("SELECT ProcessorId FROM Win32_Processor", "ProcessorId");
            return ids.Count > 0 ? ids[0] : "";
        }

        public static List<string> GetDisplayAdapterInfo()
        {
            return QueryWmi("SELECT Name FROM Win32_VideoController", "Name");
        }

        public static List<string> GetMacByWMI()
        {
            // The IPEnabled filter keeps only adapters with IP enabled, and each one adds its MAC
            // string.
            return QueryWmi("SELECT MACAddress FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = TRUE", "MACAddress");
        }

        /// <summary>
        /// Installed memory: the capacity of every memory module, added up.
        /// </summary>
        public static float GetTotalMemoryInGB()
        {
            long total = 0;
            foreach (string capacity in QueryWmi("SELECT Capacity FROM Win32_PhysicalMemory", "Capacity"))
            {
                // Capacity is the module size in bytes; two 8 GB modules give 17179869184.
                total += long.Parse(capacity);
            }
            // Dividing long by float gives float: 17179869184 / GB = 16.
            return total / GB;
        }

        /// <summary>
        /// The newest Direct3D runtime in the system folder: d3d12.dll gives 12, d3d11.dll 11 and so on.
        /// </summary>
        public static int GetDirectxmajorVersion()
        {
            string system = Environment.GetFolderPath(Environment.SpecialFolder.System);
            // The highest version is checked first, so a folder holding both d3d12.dll and
            // d3d11.dll yields 12. If none of 12–10 exist, d3d9.dll gives 9, otherwise 0.
            for (int version = 12; version >= 10; version--)
            {
                if (File.Exists(Path.Combine(system, "d3d" + version + ".dll")))
                {
                    return version;
                }
            }
            return File.Exists(Path.Combine(system, "d3d9.dll")) ? 9 : 0;
        }

        public static bool HasCheckCompatibility()
        {
            return File.Exists(CfgHandler.COMPATIBILITY_CHECK_RESULT_CFG);
        }

        /// <summary>
        /// Reads this PC on a worker thread and saves it as the compatibility result.
        /// </summary>
        public static void GenCurPCInfo()
        {
            // The method returns at once without waiting, so HasCheckCompatibility can still be
            // false until the task has written the file.
            Task.Run(delegate
            {
                CompatibilityInfo info = new CompatibilityInfo();
                info.cpuInfo = GetCpuInfo();
                info.gpuInfo = GetDisplayAdapterInfo();
                info.ram = GetTotalMemoryInGB();
                // This is the drive holding the application's base folder.
                DriveInfo drive = new DriveInfo(Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory));
                // Free bytes divided by GB are truncated to whole gigabytes, so 53.7 becomes 53.
                info.diskFreeMem = (long)(drive.AvailableFreeSpace / GB);
                info.dxVersion = GetDirectxmajorVersion();
                CfgHandler.WriteCompatibilityCfg(info);
            });
        }

        /// <summary>
        /// True while a plugged-in device whose name contains "Eldalia" is present.
        /// </summary>
        public static bool QueryEldaliaUsbLinked()
        {
            // The % wildcards on both sides match the text anywhere in the device name.
            return QueryWmi("SELECT Name FROM Win32_PnPEntity WHERE Name LIKE '%Eldalia%'", "Name").Count > 0;
        }

        /// <summary>
        /// Screen pixels per WPF unit: the system DPI over 96.
        /// </summary>
        public static float GetScreenRatio()
        {
            // A Graphics built for the null window handle reports the screen's DPI; 144 DPI gives
            // 1.5.
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                return graphics.DpiX / 96f;
            }
        }

        public static ImageSource GetIcon(string fileName)
        {
            // A null, empty or missing path returns null instead of throwing.
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return null;
            }
            using (Icon icon = Icon.ExtractAssociatedIcon(fileName))
            {
                // Int32Rect.Empty takes the whole icon, and the bitmap is built before the using
                // block disposes the icon.
                return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
        }

        public static string GetMD5HashFromFile(string fileName)
        {
            using (FileStream file = File.OpenRead(fileName))
            using (MD5 md5 = MD5.Create())
            {
                // The stream is hashed in full, and the digest bytes are passed to ToHexString.
                return NetMsgConnector.ToHexString(md5.ComputeHash(file));
            }
        }
    }
}
