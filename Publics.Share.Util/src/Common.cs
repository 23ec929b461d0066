/*
 * Static helpers shared by a Shift-JIS Windows Forms program: a code table read from a
 * comma-separated properties file, Japanese era (wareki) and Western date conversion and display
 * text, combo box data, age and system-date helpers, byte-counted substrings, file and folder
 * operations, message boxes and environment reports. When the class is first used, static
 * initialisation reads CodeMaster.properties into PROPERTIES_DATA_ALL and derives regJpnEras from
 * its CWBA001 rows, so era conversions and the code lookups depend on that file. Date conversions
 * go through getFormatInfo, which pairs the ja-JP culture with a JapaneseCalendar and, below
 * runtime major version 4, rewrites its era tables from regJpnEras by reflection. The combo
 * helpers build a Value/Text/SortNo DataTable, view it sorted by SortNo and bind it, taking
 * default months and years from today's date and the day-25 cut-off in KIJYUN_DAY_IRYOKIKAN.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Publics.Share.Util
{
    /// <summary>
    /// 共通用関数モジュールです。
    /// </summary>
    public static class Common
    {
        #region "定数定義"

        #region 共有用

        public const string KANYUSEIDO_KBN_SYAHO = "1";
        public const string KANYUSEIDO_KBN_KOKUHO = "2";
        public const string HOKEN_NO_HOBETU = "00,67";
        public const string BUNBEN_KBN_NORMAL = "1";
        public const string BUNBEN_KBN_UNNORMAL = "2";
        public const string SHIZAN_UM_KONZAI = "3";

        public const string SANKAIRYO_BUNBENKBN_TAISYO = "1";
        public const string SANKAIRYO_BUNBENKBN_NOTTAISYO = "2";
        public const string SANKAIRYO_BUNBENKBN_KONZAI = "3";

        public const string RECORD_KBN_CONTROL = "1";
        public const string RECORD_KBN_DATA = "2";
        public const string RECORD_KBN_END = "3";

        public const string TEISYUTU_CD_KIKIN = "1";
        public const string TEISYUTU_CD_KOKUHO = "2";
        public const string TEISYUTU_CD_KOKUHO25 = "3";
        public const string TEISYUTU_CD_KIKIN25 = "4";

        public const string DATA_RECODE_SEIKYU_KOKANSIKIBETU_BANGO_1 = "7111";
        public const string DATA_RECODE_SEIKYU_KOKANSIKIBETU_BANGO_2 = "7112";

        public const string DATA_RECODE_MEISAI_KOKANSIKIBETU_BANGO_1 = "7121";
        public const string DATA_RECODE_MEISAI_KOKANSIKIBETU_BANGO_2 = "7122";

        /// <summary>
        /// 作成月の基準日
        /// </summary>
        public const string KIJYUN_DAY_IRYOKIKAN = "25";

        public const string DATA_CHECK_YYYYMM_2017 = "201704";

        /// <summary>
        /// MONTH_START_BEFORE and MONTH_END_BEFORE are out-of-range month strings that appear when
        /// a month is shifted one past December or one before January. getAdjustmentMonth maps them
        /// to MONTH_START_AFTER and MONTH_END_AFTER, and getDefaultYear and
        /// setComboBoxShinryoNenData move the year by one when they see them.
        /// </summary>
        public const string MONTH_START_BEFORE = "13";
        public const string MONTH_END_BEFORE = "00";

        public const string MONTH_START_AFTER = "01";
        public const string MONTH_END_AFTER = "12";

        #region ファイル／ディレクトリ用

        /// <summary>
        /// DIRECTORY_SEPARATER and YEN hold the same backslash; several file helpers below take
        /// paths written with backslashes and swap them for Path.DirectorySeparatorChar before
        /// touching the file system.
        /// </summary>
        public const string DIRECTORY_SEPARATER = @"\";
        public const string FILE_EXT_CSV = ".csv";
        public const string FILE_EXT_PDF = ".pdf";
        public const string FILE_EXT_EXCEL = ".xls";
        public const string FILE_EXT_LOG = ".log";
        public const string FILE_EXT_UKE = ".UKE";
        public const string KANMA = ",";
        public const string SLASH = "/";
        public const string YEN = @"\";
        public const string UNDER_BAR = "_";
        public const string BRANK = "";
        public const string BACKUP = "bk";
        public const string ERR = "err";
        public const string NUMBER_FORMAT = "#,0.";

        //半角文字のバイト数
        private const short NARROW_BYTE_COUNT = 1;

        //全角文字のバイト数
        private const short WIDE_BYTE_COUNT = 2;

        #endregion

        #region コンボボックス用

        /// <summary>
        /// Column names of the combo DataTable built by getComboDataTable(); the set* methods bind
        /// ComboBox.ValueMember and DisplayMember to the first two, and every DataView returned is
        /// sorted on the third.
        /// </summary>
        public const string COLUM_VALUE = "Value";
        public const string COLUM_TEXT = "Text";
        public const string COLUM_SORT_NO = "SortNo";

        /// <summary>
        /// These match the valueFlg cases of getPropertiesDispSelectInfo: "0" takes codeName, "1"
        /// codeSinp1 and "2" codeSinp2 as the display text placed in codeName.
        /// </summary>
        public const string CODE_NAME_KEY = "0";
        public const string CODE_SHINP1_KEY = "1";
        public const string CODE_SHINP2_KEY = "2";

        /// <summary>
        /// These match the sortFlg cases of getPropertiesDispSelectInfo, choosing which of sortNo1
        /// to sortNo4 orders the list and, by being 0, hides a row.
        /// </summary>
        public const string SORT_NO1_KEY = "1";
        public const string SORT_NO2_KEY = "2";
        public const string SORT_NO3_KEY = "3";
        public const string SORT_NO4_KEY = "4";

        public const string COMBO_DEFAULT_BRANK = "0";

        /// <summary>
        /// Values for the brankFlg parameters: true adds a leading row with empty Value and Text
        /// and SortNo -1, which sorts ahead of every code row.
        /// </summary>
        public const bool COMBO_BRANK_USE = true;
        public const bool COMBO_BRANK_NOTUSE = false;

        #endregion

        #region プロパティファイル用

        /// <summary>
        /// Whole contents of the code properties file. It is filled during static initialisation by
        /// getRegJpnEras through setPropertiesDataAll and read by getCodeList and getCodeName, so
        /// their results reflect whichever file was loaded last.
        /// </summary>
        private static List<codeProparties> PROPERTIES_DATA_ALL = new List<codeProparties>();

        #endregion

        public const string EMPTY_STR = "";


        #endregion

        #endregion

        /// <summary>
        /// Shift-JIS encoding used by readCodeTbl, filereadLine and the file openers. Static field
        /// initialisers run in text order, so this must stay above regJpnEras, whose initialiser
        /// reads the properties file with this encoding.
        /// </summary>
        public static Encoding ENCODING = Encoding.GetEncoding("Shift-Jis");

        /// <summary>
        /// 元号名,新英文名,参照元号名の保存変数
        /// </summary>
        public static List<regJpnEra> regJpnEras = getRegJpnEras();

        ///====================================================
        /// <summary>
        /// IEの初期和暦情報設定（文字列）
        /// </summary>
        /// <param name="DateTimeFormatInfo"></param>
        /// <param name="NewEraInfoParameter"></param>
        /// <remarks></remarks>
        ///====================================================
        private static void UpdateJapaneseEra(DateTimeFormatInfo DateTimeFormatInfo, object[,] NewEraInfoParameter)
        {
            // Runs only when the runtime's major version is below 4; otherwise the format info
            // stays as the culture built it. Each row i of NewEraInfoParameter supplies column 0
            // (name), 1 (abbreviation) and 2 (English abbreviation) for slot i of arrays one
            // longer than the era count. The arrays are written into the private fields
            // m_eraNames, m_abbrevEraNames and m_abbrevEnglishEraNames by reflection, so this
            // depends on those field names existing in that runtime.
            if (Environment.Version.Major < 4)
            {
                int EraCount = NewEraInfoParameter.GetLength(0);
                string[] NewEraNames = new string[EraCount + 1];
                string[] NewAbbrevEraNames = new string[EraCount + 1];
                string[] NewAbbrevEnglishEraNames = new string[EraCount + 1];

                for (int RootCounter = EraCount - 1; RootCounter >= 0; RootCounter += -1)
                {
                    NewEraNames[RootCounter] = NewEraInfoParameter.GetValue(RootCounter, 0).ToString();
                    NewAbbrevEraNames[RootCounter] = NewEraInfoParameter.GetValue(RootCounter, 1).ToString();
                    NewAbbrevEnglishEraNames[RootCounter] = NewEraInfoParameter.GetValue(RootCounter, 2).ToString();
                }
                var DateTimeFormatInfoType = DateTimeFormatInfo.GetType();
                DateTimeFormatInfoType.GetField("m_eraNames",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(DateTimeFormatInfo, NewEraNames);
                DateTimeFormatInfoType.GetField("m_abbrevEraNames",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(DateTimeFormatInfo, NewAbbrevEraNames);
                DateTimeFormatInfoType.GetField("m_abbrevEnglishEraNames",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(DateTimeFormatInfo, NewAbbrevEnglishEraNames);
            }
        }
        ///====================================================
        /// <summary>
        /// IEの初期和暦情報設定（日付情報）
        /// </summary>
        /// <param name="JapaneseCalendar"></param>
        /// <param name="NewEraInfoParameter"></param>
        /// <remarks></remarks>
        ///====================================================
        private static void UpdateJapaneseEra(System.Globalization.JapaneseCalendar JapaneseCalendar, object[,] NewEraInfoParameter)
        {
            // Rewrites the calendar's internal era table, again only below runtime major version
            // 4. It reads the private helper object and its m_EraInfo array, takes the element
            // type of the existing entries, and builds one new entry of that type per row of
            // NewEraInfoParameter.
            if (Environment.Version.Major < 4)
            {
                object DateTimeInfomation = JapaneseCalendar.GetType().GetField("helper",
        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(JapaneseCalendar);

                Type DateTimeInfomationType = DateTimeInfomation.GetType();
                System.Reflection.FieldInfo DateTimeInfomationField =
          DateTimeInfomationType.GetField("m_EraInfo",
        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);

                Type EraInfoType = ((Array)DateTimeInfomationField.GetValue(RuntimeHelpers.GetObjectValue(DateTimeInfomation))).GetValue(0).GetType();
                int EraCount = NewEraInfoParameter.GetLength(0);
                Array NewEraInfoParts = Array.CreateInstance(EraInfoType, EraCount);
                int[] NewJapaneseEras = new int[(EraCount + 1)];

                int Cont = 0;

                int EraDays = 1;
                int EndEraDays = 9999;
                // Rows are walked from last to first while Cont counts up, so the last row, the
                // newest era, is stored at index 0. Columns 3 to 5 hold the era's start year,
                // month and day.
                for (int RootCounter = NewEraInfoParameter.GetLength(0) - 1; RootCounter >= 0; RootCounter += -1)
                {
                    int EraYear = int.Parse(Conversions.ToString(NewEraInfoParameter.GetValue(RootCounter, 3)));
                    int EraMonth = int.Parse(Conversions.ToString(NewEraInfoParameter.GetValue(RootCounter, 4)));
                    int EraDay = int.Parse(Conversions.ToString(NewEraInfoParameter.GetValue(RootCounter, 5)));

                    // Year span given to each entry: for the newest era 9999 - EraYear - 1, for an
                    // older one the next era's start year - EraYear + 1. With start years 1990 and
                    // 2020 the newer entry gets 7978 and the older gets 31.
                    if (Cont == 0)
                    {
                        EndEraDays = 9999 - EraYear - 1;
                    }
                    else
                    {
                        EndEraDays = int.Parse(Conversions.ToString(NewEraInfoParameter.GetValue(RootCounter + 1, 3))) - EraYear + 1;
                    }

                    // Each entry is created through a non-public constructor taking, in order, the
                    // era number RootCounter + 1, the start date in ticks, the year offset EraYear
                    // - 1, EraDays and EndEraDays; era numbers therefore follow row order starting
                    // at 1.
                    NewEraInfoParts.SetValue(RuntimeHelpers.GetObjectValue(EraInfoType.Assembly.CreateInstance(EraInfoType.FullName, false, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic, null, new object[] { RootCounter + 1, new DateTime(EraYear, EraMonth, EraDay).Ticks, EraYear - 1, EraDays, EndEraDays }, null, null)), Cont);

                    // m_eras lists era numbers newest first: with 5 rows, index 0 gets 5 and index
                    // 4 gets 1, matching the reversed entry array.
                    NewJapaneseEras[RootCounter] = EraCount - RootCounter;

                    Cont += 1;
                }

                DateTimeInfomationField.SetValue(
                    RuntimeHelpers.GetObjectValue(DateTimeInfomation), NewEraInfoParts);

                DateTimeInfomationType.GetField("m_eras",
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static |
            System.Reflection.BindingFlags.NonPublic).SetValue(RuntimeHelpers.GetObjectValue(DateTimeInfomation), NewJapaneseEras);
            }
        }
        ///====================================================
        /// <summary>
        /// IEの和暦取得用情報を設定するため、「DateTimeFormatInfo」、「JapaneseCalendar」を取得
        /// </summary>
        /// <returns>DateTimeFormatInfo</returns>
        /// <remarks></remarks>
        ///====================================================
        private static DateTimeFormatInfo getFormatInfo()
        {
            //和暦対応用の「DateTimeFormatInfo」、「JapaneseCalendar」を取得
            DateTimeFormatInfo formatInfo = new System.Globalization.CultureInfo("ja-JP").DateTimeFormat;
            // A new ja-JP DateTimeFormatInfo is created on each call and given a JapaneseCalendar,
            // so "gg" and "yy" format in Japanese eras and callers can cast Calendar back to
            // JapaneseCalendar. No instance is shared between callers.
            formatInfo.Calendar = new System.Globalization.JapaneseCalendar();

            if (Environment.Version.Major < 4)
            {
                // Below runtime major version 4 the eras are copied from regJpnEras into a Count x
                // 6 grid (name, codeSinp1, codeSinp2, start year, month, day) and applied first to
                // the calendar, then to the format info.
                object[,] NewEraInfoParameter = new object[regJpnEras.Count, 6];

                for (int i = 0; i <= regJpnEras.Count - 1; i++)
                {
                    NewEraInfoParameter[i, 0] = regJpnEras[i].codeName;
                    NewEraInfoParameter[i, 1] = regJpnEras[i].codeSinp1;
                    NewEraInfoParameter[i, 2] = regJpnEras[i].codeSinp2;
                    NewEraInfoParameter[i, 3] = regJpnEras[i].startDate.Year;
                    NewEraInfoParameter[i, 4] = regJpnEras[i].startDate.Month;
                    NewEraInfoParameter[i, 5] = regJpnEras[i].startDate.Day;
                }
                UpdateJapaneseEra((System.Globalization.JapaneseCalendar)formatInfo.Calendar, NewEraInfoParameter);
                UpdateJapaneseEra(formatInfo, NewEraInfoParameter);
            }
            return formatInfo;
        }

        /// <summary>
        /// ゼロサプレス
        /// </summary>
        /// <param name="mainStr">主文字列戻り値</param>
        /// <param name="ketaInt">主文字列戻り桁数</param>
        /// <returns>主文字を引数文字列桁数で合わせる</returns>
        public static string ZERO_SUPRESS(string mainStr, int ketaInt)
        {
            // Pads on the left with zeros until the length reaches ketaInt; a string already that
            // long or longer comes back unchanged. For "7" and 2 the loop runs once (i = 1) and
            // gives "07"; a null mainStr throws at Length.
            string mainStrCopy = mainStr;
            int ketaIntCounter = mainStr.Length;

            for (int i = ketaInt - 1; i >= ketaIntCounter; i--)
            {
                mainStrCopy = "0" + mainStrCopy;
            }

            return mainStrCopy;
        }

        /// <summary>
        /// 元号情報の作成
        /// </summary>
        /// <returns>元号情報</returns>
        public static List<regJpnEra> getRegJpnEras()
        {
            // Runs as the initialiser of regJpnEras, so it must not read regJpnEras itself. It
            // first reloads PROPERTIES_DATA_ALL from CodeMaster.properties as a side effect, then
            // takes the CWBA001 group. Those rows must be in ascending order of start date,
            // because each era's end date is taken from the row after it.
            List<regJpnEra> returnEras = new List<regJpnEra>();
            try
            {
                setPropertiesDataAll("CodeMaster.properties");
                List<codeProparties> jpnEras = getPropertiesKeySelectData(PROPERTIES_DATA_ALL, "CWBA001");

                for (int i = 0; i <= jpnEras.Count - 1; i++)
                {
                    regJpnEra jpnEra = new regJpnEra();
                    jpnEra.codeVlue = jpnEras[i].codeVlue;
                    jpnEra.codeName = jpnEras[i].codeName;
                    jpnEra.codeSinp1 = jpnEras[i].codeSinp1;
                    jpnEra.codeSinp2 = jpnEras[i].codeSinp2;

                    // The start date is kept in the row's sortNo1 to sortNo3 as year, month and
                    // day: 1990, 1 and 8 become "1990 1 8", then "1990/1/8", which
                    // Conversions.ToDate parses.
                    string wkDateStr = jpnEras[i].sortNo1 + " " + jpnEras[i].sortNo2 + " " + jpnEras[i].sortNo3;

                    jpnEra.startDate = Conversions.ToDate(Strings.Replace(wkDateStr, " ", "/", 1, -1, CompareMethod.Text));

                    if (i < jpnEras.Count - 1)
                    {
                        // 一つ先の元号がある場合は、その開始日の前日を終了日とする
                        wkDateStr = jpnEras[i + 1].sortNo1 + " " + jpnEras[i + 1].sortNo2 + " " + jpnEras[i + 1].sortNo3;

                        DateTime wkDate = Conversions.ToDate(Strings.Replace(wkDateStr, " ", "/", 1, -1, CompareMethod.Text));
                        // A next era starting 2020/5/1 gives this era an end date of 2020/4/30.
                        jpnEra.endDate = wkDate.AddDays(-1);
                    }
                    else
                    {
                        // 次の元号情報がない場合は今年から１年後の１２月３１日までとする
                        DateTime wkDate = DateTime.Today;
                        // The newest era gets an open end: a run during 2030 sets it to
                        // 2031/12/31.
                        wkDate = wkDate.AddYears(1);
                        jpnEra.endDate = DateAndTime.DateSerial(wkDate.Year, 12, 31);
                    }

                    // 適応条件の判定結果【0:遡り年数 / 1:年齢 / 2:データ送信締日の経過月数】
                    int[] wkCheckResults = {0, 0, 0, 0};

                    // 遡り年数前の年の1/1が元号の開始日より前であるか
                    DateTime compareDate = DateAndTime.Now;
                    // Flag 0 is set when 1 January of the year RetroactivityYear years back is
                    // earlier than the era start, i.e. the era begins inside the look-back window.
                    // With RetroactivityYear 5 and today in 2030 the cut-off is 2025/1/1, so an
                    // era starting 2026/3/1 gets 1.
                    compareDate = compareDate.AddYears((int)Math.Round(-1 * Conversions.ToDouble(CommInfo.RetroactivityYear)));
                    if ((DateTime.Compare(DateAndTime.DateSerial(compareDate.Year, 1, 1), jpnEra.startDate)) < 0)
                    {
                        wkCheckResults[0] = wkCheckResults[0] + 1;
                    }

                    // 年齢の上限年数前の年の1/1が元号の開始日より前であるか
                    compareDate = DateAndTime.Now;
                    // Flag 1 applies the same test with MaxAge years, so it is set for eras that
                    // start after 1 January of the year that many years ago.
                    compareDate = compareDate.AddYears((int)Math.Round(-1 * Conversions.ToDouble(CommInfo.MaxAge)));
                    if ((DateTime.Compare(DateAndTime.DateSerial(compareDate.Year, 1, 1), jpnEra.startDate)) < 0)
                    {
                        wkCheckResults[1] = wkCheckResults[1] + 1;
                    }

                    // データ送信締日の月数だけ遡った日付が元号の終了日より前であるか
                    compareDate = DateAndTime.Now;
                    // Flag 2 is set when now minus SubmissionDeadline months is still before the
                    // era's end date, so an era that ended before that point gets 0.
                    if ((DateTime.Compare(compareDate.AddMonths((int)Math.Round(-1 * Conversions.ToDouble(CommInfo.SubmissionDeadline))), jpnEra.endDate)) < 0)
                    {
                        wkCheckResults[2] = wkCheckResults[2] + 1;
                    }

                    // The flags overwrite the sort columns. getPropertiesDispSelectInfo drops
                    // entries whose chosen sort value is 0, so getCodeList2 with sortFlg "1", "2"
                    // or "3" returns only eras passing the matching test, and because sortNo4 is
                    // always 0, sortFlg "4" returns none.
                    jpnEra.sortNo1 = wkCheckResults[0];
                    jpnEra.sortNo2 = wkCheckResults[1];
                    jpnEra.sortNo3 = wkCheckResults[2];
                    jpnEra.sortNo4 = wkCheckResults[3];

                    returnEras.Add(jpnEra);

                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return returnEras;
        }

        /// <summary>
        /// 元号コードを元号略称に変換する
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string GetGengo(string s)
        {
            // Each era's code is replaced by its codeSinp2 anywhere in s, one era after another,
            // so every later replacement runs on the output of the earlier ones.
            for (int i = 0; i <= regJpnEras.Count - 1; i++)
            {
                s = s.Replace(regJpnEras[i].codeVlue, regJpnEras[i].codeSinp2);
            }

            return s;
        }

        /// <summary>
        /// 元号コードを漢字元号に変換する
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string GetJGengo(string s)
        {
            // Same substitution as GetGengo but to codeName: "5" returns the name of the era whose
            // codeVlue is "5", and text that holds no era code comes back unchanged.
            for (int i = 0; i <= regJpnEras.Count - 1; i++)
            {
                s = s.Replace(regJpnEras[i].codeVlue, regJpnEras[i].codeName);
            }

            return s;
        }

        /// <summary>
        /// 元号略称を元号コードに変換する
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string GetGengoCd(string s)
        {
            // Reverse of GetGengo: each codeSinp2 found in s becomes its code. GetSeireki and
            // getNengappiComboData also pass codes and digits through it, which come back
            // unchanged as long as no abbreviation appears in them.
            for (int i = 0; i <= regJpnEras.Count - 1; i++)
            {
                s = s.Replace(regJpnEras[i].codeSinp2, regJpnEras[i].codeVlue);
            }

            return s;
        }

        /// <summary>
        /// 漢字元号を元号コードに変換する
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string GetJGengoCd(string s)
        {
            // Reverse of GetJGengo, replacing each era's codeName with its code.
            for (int i = 0; i <= regJpnEras.Count - 1; i++)
            {
                s = s.Replace(regJpnEras[i].codeName, regJpnEras[i].codeVlue);
            }

            return s;
        }

        /// <summary>
        /// 和暦情報設定(2017/4/10～使用　）
        /// </summary>
        /// <param name="gengo">元号コード</param>
        /// <returns>対象和暦の開始終了年月日</returns>
        private static warekiStartEndDate setWarekiStEdData(string gengo)
        {
            // Searches regJpnEras from the last entry back for the exact code; the first match
            // fills the year as four digits and month and day padded to two, so a start of
            // 1990/1/8 gives "1990", "01", "08". When no era has that code every field of the
            // result stays null.
            warekiStartEndDate warekiDates = new warekiStartEndDate();

            for (int i = regJpnEras.Count - 1; i >= 0; i += -1)
            {
                if (Operators.CompareString(gengo, regJpnEras[i].codeVlue, false) == 0)
                {
                    warekiDates.warekiStartYear = regJpnEras[i].startDate.Year.ToString();
                    warekiDates.warekiStartMonth = ZERO_SUPRESS((regJpnEras[i].startDate.Month.ToString()), 2);
                    warekiDates.warekiStartDay = ZERO_SUPRESS((regJpnEras[i].startDate.Day.ToString()), 2);
                    warekiDates.warekiEndYear = regJpnEras[i].endDate.Year.ToString();
                    warekiDates.warekiEndMonth = ZERO_SUPRESS((regJpnEras[i].endDate.Month.ToString()), 2);
                    warekiDates.warekiEndDay = ZERO_SUPRESS((regJpnEras[i].endDate.Day.ToString()), 2);
                    break;
                }
            }
            return warekiDates;
        }

        /// <summary>
        /// 和暦開始終了日取得(2017/4/10～使用　）
        /// </summary>
        /// <param name="year">対象西暦年</param>
        /// <param name="month">対象月</param>
        /// <param name="startEndFlg">0：和暦開始日取得 / 1：和暦終了日取得</param>
        /// <returns>対象日（該当する和暦がない場合は01）</returns>
        public static string GetWarekisDay(int year, int month, int startEndFlg = 0)
        {
            // The loop builds era codes as the strings "1" up to regJpnEras.Count, newest first.
            // With flag 0 and year and month equal to an era's start year and month, the era's
            // start day is returned, so an era starting 1990/1/8 gives "08" for (1990, 1); flag 1
            // does the same against end dates. Any other month gives "01".
            string rtnDay;
            string startMonth = MONTH_START_AFTER;

            for (int i = regJpnEras.Count; i >= 1; i += -1)
            {
                var SetWarekiYearMonth = setWarekiStEdData(i.ToString());
                if (startEndFlg == 0 && (year == int.Parse(SetWarekiYearMonth.warekiStartYear)) && (month == int.Parse(SetWarekiYearMonth.warekiStartMonth)))
                {
                    rtnDay = SetWarekiYearMonth.warekiStartDay;
                    return rtnDay;
                }
                if (startEndFlg == 1 && (year == int.Parse(SetWarekiYearMonth.warekiEndYear)) && (month == int.Parse(SetWarekiYearMonth.warekiEndMonth)))
                {
                    rtnDay = SetWarekiYearMonth.warekiEndDay;
                    return rtnDay;
                }
            }
            rtnDay = startMonth;

            return rtnDay;
        }

        /// <summary>
        /// 和暦情報取得(2017/4/10～使用　）
        /// </summary>
        /// <param name="i_strYYMM">対象西暦年月</param>
        /// <param name="startEndFlg">0：和暦開始日基準 / 1：和暦終了日基準</param>
        /// <returns>元号コード＋和暦年月</returns>
        public static string GetWareki_CD(string i_strYYMM, int startEndFlg = 0)
        {
            // Expects at least six characters, yyyyMM. The day comes from GetWarekisDay, so in a
            // month where an era changes flag 0 dates it to the new era's first day and flag 1 to
            // the old era's last day; other months use day 1. The result is the era number
            // followed by two-digit era year and month, e.g. era 5, year 3, May gives "50305".
            int l_year = int.Parse(i_strYYMM.Substring(0, 4));
            int l_month = int.Parse(i_strYYMM.Substring(4, 2));
            DateTime l_Date = new DateTime(l_year, l_month, int.Parse(GetWarekisDay(l_year, l_month, startEndFlg)));
            DateTimeFormatInfo l_formatInfo = getFormatInfo();

            return l_formatInfo.GetEra(l_Date.ToString("gg", l_formatInfo)) + l_Date.ToString("yyMM", l_formatInfo);
        }

        /// <summary>
        /// 和暦情報取得(2017/4/10～使用　）
        /// </summary>
        /// <param name="i_strStatus">>対象和暦対象年月</param>
        public static string GetWareki_CD(nengappi_status i_strStatus) => GetWareki_CD(i_strStatus.year + i_strStatus.month, 0);

        /// <summary>
        /// 和暦開始終了日取得(2017/4/10～使用　）
        /// </summary>
        /// <param name="i_strYYMM">対象和暦対象年月</param>
        public static nengappi_status GetWareki_CD_YM_Status(string i_strYYMM)
        {
            // Splits the GYYMM result of GetWareki_CD into era (one character), year (two) and
            // month (two); day stays empty. The input is a Western yyyyMM string.
            string wareki_CD = GetWareki_CD(i_strYYMM, 0);
            string gengo = wareki_CD.Substring(0, 1);
            string year = wareki_CD.Substring(1, 2);
            string month = wareki_CD.Substring(3, 2);
            string day = "";
            return new nengappi_status() { gengo = gengo, year = year, month = month, day = day };
        }

        /// <summary>
        /// 和暦情報取得(2017/4/10～使用　）
        /// </summary>
        /// <param name="i_strYYMMDD">>対象和暦対象年月日</param>
        public static nengappi_status SetWareki_CD_YMD_Status(string i_strYYMMDD)
        {
            // Input is a seven-character GYYMMDD, e.g. "5030507" gives era "5", year "03", month
            // "05", day "07". Null or empty input is replaced by seven spaces so every field
            // becomes spaces instead of Substring throwing; other input shorter than seven
            // characters still throws.
            if (isEmpty(i_strYYMMDD))
            {
                i_strYYMMDD = "       ";
            }
            string gengo = i_strYYMMDD.Substring(0, 1);
            string year = i_strYYMMDD.Substring(1, 2);
            string month = i_strYYMMDD.Substring(3, 2);
            string day = i_strYYMMDD.Substring(5, 2);
            return new nengappi_status() { gengo = gengo, year = year, month = month, day = day };
        }

        /// <summary>
        /// 表示用漢字和暦を取得(2017/4/10～使用　）
        /// </summary>
        /// <param name="i_strYYMM"></param>
        /// <returns></returns>
        public static string GetWareki_JDISP(string i_strYYMM)
        {
            // Slashes are removed first, so "5/03/05" and "50305" are treated alike. Only a
            // five-character GYYMM is parsed; any other length leaves all three numbers at 0 and
            // yields GetJGengo("0") followed by " 0年0月". Numbers are not padded: "50305" becomes
            // the era name followed by " 3年5月".
            string s = i_strYYMM.Replace(@"/", "");

            int gengoNo = 0;
            int nensuu = 0;
            int tsuki = 0;

            int sLen = Strings.Len(s);

            if (sLen == 5)
            {
                gengoNo = Conversions.ToInteger(s.Substring(0, 1));
                nensuu = Conversions.ToInteger(s.Substring(1, 2));
                tsuki = Conversions.ToInteger(s.Substring(3, 2));
            }

            s = GetJGengo(Conversions.ToString(gengoNo)) + " " + nensuu.ToString() + "年" + tsuki.ToString() + "月";

            return s;
        }

        /// <summary>
        /// 表示用漢字和暦を取得(2017/4/10～使用　）
        /// </summary>
        /// <param name="i_strYYMM"></param>
        /// <returns></returns>
        public static string GetWareki_JDISP_S(string i_strYYMM)
        {
            string s = i_strYYMM.Replace(@"/", "");

            int gengoNo = 0;
            int nensuu = 0;
            int tsuki = 0;

            int sLen = Strings.Len(s);

            // Five characters are read as GYYMM; six are read as a Western yyyyMM and converted
            // through the JapaneseCalendar using the first day of that month, so a month in which
            // the era changes after day 1 is shown under the older era. Other lengths leave zeros.
            switch (sLen)
            {
                case 5:
                    gengoNo = Conversions.ToInteger(s.Substring(0, 1));
                    nensuu = Conversions.ToInteger(s.Substring(1, 2));
                    tsuki = Conversions.ToInteger(s.Substring(3, 2));
                    break;
                case 6:
                    DateTime make_date = new DateTime((Conversions.ToInteger(s.Substring(0, 4))), (Conversions.ToInteger(s.Substring(4, 2))), 1);

                    System.Globalization.JapaneseCalendar formatInfo = (System.Globalization.JapaneseCalendar)getFormatInfo().Calendar;
                    gengoNo = formatInfo.GetEra(make_date);
                    nensuu = formatInfo.GetYear(make_date);
                    tsuki = formatInfo.GetMonth(make_date);

                    break;
            }

            // Year and month below 10 get a leading space rather than a zero, keeping the width
            // fixed: year 3, month 5 gives " 3年 5月".
            string nensuu_ajust = nensuu < 10 ? " " + nensuu.ToString() : nensuu.ToString();
            string tsuki_ajust = tsuki < 10 ? " " + tsuki.ToString() : tsuki.ToString();

            s = GetJGengo(Conversions.ToString(gengoNo)) + " " + nensuu_ajust + "年" + tsuki_ajust + "月";

            return s;
        }

        /// <summary>
        /// 表示用漢字和暦を取得(2017/4/10～使用　）
        /// </summary>
        /// <param name="i_strYYMMDD"></param>
        /// <returns></returns>
        public static string GetWareki_JDISP_YMD_S(string i_strYYMMDD)
        {
            string s = i_strYYMMDD.Replace(@"/", "");

            int gengoNo = 0;
            int nensuu = 0;
            int tsuki = 0;
            int hinichi = 0;

            int sLen = Strings.Len(s);

            // Adds an eight-character yyyyMMdd case, which also reads the day of the month from
            // the calendar.
            switch (sLen)
            {
                case 5:
                    gengoNo = Conversions.ToInteger(s.Substring(0, 1));
                    nensuu = Conversions.ToInteger(s.Substring(1, 2));
                    tsuki = Conversions.ToInteger(s.Substring(3, 2));
                    break;
                case 6:
                    DateTime make_date = new DateTime((Conversions.ToInteger(s.Substring(0, 4))), (Conversions.ToInteger(s.Substring(4, 2))), 1);
                    System.Globalization.JapaneseCalendar formatInfo = (System.Globalization.JapaneseCalendar)getFormatInfo().Calendar;
                    gengoNo = formatInfo.GetEra(make_date);
                    nensuu = formatInfo.GetYear(make_date);
                    tsuki = formatInfo.GetMonth(make_date);
                    break;
                case 8:
                    DateTime make_full_date = new DateTime((Conversions.ToInteger(s.Substring(0, 4))), (Conversions.ToInteger(s.Substring(4, 2))), (Conversions.ToInteger(s.Substring(6, 2))));
                    System.Globalization.JapaneseCalendar formatInfo2 = (System.Globalization.JapaneseCalendar)getFormatInfo().Calendar;
                    gengoNo = formatInfo2.GetEra(make_full_date);
                    nensuu = formatInfo2.GetYear(make_full_date);
                    tsuki = formatInfo2.GetMonth(make_full_date);
                    hinichi = formatInfo2.GetDayOfMonth(make_full_date);
                    break;
            }

            string nensuu_ajust = nensuu < 10 ? " " + nensuu.ToString() : nensuu.ToString();
            string tsuki_ajust = tsuki < 10 ? " " + tsuki.ToString() : tsuki.ToString();
            string hinichi_ajust = hinichi < 10 ? " " + hinichi.ToString() : hinichi.ToString();

            s = GetJGengo(Conversions.ToString(gengoNo)) + " " + nensuu_ajust + "年" + tsuki_ajust + "月" + hinichi_ajust + "日";

            return s;
        }

        /// <summary>
        /// 和暦を月を２桁で文字列として返す
        /// </summary>
        /// <param name="i_strYYMM"></param>
        /// <returns></returns>
        public static string GetWareki_JDISP_Z(string i_strYYMM)
        {
            string s = i_strYYMM.Replace(@"/", "");

            int gengoNo = 0;
            int nensuu = 0;
            int tsuki = 0;

            int sLen = Strings.Len(s);

            if (sLen == 5)
            {
                gengoNo = Conversions.ToInteger(s.Substring(0, 1));
                nensuu = Conversions.ToInteger(s.Substring(1, 2));
                tsuki = Conversions.ToInteger(s.Substring(3, 2));
            }

            // Pads year and month with a leading zero instead of a space, so "50305" gives the era
            // name followed by " 03年05月".
            string nensuu_ajust = nensuu < 10 ? "0" + nensuu.ToString() : nensuu.ToString();
            string tsuki_ajust = tsuki < 10 ? "0" + tsuki.ToString() : tsuki.ToString();

            s = GetJGengo(Conversions.ToString(gengoNo)) + " " + nensuu_ajust + "年" + tsuki_ajust + "月";

            return s;
        }

        /// <summary>
        /// 表示用漢字和暦の全角処理を取得(2017/4/10～使用　）
        /// </summary>
        /// <param name="i_strYYMM"></param>
        /// <returns></returns>
        public static string GetWareki_JDISP_WIDE(string i_strYYMM)
        {
            // StrConv with VbStrConv.Wide turns the half-width digits and spaces produced by
            // GetWareki_JDISP into their full-width forms.
            return Strings.StrConv(GetWareki_JDISP(i_strYYMM), VbStrConv.Wide);
        }

        /// <summary>
        /// 表示用漢字和暦の全角処理を取得(2017/4/10～使用　）
        /// </summary>
        /// <param name="i_strYYMM"></param>
        /// <returns></returns>
        public static string GetWareki_JDISP_WIDE_S(string i_strYYMM)
        {
            // Same full-width conversion of GetWareki_JDISP_S, whose padding spaces also become
            // full-width.
            return Strings.StrConv(GetWareki_JDISP_S(i_strYYMM), VbStrConv.Wide);
        }

        /// <summary>
        /// 表示用漢字和暦の全角処理を取得(2017/4/10～使用　）
        /// </summary>
        /// <param name="i_strYYMM"></param>
        /// <returns></returns>
        public static string GetWareki_JDISP_WIDE_Z(string i_strYYMM)
        {
            return Strings.StrConv(GetWareki_JDISP_Z(i_strYYMM), VbStrConv.Wide);
        }

        /// <summary>
        /// 表示用和暦を取得(2017/4/10～使用　）
        /// </summary>
        /// <param name="i_strYYMM"></param>
        /// <returns></returns>
        public static string GetWareki_DISP(string i_strYYMM)
        {
            // Same parsing as GetWareki_JDISP, but the era is shown through GetGengo, i.e. as
            // codeSinp2, instead of codeName.
            string s = i_strYYMM.Replace(@"/", "");

            Int32 gengoNo = 0;
            Int32 nensuu = 0;
            Int32 tsuki = 0;

            Int32 sLen = Strings.Len(s);

            if (sLen == 5)
            {
                gengoNo = Conversions.ToInteger(s.Substring(0, 1));
                nensuu = Conversions.ToInteger(s.Substring(1, 2));
                tsuki = Conversions.ToInteger(s.Substring(3, 2));
            }

            s = GetGengo(Conversions.ToString(gengoNo)) + " " + nensuu.ToString() + @"年" + tsuki.ToString() + @"月";

            return s;
        }

        /// <summary>
        /// 和暦を西暦に変更(2017/4/10～使用　）
        /// </summary>
        /// <param name="i_strGYYMMDD"></param>
        /// <returns></returns>
        public static string GetSeireki_YMD(string i_strGYYMMDD)
        {
            // Input is GYYMMDD, slashes allowed; the first five characters become yyyyMM through
            // GetSeireki_YM and the two-digit day is appended as given, so "5030507" gives the
            // Western year of era 5 year 3, then "05", then "07".
            string strMake = i_strGYYMMDD.Replace(@"/", "");

            return GetSeireki_YM(strMake.Substring(0, 5)) + strMake.Substring(5, 2);
        }

        /// <summary>
        /// 和暦を西暦に変更(2017/4/10～使用　）
        /// </summary>
        /// <param name="i_strGYYMM"></param>
        /// <returns></returns>
        public static string GetSeireki_YM(string i_strGYYMM)
        {
            // The first three characters (era and two-digit year) go to GetSeireki and the
            // two-digit month is appended unchanged, giving yyyyMM.
            string strMake = i_strGYYMM.Replace(@"/", "");

            return GetSeireki(strMake.Substring(0, 3)) + strMake.Substring(3, 2);
        }

        /// <summary>
        /// 和暦年を西暦年に変更
        /// </summary>
        /// <param name="i_strGYY"></param>
        /// <returns></returns>
        public static string GetSeireki(string i_strGYY)
        {
            // The era character passes through GetGengoCd, so an abbreviation or a code is
            // accepted. The method asks the calendar for the last month of that era year and that
            // month's last day, builds the date and returns its Western year as a string.
            System.Globalization.JapaneseCalendar formatInfo = (System.Globalization.JapaneseCalendar)getFormatInfo().Calendar;
            string str = i_strGYY.Replace(@"/", "");

            // 元号文字を元号コードに変換
            string gengo = GetGengoCd(str.Substring(0, 1));
            int nengo = int.Parse(GetGengoCd(gengo));
            int seireki = int.Parse(str.Substring(1, 2));

            int seirekiMonth = formatInfo.GetMonthsInYear(seireki, nengo);
            int seirekiDay = formatInfo.GetDaysInMonth(seireki, seirekiMonth, nengo);

            return formatInfo.ToDateTime(seireki, seirekiMonth, seirekiDay, 0, 0, 0, 0, Conversions.ToInteger(gengo)).Year.ToString();
        }

        /// <summary>
        /// 和暦を西暦に変更(2017/4/10～使用　）
        /// </summary>
        /// <param name="nengappiStatus"></param>
        /// <returns></returns>
        public static string GetSeireki_YMD(nengappi_status nengappiStatus)
        {
            // The struct's day is appended as given, so it must already be two digits for a
            // yyyyMMdd result; the same holds for month in GetSeireki_YM below.
            return GetSeireki_YM(nengappiStatus) + nengappiStatus.day;
        }

        /// <summary>
        /// 和暦を西暦に変更(2017/4/10～使用　）
        /// </summary>
        /// <param name="nengappiStatus"></param>
        /// <returns></returns>
        public static string GetSeireki_YM(nengappi_status nengappiStatus)
        {
            return GetSeireki(nengappiStatus) + nengappiStatus.month;
        }

        /// <summary>
        /// 和暦年を西暦年に変更
        /// </summary>
        /// <param name="nengappiStatus"></param>
        /// <returns></returns>
        public static string GetSeireki(nengappi_status nengappiStatus)
        {
            // Same conversion as the string overload, using the struct's gengo (code or
            // abbreviation, through GetGengoCd) and its numeric year.
            System.Globalization.JapaneseCalendar formatInfo = (System.Globalization.JapaneseCalendar)getFormatInfo().Calendar;

            int gengo = int.Parse(GetGengoCd(nengappiStatus.gengo));
            int wareki = int.Parse(nengappiStatus.year);

            int seirekiMonth = formatInfo.GetMonthsInYear(wareki, gengo);
            int seirekiDay = formatInfo.GetDaysInMonth(wareki, seirekiMonth, gengo);

            return formatInfo.ToDateTime(wareki, seirekiMonth, seirekiDay, 0, 0, 0, 0, gengo).Year.ToString();
        }

        /// <summary>
        /// 和暦を西暦[年月日]に変更(2017/4/10～使用　）
        /// </summary>
        /// <param name="i_strYYMMDD"></param>
        /// <returns></returns>
        public static string GetSeireki_JDISP_YMD(string i_strYYMMDD)
        {
            // Takes GYYMM from the first five characters and the day from the next two, without
            // removing slashes, and prints the Western date as "yyyy年M月D日" with no zero padding,
            // so day "07" becomes "7日".
            string get = i_strYYMMDD.Substring(0, 5);
            int day = int.Parse(i_strYYMMDD.Substring(5, 2));

            return GetSeireki_JDISP(get) + day.ToString() + @"日";
        }

        /// <summary>
        /// 西暦に変更(2017/4/10～使用　）
        /// </summary>
        /// <param name="i_strYYMM"></param>
        /// <returns></returns>
        public static string GetSeireki_JDISP(string i_strYYMM)
        {
            // Converts through GetSeireki_YM and re-parses the yyyyMM, so the month loses its
            // leading zero: "05" prints as "5月".
            string get = GetSeireki_YM(i_strYYMM);

            int year = int.Parse(get.Substring(0, 4));
            int month = int.Parse(get.Substring(4, 2));

            return year.ToString() + @"年" + month.ToString() + @"月";
        }

        /// <summary>
        /// 西暦に変更(2017/4/10～使用　）
        /// </summary>
        /// <param name="nengappiStatus"></param>
        /// <returns></returns>
        public static string GetSeireki_JDISP_YMD(nengappi_status nengappiStatus)
        {
            // The day must be numeric; int.Parse drops its leading zero before "日" is added.
            int day = int.Parse(nengappiStatus.day);

            return GetSeireki_JDISP(nengappiStatus) + day.ToString() + @"日";
        }

        /// <summary>
        /// 西暦に変更(2017/4/10～使用　）
        /// </summary>
        /// <param name="nengappiStatus"></param>
        /// <returns></returns>
        public static string GetSeireki_JDISP(nengappi_status nengappiStatus)
        {
            string get = GetSeireki_YM(nengappiStatus);

            int year = int.Parse(get.Substring(0, 4));
            int month = int.Parse(get.Substring(4, 2));

            return year.ToString() + @"年" + month.ToString() + @"月";
        }

        #region 外部コール可能関数一覧（共通関数）

        /// <summary>
        /// 年齢計算
        /// </summary>
        /// <param name="sBirthday"></param>
        /// <param name="sDate"></param>
        /// <returns></returns>
        public static int calcAge(string sBirthday, string sDate)
        {
            // Both strings must be exactly eight characters, yyyyMMdd; otherwise the result is 0.
            // The age is the year difference less one while the birthday has not come in the
            // target year: born 20000315, on 20100314 the months match and 15 > 14, so 10 - 1 = 9;
            // on 20100315 it is 10. A birthday on 29 February counts as reached only from 1 March
            // in other years.
            int rtnAge = 0;

            try
            {
                if (((sBirthday.Length) == 8) & ((sDate.Length) == 8))
                {
                    int iBirthYear = int.Parse(sBirthday.Substring(0, 4));
                    int iBirthMonth = int.Parse(sBirthday.Substring(4, 2));
                    int iBirthDay = int.Parse(sBirthday.Substring(6));

                    int iTargetYear = int.Parse(sDate.Substring(0, 4));
                    int iTargetMonth = int.Parse(sDate.Substring(4, 2));
                    int iTargetDay = int.Parse(sDate.Substring(6));

                    int iAdjData = 0;

                    if (((iBirthMonth > iTargetMonth) | (((iBirthMonth == iTargetMonth) & (iBirthDay > iTargetDay)))))
                    {
                        iAdjData = 1;
                    }

                    rtnAge = iTargetYear - iBirthYear - iAdjData;
                }
            }
            catch (Exception ex)
            {
                rtnAge = Conversions.ToInteger("");
            }

            return rtnAge;
        }

        /// <summary>
        /// 誕生日から指定年齢になるときの年月日を取得
        /// </summary>
        /// <param name="sBirthday">yyyyMMdd</param>
        /// <param name="sAge"></param>
        /// <returns></returns>
        public static string getAgeComeDate(string sBirthday, string sAge)
        {
            // Adds the age to the birth year and keeps month and day, so 19900115 and "30" give
            // "20200115"; month and day are copied without a calendar check. A birthday of any
            // other length, or any parse failure, gives "".
            string sRtn = "";

            try
            {
                if ((sBirthday.Length) == 8)
                {
                    int iBirthYear = int.Parse(sBirthday.Substring(0, 4));
                    int iBirthMonth = int.Parse(sBirthday.Substring(4, 2));
                    int iBirthDay = int.Parse(sBirthday.Substring(6));

                    int iWillAge = int.Parse(sAge);

                    sRtn = Conversions.ToString(iBirthYear + iWillAge) + ZERO_SUPRESS(Conversions.ToString(iBirthMonth), 2) + ZERO_SUPRESS(Conversions.ToString(iBirthDay), 2);
                }
            }
            catch (Exception ex)
            {
                sRtn = "";
            }

            return sRtn;
        }

        /// <summary>
        /// 空白チェック
        /// </summary>
        /// <param name="checkValue"></param>
        /// <returns></returns>
        public static bool isEmpty(object checkValue)
        {
            // True for null, DBNull and a string of length zero; everything else is false,
            // including a string of spaces, an empty List and any struct. That is why the
            // getCombo* methods, which pass a list, take their empty branch only for null.
            bool rtnFlg;

            if ((Information.IsDBNull(RuntimeHelpers.GetObjectValue(checkValue)) | (Information.IsNothing(RuntimeHelpers.GetObjectValue(checkValue)))))
            {
                rtnFlg = true;
            }
            else if ((checkValue is string) && ((NewLateBinding.LateGet(checkValue, null, "Length", new object[] { }, null, null, null) as IComparable).CompareTo(0) == 0))
            {
                rtnFlg = true;
            }
            else
            {
                rtnFlg = false;
            }

            return rtnFlg;
        }

        /// <summary>
        /// 空白またはゼロだったらTrueで返す
        /// </summary>
        /// <returns></returns>
        public static bool isEmptyAndZero(object checkValue)
        {
            // Adds two cases to isEmpty: the exact string "0" and a boxed int equal to 0. "00", "
            // 0", a long or a decimal zero all return false.
            bool rtnFlg;

            if (isEmpty(RuntimeHelpers.GetObjectValue(checkValue)))
            {
                rtnFlg = true;
            }
            else
            {
                if ((checkValue is string))
                {
                    if (((string)checkValue).Equals("0"))
                    {
                        rtnFlg = true;
                        return rtnFlg;
                    }
                }
                else if ((checkValue is int) && Operators.ConditionalCompareObjectEqual(checkValue, 0, false))
                {
                    rtnFlg = true;
                    return rtnFlg;
                }

                rtnFlg = false;
            }

            return rtnFlg;
        }


        /// <summary>
        /// 和暦を独自和暦で表記(2017/4/10～使用　）
        /// </summary>
        /// <param name="warekiYMD"></param>
        /// <returns></returns>
        public static string GetDISP_GYYMMDD(string warekiYMD)
        {
            string rtnDate;

            try
            {
                // Expects GYYMMDD without slashes. Each part is converted to an integer and back
                // so leading zeros go, then values below 10 get a leading space: "5030507" gives
                // the era name, a space and " 3年 5月 7日". Input that is too short or not numeric
                // returns "".
                string inputGengo = warekiYMD.Substring(0, 1);
                string inputYear = warekiYMD.Substring(1, 2);
                string inputMonth = warekiYMD.Substring(3, 2);
                string inputDay = warekiYMD.Substring(5, 2);

                nengappi_status nengappiData = new nengappi_status() { gengo = inputGengo, year = inputYear, month = inputMonth, day = inputDay };

                inputGengo = Conversions.ToString(Conversions.ToInteger(nengappiData.gengo));
                inputYear = Conversions.ToInteger(nengappiData.year).ToString();
                inputMonth = Conversions.ToInteger(nengappiData.month).ToString();
                inputDay = Conversions.ToInteger(nengappiData.day).ToString();

                // 表示用和暦
                string yearStrAjust = Conversions.ToDouble(inputYear) < 10d ? " " + inputYear : inputYear;
                string monthStrAjust = Conversions.ToDouble(inputMonth) < 10d ? " " + inputMonth : inputMonth;
                string dayStrAjust = Conversions.ToDouble(inputDay) < 10d ? " " + inputDay : inputDay;

                rtnDate = GetJGengo(inputGengo) + " " + yearStrAjust + "年" + monthStrAjust + "月" + dayStrAjust + "日";
            }
            catch (Exception ex)
            {
                rtnDate = "";
            }
            return rtnDate;
        }

        /// <summary>
        /// 和暦を独自和暦で表記(2017/4/10～使用　）
        /// </summary>
        /// <param name="warekiYM"></param>
        /// <returns></returns>
        public static string GetDISP_GYYMM(string warekiYM)
        {
            string rtnDate;

            try
            {
                // Same as GetDISP_GYYMMDD for a five-character GYYMM, ending at "月": "50305" gives
                // the era name, a space and " 3年 5月".
                string inputGengo = warekiYM.Substring(0, 1);
                string inputYear = warekiYM.Substring(1, 2);
                string inputMonth = warekiYM.Substring(3, 2);

                nengappi_status l_StrStatus = new nengappi_status() { gengo = inputGengo, year = inputYear, month = inputMonth, day = Conversions.ToString(1) };

                // 表示用和暦
                inputGengo = Conversions.ToString(Conversions.ToInteger(l_StrStatus.gengo));
                inputYear = Conversions.ToInteger(l_StrStatus.year).ToString();
                inputMonth = Conversions.ToInteger(l_StrStatus.month).ToString();
                string yearStrAjust = Conversions.ToDouble(inputYear) < 10d ? " " + inputYear : inputYear;
                string monthStrAjust = Conversions.ToDouble(inputMonth) < 10d ? " " + inputMonth : inputMonth;
                rtnDate = GetJGengo(inputGengo) + " " + yearStrAjust + "年" + monthStrAjust + "月";
            }
            catch (Exception ex)
            {
                rtnDate = "";
            }

            return rtnDate;
        }

        /// <summary>
        /// システム日付yyyy-MM-ddを取得する
        /// </summary>
        /// <returns>システム日付yyyy-MM-dd</returns>
        public static string GetSysDate()
        {
            // These helpers read DateAndTime.DateString; GetSysYear, GetSysMonth and GetSysDay cut
            // fixed positions 0-3, 5-6 and 8-9 from it, so they rely on that string's layout.
            return DateAndTime.DateString;
        }

        /// <summary>
        /// システム日付yyyyMMddを取得する
        /// </summary>
        /// <returns>システム日付yyyyMMdd</returns>
        public static string GetSysDate_yyyyMMdd()
        {
            return DateAndTime.DateString.Replace("-", "");
        }

        /// <summary>
        /// システム年yyyyを取得する
        /// </summary>
        /// <returns>システム年yyyy</returns>
        public static string GetSysYear()
        {
            return DateAndTime.DateString.Substring(0, 4);
        }

        /// <summary>
        /// システム月MMを取得する
        /// </summary>
        /// <returns>システム月MM</returns>
        public static string GetSysMonth()
        {
            return DateAndTime.DateString.Substring(5, 2);
        }

        /// <summary>
        /// システム日ddを取得する
        /// </summary>
        /// <returns>システム日dd</returns>
        public static string GetSysDay()
        {
            return DateAndTime.DateString.Substring(8, 2);
        }

        /// <summary>
        /// VB6版MidBと同じく、バイト数でカウントする
        /// </summary>
        /// <param name="str">対象文字列</param>
        /// <param name="Start">開始位置（1開始）</param>
        /// <param name="Length">バイト数（省略の場合は全文字列）</param>
        /// <returns>対象文字列</returns>
        public static string MidB(string str, int Start, int Length = 0)
        {
            // Works on Shift-JIS bytes: Start is 1-based and Length counts bytes. Length 0, or
            // more than the bytes left from Start, takes the rest: "abcde" with Start 2 and Length
            // 0 takes 4 bytes, "bcde". An empty string returns "" at once.
            string rtnStr;

            if (Operators.CompareString(str, "", false) == 0)
            {
                rtnStr = "";
            }
            else
            {
                int iOneMax = Encoding.GetEncoding("Shift-Jis").GetByteCount(str) - Start + 1;
                int iMin;
                if ((Length == 0) || Length > iOneMax)
                {
                    Length = iOneMax;
                }
                Encoding enc = Encoding.GetEncoding("Shift-Jis");
                byte[] bytes = (byte[])Array.CreateInstance(typeof(byte), Length);
                Array.Copy(enc.GetBytes(str), Start - 1, bytes, 0, Length);

                string buf = enc.GetString(bytes);

                iMin = Encoding.GetEncoding("Shift-Jis").GetByteCount(buf);

                // When the cut bytes decode to text that re-encodes to exactly one byte more than
                // Length, the last character is dropped so the returned text stays within the
                // requested byte count.
                if (Length == (iMin - 1))
                {
                    rtnStr = buf.Substring(0, (buf.Length - 1));
                }
                else
                {
                    rtnStr = buf;
                }

            }

            return rtnStr;
        }

        /// <summary>
        /// Controlオブジェクトにて指定したフォームの入力チェックで使用するTextBoxを空白に変更する。
        /// </summary>
        /// <param name="form"></param>
        public static void ClearInputControl(Control form)
        {
            // Only controls inside GroupBoxes placed directly on form are visited; controls on the
            // form itself, or inside panels or group boxes nested deeper, are left as they are.
            Control control = new Control();

            var targetControls = form.Controls;
            for (int i = 0; i <= form.Controls.Count - 1; i++)
            {
                if (targetControls[i] is GroupBox)
                {
                    var groupBoxControl = ((GroupBox)targetControls[i]).Controls;
                    for (int groupControlCounter = 0; groupControlCounter <= groupBoxControl.Count - 1; groupControlCounter++)
                    {
                        control = groupBoxControl[groupControlCounter];
                        // The two numeric text box types are tested before the generic branch, so
                        // a match clears both Text and Value whether or not the control is
                        // enabled.
                        if (control is UserTextBox_NumOnly)
                        {
                            UserTextBox_NumOnly numBox = (UserTextBox_NumOnly)control;
                            numBox.Text = "";
                            numBox.Value = "";
                        }
                        else if (control is UserTextBox_NumOnly_ForZero)
                        {
                            UserTextBox_NumOnly_ForZero numBox = (UserTextBox_NumOnly_ForZero)control;
                            numBox.Text = "";
                            numBox.Value = "";
                        }
                        else if ((control is TextBox | control is ComboBox | control is RichTextBox) && Operators.CompareString(control.Text, "", false) != 0 && (control.Enabled))
                        {
                            // Reached only for an enabled TextBox, ComboBox or RichTextBox that
                            // holds text; disabled ones keep their text, while a CheckBox below is
                            // unchecked regardless of Enabled.
                            control.Text = "";
                        }
                        else if (control is CheckBox)
                        {
                            ((CheckBox)control).Checked = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 和暦年月を文字列に変換(Label用）
        /// </summary>
        /// <param name="strNengetu"></param>
        /// <param name="lblGengo"></param>
        /// <param name="lblNen"></param>
        /// <param name="lblTuki"></param>
        public static void SetLabelNengetu(string strNengetu, ref Label lblGengo, ref Label lblNen, ref Label lblTuki)
        {
            // strNengetu is a Western yyyyMM; GetWareki_CD turns it into GYYMM, and the labels get
            // the era name and the year and month without leading zeros through Conversion.Val, so
            // "50305" gives "3" and "5". An empty string leaves all three labels unchanged.
            string sNengetuwa = "";

            if (Operators.CompareString(strNengetu, "", false) != 0)
            {
                sNengetuwa = GetWareki_CD(strNengetu);

                lblGengo.Text = GetJGengo(Strings.Mid(sNengetuwa, 1, 1));
                lblNen.Text = Conversions.ToString(Conversion.Val(Strings.Mid(sNengetuwa, 2, 2)));
                lblTuki.Text = Conversions.ToString(Conversion.Val(Strings.Mid(sNengetuwa, 4, 2)));
            }
        }

        /// <summary>
        /// デフォルトバックカラーを設定するメソッド
        /// </summary>
        /// <param name="form"></param>
        public static void setDefaultColor(Control form)
        {
            form.BackColor = System.Drawing.Color.White;
        }

        /// <summary>
        /// プロバティから取得したコードリストに対してコンボボックスTextフィールドを作成する
        /// </summary>
        /// <param name="codeData"></param>
        /// <param name="brankFlg"></param>
        /// <returns></returns>
        private static DataView getComboDataTable(List<codeProparties> codeData, bool brankFlg)
        {
            // A null list yields one empty row with SortNo 0; an empty, non-null list yields no
            // code rows, only the optional blank row. With brankFlg the blank row gets SortNo -1
            // so it sorts first. Each code row uses codeVlue, codeName and sortNo1. Any exception
            // returns an empty DataView with no table.
            DataView sortedComboData;
            DataTable comboTable = getComboDataTable();
            DataView dataView = new DataView();

            try
            {
                if (isEmpty(codeData))
                {
                    comboTable.Rows.Add(getComboRowData(comboTable, "", "", 0));
                }
                else
                {
                    if (brankFlg)
                    {
                        comboTable.Rows.Add(getComboRowData(comboTable, "", "", -1));
                    }
                    for (int i = 0; i <= codeData.Count - 1; i++)
                    {
                        comboTable.Rows.Add(getComboRowData(comboTable, codeData[i].codeVlue, codeData[i].codeName, codeData[i].sortNo1));
                    }
                }
                dataView = new DataView(comboTable);
                dataView.Sort = COLUM_SORT_NO;
            }
            catch (Exception ex)
            {
                sortedComboData = new DataView();
                return sortedComboData;
            }

            sortedComboData = dataView;

            return sortedComboData;
        }

        /// <summary>
        /// プロバティから取得したコードリストに対してコンボボックスTextフィールドを作成する(Selection用）
        /// </summary>
        /// <param name="codeData"></param>
        /// <param name="brankFlg"></param>
        /// <returns></returns>
        private static DataView getComboSelectionDataTable(List<combo_statues> codeData, bool brankFlg)
        {
            DataView sortedComboData;
            DataTable comboTable = getComboDataTable();
            DataView dataView = new DataView();

            try
            {
                if (isEmpty(codeData))
                {
                    comboTable.Rows.Add(getComboRowData(comboTable, "", "", 0));
                }
                else
                {
                    if (brankFlg)
                    {
                        comboTable.Rows.Add(getComboRowData(comboTable, "", "", -1));
                    }
                    for (int i = 0; i <= codeData.Count - 1; i++)
                    {
                        // cmbSortNo is a string and is converted to int here; a value that does
                        // not convert throws, and the catch below then returns an empty DataView
                        // rather than a partial list.
                        comboTable.Rows.Add(getComboRowData(comboTable, codeData[i].cmbValue, codeData[i].cmbText, Conversions.ToInteger(codeData[i].cmbSortNo)));
                    }
                }
                dataView = new DataView(comboTable);
                dataView.Sort = COLUM_SORT_NO;
            }
            catch (Exception ex)
            {
                sortedComboData = new DataView();
                return sortedComboData;
            }

            sortedComboData = dataView;

            return sortedComboData;
        }

        /// <summary>
        /// コンボボックスに表示するデータテーブルデータを作成する（コンボボックス用使用）
        /// </summary>
        /// <param name="dtable"></param>
        /// <param name="sValue"></param>
        /// <param name="sText"></param>
        /// <returns></returns>
        private static DataRow getComboRowData(DataTable dtable, string sValue, string sText, int sSortNo)
        {
            // Creates a row with the table's schema but does not add it; callers add it with
            // Rows.Add.
            DataRow dr = dtable.NewRow();

            dr[COLUM_VALUE] = sValue;
            dr[COLUM_TEXT] = sText;
            dr[COLUM_SORT_NO] = sSortNo;

            return dr;
        }

        /// <summary>
        /// コンボボックスに表示するデータテーブルを作成する（コンボボックス用使用）
        /// </summary>
        /// <returns></returns>
        private static DataTable getComboDataTable()
        {
            // SortNo is typed int so sorting is numeric: 10 sorts after 9, not after 1.
            return new DataTable()
            {
                Columns =
                {
                   { COLUM_VALUE,typeof(string) },
                   { COLUM_TEXT, typeof(string)},
                   { COLUM_SORT_NO,typeof(int)},
                }
            };
        }

        /// <summary>
        /// Codeから取得したコードリストをコンボボックスにセットする
        /// </summary>
        /// <param name="comboBox"></param>
        /// <param name="codeData"></param>
        /// <param name="brankFlg"></param>
        /// <returns></returns>
        public static void setComboBoxData(ComboBox comboBox, List<codeProparties> codeData, bool brankFlg = false, string deraultValue = "")
        {
            // DataSource is assigned before ValueMember and DisplayMember, and the default is
            // applied last so it is looked up among the bound rows. An empty default leaves
            // whatever selection binding produced.
            comboBox.Refresh();
            comboBox.DataSource = getComboDataTable(codeData, brankFlg);
            comboBox.ValueMember = COLUM_VALUE;
            comboBox.DisplayMember = COLUM_TEXT;

            if (!isEmpty(deraultValue))
            {
                comboBox.SelectedValue = deraultValue;
            }
        }

        /// <summary>
        /// Selection.csvから取得したコードリストをコンボボックスにセットする
        /// </summary>
        /// <param name="comboBox"></param>
        /// <param name="codeData"></param>
        /// <param name="brankFlg"></param>
        /// <returns></returns>
        public static void setComboBoxSelectionData(ComboBox comboBox, List<combo_statues> codeData, bool brankFlg, string deraultValue = "")
        {
            // Same steps as setComboBoxData, for combo_statues rows.
            comboBox.Refresh();
            comboBox.DataSource = getComboSelectionDataTable(codeData, brankFlg);
            comboBox.ValueMember = COLUM_VALUE;
            comboBox.DisplayMember = COLUM_TEXT;

            if (!isEmpty(deraultValue))
            {
                comboBox.SelectedValue = deraultValue;
            }
        }

        /// <summary>
        /// 和暦年月をコンボボックスにセットする
        /// </summary>
        /// <param name="defaultFlg">規定値を選ばせるかどうかのフラグ</param>
        /// <param name="comboBox">セット先</param>
        /// <param name="nengappiData">規定値の年月日</param>
        /// <param name="defaultValue">規定値</param>
        /// <param name="brankFlg">空値の有無</param>
        /// <returns></returns>
        public static void setComboBoxNengappiData(string defaultFlg, ComboBox comboBox, nengappi_status nengappiData, string defaultValue, bool brankFlg = false)
        {
            // defaultFlg is a string read by Conversions.ToBoolean, so "True", "False" or a number
            // are accepted. When false, the blank value "" is selected, which exists only if
            // brankFlg added the blank row. If no row matched, SelectedIndex is -1 and the last
            // line moves the selection to the first item.
            comboBox.Refresh();
            comboBox.DataSource = getNengappiComboData(nengappiData, brankFlg);
            comboBox.ValueMember = COLUM_VALUE;
            comboBox.DisplayMember = COLUM_TEXT;

            if (!Conversions.ToBoolean(defaultFlg))
            {
                comboBox.SelectedValue = "";
            }
            else
            {
                comboBox.SelectedValue = defaultValue;
            }
            comboBox.SelectedIndex = Conversions.ToInteger(Interaction.IIf((comboBox.SelectedIndex < 0), 0, comboBox.SelectedIndex));
        }

        /// <summary>
        /// 医療期間の年月を作ら基準月のコンボボックスにセットする
        /// </summary>
        /// <param name="comboBox"></param>
        /// <param name="nengappiData"></param>
        /// <param name="defaultFlg"></param>
        public static void setComboBoxKijyunMonthData(ComboBox comboBox, nengappi_status nengappiData, string defaultFlg) => setComboBoxNengappiData(defaultFlg, comboBox, nengappiData, getAdjustmentMonth(""), true);


        /// <summary>
        /// レセプト作成月（2017/4/10～使用）をコンボボックスにセットする
        /// </summary>
        /// <param name="comboBox"></param>
        /// <param name="nengappiData"></param>
        /// <param name="seikyuDay"></param>
        public static void setComboBoxSinryoMonthData(ComboBox comboBox, nengappi_status nengappiData, string seikyuDay)
        {
            // The default month is one less than seikyuDay, padded to two digits: "05" gives "04",
            // and "01" gives "00", which getAdjustmentMonth turns into "12". The list has no blank
            // row and the default is always applied.
            string defaultValue = ZERO_SUPRESS(((int.Parse(seikyuDay)) - 1).ToString(), 2);
            setComboBoxNengappiData(Conversions.ToString(true), comboBox, nengappiData, getAdjustmentMonth(defaultValue), false);
        }

        /// <summary>
        /// 現在の元号を基準元号のコンボボックスにセットする
        /// </summary>
        /// <param name="comboBox"></param>
        /// <param name="brank"></param>
        public static void setComboBoxKijyunGengoData(ComboBox comboBox, bool brank = false)
        {
            // Uses the era of the current date as both minimum and maximum; the selection is then
            // set inside setComboBoxGengoData from getDefaultYear2.
            System.Globalization.JapaneseCalendar formatInfo = (System.Globalization.JapaneseCalendar)getFormatInfo().Calendar;
            string era = formatInfo.GetEra(DateAndTime.Now).ToString();
            setComboBoxGengoData(comboBox, era, era, brank);
        }

        /// <summary>
        /// 元号のセットを行う
        /// </summary>
        /// <param name="comboBox"></param>
        /// <param name="minGengo"></param>
        /// <param name="maxGengo"></param>
        /// <param name="brank"></param>
        public static void setComboBoxGengoData(ComboBox comboBox, string minGengo, string maxGengo, bool brank = false)
        {
            // With brank the list holds every era code from minGengo to maxGengo after a blank
            // row; without it the list comes from getGengoComboData, which derives the eras from
            // the calendar years around today.
            comboBox.Refresh();
            if (brank)
            {
                comboBox.DataSource = getGengoComboDataBrank(minGengo, maxGengo);
            }
            else
            {
                comboBox.DataSource = getGengoComboData(minGengo, maxGengo);
            }
            comboBox.ValueMember = COLUM_VALUE;
            comboBox.DisplayMember = COLUM_TEXT;

            // getDefaultYear2 returns "0" except in the one case it checks; for "0" the selection
            // falls back to minGengo.
            string defaultValue = getDefaultYear2();

            if (Operators.CompareString(defaultValue, "0", false) != 0)
            {
                comboBox.SelectedValue = defaultValue;
            }
            else
            {
                comboBox.SelectedValue = minGengo;
            }
        }

        /// <summary>
        /// 元号のセットを行う
        /// </summary>
        /// <param name="comboBox"></param>
        /// <param name="minGengo"></param>
        /// <param name="maxGengo"></param>
        /// <param name="defaultValue"></param>
        public static void setComboBoxGengoData(ComboBox comboBox, string minGengo, string maxGengo, string defaultValue)
        {
            // Builds the list without a blank row, then sets SelectedValue to the current date's
            // era code passed through GetJGengo.
            System.Globalization.JapaneseCalendar formatInfo = (System.Globalization.JapaneseCalendar)getFormatInfo().Calendar;
            setComboBoxGengoData(comboBox, minGengo, maxGengo, false);
            comboBox.SelectedValue = GetJGengo((Conversions.ToString(formatInfo.GetEra(DateAndTime.Now))));
        }

        /// <summary>
        /// 医療期間の年月を作り基準年（和暦情報設定(2017/3/1～使用　)）のコンボボックスにセットする
        /// </summary>
        /// <param name="comboBox">セット先</param>
        /// <param name="kijyunZouGen">対象の元号</param>
        public static void setComboBoxKijyunNenData(ComboBox comboBox, int kijyunZouGen = 0)
        {
            // The default is the two-digit era year from getDefaultYear, e.g. "05". Row Text is
            // padded with spaces to two characters, so the default is converted to " 5" and
            // searched with FindStringExact; it is selected only if such a row exists.
            comboBox.Refresh();
            comboBox.DataSource = getKijyunNenComboData(kijyunZouGen);
            comboBox.ValueMember = COLUM_VALUE;
            comboBox.DisplayMember = COLUM_TEXT;

            string defaultValue = getDefaultYear();

            string displayDefaultValue = Conversions.ToString(Conversions.ToInteger(defaultValue));
            displayDefaultValue = displayDefaultValue.PadLeft(2, ' ');

            if (comboBox.FindStringExact(displayDefaultValue) != -1)
            {
                comboBox.SelectedValue = defaultValue;
            }

        }

        /// <summary>
        /// レセプト作成年（2017/4/10～使用）のコンボボックスにセットする
        /// </summary>
        /// <param name="comboBox">セット先</param>
        /// <param name="seikyuMonth">データセット月</param>
        /// <param name="seikyuYear">レセ年デフォルト値（無記入推奨）</param>
        ///<returns></returns>
        public static void setComboBoxShinryoNenData(ComboBox comboBox, string seikyuMonth, string seikyuYear = "")
        {
            // The year default is seikyuYear or, when empty, getDefaultYear. seikyuMonth minus one
            // decides the shift: "01" gives "00" and the year drops by one ("05" to "04"); "14"
            // gives "13" and raises it by one. The computed year is set after the list is rebuilt,
            // overriding the selection made inside setComboBoxKijyunNenData.
            string defaultValue;
            if (isEmpty(seikyuYear))
            {
                defaultValue = getDefaultYear();
            }
            else
            {
                defaultValue = seikyuYear;
            }

            var defSeikyuMonth = ZERO_SUPRESS((int.Parse(seikyuMonth) - 1).ToString(), 2);
            int monthIsOut = 0;
            if (defSeikyuMonth.Equals(MONTH_END_BEFORE))
            {
                monthIsOut = -1;
                defaultValue = ZERO_SUPRESS((int.Parse(defaultValue) + monthIsOut).ToString(), 2);
            }
            else if (defSeikyuMonth.Equals(MONTH_START_BEFORE))
            {
                monthIsOut = 1;
                defaultValue = ZERO_SUPRESS((int.Parse(defaultValue) + monthIsOut).ToString(), 2);
            }
            setComboBoxKijyunNenData(comboBox, monthIsOut);
            comboBox.SelectedValue = defaultValue;
        }

        /// <summary>
        /// 和暦年月日のコンボボックスにセットするデータを作る
        /// </summary>
        /// <param name="nengappiData">規定値の年月日</param>
        /// <param name="brankFlg">空値の有無</param>
        /// <returns></returns>
        private static DataView getNengappiComboData(nengappi_status nengappiData, bool brankFlg = false)
        {
            // Builds day, month or era-year choices depending on which parts of nengappiData are
            // filled. Each part passes through GetGengoCd, and month must be two digits because it
            // is compared as a string with the zero-padded era start and end months. The chosen
            // era's bounds come from setWarekiStEdData before the cases are tested.
            DataView rtnView;

            System.Globalization.JapaneseCalendar formatInfo = (System.Globalization.JapaneseCalendar)getFormatInfo().Calendar;
            DataTable comboTable = getComboDataTable();

            string minYear = "0";
            string minMonth = "0";
            string minDay = "0";

            string maxYear = "0";
            string maxMonth = "0";
            string maxDay = "0";

            string gengo = "0";
            string year = "0";
            string month = "0";

            string maxEndDay = "0";

            string startMonth = MONTH_START_AFTER;

            if (!isEmpty(nengappiData.gengo))
            {
                gengo = GetGengoCd(nengappiData.gengo);
            }
            if (!isEmpty(nengappiData.year))
            {
                year = GetGengoCd(nengappiData.year);
            }
            if (!isEmpty(nengappiData.month))
            {
                month = GetGengoCd(nengappiData.month);
            }

            var l_StrStatus = setWarekiStEdData(gengo);{
            minYear = l_StrStatus.warekiStartYear;
            minMonth = l_StrStatus.warekiStartMonth;
            minDay = l_StrStatus.warekiStartDay;
            maxYear = l_StrStatus.warekiEndYear;
            maxMonth = l_StrStatus.warekiEndMonth;
            maxDay = l_StrStatus.warekiEndDay;}


            // Era, year and month given: days run from 1 to the days in that month; in the era's
            // first month they start at its start day, in its last month they end at its end day.
            // An era starting 1990/1/8 with year "01" and month "01" lists 8 to 31.
            if (!gengo.Equals("0") & !year.Equals("0") & !month.Equals("0"))
            {
                var seireki = GetSeireki(gengo + year);
                maxEndDay = Conversions.ToString(formatInfo.GetDaysInMonth(Conversions.ToInteger(year), Conversions.ToInteger(month), Conversions.ToInteger(gengo)));

                if (Operators.CompareString(seireki, minYear, false) == 0 & Operators.CompareString(month, minMonth, false) == 0)
                {
                    startMonth = minDay;
                }

                if (Operators.CompareString(seireki, maxYear, false) == 0 & Operators.CompareString(month, maxMonth, false) == 0)
                {
                    maxEndDay = maxDay;
                }

                // A start later than the end falls back to "01"; the comparison is between the
                // strings, e.g. "08" against "31".
                if (Operators.CompareString(startMonth, maxEndDay, false) > 0)
                {
                    startMonth = MONTH_START_AFTER;
                }
            }
            else if (!gengo.Equals("0") & !year.Equals("0"))
            {
                // Era and year given: months run from 1 to GetMonthsInYear, starting at the era's
                // start month in its first year and ending at its end month in its last year.
                var seireki = GetSeireki(gengo + year);
                maxEndDay = Conversions.ToString(formatInfo.GetMonthsInYear(Conversions.ToInteger(year), Conversions.ToInteger(gengo)));

                if (Operators.CompareString(seireki, minYear, false) == 0)
                {
                    startMonth = minMonth;
                }

                if (Operators.CompareString(seireki, maxYear, false) == 0)
                {
                    maxEndDay = maxMonth;
                }

                if (Operators.CompareString(startMonth, maxEndDay, false) > 0)
                {
                    startMonth = MONTH_START_AFTER;
                }
            }
            else if (!gengo.Equals("0"))
            {
                // Era only: era years run from the year of the era's start month (GetWareki_CD
                // with flag 0, so that month counts in this era) to the year of its end month
                // (flag 1). Substring(1, 2) takes the two-digit year from each GYYMM result.
                startMonth = GetWareki_CD(minYear + minMonth, 0).Substring(1, 2);
                maxEndDay = GetWareki_CD(maxYear + maxMonth, 1).Substring(1, 2);
                if (Operators.CompareString(startMonth, maxEndDay, false) > 0)
                {
                    startMonth = MONTH_START_AFTER;
                }
            }
            else if (isEmpty(nengappiData.gengo) & isEmpty(nengappiData.year) & isEmpty(nengappiData.month))
            {
                // Nothing given: the list is fixed at 1 to 4. Any other mix, such as a year
                // without an era, returns null.
                startMonth = Conversions.ToString(1);
                maxEndDay = Conversions.ToString(4);
            }
            else
            {
                rtnView = null;
                return rtnView;
            }

            // The width of maxEndDay sets the zero padding of each Value: with "31" values run
            // "01" to "31" while Text stays "1" to "31"; with "4" they are "1" to "4". SortNo is
            // the number itself, and a blank row gets -1.
            int maxEndDayInt = maxEndDay.Length;

            if (brankFlg)
            {
                comboTable.Rows.Add(getComboRowData(comboTable, "", "", -1));
            }

            int counterStart = int.Parse(startMonth);
            int counterEnd = int.Parse(maxEndDay);

            for (int counter = counterStart; counter <= counterEnd; counter += 1)
            {
                string str = counter.ToString();
                comboTable.Rows.Add(getComboRowData(comboTable, ZERO_SUPRESS(str, maxEndDayInt), str, counter));
            }

            rtnView = new DataView(comboTable) { Sort = COLUM_SORT_NO };

            return rtnView;
        }

        /// <summary>
        /// 元号コンボボックスにセットするデータを作る
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        private static DataView getGengoComboData(string min, string max)
        {
            // Walks the calendar years from RetroactivityYear years before this year up to next
            // year. For each year it takes the era on 1 January and on the day before day
            // KIJYUN_DAY_IRYOKIKAN of December, and lists each era number between them.
            int resertuStartYear = (int)Math.Round(-1 * Conversions.ToDouble(CommInfo.RetroactivityYear));
            int grmStartYear = 1;

            DataTable comboTable = getComboDataTable();
            System.Globalization.JapaneseCalendar formatInfo = (System.Globalization.JapaneseCalendar)getFormatInfo().Calendar;

            var nowYear = DateAndTime.DateSerial(int.Parse(GetSysYear()), 1, 1);

            int j = 0;
            int eraReg = 0;
            for (int i = resertuStartYear; i <= grmStartYear; i += 1)
            {
                if (nowYear.AddYears(i).Year > 2009)
                {
                    var rootDate = nowYear.AddYears(i);

                    var rootDateEndDate = DateAndTime.DateSerial(rootDate.Year, 12, int.Parse(KIJYUN_DAY_IRYOKIKAN)).AddDays(-1);
                    var startEra = formatInfo.GetEra(rootDate);
                    var endEra = formatInfo.GetEra(rootDateEndDate);

                    //eraRegは変更ない限り一定 
                    for (var eraRoot = startEra; eraRoot <= endEra; eraRoot += 1)
                    {
                        // eraReg holds the last era added, so an era spanning several years
                        // appears once, and j numbers rows in the order found. A year in which the
                        // era changes gives both, e.g. startEra 4 and endEra 5 add 4 and 5 unless
                        // 4 came from an earlier year. An era number with no regJpnEras entry adds
                        // no row but still advances j.
                        if (eraReg != eraRoot)
                        {
                            j += 1;

                            for (int k = 0; k <= regJpnEras.Count - 1; k += 1)
                            {
                                if (eraRoot == Conversions.ToDouble(regJpnEras[k].codeVlue))
                                {
                                    DataRow row = getComboRowData(comboTable, eraRoot.ToString(), regJpnEras[k].codeName, j);
                                    comboTable.Rows.Add(row);
                                    eraReg = eraRoot;
                                    break;
                                }
                            }

                        }
                    }
                }
            }

            return new DataView(comboTable) { Sort = COLUM_SORT_NO };
        }

        /// <summary>
        /// 元号ブランク取得
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        private static DataView getGengoComboDataBrank(string min, string max)
        {
            // min and max are era codes parsed as integers; after a blank row at -1 there is one
            // row per code from min to max, with the GetJGengo name as Text and the code as
            // SortNo, so "4" to "5" gives blank, 4, 5.
            DataTable comboTable = getComboDataTable();

            string maxYear = max;
            string minYear = min;

            comboTable.Rows.Add(getComboRowData(comboTable, "", "", -1));

            int j = int.Parse(minYear);
            int maxGengo = int.Parse(maxYear);

            for (int i = j; i <= maxGengo; i += 1)
            {
                DataRow dr = getComboRowData(comboTable, i.ToString(), GetJGengo(Conversions.ToString(i)), i);
                comboTable.Rows.Add(dr);
            }

            return new DataView(comboTable) { Sort = COLUM_SORT_NO };
        }


        /// <summary>
        /// 基準年コンボボックスにセットするデータを作る
        /// </summary>
        /// <param name="kijyunZouGen">対象の元号</param>
        /// <returns></returns>
        private static DataView getKijyunNenComboData(int kijyunZouGen = 0)
        {
            // Uses the same year window as getGengoComboData but keeps only eras equal to
            // kijyunZouGen, adding per year the era year of the earlier of that year's cut-off and
            // the era's end date. Value is the year formatted with the MONTH_END_BEFORE text as a
            // two-digit pattern ("05") and Text is padded with a space (" 5"), which
            // setComboBoxKijyunNenData searches for.
            int resertuStartYear = (int)Math.Round(-1 * Conversions.ToDouble(CommInfo.RetroactivityYear));
            int grmStartYear = 1;

            DataTable comboTable = getComboDataTable();
            System.Globalization.JapaneseCalendar formatInfo = (System.Globalization.JapaneseCalendar)getFormatInfo().Calendar;

            DataRow dr;

            var nowYear = DateAndTime.DateSerial(int.Parse(GetSysYear()), 1, 1);

            int j = 0;
            for (int i = resertuStartYear; i <= grmStartYear; i += 1)
            {
                if (nowYear.AddYears(i).Year > 2009)
                {
                    var rootDate = nowYear.AddYears(i);
                    var rootDateEndDate = DateAndTime.DateSerial(rootDate.Year, 12, int.Parse(KIJYUN_DAY_IRYOKIKAN)).AddDays(-1);
                    var startEra = formatInfo.GetEra(rootDate);
                    var endEra = formatInfo.GetEra(rootDateEndDate);

                    for (var eraRoot = startEra; eraRoot <= endEra; eraRoot += 1)
                    {
                        if (kijyunZouGen == eraRoot)
                        {
                            j += 1;

                            for (int k = 0; k <= regJpnEras.Count - 1; k += 1)
                            {
                                if (eraRoot == Conversions.ToDouble(regJpnEras[k].codeVlue))
                                {
                                    //元号の終了日と比較して早い方の日付を使う
                                    DateTime secondDate = Conversions.ToDate(Interaction.IIf(DateTime.Compare(rootDateEndDate, regJpnEras[k].endDate) > 0, regJpnEras[k].endDate, rootDateEndDate));

                                    dr = getComboRowData(comboTable, formatInfo.GetYear(secondDate).ToString(MONTH_END_BEFORE), formatInfo.GetYear(secondDate).ToString().PadLeft(2), j);
                                    comboTable.Rows.Add(dr);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return new DataView(comboTable) { Sort = COLUM_SORT_NO };
        }

        /// <summary>
        /// 医療期間の月コンボボックスデフォルトに直前データを作る
        /// </summary>
        /// <returns></returns>
        private static string getDefaultMonth(string kijyunDay)
        {
            // Up to and including day kijyunDay the previous month is chosen, after it the current
            // month; in January on or before that day the result is "00", the MONTH_END_BEFORE
            // value.
            string yyyyMMdd = GetSysMonth();
            string dd = GetSysDay();
            string getMonth = "";

            if (int.Parse(dd) <= Conversions.ToDouble(kijyunDay))
            {
                getMonth = (int.Parse(yyyyMMdd) - 1).ToString();
            }
            else
            {
                getMonth = yyyyMMdd;
            }

            return ZERO_SUPRESS(getMonth, 2);
        }

        /// <summary>
        /// システム日付より基準年の和暦年を求める。
        /// </summary>
        /// <returns></returns>
        public static string getDefaultYear()
        {
            // Starts from today's era year and shifts it by the creation month from
            // getDefaultMonth(): "13" adds one, "00" subtracts one. After the 25th of December in
            // era year 5 the month is "13" and the result is "06".
            System.Globalization.JapaneseCalendar formatInfo = (System.Globalization.JapaneseCalendar)getFormatInfo().Calendar;
            string getYear = Conversions.ToString(formatInfo.GetYear(DateAndTime.Now));

            string getMonth = getDefaultMonth();
            if (getMonth.Equals(MONTH_END_BEFORE))
            {
                getYear = (int.Parse(getYear) - 1).ToString();
            }
            else if (getMonth.Equals(MONTH_START_BEFORE))
            {
                getYear = (int.Parse(getYear) + 1).ToString();
            }

            return ZERO_SUPRESS(getYear, 2);
        }

        /// <summary>
        /// 平成31年の作成月が5月の場合は、令和の元号コードを規定値とする
        /// </summary>
        /// <returns></returns>
        public static string getDefaultYear2()
        {
            // Returns "5" only when today is in era 4, era year 31 and the creation month from
            // getDefaultMonth() is "05"; any other day gives "0", which setComboBoxGengoData
            // treats as no override.
            System.Globalization.JapaneseCalendar formatInfo = (System.Globalization.JapaneseCalendar)getFormatInfo().Calendar;
            string defaultValue = "0";
            string getEra = Conversions.ToString(formatInfo.GetEra(DateAndTime.Now));
            string getYear = Conversions.ToString(formatInfo.GetYear(DateAndTime.Now));

            string getMonth = getDefaultMonth();

            if (getEra.Equals("4") & getYear.Equals("31") & getMonth.Equals("05"))
            {
                defaultValue = "5";
            }

            return defaultValue;
        }


        /// <summary>
        /// 作成月の月をシステム日付より相対月で求める。
        /// </summary>
        /// <returns>月システム日付より相対月</returns>
        private static string getDefaultMonthPlus(string kijyunDay)
        {
            // Up to and including day kijyunDay the current month is the creation month, after it
            // the next one: with "25", the 25th of March gives "03" and the 26th gives "04"; after
            // the 25th of December the result is "13".
            string yyyyMMdd = GetSysMonth();
            string dd = GetSysDay();
            string getMonth = "";

            if (int.Parse(dd) <= Conversions.ToDouble(kijyunDay))
            {
                getMonth = yyyyMMdd;
            }
            else
            {
                getMonth = (int.Parse(yyyyMMdd) + 1).ToString();
            }

            return ZERO_SUPRESS(getMonth, 2);
        }

        /// <summary>
        /// 作成月の月をシステム日付より求める。
        /// </summary>
        /// <returns>作成月</returns>
        private static string getDefaultMonth() => ZERO_SUPRESS(getDefaultMonthPlus(KIJYUN_DAY_IRYOKIKAN), 2);

        /// <summary>
        /// Turns a month that may be one out of range into a real one: empty input means
        /// getDefaultMonth(), "00" becomes "12", "13" becomes "01", and the result is padded to two
        /// digits, so "4" gives "04".
        /// </summary>
        private static string getAdjustmentMonth(string defultMonth = "")
        {
            if (isEmpty(defultMonth))
            {
                defultMonth = getDefaultMonth();
            }

            if (defultMonth.Equals(MONTH_END_BEFORE))
            {
                defultMonth = MONTH_END_AFTER;
            }
            else if (defultMonth.Equals(MONTH_START_BEFORE))
            {
                defultMonth = MONTH_START_AFTER;
            }

            return ZERO_SUPRESS(defultMonth, 2);
        }

        /// <summary>
        /// 現在ディレクトリ名を取得
        /// </summary>
        /// <returns></returns>
        private static string getPropartiesPath()
        {
            // The executing assembly's Location is cut at its last backslash and a backslash is
            // added back, giving its folder with a trailing separator.
            string sRtn;
            string sTmp;
            sTmp = System.Reflection.Assembly.GetExecutingAssembly().Location;

            sRtn = Strings.Left(sTmp, sTmp.LastIndexOf(@"\")) + @"\";
            return sRtn;
        }

        /// <summary>
        /// プロパティから削除フラグが0になっているキー値を指定したものだけを返す
        /// </summary>
        /// <param name="propartisName">コードが記されたファイル名</param>
        /// <param name="keyValue">プロパティのキーになる値 例（CWBA001）</param>
        /// <returns></returns>
        public static List<codeProparties> getPropertiesKeySelectData(string propartisName, string keyValue) 
        { 
            // Reads and groups the file on every call, unlike the overload below, which works on a
            // list already in memory. An unknown key gives a new empty list; for a known key the
            // list stored in the Collection is returned.
            List<codeProparties> rtnInfoData = new List<codeProparties>();

            Collection selectCodeProparties = loadCodeTbl(propartisName);
            if(selectCodeProparties.Contains(keyValue))
            {
                rtnInfoData = (List<codeProparties>)selectCodeProparties[keyValue];
            }

            return rtnInfoData;
        }

        /// <summary>
        /// プロパティから削除フラグが0になっているキー値を指定したものだけを返す
        /// </summary>
        /// <param name="propartisData">コードリスト</param>
        /// <param name="keyValue">プロパティのキーになる値 例（CWBA001）</param>
        /// <returns></returns>
        public static List<codeProparties> getPropertiesKeySelectData(List<codeProparties> propartisData, string keyValue)
        {
            List<codeProparties> rtnInfoData = new List<codeProparties>();

            // Groups the given list by codeId through convertCodeTbl and returns the group stored
            // under keyValue, or a new empty list.
            Collection selectCodeProparties = getPropartiesCollection(propartisData);
            if (selectCodeProparties.Contains(keyValue))
            {
                rtnInfoData = (List<codeProparties>)selectCodeProparties[keyValue];
            }

            return rtnInfoData;
        }

        /// <summary>
        /// Replaces PROPERTIES_DATA_ALL with a fresh read of the named file; getCodeList and
        /// getCodeName see the new data from then on, while regJpnEras, built once, keeps its
        /// entries.
        /// </summary>
        public static void setPropertiesDataAll(string propartisName)
        {
            PROPERTIES_DATA_ALL = readCodeTbl(propartisName);
        }

        /// <summary>
        /// Reads the named file into a new list without touching PROPERTIES_DATA_ALL.
        /// </summary>
        public static List<codeProparties> getPropertiesDataAll(string propartisName)
        {
            return readCodeTbl(propartisName);
        }

        /// <summary>
        /// コードリストからdisplayFlgで選択した情報で絞り込んだコードだけを返す
        /// </summary>
        /// <param name="propartisData">codeProparties</param>
        /// <param name="keyValue">コード番号</param>
        /// <param name="displayFlg">0:コード名   1：略称1   2：略称2</param>
        /// <param name="sortFlg">1～4：使用する表示順</param>
        /// <returns></returns>
        private static List<codeProparties> getPropertiesSelectData(List<codeProparties> propartisData, string keyValue, string displayFlg, string sortFlg)
        {
            // Narrows to the keyValue group, then picks display text by displayFlg and order by
            // sortFlg through getPropertiesDispSelectInfo, which also drops rows whose chosen sort
            // value is 0.
            return getPropertiesDispSelectInfo(getPropertiesKeySelectData(propartisData, keyValue), displayFlg, sortFlg);
        }

        /// <summary>
        /// CSVを読み込んで、Collection化するところまで
        /// </summary>
        /// <param name="strFilePath"></param>
        /// <returns></returns>
        public static Collection loadCodeTbl(string strFilePath)
        {
            return getPropartiesCollection(readCodeTbl(strFilePath));
        }

        /// <summary>
        /// Collection化する
        /// </summary>
        /// <param name="cdList"></param>
        /// <returns></returns>
        private static Collection getPropartiesCollection(List<codeProparties> cdList)
        {
            return convertCodeTbl(cdList);

        }

        /// <summary>
        /// プロパティファイルに記載されているコードを読み込み、削除フラグ(delFlg)が
        /// 1でないコードをcodeProparties構造体のリストに格納
        /// </summary>
        /// <param name="strFileName">プロパティファイル名</param>        
        /// <returns></returns>
        private static List<codeProparties> readCodeTbl(string strFileName)
        {
            // A null or empty file name throws at once. The file is opened at
            // CommInfo.CodePropetyDirectory joined with a backslash and read as Shift-JIS.
            if (isEmpty(strFileName))
            {
                throw new Exception();
            }

            List<codeProparties> allCodeList = new List<codeProparties>();

            //ファイルストリーム
            System.IO.StreamReader sr = null;

            try
            {
                sr = new System.IO.StreamReader(CommInfo.CodePropetyDirectory + @"\" + strFileName, ENCODING);

                //ファイルを1行ずつ読み込む
                string strTmp = sr.ReadLine();
                // Reading stops at the first empty line as well as at the end of the file, so rows
                // after a blank line are never loaded. Lines that parse to a null codeId
                // (comments, deleted or malformed rows) are skipped.
                while (!((isEmpty(strTmp))))
                {
                    codeProparties structCdTbl = parsePropertiesAllInfo(strTmp);
                    if (!((isEmpty(structCdTbl.codeId))))
                    {
                        allCodeList.Add(structCdTbl);
                    }
                    strTmp = sr.ReadLine();
                }
            }
            finally
            {
                // Closing sits in finally so the reader is released even when parsing throws; an
                // error from Close itself is swallowed, while errors from opening or reading still
                // reach the caller.
                try
                {
                    if (!(isEmpty(sr)))
                    {
                        sr.Close();
                    }
                }
                catch (Exception e)
                {
                    //エラー無視
                }
            }

            return allCodeList;
        }

        /// <summary>
        /// プロパティファイルから削除フラグが1でないデータを構造体へ取得
        /// </summary>
        /// <param name="strCodeLine">Properties情報用テキスト</param>
        /// <returns></returns>
        private static codeProparties parsePropertiesAllInfo(string strCodeLine)
        {
            // Returns a default struct, with codeId null, for every line to be skipped, which
            // readCodeTbl filters out. A usable line has exactly ten comma-separated fields: id,
            // value, name, codeSinp1, codeSinp2, four sort numbers and a delete flag, e.g.
            // "X,1,Name,A,B,1,0,0,0,0". Lines are split at every comma, with no quoting.
            codeProparties rtnProparitInfo = new codeProparties();
            string COMMENT_SIGN = "/";
            string COMMA = ",";

            string ZERO = "1";
            int PROP_LENGTH = 10;
            int CODE_ARRAY_NO = 0;
            int VALUE_ARRAY_NO = 1;
            int NAME_ARRAY_NO = 2;
            int SINP1_ARRAY_NO = 3;
            int SINP2_ARRAY_NO = 4;
            int SORT_ARRAY_NO1 = 5;
            int SORT_ARRAY_NO2 = 6;
            int SORT_ARRAY_NO3 = 7;
            int SORT_ARRAY_NO4 = 8;
            int DEL_ARRAY_NO = 9;

            // Lines beginning with "/" are treated as comments.
            if (isEmpty(strCodeLine) | strCodeLine.StartsWith(COMMENT_SIGN))
            {
                return rtnProparitInfo;
            }

            //カンマ区切りで、切り出した文字列を取得
            string[] lineArray = strCodeLine.Split(Conversions.ToChar(COMMA));

            //空か配列数が10ではない場合は罫線かデータ異常なので、次の処理に移行
            if (isEmpty(lineArray) | !(lineArray.Length == PROP_LENGTH))
            {
                return rtnProparitInfo;
            }

            // A row whose last field equals the value held in ZERO, "1", is dropped; any other
            // value, including an empty field, keeps it.
            if ((lineArray[DEL_ARRAY_NO].ToString().Equals(ZERO)))
            {
                return rtnProparitInfo;
            }

            //項目名取得
            string codeWk = lineArray[CODE_ARRAY_NO];

            //コードが空ならば、該当1行データを飛ばす
            if (isEmpty(codeWk))
            {
                return rtnProparitInfo;
            }

            codeProparties structCdTbl = new codeProparties();
            structCdTbl.codeId = codeWk;
            structCdTbl.codeVlue = lineArray[VALUE_ARRAY_NO];
            structCdTbl.codeName = lineArray[NAME_ARRAY_NO];
            structCdTbl.codeSinp1 = lineArray[SINP1_ARRAY_NO];
            structCdTbl.codeSinp2 = lineArray[SINP2_ARRAY_NO];

            // Empty sort fields stay 0; a non-numeric one makes Conversions.ToInteger throw, which
            // ends the whole file read.
            string sortWk = lineArray[SORT_ARRAY_NO1];
            if (!(isEmpty(sortWk)))
            {
                structCdTbl.sortNo1 = Conversions.ToInteger(sortWk);
            }

            sortWk = lineArray[SORT_ARRAY_NO2];
            if (!(isEmpty(sortWk)))
            {
                structCdTbl.sortNo2 = Conversions.ToInteger(sortWk);
            }

            sortWk = lineArray[SORT_ARRAY_NO3];
            if (!(isEmpty(sortWk)))
            {
                structCdTbl.sortNo3 = Conversions.ToInteger(sortWk);
            }

            sortWk = lineArray[SORT_ARRAY_NO4];
            if (!(isEmpty(sortWk)))
            {
                structCdTbl.sortNo4 = Conversions.ToInteger(sortWk);
            }

            //データがあれば返却
            if (!(isEmpty(structCdTbl)))
            {
                // isEmpty is false for any struct, so the filled struct is always returned here.
                rtnProparitInfo = structCdTbl;
            }

            return rtnProparitInfo;
        }

        /// <summary>
        /// 指定した表示用情報、ソート順に従ってコードリストを返す
        /// </summary>
        /// <param name="allCodeList">コードリスト</param>
        /// <param name="valueFlg">0:コード名　1：略称1 2:略称2</param>
        /// <param name="sortFlg">1～4：使用する表示順（表示順が0のコードは除く）</param>
        /// <returns></returns>
        private static List<codeProparties> getPropertiesDispSelectInfo(List<codeProparties> allCodeList, string valueFlg, string sortFlg)
        {
            // Null input returns null. Each row is reduced to codeId, codeVlue, the chosen display
            // text in codeName and the chosen sort number in sortNo1; codeSinp1, codeSinp2 and the
            // other sort fields stay at their defaults. Rows whose chosen sort number is 0 are
            // left out, so a sort column also acts as a visibility switch.
            List<codeProparties> rtnSelectProparitInfo;

            string COMMENT_SIGN = "0";

            if (isEmpty(allCodeList))
            {
                rtnSelectProparitInfo = null;
            }
            else
            {
                List<codeProparties> sortSelectProparitInfo = new List<codeProparties>();
                codeProparties structSelectCdTbl = new codeProparties();

                int dataCount = allCodeList.Count;

                for (int i = 0; i <= dataCount - 1; i++)
                {
                    codeProparties beforeSelectProparitInfo = allCodeList[i];

                    string afterCodeId = beforeSelectProparitInfo.codeId;
                    string afterCodeVlue = beforeSelectProparitInfo.codeVlue;

                    string afterDispWk = "";
                    switch (valueFlg)
                    {
                        case "0":
                            afterDispWk = beforeSelectProparitInfo.codeName;
                            break;
                        case "1":
                            afterDispWk = beforeSelectProparitInfo.codeSinp1;
                            break;
                        case "2":
                            afterDispWk = beforeSelectProparitInfo.codeSinp2;
                            break;
                    }

                    string afterSortWk = "";
                    switch (sortFlg)
                    {
                        case "1":
                            afterSortWk = Conversions.ToString(beforeSelectProparitInfo.sortNo1);
                            break;
                        case "2":
                            afterSortWk = Conversions.ToString(beforeSelectProparitInfo.sortNo2);
                            break;
                        case "3":
                            afterSortWk = Conversions.ToString(beforeSelectProparitInfo.sortNo3);
                            break;
                        case "4":
                            afterSortWk = Conversions.ToString(beforeSelectProparitInfo.sortNo4);
                            break;
                    }

                    if (!(afterSortWk.Equals(COMMENT_SIGN)))
                    {
                        structSelectCdTbl.codeId = afterCodeId;
                        structSelectCdTbl.codeVlue = afterCodeVlue;
                        structSelectCdTbl.codeName = afterDispWk;
                        structSelectCdTbl.sortNo1 = Conversions.ToInteger(afterSortWk);
                        // structSelectCdTbl is reused, but codeProparties is a struct, so Add
                        // stores a copy and earlier rows keep their values.
                        sortSelectProparitInfo.Add(structSelectCdTbl);
                    }
                }

                rtnSelectProparitInfo = sortSelectProparitInfo;
            }

            return rtnSelectProparitInfo;
        }

        /// <summary>
        /// List型のコードデータを構造体の配列を渡すと、さらにキーごと(codeId)にまとめたデータが返却される
        /// </summary>
        /// <param name="allCodeList">List型のコード情報用</param>
        /// <remarks></remarks>
        /// <returns></returns>
        private static Collection convertCodeTbl(List<codeProparties> allCodeList)
        {
            // Groups consecutive rows with the same codeId into one list stored in a VB Collection
            // under that id, so rows of one id must be adjacent: ids A, A, B give A with two rows
            // and B with one, while A, B, A would add key A twice and Collection.Add throws on a
            // duplicate key. Only null returns null; an empty list yields one empty group under
            // key "".
            Collection allCodeType;

            if (isEmpty(allCodeList))
            {
                allCodeType = null;
            }
            else
            {
                Collection rtnAllCodeType = new Collection();
                var wkCodeInfo = new List<codeProparties>();
                string beforeCodeID = "";

                for (int i = 0; i <= allCodeList.Count - 1; i++)
                {
                    codeProparties allCodeInfo = allCodeList[i];
                    var afterCodeID = allCodeInfo.codeId;

                    // A group is stored when the id changes and the current group is not empty;
                    // the final group is stored after the loop.
                    if (!(beforeCodeID.Equals(afterCodeID) | wkCodeInfo.Count == 0))
                    {
                        rtnAllCodeType.Add(wkCodeInfo, beforeCodeID);
                        wkCodeInfo = new List<codeProparties>();
                    }
                    wkCodeInfo.Add(allCodeInfo);
                    beforeCodeID = afterCodeID;
                }
                rtnAllCodeType.Add(wkCodeInfo, beforeCodeID);
                allCodeType = rtnAllCodeType;
            }

            return allCodeType;
        }

        /// <summary>
        /// Datatableに渡すコードデータを取得
        /// </summary>
        /// <param name="keyValue">コード番号</param>
        /// <param name="displayFlg">0:コード名   1：略称1   2：略称2</param>
        /// <param name="sortFlg">1～4：使用する表示順</param>
        /// <returns></returns>
        public static List<codeProparties> getCodeList(string keyValue, string displayFlg, string sortFlg)
        {
            // Works on PROPERTIES_DATA_ALL as last loaded; any exception gives an empty list. With
            // displayFlg "1" and sortFlg "2", for example, codeName holds codeSinp1 and only rows
            // with a non-zero sortNo2 come back, that value placed in sortNo1.
            List<codeProparties> getCodeData;
            List<codeProparties> wkCodeData = new List<codeProparties>();

            try
            {
                wkCodeData = getPropertiesSelectData(PROPERTIES_DATA_ALL, keyValue, displayFlg, sortFlg);
            }
            catch (Exception ex)
            {
                getCodeData = new List<codeProparties>();
                return getCodeData;
            }

            getCodeData = wkCodeData;

            return getCodeData;
        }

        /// <summary>
        /// 元号情報からコードデータを取得
        /// </summary>
        /// <param name="keyValue">取得したいプロパティのキー</param>
        /// <param name="displayFlg">取得したい対象</param>
        /// <param name="sortFlg">取得したいソート順</param>
        /// <returns></returns>
        public static List<codeProparties> getCodeList2(string keyValue, string displayFlg, string sortFlg)
        {
            List<codeProparties> getCodeData;
            List<codeProparties> wkCodeData;
            try
            {
                // Builds rows from regJpnEras under the id CWBA001, so keyValue must be "CWBA001"
                // to get anything. The sort columns carry the flags from getRegJpnEras: sortFlg
                // "1" keeps eras starting inside the retroactivity window, "2" those inside the
                // age window and "3" those not yet past the submission cut-off.
                wkCodeData = new List<codeProparties>();
                foreach (regJpnEra eraFrom in regJpnEras)
                {
                    codeProparties eraTo = default(codeProparties);
                    eraTo.codeId = "CWBA001";
                    eraTo.codeVlue = eraFrom.codeVlue;
                    eraTo.codeName = eraFrom.codeName;
                    eraTo.codeSinp1 = eraFrom.codeSinp1;
                    eraTo.codeSinp2 = eraFrom.codeSinp2;
                    eraTo.yoto = "";
                    eraTo.sortNo1 = eraFrom.sortNo1;
                    eraTo.sortNo2 = eraFrom.sortNo2;
                    eraTo.sortNo3 = eraFrom.sortNo3;
                    eraTo.sortNo4 = eraFrom.sortNo4;
                    eraTo.delFlg = "0";

                    wkCodeData.Add(eraTo);
                }

                getCodeData = getPropertiesSelectData(wkCodeData, keyValue, displayFlg, sortFlg);
            }
            catch (Exception ex)
            {
                getCodeData = new List<codeProparties>();
            }

            return getCodeData;
        }

        /// <summary>
        /// コードリストから選択されたコードを削除する
        /// </summary>
        /// <param name="codeList">コードリスト</param>
        /// <param name="delCode">削除したいコード</param>
        /// <returns></returns>
        public static List<codeProparties> delCodeList(List<codeProparties> codeList, string delCode)
        {
            List<codeProparties> getCodeData;
            List<codeProparties> wkCodeList = new List<codeProparties>();

            try
            {
                // wkCodeList is the caller's list itself, so the removal changes it in place and
                // the same list is returned. Only the first row whose codeVlue equals delCode is
                // removed; an empty delCode leaves the list as is, and a null list with a
                // non-empty delCode gives a new empty list through the catch.
                wkCodeList = codeList;
                if (!isEmpty(delCode))
                {
                    for (int i = 0; i <= wkCodeList.Count - 1; i++)
                    {
                        if (wkCodeList[i].codeVlue.Equals(delCode))
                        {
                            wkCodeList.Remove(wkCodeList[i]);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                getCodeData = new List<codeProparties>();
                return getCodeData;
            }

            getCodeData = wkCodeList;

            return getCodeData;
        }

        /// <summary>
        /// 引数に渡したcodeIdのコードから、キー値に指定したcodeValueのコード名を返す
        /// </summary>
        /// <param name="codeId"></param>
        /// <param name="codeValue"></param>
        /// <returns></returns>
        public static string getCodeName(object codeId, string codeValue) => getCodeName(RuntimeHelpers.GetObjectValue(codeId), codeValue, "0", "1");

        /// <summary>
        /// 引数に渡したcodeIdのコードから、キー値に指定したcodeValueのRow（1行）を対象とする、引数nameKeyに0から2の情報で返却データを決める
        /// </summary>
        /// <param name="codeId"></param>
        /// <param name="codeValue"></param>
        /// <param name="nameKey"></param>
        /// <param name="sortKey"></param>
        /// <returns></returns>
        public static string getCodeName(object codeId, string codeValue, string nameKey, string sortKey)
        {
            // Looks in PROPERTIES_DATA_ALL for codeId using the given name and sort keys, so a row
            // whose chosen sort number is 0 can never be found; the two-argument overload uses
            // codeName and sortNo1. The first row whose codeVlue equals codeValue wins; no match
            // or any exception gives "".
            string getCodeName;
            List<codeProparties> codeList = new List<codeProparties>();
            try
            {
                codeList = getPropertiesSelectData(PROPERTIES_DATA_ALL, Conversions.ToString(codeId), nameKey, sortKey);
                for (int i = 0; i <= codeList.Count - 1; i++)
                {
                    codeProparties eachCodeProparties = codeList[i];

                    string eachCodeValue = eachCodeProparties.codeVlue;
                    if (codeValue.Equals(eachCodeValue))
                    {
                        getCodeName = eachCodeProparties.codeName;
                        return getCodeName;
                    }
                }
            }
            catch (Exception ex)
            {
                getCodeName = "";
                return getCodeName;
            }

            getCodeName = "";

            return getCodeName;
        }

        /// <summary>
        /// 全角文字だけかどうかを判定する
        /// </summary>
        /// <param name="Data">文字列</param>
        /// <returns>真：全角文字だけ　偽：半角文字が含まれる</returns>
        public static bool chkEiSu(string Data)
        {
            // True when every character takes more than one byte in Shift_JIS, false as soon as
            // one takes exactly NARROW_BYTE_COUNT bytes. An empty string has no characters and
            // returns true; a null Data throws at ToCharArray.
            bool isOK;
            System.Text.Encoding sjisEnc = System.Text.Encoding.GetEncoding("Shift_JIS");
            char[] checkChar = Data.ToCharArray();

            var nargar = check();

            isOK = nargar;

            bool check()
            {
                for (int i = 0; i < checkChar.Length; i++)
                {
                    char str = checkChar[i];
                    // half size character
                    if (sjisEnc.GetByteCount(Conversions.ToString(str)) == NARROW_BYTE_COUNT)
                    {
                        return false;
                    }
                }

                return true;
            }

            return isOK;
        }

        /// <summary>
        /// 指定したパスのファイルを読み行単位で戻す（文字コードはShift-JISのみ）
        /// </summary>
        /// <param name="filePath">読込対象パス名</param>
        /// <returns></returns>
        public static List<string> filereadLine(string filePath)
        {
            // Reads every line as Shift-JIS, empty ones included, until the end of the stream; a
            // missing file throws, and the using block closes the reader even on error.
            List<string> getFile = new List<string>();

            using (StreamReader sr = new StreamReader(filePath, ENCODING))
            {
                while (!sr.EndOfStream)
                {
                    getFile.Add(sr.ReadLine());
                }
            }

            return getFile;
        }

        /// <summary>
        /// 指定したフォルダ以下のすべてのファイル格納場所を配列に格納
        /// </summary>
        /// <param name="dir">検索対象ディレクトリ</param>
        /// <param name="files">ファイル格納用配列</param>
        /// <param name="FileNamefilter">対象ファイル名条件</param>
        public static void SearchFiles(string dir, ref ArrayList files, string FileNamefilter)
        {

            // Adds matching files of dir, then recurses into subfolders, so a folder's files come
            // before those of its subfolders. The filter is a regular expression applied to the
            // full path; a file is taken when it matches exactly once or the filter is empty, e.g.
            // \.csv$ matches each CSV path once.
            string[] fs = System.IO.Directory.GetFiles(dir);
            for (int i = 0; i < fs.Length; i++)
            {
                string f = fs[i];
                if (IsReadFileAttributesCheck(System.IO.File.GetAttributes(f)))           // システム／隠し属性のファイルは除く
                {
                    if ((System.Text.RegularExpressions.Regex.Matches(f, FileNamefilter).Count == 1) || (Operators.CompareString(FileNamefilter, "", false) == 0))
                    {
                        files.Add(f);
                    }
                }

            }


            //サブフォルダ以下を取得
            string[] ds = System.IO.Directory.GetDirectories(dir);
            for (int i = 0; i < ds.Length; i++)
            {
                string d = ds[i];
                if (IsReadDirectoryAttributesCheck(System.IO.File.GetAttributes(d)))            // システム／隠し属性があるので除く
                {
                    SearchFiles(d, ref files, FileNamefilter);      //再帰
                }
            }
        }

        /// <summary>
        /// システム／隠し属性があるので除く
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns></returns>
        private static bool IsReadFileAttributesCheck(FileAttributes attributes)
        {
            // Compares the whole attribute value for equality, so only a file whose attributes are
            // exactly Hidden, System or Hidden|System is refused; a hidden file that also has
            // Archive set is accepted.
            bool rtnFlg;

            if (attributes == (System.IO.FileAttributes.Hidden | System.IO.FileAttributes.System) || attributes == System.IO.FileAttributes.Hidden
                || attributes == System.IO.FileAttributes.System)
            {
                rtnFlg = false;
            }
            else
            {
                rtnFlg = true;
            }

            return rtnFlg;
        }

        /// <summary>
        /// システム／隠し属性があるので除く
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns></returns>
        private static bool IsReadDirectoryAttributesCheck(FileAttributes attributes)
        {
            // Accepts a folder only when its attributes equal one of four exact values: Directory,
            // Directory plus 8, Directory|ReadOnly or Directory|Archive; any other combination,
            // such as Directory|Hidden or Directory|NotContentIndexed, is not searched.
            bool rtnFlg;

            if (attributes == System.IO.FileAttributes.Directory || attributes == System.IO.FileAttributes.Directory + 8
                                        || attributes == (System.IO.FileAttributes.ReadOnly | System.IO.FileAttributes.Directory) || attributes == (System.IO.FileAttributes.Directory | System.IO.FileAttributes.Archive))
            {
                rtnFlg = true;
            }
            else
            {
                rtnFlg = false;
            }

            return rtnFlg;
        }

        /// <summary>
        /// ファイルの存在確認
        /// </summary>
        /// <param name="FileName">対象ファイルパス</param>
        /// <returns>true:存在する/false:存在しない</returns>
        public static bool CheckFileExist(string FileName)
        {
            bool rtnFlg;

            // Backslashes are swapped for the platform separator, which changes nothing where the
            // separator is already a backslash.
            if (System.IO.File.Exists(FileName.Replace('\\', System.IO.Path.DirectorySeparatorChar)))
            {
                rtnFlg = true;
            }
            else
            {
                rtnFlg = false;
            }

            return rtnFlg;
        }

        /// <summary>
        /// ファイルのコピー
        /// </summary>
        /// <param name="fromFileName">コピー元ファイルパス</param>
        /// <param name="toFileName">コピー先ファイルパス</param>
        /// <param name="overwrite">上書きする場合はTrue、同名ファイルが存在している場合は、例外をスローする場合はFalse</param>
        /// <returns>true：成功/false：存在しないか、処理に失敗した場合</returns>
        public static bool FileCopy(string fromFileName, string toFileName, bool overwrite)
        {
            bool rtnFlg;

            try
            {

                // A missing source returns false without calling File.Copy; with overwrite false
                // an existing target makes File.Copy throw, which the catch turns into false like
                // any other failure.
                if (!CheckFileExist(fromFileName))
                {
                    rtnFlg = false;
                    return rtnFlg;
                }

                System.IO.File.Copy(fromFileName, toFileName, overwrite);

                rtnFlg = true;
            }
            catch (Exception ex)
            {
                rtnFlg = false;
            }

            return rtnFlg;
        }

        /// <summary>
        /// ファイルの移動
        /// </summary>
        /// <param name="fromFileName">移動する前のファイルのパス</param>
        /// <param name="toFileName">移動先のファイルのパス</param>
        /// <returns>true：成功/false：存在しないか、処理に失敗した場合</returns>
        public static bool FileMove(string fromFileName, string toFileName)
        {
            bool rtnFlg;

            try
            {
                // File.Move throws when the target already exists, so that case also returns
                // false.
                if (!CheckFileExist(fromFileName))
                {
                    rtnFlg = false;
                    return rtnFlg;
                }

                System.IO.File.Move(fromFileName, toFileName);

                rtnFlg = true;
            }
            catch (Exception ex)
            {
                rtnFlg = false;
            }

            return rtnFlg;
        }

        /// <summary>
        /// ファイルの削除を行う
        /// </summary>
        /// <param name="FilePath">対象ファイルの絶対パス</param>
        /// <returns>true：削除に成功した場合（ファイルがない場合を含む）/false：削除に失敗した場合</returns>
        public static bool FileDelete(string FilePath)
        {
            bool rtnFlg;
            try
            {
                // A file that does not exist counts as deleted and returns true.
                if (!CheckFileExist(FilePath))
                {
                    rtnFlg = true;
                    return rtnFlg;
                }
                System.IO.File.Delete(FilePath.Replace('\\', System.IO.Path.DirectorySeparatorChar));
                rtnFlg = true;
            }
            catch (Exception ex)
            {
                rtnFlg = false;
            }

            return rtnFlg;
        }

        /// <summary>
        /// 指定した固定長ファイルを開き、FileReaderオブジェクトを返します
        /// </summary>
        /// <param name="FileName">開きたいファイル</param>
        /// <param name="FieldWidth">フィールド幅をList<int[]>で指定する</param>
        /// <returns>File</returns>
        public static FileReader OpenFixedFile(string FileName, List<int[]> FieldWidth)
        {
            // The StreamReader is handed to the FileReader and not closed here; CloseFile is the
            // matching call. Separator is set to empty and FieldWidth to the given widths.
            TextReader fld = new StreamReader(FileName, ENCODING);
            return new FileReader(fld) { Separator = "", FieldWidth = FieldWidth };
        }

        /// <summary>
        /// 指定したファイル名のCSVファイルを開き、FileReaderオブジェクトを返します
        /// </summary>
        /// <param name="FileName">開きたいファイル名</param>
        /// <returns></returns>
        public static FileReader OpenCSVFile(string FileName)
        {
            TextReader fld = new StreamReader(FileName, ENCODING);
            return new FileReader(fld);
        }

        /// <summary>
        /// ファイルクローズ
        /// </summary>
        /// <param name="Reader">対象FileReader</param>
        /// <returns>True:成功/False:失敗</returns>

        public static bool CloseFile(FileReader Reader)
        {
            // Always returns true; an exception from close is not caught and reaches the caller.
            Reader.close();
            return true;
        }

        /// <summary>
        /// 指定したファイルに1行書き込む
        /// </summary>
        /// <param name="writeFileName">出力ファイル</param>
        /// <param name="strWrite">対象出力行</param>
        /// <param name="append">追記するかどうか</param>
        /// <param name="encoding">文字エンコーディング</param>
        /// <param name="templateFileName">テンプレートファイル</param>
        /// <returns>True:成功/False:失敗</returns>
        public static bool WriteAdd(string writeFileName, string strWrite, bool append, System.Text.Encoding encoding, string templateFileName = "")
        {
            bool rtnFlg;
            string templat = "";

            try
            {
                // Existence is checked before the StreamWriter opens the file, because opening
                // creates it. The template's first line is then written only for a new file or
                // when append is false and the file was just truncated. An empty strWrite adds
                // nothing, but the file is still created or truncated; any failure returns false.
                bool fileExists = CheckFileExist(writeFileName);

                using (System.IO.StreamWriter swr = new System.IO.StreamWriter(writeFileName.Replace('\\', System.IO.Path.DirectorySeparatorChar), append, encoding))
                {
                    //テンプレートファイルの有無

                    if (Operators.CompareString(templateFileName, "", false) != 0 && (!fileExists | !append))
                    {
                        using (System.IO.StreamReader sr = new System.IO.StreamReader(templateFileName, encoding))
                        {
                            templat = sr.ReadLine();
                            swr.WriteLine(templat);
                        }
                    }

                    // 出力文字列がある場合のみ書き込む

                    if (Operators.CompareString(strWrite, "", false) != 0)
                    {
                        swr.WriteLine(strWrite);
                    }
                }

                rtnFlg = true;
            }
            catch (Exception ex)
            {
                rtnFlg = false;
            }

            return rtnFlg;
        }

        /// <summary>
        /// ディレクトリが存在することを確認
        /// </summary>
        /// <param name="DirectoryPath">対象ディレクトリパス</param>
        /// <returns>True:存在する/False:存在しない</returns>
        public static bool CheckDirectoryExist(string DirectoryPath)
        {
            bool rtnFlg;

            if (System.IO.Directory.Exists(DirectoryPath.Replace('\\', System.IO.Path.DirectorySeparatorChar)))
            {
                rtnFlg = true;
            }
            else
            {
                rtnFlg = false;
            }

            return rtnFlg;
        }

        /// <summary>
        /// 指定したフォルダを作成
        /// </summary>
        /// <param name="DirectoryPath">対象フォルダパス</param>
        /// <returns>True:成功/False:失敗</returns>

        public static bool makeDirectory(string DirectoryPath)
        {
            bool rtnFlg;

            try
            {
                // An existing folder counts as success; CreateDirectory also creates any missing
                // parent folders.
                if (System.IO.Directory.Exists(DirectoryPath.Replace('\\', System.IO.Path.DirectorySeparatorChar)))
                {
                    rtnFlg = true;
                    return rtnFlg;
                }

                System.IO.Directory.CreateDirectory(DirectoryPath.Replace('\\', System.IO.Path.DirectorySeparatorChar));

                rtnFlg = true;
            }
            catch (Exception ex)
            {
                rtnFlg = false;
            }

            return rtnFlg;
        }

        /// <summary>
        /// データ取得
        /// </summary>
        /// <param name="Reader">行データ</param>
        /// <param name="Counter">項目番号</param>
        /// <returns>取得文字列</returns>
        public static string SetData(FileReader Reader, int Counter)
        {
            string rtnStr;
            // An index below 0 or at or past Reader.Count returns "" instead of calling GetString.
            if (Reader.Count - 1 < Counter | Counter < 0)
            {
                rtnStr = "";
            }
            else
            {

                rtnStr = Reader.GetString(Counter).ToString();
            }

            return rtnStr;
        }

        /// <summary>
        /// クラスやモジュールで使うメッセージボックス。
        /// </summary>
        /// <param name="msgId">メッセージID</param>
        /// <param name="subs">メッセージパラメータ(任意)</param>
        public static MsgBoxResult alertMsg(string msgId, string[] subs = null)
        {
            // The icon comes from the last character of msgId through getMsgBoxStyleType, the text
            // from Message.GetMessage with subs, and the title is empty.
            MsgBoxResult returnInfo = Interaction.MsgBox(Message.GetMessage(msgId, subs).MsgVal.ToString(), getMsgBoxStyleType(msgId), "");
            return returnInfo;
        }

        /// <summary>
        /// クラスやモジュールで使うOKCancel必須のメッセージボックス。
        /// </summary>
        /// <param name="msgId">メッセージID</param>
        /// <param name="subs">メッセージパラメータ（任意）</param>
        /// <param name="defult">既定ボタン</param>
        public static MsgBoxResult alertOkCancel(string msgId, string[] subs = null, MsgBoxStyle defult = MsgBoxStyle.DefaultButton2)
        {
            // Combines the icon style with OkCancel and the given default button; the default
            // DefaultButton2 makes Cancel the pre-selected button.
            MsgBoxStyle msgStory = getMsgBoxStyleType(msgId) | MsgBoxStyle.OkCancel | defult;
            MsgBoxResult returnInfo = Interaction.MsgBox(Message.GetMessage(msgId, subs).MsgVal.ToString(), msgStory, "");
            return returnInfo;
        }

        /// <summary>
        /// メッセージIDからメッセージボックスの種別を取得するメソッド。
        /// </summary>
        /// <param name="msgId">メッセージID</param>
        /// <returns></returns>
        public static MsgBoxStyle getMsgBoxStyleType(string msgId)
        {
            // Only the last character of msgId counts and the match is case-sensitive: an ID
            // ending in "E" gives Critical, "W" Exclamation and "I" Information; a lowercase or
            // any other ending, and null, give OkOnly, which shows no icon.
            MsgBoxStyle returnInfo;

            // 引数情報にヌルだった場合
            if ((Information.IsNothing(msgId)))
            {
                returnInfo = MsgBoxStyle.OkOnly;
                return returnInfo;
            }

            // メッセージIDの右端1文字で比較
            string typeValue = Strings.Right(msgId, 1);

            // メッセージIDをチェックして、返却する種別を決める
            switch (typeValue)
            {
                case "I":
                    returnInfo = MsgBoxStyle.Information;
                    break;
                case "W":
                    returnInfo = MsgBoxStyle.Exclamation;
                    break;
                case "E":
                    returnInfo = MsgBoxStyle.Critical;
                    break;
                default:
                    returnInfo = MsgBoxStyle.OkOnly;
                    break;
            }

            return returnInfo;
        }

        /// <summary>
        /// OSバージョンの獲得
        /// </summary>
        /// <returns></returns>
        public static string getOSVersion()
        {
            // Returns the Environment.OSVersion text, or a fixed message on failure, always behind
            // the same prefix.
            string rtnOsVersion;
            try
            {
                // OSバージョンの取得
                rtnOsVersion = Environment.OSVersion.ToString();
            }
            catch (Exception ex)
            {
                rtnOsVersion = "情報が取得できませんでした。";
            }

            return "【OS】" + rtnOsVersion;
        }

        /// <summary>
        /// .NetFramework 情報の取得
        /// </summary>
        /// <returns></returns>
        public static string getNetFrameWorkVersion()
        {
            // Walks the subkeys of the NDP registry key whose names start with "v". For the four
            // names listed, Install is read from the version key itself; for any other, from its
            // client subkey, and a failure there skips that version. rtnKey is overwritten for
            // each version handled, so the result describes the last one in subkey order. A
            // missing NDP key ends in the outer catch.
            string folder = @"SOFTWARE\Microsoft\NET Framework Setup\NDP";
            String subFolder = @"HKEY_LOCAL_MACHINE";
            String langID = "1041";
            string regKeyName = "Install";
            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(folder, false);
            Microsoft.Win32.RegistryKey subKey = null;
            string wkKey = null;
            string fullKey = null;
            string rtnKey = string.Empty;

            try
            {
                foreach (string nameKey in regKey.GetSubKeyNames())
                {
                    wkKey = nameKey;
                    if (wkKey.StartsWith("v"))
                    {
                        if ((wkKey.ToString() == "v1.1.4322" || wkKey.ToString() == "v2.0.50727" || wkKey.ToString() == "v3.0" || wkKey.ToString() == "v3.5"))
                        {
                            fullKey = subFolder + @"\" + folder + @"\" + wkKey.ToString();
                            subKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(folder + @"\" + wkKey.ToString(), false);

                            if (Microsoft.Win32.Registry.GetValue(fullKey, regKeyName, null).ToString() == "1")
                            {
                                rtnKey = wkKey.ToString() + "（インストール済）";
                            }
                            else
                            {
                                rtnKey = wkKey.ToString() + "（インストールされていない）";
                            }

                        }
                        else
                        {
                            try
                            {
                                fullKey = subFolder + @"\" + folder + @"\" + wkKey.ToString() + @"\" + "client";
                                subKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(folder + @"\" + wkKey.ToString() + @"\" + "client", false);

                                if (Microsoft.Win32.Registry.GetValue(fullKey, regKeyName, null).ToString() == "1")
                                {
                                    rtnKey = wkKey.ToString() + "（インストール済）";
                                }
                                else
                                {
                                    rtnKey = wkKey.ToString() + "（インストールされていない）";
                                }
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                        }

                        // When the version key has a subkey named by langID, its Install value
                        // replaces the text with a language-pack status. A missing Install value
                        // makes ToString throw; for the listed versions this ends the whole loop
                        // in the outer catch and returns the failure message.
                        foreach (String name in subKey.GetSubKeyNames())
                        {
                            if (name == langID)
                            {
                                fullKey = fullKey + @"\" + langID;
                                if (Microsoft.Win32.Registry.GetValue(fullKey, regKeyName, null).ToString() == "1")
                                {
                                    rtnKey = wkKey.ToString() + "（日本語化パックインストール済）";
                                    break;
                                }
                                rtnKey = wkKey.ToString() + "（日本語化パックインストールされていない）";
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                rtnKey = "情報が取得できませんでした。";
            }

            return "【.Net Framework】" + rtnKey;

        }

        #endregion

        /// <summary>
        /// 年月日の構造体
        /// </summary>
        public struct nengappi_status
        {
            /// <summary>
            /// Era date split into string parts: era code or abbreviation, two-digit year, month
            /// and day, as produced by SetWareki_CD_YMD_Status. The indexer maps 0 to 3 onto gengo,
            /// year, month and day and throws NullReferenceException for any other index; as this
            /// is a struct, setting through the indexer on a copy leaves the original unchanged.
            /// </summary>
            public string gengo;
            public string year;
            public string month;
            public string day;

            /// <summary>
            /// Structの配列化の作成
            /// </summary>
            [IndexerName("item")]
            public string this[int index] { 
                get
                {
                    switch (index)
                    {
                        case 0:
                            return gengo;
                        case 1:
                            return year;
                        case 2:
                            return month;
                        case 3:
                            return day;
                        default:
                            throw new System.NullReferenceException();
                    }
                }
                set
                {
                    switch (index)
                    {
                        case 0:
                            gengo = value;
                            break;
                        case 1:
                            year = value;
                            break;
                        case 2:
                            month = value;
                            break;
                        case 3:
                            day = value;
                            break;
                        default:
                            throw new System.NullReferenceException();
                    }
                } 
            }
        }
        /// <summary>
        /// One row for setComboBoxSelectionData: value, text and a sort number kept as a string
        /// that must convert to an integer. The indexer maps 0 to 2 onto the fields in that order
        /// and throws NullReferenceException for any other index.
        /// </summary>
        public struct combo_statues
        {
            public string cmbValue;
            public string cmbText;
            public string cmbSortNo;

            /// <summary>
            /// Structの配列化の作成
            /// </summary>
            [IndexerName("item")]
            public string this[int index] { 
                get
                {
                    switch (index)
                    {
                        case 0:
                            return cmbValue;
                        case 1:
                            return cmbText;
                        case 2:
                            return cmbSortNo;
                        default:
                            throw new System.NullReferenceException();
                    }
                }
                set
                {
                    switch (index)
                    {
                        case 0:
                            cmbValue = value;
                            break;
                        case 1:
                            cmbText = value;
                            break;
                        case 2:
                            cmbSortNo = value;
                            break;
                        default:
                            throw new System.NullReferenceException();
                    }
                } 
            }
        }

        /// <summary>
        /// 年月日情報の定数
        /// </summary>
        public enum SetComboType
        {
            Nen = 1, Tuki = 2, Hi = 3
        }

        /// <summary>
        /// One row of the properties file: codeId groups rows, codeVlue is the stored value,
        /// codeName, codeSinp1 and codeSinp2 are the three display texts, and sortNo1 to sortNo4
        /// are sort columns where 0 hides the row for that column. parsePropertiesAllInfo never
        /// fills yoto or delFlg; getCodeList2 sets them.
        /// </summary>
        public struct codeProparties
        {
            public string codeId;
            public string codeVlue;
            public string codeName;
            public string codeSinp1;
            public string codeSinp2;
            public string yoto;
            public int sortNo1;
            public int sortNo2;
            public int sortNo3;
            public int sortNo4;
            public string delFlg;
        }

        public struct comboData
        {
            public string value;
            public string text;
            public string etc;
        }

        /// <summary>
        /// One era as derived by getRegJpnEras: code, name and two abbreviations from the CWBA001
        /// rows, start date from that row's sort columns, end date from the next row, and sortNo1
        /// to sortNo3 holding 0 or 1 eligibility flags with sortNo4 always 0.
        /// </summary>
        public struct regJpnEra
        {
            public string codeVlue;
            public string codeName;
            public string codeSinp1;
            public string codeSinp2;
            public DateTime startDate;
            public DateTime endDate;
            public int sortNo1;
            public int sortNo2;
            public int sortNo3;
            public int sortNo4;
        }

        /// <summary>
        /// Era bounds from setWarekiStEdData as strings: four-digit years and two-digit months and
        /// days, e.g. "1990", "01", "08". Every field stays null when the era code is not found.
        /// </summary>
        public struct warekiStartEndDate
        {
            public string warekiStartYear;
            public string warekiStartMonth;
            public string warekiStartDay;
            public string warekiEndYear;
            public string warekiEndMonth;
            public string warekiEndDay;
        }

    }
}
