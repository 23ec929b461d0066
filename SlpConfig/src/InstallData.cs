/*
 * Holds install settings read from an INI file in a setup folder. The constructor picks which of
 * three INI file names to use from the Lite and Silk flags. LoadIniData then reads each key of the
 * INSTALLINFO section into the public fields through GetPrivateProfileStringW. Until LoadIniData
 * runs, the fields keep their initial defaults, so it must be called after construction before the
 * values are used. Country and language numbers are turned into enum member names with underscores
 * replaced by spaces, falling back to USA and English.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using static SlpConfig.SlpConfig;


namespace SlpConfig
{
    /// <summary>
    /// インストールデータクラス
    /// </summary>
    public class InstallData
    {
        /// <summary>
        /// setup.iniファイル名
        /// </summary>
        public const string INSTALL_INI_NAME = "Slp5Install.ini";

        /// <summary>
        /// splite用setup.iniファイル名
        /// </summary>
        public const string INSTALL_INI_NAME_LITE = "Slp5LiteInstall.ini";

        /// <summary>
        /// INI file name used when the constructor's Silk flag is set and the Lite flag is not.
        /// </summary>
        public const string INSTALL_INI_NAME_SILK = "MT800SoftwareInstall.ini";

        /// <summary>
        /// インストール先の場所保存用ファイル名
        /// </summary>
        public const string INITFILE_INSTALLPATH = "InitInstallPath.slp";

        /// <summary>
        /// ロゴ保存用ファイル名
        /// </summary>
        public const string INITFILE_LOGO = "InitLogo.slp";

        /// <summary>
        /// ライブラリパス保存用ファイル名
        /// </summary>
        public const string INITFILE_LABELFORMAT_LIBRARY = "InitLabelFormatLibrary.slp";

        /// <summary>
        /// データベースパス保存用ファイル名
        /// </summary>
        public const string INITFILE_DBPATH = "InitDbFilePath.slp";

        /// <summary>
        /// データベースパス保存用ファイル名
        /// </summary>
        public const string INITFILE_DBRESTOREPATH = "InitDbRestorePath.slp";

        /// <summary>
        /// 追加ファイルコピー格納ディレクトリ名
        /// </summary>
        public const string COPY_FILES_DIR = "CopyFiles";

        /// <summary>
        /// セクション名
        /// </summary>
        public const string INI_SECTION_NAME = "INSTALLINFO";

        /// <summary>
        /// インストールタイプキー
        /// </summary>
        public const string INI_INSTALL_TYPE = "INSTALLTYPE";

        /// <summary>
        /// インストール先キー
        /// </summary>
        public const string INI_INSTALL_PATH = "INSTALLPATH";

        /// <summary>
        /// ライセンス認証キー
        /// </summary>
        public const string INI_SETUP_FILE = "SETUPFILE";

        /// <summary>
        /// 国設定キー
        /// </summary>
        public const string INI_COUNTRY = "COUNTRY";

        /// <summary>
        /// 言語設定キー
        /// </summary>
        public const string INI_LANGUAGE = "LANGUAGE";

        /// <summary>
        /// ロゴキー
        /// </summary>
        public const string INI_LOGO = "LOGO";

        /// <summary>
        /// ラベルファイル読み込み場所キー
        /// </summary>
        public const string INI_LABELFORMAT_LIBRARYFILE = "LABELFORMATLIBRARYFILE";

        /// <summary>
        /// データベースファイル保存先キー
        /// </summary>
        public const string INI_DATABASE_FILE = "DATABASEFILE";

        /// <summary>
        /// 初期データベースキー
        /// </summary>
        public const string INI_INITIAL_DATABASE = "INITIALDATABASE";

        /// <summary>
        /// ファイル追加先パス
        /// </summary>
        public const string INI_FILECOPY_PATH = "FILECOPYPATH";

        /// <summary>
        /// インストール種別
        /// </summary>
        public int m_nInstallType = 0;

        /// <summary>
        /// iniファイルパス
        /// </summary>
        public string m_sIniPath = String.Empty;

        /// <summary>
        /// インストールデータフォルダパス
        /// </summary>
        public string m_sSetupDir = String.Empty;

        /// <summary>
        /// インストールフォルダパス
        /// </summary>
        public string m_sInstallPath = String.Empty;

        /// <summary>
        /// 国設定
        /// </summary>
        public string m_sCountry = SetupRegion.USA.ToString();

        /// <summary>
        /// 言語設定
        /// </summary>
        public string m_sLanguage = SetupLanguage.English.ToString();

        /// <summary>
        /// ロゴファイル名
        /// </summary>
        public string m_sLogoName = String.Empty;

        /// <summary>
        /// ラベルファイル読み込み場所
        /// </summary>
        public string m_sLibraryPath = String.Empty;

        /// <summary>
        /// データベースファイル保存場所
        /// </summary>
        public string m_sDbPath = String.Empty;

        /// <summary>
        /// 初期データベース
        /// </summary>
        public string m_sInitDbPath = String.Empty;

        /// <summary>
        /// ファイル追加先パス
        /// </summary>
        public string m_sCopyDestDir = Application.StartupPath;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="sSetupDir"></param>
        /// <param name="bLite">Lite版か</param>
        /// <param name="bSilk">Silk版か</param>
        public InstallData(String sSetupDir, bool bLite, bool bSilk)
        {
            // Lite is checked first, so if both flags are true the Lite INI name wins; only when
            // both are false is the standard name used.
            if (bLite)
            { 
                m_sIniPath = Path.Combine(sSetupDir, INSTALL_INI_NAME_LITE);
            }
            else if(bSilk)
            {
                m_sIniPath = Path.Combine(sSetupDir, INSTALL_INI_NAME_SILK);
            }
            else
            {
                m_sIniPath = Path.Combine(sSetupDir, INSTALL_INI_NAME);
            }
            // The setup folder is also kept on its own because LoadIniData searches it for .set
            // files when the SETUPFILE key is "1".
            m_sSetupDir = sSetupDir;
        }

        /// <summary>
        /// iniファイルデータをロードする
        /// </summary>
        public void LoadIniData()
        {
            string sValue = String.Empty;

            // インストールタイプ
            sValue = GetPrivateProfileStringW(INI_INSTALL_TYPE, "0");
            // Only the exact string "1" selects uninstall (1); any other value, such as "2" or the
            // "0" default for a missing key, gives install (0).
            if (sValue == "1")
            {   // アンインストール
                m_nInstallType = 1;
            }
            else
            {   // インストール
                m_nInstallType = 0;
            }

            // インストール先
            m_sInstallPath = GetPrivateProfileStringW(INI_INSTALL_PATH, String.Empty);

            // 国設定
            sValue = GetPrivateProfileStringW(INI_SETUP_FILE, "0");
            // When SETUPFILE is "1", the COUNTRY key is not read at all.
            if (sValue == "1")
            {   // セットアップファイルから国設定を取得する
                // Every file matching *.set in the setup folder is listed, but the loop below
                // keeps just the first entry.
                string[] sList = System.IO.Directory.GetFiles(m_sSetupDir, "*.set");
                for (int index = 0; index < sList.Length; index++)
                {
                    string sFile = sList[index];
                    // m_sCountry receives the full path of the file, not a country name; if no
                    // .set file exists, the loop body never runs and m_sCountry keeps its earlier
                    // value (USA before the first load).
                    m_sCountry = sFile;
                    break;
                }
            }
            else
            {
                // A missing COUNTRY key yields an empty string, which fails parsing in ConvCountry
                // and so gives USA.
                m_sCountry = ConvCountry(GetPrivateProfileStringW(INI_COUNTRY, String.Empty));
            }

            // 言語設定
            sValue = GetPrivateProfileStringW(INI_LANGUAGE, "2");
            // A missing key passes "2", which ConvLanguage maps to the SetupLanguage member whose
            // value is 2, if it passes the range check.
            m_sLanguage = ConvLanguage(sValue);

            // ロゴ設定
            m_sLogoName = GetPrivateProfileStringW(INI_LOGO, String.Empty);

            //ラベルファイルライブラリ
            m_sLibraryPath = GetPrivateProfileStringW(INI_LABELFORMAT_LIBRARYFILE, String.Empty);

            // データベースファイル
            m_sDbPath = GetPrivateProfileStringW(INI_DATABASE_FILE, String.Empty);

            // 初期データベース
            m_sInitDbPath = GetPrivateProfileStringW(INI_INITIAL_DATABASE, String.Empty);

            //ファイル追加先ディレクトリ
            m_sCopyDestDir = GetPrivateProfileStringW(INI_FILECOPY_PATH, String.Empty);
            // An empty FILECOPYPATH falls back to the application's startup folder, so
            // m_sCopyDestDir is not left empty after loading.
            if (String.IsNullOrEmpty(m_sCopyDestDir))
            {
                m_sCopyDestDir = Application.StartupPath;
            }
        }

        /// <summary>
        /// 国コードから国名へ変換する
        /// </summary>
        /// <param name="sRegionNumber"></param>
        /// <returns></returns>
        private String ConvCountry(string sRegionNumber)
        {
            string sCountryName = SetupRegion.USA.ToString();
            int nValue = 0;

            // Non-numeric input such as "" or "abc" skips the lookup and returns "USA".
            if (Int32.TryParse(sRegionNumber, out nValue))
            {
                try
                {
                    // Enum.GetName returns null for a number with no matching member, so Replace
                    // throws and the empty catch keeps USA; a member named A_B would come back as
                    // "A B".
                    sCountryName = Enum.GetName(typeof(SetupRegion), nValue).Replace("_", " ");
                }
                catch (Exception)
                {
                }
            }

            return sCountryName;
        }

        /// <summary>
        /// 言語番号から言語へ変換する
        /// </summary>
        /// <param name="sLanguage"></param>
        /// <returns></returns>
        private String ConvLanguage(String sLanguage)
        {
            string sLanguageName = SetupLanguage.English.ToString();
            int nValue = 0;

            if (Int32.TryParse(sLanguage, out nValue))
            {
                // Unlike ConvCountry, the number is checked against the count of member names
                // rather than relying on an exception; with five members, for example, -1 and 5
                // are rejected and English is kept.
                if (nValue < 0 || nValue >= Enum.GetNames(typeof(SetupLanguage)).Length)
                {   // 範囲外なのでデフォが設定
                }
                else
                {
                    sLanguageName = Enum.GetName(typeof(SetupLanguage), nValue).Replace("_", " ");
                }
            }

            return sLanguageName;
        }

        /// <summary>
        /// キーを指定してiniファイルを読み込む
        /// </summary>
        /// <param name="sKey">キー</param>
        /// <param name="sDefault">デフォルト値</param>
        /// <returns></returns>
        public string GetPrivateProfileStringW(string sKey, string sDefault)
        {
            // Room for 1024 characters; the API writes at most capacity minus one characters plus
            // a terminator, so longer values come back cut short.
            StringBuilder buffer = new StringBuilder(1024);

            // Always reads from the INSTALLINFO section of the INI file chosen in the constructor;
            // if the file or key is missing, the API copies sDefault into the buffer instead. The
            // returned length is not used, since the buffer text is returned directly.
            Win32.GetPrivateProfileStringW(
                                    INI_SECTION_NAME,
                                    sKey,
                                    sDefault,
                                    buffer,
                                    Convert.ToUInt32(buffer.Capacity),
                                    m_sIniPath
                                );

            return buffer.ToString();
        }
    }
}
