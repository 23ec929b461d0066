using System;
using System.Windows.Forms;
using Publics.Share.Util;

namespace Publics.Share.WM.Util
{
    /// <summary>
    /// 医療機関向け(WM)の共通処理: 電子レセプトファイルと請求データファイルの場所・名前、提出先の選択肢。
    /// 電子レセプトファイル: RezeptDataDirectory\請求年月\FWBA001_請求年月_科別(数値)医療機関等コード_2.csv
    /// </summary>
    public static class WMCommon
    {
        /// <summary>請求データの合計(件数、出産数、代理受取額合計)</summary>
        public struct total_seikyu_object
        {
            public double totalKensu;
            public double totalSyusanSu;
            public double totalDairiUkeTotal;
        }

        public static string getRezeptFileDirectory()
        {
            return getRezeptFileDirectory(CommInfo.SeikyuNenGetu);
        }

        public static string getRezeptFileName()
        {
            return getRezeptFileName(CommInfo.SeikyuNenGetu);
        }

        public static string getRezeptFilePath()
        {
            return getRezeptFilePath(CommInfo.SeikyuNenGetu);
        }

        public static string getRezeptFilePath(string seikyuNenGetu)
        {
            return getRezeptFileDirectory(seikyuNenGetu) + "\\" + getRezeptFileName(seikyuNenGetu);
        }

        private static string getRezeptFileDirectory(string seikyuNenGetu)
        {
            return CommWMInfo.RezeptDataDirectory + "\\" + seikyuNenGetu;
        }

        private static string getRezeptFileName(string seikyuNenGetu)
        {
            return FileIdConstants.DENSHI_REZEPT_MAKE_FILE_ID + "_" + seikyuNenGetu + "_" + Convert.ToInt32(CommWMInfo.KabetsuCd) + CommWMInfo.IryoKikanCd + "_2.csv";
        }

        /// <summary>請求データファイル名: 提出先コード + 医療機関等コード + ".UKE"</summary>
        public static string getSeikyuFileName(string teisyutsusaki)
        {
            return teisyutsusaki + CommWMInfo.IryoKikanCd + ".UKE";
        }

        /// <summary>請求データファイルの既定の保存先: SeikyuDataDirectory\請求年月</summary>
        public static string getSeikyuDataFileDirectory(string teisyutsusaki)
        {
            return CommWMInfo.SeikyuDataDirectory + "\\" + CommInfo.SeikyuNenGetu;
        }

        /// <summary>提出先(コード CWBA009)の選択肢を設定し、先頭を選びます。</summary>
        public static void setTEISYUTSUSAKIComboBox(ComboBox comboBox, string seikyuNenGetu)
        {
            Common.setComboBoxData(comboBox, Common.getCodeList("CWBA009", "0", "1"), false);
        }
    }
}
