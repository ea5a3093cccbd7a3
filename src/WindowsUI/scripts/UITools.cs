/*
 * Holds the update-response data types and a JavaScriptSerializer converter for them.
 * WaitUnityHandler starts an external program on a background thread, minimizes the app and
 * restores the main window when the program exits. WatchProcessLiveHandler polls registered window
 * handles and reports closed ones on the UI thread. The file also defines SetDisplayConfig flag
 * constants. WaitUnityHandler's fields are read and cleared both by the UI thread and by its
 * launch thread, while the watch list is shared under a lock.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Web.Script.Serialization;
using System.Management;
using System.Threading;

namespace WindowsUI.scripts
{
    [Serializable]
    public class JALLANORUpdateAPPData
    {
        public int id;
        public string packageName;
        public string appName;
        public long versionCode;
        public string instrodution;
        public string md5;
        public string apkSign;
        public long appSize;
        public string ossUrl;
        public string versionName;
        public string icon;
        public long createTime;
        public string installMode;
        public int upgradeMode;
        public string type;
        public int installPackage;
        public string installType;
        public string accumulateCoun;
        public string delayLevel;
        public string installTimeing;
        public string space;
        public string storage;
        public string loadingTime;
        public string killFlag;
        public string multilingual;
    }

    public class InstrodutionFixData
    {
        public string versionName;
        public string instrodution;
        public string nextStartExe;
    }

    /// <summary>
    /// Lets JavaScriptSerializer build JALLANORUpdateOSSResData by hand; only the "data" key is
    /// read, and a response without it leaves data unset instead of failing.
    /// </summary>
    public class DataObjectJavaScriptConverter : JavaScriptConverter
    {
        /// <summary>
        /// This is the only type the serializer routes to this converter.
        /// </summary>
        private static readonly Type[] _supportedTypes = new Type[] { typeof(JALLANORUpdateOSSResData) };

        public override IEnumerable<Type> SupportedTypes
        {
            get { return _supportedTypes; }
        }

        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            // For any other type, null is returned.
            if (type == typeof(JALLANORUpdateOSSResData))
            {
                JALLANORUpdateOSSResData res = new JALLANORUpdateOSSResData();
                if (dictionary.ContainsKey("data")) res.data = serializer.ConvertToType<List<JALLANORUpdateAPPData>>(dictionary["data"]);
                return res;
            }
            else return null;
        }

        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            // An empty dictionary, so serializing through this converter yields an empty JSON
            // object.
            return new Dictionary<string, object>();
        }
    }

    public class WaitUnityHandler
    {
        /// <summary>
        /// A single shared instance, which IntercationPage uses as WaitUnityHandler.handler.
        /// </summary>
        public static readonly WaitUnityHandler handler = new WaitUnityHandler();
        private Thread m_Thread;
        private System.Diagnostics.Process m_unityProcess;
        private MainWindow m_MainWindow;
        public void StartUnity(MainWindow mm) 
        {
            // A non-null thread means a launch is still in progress, so a second call changes
            // nothing. The thread clears the field when the program exits.
            if (m_Thread != null) return;
            m_MainWindow = mm;
            m_Thread = new Thread(StartUnityByThread);
            m_Thread.IsBackground = true;
            m_Thread.Start();
            // The app's main window is minimized at once; OnUnityClose later restores the
            // MainWindow passed in.
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
            EldaliaLog.Debug("WaitUnityHandler.StartUnity:" + DateTime.UtcNow.ToString());
        }

        public bool UnityHasInWork
        {
            // This is true from a successful start until the program exits or StopUnityThread
            // runs.
            get { return m_unityProcess != null; }
        }

        private void StartUnityByThread()
        {
            if (m_unityProcess != null) return;
            // The path is relative to the current working directory, not to the executable's
            // folder. A viewer that cannot be started is logged, and the window is restored below.
            try
            {
                m_unityProcess = System.Diagnostics.Process.Start(".\\lib\\EldaliaWindows.exe");
            }
            catch (Exception ex)
            {
                EldaliaLog.Error("WaitUnityHandler.StartUnity:" + ex);
            }
            // A local copy, since StopUnityThread may clear the field at any moment.
            System.Diagnostics.Process process = m_unityProcess;
            if (process != null)
            {
                // Blocks this background thread until the program exits; a kill from
                // StopUnityThread also ends the wait.
                process.WaitForExit();
            }
            // Both fields are cleared before the restore is posted, which lets a new StartUnity
            // proceed.
            m_Thread = null;
            m_unityProcess = null;
            process?.Dispose();
            EldaliaLog.Debug("WaitUnityHandler.EndUnity:" + DateTime.UtcNow.ToString());
            // WindowState must be set on the UI thread, so the restore is posted through the
            // dispatcher. It runs even when the start failed.
            m_MainWindow.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new UnityCloseDelegate(OnUnityClose));
        }

        public void StopUnityThread()
        {
            // A local copy, since the watcher thread may clear the field at any moment.
            System.Diagnostics.Process process = m_unityProcess;
            if (process != null)
            {
                // After the kill, the launch thread's WaitForExit returns and that thread runs its
                // cleanup and the window restore.
                process.Kill();
                m_unityProcess = null;
            }
        }

        private void OnUnityClose() 
        {
            m_MainWindow.WindowState = WindowState.Normal;
        }

        public delegate void UnityCloseDelegate();

        public void LeaveUI() 
        {
        }
    }

    class WatchProcessLiveHandler
    {
        /// <summary>
        /// Guarded by locking the list itself, because RegProcessHwd runs on the caller's thread
        /// while the watch thread scans and removes entries.
        /// </summary>
        public List<IntPtr> mWatchPtrs = new List<IntPtr>();
        private MainWindow m_MainWindow;
        private Thread m_Thread;

        public delegate void ProcessCloseCall(IntPtr hwd);
        /// <summary>
        /// Called on the UI thread with each closed handle; when it is null, closures go
        /// unreported.
        /// </summary>
        public ProcessCloseCall mProcessCloseCallBack;

        public void Start(MainWindow mm) 
        {
            m_MainWindow = mm;
            // Each Start creates another background polling thread. Its loop has no exit, so it
            // ends only when the process does.
            m_Thread = new Thread(StartWatchThread);
            m_Thread.IsBackground = true;
            m_Thread.Start();
        }

        public void RegProcessHwd(IntPtr hwd) 
        {
            lock (mWatchPtrs)
            {
                for (int i = 0; i < mWatchPtrs.Count; i++)
                {
                    // A handle already in the list is not added again.
                    if (mWatchPtrs[i].ToInt32() == hwd.ToInt32()) return;
                }
                mWatchPtrs.Add(hwd);
            }
        }

        private void StartWatchThread() 
        {
            while(true)
            {
                lock (mWatchPtrs)
                {
                    for (int i = 0; i < mWatchPtrs.Count; i++)
                    {
                        // IsWindow returns false once the handle no longer names a window.
                        if (DLLHelper.IsWindow(mWatchPtrs[i]) == false)
                        {
                            // A dead handle leaves the list as it is posted, so it is posted once.
                            m_MainWindow.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ProcessCloseCall(OnAppClose), mWatchPtrs[i]);
                            // The i-- keeps the scan on the element that shifted into the removed
                            // slot. For example, removing b from [a,b,c] at i=1 moves c to index
                            // 1, and the loop then rechecks index 1.
                            mWatchPtrs.RemoveAt(i--);
                        }
                    }
                }
                // The lock is released during the 100 ms sleep, so registrations can be added
                // between scans.
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// The watch thread has already removed the handle as it posted it.
        /// </summary>
        private void OnAppClose(IntPtr hwd) 
        {
            if (mProcessCloseCallBack != null) mProcessCloseCallBack(hwd);
        }
    }

    /// <summary>
    /// These are flags for SetDisplayConfig and are combined with OR. For example, SDC_APPLY |
    /// SDC_TOPOLOGY_EXTEND is 0x84.
    /// </summary>
    public class DISPLAY_TYPE
    {
        public const uint SDC_APPLY = 0x00000080;
        public const uint SDC_TOPOLOGY_INTERNAL = 0x00000001;
        public const uint SDC_TOPOLOGY_CLONE = 0x00000002;
        public const uint SDC_TOPOLOGY_EXTERNAL = 0x00000008;
        public const uint SDC_TOPOLOGY_EXTEND = 0x00000004;
    }
}
