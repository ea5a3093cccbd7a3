/*
 * Three-slot version of the interaction page. On load it registers the left, middle and right
 * slots with their icons under indices 0 to 2, sets each icon's pop offset, and restores saved
 * state from the current tab type's config. It also hooks unloading to clear the shared
 * controller's drop infos.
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
    /// InteractionPageThree.xaml 的交互逻辑
    /// </summary>
    public partial class InteractionPageThree : UserControl, InteractionSubPageInterface
    {
        public InteractionPageThree()
        {
            InitializeComponent();

        }

        protected void OnUnload(object sender, RoutedEventArgs e)
        {
            CtrlCenter.ins.dragCtrl.ClearDropInfos();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            CtrlCenter.ins.dragCtrl.RegComp(threeLeft, leftMoveableIcon, 0);
            CtrlCenter.ins.dragCtrl.RegComp(threeMiddle, middleMoveableIcon, 1);
            CtrlCenter.ins.dragCtrl.RegComp(threeRight, rightMoveableIcon, 2);
            leftMoveableIcon.SetPopOff(-67);
            middleMoveableIcon.SetPopOff(-33);
            rightMoveableIcon.SetPopOff(-67);

            WindowsTabCfg winCfg = CtrlCenter.ins.actionPage.mCfg.GetTabCfg(CtrlCenter.ins.actionPage.mCfg.type);
            if (winCfg != null)
            {
                CtrlCenter.ins.dragCtrl.RecoverCurTypeState(winCfg.infoList);
            }

            // The handler is attached on load, so the clear-on-unload only takes effect once the
            // page has loaded.
            this.Unloaded += OnUnload;
        }
    }
}
