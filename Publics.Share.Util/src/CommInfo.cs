using System.Configuration;

namespace Publics.Share.Util
{
    /// <summary>
    /// 共通情報: プログラムの設定ファイル(appSettings、キーは SystemConfigConstants)から読む値と、
    /// 画面の色・請求年月など実行中に共有する値です。
    /// </summary>
    public static class CommInfo
    {
        public static string DebugMode = Setting(SystemConfigConstants.DEBUG_MODE_CONF, SystemConfigConstants.DEBUG_MODE_NOMAL);
        public static string Env = Setting(SystemConfigConstants.EXE_FLG_CONF, "");
        public static string AppDirectory = Setting(SystemConfigConstants.APP_EXE_DIRECTORY_CONF, ".");
        public static string TmplateDirectory = Setting(SystemConfigConstants.TEMPLATE_FILE_DIRECTORY_CONF, ".");
        public static string LogFileDirectory = Setting(SystemConfigConstants.LOG_FILE_DIRECTORY_CONF, ".");
        public static string CodePropetyDirectory = Setting(SystemConfigConstants.CODE_PROPERTY_DIRECTORY_CONF, ".");
        public static string MsgPropertyDirectory = Setting(SystemConfigConstants.MSG_PROPERTY_DIRECTORY_CONF, ".");
        public static string MsgPropertyFileID = Setting(SystemConfigConstants.MSG_PROPERTY_FILE_CONF, "");
        public static string VersionNo = Setting(SystemConfigConstants.VERSION, "");
        public static int ExtPrmCount = int.Parse(Setting(SystemConfigConstants.EXT_PRM_COUNT, "0"));
        public static string[] ExtPrmXXX = new string[ExtPrmCount + 1];
        public static string RetroactivityYear = Setting(SystemConfigConstants.RETROACTIVITY_YEAR, "0");
        public static string MaxAge = Setting(SystemConfigConstants.MAX_AGE, "0");
        public static string SubmissionDeadline = Setting(SystemConfigConstants.SUBMISSION_DEADLINE, "0");

        public static string FuncID = "";
        public static string UserID = "";
        /// <summary>請求年月(西暦 yyyyMM)</summary>
        public static string SeikyuNenGetu = "";

        public static string WindowBaseColor;
        public static string WindowGroupTitleFontColor;
        public static string WindowGroupFontColor;
        public static string ButtonFontColor;
        public static string ButtonBackColor;
        public static string TableColumnColor;
        public static string TableHeaderFontColor;
        public static string TableRowColor;
        public static string TableFontColor;

        private static string Setting(string key, string defaultValue)
        {
            return ConfigurationManager.AppSettings[key] ?? defaultValue;
        }
    }
}
