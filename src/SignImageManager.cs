/*
 * Loads three black sign bitmaps from application resources and makes colored copies of each: one
 * set for the on color and one for the off color, which the read-only properties hand out. The
 * colored images stay null until SetOnImageColor and SetOffImageColor have run. Calling either
 * again rebuilds its set from the unchanged base bitmaps. Recoloring turns dark source pixels into
 * the target color, turns light ones toward black, and leaves fully transparent pixels alone.
 * SignType, declared alongside, lists the sign kinds: line, line start, check and none.
 */
namespace BELMENIA
{
    using System;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;


    /// <summary>
    /// サイン形態
    /// </summary>
    public enum SignType
    {
        /// <summary>線</summary>
        Line,

        /// <summary>線のスタート</summary>
        LineStart,

        /// <summary>チェック</summary>
        Check,

        /// <summary>表示なし</summary>
        None
    }

    /// <summary>
    /// サイン画像管理クラス
    /// </summary>
    class SignImageManager
    {
        /// <summary>
        /// 線入力オン時のサイン基準画像(カラーは黒)
        /// </summary>
        private BitmapImage baseLineSignImage;

        /// <summary>
        /// 線入力オン時のスタート基準画像(カラーは黒)
        /// </summary>
        private BitmapImage baseLineStartSignImage;

        /// <summary>
        /// チェック入力オン時のサイン基準画像(カラーは黒)
        /// </summary>
        private BitmapImage baseCheckSignImage;

        /// <summary>
        /// 線入力オン時のサイン画像
        /// </summary>
        private BitmapSource onLineSignImage;

        /// <summary>
        /// 線入力オフ時のサイン画像
        /// </summary>
        private BitmapSource offLineSignImage;

        /// <summary>
        /// チェック入力オン時のサイン画像
        /// </summary>
        private BitmapSource onCheckSignImage;

        /// <summary>
        /// チェック入力オフ時のサイン画像
        /// </summary>
        private BitmapSource offCheckSignImage;

        /// <summary>
        /// 線入力オン時のスタート画像
        /// </summary>
        private BitmapSource onLineStartSignImage;

        /// <summary>
        /// 線入力オフ時のスタート画像
        /// </summary>
        private BitmapSource offLineStartSignImage;

        /// <summary>
        /// 線入力オン時のサイン画像
        /// </summary>
        public BitmapSource OnLineSignImage
        {
            // Null until SetOnImageColor has run. The same holds for the other on-color
            // properties.
            get
            {
                return this.onLineSignImage;
            }
        }

        /// <summary>
        /// 線入力オン時のスタート画像
        /// </summary>
        public BitmapSource OnLineStartSignImage
        {
            get
            {
                return this.onLineStartSignImage;
            }
        }

        /// <summary>
        /// 線入力オフ時のサイン画像
        /// </summary>
        public BitmapSource OffLineSignImage
        {
            // Null until SetOffImageColor has run. The same holds for the other off-color
            // properties.
            get
            {
                return this.offLineSignImage;
            }
        }

        /// <summary>
        /// 線入力オフ時のスタート画像
        /// </summary>
        public BitmapSource OffLineStartSignImage
        {
            get
            {
                return this.offLineStartSignImage;
            }
        }

        /// <summary>
        /// チェック入力オン時のサイン画像
        /// </summary>
        public BitmapSource OnCheckSignImage
        {
            get
            {
                return this.onCheckSignImage;
            }
        }

        /// <summary>
        /// チェック入力オフ時のサイン画像
        /// </summary>
        public BitmapSource OffCheckSignImage
        {
            get
            {
                return this.offCheckSignImage;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SignImageManager()
        {

            #region サイン画像の読み込み

            //太線の垂直線
            this.baseLineSignImage = new BitmapImage(new Uri(@"pack://application:,,,/Images/line.png", UriKind.Absolute));

            //太線の垂直線(先端部分に矢印が伸びたイメージ)
            this.baseLineStartSignImage = new BitmapImage(new Uri(@"pack://application:,,,/Images/line_start.png", UriKind.Absolute));

            //チェック
            this.baseCheckSignImage = new BitmapImage(new Uri(@"pack://application:,,,/Images/check.png", UriKind.Absolute));

            #endregion
        }

        /// <summary>
        /// サインの挿入ON時の色をセットする
        /// </summary>
        public void SetOnImageColor(Color arg_color)
        {
            //線入力オン時のサイン画像を作り直す
            this.onLineSignImage = SetImageColor(this.baseLineSignImage, arg_color);

            //線入力オン時のスタート画像を作り直す
            this.onLineStartSignImage = SetImageColor(this.baseLineStartSignImage, arg_color);

            //チェック入力オン時のサイン画像を作り直す
            this.onCheckSignImage = SetImageColor(this.baseCheckSignImage, arg_color);
        }

        /// <summary>
        /// サインの挿入OFF時の色をセットする
        /// </summary>
        public void SetOffImageColor(Color arg_color)
        {
            //線入力オフ時のサイン画像を作り直す
            this.offLineSignImage = SetImageColor(this.baseLineSignImage, arg_color);

            //線入力オフ時のスタート画像を作り直す
            this.offLineStartSignImage = SetImageColor(this.baseLineStartSignImage, arg_color);

            //チェック入力オフ時のサイン画像を作り直す
            this.offCheckSignImage = SetImageColor(this.baseCheckSignImage, arg_color);
        }

        /// <summary>
        /// サイン画像のカラーを変更する
        /// </summary>
        /// <param name="arg_image">対象とする元画像(背景色は白、カラーは黒)</param>
        /// <param name="arg_color">指定するカラー</param>
        /// <returns>指定されたカラーを適用した画像</returns>
        private BitmapSource SetImageColor(BitmapImage arg_image, Color arg_color)
        {
            //書き込み用ビットマップイメージ
            WriteableBitmap wbmImage;

            //画像のピクセル取得
            byte[] bPixel = new byte[arg_image.PixelHeight * arg_image.PixelWidth * 4];
            // The stride of width times 4, and the byte-per-channel loop below, assume a 32-bit
            // format laid out blue, green, red, alpha.
            arg_image.CopyPixels(bPixel, arg_image.PixelWidth * 4, 0);

            //ビットマップ画像作成
            wbmImage = new WriteableBitmap(arg_image.PixelWidth, arg_image.PixelHeight, arg_image.DpiX, arg_image.DpiY, arg_image.Format, arg_image.Palette);

            //ビットマップ画像に色付け
            wbmImage.Lock();
            // Each step moves one pixel of four bytes.
            for (int i = 0; i < bPixel.Length; i += 4)
            {
                // Fully transparent pixels stay as they are. Every other pixel, partly transparent
                // ones included, is recolored while its alpha is kept.
                if (bPixel[i + 3] != 0)
                {
                    // Each channel becomes the target channel scaled by how dark the source is. A
                    // black source channel (0) gives the full target value and white (255) gives
                    // 0. With a target of 200, a source of 128 gives 200 * 127 / 255 = 99 after
                    // integer division. The product is at most 65025, so the int arithmetic cannot
                    // overflow before the cast.
                    bPixel[i] = (byte)(arg_color.B * (255 - bPixel[i]) / 255);
                    bPixel[i + 1] = (byte)(arg_color.G * (255 - bPixel[i + 1]) / 255);
                    bPixel[i + 2] = (byte)(arg_color.R * (255 - bPixel[i + 2]) / 255);
                }
            }
            // The recolored bytes are written back in one pass over the whole image, using the
            // same stride they were read with.
            wbmImage.WritePixels(new System.Windows.Int32Rect(0, 0, arg_image.PixelWidth, arg_image.PixelHeight), bPixel, arg_image.PixelWidth * 4, 0);
            wbmImage.Unlock();

            // A new WriteableBitmap is returned as the BitmapSource, so each call produces a
            // separate image, and the base bitmap is only read.
            return wbmImage;
        }
    }
}
