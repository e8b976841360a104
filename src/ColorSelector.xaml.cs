/*
 * Fills a combo box with one item, a color swatch plus its name, for each public static property
 * of the WPF Colors class, and keeps the SelectedColor property in step with the selection in both
 * directions. Setting SelectedColor selects the matching item through colorDic, or clears the
 * selection when that color has no item. Choosing an item copies the color in its Tag back into
 * SelectedColor. The equality tests on both sides stop these two paths from feeding each other
 * without end.
 */
namespace BELMENIA
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// 色選択用ユーザーコントロール
    /// </summary>
    public partial class ColorSelector : UserControl
    {
        /// <summary>
        /// 色選択用コンボボックスのアイテムと色情報の対応Dictionary
        /// </summary>
        private Dictionary<Color, ComboBoxItem> colorDic;

        /// <summary>
        /// 現在の選択色を保持するフィールド
        /// </summary>
        private Color _selectedColor;

        /// <summary>
        /// 現在の選択色プロパティ
        /// </summary>
        public Color SelectedColor
        {
            get
            {
                return this._selectedColor;
            }
            set
            {
                // This test matters because selecting an item below raises the selection handler,
                // which assigns the same color back here and stops at this check.
                if (this._selectedColor != value)
                {
                    this._selectedColor = value;

                    // 色選択用コンボボックスのアイテムと色情報の対応Dictionaryに指定した色が存在する場合
                    if (this.colorDic.ContainsKey(this._selectedColor))
                    {
                        // 選択色のコンボボックスアイテムを選択状態にする
                        this.colorDic[this._selectedColor].IsSelected = true;

                        // Returning here skips the deselect step below, which would undo the
                        // selection just made.
                        return;
                    }

                    // 指定した色が存在しないときは色選択コンボボックスを未選択状態に
                    this.colorComboBox.SelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ColorSelector()
        {
            // InitializeComponent must run first because it creates colorComboBox, which the item
            // setup fills.
            InitializeComponent();

            // コンボボックスアイテムを初期化
            InitializeColorComboBox();
        }

        /// <summary>
        /// 色コンボボックスアイテムを初期化
        /// </summary>
        private void InitializeColorComboBox()
        {
            colorDic = new Dictionary<Color, ComboBoxItem>();

            // 色情報のリストを取得
            Type colors = typeof(System.Windows.Media.Colors);
            // Each public static property of Colors yields one item, in the order GetProperties
            // returns them.
            var properties = colors.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);

            // 色情報からアイテムを生成し、一覧に登録する
            foreach (var item in properties)
            {
                // プロパティから色情報を取り出す
                Color c = (Color)item.GetValue(null, null);

                // 色選択用コンボボックスアイテムを生成する
                ComboBoxItem cbi = new ComboBoxItem();
                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;
                // The swatch is 30 wide, and its NaN height means automatic sizing, so it takes
                // the height of its row.
                Border b = new Border();
                b.Background = new SolidColorBrush(c);
                b.Width = 30;
                b.Height = double.NaN;
                b.BorderBrush = System.Windows.Media.Brushes.Black;
                b.BorderThickness = new System.Windows.Thickness(1);
                b.CornerRadius = new System.Windows.CornerRadius(2);
                b.Margin = new System.Windows.Thickness(0, 1, 0, 1);
                TextBlock tb = new TextBlock();
                tb.Text = item.Name;
                tb.Width = double.NaN;
                tb.Height = double.NaN;
                tb.Margin = new System.Windows.Thickness(5, 0, 0, 0);
                sp.Children.Add(b);
                sp.Children.Add(tb);
                cbi.Content = sp;
                // Tag holds the color itself, which the selection handler reads back with a cast.
                cbi.Tag = c;

                colorComboBox.Items.Add(cbi);

                // 色情報とコンボボックスのアイテムの対応Dictionaryに登録
                if (!colorDic.ContainsKey(c))
                {
                    // Several color names can share one value. Only the first item with that value
                    // is registered, so setting such a color selects that first item, while the
                    // later ones still appear in the list.
                    colorDic[c] = cbi;
                }
            }

            // コンボボックスのアイテムが存在する場合は最初のアイテムを選択する
            if (0 < colorComboBox.Items.Count)
            {
                // Selecting the first item means a color is selected from the start.
                colorComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 色選択用コンボボックスの項目が変更されたイベントのイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="e">イベントデータ</param>
        private void colorComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //（一旦未選択になる動きへの対応）
            if (this.colorComboBox.SelectedIndex != -1)
            {
                // Every item is a ComboBoxItem built above with a Color in Tag, so the casts
                // hold. Index -1, reached through the setter, is filtered out first.
                ComboBoxItem item = this.colorComboBox.SelectedItem as ComboBoxItem;

                // コンボボックスの色プロパティ
                Color c = (Color)item.Tag;

                // 色が異なる場合のみ色プロパティを更新する
                if (c != this.SelectedColor)
                {
                    // Going through the setter marks the matching item as selected again, which it
                    // already is, and the setter's own equality test ends the round trip.
                    this.SelectedColor = c;
                }
            }
        }
    }
}
