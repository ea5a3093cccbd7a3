/*
 * An image slot that the user can drag. A left press opens a popup holding a copy of the icon,
 * hides the slot's own icon and captures the mouse. Moving shifts the popup by the mouse's travel
 * since the press. Release closes the popup, calls OnMouseUpAction with the dragged slot, puts the
 * popup back at its start offset and shows the icon again. Another slot's CheckIsDropToMe tests
 * whether the cursor is now over it, and Swap exchanges the two slots' images. A slot with a null
 * image is hidden, which is what hasImg reports.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WindowsUI.scripts;

namespace WindowsUI.comps
{
    /// <summary>
    /// MoveableImage.xaml 的交互逻辑
    /// </summary>
    public partial class MoveableImage : UserControl
    {
        /// <summary>
        /// True only between a left press and its release, so stray moves and releases are ignored.
        /// </summary>
        private bool mMouseDown;
        //鼠标按下时的控件位置
        private Point mMouseDownCtrlPoint;
        //鼠标释放触发的回调 
        public Action<MoveableImage> OnMouseUpAction = null;
        //鼠标屏幕位置
        CursorPoint mCursorPoint;
        /// <summary>
        /// Reused buffer for the cursor position in screen pixels.
        /// </summary>
        Point mScreenPoint;
        //鼠标按下时的鼠标位置
        Point mMovePointStart;

        public MoveableImage()
        {
            InitializeComponent();
            // Lets the XAML bind to this control's own members.
            this.DataContext = this;
            // Every slot starts empty and hidden.
            SetIcon(null);
        }

        public void SetPopOff(float off)
        {
            // This offset becomes the drag's starting Y at the next press and is restored after
            // each release.
            moveAblePop.VerticalOffset = off;
        }

        public bool hasImg
        {
            get
            {
                // True exactly when SetIcon last received a non-null source.
                return this.Visibility == Visibility.Visible;
            }
        }

        protected ImageSource img
        {
            get { return icon.Source; }
            set { icon.Source = value; }
        }

        /// <summary>
        /// 交换
        /// </summary>
        /// <param name="img"></param>
        public void Swap(MoveableImage img)
        {
            // Held before overwriting, so the two slots trade images; a null on either side leaves
            // that slot hidden.
            ImageSource temp = icon.Source;
            SetIcon(img.img);
            img.SetIcon(temp);
        }

        /// <summary>
        /// 设置图标
        /// </summary>
        /// <param name="source"></param>
        public void SetIcon(ImageSource source)
        {
            if (source == null)
            {
                // Hidden keeps the slot's layout space, unlike Collapsed.
                this.Visibility = Visibility.Hidden; 
            }
            else
            {
                this.Visibility = Visibility.Visible;
                // Uses ActualWidth and ActualHeight, which are 0 before the first layout pass.
                InitPopSize();
            }

            icon.Source = source;
            moveRenderIcon.Source  = source;
        }

        private void InitPopSize()  {
            Thickness margin = marginGrid.Margin;
            // A 100×100 control with a margin of 10 on every side gives an 80×80 popup.
            moveAblePop.Width = this.ActualWidth - margin.Left - margin.Right;
            moveAblePop.Height = this.ActualHeight - margin.Top - margin.Bottom;
        }

        private void Grid_MouseMove(object sender , MouseEventArgs e)
        {
            if (!mMouseDown)
                return;
            Point point = e.GetPosition(this.Parent as IInputElement);
            // The new offset is the start offset plus the mouse's travel; from offset 0, a press
            // at X 50 followed by a move to X 80 gives 30.
            moveAblePop.HorizontalOffset = mMouseDownCtrlPoint.X - mMovePointStart.X + point.X;
            moveAblePop.VerticalOffset = mMouseDownCtrlPoint.Y - mMovePointStart.Y + point.Y;
        }

        private void Grid_MouseDown(object sender , MouseButtonEventArgs e)
        {
            if (e.ChangedButton != System.Windows.Input.MouseButton.Left)
                return;
            // Opened first so the popup's child exists to take mouse capture below.
            moveAblePop.IsOpen = true;

            icon.Visibility = Visibility.Hidden;

            mMouseDown = true;
            mMouseDownCtrlPoint = new Point(moveAblePop.HorizontalOffset, moveAblePop.VerticalOffset);
            mMovePointStart = e.GetPosition(this.Parent as IInputElement);
            // Sends mouse input to the popup child until Grid_MouseUp releases it.
            moveAblePop.Child.CaptureMouse();
        }

        private void Grid_MouseUp(object sender , MouseButtonEventArgs e)
        {
            if (!mMouseDown)
                return;

            mMouseDown = false;
            moveAblePop.Child.ReleaseMouseCapture();
            moveAblePop.IsOpen = false;

            // Runs after the popup closes but before the offsets reset and the icon reappears;
            // this slot is passed as the dragged image.
            OnMouseUpAction?.Invoke(this);

            // Each drag starts again from the pre-drag offset.
            moveAblePop.HorizontalOffset = mMouseDownCtrlPoint.X;
            moveAblePop.VerticalOffset = mMouseDownCtrlPoint.Y;

            icon.Visibility = Visibility.Visible;
        }

        //判断拖放图标是否移入自己身上
        public bool CheckIsDropToMe(MoveableImage onDragImg)
        {
            // Dropping a slot on itself never counts as a drop.
            if (onDragImg == this)
                return false;

            // The screen cursor is copied into a WPF Point so that PointFromScreen can convert it.
            DLLHelper.GetCursorPos(out mCursorPoint);
            mScreenPoint.X = mCursorPoint.X;
            mScreenPoint.Y = mCursorPoint.Y;

            // Screen cursor position in this control's coordinates, tested against the laid-out
            // size.
            Point position = this.PointFromScreen(mScreenPoint);
            // The bounds include their edges, so on a 100×40 control a cursor at (100, 0) counts
            // as inside.
            if (position.X >= 0 && position.Y >= 0 && position.X <= this.ActualWidth && position.Y <= this.ActualHeight)
                return true;

            return false;
        }

        private void Grid_MouseLeftButtonDown(object sender , MouseButtonEventArgs e)
        {
        }


        public float VerticalOff { get; set; }
    }
}
