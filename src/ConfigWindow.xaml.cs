/*
 * Shows the settings as a modal dialog. ShowConfigWindow copies each ConfigData value into the
 * controls, and the OK handler copies the controls back into that same object before closing with
 * a true result. Closing any other way leaves the object as it was, and nothing here writes the
 * settings file. Each check box enables or disables the grid of controls under it, both when
 * values are loaded and when it is clicked. Window_Loaded moves the two check boxes into the group
 * box headers.
 */
namespace BELMENIA
{
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// 画面設定ウィンドウ
    /// </summary>
    public partial class ConfigWindow : Window
    {
        /// <summary>
        /// 設定情報クラス取得用
        /// </summary>
        private ConfigData config;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ConfigWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// モーダルダイアログを開く
        /// </summary>
        /// <param name="arg_config">設定情報</param>
        /// <returns>結果</returns>
        public bool ShowConfigWindow(ConfigData arg_config)
        {
            this.config = arg_config;

            this.SetConfigData();

            // ShowDialog returns a nullable bool. Only a DialogResult of true, which the OK button
            // sets, counts as accepted.
            return ShowDialog() == true;
        }

        /// <summary>
        /// 設定情報を画面に設定する
        /// </summary>
        public void SetConfigData()
        {
            this.opacitySlider.Value = this.config.SignOpacity;
            this.elapseTimeCheck.IsChecked = config.IsSignHide;
            this.thresholdCheck.IsChecked = config.UseHeightThreshold;
            // The setting is in milliseconds and the slider in seconds, so 1500 shows as 1.5. OK
            // multiplies back by 1000 and truncates to a whole number.
            this.elapseTimeSlider.Value = config.SignHideTime/ 1000.0;
            this.thresholdSlider.Value = config.HeightThreshold;
            onColorSelector.SelectedColor = config.SignOnColor;
            offColorSelector.SelectedColor = config.SignOffColor;

            // Only Check and None have buttons. For Line or LineStart, neither radio button is
            // changed.
            if (config.SignType == SignType.Check)
            {
                this.checkSignRadioButton.IsChecked = true;
            }
            else if (config.SignType == SignType.None)
            {
                this.noneSignRadioButton.IsChecked = true;
            }

            this.elapseTimeGrid.IsEnabled = config.IsSignHide;
            this.thresholdGrid.IsEnabled = config.UseHeightThreshold;

            //サイン形態設定
            if (this.config.SignForm == SignForm.Area)
            {
                this.areaTypeRadioButton.IsChecked = true;
            }
            else if (this.config.SignForm == SignForm.Line)
            {
                this.lineTypeRadioButton.IsChecked = true;
            }
        }

        /// <summary>
        /// OKボタン処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            //不透明値
            this.config.SignOpacity = this.opacitySlider.Value;

            //表示後もしばらく表示させておく設定
            this.config.IsSignHide = (bool)this.elapseTimeCheck.IsChecked;

            //高さ範囲考慮
            this.config.UseHeightThreshold = (bool)this.thresholdCheck.IsChecked;

            //表示後もしばらく表示させておく時間
            this.config.SignHideTime = (int)(elapseTimeSlider.Value * 1000);

            //閾値
            this.config.HeightThreshold = (int)this.thresholdSlider.Value;

            //色設定
            this.config.SignOnColor = this.onColorSelector.SelectedColor;
            this.config.SignOffColor = this.offColorSelector.SelectedColor;

            // If neither radio button is checked, SignType keeps its previous value. SignForm
            // below follows the same rule.
            if (this.checkSignRadioButton.IsChecked.Value == true)
            {
                this.config.SignType = SignType.Check;
            }
            else if (this.noneSignRadioButton.IsChecked.Value == true)
            {
                this.config.SignType = SignType.None;
            }

            //サイン形態設定
            if (this.areaTypeRadioButton.IsChecked == true)
            {
                this.config.SignForm = SignForm.Area;
            }
            else if (this.lineTypeRadioButton.IsChecked == true)
            {
                this.config.SignForm = SignForm.Line;
            }

            // Setting DialogResult closes the dialog and makes ShowDialog return true.
            this.DialogResult = true;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://sign-author.example/");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //チェックボックスをGroupBoxに含める処理
            this.miscGrid.Children.Remove(this.elapseTimeCheck);
            // An element can have only one logical parent, so each check box is taken out of
            // miscGrid before it becomes a group header. Clearing the margin lets it sit flush in
            // the header.
            this.elapseTimeCheck.Margin = new System.Windows.Thickness(0);
            this.elapseTimeGroup.Header = this.elapseTimeCheck;

            this.miscGrid.Children.Remove(this.thresholdCheck);
            this.thresholdCheck.Margin = new System.Windows.Thickness(0);
            // A wrapping, centered TextBlock replaces the check box text. The fixed width of 210
            // is what makes the long label wrap.
            TextBlock tb = new TextBlock();
            tb.TextWrapping = System.Windows.TextWrapping.Wrap;
            tb.TextAlignment = System.Windows.TextAlignment.Center;
            tb.Text = "指定した高さ以上のテキストエリアではサインの表示方法を切り替える";
            this.thresholdCheck.Width = 210;
            this.thresholdCheck.Content = tb;
            this.thresholdGroup.Header = this.thresholdCheck;
        }

        private void elapseTimeCheck_Click(object sender, RoutedEventArgs e)
        {
            // Keeps the grid's enabled state in step with the box, as SetConfigData does when the
            // window opens.
            this.elapseTimeGrid.IsEnabled = this.elapseTimeCheck.IsChecked.Value;
        }

        private void thresholdCheck_Click(object sender, RoutedEventArgs e)
        {
            this.thresholdGrid.IsEnabled = this.thresholdCheck.IsChecked.Value;
        }
    }
}
