/*
 * Plays a help video from the resources/help_video folder under the current working directory,
 * with play and pause, mute, a seek slider, an elapsed-time label and a bottom bar that fades in
 * on hover. ResetMeida loads and starts the file and starts a 100 ms timer, and each tick copies
 * the media position into the slider and label. The mTimerMovingSlider flag lets
 * Slider_ValueChanged tell the timer's own updates from user drags, so only user drags seek.
 * MediaOpened sizes the slider to the clip length in milliseconds, and OnPageClose pauses, stops
 * the timer and hides the bar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;

#nullable enable

namespace WindowsUI.comps
{
    /// <summary>
    /// EldaliaPlayer.xaml 的交互逻辑
    /// </summary>
    public partial class EldaliaPlayer : UserControl
    {
        /// <summary>
        /// Created with the control, so its Tick runs on the UI dispatcher and TimerTick can touch
        /// controls directly; ResetMeida starts it and OnPageClose stops it.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();//音乐播放器：计时器

        /// <summary>
        /// A file name relative to resources/help_video, not a full path.
        /// </summary>
        private string? videoUrl;

        // True while TimerTick moves the slider, so Slider_ValueChanged does not seek back.
        private bool mTimerMovingSlider;
        
        /// <summary>
        /// Shared by both hover handlers, and each resets From to the current opacity so a fade
        /// reversed halfway continues from where it is rather than jumping.
        /// </summary>
        private DoubleAnimation anim = new DoubleAnimation(0, new Duration(TimeSpan.FromMilliseconds(300)));

        public EldaliaPlayer()
        {
            InitializeComponent();
            // Subscribed once here, so repeated ResetMeida calls restart the timer without adding
            // more handlers.
            timer.Tick += TimerTick;//计时器事件
        }

        public void OnPageClose()
        {
            // Both arguments are declared nullable, so calling the click handler directly just
            // pauses and shows the play button again.
            pauseBtn_Click(null, null);
            timer.Stop();
            // Passing null removes the fade animation, whose held value would otherwise override
            // the local Opacity set on the next line.
            this.bottomProgress.BeginAnimation(Grid.OpacityProperty, null);
            this.bottomProgress.Opacity = 0;
        }

        private void OnWebLoadCompleted(object sender, NavigationEventArgs e)
        {
        }
        /// <summary>
        /// 重置播放内容，为播放做准备
        /// </summary>
        public void ResetMeida(string url)
        {
            this.videoUrl = url;
            // With working directory C:\app and url "intro.mp4" this opens
            // C:\app/resources/help_video/intro.mp4, so the result depends on the process's
            // current directory.
            mediaElement.Source = new Uri(System.IO.Directory.GetCurrentDirectory()+"/resources/help_video/"+this.videoUrl);
            mediaElement.Play();
            // Puts the buttons into the playing state, with pause visible and play hidden, and
            // calls Play again.
            playBtn_Click(null, null);
            // Ten updates a second for the slider and time label.
            timer.Interval = TimeSpan.FromMilliseconds(100);//时间间隔
            timer.Start();
        }

        private void TimerTick(object? sender, EventArgs e)
        {
            // TimeSpan's default text begins with hh:mm:ss, so 00:01:05.3200000 becomes 00:01:05.
            videoProgress.ToolTip = mediaElement.Position.ToString().Substring(0, 8);//鼠标指向进度条会出现提示
            // Setting Value raises Slider_ValueChanged, which skips the seek while the flag is set.
            mTimerMovingSlider = true;
            // Milliseconds, the same scale as the Maximum set in mediaElement_MediaOpened.
            videoProgress.Value = mediaElement.Position.TotalMilliseconds;
            mTimerMovingSlider = false;
            // Replaces the whole label each tick; a position of 1 h 2 m 5 s shows 01:02:05, and
            // the empty {0} argument adds nothing.
            videoTime.Content = string.Format("{0}{1:00}:{2:00}:{3:00}", "", mediaElement.Position.Hours, mediaElement.Position.Minutes, mediaElement.Position.Seconds);//显示视频播放进度
        }
        
        /// <summary>
        /// Only one of the two buttons is visible at a time, and this handler and playBtn_Click
        /// swap them.
        /// </summary>
        private void pauseBtn_Click(object? sender, RoutedEventArgs? e)
        {
            pauseBtn.Visibility = Visibility.Hidden; //暂停按钮消失
            playBtn.Visibility = Visibility.Visible; //播放按钮显示
            mediaElement.Pause();//视频暂停
        }
        /// <summary>
        /// 播放按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>        
        private void playBtn_Click(object? sender, RoutedEventArgs? e)
        {
            pauseBtn.Visibility = Visibility.Visible; //暂停按钮显示
            playBtn.Visibility = Visibility.Hidden; //播放按钮消失
            mediaElement.Play();//开始播放
        }

        /// <summary>
        /// 音量减小按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void soundCloseBtn_Click(object? sender, RoutedEventArgs? e)
        {
            // Only IsMuted changes, so the volume level is kept for when sound is restored.
            soundCloseBtn.Visibility = Visibility.Hidden; //音量减小按钮消失
            soundOpenBtn.Visibility = Visibility.Visible; //恢复音量按钮显示
            mediaElement.IsMuted = true; //设为静音
        }
        /// <summary>
        /// 音量加大按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void soundOpenBtn_Click(object? sender, RoutedEventArgs? e)
        {
            soundCloseBtn.Visibility = Visibility.Visible; //音量减小按钮显示
            soundOpenBtn.Visibility = Visibility.Hidden; //恢复音量按钮消失
            mediaElement.IsMuted = false;//设为非静音
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ///通过slider滑块改变歌曲的播放位置
            if (mTimerMovingSlider) return;
            // The cast drops fractions, so a value of 65320.7 seeks to 65320 ms, which is
            // 00:01:05.320.
            int SliderValue = (int)videoProgress.Value;//滑块的值赋给滑块值
            TimeSpan ts = new TimeSpan(0, 0, 0, 0, SliderValue);//滑块值的数值类型强制转化
            mediaElement.Position = ts;//歌曲播放进度设置
            videoProgress.ToolTip = mediaElement.Position.ToString().Substring(0, 8);//鼠标指向进度条会出现提示
        }
        /// <summary>
        /// 读取视频文件：检索文件
        /// </summary>
        private void mediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            // A two-minute clip gives a Maximum of 120000.
            videoProgress.Maximum = mediaElement.NaturalDuration.TimeSpan.TotalMilliseconds;
            // Without a known length the appended duration reads 00:00:00.
            TimeSpan duration = mediaElement.NaturalDuration.HasTimeSpan ? mediaElement.NaturalDuration.TimeSpan : TimeSpan.FromMilliseconds(0);//视频时间长度
            // Appends the total length after whatever the label already holds.
            videoTime.Content += string.Format("{0}{1:00}:{2:00}:{3:00}", "", duration.Hours, duration.Minutes, duration.Seconds);//时间长度

        }
        /// <summary>
        /// 视频播放完毕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            pauseBtn.Visibility = Visibility.Hidden; //暂停按钮消失
            playBtn.Visibility = Visibility.Visible; //播放按钮显示
            // Stop rewinds to the start. Setting the slider to 0 while the flag is clear also runs
            // Slider_ValueChanged, which seeks to 0.
            mediaElement.Stop();//将视频设为最开始的初始状态
            videoProgress.Value = 0;//进度条归零
        }
        private void bottomProgress_MouseEnter(object sender, MouseEventArgs e)
        {
            //进度条只有在鼠标放在上方才显示
            anim.From = bottomProgress.Opacity;
            // Fades in over 300 ms from the current opacity.
            anim.To = 1;
            bottomProgress.BeginAnimation(Grid.OpacityProperty, anim);

        }

        private void bottomProgress_MouseLeave(object sender, MouseEventArgs e)
        {
            //进度条只有在鼠标放在上方才显示
            anim.From = bottomProgress.Opacity;
            // Fades out to fully transparent over 300 ms.
            anim.To = 0;
            bottomProgress.BeginAnimation(Grid.OpacityProperty, anim);
        }

        private void mediaElement_BufferingEnded(object sender, RoutedEventArgs e)
        {
            
        }

    }
}
