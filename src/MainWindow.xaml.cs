/*
 * Keeps two sign windows beside the field that the focus trace reports, and hides them when focus
 * leaves; the file also declares the COM types for the UI Automation client API. An
 * UnmanagedFocusTrace raises focus, unfocus, rectangle and IME events. The callbacks pass each
 * event to the UI thread, where the handlers swap the two SignWindow instances so the previous
 * sign fades out while the new one fades in. A short field gets a line sign sized to the field; a
 * tall field, when the height threshold is on, gets a check sign that a 100 ms timer keeps near
 * the mouse cursor, or gets no sign. ReflectConfigData copies the settings into the CONFIG_ fields
 * and onto both signs, and it runs before tracing starts because the handlers read those copies.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace BELMENIA
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Cursor polling interval in milliseconds. Window_Loaded multiplies it by 10,000 ticks per
        /// millisecond, so 100 becomes 1,000,000 ticks, which is one tick every 100 ms.
        /// </summary>
        private const int TIME_CURSOR = 100;
        /// <summary>
        /// Converts raw pixel coordinates from Win32 and the trace into WPF device-independent
        /// units. It is created in Window_Loaded, so the positioning methods can't run before then.
        /// </summary>
        private CoordinateTransform trans;
        /// <summary>
        /// Raises the focus, unfocus, rectangle and IME events. Its IsTraceable flag is cleared
        /// while the settings window is open.
        /// </summary>
        private UnmanagedFocusTrace unmanagedTrace;
        /// <summary>
        /// Enabled only while a check sign should follow the cursor. ChangeToCheckSign starts it;
        /// the line-sign and unfocus paths stop it.
        /// </summary>
        private DispatcherTimer timer_cursor;
        /// <summary>
        /// Icon in the notification area. It is created in Window_Loaded and disposed in
        /// Window_Closed.
        /// </summary>
        private System.Windows.Forms.NotifyIcon notify;
        private ConfigWindow configWnd;
        /// <summary>
        /// Loaded settings. The CONFIG_ fields below are copies taken by ReflectConfigData, and the
        /// event handlers read those copies, not this object.
        /// </summary>
        private ConfigData config;
        private SignImageManager signManager;
        /// <summary>
        /// Colors last applied to the sign images. ReflectConfigData compares the settings against
        /// them, so the images are rebuilt only when a color changes.
        /// </summary>
        private Color CONFIG_SignOnColor;
        private Color CONFIG_SignOffColor;
        private double CONFIG_SignOpacity;
        private SignType CONFIG_SignType;
        /// <summary>
        /// Compared against the raw focus rectangle height, before any conversion to
        /// device-independent units. It is only used when CONFIG_UseHeightThreshold is true.
        /// </summary>
        private int CONFIG_HeightThreshold;
        /// <summary>
        /// Hide delay in milliseconds, turned into a TimeSpan for both signs.
        /// </summary>
        private int CONFIG_SignHideTime;
        private bool CONFIG_IsSignHide;
        private bool CONFIG_UseHeightThreshold;
        private SignForm CONFIG_SignForm;
        /// <summary>
        /// Line-form offsets in device-independent units. Together with the -5 left shift in
        /// SetLineSignPosition, the bar sticks out 5 past each side of the field, and its top sits
        /// 15 above the field's bottom edge.
        /// </summary>
        private const int SIGN_LINE_ADJUST_X = 10;
        private const int SIGN_LINE_ADJUST_Y = -15;

        /// <summary>
        /// Runs once the native window handle exists. That is the earliest point where the extended
        /// styles can be changed and a message hook attached.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // Get this window's handle
            var interopHelper = new WindowInteropHelper(this);
            var hwnd = interopHelper.Handle;

            // Keeps the existing extended styles and adds no-activate, transparent and
            // tool-window. The host window then doesn't take activation from other windows and
            // stays off the taskbar.
            var exStyle = Win32.GetWindowLong(hwnd, Win32.GWL_EXSTYLE) | Win32.WS_EX_NOACTIVATE | Win32.WS_EX_TRANSPARENT | Win32.WS_EX_TOOLWINDOW;
            Win32.SetWindowLong(hwnd, Win32.GWL_EXSTYLE, exStyle);

            var source = HwndSource.FromHwnd(hwnd);
            // Messages to this window pass through WndProc before WPF's own handling.
            source.AddHook(WndProc);
        }

        /// <summary>
        /// Answers WM_MOUSEACTIVATE with MA_NOACTIVATE, so a mouse click does not activate the
        /// window, and marks the message handled. Every other message returns zero with handled
        /// left false, so WPF processes it as usual.
        /// </summary>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case Win32.WM_MOUSEACTIVATE:
                    handled = true;
                    return new IntPtr(Win32.MA_NOACTIVATE);
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// The two signs take turns. newSign is the one currently in use and oldSign the previous
        /// one. Each type change swaps the references, so one sign can fade out while the other
        /// fades in at the new spot.
        /// </summary>
        private SignWindow newSign = new SignWindow();
        private SignWindow oldSign = new SignWindow();

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dispatcher.Invoke runs FocusedInvoke on this window's thread and blocks the trace's
        /// caller until it finishes, so the sign windows are updated from the thread that owns
        /// them.
        /// </summary>
        private void FocusedCallback(UnmanagedAutomationElement focus_element, Rect focus_rect)
        {
            Dispatcher.Invoke(new Action<UnmanagedAutomationElement, Rect>(FocusedInvoke), focus_element, focus_rect);
        }

        private void FocusedInvoke(UnmanagedAutomationElement arg_focusedElement, Rect arg_focusedRect)
        {
            // Takes the line path when the threshold is off or the field is shorter than it. With
            // a threshold of 100, a field 40 high gets a line sign, and one 150 high goes to the
            // else branch.
            if (!(CONFIG_UseHeightThreshold && (arg_focusedRect.Height >= CONFIG_HeightThreshold)))
            {
                ChangeToLineSign(arg_focusedRect);
            }
            else
            {
                // For a tall field with SignType.Line, neither branch runs. The signs are not
                // swapped, so the current sign is faded out and then shown again where it already
                // is.
                if (CONFIG_SignType == SignType.Check)
                {
                    ChangeToCheckSign();
                }
                else if (CONFIG_SignType == SignType.None)
                {
                    ChangeToNoneSign();
                    // The swapped-out sign is hidden here. Returning skips the show below, so the
                    // swapped-in sign stays hidden.
                    oldSign.HideWithAnimation();
                    return;
                }
            }

            // 前のサインを徐々に非表示にする
            oldSign.HideWithAnimation();

            // 新しいサインを表示する
            newSign.ShowWithAnimation();
        }

        /// <summary>
        /// Swaps the signs and prepares the new one as a line over the field without animation, so
        /// it is already in place when the caller fades it in. The cursor timer is stopped first
        /// because only a check sign follows the cursor.
        /// </summary>
        private void ChangeToLineSign(Rect arg_focusedRect)
        {
            if (timer_cursor.IsEnabled)
            {
                timer_cursor.Stop();
            }

            // サインを切り替える
            var tmp = oldSign;
            oldSign = newSign;
            newSign = tmp;

            // 新しいサインのプロパティをセットアップする
            newSign.SignType = SignType.Line;
            SetLineSignPosition(arg_focusedRect, true);
            // Reads the current IME state, so the swapped-in sign starts with the matching on or
            // off image instead of the state it last had.
            newSign.IsImeOn = ImeCheck.CheckImeState();
            newSign.ImeOnOffImmediate();
        }

        /// <summary>
        /// Same swap as ChangeToLineSign, but it places the new sign next to the mouse cursor and
        /// starts the timer that keeps it there.
        /// </summary>
        private void ChangeToCheckSign()
        {
            // サインを切り替える
            var tmp = oldSign;
            oldSign = newSign;
            newSign = tmp;

            newSign.SignType = SignType.Check;
            SetCheckSignPosition(true);
            newSign.IsImeOn = ImeCheck.CheckImeState();
            newSign.ImeOnOffImmediate();

            timer_cursor.Start();
        }

        /// <summary>
        /// Only swaps the signs and marks the new one as None. It sets no position or IME state,
        /// and both callers hide the signs afterwards.
        /// </summary>
        private void ChangeToNoneSign()
        {
            // サインを切り替える
            var tmp = oldSign;
            oldSign = newSign;
            newSign = tmp;

            newSign.SignType = SignType.None;
        }

        /// <summary>
        /// Converts the field rectangle to device-independent units. It then sizes the sign to
        /// cover the whole field (Area form) or as a bar along the field's bottom edge (Line form).
        /// arg_isImmediate chooses between jumping and animating; animating is used when a line
        /// sign that is already shown follows a moving field.
        /// </summary>
        private void SetLineSignPosition(Rect arg_focusedRect, bool arg_isImmediate)
        {
            double top, height, left, width;
            Point tmpLeftTop = trans.DotToDip(arg_focusedRect.TopLeft);
            Point tmpRightBottom = trans.DotToDip(arg_focusedRect.BottomRight);

            if (CONFIG_SignForm == SignForm.Area)
            {
                height = tmpRightBottom.Y - tmpLeftTop.Y;
                // Bottom minus height gives back the top edge, so top equals tmpLeftTop.Y here.
                top = tmpRightBottom.Y - height;
                left = tmpLeftTop.X;
                width = tmpRightBottom.X - tmpLeftTop.X;
            }
            else
            {
                // Example for a field from (100,200) to (300,230): height is the sign's default,
                // top = 230 - 15 = 215, left = 95, and width = 200 + 10 = 210.
                height = newSign.DefaultWindowHeight;
                top = tmpRightBottom.Y + SIGN_LINE_ADJUST_Y;
                left = tmpLeftTop.X - 5;
                width = tmpRightBottom.X - tmpLeftTop.X + SIGN_LINE_ADJUST_X;
            }

            if (arg_isImmediate)
            {
                newSign.MoveWindowImmediate(new Point(left, top));
                newSign.SetWidthImmediate(width);
                newSign.SetHeightImmediate(height);
            }
            else
            {
                newSign.MoveWindowWithAnimation(new Point(left, top));
                newSign.SetWidthWithAnimation(width);
                newSign.SetHeightWithAnimation(height);
            }
        }

        /// <summary>
        /// Puts the new sign's top-left corner 45 units above and to the left of the cursor, with a
        /// fixed width of 50. A cursor at (500,400) places the window at (455,355). This runs
        /// without animation on a switch and with animation on each timer tick.
        /// </summary>
        private void SetCheckSignPosition(bool arg_isImmediate)
        {
            Win32.POINT point;
            // GetCursorPos returns screen pixels, hence the conversion before use.
            Win32.GetCursorPos(out point);
            Point dippoint = trans.DotToDip(point);

            newSign.SetWidthImmediate(50);

            if (arg_isImmediate)
            {
                newSign.MoveWindowImmediate(new Point(dippoint.X - 45, dippoint.Y - 45));
            }
            else
            {
                newSign.MoveWindowWithAnimation(new Point(dippoint.X - 45, dippoint.Y - 45));
            }
        }

        /// <summary>
        /// Passes the unfocus event to the window's thread in the same way as FocusedCallback.
        /// </summary>
        private void UnfocusedCallback()
        {
            Dispatcher.Invoke(new Action(UnfocusedInvoke));
        }

        /// <summary>
        /// Fades out only the current sign, and stops the timer so a hidden check sign is no longer
        /// moved. ShowConfigWindow also calls this directly.
        /// </summary>
        private void UnfocusedInvoke()
        {
            newSign.HideWithAnimation();

            if (timer_cursor.IsEnabled)
            {
                timer_cursor.Stop();
            }
        }

        private void RectChangedCallback(Rect arg_focusedRect)
        {
            Dispatcher.Invoke(new Action<Rect>(RectChangedInvoke), arg_focusedRect);
        }

        /// <summary>
        /// Handles a move or resize of the focused field. An empty 0x0 rectangle hides the sign and
        /// ends the handler here.
        /// </summary>
        private void RectChangedInvoke(Rect arg_focusedRect)
        {
            if (arg_focusedRect.Height == 0 && arg_focusedRect.Width == 0)
            {
                newSign.HideWithAnimation();
                return;
            }

            // The same short/tall test as in FocusedInvoke, written in its negated form.
            if (!CONFIG_UseHeightThreshold || (arg_focusedRect.Height < CONFIG_HeightThreshold))
            {
                if (timer_cursor.IsEnabled)
                {
                    timer_cursor.Stop();
                }

                // Windows are swapped only when the sign type changes. A line sign that is already
                // active is moved with animation instead.
                if (newSign.SignType != SignType.Line)
                {
                    ChangeToLineSign(arg_focusedRect);
                    oldSign.HideWithAnimation();
                    // With auto-hide off, the new sign is always shown. With auto-hide on, it is
                    // shown only if the swapped-out sign's hide timer is enabled.
                    if (!CONFIG_IsSignHide || oldSign.IsHideTimerEnabled)
                    {
                        newSign.ShowWithAnimation();
                    }
                }
                else
                {
                    SetLineSignPosition(arg_focusedRect, false);
                }
            }
            else
            {
                // A tall field switches to a check sign only if one isn't already active. An
                // active check sign is left to the cursor timer, and under SignType.Line nothing
                // changes.
                if (CONFIG_SignType == SignType.Check && newSign.SignType != SignType.Check)
                {
                    ChangeToCheckSign();
                    oldSign.HideWithAnimation();
                    if (!CONFIG_IsSignHide || oldSign.IsHideTimerEnabled)
                    {
                        newSign.ShowWithAnimation();
                    }
                }
                else if (CONFIG_SignType == SignType.None)
                {
                    // Both signs fade out, since no sign is wanted for a tall field under
                    // SignType.None.
                    ChangeToNoneSign();
                    oldSign.HideWithAnimation();
                    newSign.HideWithAnimation();
                }
            }

            // A sign whose hide timer is enabled but that has fully faded out is shown again, so a
            // change to the field brings the sign back.
            if (newSign.IsHideTimerEnabled && (newSign.Opacity == 0))
            {
                newSign.ShowWithAnimation();
            }

        }

        private void ImeStateChangedCallback(Boolean state)
        {
            // Ignored while tracing is disabled, for example while the settings window is open.
            if (!unmanagedTrace.IsTraceable) return;

            newSign.IsImeOn = state;

            // An invisible sign switches its image at once, since there is nothing to animate; a
            // visible one changes with animation. The sign is shown afterwards, so toggling the
            // IME makes it appear.
            if (newSign.Opacity == 0)
            {
                newSign.ImeOnOffImmediate();
            }
            else
            {
                newSign.ImeOnOffWithAnimation();
            }

            newSign.ShowWithAnimation();
        }

        /// <summary>
        /// Pauses tracing and hides the sign while the settings window is open. The settings are
        /// applied and saved only when ShowConfigWindow returns true, and tracing resumes in either
        /// case.
        /// </summary>
        private void ShowConfigWindow(Window arg_window)
        {
            unmanagedTrace.IsTraceable = false;

            configWnd = new ConfigWindow();
            configWnd.Owner = this;
            UnfocusedInvoke();
            if (configWnd.ShowConfigWindow(config))
            {
                // Applied before saving, so the new settings take effect even if saving then
                // fails.
                ReflectConfigData();
                SerializeConfigData();
            }

            unmanagedTrace.IsTraceable = true;
        }

        private void InitializeConfigData()
        {
            // Reads the settings through ConfigData from the file name config.xml.
            config = ConfigData.GetInitializedConfigData("config.xml");
        }

        private void SerializeConfigData()
        {  // シリアライズ
            // On failure only a message box appears; the settings already applied in memory stay
            // in effect.
            if (!config.SerializeConfigData())
            {
                System.Windows.MessageBox.Show("設定を保存することができませんでした。", "prinofen：設定保存エラー");
            }
        }

        /// <summary>
        /// Copies the settings into the CONFIG_ fields and onto both sign windows, so whichever
        /// sign becomes newSign after a swap already matches them.
        /// </summary>
        private void ReflectConfigData()
        {
            // オン色
            if (config.SignOnColor != CONFIG_SignOnColor)
            {
                CONFIG_SignOnColor = config.SignOnColor;
                // The manager rebuilds its on images in the new color, and both signs are then
                // given the results.
                signManager.SetOnImageColor(config.SignOnColor);
                newSign.OnLineStartSignImage = signManager.OnLineStartSignImage;
                newSign.OnLineSignImage = signManager.OnLineSignImage;
                newSign.OnCheckSignImage = signManager.OnCheckSignImage;
                oldSign.OnLineStartSignImage = signManager.OnLineStartSignImage;
                oldSign.OnLineSignImage = signManager.OnLineSignImage;
                oldSign.OnCheckSignImage = signManager.OnCheckSignImage;
            }
            // オフ色
            if (config.SignOffColor != CONFIG_SignOffColor)
            {
                CONFIG_SignOffColor = config.SignOffColor;
                signManager.SetOffImageColor(config.SignOffColor);
                newSign.OffLineStartSignImage = signManager.OffLineStartSignImage;
                newSign.OffLineSignImage = signManager.OffLineSignImage;
                newSign.OffCheckSignImage = signManager.OffCheckSignImage;
                oldSign.OffLineStartSignImage = signManager.OffLineStartSignImage;
                oldSign.OffLineSignImage = signManager.OffLineSignImage;
                oldSign.OffCheckSignImage = signManager.OffCheckSignImage;
            }
            // 透明度
            CONFIG_SignOpacity = config.SignOpacity;
            newSign.SignOpacity = CONFIG_SignOpacity;
            oldSign.SignOpacity = CONFIG_SignOpacity;
            // サインを隠す
            CONFIG_IsSignHide = config.IsSignHide;
            // 隠すまでの時間
            CONFIG_SignHideTime = config.SignHideTime;
            newSign.IsSignHide = CONFIG_IsSignHide;
            // TimeSpan counts 100-ns ticks, 10,000 per millisecond, so 3000 ms becomes 30,000,000
            // ticks, which is 3 s. The product is computed in int, so it holds only up to 214,748
            // ms.
            newSign.HideTime = new System.TimeSpan(CONFIG_SignHideTime * 10000); //ms
            oldSign.IsSignHide = CONFIG_IsSignHide;
            oldSign.HideTime = new System.TimeSpan(CONFIG_SignHideTime * 10000); //ms

            // 入力候補が表示されているときに除外する
            CONFIG_UseHeightThreshold = config.UseHeightThreshold;
            // 除外する高さ
            CONFIG_HeightThreshold = config.HeightThreshold;
            // 表示サインを選択
            CONFIG_SignType = config.SignType;
            // 表示サインの種類
            CONFIG_SignForm = config.SignForm;
            // The Area form fills each sign's grids with the on or off color, sets the grid height
            // to NaN (automatic in WPF), and hides the line images. The Line form does the
            // reverse, with transparent backgrounds and fully opaque images.
            if (CONFIG_SignForm == SignForm.Area)
            {
                // Uses the colors just stored above, so a color change and a form change saved
                // together both take effect.
                newSign.onLineSignGrid.Background = new SolidColorBrush(CONFIG_SignOnColor);
                oldSign.onLineSignGrid.Background = new SolidColorBrush(CONFIG_SignOnColor);
                newSign.offLineSignGrid.Background = new SolidColorBrush(CONFIG_SignOffColor);
                oldSign.offLineSignGrid.Background = new SolidColorBrush(CONFIG_SignOffColor);

                newSign.lineSignGrid.Height = Double.NaN;
                oldSign.lineSignGrid.Height = Double.NaN;

                newSign.onLineStartSign.Opacity = 0;
                oldSign.onLineStartSign.Opacity = 0;
                newSign.onLineSign.Opacity = 0;
                oldSign.onLineSign.Opacity = 0;
                newSign.offLineStartSign.Opacity = 0;
                oldSign.offLineStartSign.Opacity = 0;
                newSign.offLineSign.Opacity = 0;
                oldSign.offLineSign.Opacity = 0;
            }
            else if (CONFIG_SignForm == SignForm.Line)
            {
                newSign.onLineSignGrid.Background = new SolidColorBrush(Colors.Transparent);
                oldSign.onLineSignGrid.Background = new SolidColorBrush(Colors.Transparent);
                newSign.offLineSignGrid.Background = new SolidColorBrush(Colors.Transparent);
                oldSign.offLineSignGrid.Background = new SolidColorBrush(Colors.Transparent);

                newSign.onLineStartSign.Opacity = 1;
                oldSign.onLineStartSign.Opacity = 1;
                newSign.onLineSign.Opacity = 1;
                oldSign.onLineSign.Opacity = 1;
                newSign.offLineStartSign.Opacity = 1;
                oldSign.offLineStartSign.Opacity = 1;
                newSign.offLineSign.Opacity = 1;
                oldSign.offLineSign.Opacity = 1;
            }
        }

        /// <summary>
        /// Builds things in dependency order: sign windows, coordinate transform and images,
        /// settings, cursor timer, and finally the trace. Started any earlier, the trace would
        /// deliver events to handlers whose fields don't exist yet. Any exception shows an error
        /// message and closes the window.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The host window sits small and fully transparent at the screen corner. It owns
                // the sign windows, and the tray menu controls it.
                this.Left = 0;
                this.Top = 0;
                this.Width = 100;
                this.Height = 100;
                this.Opacity = 0;

                var closeitem = new ToolStripMenuItem { Text = "prinofenを終了する" };
                closeitem.Click += (o, ea) =>
                {
                    // The trace is finalized before the window closes, so its events stop arriving
                    // at handlers of a closed window.
                    this.unmanagedTrace.TraceFinalize();
                    this.Close();
                };

                var configitem = new ToolStripMenuItem { Text = "設定画面を表示する" };
                configitem.Click += (o, ea) =>
                {
                    ShowConfigWindow(this);
                };

                var ctxmenu = new ContextMenuStrip();
                ctxmenu.Items.Add(configitem);
                ctxmenu.Items.Add(new ToolStripSeparator());
                ctxmenu.Items.Add(closeitem);

                notify = new System.Windows.Forms.NotifyIcon();
                notify.Text = "prinofen";
                // Uses the icon associated with the running program file, whose path is the first
                // command-line argument.
                notify.Icon = System.Drawing.Icon.ExtractAssociatedIcon(Environment.GetCommandLineArgs()[0]);
                notify.ContextMenuStrip = ctxmenu;
                notify.Visible = true;

                // Owned windows close together with their owner, so closing this window also
                // closes both signs.
                newSign.Owner = this;
                oldSign.Owner = this;
                newSign.Show();
                oldSign.Show();

                trans = new CoordinateTransform(this);
                signManager = new SignImageManager();

                // Settings are applied before the timer and the trace exist, because the event
                // handlers read the CONFIG_ copies.
                InitializeConfigData();
                ReflectConfigData();



                timer_cursor = new DispatcherTimer();
                timer_cursor.Interval = new System.TimeSpan(TIME_CURSOR * 10000L);
                timer_cursor.Tick += new System.EventHandler(CheckCursorPoint);

                unmanagedTrace = new UnmanagedFocusTrace();
                unmanagedTrace.Focused += new Action<UnmanagedAutomationElement, Rect>(FocusedCallback);
                unmanagedTrace.Unfocused += new Action(UnfocusedCallback);
                unmanagedTrace.RectChanged += new Action<Rect>(RectChangedCallback);
                unmanagedTrace.ImeStateChanged += new Action<Boolean>(ImeStateChangedCallback);

                // Starts event delivery. It comes last so that everything the handlers use is
                // already set up.
                unmanagedTrace.TraceInitialize();
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("prinofenは正常に起動することができなかったため終了します。", "prinofen：起動エラー");
                this.Close();
            }
        }

        private void CheckCursorPoint(object sender, EventArgs e)
        {
            // Skips the move if the timer has been stopped by the time this tick is handled.
            if (timer_cursor.IsEnabled)
            {
                SetCheckSignPosition(false);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // notify is still null when Window_Loaded failed before creating it. Disposing it
            // removes the icon from the notification area.
            if (notify != null)
                notify.Dispose();
        }
    }

    /// <summary>
    /// Delegate types that each take the UnmanagedAutomationElement an event concerns.
    /// </summary>
    public delegate void UnmanagedAutomationEventHandler(UnmanagedAutomationElement unmanagedElement);
    public delegate void UnmanagedFocusChangedEventHandler(UnmanagedAutomationElement unmanagedElement);
    public delegate void UnmanagedPropertyChangedEventHandler(UnmanagedAutomationElement unmanagedElement);
    public delegate void UnmanagedStructureChangedEventHandler(UnmanagedAutomationElement unmanagedElement);
}

namespace UIAutomationClient
{
    #region UIAutomationClient

    /// <summary>
    /// The TypeIdentifier scope and name let the runtime treat this local enum as the matching type
    /// from the UI Automation type library. The members take the values 0 to 5 in declaration
    /// order.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("944de083-8fb8-45cf-bcb7-c477acb2f897", "UIAutomationClient.StructureChangeType")]
    public enum StructureChangeType
    {
        StructureChangeType_ChildAdded,
        StructureChangeType_ChildRemoved,
        StructureChangeType_ChildrenInvalidated,
        StructureChangeType_ChildrenBulkAdded,
        StructureChangeType_ChildrenBulkRemoved,
        StructureChangeType_ChildrenReordered
    }

    /// <summary>
    /// Callback interface that UI Automation calls on structure changes. runtimeId arrives as a
    /// SAFEARRAY marshaled to System.Array.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.GuidAttribute("e81d1b4e-11c5-42f8-9754-e7036c79f054")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public  interface IUIAutomationStructureChangedEventHandler
    {

        void HandleStructureChangedEvent([System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationElement sender, [System.Runtime.InteropServices.InAttribute()] StructureChangeType changeType, [System.Runtime.InteropServices.InAttribute()] System.Array runtimeId);
    }

    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.GuidAttribute("c270f6b5-5c69-4290-9745-7a7f97169468")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public  interface IUIAutomationFocusChangedEventHandler
    {

        void HandleFocusChangedEvent([System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationElement sender);
    }

    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.GuidAttribute("40cd37d4-c756-4b0c-8c6f-bddfeeb13b50")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public  interface IUIAutomationPropertyChangedEventHandler
    {

        /// <summary>
        /// newValue arrives as a VARIANT, marshaled to object.
        /// </summary>
        void HandlePropertyChangedEvent([System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationElement sender, [System.Runtime.InteropServices.InAttribute()] int propertyId, [System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object newValue);
    }

    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.GuidAttribute("146c3c17-f12e-4e22-8c27-f894b9b79c69")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public  interface IUIAutomationEventHandler
    {

        void HandleAutomationEvent([System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationElement sender, [System.Runtime.InteropServices.InAttribute()] int eventId);
    }

    /// <summary>
    /// The values are combinable flags: TreeScope_Subtree = 7 is Element | Children | Descendants
    /// (1 + 2 + 4).
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("944de083-8fb8-45cf-bcb7-c477acb2f897", "UIAutomationClient.TreeScope")]
    public enum TreeScope
    {
        TreeScope_Element = 1,
        TreeScope_Children = 2,
        TreeScope_Descendants = 4,
        TreeScope_Parent = 8,
        TreeScope_Ancestors = 16,
        TreeScope_Subtree = 7
    }

    /// <summary>
    /// Same layout as the Win32 POINT: two 32-bit screen coordinates.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("944de083-8fb8-45cf-bcb7-c477acb2f897", "UIAutomationClient.tagPOINT")]
    public struct tagPOINT
    {
        public int x;
        public int y;
    }

    /// <summary>
    /// Declares no members, so a cache request is passed only as an opaque reference, from
    /// CreateCacheRequest to the BuildCache and handler-registration methods.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.GuidAttribute("b32a92b5-bc25-4078-9c08-d7ee95c48e03")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface IUIAutomationCacheRequest
    {
    }

    /// <summary>
    /// Members are listed in the native vtable order. Each parameterless void entry only reserves
    /// the slot of a native method, so the fully declared members land on their correct slots.
    /// These placeholders lack the native signatures and are not meant to be called. Native BOOL
    /// results are declared as int, where nonzero means true.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.GuidAttribute("30cbe57d-d9d0-452a-ab13-7ac5ac4825ee")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface IUIAutomation
    {

        /// <summary>
        /// Returns nonzero when both references denote the same element.
        /// </summary>
        int CompareElements([System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationElement el1, [System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationElement el2);

        void CompareRuntimeIds();
        void GetRootElement();
        void ElementFromHandle();
        void ElementFromPoint();

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IUIAutomationElement GetFocusedElement();

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IUIAutomationElement GetRootElementBuildCache([System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IUIAutomationElement ElementFromHandleBuildCache([System.Runtime.InteropServices.InAttribute()] System.IntPtr hwnd, [System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IUIAutomationElement ElementFromPointBuildCache([System.Runtime.InteropServices.InAttribute()] tagPOINT pt, [System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);

        void GetFocusedElementBuildCache();
        void CreateTreeWalker();
        void ControlViewWalker();
        void ContentViewWalker();
        void RawViewWalker();
        void RawViewCondition();
        void ControlViewCondition();
        void ContentViewCondition();

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IUIAutomationCacheRequest CreateCacheRequest();

        void CreateTrueCondition();
        void CreateFalseCondition();
        void CreatePropertyCondition();
        void CreatePropertyConditionEx();
        void CreateAndCondition();
        void CreateAndConditionFromArray();
        void CreateAndConditionFromNativeArray();
        void CreateOrCondition();
        void CreateOrConditionFromArray();
        void CreateOrConditionFromNativeArray();
        void CreateNotCondition();

        void AddAutomationEventHandler([System.Runtime.InteropServices.InAttribute()] int eventId, [System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationElement element, [System.Runtime.InteropServices.InAttribute()] TreeScope scope, [System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest, [System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationEventHandler handler);

        void RemoveAutomationEventHandler([System.Runtime.InteropServices.InAttribute()] int eventId, [System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationElement element, [System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationEventHandler handler);

        void AddPropertyChangedEventHandlerNativeArray();

        /// <summary>
        /// propertyArray is marshaled as a SAFEARRAY of VT_I4 property IDs.
        /// </summary>
        void AddPropertyChangedEventHandler([System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationElement element, [System.Runtime.InteropServices.InAttribute()] TreeScope scope, [System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest, [System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationPropertyChangedEventHandler handler, [System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_I4)] int[] propertyArray);

        void RemovePropertyChangedEventHandler([System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationElement element, [System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationPropertyChangedEventHandler handler);

        void AddStructureChangedEventHandler([System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationElement element, [System.Runtime.InteropServices.InAttribute()] TreeScope scope, [System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest, [System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationStructureChangedEventHandler handler);

        void RemoveStructureChangedEventHandler([System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationElement element, [System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationStructureChangedEventHandler handler);

        /// <summary>
        /// Focus-change handlers are registered for the whole desktop, so this call takes no
        /// element or scope.
        /// </summary>
        void AddFocusChangedEventHandler([System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest, [System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationFocusChangedEventHandler handler);

        void RemoveFocusChangedEventHandler([System.Runtime.InteropServices.InAttribute()]  [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIAutomationFocusChangedEventHandler handler);

        void RemoveAllEventHandlers();
    }

    /// <summary>
    /// Coclass for the UI Automation object. With ComImport and this CLSID, new CUIAutomation()
    /// creates the COM object, which callers then use through IUIAutomation.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("ff48dba4-60ef-4201-aa87-54103eef594e")]
    public class CUIAutomation
    {
    }

    /// <summary>
    /// Uses the same slot-reserving pattern as IUIAutomation. Only SetFocus,
    /// GetCurrentPropertyValueEx, the CurrentHasKeyboardFocus getter and GetClickablePoint have
    /// real signatures.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.GuidAttribute("d22108aa-8ac5-49a5-837b-37bbb3d7591e")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface IUIAutomationElement
    {

        void SetFocus();

        void GetRuntimeId();
        void FindFirst();
        void FindAll();
        void FindFirstBuildCache();
        void FindAllBuildCache();
        void BuildUpdatedCache();
        void GetCurrentPropertyValue();

        /// <summary>
        /// ignoreDefaultValue is a BOOL passed as int, and the result is a VARIANT marshaled to
        /// object.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
        object GetCurrentPropertyValueEx([System.Runtime.InteropServices.InAttribute()] int propertyId, [System.Runtime.InteropServices.InAttribute()] int ignoreDefaultValue);

        void GetCachedPropertyValue();
        void GetCachedPropertyValueEx();
        void GetCurrentPatternAs();
        void GetCachedPatternAs();
        void GetCurrentPattern();
        void GetCachedPattern();
        void GetCachedParent();
        void GetCachedChildren();
        void CurrentProcessId();
        void CurrentControlType();
        void CurrentLocalizedControlType();
        void CurrentName();
        void CurrentAcceleratorKey();
        void CurrentAccessKey();

        /// <summary>
        /// Nonzero when the element has keyboard focus. The property getter takes one vtable slot,
        /// just as a method does.
        /// </summary>
        int CurrentHasKeyboardFocus
        {
            get;
        }

        void CurrentIsKeyboardFocusable();
        void CurrentIsEnabled();
        void CurrentAutomationId();
        void CurrentClassName();
        void CurrentHelpText();
        void CurrentCulture();
        void CurrentIsControlElement();
        void CurrentIsContentElement();
        void CurrentIsPassword();
        void CurrentNativeWindowHandle();
        void CurrentItemType();
        void CurrentIsOffscreen();
        void CurrentOrientation();
        void CurrentFrameworkId();
        void CurrentIsRequiredForForm();
        void CurrentItemStatus();
        void CurrentBoundingRectangle();
        void CurrentLabeledBy();
        void CurrentAriaRole();
        void CurrentAriaProperties();
        void CurrentIsDataValidForForm();
        void CurrentControllerFor();
        void CurrentDescribedBy();
        void CurrentFlowsTo();
        void CurrentProviderDescription();
        void CachedProcessId();
        void CachedControlType();
        void CachedLocalizedControlType();
        void CachedName();
        void CachedAcceleratorKey();
        void CachedAccessKey();
        void CachedHasKeyboardFocus();
        void CachedIsKeyboardFocusable();
        void CachedIsEnabled();
        void CachedAutomationId();
        void CachedClassName();
        void CachedHelpText();
        void CachedCulture();
        void CachedIsControlElement();
        void CachedIsContentElement();
        void CachedIsPassword();
        void CachedNativeWindowHandle();
        void CachedItemType();
        void CachedIsOffscreen();
        void CachedOrientation();
        void CachedFrameworkId();
        void CachedIsRequiredForForm();
        void CachedItemStatus();
        void CachedBoundingRectangle();
        void CachedLabeledBy();
        void CachedAriaRole();
        void CachedAriaProperties();
        void CachedIsDataValidForForm();
        void CachedControllerFor();
        void CachedDescribedBy();
        void CachedFlowsTo();
        void CachedProviderDescription();

        /// <summary>
        /// Returns nonzero when the element has a clickable point, and writes that point to
        /// clickable.
        /// </summary>
        int GetClickablePoint(out tagPOINT clickable);
    }

    #endregion
}
