/*
 * Drives the self-update dialog, which shows an up-to-date panel, a download-progress panel or a
 * ready-to-install panel. The choice depends on whether the main window reports a new version and
 * whether a local package with the expected MD5 already exists. Download callbacks arrive through
 * _OnDownloadProgressUpdate, which throttles them and marshals them onto the UI thread for
 * OnDownloadProgressUpdate to render. A successful download reruns CheckPageVisible to verify the
 * package. Installing starts the external update program with the package details and then exits
 * this process.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using WindowsUI.scripts;
using WindowsUI.styles;

namespace WindowsUI.pages
{
    /// <summary>
    /// UpdatingWindow.xaml 的交互逻辑
    /// UpdatingWindow.xaml interaction logic
    /// </summary>
    public partial class UpdatingWindow : Window
    {
        /// <summary>
        /// Minimum gap in milliseconds between forwarded progress updates.
        /// </summary>
        private long mUpdateTimeLimit = 100;

        /// <summary>
        /// Millisecond timestamp of the last forwarded progress update; starting at zero lets the
        /// first one through.
        /// </summary>
        private long mCurUpdateTime = 0;

        public string fileUrl { get { return MainWindow.Instance().newVersionInfo.DownloadUrl; } }

        public string localUpdatePackageFile { get { return "./lib/temp/updatePack.zip"; } }

        public UpdatingWindow()
        {
            MainWindow.Instance().onDialogStateChange(true);
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.Manual;
            this.Top = MainWindow.Instance().Top + 154;
            this.Left = MainWindow.Instance().Left + 216;
            this.curVersion.Content = "当前版本号:" + Consts.VERSION_NAME;
            CheckPageVisible();
        }

        private void CheckPageVisible()
        {
            if (MainWindow.Instance().hasNewVersion)
            {
                NewVersionDownloadSucText.Content = NewVersion.Content = "新版本" + MainWindow.Instance().newVersionInfo.VersionName;
                NetMsgConnector.ins.GetDownloadThread(this.fileUrl);

                // The package counts as ready only if it exists and its MD5 matches the version
                // info; a partial or stale file falls through to a fresh download.
                if (File.Exists(localUpdatePackageFile) && MainWindow.Instance().newVersionInfo.Md5.Equals(CommonHelper.GetMD5HashFromFile(localUpdatePackageFile)))
                {
                    this.downloadFinishObj.Visibility = Visibility.Visible;
                    this.isNewestVersion.Visibility = this.downloadingObj.Visibility = Visibility.Hidden;
                }
                else
                {
                    EldaliaLog.Debug("本地文件不存在，或者文件md5值不一致。重新下载："+MainWindow.Instance().newVersionInfo.Md5);
                    this.isNewestVersion.Visibility = this.downloadFinishObj.Visibility = Visibility.Hidden;
                    this.downloadingObj.Visibility = Visibility.Visible;
                    NetMsgConnector.ins.DownloadFile(this.fileUrl, this.localUpdatePackageFile, this._OnDownloadProgressUpdate);
                }
            }
            else
            {
                this.isNewestVersion.Visibility = Visibility.Visible;
                this.downloadingObj.Visibility = this.downloadFinishObj.Visibility = Visibility.Hidden;
            }
        }

        private void _OnDownloadProgressUpdate(long cur, long total, DownloadUpdateState progressState)
        {
            // Completion, cancel and error states are always forwarded, so none is dropped by
            // throttling.
            if (progressState != DownloadUpdateState.UPDATE_PROGRESS)
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new DownloadThread.UIThreadDelegate(this.OnDownloadProgressUpdate), cur, total, progressState);
                return;
            }
            //优化太频繁的收到消息会吧UI线程卡住
            long now = DateTime.Now.Ticks / 10000;
            if (now - this.mCurUpdateTime > this.mUpdateTimeLimit)
            {
                this.mCurUpdateTime = now;
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new DownloadThread.UIThreadDelegate(this.OnDownloadProgressUpdate), cur, total, progressState);
            }
        }


        void OnDownloadProgressUpdate(long cur, long total, DownloadUpdateState state)
        {
            // Runs on the UI thread through the dispatcher; the progress Frame's content must be
            // an UpdatingProgress.
            UpdatingProgress progress = (UpdatingProgress)this.progressFrame.Content;
            if (state == DownloadUpdateState.CANCEL_SUC)
            {
                this.Close();
            }
            else if (state != DownloadUpdateState.DOWNLOAD_ERROR_RETRY)
            {
                if (state == DownloadUpdateState.UPDATE_PROGRESS)
                {
                    // Float division avoids integer truncation: 5 MB of 20 MB gives 0.25, shown as
                    // 25% and 5.00M/20.00M.
                    int percent = (int)((cur / (total * 1.0f)) * 100);
                    progress.SetProgress(percent);
                    this.progressPercent.Content = percent.ToString() + "%";
                    float totalM = total * 1.0f / (1024 * 1024), curM = (cur) * 1.0f / (1024 * 1024);
                    this.progressBytes.Content = curM.ToString("f2") + "M/" + totalM.ToString("f2") + "M";
                }
                else if (state == DownloadUpdateState.DOWNLOAD_SUC)
                {
                    // Rechecks rather than switching panels directly, so the finished package is
                    // verified against the MD5 before install is offered.
                    CheckPageVisible();
                }
            }
        }

        private void Button_Close_Windows_Click(object sender, RoutedEventArgs e)
        {
            //取消更新， 清理本地数据
            if (!NetMsgConnector.ins.CancelDownload(this.fileUrl))
            {
                this.Close();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            MainWindow.Instance().onDialogStateChange(false);
            base.OnClosed(e);
        }

        private void cancelClick_Click(object sender, RoutedEventArgs e)
        {
            NetMsgConnector.ins.CancelDownload(this.fileUrl);
            // ShowDialog is modal, so this handler blocks until the UpdateCheck window closes.
            UpdateCheck check = new UpdateCheck();
            check.ShowDialog();
        }

        private void installNowClick_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(Consts.UPDATE_EXE); 
            // The arguments are space-separated, so an empty start program gets a quoted default,
            // and a path containing spaces is wrapped in quotes unless it already ends with one.
            if (string.IsNullOrEmpty(MainWindow.Instance().newVersionInfo.fixData.nextStartExe))
            {
                MainWindow.Instance().newVersionInfo.fixData.nextStartExe = "\"MELVONIA Mirror Studio.exe\"";
            }
            else if (MainWindow.Instance().newVersionInfo.fixData.nextStartExe.Contains(" ") && !MainWindow.Instance().newVersionInfo.fixData.nextStartExe.EndsWith("\""))
            {
                MainWindow.Instance().newVersionInfo.fixData.nextStartExe = "\"" + MainWindow.Instance().newVersionInfo.fixData.nextStartExe + "\"";
            }


            startInfo.Arguments =
                MainWindow.Instance().newVersionInfo.Md5 + " " +
                this.localUpdatePackageFile + " " +
                Consts.FilterFiles + " " + Consts.UPDATE_SAVE_PATH + " " + MainWindow.Instance().newVersionInfo.fixData.nextStartExe + " " +
                //update.exe wait this process exit.
                CtrlCenter.ins.selfProcessId
                ;
            startInfo.WorkingDirectory = Environment.CurrentDirectory;
            p.StartInfo = startInfo;
            p.Start();
            // Ends this process right after the updater starts, without closing the open windows
            // first.
            Environment.Exit(-1);
        }
    }
}
