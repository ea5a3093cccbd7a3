/*
 * Hosts the main window. At construction it kills itself if another process with the same name is
 * running. Otherwise it starts the process-watch thread, reads configuration, sets up the message
 * connector, shows the entry check page and requests version info. Pages are shown in contentFrame
 * through ReplacePage and goBack, which keep subPageBack as a stack of page paths whose last entry
 * is the current page. A window hook catches message 0x0219 and, like the version reply, queues
 * RefreshBtnState on the UI thread, which rechecks the USB link and the update red points. The
 * top-bar menu uses two storyboards, and each replaces any running one before it starts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using WindowsUI.scripts;
using WindowsUI.pages;
using System.Windows.Interop;

namespace WindowsUI
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Running hover storyboard. Both PlayMenuHoverAnim and PlayMenuClickAnim stop it and set
        /// it to null before starting a new one, so at most one animates menuHoverPop.
        /// </summary>
        private Storyboard mMenuHoverAnim;
        /// <summary>
        /// Running click storyboard, replaced the same way on each click so two menu animations
        /// never fight over menuClickPop.
        /// </summary>
        private Storyboard mMenuClickAnim;
        /// <summary>
        /// Created and started in the constructor; its close callback goes to OnOtherAppClose, and
        /// RegProcessHwdWatch hands window handles to it.
        /// </summary>
        private WatchProcessLiveHandler mWatchProcessThread;
        /// <summary>
        /// Toggled by each menu click; while true, hover animations are skipped and the opened icon
        /// is shown.
        /// </summary>
        private bool mMenuIsOpening;
        private bool mAnimInited;
        /// <summary>
        /// Last USB link state seen by OnUsbLinkStateChange; it starts false, so a device already
        /// linked at the first refresh counts as a change.
        /// </summary>
        private bool linked = false;
        /// <summary>
        /// First loaded from the NEW_VERSION_INFO config, then replaced by the reply to
        /// CheckVersion; it stays null until one of them yields data.
        /// </summary>
        public JALLANORUpdateOSSResData ossVersionData;

        // 阅读帮助按钮 小红点是否显示
        private const string HelpBtnRedShow_KEY = "HelpBtnRedShow";

        // 是否存在可用玻璃
        public bool glassLinked
        {
            get
            {
                return linked;
            }
        }

        // 是否有新版本
        public bool hasNewVersion
        {
            get
            {
                // False while no version data has been loaded.
                return ossVersionData != null && ossVersionData.HasNewVersion();
            }
        }

        public JALLANORUpdateOSSResData newVersionInfo
        {
            get
            {
                return ossVersionData;
            }
        }

        public static MainWindow Instance()
        {
            // Returns the first non-null entry of the application's window list cast to
            // MainWindow, or null when the list is empty.
            return Application.Current.Windows.Cast<MainWindow>().FirstOrDefault(w => w != null);
        }

        // 子页面回退栈 通过添加删除可以修正回退历史
        List<string> subPageBack = new List<string>();

        public MainWindow()
        {
            // 建议在 MainWindow 加载的最开始完成日志系统的初始化工作
            // 原则上不建议在不同的地方使用日志系统 所以可以使用 Init() 作为在主进程的日志的TAG
            // 在其他进程或服务中使用 Init（TAG）完成初始化
            EldaliaLog.Init("Win_UI");

            // 防止 多次打开软件
            var proj = Process.GetCurrentProcess();
            // Lists every process sharing this executable's name; if any has a different Id, the
            // process just started kills itself and the rest of the constructor never runs.
            var projs = Process.GetProcessesByName(proj.ProcessName);
            foreach (var p in projs)
            {
                if (p.Id != proj.Id)
                {
                    proj.Kill();
                    return;
                }
            }

            mWatchProcessThread = new WatchProcessLiveHandler();
            mWatchProcessThread.Start(this);
            mWatchProcessThread.mProcessCloseCallBack += OnOtherAppClose;

            // 读取配置
            CfgHandler.ReadConstCfg();
            // app版本 对比 工具版本
            CommonHelper.HasCheckCompatibility();

            // 自定义http连接
            NetMsgConnector.ins.Init(NetType.UI);
            // Requests from other processes go to OnHttpCall, which returns null.
            NetMsgConnector.ins.RegEventCall(OnHttpCall);

            // XAML controls exist only after this call, so the page setup and the menuClickPop
            // transform below must come after it.
            InitializeComponent();
            // 默认显示
            ReplacePage(Consts.PAGE_ENTER_CHECK);
            RefreshBackBtn();


            // 小箭头动画准备
            var menuClick = new ScaleTransform();
            // The click popup starts scaled to zero around a point 30% across its top edge.
            // PlayMenuClickAnim later animates ScaleX and ScaleY of this ScaleTransform, so it
            // must remain the RenderTransform.
            menuClickPop.RenderTransformOrigin = new Point(0.3, 0);
            menuClickPop.RenderTransform = menuClick;
            menuClick.ScaleX = 0;
            menuClick.ScaleY = 0;

            CtrlCenter.ins.Init();
            // Version info cached by an earlier reply lights the update red point before the
            // network check answers; Init is called only on non-null data.
            ossVersionData = CfgHandler.ReadCfg<JALLANORUpdateOSSResData>(CfgHandler.NEW_VERSION_INFO);
            if (ossVersionData != null)
            {
                ossVersionData.Init();
            }
            RefreshBtnState();
            // The reply is handled by OnJALLANORVersionHttpRes, which queues the button refresh on
            // the dispatcher.
            NetMsgConnector.ins.CheckVersion(OnJALLANORVersionHttpRes);

            // 重置
            ResetCfg();

            // 阅读帮助小红点
            readHelpRedPoint.Visibility = CfgHandler.GetLocalDbValue<bool>(HelpBtnRedShow_KEY, true) ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Passes a handle to the watch thread, whose close callback reports closed handles to
        /// OnOtherAppClose.
        /// </summary>
        public void RegProcessHwdWatch(IntPtr hwd)
        {
            mWatchProcessThread.RegProcessHwd(hwd);
        }

        private void OnOtherAppClose(IntPtr hwd)
        {
            // Forwards the handle only when CtrlCenter has a drag controller; otherwise the event
            // is dropped.
            if (CtrlCenter.ins.dragCtrl != null)
            {
                CtrlCenter.ins.dragCtrl.OnOtherAppClose(hwd);
            }
        }


        /// <summary>
        /// 短暂存储的数据 重置
        /// </summary>
        private void ResetCfg()
        {
            // Writes a fresh WindowsCfg to the process config so it starts with closeBg false.
            WindowsCfg cfg = new WindowsCfg();
            cfg.closeBg = false;
            CfgHandler.WriteProcessCfg(cfg);
        }


        private void OnJALLANORVersionHttpRes(String resJson)
        {
            // Parses the reply and saves it so the next start can show it at once. RefreshBtnState
            // is then queued on the dispatcher because the red points are UI elements.
            ossVersionData = JALLANORUpdateOSSResData.DeserializeJson(resJson);
            CfgHandler.WriteCfg(CfgHandler.NEW_VERSION_INFO, ossVersionData);
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new UIThreadDelegate(RefreshBtnState));
        }

        /// <summary>
        /// 添加 对消i息队列的 监听入口
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // The HwndSource only exists once the window handle is created, so the hook is added
            // here rather than in the constructor; the ?. skips it if the source is not an
            // HwndSource.
            base.OnSourceInitialized(e);
            (PresentationSource.FromVisual(this) as HwndSource)?.AddHook(WndProc);
        }



# region net

        private void OnVersionHttpRes(String res)
        {

        }

        // 其他进程的请求消息
        private MsgInfoBase OnHttpCall(MsgInfoBase info)
        {
            return null;
        }
#endregion


        private void BeWait(object sender, RoutedEventArgs e)
        {
        }

        // 关闭窗口
        private void Button_Close_Windows_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        ///  弹窗按钮点击
        /// </summary>
        private void ButtonShowUpdateWindow(object sender, RoutedEventArgs e)
        {
            // 根据版本 确认 显示内容
            if (hasNewVersion)
            {
                // With a newer version UpdateCheck is shown modally, otherwise UpdatingWindow;
                // both block until closed.
                var dialog = new UpdateCheck();
                dialog.ShowDialog();
            }
            else
            {
                var dialog = new UpdatingWindow();
                dialog.ShowDialog();
            }

        }


        public void ReplacePage(string pagePath)
        {
            // The same path may be pushed several times. Example: entering A then B leaves [A, B],
            // and goBack then shows A.
            subPageBack.Add(pagePath);
            contentFrame.Source = new Uri(pagePath, UriKind.RelativeOrAbsolute);
            RefreshBackBtn();
        }

        /// <summary>
        /// 回退代码
        /// </summary>
        public void goBack()
        {
            // With zero or one entries there is nothing to go back to, so the frame keeps its
            // page. Example: [A, B, C] navigates to B and leaves [A, B].
            if (subPageBack.Count > 1)
            {
                string newPage = subPageBack[subPageBack.Count - 2];
                subPageBack.RemoveAt(subPageBack.Count - 1);
                contentFrame.Source = new Uri(newPage, UriKind.RelativeOrAbsolute);
            }
            RefreshBackBtn();
        }

        public void RemoveBackStack(string pagePath)
        {
            // 确保后方的 回退不存在
            for (int i = 0; i < subPageBack.Count; i++)
            {
                // Removes only the first match, scanning from the bottom, and does not navigate.
                // Example: viewing C with [A, B, C] and removing C leaves [A, B], so the next
                // goBack shows A.
                if (subPageBack[i].Equals(pagePath))
                {
                    subPageBack.RemoveAt(i);
                    break;
                }
            }
        }

        public void onDialogStateChange(bool show)
        {
            // Shows the mask while a dialog is open and collapses it so it takes no layout space
            // when closed.
            dialogShowMask.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private void RefreshBackBtn()
        {
            // Hides the back button grid every time, whatever the stack depth.
            backBtnGrid.Visibility = Visibility.Hidden;
        }

        public void OnBackClick(object sender, RoutedEventArgs e)
        {
            goBack();
        }

        private void OnMenuClick(object sender, RoutedEventArgs e)
        {
            // Flips mMenuIsOpening first, then animates toward the new state.
            PlayMenuClickAnim(mMenuIsOpening = !mMenuIsOpening);
        }

        private void OnMenuMouseEnter(object sender, MouseEventArgs e)
        {
            PlayMenuHoverAnim(true);
        }

        private void PlayMenuHoverAnim(bool isEnter)
        {
            // No hover popup while the click menu is open.
            if (mMenuIsOpening)
            {
                return;
            }
            if (mMenuHoverAnim != null)
            {
                mMenuHoverAnim.Stop();
                mMenuHoverAnim = null;
            }

            mMenuHoverAnim = new Storyboard();
            DoubleAnimation fatherHeigh = new DoubleAnimation();
            // Starting From the current Height lets a reversed hover continue from mid-animation;
            // the popup grows to 65 over 100 ms on enter and shrinks to 0 on leave.
            fatherHeigh.From = menuHoverPop.Height;
            fatherHeigh.To = isEnter ? 65 : 0;
            fatherHeigh.Duration = new Duration(TimeSpan.FromMilliseconds(100));
            Storyboard.SetTarget(fatherHeigh, menuHoverPop);
            Storyboard.SetTargetProperty(fatherHeigh, new PropertyPath("Height"));
            mMenuHoverAnim.Children.Add(fatherHeigh);

            DoubleAnimation fatherOpacity = new DoubleAnimation();
            fatherOpacity.From = menuHoverPop.Opacity;
            fatherOpacity.To = isEnter ? 1 : 0;
            fatherOpacity.Duration = new Duration(TimeSpan.FromMilliseconds(100));
            Storyboard.SetTarget(fatherOpacity, menuHoverPop);
            Storyboard.SetTargetProperty(fatherOpacity, new PropertyPath("Opacity"));
            mMenuHoverAnim.Children.Add(fatherOpacity);

            mMenuHoverAnim.Begin();
        }

        private void ChangeMenuIcon()
        {
            // Called after mMenuIsOpening has flipped, so the icon matches the new menu state.
            topBarSettingImg.ImageSource = new BitmapImage(
                new Uri(mMenuIsOpening ?
                "pack://application:,,,/WindowsUI;component/resources/top_bar_setting_clicked.png" :
                "pack://application:,,,/WindowsUI;component/resources/top_bar_setting.png",
                UriKind.RelativeOrAbsolute));
        }

        private void OnHttpResult(object cc1)
        {

        }

        private void PlayMenuClickAnim(bool isEnter)
        {
            const float duration = 60;
            if (mMenuClickAnim != null)
            {
                mMenuClickAnim.Stop();
                mMenuClickAnim = null;
            }
            if (mMenuHoverAnim != null)
            {
                mMenuHoverAnim.Stop();
                mMenuHoverAnim = null;
            }
            // The hover popup is hidden at once, not animated, so it never overlaps the click
            // menu.
            menuHoverPop.Opacity = 0;
            menuHoverPop.Height = 0;
            ChangeMenuIcon();

            mMenuClickAnim = new Storyboard();
            if (!isEnter)
            {
                // Only closing storyboards get the state handler.
                mMenuClickAnim.CurrentStateInvalidated += MenuClickLeaveAnimFinish;
            }
            DoubleAnimation transY = new DoubleAnimation();
            // From reads the ScaleTransform set in the constructor; the cast requires
            // RenderTransform to still be a ScaleTransform.
            transY.From = ((ScaleTransform)menuClickPop.RenderTransform).ScaleY;
            transY.To = isEnter ? 1 : 0;
            // All three animations share the 60 ms duration, so scale and opacity finish together.
            transY.Duration = new Duration(TimeSpan.FromMilliseconds(duration));
            Storyboard.SetTarget(transY, menuClickPop);
            Storyboard.SetTargetProperty(transY, new PropertyPath("RenderTransform.ScaleY"));
            mMenuClickAnim.Children.Add(transY);

            DoubleAnimation transX = new DoubleAnimation();
            transX.From = ((ScaleTransform)menuClickPop.RenderTransform).ScaleX;
            transX.To = isEnter ? 1 : 0;
            transX.Duration = new Duration(TimeSpan.FromMilliseconds(duration));
            Storyboard.SetTarget(transX, menuClickPop);
            Storyboard.SetTargetProperty(transX, new PropertyPath("RenderTransform.ScaleX"));
            mMenuClickAnim.Children.Add(transX);

            DoubleAnimation fatherOpacityClick = new DoubleAnimation();
            fatherOpacityClick.From = menuClickPop.Opacity;
            fatherOpacityClick.To = isEnter ? 1 : 0;
            fatherOpacityClick.Duration = new Duration(TimeSpan.FromMilliseconds(duration));
            Storyboard.SetTarget(fatherOpacityClick, menuClickPop);
            Storyboard.SetTargetProperty(fatherOpacityClick, new PropertyPath("Opacity"));
            mMenuClickAnim.Children.Add(fatherOpacityClick);

            mMenuClickAnim.Begin();
        }

        private void MenuClickLeaveAnimFinish(object sender, EventArgs e)
        {

        }

        private void OnMenuMouseLeave(object sender, MouseEventArgs e)
        {
            PlayMenuHoverAnim(false);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Lets CtrlCenter shut down before the base close handling runs.
            CtrlCenter.ins.OnApplicationClose();

            base.OnClosed(e);
        }

        private void Report_Click(object sender, RoutedEventArgs e)
        {
            // The dialog receives this window's position for placing itself.
            FeedBack feedDialog = new FeedBack(this.Top, this.Left);
            feedDialog.ShowDialog();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 窗口最小化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_Min(object sender, RoutedEventArgs e)
        {
            // Acts on Application.Current.MainWindow rather than on this instance.
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }



        /// <summary>
        /// 用于响应 PostMessage
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wparam"></param>
        /// <param name="lparam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        protected IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
        {
            // 0x0219 = 0x215 + 4
            if (msg == 0x0219)
            {
                // PostMessage的添加 来自 调用的异步的性质，避免使用队列的方式 进行状态修正
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new UIThreadDelegate(RefreshBtnState));
            }
            // Returns zero without setting handled, so the message still goes on to normal
            // processing.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Parameterless delegate used to queue methods on the dispatcher.
        /// </summary>
        public delegate void UIThreadDelegate();

        private void RefreshBtnState()
        {
            // Checks the USB state first, then the update red points; both touch controls, so this
            // runs on the UI thread.
            OnUsbLinkStateChange();
            UpdateVersionBtnState();
        }

        private void UpdateVersionBtnState()
        {
            // Both branches set the same label text; only the two red points depend on the version
            // check.
            if (ossVersionData != null && ossVersionData.HasNewVersion())
            {
                newVersionRedPoint.Visibility = Visibility.Visible;
                newVersionOutRed.Visibility = Visibility.Visible;
                versionLabel.Content = "检查版本更新";
            }
            else
            {
                newVersionRedPoint.Visibility = Visibility.Hidden;
                newVersionOutRed.Visibility = Visibility.Hidden;
                versionLabel.Content = "检查版本更新";
            }
        }


        private void OnUsbLinkStateChange()
        {
            // 从未连接 到 连接状态
            // The current USB state replaces the cached flag. Nothing below runs unless the state
            // actually changed, so repeated device messages cost one query each.
            bool newState = CommonHelper.QueryEldaliaUsbLinked();

            if (linked == newState)
            {
                return;
            }
            linked = newState;

            // On the entry check page, the page refreshes its own buttons for either new state. On
            // any other page, only a lost link goes back one page, and a new link does nothing
            // more. In both of those cases the Unity wait thread is stopped.
            UIElement pageNow = (UIElement)contentFrame.Content;
            if (pageNow is EnterCheckPage enterCheckPage)
            {
                enterCheckPage.RefreshBtnState();
                WaitUnityHandler.handler.StopUnityThread();
            }
            else if (!linked)
            {
                goBack();
                WaitUnityHandler.handler.StopUnityThread();
            }
        }

        /// <summary>
        /// 显示关于软件对话框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void aboutSoft_Click(object sender, RoutedEventArgs e)
        {
            AboutSoft aboutSoft = new AboutSoft();
            aboutSoft.ShowDialog();
        }

        private void HelpBtn_Click(object sender, RoutedEventArgs e)
        {

            //红点已读
            readHelpRedPoint.Visibility = Visibility.Hidden;
            // Stores false so the red point stays hidden on later starts; the constructor reads
            // this key with true as its default.
            CfgHandler.SetLocalDb(HelpBtnRedShow_KEY, false);
            HelpPage helpPage = new HelpPage();
            helpPage.ShowDialog();
        }
    }
}
