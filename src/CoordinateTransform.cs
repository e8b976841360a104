namespace BELMENIA
{
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// 画面座標系の多重DPIを配慮した座標変換。
    /// </summary>
    class CoordinateTransform
    {
        Matrix DotToDipMatrix; //ドット座標系からDIP座標系(Device Independent Pixel)への変換行列。
        Matrix DipToDotMatrix; //DIP座標系からドット座標系への変換行列。

        /// <summary>
        /// 変換情報を構築する。
        /// </summary>
        /// <param name="element">変換の対象面に表示されている任意のUI要素。</param>
        /// <remarks>
        /// WPFは、物理ドット座標系とDIP座標系を区別する。
        /// WPF画面を表示中に、ディスプレイのDPI設定や、
        /// WPFのUIを表示しているウィンドウを移動することで、
        /// 画面のDPI値が変更すると、UI要素のサイズ等がが変更される。
        /// 一方ユーザの申告座標はドット座標系のままである。
        /// そのためDIP座標とドット座標を変換する手段が必要となった。
        /// このクラスを使うメリットは無く、単に.NET Libraryを呼び出ていただけであるが、
        /// 複雑な変換処理を見えにくくするための簡素なクラスである。
        /// この処理では多重ディスプレイで
        /// マウスの位置がモニタを跨って移動するとき
        /// 手前に表示されているアプリケーションのウィンドウ
        /// に挿入サインを表示する場合のみ正しく動作する。
        /// picTrans と CoordinateTransform は不思議クラスであり、
        /// UI thread以外からアクセスされる可能性がある。スレッドセーフではい。
        /// </remarks>
        public CoordinateTransform(UIElement element)
        {
            //elementが表示されているscreenのDPIを元に変換処理構築する呪文。
            PresentationSource source = PresentationSource.FromVisual(element);
            // The element must already be shown in a window. FromVisual gives null for a visual
            // with no presentation source, and this line would then throw.
            CompositionTarget ct = source.CompositionTarget;
            // Both matrices are taken once, so after the DPI changes a new instance is needed. At
            // 144 DPI, for example, TransformToDevice scales by 1.5: DIP (100, 40) becomes dots
            // (150, 60).
            DotToDipMatrix = ct.TransformFromDevice;
            DipToDotMatrix = ct.TransformToDevice;
        }

        /// <summary>
        /// ドット座標系からDIP座標系への変換。
        /// </summary>
        /// <param name="arg_Dot">ドット座標系の座標。</param>
        /// <returns>DIP座標系の座標。</returns>
        public Point DotToDip(Point arg_Dot)
        {
            return DotToDipMatrix.Transform(arg_Dot);
        }

        /// <summary>
        /// DIP座標系からドット座標系への変換。
        /// </summary>
        /// <param name="arg_Dip">DIP座標系の座標。</param>
        /// <returns>ドット座標系の座標。</returns>
        public Point DipToDot(Point arg_Dip)
        {
            return DipToDotMatrix.Transform(arg_Dip);
        }
    }
}
