/*
 * Runs a timed hardware compatibility check page. A one-second dispatcher timer advances a
 * progress bar by random steps, then stops after a fixed number of ticks. It then compares the
 * current PC's configuration against a limit configuration and fills one result row each for CPU,
 * GPU, RAM, disk and DirectX. Each row shows a pass or error icon, and the page shows either the
 * success panel or the failure panel. Hovering a result text opens one shared popup that shows
 * that row's full text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using WindowsUI.styles;
using System.Windows.Threading;
using WindowsUI.scripts;

namespace WindowsUI.pages
{
    public partial class CompatibilityTest : Page
    {
        /// <summary>
        /// Taken from progressFrame in Page_Loaded; the timer tick reads and sets its progress, so
        /// it must be assigned before the timer starts.
        /// </summary>
        private Progress progress;
        private DispatcherTimer mDpTimer = null;
        /// <summary>
        /// Counts the timer ticks so far; compared against mTimeWaitLoading to decide when to
        /// finish.
        /// </summary>
        private int mCurTimeWaited = 0;
        /// <summary>
        /// Number of one-second ticks that raise the bar; the next tick after that ends the check,
        /// so results appear about six seconds after load.
        /// </summary>
        private int mTimeWaitLoading = 5;
        private BitmapImage mPassedImg;
        private BitmapImage mErrorImg;
        private int mBaseTipPopVertical = -328;

        public CompatibilityTest()
        {
            InitializeComponent();
            mErrorImg = new BitmapImage(new Uri("pack://application:,,,/WindowsUI;component/resources/check_error.png", UriKind.RelativeOrAbsolute));
            mPassedImg = new BitmapImage(new Uri("pack://application:,,,/WindowsUI;component/resources/right.png", UriKind.RelativeOrAbsolute));

            // Only the progress panel is visible at first; one result panel is revealed in
            // OnProgressFinish.
            checkingProgress.Visibility = Visibility.Visible;
            checkSucRes.Visibility = checkFailRes.Visibility = Visibility.Hidden;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            progress = (Progress)progressFrame.Content;
            progress.SetProgress(0);
            loadingLabel.Content = 0;

            mDpTimer = new DispatcherTimer(); //看门狗定时器
            mDpTimer.Interval = TimeSpan.FromSeconds(1);
            mDpTimer.Tick += Dptimer_Tick;
            // Ticks run on the UI dispatcher, so none can fire until Page_Loaded returns, and
            // GenCurPCInfo below runs before the first tick.
            mDpTimer.Start();

            CommonHelper.GenCurPCInfo();
        }

        private void Dptimer_Tick(object sender, EventArgs e)
        {
            // The counter is incremented on every waiting tick, even when progress is too close to
            // 100 to move, so finishing depends only on elapsed ticks.
            if (mCurTimeWaited >= mTimeWaitLoading)
            {
                mDpTimer.Stop();
                OnProgressFinish();
            }
            else
            {
                ++mCurTimeWaited;
                // Each step adds a random amount below half of what remains. With curProgress at
                // 0, leftProgress is 100 and refresh_progress is 50, giving a step of 1 to 49. At
                // 97 or above, half the remainder is at most 1, so the bar stops moving.
                int leftProgress = 100 - progress.curProgress;
                int refresh_progress = leftProgress / 2;
                if (refresh_progress <= 1)
                {
                    return;
                }

                int desProgress = (new Random().Next(1, refresh_progress) + progress.curProgress);
                progress.SetProgress(desProgress);
                loadingLabel.Content = desProgress;
            }            
        }
        
        private void OnProgressFinish()
        {
            checkingProgress.Visibility = Visibility.Hidden;

            CompatibilityInfo curCi = CfgHandler.ReadCompatibilityCfg();
            CompatibilityInfo limitCi = CfgHandler.ReadLimitCompatibilityCfg();

            bool is_check_success;
            // The ternaries call every Update method before combining its result, so every row is
            // filled in even after an earlier failure; a short-circuit && would leave the later
            // rows blank.
            is_check_success = UpdateCpuPassed(limitCi, curCi);
            is_check_success = UpdateGpuPassed(limitCi, curCi) ? is_check_success : false;
            is_check_success = UpdateRamPassed(limitCi, curCi) ? is_check_success : false;
            is_check_success = UpdateDiskPassed(limitCi, curCi) ? is_check_success : false;
            is_check_success = UpdateDXPassed(limitCi, curCi) ? is_check_success : false;

            if(is_check_success)
            {
                checkSucRes.Visibility = Visibility.Visible;
            }
            else
            {
                checkFailRes.Visibility = Visibility.Visible;
            }
        }

        public override void EndInit()
        {
            base.EndInit();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        /// <summary>
        /// Replaces the current page with the interaction page first, then removes the
        /// compatibility test entry from the back stack.
        /// </summary>
        private void goBeginBtn_Click(object sender, RoutedEventArgs e)
        {
            //跳转至智能眼镜运行
            MainWindow.Instance().ReplacePage(Consts.BEGIN_INTERACTION);
            MainWindow.Instance().RemoveBackStack(Consts.PAGE_COMPATIBILITY_TEST);
        }

        /// <summary>
        /// Always passes and shows "-" as the minimum; limitCi is not consulted.
        /// </summary>
        public bool UpdateCpuPassed(CompatibilityInfo limitCi, CompatibilityInfo curCi)
        {
            UpdateCheckResult(true, cpuCheckResImg);
            cpuCheckResText.Text = curCi.cpuInfo;
            cpuCheckMin.Content = "-";

            return true;
        }

        /// <summary>
        /// Like the CPU row, this always passes and shows the GPU chosen by GetBestGPU.
        /// </summary>
        public bool UpdateGpuPassed(CompatibilityInfo limitCi, CompatibilityInfo curCi)
        {
            UpdateCheckResult(true, gpuCheckResImg);
            gpuCheckResText.Text = curCi.GetBestGPU();
            gpuCheckMin.Content = "-";

            return true;
        }

        public bool UpdateRamPassed(CompatibilityInfo limitCi, CompatibilityInfo curCi)
        {
            // Values are cast to int only for display; the comparison below uses the uncast
            // values. If ram holds fractions, 7.9 against 8 shows "7GB" and fails.
            memCheckMin.Content = ((int)limitCi.ram).ToString() + "GB";
            memCheckResText.Text = ((int)curCi.ram).ToString() + "GB";

            if (curCi.ram >= limitCi.ram)
            {
                UpdateCheckResult(true, memCheckResImg);
                return true;
            }
            else
            {
                UpdateCheckResult(false, memCheckResImg);
                return false;
            }
        }

        public bool UpdateDiskPassed(CompatibilityInfo limitCi, CompatibilityInfo curCi)
        {
            // As with RAM, the labels are truncated but the comparison is not.
            sdMemCckMin.Content = ((int)limitCi.diskFreeMem).ToString() + "GB";
            sdMemCckResText.Text = ((int)curCi.diskFreeMem).ToString() + "GB";

            if (curCi.diskFreeMem >= limitCi.diskFreeMem)
            {
                UpdateCheckResult(true, sdMemCheckResImg);
                return true;
            }
            else
            {
                UpdateCheckResult(false, sdMemCheckResImg);
                return false;
            }
        }

        public bool UpdateDXPassed(CompatibilityInfo limitCi, CompatibilityInfo curCi)
        {
            dxMin.Content = "Directx " + limitCi.dxVersion.ToString();
            dxResText.Text = "Directx " + curCi.dxVersion.ToString();
            
            // A current version equal to the limit counts as a pass.
            if (curCi.dxVersion >= limitCi.dxVersion)
            {
                UpdateCheckResult(true, dxResImg);
                return true;
            }
            else
            {
                UpdateCheckResult(false, dxResImg);
                return false;
            }
        }

        public void UpdateCheckResult(bool passed, System.Windows.Controls.Image rightOrError)
        {
           if(passed)
            {
                rightOrError.Source = mPassedImg;
            }
            else
            {
                rightOrError.Source = mErrorImg;
            }   
        }

        /// <summary>
        /// Shared handler for all five result texts: it moves the single popup above the hovered
        /// text and copies its content. A sender matching none of them reopens the popup at its
        /// previous target with its previous text.
        /// </summary>
        private void Pop_MouseEnter(object sender, MouseEventArgs e)
        {
            if(cpuCheckResText == sender)
            {
                resultPop.PlacementTarget = cpuCheckResText;
                resultPopText.Text = cpuCheckResText.Text;
            }
            else if(gpuCheckResText == sender)
            {
                resultPop.PlacementTarget = gpuCheckResText;
                resultPopText.Text = gpuCheckResText.Text;
            }
            else if (memCheckResText == sender)
            {
                resultPop.PlacementTarget = memCheckResText;
                resultPopText.Text = memCheckResText.Text;
            }
            else if (sdMemCckResText == sender)
            {
                resultPop.PlacementTarget = sdMemCckResText;
                resultPopText.Text = sdMemCckResText.Text;
            }
            else if (dxResText == sender)
            {
                resultPop.PlacementTarget = dxResText;
                resultPopText.Text = dxResText.Text;
            }

            resultPop.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
            resultPop.IsOpen = true;
        }

        private void Pop_MouseLeave(object sender, MouseEventArgs e) //隐藏铭牌
        {
            // Closes the shared popup that any result text opened.
            resultPop.IsOpen = false;
        }
    }
}
