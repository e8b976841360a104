/*
 * Win32 declarations from user32 and imm32 for extended window styles, the foreground window's
 * thread and GUI info, the default IME window and messages sent to it, and the cursor position. It
 * also declares the structs these calls fill.
 */
using System;
using System.Runtime.InteropServices;

namespace BELMENIA
{
    internal class Win32
    {
        // SendMessage
        public const int WM_IME_CONTROL = 0x0283;

        // WM_IME_CONTROL
        public const int IMC_GETOPENSTATUS = 0x0005;

        // SetWindowLong
        public const int GWL_EXSTYLE = -20;

        // SetWindowLong GWL_EXSTYLE
        public const int WS_EX_NOACTIVATE = 0x08000000;
        public const int WS_EX_TRANSPARENT = 0x00000020;

        public const int WM_MOUSEACTIVATE = 0x0021;

        //UI偏軸ウィンドウ生成に必要
        public const int WS_EX_TOOLWINDOW = 0x00000080;

        //エリア表示のためのウィンドウ作成に必要 WM_MOUSEACTIVATEでアクティブにしないための戻り値
        public const int MA_NOACTIVATE = 0x0003;


        /// <summary>
        /// With GWL_EXSTYLE this replaces the whole extended-style value, so new flags must be
        /// combined with the current value from GetWindowLong to keep the others.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        //エリア表示のためのウィンドウ作成に必要 最前面のウィンドウの取得
        //最前部のウィンドウのハンドルおかえすだけ。
        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        //エリア表示のためのウィンドウ作成に必要 対象ウィンドウのスレッドIDの取得
        [DllImport("user32.dll")]
        public static extern uint
         GetWindowThreadProcessId(IntPtr hWnd, IntPtr ProcessId);

        //エリア表示のためのウィンドウ作成に必要 GUIスレッドの情報の取得
        [DllImport("user32.dll")]
        public static extern bool GetGUIThreadInfo(uint idThread, ref GUITHREADINFO lpgui);

        //エリア表示のためのウィンドウ作成に必要 特定のウィンドウハンドルのIMEを管理しているウィンドウのハンドルを取得
        [DllImport("imm32.dll")]
        public static extern IntPtr ImmGetDefaultIMEWnd(IntPtr hWnd);

        //エリア表示のためのウィンドウ作成に必要 ウィンドウハンドルを指定してSendMessageを実施（ここでは、MS IMEのWndにSendMessageしてる）→IME前面かどうかの取得に使っている
        [DllImport("user32.dll")]
        public static extern IntPtr
         SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

        /// <summary>
        /// Fills lpPoint with the cursor position in screen coordinates and returns false on
        /// failure.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out POINT lpPoint);


        //get_mouse_pos処理に必要
        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }

            /// <summary>
            /// Lets a POINT be used directly where a WPF Point is expected. Values are copied
            /// as-is, with no DPI scaling.
            /// </summary>
            public static implicit operator System.Windows.Point(POINT p)
            {
                return new System.Windows.Point(p.X, p.Y);
            }
        }

        //入力フォームのIMEウィンドウ座標取得に使用している
        public struct GUITHREADINFO
        {
            /// <summary>
            /// Must be set to the struct's marshaled size before calling GetGUIThreadInfo, or the
            /// call fails.
            /// </summary>
            public int cbSize;
            public int flags;
            /// <summary>
            /// Handles are pointer-sized, so the layout matches the native one in 32-bit and
            /// 64-bit processes alike.
            /// </summary>
            public IntPtr hwndActive;
            public IntPtr hwndFocus;
            public IntPtr hwndCapture;
            public IntPtr hwndMenuOwner;
            public IntPtr hwndMoveSize;
            public IntPtr hwndCaret;
            /// <summary>
            /// Caret rectangle in client coordinates of hwndCaret. It needs converting before use
            /// as a screen position.
            /// </summary>
            public Rectangle rcCaret;
        }


        /// <summary>
        /// Four ints in the same order as the native RECT, so it marshals directly. Right and
        /// Bottom are exclusive edges.
        /// </summary>
        public struct Rectangle
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

    }
}
