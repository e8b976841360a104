/*
 * Polls whether the input method is open for whichever window is in the foreground, and reports
 * changes through the ImeStateChanged event. After CheckStart, a DispatcherTimer ticks every 200
 * ms. Each tick asks the default IME window of the foreground thread's focus window for its open
 * status. The event is raised only on the first tick after a start, or when the answer differs
 * from the previous one. GetGuiInfo is the shared step for the other helpers. GetCaretRect and
 * GetFocusAndRect give the caret rectangle only when it is wider or taller than 1 pixel, and
 * otherwise give Rect.Empty: a caret from (100,50) to (102,70) passes, while a 1-by-1 caret does
 * not.
 */
namespace BELMENIA
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Threading;

    static class ImeCheck
    {
        /// <summary>
        /// IMEの状態が変化した時に呼ばれるメソッド
        /// </summary>
        public static event Action<bool> ImeStateChanged;

        #region タイマー

        /// <summary>
        /// フォーカスウィンドウと、その中の挿入点を調べる間隔。
        /// </summary>
        static TimeSpan TIMER_INTERVAL = new TimeSpan(0, 0, 0, 0, 200);

        /// <summary>
        /// フォーカスウィンドウと、その中の挿入点周辺を調べる定期処理のタイマー。
        /// </summary>
        static DispatcherTimer timer = new DispatcherTimer();

        /// <summary>
        /// IMEの状態を保持する変数
        ///   true:日本語入力オン false:日本語入力オフ
        /// nullだった場合はIMEの状態が未取得
        /// </summary>
        static bool? imeState;
        #endregion

        /// <summary>
        /// IMEをチェックするタイマーの設定を初期化する
        /// </summary>
        static ImeCheck()
        {
            // The handler is attached once here, so repeated CheckStart and CheckStop calls never
            // attach it twice.
            timer.Tick += CheckImeStateChanged;
        }

        /// <summary>
        /// IMEの状態を監視する処理を開始する。
        /// </summary>
        public static void CheckStart()
        {
            if (!timer.IsEnabled)
            {
                //初期値の設定
                ImeCheck.timer.Interval = TIMER_INTERVAL;
                // Clearing the stored state makes the first tick after each start raise the event,
                // even when the state has not changed since the last stop.
                imeState = null;
                // Ticks run on the dispatcher of the thread that first used this class, because
                // that is where the timer was created. ImeStateChanged handlers therefore run on
                // that thread as well.
                timer.Start();
            }
        }

        /// <summary>
        /// 定期処理のタイマーが動作中かどうかを取得する。
        /// </summary>
        public static bool IsEnabled
        {
            get
            {
                return timer.IsEnabled;
            }
        }

        /// <summary>
        /// IMEの状態を監視する処理を停止する。
        /// </summary>
        public static void CheckStop()
        {
            if (timer.IsEnabled)
            {
                timer.Stop();
            }
        }

        public static bool CheckImeState()
        {
            // Works on the focus window of the foreground thread, so it reports the state of the
            // window the user is typing in, which need not belong to this application.
            Win32.GUITHREADINFO GUIInfo = GetGuiInfo();

            IntPtr imeWnd = Win32.ImmGetDefaultIMEWnd(GUIInfo.hwndFocus);
            // The message asks the IME window for its open status, and any nonzero reply is
            // treated as open.
            IntPtr hRet = Win32.SendMessage(imeWnd, Win32.WM_IME_CONTROL, Win32.IMC_GETOPENSTATUS, 0);
            if (hRet != IntPtr.Zero)
            {
                //IMEがオン
                return true;
            }

            //IMEがオフ
            return false;
        }

        /// <summary>
        /// IMEの状態が変化したことを通知する
        /// </summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="e">イベントデータ</param>
        private static void CheckImeStateChanged(object sender, EventArgs e)
        {
            bool isImeState;
            
            //IMEの状態を取得
            isImeState = CheckImeState();

            //初回と以前のIMEの状態と現在の状態が異なる場合
            if ((!imeState.HasValue) || ((imeState.HasValue) && (imeState.Value != isImeState)))
            {
                //現在のIMEの状態を記録
                imeState = isImeState;

                //呼び出し可能なら呼ぶ
                if (ImeStateChanged != null)
                {
                    // The event carries the new state. With no subscribers, only the stored state
                    // changes.
                    ImeStateChanged(imeState.Value);
                }
            }
        }

        /// <summary>
        /// 最前面ウィンドウのスレッドのGUI情報を取得する
        /// </summary>
        /// <returns>GUI情報</returns>
        public static Win32.GUITHREADINFO GetGuiInfo()
        {
            // Only the thread ID is needed, so GetWindowThreadProcessId below gets IntPtr.Zero
            // instead of a place to write the process ID. GetGUIThreadInfo reads cbSize, so cbSize
            // is set just before that call.
            Win32.GUITHREADINFO GUIInfo = new Win32.GUITHREADINFO();
            
            //最前面ウィンドウのハンドルの取得
            IntPtr topWnd = Win32.GetForegroundWindow();

            //最前面ウィンドウのスレッドのスレッドIDの取得
            uint thId = Win32.GetWindowThreadProcessId(topWnd, IntPtr.Zero);

            //スレッドに関するGUI情報を取得する
            GUIInfo.cbSize = Marshal.SizeOf(GUIInfo);
            Win32.GetGUIThreadInfo(thId, ref GUIInfo);
            return GUIInfo;
        }

        /// <summary>
        /// 文字入力挿入点の位置を取得する
        /// </summary>
        /// <returns>文字入力挿入点を持つ位置情報構造体</returns>
        public static Rect GetCaretRect()
        {
            //GUI情報を取得する
            Win32.GUITHREADINFO GUIInfo = GetGuiInfo();

            //文字入力挿入位置が 0 か 1 の操作か (フォーカス移動時で正しくサインが出ない現象への対策)
            if (1 < Math.Abs(GUIInfo.rcCaret.Right - GUIInfo.rcCaret.Left) || 1 < Math.Abs(GUIInfo.rcCaret.Bottom - GUIInfo.rcCaret.Top))
            {
                //文字入力挿入位置が 0 でも 1 ではない
                Rect rct = new Rect(new Point(GUIInfo.rcCaret.Left, GUIInfo.rcCaret.Top), new Point(GUIInfo.rcCaret.Right, GUIInfo.rcCaret.Bottom));

                //当位置情報構造体(枠)を返す
                return rct;
            }

            //文字入力挿入位置が 0 か 1 の場合は無効場所を返す
            return Rect.Empty;
        }

        /// <summary>
        /// 入力フォーカスを持つウィンドウと
        /// 文字入力挿入点の位置を取得する
        /// </summary>
        /// <param name="focusHwnd">入力フォーカスを持つウィンドウハンドル</param>
        /// <param name="caretRect">文字入力挿入点の位置</param>
        public static void GetFocusAndRect(out int focusHwnd, out Rect caretRect)
        {
            //GUI情報を取得する
            Win32.GUITHREADINFO GUIInfo = GetGuiInfo();

            //入力フォーカスを持つウィンドウハンドル
            focusHwnd = (int)GUIInfo.hwndFocus;

            //文字入力挿入点が 0 か 1 の操作か (フォーカス移動時で正しくサインが出ない現象への対策)
            if (1 < Math.Abs(GUIInfo.rcCaret.Right - GUIInfo.rcCaret.Left) || 1 < Math.Abs(GUIInfo.rcCaret.Bottom - GUIInfo.rcCaret.Top))
            {
                //文字入力挿入位置が 0 でも 1 ではない場合は位置を準備する
                caretRect = new Rect(new Point(GUIInfo.rcCaret.Left, GUIInfo.rcCaret.Top), new Point(GUIInfo.rcCaret.Right, GUIInfo.rcCaret.Bottom));
            }
            else
            {
                //文字入力挿入位置が 0 か 1 の場合は無効場所を返す
                caretRect = Rect.Empty;
            }
        }
    }
}
