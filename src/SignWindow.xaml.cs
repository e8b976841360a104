/*
 * Runs a small topmost overlay window that shows a sign image, either as a horizontal line or a
 * square check, with separate image sets for IME on and IME off. Callers assign the images and
 * SignType, then call a Show method with or without a fade. Showing also starts a DispatcherTimer
 * that fades the window out after HideTime when IsSignHide is set. Position, width, height and the
 * IME state each have an animated and an immediate setter. Each immediate setter first clears the
 * running animation on that property, because an active or held animation would otherwise override
 * the plain assignment.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Windows.Threading;

namespace BELMENIA
{
	public partial class SignWindow : Window
	{
		/// <summary>
		/// Extended window style values passed to Win32 SetWindowLong: WS_EX_TRANSPARENT lets mouse
		/// input pass through the window, and WS_EX_NOACTIVATE keeps it from taking activation.
		/// </summary>
		private const int GWL_EXSTYLE = -20;
		private const int WS_EX_TRANSPARENT = 0x20;
		private const int WS_EX_NOACTIVATE = 0x08000000;
		private const int WM_MOUSEACTIVATE = 0x21;
		private const int MA_NOACTIVATE = 3;

		/// <summary>
		/// Tick calls DeleteSign, which stops the timer, so each start yields at most one fade-out.
		/// </summary>
		private DispatcherTimer timer_HideSign;
		private SignType _SignType;
		#region 署名のサイズ
		/// <summary>
		/// Base animation length in milliseconds; durations use TIME_ANIMATION * 10000 ticks, so
		/// 125 ms becomes 1,250,000 ticks.
		/// </summary>
		readonly int TIME_ANIMATION = 125;
		/// <summary>
		/// Full height of the line sign; LineSignGrid_SizeChanged scales it down for grids narrower
		/// than 300 px and never below half of this value.
		/// </summary>
		double SIGN_LINE_HEIGHT = 45D;
		double SIGN_CHECK_SIZE = 40D;
		#endregion
		#region 署名の画像
		/// <summary>
		/// 日本語モードオン時の署名(横長)画像です
		/// </summary>
		public ImageSource OnLineSignImage { set { this.onLineSign.Source = value; } }
		/// <summary>
		/// 日本語モードオン時の署名(横長)の開始部分の画像です。
		/// </summary>
		public ImageSource OnLineStartSignImage { set { this.onLineStartSign.Source = value; } }
		/// <summary>
		/// 日本語モードオフ時の署名(横長)画像です。
		/// </summary>
		public ImageSource OffLineSignImage { set { this.offLineSign.Source = value; } }
		/// <summary>
		/// 日本語モードオフ時の署名(横長)の開始部分の画像です。
		/// </summary>
		public ImageSource OffLineStartSignImage { set { this.offLineStartSign.Source = value; } }
		/// <summary>
		/// 日本語モードオン時の署名(正方形)です
		/// </summary>
		public ImageSource OnCheckSignImage { set { this.onCheckSign.Source = value; } }
		/// <summary>
		/// 日本語モードオフ時の署名(正方形)です
		/// </summary>
		public ImageSource OffCheckSignImage { set { this.offCheckSign.Source = value; } }

		/// <summary>
		/// Switches grids by Opacity rather than Visibility; a value other than Line or Check
		/// leaves both grids at opacity 0.
		/// </summary>
		public SignType SignType {
			get {
				return this._SignType;
			}
			set {
				this._SignType = value;
				this.lineSignGrid.Opacity = (this.SignType == BELMENIA.SignType.Line) ? 1 : 0;
				this.checkSignGrid.Opacity = (this.SignType == BELMENIA.SignType.Check) ? 1 : 0;
			}
		}

		/// <summary>
		/// The larger of the two sizes, so with 40 and 45 the window defaults to 45.
		/// </summary>
		public double DefaultWindowHeight {
			get {
				if (SIGN_CHECK_SIZE >= SIGN_LINE_HEIGHT)
					return SIGN_CHECK_SIZE;
				return SIGN_LINE_HEIGHT;
			}
		}
		#endregion
		public bool IsImeOn {
			get;
			set;
		}


		public double SignOpacity {
			get;
			set;
		}

		public TimeSpan HideTime {
			get;
			set;
		}

		public bool IsSignHide {
			get;
			set;
		}

		/// <summary>
		/// Reports whether an auto-hide countdown is still pending.
		/// </summary>
		public bool IsHideTimerEnabled {
			get {
				return this.timer_HideSign.IsEnabled;
			}
		}

		public SignWindow()
		{
			// XAMLファイルを読み込む
            this.InitializeComponent();
			// Sized before the first layout so either sign type fits.
			this.Height = DefaultWindowHeight;
			this.timer_HideSign = new DispatcherTimer();
			this.timer_HideSign.Tick += this.DeleteSign;
		}

		/// <summary>
		/// OnSourceInitialized is the first point where the window handle exists, so the Win32
		/// style and the hook can only be applied here.
		/// </summary>
		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			var hi = new WindowInteropHelper(this);
			// ORs into the current extended style so that styles already set by WPF are kept.
			int currentStyle = Win32.GetWindowLong(hi.Handle, GWL_EXSTYLE) | WS_EX_NOACTIVATE | WS_EX_TRANSPARENT;
			Win32.SetWindowLong(hi.Handle, GWL_EXSTYLE, currentStyle);
			var source = HwndSource.FromHwnd(hi.Handle);
			source.AddHook(WndProc);
		}

		/// <summary>
		/// マウス操作によるウィンドウのアクティブ化を無効にします。
		/// </summary>
		/// <param name="hwnd">ウィンドウハンドル。</param>
		/// <param name="msg">受け取ったウィンドウメッセージ。</param>
		/// <param name="wParam">メッセージ依存の追加情報。</param>
		/// <param name="lParam">メッセージ依存の追加情報。</param>
		/// <param name="handled">メッセージが処理されたかどうかを示す。</param>
		private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			switch (msg) {
				case WM_MOUSEACTIVATE:
					// ここに来たら、handledをTrueにしないとMA_NOACTIVATEは動かない
					handled = true;
					return new IntPtr(MA_NOACTIVATE);
			}
			// Other messages return zero with handled left false, so WPF processes them as usual.
			return IntPtr.Zero;
		}
        



		public void ShowWithAnimation()
		{
			this.ShowWithAnimation(this.SignOpacity);
		}
		public void ShowWithAnimation(double arg_ConfigOpacity)
		{
			this.SignOpacity = arg_ConfigOpacity;
			this.Topmost = false;
			// Setting Topmost to the value it already has is no change, so switching it to false
			// first makes true apply again.
			this.Topmost = true; //最前面表示にしないと深い階層で表示されないので再表示時などに必要です

			//フェードイン
			var opacity = new DoubleAnimation(this.SignOpacity, new Duration(new TimeSpan(this.TIME_ANIMATION * 10000 / 5)));
			this.BeginAnimation(Window.OpacityProperty, opacity);

			this.HideTimerStart();
		}
		public void HideWithAnimation()
		{
			//フェードアウト
			var opacity = new DoubleAnimation(0, new Duration(new TimeSpan(this.TIME_ANIMATION * 10000)));
			this.BeginAnimation(Window.OpacityProperty, opacity);
		}
		public void ShowImmediate()
		{
			this.ShowImmediate(this.SignOpacity);
		}
		public void ShowImmediate(double arg_ConfigOpacity)
		{
			this.SignOpacity = arg_ConfigOpacity;
			this.Topmost = false;
			this.Topmost = true; //最前面表示にしないと深い階層で表示されないので再表示時などに必要です

			// Passing null removes the opacity animation so that the local value assigned next is
			// the one that shows.
			this.BeginAnimation(Window.OpacityProperty, null);
			this.Opacity = this.SignOpacity;

			this.HideTimerStart();
		}
		public void HideImmediate()
		{
			this.BeginAnimation(Window.OpacityProperty, null);
			this.Opacity = 0;
		}
		/// <summary>
		/// A HideTime of zero turns auto-hide off. The timer starts only when IsSignHide is set and
		/// it is not already running, so repeated shows do not restart a running countdown.
		/// </summary>
		public void HideTimerStart()
		{
			if (this.HideTime != TimeSpan.Zero) {
				this.timer_HideSign.Interval = this.HideTime;
				if (this.IsSignHide && !this.timer_HideSign.IsEnabled) {
					this.timer_HideSign.Start();
				}
			}
		}
		/// <summary>
		/// IMEモードを切り替えるアニメーションです。
		/// </summary>
		public void ImeOnOffWithAnimation()
		{
			// Any SignType other than Line selects the check grids.
			var onSignGrid = (this.SignType == SignType.Line) ? this.onLineSignGrid : this.onCheckSignGrid;
			var offSignGrid = (this.SignType == SignType.Line) ? this.offLineSignGrid : this.offCheckSignGrid;

			double onToValue = this.IsImeOn ? 1 : 0;
			double offToValue = this.IsImeOn ? 0 : 1;

			// Both grids cross-fade together over half the base length, 625,000 ticks (62.5 ms).
			var animationOn = new DoubleAnimation(onToValue, new Duration(new TimeSpan(this.TIME_ANIMATION * 10000 / 2)));
			var animationOff = new DoubleAnimation(offToValue, new Duration(new TimeSpan(this.TIME_ANIMATION * 10000 / 2)));

			onSignGrid.BeginAnimation(Grid.OpacityProperty, animationOn);
			offSignGrid.BeginAnimation(Grid.OpacityProperty, animationOff);
		}
		/// <summary>
		/// IMEモードを即時切り替える値をセットします。
		/// </summary>
		public void ImeOnOffImmediate()
		{
			var onSignGrid = (this.SignType == SignType.Line) ? this.onLineSignGrid : this.onCheckSignGrid;
			var offSignGrid = (this.SignType == SignType.Line) ? this.offLineSignGrid : this.offCheckSignGrid;

			double onValue = this.IsImeOn ? 1 : 0;
			double offValue = this.IsImeOn ? 0 : 1;

			// Clears any running cross-fade, which would otherwise override the values assigned
			// below.
			onSignGrid.BeginAnimation(Grid.OpacityProperty, null);
			offSignGrid.BeginAnimation(Grid.OpacityProperty, null);

			onSignGrid.Opacity = onValue;
			offSignGrid.Opacity = offValue;
		}


		/// <summary>
		/// Windowの移動アニメーションです。
		/// </summary>
		/// <param name="arg_point">座標</param>
		public void MoveWindowWithAnimation(Point arg_point)
		{
			// Top and Left animate in parallel over 125 ms, so the window moves diagonally toward
			// the target point.
			var animation_top = new DoubleAnimation(arg_point.Y, new Duration(new TimeSpan(this.TIME_ANIMATION * 10000)));
			var animation_left = new DoubleAnimation(arg_point.X, new Duration(new TimeSpan(this.TIME_ANIMATION * 10000)));

			this.BeginAnimation(Window.TopProperty, animation_top);
			this.BeginAnimation(Window.LeftProperty, animation_left);
		}
		/// <summary>
		/// Windowの移動の値をセットします。
		/// </summary>
		/// <param name="arg_point">座標</param>
		public void MoveWindowImmediate(Point arg_point)
		{
			this.BeginAnimation(Window.TopProperty, null);
			this.BeginAnimation(Window.LeftProperty, null);

			this.Top = arg_point.Y;
			this.Left = arg_point.X;
		}

		/// <summary>
		/// Windowの横幅の変更アニメーションです。
		/// </summary>
		/// <param name="arg_width">横幅</param>
		public void SetWidthWithAnimation(double arg_width)
		{
			var animation_width = new DoubleAnimation(arg_width, new Duration(new TimeSpan(this.TIME_ANIMATION * 10000 / 2)));

			this.BeginAnimation(Window.WidthProperty, animation_width);
		}
		/// <summary>
		/// Windowの横幅の変更を即時反映する値をセットします。
		/// </summary>
		/// <param name="arg_width">横幅</param>
		public void SetWidthImmediate(double arg_width)
		{
			this.BeginAnimation(Window.WidthProperty, null);

			this.Width = arg_width;
		}

		/// <summary>
		/// 署名ウィンドウをフェードアウトさせます。
		/// </summary>
		private void DeleteSign(object sender, EventArgs e)
		{
			if (this.timer_HideSign.IsEnabled) {
				this.timer_HideSign.Stop();
			}
			this.HideWithAnimation();
		}
		public void SetHeightWithAnimation(double arg_height)
		{
			// Takes half the base length, the same as the width animation, so both dimensions
			// resize in step.
			var animation_height = new DoubleAnimation(arg_height, new Duration(new TimeSpan(this.TIME_ANIMATION * 10000 / 2)));

			this.BeginAnimation(Window.HeightProperty, animation_height);
		}

		public void SetHeightImmediate(double arg_height)
		{
			this.BeginAnimation(Window.HeightProperty, null);

			this.Height = arg_height;
		}


		private void Window_Loaded(object sender, RoutedEventArgs e)
		{

			// Starts fully transparent, so nothing appears until a Show method sets the opacity.
			this.Opacity = 0;

		}

		private void LineSignGrid_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Line rescaling runs only while the on-state line image has a nonzero opacity.
			if (this.SignType == SignType.Line && this.onLineSign.Opacity != 0) {
				if (this.lineSignGrid.ActualWidth < 300) {
					// Scales height in proportion to width: at width 200 the height is 45 ×
					// 200/300 = 30. At width 100 it would be 15, which the next line raises to the
					// 22.5 floor.
					double lineHeight = SIGN_LINE_HEIGHT * (this.lineSignGrid.ActualWidth / 300);
					lineHeight = (lineHeight < SIGN_LINE_HEIGHT / 2) ? SIGN_LINE_HEIGHT / 2 : lineHeight;
					this.lineSignGrid.Height = lineHeight;

					// Margins derive from the start image's width and the grid's height. For a
					// height of 45, the top margin is 3.75 and the bottom margin is 9, and the off
					// image reuses the same margins.
					this.onLineSign.Margin = new Thickness(this.onLineStartSign.ActualWidth / 6, (this.lineSignGrid.ActualHeight) / 12, 0, (this.lineSignGrid.ActualHeight) / 5);
					this.offLineSign.Margin = this.onLineSign.Margin;


				} else {
					// At 300 px or wider the grid keeps its full height.
					this.lineSignGrid.Height = SIGN_LINE_HEIGHT;

					this.onLineSign.Margin = new Thickness(this.onLineStartSign.ActualWidth / 6, (this.lineSignGrid.ActualHeight) / 12, 0, (this.lineSignGrid.ActualHeight) / 5);
					this.offLineSign.Margin = this.onLineSign.Margin;

				}
			} else if (this.SignType == SignType.Check) {
				// The check sign stays fixed at its square size, and the window grows back to the
				// default height if it has become shorter.
				this.checkSignGrid.Width = this.SIGN_CHECK_SIZE;
				this.checkSignGrid.Height = this.SIGN_CHECK_SIZE;
				if (this.ActualHeight < this.DefaultWindowHeight) {
					this.Height = this.DefaultWindowHeight;
				}
			}
		}
	}
}
