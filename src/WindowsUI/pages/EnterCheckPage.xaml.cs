/*
 * Entry page before a session. It shows tips from the compatibility state and swaps paired
 * controls depending on whether the glasses are linked. A pair of select/unselect visuals tracks
 * the privacy agreement. The begin button navigates only when the agreement is selected and the
 * stored compatibility test has passed. Another handler opens the compatibility test page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using WindowsUI.scripts.Ctrls;
using WindowsUI.scripts;
using System.Runtime.CompilerServices;

namespace WindowsUI.pages
{
    public partial class EnterCheckPage : UserControl
    {
        public EnterCheckPage()
        {
            InitializeComponent();

            // Button and tip states are computed once here; later changes appear only if
            // RefreshBtnState is called again.
            RefreshBtnState();
        }

        private void OnBeginCheckClick(object sender, RoutedEventArgs e)
        {

        }

        private void CheckComputer(object sender, MouseButtonEventArgs e)
        {
            MainWindow.Instance().ReplacePage(Consts.PAGE_COMPATIBILITY_TEST);
        }

        private void canBeginBtn_Click(object sender, RoutedEventArgs e)
        {
            // selectPrivate being hidden means the agreement is unselected.
            if (selectPrivate.Visibility == Visibility.Hidden)
            {
                return; // 强制不跳转
            }

            // When the test has not passed, the click silently does nothing.
            if(CtrlCenter.ins.compCtrl.HasPassTheTest()) //跳转至智能眼镜运行
            {
                MainWindow.Instance().ReplacePage(Consts.BEGIN_INTERACTION);
            }
        }

        private void OpenPrivateBroser(object sender, RoutedEventArgs e)
        {
            Process proc = new Process();
            // The path is built from the process's current working directory, so it resolves only
            // if that directory holds the resources folder.
            proc.StartInfo.FileName = System.IO.Directory.GetCurrentDirectory() + "/resources/help_video/private.html";
            proc.Start();
            // Dispose releases this Process object only; it does not close whatever Start opened.
            proc.Dispose();
        }

        private void PrivateStateUnSelected(object sender, RoutedEventArgs e)
        {
            selectPrivate.Visibility = Visibility.Hidden;
            unselectPrivate.Visibility = Visibility.Visible;
        }

        private void PrivateStateSelected(object sender, RoutedEventArgs e)
        {
            selectPrivate.Visibility = Visibility.Visible;
            unselectPrivate.Visibility = Visibility.Hidden;
        }

        //控制开始检测按钮的状态，只有全浸透配置过的设备可以开始检测
        public void RefreshBtnState()
        {
            CompatibilityCtrl compCtrl = CtrlCenter.ins.compCtrl;
            // The first-visit tip shows only when no compatibility check has been recorded.
            firstEnterTips.Visibility = compCtrl.HasCheckCompatibility() ? Visibility.Hidden : Visibility.Visible;
            if(firstEnterTips.Visibility == Visibility.Visible)
            {
                canNotUseTips.Visibility = Visibility.Hidden; // 初次进入页面不显示检测后的结果
            }
            else // 有检测记录
            {
                canNotUseTips.Visibility = compCtrl.HasPassTheTest() ? Visibility.Hidden : Visibility.Visible;
            }


            // The two lines set complementary visibility, so exactly one button and one glass
            // status block show depending on glassLinked.
            canBeginBtn.Visibility = linkedGlassUI.Visibility = MainWindow.Instance().glassLinked ? Visibility.Visible : Visibility.Hidden;
            cannotBeginBtn.Visibility = unLinkGlassUI.Visibility = MainWindow.Instance().glassLinked ? Visibility.Hidden : Visibility.Visible;
        }
    }
}
