/*
 * Checks the fields of a billing record against per-field rule lists and collects one error object
 * for each field that breaks a rule. Each *_CHECK_TYPE_LIST method returns a flat list that mixes
 * check-type names with their arguments: a length after a length check, a minimum and maximum
 * after the range check, or a code list after the code check. formatCheck walks that list with an
 * index, hands each name to a predicate, and moves the index past any arguments that name used. A
 * failing predicate appends an error built by the shared CommErr instance and ends the walk for
 * that field. Nearly every predicate accepts an empty value, so only the required checks, placed
 * first in a list, reject empty input. Code lists are fetched through getCheckTypeList, via
 * Common.getCodeList, each time a list that contains a code check is built.
 */
namespace Publics.Share.Util
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;

    /// <summary>
    /// フォーマットチェック共通
    /// </summary>
    public static class FormatCheckMod
    {
        #region 定数

        /// <summary>
        /// 半角カナの一覧
        /// </summary>
        private const string HANKAKU_KANA_LIST = "ｱｲｳｴｵｧｨｩｪｫｶｷｸｹｺｻｼｽｾｿﾀﾁﾂｯﾃﾄﾅﾆﾇﾈﾉﾊﾋﾌﾍﾎﾏﾐﾑﾒﾓﾔﾕﾖｬｭｮﾗﾘﾙﾚﾛﾜｦﾝﾟﾞｰ･､｡｢｣";

        /// <summary>
        /// 全角カナの一覧
        /// </summary>
        private const string ZENKAKU_KANA_LIST = "アイウヴエオァィゥェォカキクケコヵヶガギグゲゴサシスセソザジズゼゾタチツテトダヂヅデドナニヌネノハヒフヘホバビブベボパピプペポマミムメモヤユヨャュョラリルレロ　ワヮヰヱヲッンー　。．・ヽヾゝゞ〃々゛゜ー―‐－°″";

        /// <summary>
        /// 全角英数カナの一覧
        /// </summary>
        private const string ZENKAKU_KANAEX_LIST = "０１２３４５６７８９ＡＢＣＤＥＦＧＨＩＪＫＬＭＮＯＰＱＲＳＴＵＶＷＸＹＺアイウエオカキクケコサシスセソタチツテトナニヌネノハヒフヘホマミムメモヤユヨラリルレロワヲン（）－．／，　ガギグゲゴザジズゼゾダヂヅデドバビブベボパピプペポヴ";

        /// <summary>
        /// 全角英数
        /// </summary>
        private const string ZENKAKU_NUM_AND_ALPH = @"^[\s０-９Ａ-Ｚａ-ｚ]+$";

        /// <summary>
        /// 全角英数、記号
        /// </summary>
        private const string ZENKAKU_NUM_AND_ALPH_EX =
            @"^[\s０-９Ａ-Ｚａ-ｚ！／＝＋：＃，＠＄％＿．\\－]+$";

        /// <summary>
        /// 半角英数
        /// </summary>
        private const string NUM_AND_ALPH = @"^[\s0-9A-Za-z]+$";

        /// <summary>
        /// 半角英数、記号
        /// </summary>
        private const string NUM_AND_ALPH_EX = @"^[\s0-9A-Za-z!/=+:#,@$%_.\-]+$";

        /// <summary>
        /// NUMBER
        /// </summary>
        private const string NUM = @"^[0-9]+[0-9]*(\.([0-9]*[0-9]+|[0]+))?$";

        /// <summary>
        /// 郵便番号(xxx-xxxx)
        /// </summary>
        private const string ZIPCODE_PATERN = @"^\d{3}-\d{4}$|^\d{3}$";

        /// <summary>
        /// 通貨
        /// </summary>
        private const string CURRENCY_PATERN = @"^[-]?[0-9]*$";

        /// <summary>
        /// 電話番号
        /// </summary>
        private const string TELCODE_PATERN = @"^[\-\(\)0-9]+$";

        /// <summary>
        /// DEFAULT日付
        /// </summary>
        private const string DEFAULT_DATE = "01";

        /// <summary>
        /// 半角カンマ
        /// </summary>
        private const string KANMA = ",";

        /// <summary>
        /// 半角文字サイズ
        /// </summary>
        private const short NARROW_BYTE_COUNT = 1;

        /// <summary>
        /// 全角文字サイズ
        /// </summary>
        private const short WIDE_BYTE_COUNT = 2;

        /// <summary>
        /// 改行コード回車
        /// </summary>
        private const string KAIGYO_CR = "\\r";

        /// <summary>
        /// 改行コード改行
        /// </summary>
        private const string KAIGYO_LF = "\\n";

        /// <summary>
        /// 改行コード回車改行
        /// </summary>
        private const string KAIGYO_CRLF = "\\r\\n";

        /// <summary>
        /// 元号開始日（明治）
        /// </summary>
        private const string MEIJI_START = "1010908";

        /// <summary>
        /// 元号終了日（明治）
        /// </summary>
        private const string MEIJI_END = "1450729";

        /// <summary>
        /// 元号開始日（大正）
        /// </summary>
        private const string TAISHO_START = "2010730";

        /// <summary>
        /// 元号終了日（大正）
        /// </summary>
        private const string TAISHO_END = "2151224";

        /// <summary>
        /// 元号開始日（昭和）
        /// </summary>
        private const string SHOWA_START = "3011225";

        /// <summary>
        /// 元号終了日（昭和）
        /// </summary>
        private const string SHOWA_END = "3640107";

        /// <summary>
        /// 元号開始日（平成）
        /// </summary>
        private const string HEISEI_START = "4010108";

        /// <summary>
        /// チェック種別（必須チェック）
        /// </summary>
        public const string HISSU_CHECK = "isHissu";

        /// <summary>
        /// チェック種別（データ0のとき必須チェック）
        /// </summary>
        public const string HISSU_CHECK_0_NG = "isHissuZeroNG";

        /// <summary>
        /// チェック種別（データの長さが指定された長さと一致しなければエラー）
        /// </summary>
        public const string FIXED_LENGTH_CHECK = "checkFixedLength";

        /// <summary>
        /// チェック種別（データの長さが指定された長さを超えればエラー）
        /// </summary>
        public const string MIN_LENGTH_CHECK = "checkMinLength";

        /// <summary>
        /// チェック種別（データの長さが指定された長さ未満ならエラー）
        /// </summary>
        public const string MAX_LENGTH_CHECK = "checkMaxLength";

        /// <summary>
        /// チェック種別（データのBYTESが指定されたBYTES以下）
        /// </summary>
        public const string MIN_LENGTH_BYTE_CHECK = "checkMinLengthByte";

        /// <summary>
        /// チェック種別（チェック対象が全角文字以外ならエラー）
        /// </summary>
        public const string ZENKAKU_CHECK = "isZenkaku";

        /// <summary>
        /// チェック種別（チェック対象が全角カナ文字以外ならエラー）
        /// </summary>
        public const string ZENKAKU_KANA_CHECK = "isZenkakuKana";

        /// <summary>
        /// チェック種別（チェック対象が半角文字以外ならエラー）
        /// </summary>
        public const string HANKAKU_CHECK = "isHankaku";

        /// <summary>
        /// チェック種別（チェック対象が半角カナ文字以外ならエラー）
        /// </summary>
        public const string HANKAKU_KANA_CHECK = "isHankakuKana";

        /// <summary>
        /// チェック種別（チェック対象が全角英数字以外ならエラー）
        /// </summary>
        public const string ZENKAKU_ALPHA_NUM_CHECK = "isZenkakuAlphaNum";

        /// <summary>
        /// チェック種別（チェック対象が半角英数字以外ならエラー）
        /// </summary>
        public const string ALPHA_NUM_CHECK = "isAlphaNum";

        /// <summary>
        /// チェック種別（チェック対象がすべて全角でもすべて半角でもなければエラー）
        /// </summary>
        public const string ALL_ZENKAKU_ALL_HANKAKU_CHECK = "AllZenkakuAllHankaku";

        /// <summary>
        /// チェック種別（チェック対象に外字が存在していればエラー）
        /// </summary>
        public const string GAIJI_CHECK = "isGaiji";

        /// <summary>
        /// チェック種別（チェック対象が数値以外ならエラー）
        /// </summary>
        public const string NUMBER_CHECK = "isNumber";

        /// <summary>
        /// チェック種別（チェック対象に半角カンマが存在していればエラー）
        /// </summary>
        public const string HANKAKU_KANMA_CHECK = "isHanKakuKanma";

        /// <summary>
        /// チェック種別（チェック対象の値が指定した値の範囲内でないならエラー）
        /// </summary>
        public const string VALUE_BETWEEN_CHECK = "isValueBetween";

        /// <summary>
        /// チェック種別（チェック対象の値がコードリストに存在しないならエラー）
        /// </summary>
        public const string CODE_CHECK = "checkEqual";

        /// <summary>
        /// チェック種別（改行コードが存在していればエラー）
        /// </summary>
        public const string BREAK_CHECK = "isBreak";

        /// <summary>
        /// チェック種別（西暦日付として正しくなければエラー）
        /// </summary>
        public const string SEIREKI_CHECK = "isSeireki";

        /// <summary>
        /// チェック種別（和暦日付として正しくなければエラー）
        /// </summary>
        public const string WAREKI_CHECK = "isWareki";

        /// <summary>
        /// 桁移動用
        /// </summary>
        public const int MOVE_LENGTH = 8;

        /// <summary>
        /// 結合値計算用
        /// </summary>
        public const int KETSUGO_VALUE = 255;

        /// <summary>
        /// 半角基準値
        /// </summary>
        public const int HANKAKU_VALUE = 34303;

        /// <summary>
        /// 共通ライブラリ：エラーオブジェクト
        /// </summary>
        private static CommErr commErr = new CommErr();

        /// <summary>
        /// 二重引用符
        /// </summary>
        private static string DOUBLE_QUOTE_LEFT = Conversions.ToString(Strings.Chr(-32408));

        /// <summary>
        /// 二重引用符
        /// </summary>
        private static string DOUBLE_QUOTE_RIGHT = Conversions.ToString(Strings.Chr(-32409));

        /// <summary>
        /// 外字判定の境界値
        /// </summary>
        private static int[,] BORDER_VALUE = new int[,]
        {
            { 33197, 33207 },
            { 33216, 33223 },
            { 33231, 33241 },
            { 33257, 33263 },
            { 33272, 33275 },
            { 33344, 33358 },
            { 33369, 33375 },
            { 33402, 33408 },
            { 33435, 33438 },
            { 33522, 33532 },
            { 33687, 33694 },
            { 33719, 33726 },
            { 33751, 33788 },
            { 33889, 33903 },
            { 33938, 33950 },
            { 33983, 34044 },
            { 34112, 34300 },
            { 34368, 34556 },
            { 34624, 34812 },
            { 34880, 34974 },
            { 39027, 39070 },
            { 60069, 60156 },
            { 60224, 60412 },
            { 60480, 60668 },
            { 61165, 61180 },
            { 61248, 61436 },
            { 64064, 64091 },
        };

        /// <summary>
        /// エラーオブジェクト作成用
        /// </summary>
        public struct err_check_object
        {
            /// <summary>
            /// Identifier carried inside the struct; the checks here never read it and only pass
            /// the whole struct on to CommErr.setErrorObject.
            /// </summary>
            public string CheckId;
            /// <summary>
            /// Field name used as the first message argument of every error raised in this class.
            /// </summary>
            public string CheckName;
            /// <summary>
            /// The string every predicate examines; the date checks expect digit strings such as
            /// "20240315".
            /// </summary>
            public string CheckValue;
            /// <summary>
            /// Era code that only the wareki check reads; it is compared against the codeVlue of
            /// each Common.regJpnEras entry.
            /// </summary>
            public string CheckEra;
        }

        #endregion

        #region フォーマットチェック（基本機能）
        /// <summary>
        /// 請求データ全項目のフォーマットチェック
        /// </summary>
        /// <param name="errObjectList">エラーオブジェクト</param>
        /// <param name="seikyuData">請求データ</param>
        /// <returns>エラーオブジェクト</returns>
        public static List<CommErr.err_object> formatCheck(List<CommErr.err_object> errObjectList, SeikyuDataCheckConstants.SeikyuDataCheckObject seikyuData)
        {
            // Each call below checks one indexed element of the record, from seikyu[0] to
            // seikyu[30], with its own rule list; indices 2, 4 and 5 get no rules here. Every call
            // appends to the list it is given and returns that same list, so the reassignments
            // pass one list through all 28 calls.
            SeikyuDataCheckConstants.SeikyuDataCheckObject seikyu = seikyuData;
            // A rule list typed List<string> binds to the overload that copies it into a
            // List<object>; a rule list typed List<object> binds straight to the dispatching
            // overload.
            errObjectList = formatCheck(errObjectList, TEISYUTUSAKI_CD_CHECK_TYPE_LIST(), seikyu[0], null);
            errObjectList = formatCheck(errObjectList, M_HOKEN_CD_CHECK_TYPE_LIST(), seikyu[1], null);
            // This rule list is typed List<object> because its last element is a List<string> of
            // codes, which a string list could not hold.
            errObjectList = formatCheck(errObjectList, BUNBEN_KBN_CHECK_TYPE_LIST(), seikyu[3], null);
            errObjectList = formatCheck(errObjectList, KANYUSEIDO_KBN_CHECK_TYPE_LIST(), seikyu[6], null);
            errObjectList = formatCheck(errObjectList, HON_KAZOK_KBN_CHECK_TYPE_LIST(), seikyu[7], null);
            errObjectList = formatCheck(errObjectList, HIHO_KG_CHECK_TYPE_LIST(), seikyu[8], null);
            errObjectList = formatCheck(errObjectList, HIHO_BG_CHECK_TYPE_LIST(), seikyu[9], null);
            errObjectList = formatCheck(errObjectList, NINPU_SIMEI_CHECK_TYPE_LIST(), seikyu[10], null);
            // Birth date rules: required, half-width, numeric, an 8-character western date, and
            // finally a range check against the era given in the element's CheckEra.
            errObjectList = formatCheck(errObjectList, BIRTH_YMD_CHECK_TYPE_LIST(), seikyu[11], null);
            errObjectList = formatCheck(errObjectList, ZAITAI_SHUSU_CHECK_TYPE_LIST(), seikyu[12], null);
            errObjectList = formatCheck(errObjectList, SHUSAN_YMD_CHECK_TYPE_LIST(), seikyu[13], null);
            errObjectList = formatCheck(errObjectList, SIZAN_UM_CHECK_TYPE_LIST(), seikyu[14], null);
            errObjectList = formatCheck(errObjectList, SYUSAN_SU_CHECK_TYPE_LIST(), seikyu[15], null);
            errObjectList = formatCheck(errObjectList, NYUIN_NISU_CHECK_TYPE_LIST(), seikyu[16], null);
            errObjectList = formatCheck(errObjectList, SANKAIRYO_BUNBENKBN_CHECK_TYPE_LIST(), seikyu[17], null);
            errObjectList = formatCheck(errObjectList, NYUIN_RYO_CHECK_TYPE_LIST(), seikyu[18], null);
            errObjectList = formatCheck(errObjectList, SITURYO_SAGAKU_CHECK_TYPE_LIST(), seikyu[19], null);
            errObjectList = formatCheck(errObjectList, BUNBENKAIJO_RYO_CHECK_TYPE_LIST(), seikyu[20], null);
            errObjectList = formatCheck(errObjectList, BUNBEN_RYO_CHECK_TYPE_LIST(), seikyu[21], null);
            errObjectList = formatCheck(errObjectList, SINSEIJI_HOIKURYO_CHECK_TYPE_LIST(), seikyu[22], null);
            errObjectList = formatCheck(errObjectList, KENSAYAKUZAI_RYO_CHECK_TYPE_LIST(), seikyu[23], null);
            errObjectList = formatCheck(errObjectList, SYOCHITEATE_RYO_CHECK_TYPE_LIST(), seikyu[24], null);
            errObjectList = formatCheck(errObjectList, SANKAIRYO_HOSYO_CHECK_TYPE_LIST(), seikyu[25], null);
            errObjectList = formatCheck(errObjectList, SONOTA_CHECK_TYPE_LIST(), seikyu[26], null);
            errObjectList = formatCheck(errObjectList, ICHIBUFUTAN_KIN_CHECK_TYPE_LIST(), seikyu[27], null);
            errObjectList = formatCheck(errObjectList, NINPU_GOKEIKIN_CHECK_TYPE_LIST(), seikyu[28], null);
            errObjectList = formatCheck(errObjectList, DAIRI_UKETORIGAK_CHECK_TYPE_LIST(), seikyu[29], null);
            // The remarks rules have no required check, so an empty remark passes every rule.
            errObjectList = formatCheck(errObjectList, BIKO_CHECK_TYPE_LIST(), seikyu[30], null);
            return errObjectList;
        }
        #endregion

        #region フォーマットチェック（データ種別ごとに一定方式で呼び出す機能）

        /// <summary>
        /// 提出先コードのフォーマットチェック:必須
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<string> TEISYUTUSAKI_CD_CHECK_TYPE_LIST()
        {
            // Only presence is checked, so any non-empty content passes.
            return new List<string>
            {
                // 必須チェック
                FormatCheckMod.HISSU_CHECK
            };
        }

        /// <summary>
        /// 医療保険者コードのフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<string> M_HOKEN_CD_CHECK_TYPE_LIST()
        {
            // The "8" after MIN_LENGTH_CHECK is that check's argument, and checkMinLength passes
            // values of at most 8 characters. For example, "123456789" fails with MWMA0002E and
            // the remaining checks for this field are skipped.
            return new List<string>
            {
                // 必須チェック
                FormatCheckMod.HISSU_CHECK,
                // 文字数チェック
                FormatCheckMod.MIN_LENGTH_CHECK, "8",
                // 半角
                FormatCheckMod.HANKAKU_CHECK,
                // 数値
                FormatCheckMod.NUMBER_CHECK
            };
        }

        /// <summary>
        /// 分べん区分のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<object> BUNBEN_KBN_CHECK_TYPE_LIST()
        {
            // CODE_CHECK has to be followed by its code list, because the dispatcher casts element
            // i+1 to List<string> and then skips over it. getCheckTypeList runs a new code-list
            // lookup every time this method is called.
            return new List<object>
            {
                // 必須チェック
                FormatCheckMod.HISSU_CHECK,
                FormatCheckMod.FIXED_LENGTH_CHECK,"1",
                // 半角
                FormatCheckMod.HANKAKU_CHECK,
                // 数値
                FormatCheckMod.NUMBER_CHECK,
                // コードリスト存在チェック
                FormatCheckMod.CODE_CHECK,getCheckTypeList("CWBA003")
            };
        }

        /// <summary>
        /// 加入制度区分のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<object> KANYUSEIDO_KBN_CHECK_TYPE_LIST()
        {
            // The same rule pattern as the other one-character code fields, but checked against
            // the codes fetched for "CWBA004".
            return new List<object>
            {
                // 必須チェック
                FormatCheckMod.HISSU_CHECK,
                FormatCheckMod.FIXED_LENGTH_CHECK,"1",
                // 半角
                FormatCheckMod.HANKAKU_CHECK,
                // 数値
                FormatCheckMod.NUMBER_CHECK,
                // コードリスト存在チェック
                FormatCheckMod.CODE_CHECK,getCheckTypeList("CWBA004")
            };
        }

        /// <summary>
        /// 本人家族区分のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<object> HON_KAZOK_KBN_CHECK_TYPE_LIST()
        {
            // The allowed codes for this field come from the list fetched for "CWBA005".
            return new List<object>
            {
                // 必須チェック
                FormatCheckMod.HISSU_CHECK,
                FormatCheckMod.FIXED_LENGTH_CHECK,"1",
                // 半角
                FormatCheckMod.HANKAKU_CHECK,
                // 数値
                FormatCheckMod.NUMBER_CHECK,
                // コードリスト存在チェック
                FormatCheckMod.CODE_CHECK,getCheckTypeList("CWBA005")
            };
        }

        /// <summary>
        /// 被保険者記号のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<string> HIHO_KG_CHECK_TYPE_LIST()
        {
            // There is no required check, so an empty symbol passes. Any other value must have at
            // most 19 characters, be all full-width or all half-width, contain no CR, LF or
            // half-width comma, and contain no character whose code falls inside a BORDER_VALUE
            // range.
            return new List<string>
            {
                // 文字数チェック
                FormatCheckMod.MIN_LENGTH_CHECK, "19",
                // 全角OR半角
                FormatCheckMod.ALL_ZENKAKU_ALL_HANKAKU_CHECK,
                // 改行コードチェック
                FormatCheckMod.BREAK_CHECK,
                // 半角カンマチェック
                FormatCheckMod.HANKAKU_KANMA_CHECK,
                // 外字チェック
                FormatCheckMod.GAIJI_CHECK
            };
        }

        /// <summary>
        /// 被保険者番号のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<string> HIHO_BG_CHECK_TYPE_LIST()
        {
            // The same rules as the symbol field, preceded by a required check, so an empty number
            // stops at MWMA0001E before any other rule runs.
            return new List<string>
            {
                // 必須チェック
                FormatCheckMod.HISSU_CHECK,
                // 文字数チェック
                FormatCheckMod.MIN_LENGTH_CHECK, "19",
                // 全角OR半角
                FormatCheckMod.ALL_ZENKAKU_ALL_HANKAKU_CHECK,
                // 改行コードチェック
                FormatCheckMod.BREAK_CHECK,
                // 半角カンマチェック
                FormatCheckMod.HANKAKU_KANMA_CHECK,
                // 外字チェック
                FormatCheckMod.GAIJI_CHECK
            };
        }

        /// <summary>
        /// 妊婦氏名のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<string> NINPU_SIMEI_CHECK_TYPE_LIST()
        {
            // The name must fit in 20 characters and use only characters from ZENKAKU_KANA_LIST or
            // the two extra characters built from Chr codes. The list contains the full-width
            // space, so a spaced name can pass.
            return new List<string>
            {
                // 必須チェック
                FormatCheckMod.HISSU_CHECK,
                // 文字数チェック
                FormatCheckMod.MIN_LENGTH_CHECK, "20",
                // 全角カナ
                FormatCheckMod.ZENKAKU_KANA_CHECK,
                // 改行コードチェック
                FormatCheckMod.BREAK_CHECK,
                // 半角カンマチェック
                FormatCheckMod.HANKAKU_KANMA_CHECK
            };
        }

        /// <summary>
        /// 生年月日のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<string> BIRTH_YMD_CHECK_TYPE_LIST()
        {
            // SEIREKI_CHECK reads the "8" at i+1 without moving past it, so the next pass meets
            // "8" as a check type. "8" matches no branch, so nothing happens and the walk
            // continues to WAREKI_CHECK.
            return new List<string>
            {
                // 必須チェック
                FormatCheckMod.HISSU_CHECK,
                // 半角
                FormatCheckMod.HANKAKU_CHECK,
                // 数値
                FormatCheckMod.NUMBER_CHECK,
                FormatCheckMod.SEIREKI_CHECK, "8",
                FormatCheckMod.WAREKI_CHECK
            };
        }

        /// <summary>
        /// 在胎週数のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<string> ZAITAI_SHUSU_CHECK_TYPE_LIST()
        {
            // The zero-rejecting required check comes first. VALUE_BETWEEN_CHECK has no arguments
            // inside the initializer; it takes the two entries appended just below as its minimum
            // and maximum.
            List<string> str = new List<string>
            {
                // 必須チェック
                FormatCheckMod.HISSU_CHECK_0_NG, // "isHissuZeroNG"
                // 文字数チェック
                FormatCheckMod.MIN_LENGTH_CHECK, "2",
                // 半角
                FormatCheckMod.HANKAKU_CHECK,
                // 数値
                FormatCheckMod.NUMBER_CHECK,
                FormatCheckMod.HANKAKU_KANMA_CHECK,
                // 範囲チェック
                FormatCheckMod.VALUE_BETWEEN_CHECK
            };

            // The minimum and maximum must be the two entries directly after VALUE_BETWEEN_CHECK.
            // Strings.StrDup(2, "9") yields "99", so the accepted inclusive range is 12 to 99.
            str.Add("12");
            str.Add(Strings.StrDup(2, "9"));

            return str;
        }

        /// <summary>
        /// 出産年月日のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<string> SHUSAN_YMD_CHECK_TYPE_LIST()
        {
            return new List<string>
            {
                // 必須チェック
                FormatCheckMod.HISSU_CHECK,
                // 半角
                FormatCheckMod.HANKAKU_CHECK,
                // 数値
                FormatCheckMod.NUMBER_CHECK,
                FormatCheckMod.SEIREKI_CHECK, "8",
                FormatCheckMod.WAREKI_CHECK
            };
        }

        /// <summary>
        /// 死産有無のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<object> SIZAN_UM_CHECK_TYPE_LIST()
        {
            return new List<object>
            {
                // 必須チェック
                FormatCheckMod.HISSU_CHECK,
                FormatCheckMod.FIXED_LENGTH_CHECK,"1",
                // 半角
                FormatCheckMod.HANKAKU_CHECK,
                // 数値
                FormatCheckMod.NUMBER_CHECK,
                // コードリスト存在チェック
                FormatCheckMod.CODE_CHECK,getCheckTypeList("CWBA006")
            };
        }

        /// <summary>
        /// 出産数のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<string> SYUSAN_SU_CHECK_TYPE_LIST()
        {
            // A fixed length of 1 together with the appended range limits this field to a single
            // digit within the bounds set below.
            List<string> str = new List<string>
            {
                // 必須チェック
                FormatCheckMod.HISSU_CHECK_0_NG, // "isHissuZeroNG"
                // 桁数チェック
                FormatCheckMod.FIXED_LENGTH_CHECK, "1",
                // 半角
                FormatCheckMod.HANKAKU_CHECK,
                // 数値
                FormatCheckMod.NUMBER_CHECK,
                // 範囲チェック
                FormatCheckMod.VALUE_BETWEEN_CHECK
			};
            // Strings.StrDup(1, "9") yields "9", which gives an inclusive range of 1 to 9.
            str.Add("1");
            str.Add(Strings.StrDup(1, "9"));
            return str;
        }

        /// <summary>
        /// 入院日数のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<string> NYUIN_NISU_CHECK_TYPE_LIST()
        {
            // The range bounds are appended below instead of being placed in the initializer, so
            // VALUE_BETWEEN_CHECK stays the last entry the initializer adds.
            List<string> str = new List<string>
            {
                // 必須チェック
                FormatCheckMod.HISSU_CHECK,
                // 文字数チェック
                FormatCheckMod.MIN_LENGTH_CHECK, "3",
                // 半角
                FormatCheckMod.HANKAKU_CHECK,
                // 数値
                FormatCheckMod.NUMBER_CHECK,
                FormatCheckMod.HANKAKU_KANMA_CHECK,
                // 範囲チェック
                FormatCheckMod.VALUE_BETWEEN_CHECK
			};

            // Strings.StrDup(3, "9") yields "999", so days from 1 to 999 pass, which matches the
            // 3-character limit above.
            str.Add("1");
            str.Add(Strings.StrDup(3, "9"));

            return str;
        }

        /// <summary>
        /// 産科医療補償制度区分のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<object> SANKAIRYO_BUNBENKBN_CHECK_TYPE_LIST()
        {
            // The allowed codes for this field come from the list fetched for "CWBA008".
            return new List<object>
            {
                // 必須チェック
                FormatCheckMod.HISSU_CHECK,
                FormatCheckMod.FIXED_LENGTH_CHECK,"1",
                // 半角
                FormatCheckMod.HANKAKU_CHECK,
                // 数値
                FormatCheckMod.NUMBER_CHECK,
                // コードリスト存在チェック
                FormatCheckMod.CODE_CHECK,getCheckTypeList("CWBA008")
            };
        }

        /// <summary>
        /// 入院料のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<string> NYUIN_RYO_CHECK_TYPE_LIST()
        {
            // Amount fields allow up to 8 half-width characters that match the NUM pattern and
            // contain no comma; an empty amount passes. For "1,000" the length and half-width
            // checks pass, then NUM fails with MWMA0007E, so the comma check is never reached.
            return new List<string>
            {
                // 文字数チェック
                FormatCheckMod.MIN_LENGTH_CHECK, "8",
                // 半角
                FormatCheckMod.HANKAKU_CHECK,
                // 数値
                FormatCheckMod.NUMBER_CHECK,
                FormatCheckMod.HANKAKU_KANMA_CHECK
            };
        }

        /// <summary>
        /// 室料差額のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<string> SITURYO_SAGAKU_CHECK_TYPE_LIST()
        {
            // The same amount rules as the hospitalization fee: optional, at most 8 characters,
            // half-width and numeric.
            return new List<string>
            {
                // 文字数チェック
                FormatCheckMod.MIN_LENGTH_CHECK, "8",
                // 半角
                FormatCheckMod.HANKAKU_CHECK,
                // 数値
                FormatCheckMod.NUMBER_CHECK,
                FormatCheckMod.HANKAKU_KANMA_CHECK
            };
        }


        /// <summary>
        /// 分べん介助料のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<string> BUNBENKAIJO_RYO_CHECK_TYPE_LIST()
        {
            // The same optional 8-character numeric amount rules.
            return new List<string>
            {
                // 文字数チェック
                FormatCheckMod.MIN_LENGTH_CHECK, "8",
                // 半角
                FormatCheckMod.HANKAKU_CHECK,
                // 数値
                FormatCheckMod.NUMBER_CHECK,
                FormatCheckMod.HANKAKU_KANMA_CHECK
            };
        }

        /// <summary>
        /// 分べん料のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<string> BUNBEN_RYO_CHECK_TYPE_LIST()
        {
            // The same optional 8-character numeric amount rules.
            return new List<string>
            {
                // 文字数チェック
                FormatCheckMod.MIN_LENGTH_CHECK, "8",
                // 半角
                FormatCheckMod.HANKAKU_CHECK,
                // 数値
                FormatCheckMod.NUMBER_CHECK,
                FormatCheckMod.HANKAKU_KANMA_CHECK
            };
        }

        /// <summary>
        /// 新生児管理保育料のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<string> SINSEIJI_HOIKURYO_CHECK_TYPE_LIST()
        {
            // The same optional 8-character numeric amount rules.
            return new List<string>
            {
                // 文字数チェック
                FormatCheckMod.MIN_LENGTH_CHECK, "8",
                // 半角
                FormatCheckMod.HANKAKU_CHECK,
                // 数値
                FormatCheckMod.NUMBER_CHECK,
                FormatCheckMod.HANKAKU_KANMA_CHECK
            };
        }

        /// <summary>
        /// 検査・薬剤料のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<string> KENSAYAKUZAI_RYO_CHECK_TYPE_LIST()
        {
            // The same optional 8-character numeric amount rules.
            return new List<string>
            {
                // 文字数チェック
                FormatCheckMod.MIN_LENGTH_CHECK, "8",
                // 半角
                FormatCheckMod.HANKAKU_CHECK,
                // 数値
                FormatCheckMod.NUMBER_CHECK,
                FormatCheckMod.HANKAKU_KANMA_CHECK
            };
        }

        /// <summary>
        /// 処置・手当料のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<string> SYOCHITEATE_RYO_CHECK_TYPE_LIST()
        {
            // The same optional 8-character numeric amount rules.
            return new List<string>
            {
                // 文字数チェック
                FormatCheckMod.MIN_LENGTH_CHECK, "8",
                // 半角
                FormatCheckMod.HANKAKU_CHECK,
                // 数値
                FormatCheckMod.NUMBER_CHECK,
                FormatCheckMod.HANKAKU_KANMA_CHECK
            };
        }

        /// <summary>
        /// 産科医療補償制度の金額のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<string> SANKAIRYO_HOSYO_CHECK_TYPE_LIST()
        {
            // This amount is limited to 6 characters instead of 8; the other rules are the same.
            return new List<string>
            {
                // 文字数チェック
                FormatCheckMod.MIN_LENGTH_CHECK, "6",
                // 半角
                FormatCheckMod.HANKAKU_CHECK,
                // 数値
                FormatCheckMod.NUMBER_CHECK,
                FormatCheckMod.HANKAKU_KANMA_CHECK
            };
        }

        /// <summary>
        /// その他のフォーマットチェック
        /// </summary>
        /// <returns> 入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<string> SONOTA_CHECK_TYPE_LIST()
        {
            // The same optional 8-character numeric amount rules.
            return new List<string>
            {
                // 文字数チェック
                FormatCheckMod.MIN_LENGTH_CHECK, "8",
                // 半角
                FormatCheckMod.HANKAKU_CHECK,
                // 数値
                FormatCheckMod.NUMBER_CHECK,
                FormatCheckMod.HANKAKU_KANMA_CHECK
            };
        }

        /// <summary>
        /// 一部負担金のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<string> ICHIBUFUTAN_KIN_CHECK_TYPE_LIST()
        {
            // The same optional 8-character numeric amount rules.
            return new List<string>
            {
                // 文字数チェック
                FormatCheckMod.MIN_LENGTH_CHECK, "8",
                // 半角
                FormatCheckMod.HANKAKU_CHECK,
                // 数値
                FormatCheckMod.NUMBER_CHECK,
                FormatCheckMod.HANKAKU_KANMA_CHECK
            };
        }

        /// <summary>
        /// 妊婦合計金額のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<string> NINPU_GOKEIKIN_CHECK_TYPE_LIST()
        {
            // Only the 8-character limit applies, so any characters, including non-digits, pass
            // while they fit.
            return new List<string>
            {
                // 文字数チェック
                FormatCheckMod.MIN_LENGTH_CHECK, "8"
            };
        }

        /// <summary>
        /// 代理受取額のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<string> DAIRI_UKETORIGAK_CHECK_TYPE_LIST()
        {
            // Unlike the other amounts, this one starts with the zero-rejecting required check, so
            // a value that Common.isEmptyAndZero reports as empty or zero is reported as missing.
            return new List<string>
            {
                // 必須チェック
                FormatCheckMod.HISSU_CHECK_0_NG,
                // 文字数チェック
                FormatCheckMod.MIN_LENGTH_CHECK, "8",
                // 半角
                FormatCheckMod.HANKAKU_CHECK,
                // 数値
                FormatCheckMod.NUMBER_CHECK,
                FormatCheckMod.HANKAKU_KANMA_CHECK
            };
        }

        /// <summary>
        /// 備考のフォーマットチェック
        /// </summary>
        /// <returns>入力値フォーマットチェック敵用機能用共通情報部品</returns>
        public static List<string> BIKO_CHECK_TYPE_LIST()
        {
            // The limit is counted in bytes, not characters. Under a double-byte Encoding.Default,
            // 30 full-width characters already reach 60 bytes.
            return new List<string>
            {
                // 文字バイト数チェック
                FormatCheckMod.MIN_LENGTH_BYTE_CHECK, "60",
                // 改行コードチェック
                FormatCheckMod.BREAK_CHECK,
                // 半角カンマチェック
                FormatCheckMod.HANKAKU_KANMA_CHECK,
                // 外字チェック
                FormatCheckMod.GAIJI_CHECK
            };
        }
        #endregion

        #region フォーマットチェック（チェックの種類ごとの基本機能）

        /// <summary>
        /// チェック関数
        /// 詳細はexcel仕様書を見てください
        /// </summary>
        /// <param name="errObjectList">エラーオブジェクト</param>
        /// <param name="checkTypeList">チェック種別、チェック値...　（可変長引数）</param>
        /// <param name="checkObject">チェック対象</param>
        /// <param name="errIds">エラーID</param>
        /// <returns>エラーオブジェクト</returns>
        public static List<CommErr.err_object> formatCheck(List<CommErr.err_object> errObjectList, List<string> checkTypeList,
                                                                  FormatCheckMod.err_check_object checkObject, List<string> errIds = null)
        {
            // 可変長の引数をオブジェクト型のリストに格納
            List<object> checkArgList = new List<object>();
            // A List<string> cannot be passed where a List<object> is expected, because generic
            // lists are invariant, so each element is copied into a new object list.
            foreach (string checkType in checkTypeList)
            {
                checkArgList.Add(checkType);
            }

            // errIds is forwarded unchanged; the dispatching overload does not read it.
            return formatCheck(errObjectList, checkArgList, checkObject, errIds);
        }

        /// <summary>
		/// チェック関数(汎用化したもの)
		/// </summary>
        /// <param name="errObjectList">エラーオブジェクト</param>
        /// <param name="checkTypeList">チェック種別、チェック値...</param>
        /// <param name="checkObject">チェック対象</param>
        /// <param name="errIds">エラーID</param>
        /// <returns>エラーオブジェクト</returns>
        public static List<CommErr.err_object> formatCheck(List<CommErr.err_object> errObjectList, List<object> checkTypeList,
                                                                  FormatCheckMod.err_check_object checkObject, List<string> errIds = null)
        {
            // loopTo is fixed from Count once, before the loop starts. The branches also advance i
            // themselves to step over the arguments of the check just handled.
            for (int i = 0, loopTo = checkTypeList.Count - 1; i <= loopTo; i++)
            {
                // An element reached here is treated as a check-type name; argument elements are
                // normally skipped by the branch that used them.
                object checkType = checkTypeList[i];

                // 必須チェック
                if (Operators.ConditionalCompareObjectEqual(checkType, FormatCheckMod.HISSU_CHECK, false))
                {
                    // The required check sits first in each list that has one, so an empty
                    // required field reports only MWMA0001E.
                    if (!isHissu(checkObject.CheckValue))
                    {
                        // The break stops all later checks for this field, so one field adds at
                        // most one error from these branches.
                        errObjectList.Add(commErr.setErrorObject("MWMA0001E", checkObject, new string[] {checkObject.CheckName }));
                        break;
                    }
                }
                // データ0のとき必須チェック
                else if (Operators.ConditionalCompareObjectEqual(checkType, FormatCheckMod.HISSU_CHECK_0_NG, false))
                {
                    // Common.isEmptyAndZero decides what counts as missing here, and zero is
                    // included in that.
                    if (!isHissuZeroNG(checkObject.CheckValue))
                    {
                        errObjectList.Add(commErr.setErrorObject("MWMA0001E", checkObject, new string[] { checkObject.CheckName }));
                        break;
                    }
                }
                // チェックリスト：入力された文字列の文字数が決められた文字数と同じかチェック
                else if (Operators.ConditionalCompareObjectEqual(checkType, FormatCheckMod.FIXED_LENGTH_CHECK, false))
                {
                    // The increment moves to the length argument, so the next pass starts at the
                    // following check type. Conversions.ToInteger("1") gives 1.
                    ++i;
                    if (!checkFixedLength(checkObject.CheckValue, Conversions.ToInteger(checkTypeList[i])))
                    {
                        // The message receives the field name and the required length taken from
                        // the argument element.
                        errObjectList.Add(commErr.setErrorObject("MWMA0003E", checkObject, new string[] { checkObject.CheckName, Conversions.ToString(checkTypeList[i]) }));
                        break;
                    }
                }
                // 最小文字数チェック
                else if (Operators.ConditionalCompareObjectEqual(checkType, FormatCheckMod.MIN_LENGTH_CHECK, false))
                {
                    // MIN_LENGTH_CHECK runs checkMinLength, which passes when the value's length
                    // is less than or equal to the argument.
                    ++i;
                    if (!checkMinLength(checkObject.CheckValue, Conversions.ToInteger(checkTypeList[i])))
                    {
                        errObjectList.Add(commErr.setErrorObject("MWMA0002E", checkObject, new string[] { checkObject.CheckName, Conversions.ToString(checkTypeList[i]) }));
                        break;
                    }
                }
                // 最小バイト値チェック
                else if (Operators.ConditionalCompareObjectEqual(checkType, FormatCheckMod.MIN_LENGTH_BYTE_CHECK, false))
                {
                    // The argument is a byte limit measured with Encoding.Default, used by the
                    // remarks field with "60".
                    ++i;
                    if (!checkMinLengthByte(checkObject.CheckValue, Conversions.ToInteger(checkTypeList[i])))
                    {
                        errObjectList.Add(commErr.setErrorObject("MWMA0029E", checkObject, new string[] { checkObject.CheckName, Conversions.ToString(checkTypeList[i]) }));
                        break;
                    }
                }
                // 最大文字数チェック
                else if (Operators.ConditionalCompareObjectEqual(checkType, FormatCheckMod.MAX_LENGTH_CHECK, false))
                {
                    // MAX_LENGTH_CHECK runs checkMaxLength, which passes when the value's length
                    // is at least the argument.
                    ++i;
                    if (!checkMaxLength(checkObject.CheckValue, Conversions.ToInteger(checkTypeList[i])))
                    {
                        errObjectList.Add(commErr.setErrorObject("MWMA0004E", checkObject, new string[] { checkObject.CheckName, Conversions.ToString(checkTypeList[i]) }));
                        break;
                    }
                }
                // 半角チェック
                else if (Operators.ConditionalCompareObjectEqual(checkType, FormatCheckMod.HANKAKU_CHECK, false))
                {
                    // Half-width means each character encodes to one byte under Encoding.Default.
                    if (!isHankaku(checkObject.CheckValue))
                    {
                        errObjectList.Add(commErr.setErrorObject("MWMA0005E", checkObject, new string[] { checkObject.CheckName }));
                        break;
                    }
                }
                // 全角チェック
                else if (Operators.ConditionalCompareObjectEqual(checkType, FormatCheckMod.ZENKAKU_CHECK, false))
                {
                    if (!isZenkaku(checkObject.CheckValue))
                    {
                        errObjectList.Add(commErr.setErrorObject("MWMA0006E", checkObject, new string[] { checkObject.CheckName }));
                        break;
                    }
                }
                // 全角半角両方チェック
                else if (Operators.ConditionalCompareObjectEqual(checkType, FormatCheckMod.ALL_ZENKAKU_ALL_HANKAKU_CHECK, false))
                {
                    // The value passes if it is entirely full-width or entirely half-width. For
                    // example, "ABC" and "ＡＢＣ" pass, while "AＢ" fails both tests and reports
                    // MWMA0028E.
                    bool isSuccess = false;
                    if (isZenkaku(checkObject.CheckValue))
                    {
                        isSuccess = true;
                    }
                    if (isHankaku(checkObject.CheckValue))
                    {
                        isSuccess = true;
                    }

                    if (!isSuccess)
                    {
                        errObjectList.Add(commErr.setErrorObject("MWMA0028E", checkObject, new string[] { checkObject.CheckName }));
                        break;
                    }
                }
                // 数値チェック
                else if (Operators.ConditionalCompareObjectEqual(checkType, FormatCheckMod.NUMBER_CHECK, false))
                {
                    // isNumber accepts unsigned digits with an optional fractional part, so a
                    // minus sign fails here.
                    if (!isNumber(checkObject.CheckValue))
                    {
                        errObjectList.Add(commErr.setErrorObject("MWMA0007E", checkObject, new string[] { checkObject.CheckName }));
                        break;
                    }
                }
                // 半角英数チェック
                else if (Operators.ConditionalCompareObjectEqual(checkType, FormatCheckMod.ALPHA_NUM_CHECK, false))
                {
                    // isAlphaNum uses the pattern that also allows the listed ASCII symbols.
                    if (!isAlphaNum(checkObject.CheckValue))
                    {
                        errObjectList.Add(commErr.setErrorObject("MWMA0008E", checkObject, new string[] { checkObject.CheckName }));
                        break;
                    }
                }
                // 全角カナチェック
                else if (Operators.ConditionalCompareObjectEqual(checkType, FormatCheckMod.ZENKAKU_KANA_CHECK, false))
                {
                    // isZenkakuKana checks each character against the kana list plus the two quote
                    // characters.
                    if (!isZenkakuKana(checkObject.CheckValue))
                    {
                        errObjectList.Add(commErr.setErrorObject("MWMA0009E", checkObject, new string[] { checkObject.CheckName }));
                        break;
                    }
                }
                // 日付チェック(西暦)
                else if (Operators.ConditionalCompareObjectEqual(checkType, FormatCheckMod.SEIREKI_CHECK, false))
                {
                    // The expected length is read from i+1 without advancing i; int.Parse turns
                    // "8" into 8, and isDateYYYYMMDD then requires exactly 8 characters.
                    if (!isDateYYYYMMDD(checkObject.CheckValue, int.Parse(Conversions.ToString(checkTypeList[i + 1]))))
                    {
                        errObjectList.Add(commErr.setErrorObject("MWMA0010E", checkObject, new string[] { checkObject.CheckName }));
                        break;
                    }
                }
                // 日付チェック(和暦)
                else if (Operators.ConditionalCompareObjectEqual(checkType, FormatCheckMod.WAREKI_CHECK, false))
                {
                    // The era comes from the checked object itself, not from the rule list, so
                    // callers must fill CheckEra for this check to pass.
                    if (!isWaDate(checkObject.CheckValue, checkObject.CheckEra))
                    {
                        errObjectList.Add(commErr.setErrorObject("MWMA0011E", checkObject, new string[] { checkObject.CheckName }));
                        break;
                    }
                }
                // 改行コードチェック
                else if (Operators.ConditionalCompareObjectEqual(checkType, FormatCheckMod.BREAK_CHECK, false))
                {
                    // isBreak returns false as soon as it finds a CR or LF character.
                    if (!isBreak(checkObject.CheckValue))
                    {
                        errObjectList.Add(commErr.setErrorObject("MWMA0012E", checkObject, new string[] { checkObject.CheckName }));
                        break;
                    }
                }
                // 半角カンマチェック
                else if (Operators.ConditionalCompareObjectEqual(checkType, FormatCheckMod.HANKAKU_KANMA_CHECK, false))
                {
                    // Any half-width comma anywhere in the value fails with MWMA0013E.
                    if (!isHanKakuKanma(checkObject.CheckValue))
                    {
                        errObjectList.Add(commErr.setErrorObject("MWMA0013E", checkObject, new string[] { checkObject.CheckName }));
                        break;
                    }
                }
                // 外字出力チェック
                else if (Operators.ConditionalCompareObjectEqual(checkType, FormatCheckMod.GAIJI_CHECK, false))
                {
                    // isGaiJi fails when any character's computed code falls inside a BORDER_VALUE
                    // range.
                    if (!isGaiJi(checkObject.CheckValue))
                    {
                        errObjectList.Add(commErr.setErrorObject("MWMA0014E", checkObject, new string[] { checkObject.CheckName }));
                        break;
                    }
                }
                // 指定した値の範囲内に収まっていることをチェック
                else if (Operators.ConditionalCompareObjectEqual(checkType, FormatCheckMod.VALUE_BETWEEN_CHECK, false))
                {
                    // The minimum is taken from i+1 and the maximum from i+2, both as strings
                    // parsed by isValueBetween.
                    if (!isValueBetween(Conversions.ToString(checkTypeList[i + 1]), Conversions.ToString(checkTypeList[i + 2]), checkObject.CheckValue))
                    {
                        // The second message argument joins the bounds with "～", for example
                        // "12～99".
                        errObjectList.Add(commErr.setErrorObject("MWMA0015E", checkObject, new string[] { checkObject.CheckName, Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject(checkTypeList[i + 1], "～"), checkTypeList[i + 2])) }));
                        break;
                    }
                    // Both bounds are skipped only on success; on failure the break leaves the
                    // loop anyway.
                    i += 2;
                }
                else if (Operators.ConditionalCompareObjectEqual(checkType, FormatCheckMod.CODE_CHECK, false))
                {
                    // codeCheck appends its own error and does not break, so any rule placed after
                    // the code list would still run. The cast requires element i+1 to be a
                    // List<string>.
                    errObjectList = codeCheck(errObjectList, (List<string>)checkTypeList[i + 1], checkObject);
                    // This skips the code list, so it is never compared as a check type.
                    ++i;
                }
            }

            // The same list instance that was passed in is returned, now with any appended errors.
            return errObjectList;
        }

        /// <summary>
        /// 2つの項目の大小チェック
        /// </summary>
        /// <param name="errObjectList">エラーオブジェクト</param>
        /// <param name="checkObjectFrom">チェック対象</param>
        /// <param name="checkObjectTo">チェック対象</param>
        /// <returns>エラーオブジェクト</returns>
        public static List<CommErr.err_object> FromToCheck(List<CommErr.err_object> errObjectList, FormatCheckMod.err_check_object checkObjectFrom, FormatCheckMod.err_check_object checkObjectTo)
        {
            // An empty From with a filled To gives MWMA0022E. The & operator evaluates both
            // comparisons every time.
            if (Operators.CompareString(checkObjectFrom.CheckValue, "", false) == 0 & Operators.CompareString(checkObjectTo.CheckValue, "", false) != 0)
            {
                // Both errors are attributed to the From object, with the From and To names as
                // message arguments.
                errObjectList.Add(commErr.setErrorObject("MWMA0022E", checkObjectFrom, new string[] { checkObjectFrom.CheckName, checkObjectTo.CheckName }));
            }

            // Applies only when both values are filled. Conversion.Val reads each value's leading
            // number; for example, Val("20240101") > Val("20231231") raises MWMA0023E. Equal
            // values pass.
            if (Operators.CompareString(checkObjectFrom.CheckValue, "", false) != 0 & Operators.CompareString(checkObjectTo.CheckValue, "", false) != 0 & Conversion.Val(checkObjectFrom.CheckValue) > Conversion.Val(checkObjectTo.CheckValue))
            {
                errObjectList.Add(commErr.setErrorObject("MWMA0023E", checkObjectFrom, new string[] { checkObjectFrom.CheckName, checkObjectTo.CheckName }));
            }

            // Both errors can be added in one call only if the two conditions hold together, and
            // they cannot, since From cannot be both empty and filled.
            return errObjectList;
        }

        /// <summary>
        /// コードリスト存在チェック
        /// </summary>
        /// <param name="errObjectList">エラーオブジェクト</param>
        /// <param name="checkCodeList">コードリスト</param>
        /// <param name="checkObject">チェック対象</param>
        /// <returns>エラーオブジェクト</returns>
        public static List<CommErr.err_object> codeCheck(List<CommErr.err_object> errObjectList, List<string> checkCodeList,
                                                        FormatCheckMod.err_check_object checkObject)
        {
            // checkEqual accepts an empty value, so an optional code field left blank raises no
            // error.
            if (!checkEqual(checkObject.CheckValue, checkCodeList))
            {
                string strCheckCode = "";
                // Builds ",1,2,3" from the codes "1", "2" and "3".
                for (int i = 0, loopTo = checkCodeList.Count - 1; i <= loopTo; i++)
                    strCheckCode = strCheckCode + "," + checkCodeList[i];
                // Substring(1) removes the leading comma, giving "1,2,3" for the message.
                strCheckCode = strCheckCode.Substring(1);
                errObjectList.Add(commErr.setErrorObject("MWMA0016E", checkObject, new string[] { checkObject.CheckName, strCheckCode }));
            }

            return errObjectList;
        }

        /// <summary>
        /// 対象が入力されているかチェック
        /// </summary>
        /// <param name="target">チェック文字列</param>
        /// <returns>入力されていればTrue、入力されてなければFalse</returns>
        public static bool isHissu(string target)
        {
            // The result depends entirely on Common.isEmpty; nothing is trimmed here.
            return !Common.isEmpty(target);
        }


        /// <summary>
        /// 対象が入力されているかチェック（0は未入力扱い）
        /// </summary>
        /// <param name="target">チェック文字列</param>
        /// <returns>入力されていればTrue、入力されてなければFalse</returns>
        public static bool isHissuZeroNG(string target)
        {
            // Common.isEmptyAndZero decides both emptiness and which values count as zero.
            return !Common.isEmptyAndZero(target);
        }

        /// <summary>
        /// 対象を指定された長さかチェック
        /// </summary>
        /// <param name="target">チェック文字列</param>
        /// <param name="len">文字列の長さ</param>
        /// <returns>指定された長さならTrue、指定された長さでなければFalse</returns>
        public static bool checkFixedLength(string target, int len)
        {
            // An empty value counts as having the correct length; only the required checks reject
            // it.
            if (Common.isEmpty(target))
            {
                return true;
            }
            else
            {
                // Length counts UTF-16 code units, so a character outside the BMP counts as 2.
                return target.Length == len;
            }
        }

        /// <summary>
        /// 対象を指定された長さ以下かチェック
        /// </summary>
        /// <param name="target">チェック文字列</param>
        /// <param name="len">文字列の長さ</param>
        /// <returns>指定された長さ以下ならTrue、指定された長さを超えればFalse</returns>
        public static bool checkMinLength(string target, int len)
        {
            // 値が存在しない場合は正常
            if (Common.isEmpty(target))
            {
                return true;
            }
            else
            {
                // The value passes when it has at most len characters; with len 8, "12345678"
                // passes and a 9-character value fails.
                return target.Length <= len;
            }
        }

        /// <summary>
        /// 対象を指定されたBYTE以下かチェック
        /// </summary>
        /// <param name="target">チェック文字列</param>
        /// <param name="len">バイト数</param>
        /// <returns>指定されたバイト数以下ならTrue、超えればFalse</returns>
        public static bool checkMinLengthByte(string target, int len)
        {
            // 値が存在しない場合は正常
            if (Common.isEmpty(target))
            {
                return true;
            }
            else
            {
                // The byte count depends on the default encoding; under a double-byte code page
                // each full-width character adds 2 and each half-width character adds 1.
                return Encoding.Default.GetByteCount(target) <= len;
            }
        }

        /// <summary>
        /// 対象を指定された長さ以上かチェック
        /// </summary>
        /// <param name="target">チェック文字列</param>
        /// <param name="len">文字列の長さ</param>
        /// <returns>指定された長さ以上ならTrue、指定された長さ未満ならFalse</returns>
        public static bool checkMaxLength(string target, int len)
        {
            // 値が存在しない場合は正常
            if (Common.isEmpty(target))
            {
                return true;
            }
            else
            {
                // The value passes when it has at least len characters; an empty value passes
                // regardless.
                return target.Length >= len;
            }
        }

        /// <summary>
        /// 対象を全角かチェック
        /// </summary>
        /// <param name="target">チェック文字列</param>
        /// <returns>全角ならTrue、全角以外ならFalse</returns>
        public static bool isZenkaku(string target)
        {
            bool blnRet;

            if (Common.isEmpty(target))
            {
                blnRet = true;
            }
            else
            {
                // Returns false at the first character that does not encode to exactly 2 bytes
                // under Encoding.Default.
                char[] strTarget = target.ToCharArray();
                for (int i = 0, loopTo = target.Length - 1; i <= loopTo; i++)
                {
                    if (!isZenkaku(strTarget[i]))
                    {
                        blnRet = false;
                        return blnRet;
                    }
                }

                blnRet = true;
            }

            return blnRet;
        }


        /// <summary>
        /// 対象を全角英数カナかチェック
        /// </summary>
        /// <param name="target">チェック文字列</param>
        /// <returns>全角英数カナならTrue、それ以外ならFalse</returns>
        public static bool isZenkakuKannaEx(string target)
        {
            // Each character must be in ZENKAKU_KANAEX_LIST: full-width digits, upper-case
            // letters, basic and voiced kana, full-width space and a few full-width symbols.
            if (Common.isEmpty(target))
            {
                return true;
            }
            else
            {
                char[] strTarget = target.ToCharArray();
                for (int i = 0, loopTo = target.Length - 1; i <= loopTo; i++)
                {
                    if (!isZenkakuKanaEx(strTarget[i]))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// 対象を全角カナかチェック
        /// </summary>
        /// <param name="target">チェック文字列</param>
        /// <returns>全角カナならTrue、全角カナ以外ならFalse</returns>
        public static bool isZenkakuKana(string target)
        {
            if (Common.isEmpty(target))
            {
                return true;
            }
            else
            {
                // Returns false at the first character that is in neither the kana list nor the
                // two quote strings.
                char[] strTarget = target.ToCharArray();
                for (int i = 0, loopTo = target.Length - 1; i <= loopTo; i++)
                {
                    if (!isZenkakuKana(strTarget[i]))
                    {
                        return false;
                    }
                }

                return true;
           }
        }

        /// <summary>
        /// 対象を半角かチェック
        /// </summary>
        /// <param name="target">チェック文字列</param>
        /// <returns>半角ならTrue、半角以外ならFalse</returns>
        public static bool isHankaku(string target)
        {
            if (Common.isEmpty(target))
            {
                return true;
            }
            else
            {
                // Returns false at the first character that does not encode to one byte.
                char[] strTarget = target.ToCharArray();
                for (int i = 0, loopTo = target.Length - 1; i <= loopTo; i++)
                {
                    if (!isHankaku(strTarget[i]))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Single-byte under Encoding.Default means half-width here. The result therefore follows
        /// the platform's default encoding; under UTF-8 only ASCII counts.
        /// </summary>
        private static bool isHankaku(char c)
        {
            return Encoding.Default.GetByteCount(Conversions.ToString(c)) == 1;
        }

        /// <summary>
        /// 対象を半角カナかチェック
        /// </summary>
        /// <param name="target">チェック文字列</param>
        /// <returns>半角カナならTrue、半角カナ以外ならFalse</returns>
        public static bool isHankakuKana(string target)
        {
            if (Common.isEmpty(target))
            {
                return true;
            }
            else
            {
                // Each character must appear in HANKAKU_KANA_LIST, which also includes half-width
                // punctuation such as the sound marks and corner brackets.
                char[] strTarget = target.ToCharArray();
                for (int i = 0, loopTo = target.Length - 1; i <= loopTo; i++)
                {
                    if (!isHankakuKana(strTarget[i]))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// 対象が全角英数か判定
        /// </summary>
        /// <param name="target">チェック文字列</param>
        /// <returns>全角英数ならTrue、それ以外はFalse</returns>
        public static bool isZenkakuAlphaNum(string target)
        {
            if (Common.isEmpty(target))
            {
                return true;
            }
            else if (Regex.Matches(target, ZENKAKU_NUM_AND_ALPH).Count > 0)
            {
                // The pattern is anchored with ^ and $, so a match means the whole value is made
                // of full-width digits, letters and whitespace.
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 対象が半角英数、記号か判定
        /// </summary>
        /// <param name="target">チェック文字列</param>
        /// <returns>半角英数、記号ならTrue、それ以外はFalse</returns>
        public static bool isAlphaNum(string target)
        {
            if (Common.isEmpty(target))
            {
                return true;
            }
            else if (Regex.Matches(target, NUM_AND_ALPH_EX).Count > 0)
            {
                // NUM_AND_ALPH_EX is used rather than NUM_AND_ALPH, so the listed ASCII symbols
                // pass as well, for example "a-b_c@1".
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 対象に外字が含まれていないか判定
        /// </summary>
        /// <param name="target">チェック文字列</param>
        /// <returns>外字がなければTrue、外字があればFalse</returns>
        public static bool isGaiJi(string target)
        {
            if (Common.isEmpty(target))
            {
                return true;
            }
            else
            {
                // Emptiness is tested here before GaijiCheck also tests it on the object.
                return GaijiCheck(target);
            }
        }

        /// <summary>
        /// 対象がすべて数字かどうかを判定
        /// </summary>
        /// <param name="target">チェック文字列</param>
        /// <returns>すべて数字ならTrue、それ以外はFalse</returns>
        public static bool isNumber(string target)
        {
            if (Common.isEmpty(target))
            {
                return true;
            }
            else if (Regex.Matches(target, NUM).Count > 0)
            {
                // NUM accepts "120", "12.50" and "3.00"; it rejects "-5", ".5" and "12.", because
                // a dot must be followed by at least one digit.
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 対象がマイナスを含めて数字かどうかを判定
        /// </summary>
        /// <param name="target">チェック文字列</param>
        /// <returns>すべて数字ならTrue、それ以外はFalse</returns>
        public static bool isCurrency(string target)
        {
            if (Common.isEmpty(target))
            {
                return true;
            }
            else if (Regex.Matches(target, CURRENCY_PATERN).Count > 0)
            {
                // Accepts an optional leading minus followed by digits, for example "-1200" or
                // "350".
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 日付が正しいかチェック
        /// </summary>
        /// <param name="year">西暦（年）</param>
        /// <param name="month">西暦（月）</param>
        /// <param name="day">西暦（日）</param>
        /// <param name="keta">文字数</param>
        /// <returns>正しい日付ならTrue、正しくない日付ならFalse</returns>
        public static bool isDateYYYY_MM_DD(string year, string month, string day, int keta)
        {
            // The parts are joined as strings, for example "2024" + "03" + "05" gives "20240305",
            // before the length check against keta.
            string dateStr = year + month + day;

            if (!checkFixedLength(dateStr, keta))
            {
                return false;
            }
            else
            {
                // The delegate also accepts 4- and 6-character forms, but keta has already fixed
                // the length.
                return isDateYYYYMMDD(dateStr);
            }
        }


        /// <summary>
        /// 日付が正しいかチェック
        /// </summary>
        /// <param name="year">西暦（年）</param>
        /// <param name="month">西暦（月）</param>
        /// <param name="day">西暦（日）</param>
        /// <returns>正しい日付ならTrue、正しくない日付ならFalse</returns>
        public static bool isDateYYYY_MM_DD(string year, string month, string day)
        {
            string dateStr = year + month + day;

            // No length is enforced, so a year-only or year-month concatenation is also accepted.
            return isDateYYYYMMDD(dateStr);
        }

        /// <summary>
        /// 対象の西暦日付が正しいかチェック
        /// </summary>
        /// <param name="dateStr">西暦日</param>
        /// <param name="keta">文字数</param>
        /// <returns>正しい日付ならTrue、正しくない日付ならFalse</returns>
        public static bool isDateYYYYMMDD(string dateStr, int keta)
        {
            // An empty value passes checkFixedLength and then passes again in the one-argument
            // overload. With keta 8, a valid 6-digit "202403" is still rejected.
            if (!checkFixedLength(dateStr, keta))
            {
                return false;
            }
            else
            {
                return isDateYYYYMMDD(dateStr);
            }
        }

        /// <summary>
        /// 対象の西暦日付が正しいかチェック
        /// </summary>
        /// <param name="dateStr">西暦日</param>
        /// <returns>正しい日付ならTrue、正しくない日付ならFalse</returns>
        public static bool isDateYYYYMMDD(string dateStr)
        {
            // The slices are joined with "/" and passed to Information.IsDate, so validity,
            // including leap years, follows that parser.
            if (Common.isEmpty(dateStr))
            {
                return true;
            }
            else if (dateStr.Length == 4)
            {
                // A year alone is tested as January 1, so "2024" becomes "2024/01/01".
                return Information.IsDate(dateStr + "/01/01");
            }
            else if (dateStr.Length == 6)
            {
                // Year and month are tested as the first day, so "202402" becomes "2024/02/01".
                return Information.IsDate(dateStr.Substring(0, 4) + "/" + dateStr.Substring(4, 2) + "/01");
            }
            else if (dateStr.Length == 8)
            {
                // "20230229" becomes "2023/02/29", which IsDate rejects because 2023 has no
                // February 29.
                return Information.IsDate(dateStr.Substring(0, 4) + "/" + dateStr.Substring(4, 2) + "/" + dateStr.Substring(6, 2));
            }
            else
            {
                // Any other length is rejected, for example a 7-digit value.
                return false;
            }
        }

        /// <summary>
        /// 対象が電話番号パターンかどうかを判定
        /// </summary>
        /// <param name="target">チェック文字列</param>
        /// <returns>電話番号パターンならTrue、それ以外はFalse</returns>
        public static bool isTelCode(string target)
        {
            if (Common.isEmpty(target))
            {
                return true;
            }
            else if (Regex.Matches(target, TELCODE_PATERN).Count > 0)
            {
                // Accepts only digits, hyphens and parentheses in any order, for example
                // "(012)345-6789".
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 対象の郵便番号が正しいかチェック
        /// </summary>
        /// <param name="target">郵便番号</param>
        /// <returns>郵便番号パターンならTrue、それ以外はFalse</returns>
        public static bool isZipCode(string target)
        {
            if (Common.isEmpty(target))
            {
                return true;
            }
            else if (Regex.Matches(target, ZIPCODE_PATERN).Count > 0)
            {
                // Accepts "123-4567" or a bare three-digit "123"; seven digits without the hyphen
                // fail.
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 対象に半角カンマが含まれていないか判定
        /// </summary>
        /// <param name="target">チェック文字列</param>
        /// <returns>半角カンマがなければTrue、あればFalse</returns>
        public static bool isHanKakuKanma(string target)
        {
            if (Common.isEmpty(target))
            {
                return true;
            }
            else
            {
                // Returns false at the first half-width comma; full-width commas are not affected.
                char[] strTarget = target.ToCharArray();
                for (int i = 0, loopTo = target.Length - 1; i <= loopTo; i++)
                {
                    // 半角カンマが存在した場合、エラーとする
                    if (isHanKakuKanma(strTarget[i]))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// 年月日が元号の期間内かどうかを判定
        /// </summary>
        /// <param name="nengappiStatus">年月日情報</param>
        /// <returns>元号の期間内ならTrue、それ以外はFalse</returns>
        public static bool isWaDate(Common.nengappi_status nengappiStatus)
        {
            try
            {
                // The year comes from Common.GetSeireki. A non-numeric month or day makes
                // int.Parse throw, and the catch returns false. DateSerial rolls values that are
                // out of range forward rather than rejecting them.
                DateTime dateBirth = DateAndTime.DateSerial(Conversions.ToInteger(Common.GetSeireki(nengappiStatus)), int.Parse(nengappiStatus.month), int.Parse(nengappiStatus.day));

                // The first era whose codeVlue equals the given era decides the result. Both the
                // start and end dates are inclusive.
                foreach (Common.regJpnEra regDateInf in Common.regJpnEras)
                {
                    if (
                    Operators.CompareString(regDateInf.codeVlue, nengappiStatus.gengo
                   , false) == 0)
                    {
                        return DateTime.Compare(regDateInf.startDate, dateBirth) <= 0 && !(DateTime.Compare(dateBirth, regDateInf.endDate) > 0);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during parsing or era lookup counts as outside the era.
                return false;

            }

            // Reached when no era code matches, for example when the era code is empty and no
            // entry has an empty code.
            return false;
        }

        /// <summary>
        /// 西暦日付が指定した元号の期間内かどうかを判定
        /// </summary>
        /// <param name="dateString_YYYYMMDD">西暦日付</param>
        /// <param name="dateString_Gengo">元号</param>
        /// <returns>元号の期間内ならTrue、それ以外はFalse</returns>
        public static bool isWaDate(string dateString_YYYYMMDD, string dateString_Gengo)
        {
            try
            {
                // Strings.Format turns 20240315 into "2024/03/15" before parsing. Non-numeric
                // input makes Conversions.ToInteger throw, and the catch returns false.
                DateTime dateBirth = DateTime.Parse(Strings.Format(Conversions.ToInteger(dateString_YYYYMMDD), "0000/00/00"));

                foreach (Common.regJpnEra regDateInf in Common.regJpnEras)
                {
                    if (
                    Operators.CompareString(regDateInf.codeVlue, dateString_Gengo
                   , false) == 0)
                    {
                        // The result is true only when start <= date <= end, using the era entry
                        // whose code matches.
                        return DateTime.Compare(regDateInf.startDate, dateBirth) <= 0 && !(DateTime.Compare(dateBirth, regDateInf.endDate) > 0);
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse failures and impossible dates such as "2023/02/29" end here as false.
                return false;

            }

            return false;
        }

        /// <summary>
        /// 対象の値が指定した値の間にあるかチェック
        /// </summary>
        /// <param name="min">値の小さい方</param>
        /// <param name="max">値の大きい方</param>
        /// <param name="inputValue">入力された値</param>
        /// <returns>指定した値の範囲内ならTrue、範囲外ならFalse</returns>
        public static bool isValueBetween(string min, string max, string inputValue)
        {
            try
            {
                // An empty input passes, leaving emptiness to the required checks.
                if (Common.isEmpty(inputValue))
                {
                    return true;
                }
                // minとmaxが存在しない場合は処置できない
                if (Common.isEmpty(min) & Common.isEmpty(max))
                {
                    // Returns false only when both bounds are empty; if just one is empty, the
                    // IsNumeric test below rejects it.
                    return false;
                }
                // 値が数字じゃない場合は処置できない
                if (!(Versioned.IsNumeric(min) & Versioned.IsNumeric(max) & Versioned.IsNumeric(inputValue)))
                {
                    // All three values must look numeric before any parsing is done.
                    return false;
                }

                // 一旦int型に変換
                int minValue = int.Parse(min);
                // int.Parse is stricter than IsNumeric, so values it cannot read throw and are
                // caught below.
                int maxValue = int.Parse(max);
                int checkValue = int.Parse(inputValue);

                // 範囲外の場合はエラーとする
                if (minValue > checkValue)
                {
                    // Both bounds are inclusive: with 12 to 99, the values 12 and 99 pass and 11
                    // fails.
                    return false;
                }
                if (maxValue < checkValue)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // For example, "12.5" passes IsNumeric, but int.Parse throws on it, so the result
                // is false.
                return false;
            }

            return true;
        }

        /// <summary>
        /// 対象の値が指定した値の間にあるかチェック
        /// </summary>
        /// <param name="min">値の小さい方</param>
        /// <param name="max">値の大きい方</param>
        /// <param name="inputValue">入力された値</param>
        /// <returns>指定した値の範囲内ならTrue、範囲外ならFalse</returns>
        public static bool isStrValueBetween(string min, string max, string inputValue)
        {
            try
            {
                if (Common.isEmpty(inputValue))
                {
                    return true;
                }
                // minとmaxが存在しない場合は処置できない
                if (Common.isEmpty(min) & Common.isEmpty(max))
                {
                    return false;
                }

                // This is a binary string comparison, not a numeric one, so with min "2" the input
                // "10" fails because "1" sorts before "2".
                if (Operators.CompareString(min, inputValue, false) > 0)
                {
                    return false;
                }

                // Values that sort after max fail; with min "A01" and max "A10", "A05" passes.
                if (Operators.CompareString(max, inputValue, false) < 0)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Returns false if either comparison throws.
                return false;
            }

            return true;
        }

        /// <summary>
        /// 対象の日付が指定した日付の間にあるかチェック
        /// </summary>
        /// <param name="formStr">開始日</param>
        /// <param name="toStr">終了日</param>
        /// <param name="inputValue">入力された値</param>
        /// <returns>指定した日付の範囲内ならTrue、範囲外ならFalse</returns>
        public static bool isDateBetween(string formStr, string toStr, string inputValue)
        {
            try
            {
                if (Common.isEmpty(inputValue))
                {
                    return true;
                }
                // 開始日と終了日が存在しない場合は処置できない
                if (Common.isEmpty(formStr) & Common.isEmpty(toStr))
                {
                    // If only one bound is empty, IsDate("") fails below, so the result is still
                    // false.
                    return false;
                }

                // 正式な日付だけをつかう
                if (!(Information.IsDate(formStr) & Information.IsDate(toStr) & Information.IsDate(inputValue)))
                {
                    // All three values must parse as dates before they are compared.
                    return false;
                }

                DateTime minDate = DateTime.Parse(formStr);
                DateTime maxDate = DateTime.Parse(toStr);
                DateTime checkDate = DateTime.Parse(inputValue);

                // 範囲外の場合はエラーとする
                if (DateTime.Compare(minDate, checkDate) > 0)
                {
                    // The bounds are inclusive, so a date equal to the start date passes.
                    return false;
                }

                // A date equal to the end date also passes; only later dates fail.
                if (DateTime.Compare(maxDate, checkDate) < 0)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region 内部関数：文字列一致チェック

        /// <summary>
        /// 半角カナのリストから比較文字が含まれているかチェックする関数
        /// </summary>
        /// <param name="c">チェック文字</param>
        /// <returns>存在してればTrue、なければFalse</returns>
        private static bool isHankakuKana(char c)
        {
            // This is a plain membership test in the list string; the same character repeated in
            // the list changes nothing.
            return HANKAKU_KANA_LIST.IndexOf(c) >= 0;
        }

        /// <summary>
        /// 全角カナのリストから比較文字が含まれているかチェックする関数
        /// </summary>
        /// <param name="c">チェック文字</param>
        /// <returns>存在してればTrue、なければFalse</returns>
        private static bool isZenkakuKana(char c)
        {
            // Besides the kana list, the two characters made with Strings.Chr in the static fields
            // are accepted.
            return (ZENKAKU_KANA_LIST.IndexOf(c) >= 0) || DOUBLE_QUOTE_LEFT.Equals(Conversions.ToString(c)) || DOUBLE_QUOTE_RIGHT.Equals(Conversions.ToString(c));
        }

        private static bool isZenkakuKanaEx(char c)
        {
            // Looks the character up in ZENKAKU_KANAEX_LIST, which is used only by
            // isZenkakuKannaEx.
            return ZENKAKU_KANAEX_LIST.IndexOf(c) >= 0;
        }

        /// <summary>
        /// 全角チェック
        /// </summary>
        /// <param name="c">チェックする文字</param>
        /// <returns>全角であればTrue、でなければFalse</returns>
        private static bool isZenkaku(char c)
        {
            // Full-width means exactly 2 bytes under Encoding.Default, so the result follows the
            // default code page.
            return Encoding.Default.GetByteCount(Conversions.ToString(c)) == 2;
        }

        /// <summary>
        /// 半角の「,」チェック
        /// </summary>
        /// <param name="c">チェックする文字</param>
        /// <returns>半角の「,」ならTrue、でなければFalse</returns>
        private static bool isHanKakuKanma(char c)
        {
            // KANMA holds only ",", so this is true only for a half-width comma.
            return KANMA.IndexOf(c) >= 0;
        }

        /// <summary>
        /// すべて未入力かチェック
        /// </summary>
        /// <param name="args">入力文字列（可変長）</param>
        /// <returns>すべて未入力ならTrue、１つでも入力されていたらFalse</returns>
        public static bool checkAllEmpty(string[] args)
        {
            // A null array counts as all empty, and so does an array with no elements.
            if (Information.IsNothing(args))
            {
                return true;
            }
            else
            {
                var loopTo = args.Length - 1;
                for (int i = 0; i <= loopTo; i++)
                {
                    // Returns false at the first element that Common.isEmpty does not report as
                    // empty.
                    if (!Common.isEmpty(args[i]))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// すべて入力されているかチェック
        /// </summary>
        /// <param name="args">入力文字列（可変長）</param>
        /// <returns>すべて入力されていたらTrue、１つでも入力されていなかったらFalse</returns>
        public static bool checkAllNotEmpty(string[] args)
        {
            // A null array counts as all filled, which is the same answer checkAllEmpty gives for
            // null.
            if (Information.IsNothing(args))
            {
                return true;
            }
            else
            {
                var loopTo = args.Length - 1;
                for (int i = 0; i <= loopTo; i++)
                {
                    // Returns false at the first empty element.
                    if (Common.isEmpty(args[i]))
                    {
                        return false;
                    }
                }

                return true;
            }
        }
        #endregion

        #region 内部関数：コード存在チェック
        /// <summary>
        /// コード存在チェック
        /// </summary>
        /// <param name="target">チェック対象</param>
        /// <param name="checkCds">チェック文字</param>
        /// <returns>文字列がList内に存在したらTrue。しなければFalse</returns>
        public static bool checkEqual(string target, List<string> checkCds)
        {
            // An empty target passes, so an optional code field left blank is accepted.
            if (Common.isEmpty(target))
            {
                return true;
            }
            else if (Common.isEmpty(target) | Common.isEmpty(checkCds))
            {
                return false;
            }
            else
            {
                for (int i = 0, loopTo = checkCds.Count - 1; i <= loopTo; i++)
                {
                    string checkCd = checkCds[i];
                    // String.Equals is exact and case-sensitive, so " 1" or "01" does not match
                    // "1".
                    if (target.Equals(checkCd))
                    {
                        return true;
                    }
                }

                // Reached when no code matches, for example "3" against the codes "1" and "2".
                return false;
            }
        }
        #endregion

        #region 内部関数：改行コードチェック
        /// <summary>
        /// 改行コードチェック
        /// </summary>
        /// <param name="target">チェック対象</param>
        /// <returns>改行コードが存在していたらFalse。しなければTrue</returns>
        public static bool isBreak(string target)
        {
            try
            {
                // An empty value contains no line breaks and passes.
                if (Common.isEmpty(target))
                {
                    return true;
                }
                else
                {
                    char[] cs = target.ToCharArray();
                    var loopTo = target.Length - 1;
                    for (int i = 0; i <= loopTo; i++)
                    {
                        // Returns false at the first character that is a CR or LF.
                        if (!isBreak(cs[i]))
                        {
                            return false;
                        }
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        private static bool isBreak(char c)
        {
            bool blnRet;
            string strTarget = c.ToString();
            // Each pattern is a regex escape, so "\r" matches a carriage return and "\n" a line
            // feed. A single-character string can match only the first two patterns.
            if (Regex.Matches(strTarget, KAIGYO_CR).Count > 0 | Regex.Matches(strTarget, KAIGYO_LF).Count > 0 | Regex.Matches(strTarget, KAIGYO_CRLF).Count > 0)
            {
                blnRet = false;
            }
            else
            {
                blnRet = true;
            }

            return blnRet;
        }

        #endregion

        #region 内部関数：外字出力チェック
        /// <summary>
        /// 外字チェック
        /// </summary>
        /// <param name="checkValue">チェック値</param>
        /// <returns>TRUE：外字入力なし、FALSE：外字入力あり</returns>
        public static bool GaijiCheck(object checkValue)
        {
            // The value is taken as an object; Common.isEmpty decides emptiness for it.
            try
            {
                // 未入力
                if (Common.isEmpty(checkValue))
                    return true;

                // 判定処理
                for (int i = 0, loopTo = checkValue.ToString().Length - 1; i <= loopTo; i++)
                {
                    // Substring is called through late binding, so it works on a string value. Any
                    // exception during the loop makes the method return false.
                    var character = NewLateBinding.LateGet(checkValue, null, "Substring", new object[] { i, 1 }, null, null, null);

                    // Each one-character slice is turned into a numeric code, and that code is
                    // checked against the BORDER_VALUE ranges.
                    if (!getGaijiCheck(getShiftJisCode(Conversions.ToString(character))))
                        return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 対象文字が外字かどうかチェック
        /// </summary>
        /// <param name="iHex">文字コード</param>
        /// <returns>外字ならFalse。外字でなければTrue。</returns>
        private static bool getGaijiCheck(int iHex)
        {
            try
            {
                Conversion.Hex(iHex);

                // Length on a two-dimensional array counts every element: 27 rows × 2 = 54, and 54
                // / 2 − 1 = 26, so i runs from 0 to 26 and covers each row.
                for (int i = 0, loopTo = (int)Math.Round(BORDER_VALUE.Length / 2d - 1d); i <= loopTo; i++)
                {
                    // A code inside any inclusive range counts as gaiji. For example, bytes 0x81
                    // and 0xB0 give 33200, which lies in 33197–33207, so the method returns false.
                    if (iHex >= BORDER_VALUE[i, 0] & iHex <= BORDER_VALUE[i, 1])
                        return false;
                }
            }

            catch (Exception ex)
            {
                // Any exception also counts as gaiji.
                return false;
            }

            return true;
        }

        private static int getShiftJisCode(string str)
        {
            try
            {
                // 文字列をシフトJISのバイト配列に変換
                Encoding enc = Common.ENCODING;
                // The encoding comes from Common.ENCODING; the code computed below depends on the
                // byte count it produces.
                byte[] bytes = enc.GetBytes(str);

                int code = 0;

                if (bytes.Length == 1)
                {
                    // A single byte is joined in decimal with HANKAKU_VALUE: byte 65 gives "65" +
                    // "34303" = 6534303. Byte 0 gives 34303, which lies between two ranges, and
                    // any larger byte gives more than the top bound 64091, so no single-byte
                    // character is treated as gaiji.
                    code = int.Parse((Conversions.ToString(bytes[0]) + Conversions.ToString(HANKAKU_VALUE)));
                }
                else
                {
                    // 全角文字コードはシフトJISエンコードバイト配列から算出
                    for (int j = 0, loopTo = bytes.Length - 1; j <= loopTo; j++)
                    {
                        byte ide = bytes[j];
                        // The bytes are combined big-endian. For 0x82 and 0xA0: (0x82 << 8) + 0xA0
                        // = 33280 + 160 = 33440.
                        code = code + (ide << 8 * (bytes.Length - j - 1));
                    }
                }

                return code;
            }
            catch (Exception ex)
            {
                // A failure gives 0, which is below the lowest bound 33197, so that character
                // passes the gaiji check.
                return 0;
            }
        }

        #endregion

        /// <summary>
        /// Fetches the codes of the list named by code and returns only their codeVlue strings, in
        /// the order Common.getCodeList returns them.
        /// </summary>
        public static List<string> getCheckTypeList(string code)
        {
            // コードリスト取得
            List<Common.codeProparties> list = new List<Common.codeProparties>();
            // When CommInfo.Env is "WM", the third argument is "1"; for any other environment it
            // is "2". The second argument is "0" in both cases.
            if (Operators.CompareString(CommInfo.Env, "WM", false) == 0)
            {
                // 抽出条件設定
                list = Common.getCodeList(code, "0", "1");
            }
            else
            {
                // クレワンの場合はマスタ区分が＝２(外部マスタ)

                // 抽出条件設定
                list = Common.getCodeList(code, "0", "2");
            }


            // The returned list is a new List<string>, so the dispatcher's cast of the element
            // after CODE_CHECK to List<string> succeeds.
            List<string> retList = new List<string>();

            // リスト作成
            for (int i = 0, loopTo = list.Count - 1; i <= loopTo; i++)
                retList.Add(list[i].codeVlue.ToString());

            return retList;
        }

        /// <summary>
        /// Passes displayFlg and sortFlg straight to Common.getCodeList instead of choosing them
        /// from CommInfo.Env.
        /// </summary>
        public static List<string> getCheckTypeList(string code, string displayFlg, string sortFlg)
        {
            // コードリスト取得
            List<Common.codeProparties> list = new List<Common.codeProparties>();
            {
                // 抽出条件設定
                list = Common.getCodeList(code, displayFlg, sortFlg);
            }


            // Builds the same kind of plain list of codeVlue strings as the one-argument overload.
            List<string> retList = new List<string>();

            // リスト作成
            for (int i = 0, loopTo = list.Count - 1; i <= loopTo; i++)
                retList.Add(list[i].codeVlue.ToString());

            return retList;
        }
    }
}
