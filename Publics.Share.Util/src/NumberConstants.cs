using Microsoft.VisualBasic;

namespace Publics.Share.Util
{
    /// <summary>
    /// Named lengths and numeric strings used for comparisons and validation. LENGTH_n is an int of
    /// value n and STRING_n is the decimal text of n, so STRING_n equals LENGTH_n.ToString() where
    /// both exist. LENGTH_ covers 0 to 20 plus 30, 40, 50 and 100; STRING_ covers 0 to 20 plus 30,
    /// 40, 50, 60 and 100, so 60 exists only as a string. These are const, so their values are
    /// copied into callers at build time, and changing one needs the callers rebuilt.
    /// </summary>
    public class NumberConstants
    {
        /// <summary>
        /// 0桁
        /// </summary>
        public const int LENGTH_0 = 0;

        /// <summary>
        /// 1桁
        /// </summary>
        public const int LENGTH_1 = 1;

        /// <summary>
        /// 2桁
        /// </summary>
        public const int LENGTH_2 = 2;

        /// <summary>
        /// 3桁
        /// </summary>
        public const int LENGTH_3 = 3;

        /// <summary>
        /// 4桁
        /// </summary>
        public const int LENGTH_4 = 4;

        /// <summary>
        /// 5桁
        /// </summary>
        public const int LENGTH_5 = 5;

        /// <summary>
        /// 6桁
        /// </summary>
        public const int LENGTH_6 = 6;

        /// <summary>
        /// 7桁
        /// </summary>
        public const int LENGTH_7 = 7;

        /// <summary>
        /// 8桁
        /// </summary>
        public const int LENGTH_8 = 8;

        /// <summary>
        /// 9桁
        /// </summary>
        public const int LENGTH_9 = 9;

        /// <summary>
        /// 10桁
        /// </summary>
        public const int LENGTH_10 = 10;

        /// <summary>
        /// 11桁
        /// </summary>
        public const int LENGTH_11 = 11;

        /// <summary>
        /// 12桁
        /// </summary>
        public const int LENGTH_12 = 12;

        /// <summary>
        /// 13桁
        /// </summary>
        public const int LENGTH_13 = 13;

        /// <summary>
        /// 14桁
        /// </summary>
        public const int LENGTH_14 = 14;

        /// <summary>
        /// 15桁
        /// </summary>
        public const int LENGTH_15 = 15;

        /// <summary>
        /// 16桁
        /// </summary>
        public const int LENGTH_16 = 16;

        /// <summary>
        /// 17桁
        /// </summary>
        public const int LENGTH_17 = 17;

        /// <summary>
        /// 18桁
        /// </summary>
        public const int LENGTH_18 = 18;

        /// <summary>
        /// 19桁
        /// </summary>
        public const int LENGTH_19 = 19;

        /// <summary>
        /// 20桁
        /// </summary>
        public const int LENGTH_20 = 20;

        /// <summary>
        /// 30桁
        /// </summary>
        public const int LENGTH_30 = 30;

        /// <summary>
        /// 40桁
        /// </summary>
        public const int LENGTH_40 = 40;

        /// <summary>
        /// 50桁
        /// </summary>
        public const int LENGTH_50 = 50;

        /// <summary>
        /// 100桁
        /// </summary>
        public const int LENGTH_100 = 100;

        /// <summary>
        /// 数値「0」
        /// </summary>
        public const string STRING_0 = "0";

        /// <summary>
        /// 数値「1」
        /// </summary>
        public const string STRING_1 = "1";

        /// <summary>
        /// 数値「2」
        /// </summary>
        public const string STRING_2 = "2";

        /// <summary>
        /// 数値「3」
        /// </summary>
        public const string STRING_3 = "3";

        /// <summary>
        /// 数値「4」
        /// </summary>
        public const string STRING_4 = "4";

        /// <summary>
        /// 数値「5」
        /// </summary>
        public const string STRING_5 = "5";

        /// <summary>
        /// 数値「6」
        /// </summary>
        public const string STRING_6 = "6";

        /// <summary>
        /// 数値「7」
        /// </summary>
        public const string STRING_7 = "7";

        /// <summary>
        /// 数値「8」
        /// </summary>
        public const string STRING_8 = "8";

        /// <summary>
        /// 数値「9」
        /// </summary>
        public const string STRING_9 = "9";

        /// <summary>
        /// 数値「10」
        /// </summary>
        public const string STRING_10 = "10";

        /// <summary>
        /// 数値「11」
        /// </summary>
        public const string STRING_11 = "11";

        /// <summary>
        /// 数値「12」
        /// </summary>
        public const string STRING_12 = "12";

        /// <summary>
        /// 数値「13」
        /// </summary>
        public const string STRING_13 = "13";

        /// <summary>
        /// 数値「14」
        /// </summary>
        public const string STRING_14 = "14";

        /// <summary>
        /// 数値「15」
        /// </summary>
        public const string STRING_15 = "15";

        /// <summary>
        /// 数値「16」
        /// </summary>
        public const string STRING_16 = "16";

        /// <summary>
        /// 数値「17」
        /// </summary>
        public const string STRING_17 = "17";

        /// <summary>
        /// 数値「18」
        /// </summary>
        public const string STRING_18 = "18";

        /// <summary>
        /// 数値「19」
        /// </summary>
        public const string STRING_19 = "19";

        /// <summary>
        /// 数値「20」
        /// </summary>
        public const string STRING_20 = "20";

        /// <summary>
        /// 数値「30」
        /// </summary>
        public const string STRING_30 = "30";

        /// <summary>
        /// 数値「40」
        /// </summary>
        public const string STRING_40 = "40";

        /// <summary>
        /// 数値「50」
        /// </summary>
        public const string STRING_50 = "50";

        /// <summary>
        /// 数値「60」
        /// </summary>
        public const string STRING_60 = "60";

        /// <summary>
        /// 数値「100」
        /// </summary>
        public const string STRING_100 = "100";
    }
}
