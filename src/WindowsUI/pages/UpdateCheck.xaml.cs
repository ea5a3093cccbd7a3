/*
 * Shows the update prompt 154 below and 216 right of the main window. It is filled from
 * MainWindow.Instance().newVersionInfo and the current version name. The main window is told that
 * a dialog opened at construction and that it closed in OnClosed. Choosing to update closes this
 * prompt first, then shows UpdatingWindow through ShowDialog, which blocks until that window
 * closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;



namespace WindowsUI.pages
{
    /// <summary>
    /// UpdateCheck.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateCheck : Window
    {
        public UpdateCheck()
        {
            MainWindow.Instance().onDialogStateChange(true);
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.Manual;
            Top = MainWindow.Instance().Top + 154;
            Left = MainWindow.Instance().Left + 216;
            updateIntro.Text = MainWindow.Instance().newVersionInfo.Instrodution;
            CheckTipsNewVersion.Content = "检测到新版本" + MainWindow.Instance().newVersionInfo.VersionName + ",是否更新？";
            CheckTipsCurVersion.Content = "当前版本号:" + Consts.VERSION_NAME;
        }

        protected override void OnClosed(EventArgs e)
        {
            MainWindow.Instance().onDialogStateChange(false);
            base.OnClosed(e);
        }

        private void Button_Close_Windows_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ShowUpdatingDialog(object sender, RoutedEventArgs e)
        {
            this.Close();
            UpdatingWindow updatingWindow = new UpdatingWindow();
            updatingWindow.ShowDialog();
        }
    }
}
