/*
 * The same three-part bar as Progress, without storing the current value. The constructor calls
 * SetProgress(0) before layout, when every ActualWidth is still 0, and later calls use the real
 * widths. The button sets a random value from 0 to 99.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WindowsUI.styles
{
    /// <summary>
    /// UpdatingProgress.xaml 的交互逻辑
    /// </summary>
    public partial class UpdatingProgress : Page
    {
        public UpdatingProgress()
        {
            InitializeComponent();
            SetProgress(0);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SetProgress(new Random().Next(0, 100));
        }

        public void SetProgress(int progress)
        {
            //计算中心部分长度，宽度必须为其他两部分的之计
            var centerWidth = (realProgressContent.ActualWidth - leftProgress.ActualWidth * 2) * progress / 100;
            centerProgress.Width = centerWidth;
            //取右侧部分的边距为左侧部分加中心部分之计
            rightProgress.Margin = new Thickness(leftProgress.ActualWidth + centerProgress.Width - 2, 0, 0, 0);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
