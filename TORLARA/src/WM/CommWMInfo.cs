using System.Configuration;

namespace Publics.Share.WM.Util
{
    /// <summary>
    /// 医療機関向け(WM)の共通情報: 設定ファイル(appSettings、キーは項目名)から読むフォルダ・ファイル名・色と、
    /// 医療機関等情報ファイルから読んだ医療機関の情報です。
    /// </summary>
    public static class CommWMInfo
    {
        public static string MedicalInfoDirectory = Setting(nameof(MedicalInfoDirectory), "MedicalInfo");
        public static string MedicalInfoFileID = Setting(nameof(MedicalInfoFileID), "MedicalInfo.csv");
        public static string ToiawaseInfoFileID = Setting(nameof(ToiawaseInfoFileID), "Toiawase.txt");
        public static string RezeptDataDirectory = Setting(nameof(RezeptDataDirectory), "RezeptData");
        public static string SeikyuDataDirectory = Setting(nameof(SeikyuDataDirectory), "SeikyuData");
        public static string ReportDataDirectory = Setting(nameof(ReportDataDirectory), "Report");

        /// <summary>カラーバージョン 0:なし 1:カラバリ1(_Main) 2:カラバリ2(_Sub)</summary>
        public static string ColorVersion = Setting(nameof(ColorVersion), "0");
        public static string WindowBaseColor_Main = Setting(nameof(WindowBaseColor_Main), "");
        public static string WindowGroupTitleFontColor_Main = Setting(nameof(WindowGroupTitleFontColor_Main), "");
        public static string WindowGroupFontColor_Main = Setting(nameof(WindowGroupFontColor_Main), "");
        public static string ButtonFontColor_Main = Setting(nameof(ButtonFontColor_Main), "");
        public static string ButtonBackColor_Main = Setting(nameof(ButtonBackColor_Main), "");
        public static string TableColumnColor_Main = Setting(nameof(TableColumnColor_Main), "");
        public static string TableHeaderFontColor_Main = Setting(nameof(TableHeaderFontColor_Main), "");
        public static string TableRowColor_Main = Setting(nameof(TableRowColor_Main), "");
        public static string TableFontColor_Main = Setting(nameof(TableFontColor_Main), "");
        public static string WindowBaseColor_Sub = Setting(nameof(WindowBaseColor_Sub), "");
        public static string WindowGroupTitleFontColor_Sub = Setting(nameof(WindowGroupTitleFontColor_Sub), "");
        public static string WindowGroupFontColor_Sub = Setting(nameof(WindowGroupFontColor_Sub), "");
        public static string ButtonFontColor_Sub = Setting(nameof(ButtonFontColor_Sub), "");
        public static string ButtonBackColor_Sub = Setting(nameof(ButtonBackColor_Sub), "");
        public static string TableColumnColor_Sub = Setting(nameof(TableColumnColor_Sub), "");
        public static string TableHeaderFontColor_Sub = Setting(nameof(TableHeaderFontColor_Sub), "");
        public static string TableRowColor_Sub = Setting(nameof(TableRowColor_Sub), "");
        public static string TableFontColor_Sub = Setting(nameof(TableFontColor_Sub), "");

        // 医療機関等情報(医療機関等情報ファイルの1行: 都道府県,医療機関等コード,科別,振分機関番号,医療機関等名)
        public static string TodofukenCd = "";
        public static string TodofukenName = "";
        public static string IryoKikanCd = "";
        public static string IryoKikanName = "";
        public static string KabetsuCd = "";
        public static string KabetsuName = "";
        public static string BunbenKikanNo = "";

        private static string Setting(string key, string defaultValue)
        {
            return ConfigurationManager.AppSettings[key] ?? defaultValue;
        }
    }
}
