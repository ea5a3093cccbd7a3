/*
 * Draws a three-part progress bar: a left cap, a centre part whose width scales with the
 * percentage, and a right cap placed just after the centre. SetProgress records the value and lays
 * out the parts from the current ActualWidths, so it only has an effect after layout. The button
 * fills the bar with a random value.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WindowsUI.styles
{
    /// <summary>
    /// Progress.xaml 的交互逻辑
    /// </summary>
    public partial class Progress : Page
    {
        /// <summary>
        /// The last value passed to SetProgress, stored without clamping.
        /// </summary>
        public int curProgress = 0;
        public Progress()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Random.Next(0, 100) yields 0 to 99.
            SetProgress(new Random().Next(0, 100));
        }

        public void SetProgress(int progress)
        {
            curProgress = progress;
            //计算中心部分长度，宽度必须为其他两部分的之计
            var centerWidth = (realProgressContent.ActualWidth - leftProgress.ActualWidth * 2) * progress / 100;
            centerProgress.Width = centerWidth;
            //取右侧部分的边距为左侧部分加中心部分之计
            rightProgress.Margin = new Thickness(leftProgress.ActualWidth + centerProgress.Width - 2 , 0, 0 , 0);
        }

        private void Page_Loaded(object sender , RoutedEventArgs e)
        {
            
        }
    }
}
