/*
 * Runs the same load and unload flow with five slots, two on top and three on the bottom,
 * registered under indices 0 to 4. Each icon gets its own pop offset, and saved state for the
 * current tab type is then restored from the action page's config.
 */
using System.Windows;
using System.Windows.Controls;

using WindowsUI.comps;
using WindowsUI.logic;
using WindowsUI.logic.drag;
using WindowsUI.scripts;

namespace WindowsUI.pages.interaction_page
{
    /// <summary>
    /// InteractionPageFive.xaml 的交互逻辑
    /// </summary>
    public partial class InteractionPageFive : UserControl, InteractionSubPageInterface
    {
        public InteractionPageFive()
        {
            InitializeComponent();
        }

        protected void OnUnload(object sender, RoutedEventArgs e)
        {
            CtrlCenter.ins.dragCtrl.ClearDropInfos();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Indices run top-left, top-right, bottom-left, bottom-centre, bottom-right, so the
            // index order does not follow the order the offsets are set in below.
            CtrlCenter.ins.dragCtrl.RegComp(fiveLeftTop, topLeftMoveableIcon, 0);
            CtrlCenter.ins.dragCtrl.RegComp(fiveRightTop, topRightMoveableIcon, 1);
            CtrlCenter.ins.dragCtrl.RegComp(fiveLeftBottom, leftMoveableIcon, 2);
            CtrlCenter.ins.dragCtrl.RegComp(fiveCenterBottom, middleMoveableIcon, 3);
            CtrlCenter.ins.dragCtrl.RegComp(fiveRightBottom, rightMoveableIcon, 4);
            topLeftMoveableIcon.SetPopOff(-48);
            topRightMoveableIcon.SetPopOff(-48);
            leftMoveableIcon.SetPopOff(-67);
            middleMoveableIcon.SetPopOff(-35);
            rightMoveableIcon.SetPopOff(-67);

            WindowsTabCfg winCfg = CtrlCenter.ins.actionPage.mCfg.GetTabCfg(CtrlCenter.ins.actionPage.mCfg.type);
            // When the current type has no tab config, nothing is restored and the slots keep
            // their freshly registered state.
            if (winCfg != null)
            {
                CtrlCenter.ins.dragCtrl.RecoverCurTypeState(winCfg.infoList);
            }

            this.Unloaded += OnUnload;
        }
    }
}
