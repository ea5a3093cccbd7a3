/*
 * Wires a two-slot drag page. On load it sets the pop offset for both movable icons and registers
 * each slot with its icon in the shared drag controller under indices 0 and 1. It then restores
 * saved state for the current tab type, and on unload it clears the controller's drop infos.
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
    /// InteractionPageDouble.xaml 的交互逻辑
    /// </summary>
    public partial class InteractionPageDouble : UserControl, InteractionSubPageInterface
    {
        public InteractionPageDouble()
        {
            InitializeComponent();
        }
        protected void OnUnload(object sender, RoutedEventArgs e)
        {
            // Clears the drop infos held by the shared controller so that they do not carry over
            // past this page.
            CtrlCenter.ins.dragCtrl.ClearDropInfos();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            leftMoveableIcon.SetPopOff(-84.5f);
            rightMoveableIcon.SetPopOff(-84.5f);
            CtrlCenter.ins.dragCtrl.RegComp(doubleLeft, leftMoveableIcon, 0);
            CtrlCenter.ins.dragCtrl.RegComp(doubleRight, rightMoveableIcon, 1);

            WindowsTabCfg winCfg = CtrlCenter.ins.actionPage.mCfg.GetTabCfg(CtrlCenter.ins.actionPage.mCfg.type);
            if (winCfg != null)
            {
                CtrlCenter.ins.dragCtrl.RecoverCurTypeState(winCfg.infoList);
            }

            this.Unloaded += OnUnload;
        }
    }
}
