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
        /// The x argument sets Top and y sets Left, so callers pass the vertical coordinate first.
        /// The offsets 154 and 216 match those used by UpdateCheck.
        /// </summary>
        public FeedBack(double x, double y)
        {
            // Reported before the window exists; OnClosed reports false, so every opened dialog
            // must be closed to balance the state.
            MainWindow.Instance().onDialogStateChange(true);
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.Manual;
            Top = x + 154;
            Left = y + 216;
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
