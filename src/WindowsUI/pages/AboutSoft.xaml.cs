/*
 * Shows the about dialog at a fixed offset from the main window, with the current version name,
 * and tells the main window a dialog is open while it exists.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WindowsUI.pages
{
    /// <summary>
    /// AboutSoft.xaml 的交互逻辑
    /// AboutSoft.xaml interaction logic
    /// </summary>
    public partial class AboutSoft : Window
    {
        public AboutSoft()
        {
            MainWindow.Instance().onDialogStateChange(true);
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.Manual;
            this.Top = MainWindow.Instance().Top + 176;
            this.Left = MainWindow.Instance().Left + 216;
            version.Content = "版本: " + Consts.VERSION_NAME;
        }

        private void Button_Close_Windows_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Pairs with the true call in the constructor, so every way of closing, including the
            // close button, clears the main window's dialog state.
            MainWindow.Instance().onDialogStateChange(false);
            base.OnClosed(e);
        }
    }
}
