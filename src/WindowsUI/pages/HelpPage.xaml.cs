/*
 * Runs a multi-page help window in which eight page elements are shown one at a time. Pages three
 * to eight each own a video frame whose player is reset when the page appears and told to close
 * when another page is shown. ShowPage is the single path for changing pages: it updates the
 * navigation buttons, the page counter and mCurPage, then passes the index to InitPage. The
 * constructor and OnClosed bracket the window's life with onDialogStateChange calls on the main
 * window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WindowsUI.pages
{
    /// <summary>
    /// Links a help page to its video Frame and clip path; player stays null until Init first runs,
    /// and InitPage relies on that to skip pages never shown.
    /// </summary>
    class VideoPlayerInfo
    {
        public UIElement tagEle;
        public Frame videoFrame;
        public WindowsUI.comps.EldaliaPlayer player;
        public string path;
        public void Init()
        {
            // The Frame's content must be an EldaliaPlayer or the cast throws; Init runs on every
            // visit, so the clip is reset each time the page is shown.
            player = (WindowsUI.comps.EldaliaPlayer)this.videoFrame.Content;
            player.ResetMeida(path);
        }
    }
    /// <summary>
    /// HelpPage.xaml 的交互逻辑
    /// HelpPage.xaml interaction logic
    /// </summary>
    public partial class HelpPage : Window
    {
        UIElement[] pages;
        VideoPlayerInfo[] videoPlayers;
        private int mCurPage;

        public HelpPage()
        {
            MainWindow.Instance().onDialogStateChange(true);
            InitializeComponent();
            this.Top = MainWindow.Instance().Top + 74;
            this.Left = MainWindow.Instance().Left + 40;
            this.ContentRendered += this.OnContentRendered;

            this.pages = new UIElement[] { helpPage1, helpPage2, helpPage3, helpPage4, helpPage5, helpPage6, helpPage7, helpPage8 };

            // Indexed in parallel with pages; the two leading nulls mark the first two pages as
            // having no video.
            videoPlayers = new VideoPlayerInfo[] { null, null
                , new VideoPlayerInfo {tagEle = helpPage3, videoFrame = page3Video, path = "v1.mp4" }
                , new VideoPlayerInfo {tagEle = helpPage4, videoFrame = page4Video, path = "v2.mp4" }
                , new VideoPlayerInfo {tagEle = helpPage5, videoFrame = page5Video, path = "v3.mp4" }
                , new VideoPlayerInfo {tagEle = helpPage6, videoFrame = page6Video, path = "v4.mp4" }
                , new VideoPlayerInfo {tagEle = helpPage7, videoFrame = page7Video, path = "v5.mp4" }
                , new VideoPlayerInfo {tagEle = helpPage8, videoFrame = page8Video, path = "v6.mp4" } 
            };

            ShowPage(0);
        }

        private void ShowPage(int pageIndex)
        {
            // Only the last page shows the confirm button; on the first page the inactive back
            // button replaces the working one.
            if (pageIndex == this.pages.Length - 1)
            {
                this.iKnowClick.Visibility = Visibility.Visible;
            }
            else
            {
                this.iKnowClick.Visibility = Visibility.Hidden;
            }

            if (pageIndex == 0)
            {
                this.cannotLastBtn.Visibility = Visibility.Visible;
                this.lastBtn.Visibility = Visibility.Hidden;
            }
            else
            {
                this.cannotLastBtn.Visibility = Visibility.Hidden;
                this.lastBtn.Visibility = Visibility.Visible;
            }

            // The counter is one-based, so index 2 of eight pages reads 3/8.
            this.pageCount.Content = (pageIndex + 1).ToString() + "/" + this.pages.Length.ToString();
            for (int i = 0; i < this.pages.Length; i++)
            {
                this.pages[i].Visibility = pageIndex == i ? Visibility.Visible : Visibility.Hidden;
            }
            mCurPage = pageIndex;
            InitPage(pageIndex);
        }


        private void InitPage(int pageIndex)
        {
            for (int i = 0; i < videoPlayers.Length; i++)
            {
                if (videoPlayers[i] != null)
                {
                    // Every other player that has already been created is told to close, so only
                    // the current page's video stays active.
                    if (pageIndex == i)
                        videoPlayers[pageIndex].Init();
                    else if (videoPlayers[i].player != null)
                        videoPlayers[i].player.OnPageClose();
                }
            }
        }

        private void OnContentRendered(object sender, System.EventArgs e)
        {

        }

        private void Button_Pre_Windows_Click(object sender, RoutedEventArgs e)
        {
            this.ShowPage(mCurPage - 1);
        }

        private void Button_Next_Windows_Click(object sender, RoutedEventArgs e)
        {
            // Next on the last page closes the window instead of stepping past the end of the
            // array.
            if (mCurPage + 1 == this.pages.Length)
            {
                this.Close();
                return;
            }
            this.ShowPage(mCurPage + 1);
        }

        private void Button_Close_Windows_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void mediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {

        }

        protected override void OnClosed(EventArgs e)
        {
            MainWindow.Instance().onDialogStateChange(false);
            base.OnClosed(e);
        }
    }
}
