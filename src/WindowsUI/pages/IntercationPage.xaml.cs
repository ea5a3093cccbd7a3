/*
 * Hosts the window-layout switcher with three layouts (two, three and five slots), one left-menu
 * button each, plus a background toggle and a confirm button. Choosing a layout marks its button
 * selected by disabling it, swaps its background image, navigates the frame to that layout's page,
 * clears the drag controller's drop info and sends a mode-change message. All saved state lives in
 * mLocalCfg, which Init reads and later steps write back through CfgHandler. Between Loaded and
 * Unloaded the page takes drop and drag-state callbacks from CtrlCenter.ins.dragCtrl. During a
 * drag it shows a popup with the dragged program's icon, and after a drop it records the
 * placement.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Web.Script.Serialization;
using System.Windows.Threading;

using WindowsUI.scripts;
using WindowsUI.scripts.Ctrls;
using System.Drawing.Imaging;
using System.Windows.Interop;

namespace WindowsUI.pages
{
    /// <summary>
    /// IntercationPage.xaml 的交互逻辑
    /// </summary>
        public partial class IntercationPage : UserControl
    {
        /// <summary>
        /// These three lists are indexed in parallel by layout type, so position i of each belongs
        /// to the same layout. OnLoaded fills them and OnUnload empties them.
        /// </summary>
        private List<BitmapImage> mSelectedImages = new List<BitmapImage>();
        private List<BitmapImage> mNormalImages = new List<BitmapImage>();
        private List<Button> mLeftMenuBtns = new List<Button>();

        /// <summary>
        /// Init replaces this field, so mCfg always returns whichever config object is current.
        /// </summary>
        public WindowsCfg mLocalCfg = new WindowsCfg();
        public WindowsCfg mCfg { get { return mLocalCfg; } }

        /// <summary>
        /// These arrays are indexed by layout type. It is the value kept in mLocalCfg.type and sent
        /// as CModifyWindowType.type, so their order must match the order in which OnLoaded adds
        /// the buttons.
        /// </summary>
        private string[] mSelectedImgPaths = { "interaction_menu_double_selected.png", "interaction_menu_third_selected.png", "interaction_menu_five_selected.png" };
        private string[] mNormalImgPaths = { "interaction_menu_double.png", "interaction_menu_third.png", "interaction_menu_five.png" };
        private string[] mRightPageSources = { "interaction_page/InteractionPageDouble.xaml", "interaction_page/InteractionPageThree.xaml", "interaction_page/InteractionPageFive.xaml" };
        /// <summary>
        /// Maps each layout type to its slot icons. A list position is matched against a saved
        /// entry's index in UpdateLeftMenuIcon.
        /// </summary>
        private Dictionary<int, List<Image>> mLeftMenuIcons = new Dictionary<int, List<Image>>();
        
        public IntercationPage()
        {
            InitializeComponent();
            // Init runs after InitializeComponent because it uses named elements such as the icons
            // and SmallVersionShow.
            Init();
        }

        /// <summary>
        /// The mouse position in screen pixels and the popup offset in grid units, both captured
        /// when a dragged program is minimized. MOVE measures from them.
        /// </summary>
        private System.Windows.Point mCacheMousePos;
        private System.Windows.Point mOnAppMinPopOff;
        private void OnAppDragStateChangeCall(APPState state,IntPtr app,System.Windows.Point moveScreenPoint)
        {
            // Mouse deltas in screen pixels are divided by this ratio. For example, a 150-pixel
            // move with ratio 1.5 shifts the popup by 100.
            float ratio = CommonHelper.GetScreenRatio();            
            switch(state)
            {
                case APPState.MIN:
                    {
                        int pid;
                        // Looks up the process that owns the handle so that its executable's icon
                        // can be shown. It also registers the handle with the main window.
                        DLLHelper.GetWindowThreadProcessId(app, out pid);
                        System.Diagnostics.Process proc = System.Diagnostics.Process.GetProcessById(pid);
                        MainWindow.Instance().RegProcessHwdWatch(app);
                        moveRenderIcon.Source = CommonHelper.GetIcon(proc.MainModule.FileName);
                        appMoveInPop.IsOpen = true;
                        mCacheMousePos.X = System.Windows.Forms.Control.MousePosition.X;
                        mCacheMousePos.Y = System.Windows.Forms.Control.MousePosition.Y;
                        // At this moment the mouse delta is zero, so the popup sits at the grid
                        // point shifted by 36 left and 40 up. For example, a grid point of
                        // (200,150) gives (164,110).
                        System.Windows.Point gpos = this.interactionAreaGrid.PointFromScreen(mCacheMousePos);
                        mOnAppMinPopOff = new System.Windows.Point(gpos.X - 36,gpos.Y - 40);
                        appMoveInPop.HorizontalOffset = (mOnAppMinPopOff.X + (System.Windows.Forms.Control.MousePosition.X - mCacheMousePos.X) / ratio);
                        appMoveInPop.VerticalOffset = (mOnAppMinPopOff.Y + (System.Windows.Forms.Control.MousePosition.Y - mCacheMousePos.Y) / ratio);
                    }
                    break;
                case APPState.NORMAL:
                    appMoveInPop.IsOpen = false;
                    // When the program returns to normal, the popup closes and the drag controller
                    // is asked to show the window again.
                    CtrlCenter.ins.dragCtrl.ShowWindow(app, null);
                    break;
                case APPState.DROP_IN:
                    appMoveInPop.IsOpen = false;
                    break;
                case APPState.MOVE:
                    // The offset is the start offset plus the mouse delta over the ratio. For
                    // example, with a start X of 164, a 30-pixel move and ratio 1.5, X becomes
                    // 184.
                    appMoveInPop.HorizontalOffset = (mOnAppMinPopOff.X + (System.Windows.Forms.Control.MousePosition.X - mCacheMousePos.X) / ratio);
                    appMoveInPop.VerticalOffset = (mOnAppMinPopOff.Y + (System.Windows.Forms.Control.MousePosition.Y - mCacheMousePos.Y) / ratio);
                    break;
                case APPState.CLOSE:
                    appMoveInPop.IsOpen = false;
                    break;
            }
        }

        /// <summary>
        /// Runs after Init, so RecoverState uses the config read there and selects the saved
        /// layout. Fills the lists and registers the handlers that OnUnload clears and removes, so
        /// a reload of this same instance works too.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e) 
        {
            // The lists are empty on the first load and after OnUnload, and only then are the
            // handlers missing too.
            if (mLeftMenuBtns.Count == 0)
            {
                CtrlCenter.ins.dragCtrl.onDropDownAction += onDropDownAction;
                CtrlCenter.ins.dragCtrl.RegAppDragStateChange(OnAppDragStateChangeCall);

                mLeftMenuBtns.Add(selectModeDoubleView);
                mLeftMenuBtns.Add(selectModeThreeView);
                mLeftMenuBtns.Add(selectModeFiveView);

                for (int i = 0; i < mNormalImgPaths.Length; i++)
                {
                    mSelectedImages.Add(new BitmapImage(new Uri("pack://application:,,,/WindowsUI;component/resources/" + mSelectedImgPaths[i], UriKind.RelativeOrAbsolute)));
                    mNormalImages.Add(new BitmapImage(new Uri("pack://application:,,,/WindowsUI;component/resources/" + mNormalImgPaths[i], UriKind.RelativeOrAbsolute)));
                }
            }

            // OnUnload clears this registration again.
            CtrlCenter.ins.actionPage = this;
            RecoverState();
        }
        private void Init()
        {
            this.Unloaded += OnUnload;
            this.Loaded += OnLoaded;

            // The lists hold 2, 3 and 5 slot icons, matching the two-, three- and five-slot
            // layouts.
            mLeftMenuIcons.Add(0, new List<Image>() { doubleLeftIcon, doubleRightIcon });
            mLeftMenuIcons.Add(1, new List<Image>() { threeLeftIcon, threeMiddleIcon, threeRightIcon });
            mLeftMenuIcons.Add(2, new List<Image>() { fiveLeftTopIcon, fiveRightTopIcon, fiveLeftBottomIcon, fiveMiddleIcon, fiveRightBottomIcon });

            // Starts from the saved config, or from a fresh one with the background enabled when
            // none was saved, and writes it out.
            mLocalCfg = CfgHandler.ReadProcessCfg();
            if (mLocalCfg == null)
            {
                mLocalCfg = new WindowsCfg();
                mLocalCfg.closeBg = false;
            }
            CfgHandler.WriteProcessCfg(mLocalCfg);
            this.SmallVersionShow.Content = "ver." + Consts.VERSION_NAME;
        }

        private void RecoverState() 
        {
            // mLocalCfg.type must be 0, 1 or 2, because it indexes the button list. Unlike
            // OnLeftMenuClickBySaveCfg, this path does not write the config.
            OnLeftMenuClick(mLeftMenuBtns[mLocalCfg.type]);
            UpdateBgBtnState(mLocalCfg);
        }

        private void ModifyLeftBtnImgBg(int index, bool isSelect)
        {
            // The selected button is disabled, and this disabled state is how UpdateCfg and
            // OnLeftMenuClickBySaveCfg later find the current layout.
            mLeftMenuBtns[index].IsEnabled = !isSelect;
            // The button's background must be an ImageBrush, or this cast throws.
            ImageBrush bh = (ImageBrush)mLeftMenuBtns[index].Background;
            bh.ImageSource = isSelect ? mSelectedImages[index] : mNormalImages[index];
            if (isSelect)
            {
                // Only the selected index navigates and resets drops, so a full pass over the
                // buttons sends one MODIFY_WINDOWS_MODE message. onMsgRes ignores the reply.
                interactionPagesContent.Source = new Uri(mRightPageSources[index], UriKind.RelativeOrAbsolute);
                CModifyWindowType cm = new CModifyWindowType();
                cm.type = index;
                CtrlCenter.ins.dragCtrl.ClearDropInfos();
                NetMsgConnector.ins.SendHttpMsg(NetMsgEvents.MODIFY_WINDOWS_MODE, onMsgRes, cm);             
                EldaliaLog.Debug("InteractionPage.ModifyLeftBtnImgBg 切换左边页签:" + index);
            }
        }

        private void onDropDownAction(IntPtr hwd,int pid,FrameworkElement ele)
        {
            // A null element means there was no drop target, so only the saved config and the
            // icons are refreshed.
            if (ele == null)
            {
                UpdateCfg();
                UpdateLeftMenuIcon(mLocalCfg, mLocalCfg.type);
                return;
            }

            try
            {
                // Lookup failures, and failures reading MainModule, fall through to the catch
                // below and are logged.
                System.Diagnostics.Process proc = System.Diagnostics.Process.GetProcessById(pid);
                if (proc == null)
                {
                    EldaliaLog.Error("IntercationPage.onDropDownAction该窗体获取不到进程信息.pid:"+pid);
                    return;
                }
                CPutWindows putWindow = new CPutWindows();
                putWindow.mPid = pid;
                putWindow.mHwd = hwd.ToInt64();
                // HandleProcessDrop returns the slot position, and -1 means the window was not
                // placed.
                putWindow.position = CtrlCenter.ins.dragCtrl.HandleProcessDrop(ele,hwd,pid,CommonHelper.GetIcon(proc.MainModule.FileName));
                EldaliaLog.Info(
                    "InteractionPage.onDropDownAction 拖动进了应用:"+ proc.MainModule.FileName + 
                    " 位置:" + putWindow.position + "  句柄:" + putWindow.mHwd);
                // The config and icons are refreshed before the -1 check, so they update even when
                // placement fails.
                UpdateCfg();
                UpdateLeftMenuIcon(mLocalCfg, mLocalCfg.type);
                if (putWindow.position == -1)
                {
                    EldaliaLog.Error("位置设置错误.");
                    return;
                }

                // Reports the pid, handle and slot; the reply is ignored.
                NetMsgConnector.ins.SendHttpMsg(NetMsgEvents.ADD_WINDOWS, onMsgRes, putWindow);                                
            }
            catch (Exception ex)
            { 
                EldaliaLog.Error("IntercationPage.onDropDownAction:" + ex);
            }
        }
        private void onMsgRes(MsgInfoBase mib) { }
        /// <summary>
        /// Selects the button equal to sender and deselects every other one. A sender that matches
        /// no button leaves all of them deselected.
        /// </summary>
        private void OnLeftMenuClick(object sender)
        {
            for (int i = 0; i < mLeftMenuBtns.Count; i++)
            {
                ModifyLeftBtnImgBg(i, sender == mLeftMenuBtns[i]);
            }
        }
        private void OnLeftMenuClickBySaveCfg(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < mLeftMenuBtns.Count; i++)
            {
                ModifyLeftBtnImgBg(i, sender == mLeftMenuBtns[i]);
            }

            // Reads back the selection from the disabled button and saves it as the layout type.
            for (int i = 0; i < mLeftMenuBtns.Count; i++)
            {
                if (mLeftMenuBtns[i].IsEnabled == false)
                {
                    mLocalCfg.type = i;
                    break;
                }
            }
            CfgHandler.WriteProcessCfg(mLocalCfg);
        }

        /// <summary>
        /// OnLoaded fills the lists and registers the handlers again on a later reload.
        /// </summary>
        protected void OnUnload(object sender, RoutedEventArgs e)
        {
            // Undoes what OnLoaded set up, so a later Loaded registers everything again exactly
            // once.
            CtrlCenter.ins.actionPage = null;
            mSelectedImages.Clear();
            mNormalImages.Clear();
            mLeftMenuBtns.Clear();
            CtrlCenter.ins.dragCtrl.onDropDownAction -= onDropDownAction;
            CtrlCenter.ins.dragCtrl.UnRegAppDragStateChange(OnAppDragStateChangeCall);
        }

        private void PageLoadCompleted(object sender, NavigationEventArgs e)
        {
        }

        private void confimClick_Click(object sender, RoutedEventArgs e)
        {
            // Any running program is killed first, then the display topology is set to extend, and
            // then the program is started again.
            if (WaitUnityHandler.handler.UnityHasInWork)
            {
                WaitUnityHandler.handler.StopUnityThread();
            }
            // With zero path and mode arrays, the flags SDC_APPLY | SDC_TOPOLOGY_EXTEND (0x84) ask
            // SetDisplayConfig to apply the extend topology.
            DLLHelper.SetDisplayConfig(0,IntPtr.Zero,0,IntPtr.Zero,
                DISPLAY_TYPE.SDC_APPLY | DISPLAY_TYPE.SDC_TOPOLOGY_EXTEND);
           
            WaitUnityHandler.handler.StartUnity(MainWindow.Instance());
        }

        private void UpdateCfg()
        {
            // Snapshots the drag controller's current placements as ProcessCfgInfo entries. They
            // are stored under the layout type that mLocalCfg.type holds at this point.
            var ls = CtrlCenter.ins.dragCtrl.GetInfos();
            var newLs = new List<ProcessCfgInfo>();
            for (int i = 0; i < ls.Count; i++)
            {
                ProcessCfgInfo pc = new ProcessCfgInfo();
                pc.RefreshValue(ls[i]);
                newLs.Add(pc);
            }
            mLocalCfg.UpdateTableContent(mLocalCfg.type,newLs);
            // Next, the type is re-derived from the disabled button before the write.
            for (int i = 0; i < mLeftMenuBtns.Count; i++)
            {
                if (mLeftMenuBtns[i].IsEnabled == false)
                {
                    mLocalCfg.type = i;
                    break;
                }
            }
            CfgHandler.WriteProcessCfg(mLocalCfg);
        }
        private void OpenBg_Click(object sender, RoutedEventArgs e)
        {
            // When closeBg is true, the toggle shows bg_off.png; when it is false, it shows
            // bg_on.png.
            mLocalCfg.closeBg = !mLocalCfg.closeBg;
            CfgHandler.WriteProcessCfg(mLocalCfg);
            UpdateBgBtnState(mLocalCfg);
        }

        private void UpdateBgBtnState(WindowsCfg wc)
        {
            OpenBgImg.ImageSource = new BitmapImage(new Uri(wc.closeBg ? "pack://application:,,,/WindowsUI;component/resources/bg_off.png" : "pack://application:,,,/WindowsUI;component/resources/bg_on.png", UriKind.RelativeOrAbsolute));
        }

        private void UpdateLeftMenuIcon(WindowsCfg wc,int type)
        {
            // A type outside 0–2 throws here, because only those keys were added.
            var ls = mLeftMenuIcons[type];
            WindowsTabCfg twc = wc.GetTabCfg(type);
            if (twc == null) return;
            // Each saved entry sets the icon of the slot whose list position equals its index, and
            // indices out of range are skipped. Slots with no entry keep their previous icon. For
            // example, in layout 1 an entry with index 2 sets threeRightIcon.
            for (int i = 0; i < twc.infoList.Count; i++)
            {
                for (int j = 0; j < ls.Count; j++)
                {
                    if(twc.infoList[i].index == j)
                    {
                        ls[j].Source = CommonHelper.GetIcon(twc.infoList[i].fileName);
                        break;
                    }
                }                
            }            
        }
    }
}
