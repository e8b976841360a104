namespace BELMENIA
{
    using System.Windows.Media;

    /// <summary>
    /// 設定データコンテナクラス
    /// </summary>
    public class ConfigDataContainer
    {
        #region 【設定情報プロパティ】

        /// <summary>
        /// サインの不透明度
        /// </summary>
        public double SignOpacity { get; set; }

        /// <summary>
        /// サイン表示しておく時間
        /// </summary>
        public int SignHideTime { get; set; }

        /// <summary>
        /// 挿入サイン色
        /// </summary>
        public Color SignOnColor { get; set; }

        /// <summary>
        /// 非挿入サイン色
        /// </summary>
        public Color SignOffColor { get; set; }

        /// <summary>
        /// 縦スクロールバー表示切り替え閾値
        /// </summary>
        public int HeightThreshold { get; set; }

        /// <summary>
        /// サインの表示タイプ
        /// </summary>
        public SignType SignType { get; set; }

        /// <summary>
        /// サインを消す設定
        /// </summary>
        public bool IsSignHide { get; set; }

        /// <summary>
        /// 高さ範囲考慮(縦スクロールバー表示切り替え閾値を有効にする)
        /// </summary>
        public bool UseHeightThreshold { get; set; }

        /// <summary>
        /// サインの形態
        /// </summary>
        public SignForm SignForm { get; set; }
        #endregion
    }
}
