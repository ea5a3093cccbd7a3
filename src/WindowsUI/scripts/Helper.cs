/*
 * Declares named Win32 numbers as C# enums and holds no logic. Each enum groups the constants for
 * one kind of native parameter: hook types, CBT hook codes, system-command values, SetWindowPos
 * flags, BitBlt raster codes, WinEvent object ids, flags and event ids, GetWindow commands, and a
 * set of mouse-state bits. The numbers must equal the Win32 constants of the same names, so
 * changing a value changes what any native call receives.
 */
using System.Windows;

namespace WindowsUI.scripts 
{
    //钩子类型
    public enum WindowsHookIDType : int
    {
        /// <summary>
        /// Members are listed out of numeric order, and WH_MSGFILTER is -1, so do not treat the
        /// values as a dense range starting at 0.
        /// </summary>
        WH_JOURNALRECORD = 0,
        WH_GETMESSAGE = 3,
        WH_JOURNALPLAYBACK = 1,
        WH_CALLWNDPROC = 4,
        WH_CBT = 5,
        WH_MSGFILTER = (-1),
        WH_SYSMSGFILTER = 6,
        WH_DEBUG = 9,
        WH_SHELL = 10,
        WH_FOREGROUNDIDLE = 11,
        WH_KEYBOARD = (2),
        WH_KEYBOARD_LL = (13),
        WH_MOUSE = (7),
        WH_MOUSE_LL = (14)
    }

    //钩子请求
    public enum WindowsHookID_WH_CBT_CODE_TYPE : int
    {
        /// <summary>
        /// CBT hook codes as Win32 numbers them.
        /// </summary>
        HCBT_ACTIVATE = 5,
        /// <summary>
        /// The codes 0 to 6 except 2, where HCBT_ACTIVATE is 5.
        /// </summary>
        HCBT_CLICKSKIPPED = 6,
        HCBT_CREATEWND = 3,
        HCBT_DESTROYWND = 4,
        HCBT_MINMAX = 1,
        HCBT_MOVESIZE = 0
    }

    //WM_SYSCOMMAND 消息参数
    public enum SendMessage_WM_SYSCOMMAND_Type : int
    {
        /// <summary>
        /// SC_MOVE and SC_SIZE are system-command values, while HTCAPTION is a much smaller number
        /// of 2.
        /// </summary>
        SC_MOVE = 0xF010,
        HTCAPTION = 0x0002,
        SC_SIZE = 0xF000
    }


    //SetWindowPos函数的flag
    public enum SetWindowPos_FLAG_Type : int
    {
        /// <summary>
        /// Each value is a single bit, so flags are combined with OR; SWP_NOSIZE | SWP_NOMOVE |
        /// SWP_NOZORDER is 7.
        /// </summary>
        SWP_NOSIZE = 1,
        SWP_NOMOVE = 2,
        SWP_NOZORDER = 4,
        SWP_NOREDRAW = 8,
        SWP_NOACTIVATE = 0x10,
        SWP_FRAMECHANGED = 0x20,
        SWP_SHOWWINDOW = 0x40,
        SWP_HIDEWINDOW = 0x80,
        SWP_NOCOPYBITS = 0x100,
        SWP_NOOWNERZORDER = 0x200,
        SWP_NOSENDCHANGING = 0x400
    }

    //BitBlt函数的光栅操作码
    public enum RasterOperationMode : uint
    {
        /// <summary>dest = source</summary>
        SRCCOPY = 0x00CC0020,
        /// <summary>dest = source OR dest</summary>
        SRCPAINT = 0x00EE0086,
        /// <summary>dest = source AND dest</summary>
        SRCAND = 0x008800C6,
        /// <summary>dest = source XOR dest</summary>
        SRCINVERT = 0x00660046,
        /// <summary>dest = source AND (NOT dest)</summary>
        SRCERASE = 0x00440328,
        /// <summary>dest = (NOT source)</summary>
        NOTSRCCOPY = 0x00330008,
        /// <summary>dest = (NOT src) AND (NOT dest)</summary>
        NOTSRCERASE = 0x001100A6,
        /// <summary>dest = (source AND pattern)</summary>
        MERGECOPY = 0x00C000CA,
        /// <summary>dest = (NOT source) OR dest</summary>
        MERGEPAINT = 0x00BB0226,
        /// <summary>dest = pattern</summary>
        PATCOPY = 0x00F00021,
        /// <summary>dest = DPSnoo</summary>
        PATPAINT = 0x00FB0A09,
        /// <summary>dest = pattern XOR dest</summary>
        PATINVERT = 0x005A0049,
        /// <summary>dest = (NOT dest)</summary>
        DSTINVERT = 0x00550009,
        /// <summary>dest = BLACK</summary>
        BLACKNESS = 0x00000042,
        /// <summary>dest = WHITE</summary>
        WHITENESS = 0x00FF0062,
        /// <summary>
        /// Win2k/XP (GDI+): Includes any windows that are layered on top of your window in the resulting image.
        /// By default, the image only contains your window. Note that this generally cannot be used for printing.
        /// </summary>
        CAPTUREBLT = 0x40000000
    }



    //SetWinEventHook 监听
    public enum SetWinEventHook_ObjectId : long
    {
        /// <summary>
        /// Written as 32-bit patterns in a long enum, so OBJID_SYSMENU is 4294967295 as a long; an
        /// unchecked cast to int turns it into -1.
        /// </summary>
        OBJID_WINDOW = 0x00000000,
        OBJID_SYSMENU = 0xFFFFFFFF,
        OBJID_TITLEBAR = 0xFFFFFFFE,
        OBJID_MENU = 0xFFFFFFFD,
        OBJID_CLIENT = 0xFFFFFFFC,
        OBJID_VSCROLL = 0xFFFFFFFB,
        OBJID_HSCROLL = 0xFFFFFFFA,
        OBJID_SIZEGRIP = 0xFFFFFFF9,
        OBJID_CARET = 0xFFFFFFF8,
        OBJID_CURSOR = 0xFFFFFFF7,
        OBJID_ALERT = 0xFFFFFFF6,
        OBJID_SOUND = 0xFFFFFFF5,
        OBJID_QUERYCLASSNAMEIDX = 0xFFFFFFF4,
        OBJID_NATIVEOM = 0xFFFFFFF0,
    }

    public enum SetWinEventHook_dwFlags : uint
    {
        /// <summary>
        /// WINEVENT_OUTOFCONTEXT is 0, so OR-ing it adds nothing; OUTOFCONTEXT | SKIPOWNPROCESS is
        /// 2.
        /// </summary>
        WINEVENT_OUTOFCONTEXT = 0x0000,
        WINEVENT_SKIPOWNTHREAD = 0x0001,
        WINEVENT_SKIPOWNPROCESS = 0x0002,
        WINEVENT_INCONTEXT = 0x0004,
    }

    internal enum SetWinEventHook_Event : uint
    {
        /// <summary>
        /// EVENT_MIN shares the value 1 with EVENT_SYSTEM_SOUND, so converting 1 back to a name may
        /// yield either one.
        /// </summary>
        EVENT_MIN = 0x00000001,
        EVENT_MAX = 0x7FFFFFFF,

        EVENT_SYSTEM_SOUND = 0x0001,
        EVENT_SYSTEM_ALERT = 0x0002,
        EVENT_SYSTEM_FOREGROUND = 0x0003,
        EVENT_SYSTEM_MENUSTART = 0x0004,
        EVENT_SYSTEM_MENUEND = 0x0005,
        EVENT_SYSTEM_MENUPOPUPSTART = 0x0006,
        EVENT_SYSTEM_MENUPOPUPEND = 0x0007,
        EVENT_SYSTEM_CAPTURESTART = 0x0008,
        EVENT_SYSTEM_CAPTUREEND = 0x0009,
        EVENT_SYSTEM_MOVESIZESTART = 0x000A,
        EVENT_SYSTEM_MOVESIZEEND = 0x000B,
        EVENT_SYSTEM_CONTEXTHELPSTART = 0x000C,
        EVENT_SYSTEM_CONTEXTHELPEND = 0x000D,
        EVENT_SYSTEM_DRAGDROPSTART = 0x000E,
        EVENT_SYSTEM_DRAGDROPEND = 0x000F,
        EVENT_SYSTEM_DIALOGSTART = 0x0010,
        EVENT_SYSTEM_DIALOGEND = 0x0011,
        EVENT_SYSTEM_SCROLLINGSTART = 0x0012,
        EVENT_SYSTEM_SCROLLINGEND = 0x0013,
        EVENT_SYSTEM_SWITCHSTART = 0x0014,
        EVENT_SYSTEM_SWITCHEND = 0x0015,
        EVENT_SYSTEM_MINIMIZESTART = 0x0016,
        EVENT_SYSTEM_MINIMIZEEND = 0x0017,
        EVENT_SYSTEM_DESKTOPSWITCH = 0x0020,
        EVENT_SYSTEM_END = 0x00FF,

        EVENT_OEM_DEFINED_START = 0x0101,
        EVENT_OEM_DEFINED_END = 0x01FF,

        EVENT_UIA_EVENTID_START = 0x4E00,
        EVENT_UIA_EVENTID_END = 0x4EFF,

        EVENT_UIA_PROPID_START = 0x7500,
        EVENT_UIA_PROPID_END = 0x75FF,

        EVENT_CONSOLE_CARET = 0x4001,
        EVENT_CONSOLE_UPDATE_REGION = 0x4002,
        EVENT_CONSOLE_UPDATE_SIMPLE = 0x4003,
        EVENT_CONSOLE_UPDATE_SCROLL = 0x4004,
        EVENT_CONSOLE_LAYOUT = 0x4005,
        EVENT_CONSOLE_START_APPLICATION = 0x4006,
        EVENT_CONSOLE_END_APPLICATION = 0x4007,
        EVENT_CONSOLE_END = 0x40FF,

        EVENT_OBJECT_CREATE = 0x8000,
        EVENT_OBJECT_DESTROY = 0x8001,
        EVENT_OBJECT_SHOW = 0x8002,
        EVENT_OBJECT_HIDE = 0x8003,
        EVENT_OBJECT_REORDER = 0x8004,
        EVENT_OBJECT_FOCUS = 0x8005,
        EVENT_OBJECT_SELECTION = 0x8006,
        EVENT_OBJECT_SELECTIONADD = 0x8007,
        EVENT_OBJECT_SELECTIONREMOVE = 0x8008,
        EVENT_OBJECT_SELECTIONWITHIN = 0x8009,
        EVENT_OBJECT_STATECHANGE = 0x800A,
        EVENT_OBJECT_LOCATIONCHANGE = 0x800B,
        EVENT_OBJECT_NAMECHANGE = 0x800C,
        EVENT_OBJECT_DESCRIPTIONCHANGE = 0x800D,
        EVENT_OBJECT_VALUECHANGE = 0x800E,
        EVENT_OBJECT_PARENTCHANGE = 0x800F,
        EVENT_OBJECT_HELPCHANGE = 0x8010,
        EVENT_OBJECT_DEFACTIONCHANGE = 0x8011,
        EVENT_OBJECT_ACCELERATORCHANGE = 0x8012,
        EVENT_OBJECT_INVOKED = 0x8013,
        EVENT_OBJECT_TEXTSELECTIONCHANGED = 0x8014,
        EVENT_OBJECT_CONTENTSCROLLED = 0x8015,
        /// <summary>
        /// This member's value falls inside the EVENT_OBJECT block even though its name begins with
        /// EVENT_SYSTEM.
        /// </summary>
        EVENT_SYSTEM_ARRANGMENTPREVIEW = 0x8016,
        EVENT_OBJECT_END = 0x80FF,

        EVENT_AIA_START = 0xA000,
        EVENT_AIA_END = 0xAFFF
    }

    //获取窗口用到的Cmd
    internal enum GetWindow_Cmd : uint
    {
        /// <summary>
        /// Consecutive values 0 to 6.
        /// </summary>
        GW_HWNDFIRST = 0,
        GW_HWNDLAST = 1,
        GW_HWNDNEXT = 2,
        GW_HWNDPREV = 3,
        GW_OWNER = 4,
        GW_CHILD = 5,
        GW_ENABLEDPOPUP = 6,
    }

    //鼠标的各种状态
    public enum MouseButtons
    {
        /// <summary>
        /// Distinct single bits apart from None, so they can be OR-ed without clashing; LEFT_DOWN |
        /// LEFT_UP is 0x06.
        /// </summary>
        LEFT_DOWN = 0x02,
        LEFT_UP = 0x04,
        RIGHT_DOWN = 0x08,
        RIGHT_UP = 0x10,
        MOUSE_ACTIVE = 0x80,
        MOUSE_MOVE = 0x100,
        MOUSE_LEFT_CLICK_MOVE = 0x200,
        None = 0,
    }
}
