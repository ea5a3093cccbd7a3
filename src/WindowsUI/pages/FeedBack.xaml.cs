using System;
using System.Windows;
using System.Windows.Controls;



namespace WindowsUI.pages
{
    /// <summary>
    /// FeedBack.xaml 的交互逻辑
    /// </summary>
    public partial class FeedBack : Window
    {
        /// <summary>
        /// Placed at the given top and left plus the offsets 154 and 216, as UpdateCheck is.
        /// </summary>
        public FeedBack(double top, double left)
        {
            // Reported before the window exists; OnClosed reports false, so every opened dialog
            // must be closed to balance the state.
            MainWindow.Instance().onDialogStateChange(true);
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.Manual;
            Top = top + 154;
            Left = left + 216;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            MainWindow.Instance().onDialogStateChange(false);
            base.OnClosed(e);
        }
    }
}
