/*
 * Holds the application settings in one shared ConfigData object whose properties all read and
 * write a ConfigDataContainer, and moves that container to and from an XML file with
 * XmlSerializer. GetObject(string) creates the object on first use and records the file path that
 * the load and save methods need, so it must run before either of them. GetInitializedConfigData
 * loads the file. When loading fails, it shows a message, fills in default values and writes them
 * back. A successful load replaces the whole container, so values set before it are lost.
 */
namespace BELMENIA
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Media;
    using System.Xml.Serialization;

    /// <summary>
    /// サイン表示形態
    /// </summary>
    public enum SignForm
    {
        /// <summary>
        /// エリア型形態
        /// </summary>
        Area,

        /// <summary>
        /// ライン型形態
        /// </summary>
        Line,
    }

    /// <summary>
    /// 設定情報クラス
    /// </summary>
    public class ConfigData
    {
        #region 【クラスシングルトン取得】

        /// <summary>
        /// クラスシングルトン保持用
        /// </summary>
        static ConfigData instance;

        /// <summary>
        /// 設定内容保持用コンテナ
        /// </summary>
        ConfigDataContainer container;

        /// <summary>
        /// 設定情報ファイルのパス
        /// </summary>
        private string path;

        #endregion

        #region 【設定情報プロパティ】

        /// <summary>
        /// サインの不透明度の読み込み／書き込みアクセス
        /// </summary>
        public double SignOpacity
        {
            // Each settings property forwards to whichever container is current, so after
            // DeserializeConfigData swaps in a new container these read the loaded values.
            get
            {
                return this.container.SignOpacity;
            }
            set
            {
                this.container.SignOpacity = value;
            }
        }

        /// <summary>
        /// サインの表示しておく時間の読み込み／書き込みアクセス
        /// </summary>
        public int SignHideTime
        {
            // Held in milliseconds: the settings window shows it divided by 1000, so the default
            // of 1000 appears as 1 second.
            get
            {
                return this.container.SignHideTime;
            }
            set
            {
                this.container.SignHideTime = value;
            }
        }

        /// <summary>
        /// 挿入サイン色の読み込み／書き込みアクセス
        /// </summary>
        public Color SignOnColor
        {
            get
            {
                return this.container.SignOnColor;
            }
            set
            {
                this.container.SignOnColor = value;
            }
        }

        /// <summary>
        /// 非挿入サイン色の読み込み／書き込みアクセス
        /// </summary>
        public Color SignOffColor
        {
            get
            {
                return this.container.SignOffColor;
            }
            set
            {
                this.container.SignOffColor = value;
            }
        }

        /// <summary>
        /// 縦スクロールバー表示切り替え閾値の読み込み／書き込みアクセス
        /// </summary>
        public int HeightThreshold
        {
            get
            {
                return this.container.HeightThreshold;
            }
            set
            {
                this.container.HeightThreshold = value;
            }
        }

        /// <summary>
        /// サインの表示タイプの読み込み／書き込みアクセス
        /// </summary>
        public SignType SignType
        {
            get
            {
                return this.container.SignType;
            }
            set
            {
                this.container.SignType = value;
            }
        }

        /// <summary>
        /// サインを消す設定
        /// </summary>
        public bool IsSignHide
        {
            get
            {
                return this.container.IsSignHide;
            }
            set
            {
                this.container.IsSignHide = value;
            }
        }

        /// <summary>
        /// 高さ範囲考慮(縦スクロールバー表示切り替え閾値を有効にする)の読み込み／書き込み
        /// </summary>
        public bool UseHeightThreshold
        {
            get
            {
                return this.container.UseHeightThreshold;
            }
            set
            {
                this.container.UseHeightThreshold = value;
            }
        }

        /// <summary>
        /// サインの形態
        /// </summary>
        public SignForm SignForm
        {
            get
            {
                return this.container.SignForm;
            }
            set
            {
                this.container.SignForm = value;
            }
        }
        #endregion

        #region 【コンストラクタ】

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private ConfigData()
        {
            //クラスシングルトンに設定
            instance = this;

            // The container has no loaded values yet. GetInitializedConfigData fills it, either
            // from the file or through InitializeConfigData.
            this.container = new ConfigDataContainer();
        }

        #endregion

        #region 【クラスシングルトンアクセス】

        /// <summary>
        /// 設定情報クラスオブジェクトの取得
        /// </summary>
        /// <returns>クラスオブジェクト</returns>
        public static ConfigData GetObject()
        {
            //null以外ならクラスシングルトンを返す
            if (instance != null)
            {
                // This overload never creates the object, so it yields null until a call that
                // takes a path has run.
                return instance;
            }

            //それ以外はnullを返す
            return null;
        }

        /// <summary>
        /// 設定情報クラスオブジェクトの取得（設定情報ファイルを指定して）
        /// </summary>
        /// <returns>クラスオブジェクト</returns>
        public static ConfigData GetObject(string arg_path)
        {
            //クラスシングルトンが設定されていない場合は、新規クラスへのアクセスモードに
            if (instance == null)
            {
                // The result is not stored here because the private constructor assigns instance
                // itself.
                new ConfigData();
            }

            // Each call replaces the path, even when the object already existed, so the latest
            // path is the one later loads and saves use.
            instance.path = arg_path;

            return instance;
        }
        #endregion

        #region 【設定情報のシリアライズ／デシリアライズ】

        /// <summary>
        /// 設定情報の読み込み
        /// </summary>
        /// <param name="arg_path">設定情報を保存するファイルのパス</param>
        public static ConfigData GetInitializedConfigData(string arg_path)
        {
            //設定情報クラスのシングルトンオブジェクトを取得
            ConfigData configData = GetObject(arg_path);

            //XMLから復元
            if (!configData.DeserializeConfigData())
            {
                //復元失敗した場合はメッセージを出して保存
                MessageBox.Show("設定を読み込むことができませんでした。\r\n設定を初期化します。（初回起動時には必ず初期化されます）", "prinofen：設定読み込みエラー");

                //既定値に初期化
                configData.InitializeConfigData();

                //XMLに保存
                if (!configData.SerializeConfigData())
                {
                    MessageBox.Show("設定を保存することができませんでした。", "prinofen：設定保存エラー");
                }
            }

            // The same object is returned whether the file loaded or defaults were used, and also
            // when saving the defaults failed.
            return configData;
        }

        /// <summary>
        /// 設定情報の初期化
        /// </summary>
        public void InitializeConfigData()
        {
            // instance is this same object, because the constructor stored itself there. These
            // writes go into the current container.
            instance.SignOpacity = 0.15;
            instance.SignHideTime = 1000;
            instance.SignOnColor = Colors.Tomato;
            instance.SignOffColor = Colors.Black;
            instance.HeightThreshold = 600;
            instance.SignType = SignType.None;
            instance.IsSignHide = true;
            instance.UseHeightThreshold = true;
            instance.SignForm = SignForm.Area;
        }

        /// <summary>
        /// 設定情報をXML形式でシリアライズする
        /// </summary>
        /// <returns></returns>
        public bool SerializeConfigData()
        {
            try
            {
                // FileMode.Create makes a new file or truncates an existing one, so the whole file
                // is rewritten each time.
                using (FileStream fs = new FileStream(this.path, FileMode.Create))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ConfigDataContainer));
                    serializer.Serialize(fs, this.container);
                }

                return true;
            }
            catch (Exception)
            {
                // Any failure, from a bad path to a serialization error, comes back only as false.
                // The caller decides what to tell the user.
                return false;
            }
        }

        /// <summary>
        /// XMLから設定情報を復元する
        /// </summary>
        /// <returns></returns>
        public bool DeserializeConfigData()
        {
            try
            {
                // A missing file counts as a failure, which sends GetInitializedConfigData into
                // its default-and-save path, as on a first run.
                if (File.Exists(this.path))
                {
                    using (FileStream fs = new FileStream(this.path, FileMode.Open))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(ConfigDataContainer));
                        // The container is replaced only when Deserialize returns. If it throws,
                        // the catch below returns false and the previous container stays.
                        this.container = serializer.Deserialize(fs) as ConfigDataContainer;

                        if (this.container == null)
                        {
                            return false;
                        }
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion
    }
}
