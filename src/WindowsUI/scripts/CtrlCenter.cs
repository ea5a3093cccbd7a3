using System.Diagnostics;
using WindowsUI.logic.drag;
using WindowsUI.pages;
using WindowsUI.scripts.Ctrls;

namespace WindowsUI.scripts
{
    /// <summary>
    /// Holds the controllers shared by the pages.
    /// </summary>
    public class CtrlCenter
    {
        public static readonly CtrlCenter ins = new CtrlCenter();

        internal CompatibilityCtrl compCtrl = new CompatibilityCtrl();

        public DragCtrl dragCtrl = new DragCtrl();

        //当前显示的交互页面，拖入跟踪只在它显示时生效
        public IntercationPage actionPage;

        public int selfProcessId = Process.GetCurrentProcess().Id;

        public void Init()
        {
            dragCtrl.StartTracking();
        }

        public void OnApplicationClose()
        {
            dragCtrl.StopTracking();
            NetMsgConnector.ins.Destory();
        }
    }
}
