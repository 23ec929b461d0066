/*
 * Shared helpers for the claim-entry screens: display names for claim items, a file logger, a
 * message catalogue read from a CSV master, and a table linking each claim item to a screen
 * control ID. LogComposer fixes a per-day log path from CommInfo settings when it is constructed,
 * then appends timestamped lines through Common.WriteAdd. MsgLog and DebugMsgLog resolve a message
 * ID through Message.GetMessage and tag the line with a level taken from the ID's last character.
 * Message keeps one static Hashtable, filled on the first GetMessage call and shared by every
 * caller, so the master is read again only after a failed load or an explicit GetMsgInf call.
 * SeikyuDataCheckConstants maps each RezeptDataEnum position to a control ID constant and an
 * ItemNameConstants display name, and its indexer stamps both onto the check object it returns.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using static Publics.Share.Util.ItemNameConstants;

namespace Publics.Share.Util
{
    /// <summary>
    /// 項目名定数宣言群
    /// </summary>
    /// <remarks></remarks>
    public class ItemNameConstants
    {
        /// <summary>県名の項目名</summary>
        public const string TODOFUKEN_ITEM_NAME = "都道府県";

        /// <summary>科名の項目名</summary>
        public const string KABETSU_ITEM_NAME = "科別";

        /// <summary>提出先番号の項目名</summary>
        public const string TEISYUTUSAKI_CD_ITEM_NAME = "提出先番号";

        /// <summary>交換情報識別区分の項目名</summary>
        public const string SHIKIBETU_KBN_ITEM_NAME = "交換情報識別区分";

        /// <summary>保険者番号の項目名</summary>
        public const string HOKENSHA_NO_ITEM_NAME = "保険者番号";

        /// <summary>請求年月の項目名</summary>
        public const string SEIKYU_YM_ITEM_NAME = "請求年月";

        /// <summary>分娩区分の項目名</summary>
        public const string BUNBEN_KBN_ITEM_NAME = "分娩区分";

        /// <summary>医療機関等番号の項目名</summary>
        public const string IRYOKIKAN_NO_ITEM_NAME = "医療機関等番号";

        /// <summary>医療機関等名称の項目名</summary>
        public const string IRYOKIKAN_NAME_ITEM_NAME = "医療機関等名称";

        /// <summary>分娩機関管理番号の項目名</summary>
        public const string BUNBENKANRI_NO_ITEM_NAME = "分娩機関管理番号";

        /// <summary>加入制度区分の項目名</summary>
        public const string KANYUSEIDO_KBN_ITEM_NAME = "加入制度区分";

        /// <summary>本人・家族区分の項目名</summary>
        public const string HON_KAZOK_KBN_ITEM_NAME = "本人・家族区分";

        /// <summary>被保険者記号の項目名</summary>
        public const string HIHOKENSYA_KIGO_ITEM_NAME = "被保険者記号";

        /// <summary>被保険者番号の項目名</summary>
        public const string HIHOKENSYA_BNGO_ITEM_NAME = "被保険者番号";

        /// <summary>妊婦氏名の項目名</summary>
        public const string NINPU_SIMEI_ITEM_NAME = "妊婦氏名";

        /// <summary>生年月日の項目名</summary>
        public const string SEINEN_YMD_ITEM_NAME = "生年月日";

        /// <summary>在胎週数の項目名</summary>
        public const string ZAITAI_SHUSU_ITEM_NAME = "在胎週数";

        /// <summary>出産年月日の項目名</summary>
        public const string SHUSAN_YMD_ITEM_NAME = "出産年月日";

        /// <summary>死産有無の項目名</summary>
        public const string SHIZAN_UM_ITEM_NAME = "死産有無";

        /// <summary>出産数の項目名</summary>
        public const string SHUSAN_SU_ITEM_NAME = "出産数";

        /// <summary>入院日数の項目名</summary>
        public const string NYUIN_NISU_ITEM_NAME = "入院日数";

        /// <summary>産科医療補償制度の項目名</summary>
        public const string SANKAIRYO_BUNBENKBN_ITEM_NAME = "産科医療補償制度";


        /// <summary>入院料の項目名</summary>
        public const string NYUIN_RYO_ITEM_NAME = "入院料";

        /// <summary>室料差額の項目名</summary>
        public const string SITURYO_SAGAKU_ITEM_NAME = "室料差額";

        /// <summary>分娩介助料の項目名</summary>
        public const string BUNBENKAIJO_RYO_ITEM_NAME = "分娩介助料";

        /// <summary>分娩料の項目名</summary>
        public const string BUNBEN_RYO_ITEM_NAME = "分娩料";

        /// <summary>新生児管理保育料の項目名</summary>
        public const string SINSEIJI_HOIKURYO_ITEM_NAME = "新生児管理保育料";

        /// <summary>検査・薬剤料の項目名</summary>
        public const string KENSAYAKUZAI_RYO_ITEM_NAME = "検査・薬剤料";

        /// <summary>処置・手当料の項目名</summary>
        public const string SYOCHITEATE_RYO_ITEM_NAME = "処置・手当料";

        /// <summary>産科医療補償制度の項目名</summary>
        public const string SANKAIRYO_HOSYO_ITEM_NAME = "産科医療補償制度";

        /// <summary>その他の項目名</summary>
        public const string SONOTA_ITEM_NAME = "その他";

        /// <summary>一部負担金等の項目名</summary>
        public const string ICHIBUFUTAN_KIN_ITEM_NAME = "一部負担金等";


        /// <summary>妊婦合計負担額の項目名</summary>
        public const string NINPU_GOKEIKIN_ITEM_NAME = "妊婦合計負担額";

        /// <summary>代理受取額の項目名</summary>
        public const string DAIRI_UKETORIGAK_ITEM_NAME = "代理受取額";

        /// <summary>備考の項目名</summary>
        public const string BIKO_ITEM_NAME = "備考";




        /// <summary>保険者番号（自）の項目名</summary>
        public const string HOKENSHA_NO_ITEM_NAME_FROM = "保険者番号(自)";

        /// <summary>保険者番号（至）の項目名</summary>
        public const string HOKENSHA_NO_ITEM_NAME_TO = "保険者番号(至)";






    }


    /// <summary>
    /// Appends lines to one log file chosen in the constructor. The date in the path is computed
    /// only there, so an instance kept alive past midnight keeps writing to the file of the day it
    /// was created.
    /// </summary>
    public class LogComposer
    {
        /// <summary>
        /// Gates DebugLog and DebugMsgLog. It is set from CommInfo.DebugMode in the constructor and
        /// can be overridden afterwards through the Debug setter.
        /// </summary>
        private bool m_Debug = false;
        /// <summary>
        /// Printed in brackets in every MsgLog and DebugMsgLog line.
        /// </summary>
        private string m_FuncId = "";
        /// <summary>
        /// Printed only when CommInfo.Env is not "WM" at the moment of the call.
        /// </summary>
        private string m_UserId = "";
        /// <summary>
        /// Copied once and used only to name the log file. The format choice in MsgLog reads
        /// CommInfo.Env again at call time and does not use this field.
        /// </summary>
        private string m_Env = "";
        /// <summary>
        /// Month folder under CommInfo.LogFileDirectory, joined with backslashes.
        /// </summary>
        private string m_logFileDir = "";
        /// <summary>
        /// Full file path, "&lt;dir&gt;\&lt;yyyyMM&gt;\&lt;yyyyMMdd&gt;_&lt;Env&gt;.log". It keeps
        /// its backslashes when passed to Common.WriteAdd.
        /// </summary>
        private string m_logFilePath = "";
        /// <summary>
        /// Every write uses Shift-JIS. Resolving "Shift-Jis" by name needs the code-pages encoding
        /// provider on runtimes that do not include it by default; without it, construction throws.
        /// </summary>
        private Encoding m_Encoding = System.Text.Encoding.GetEncoding("Shift-Jis");
        /// <summary>
        /// Passed as the append flag on every Common.WriteAdd call, and never changed inside this
        /// class.
        /// </summary>
        private bool m_append = true;

        /// <summary>
        /// Reads CommInfo once to fix the debug flag, identifiers and log path, then makes sure the
        /// month folder exists. Call this only after CommInfo has been populated; the fields would
        /// otherwise hold whatever CommInfo returns before setup.
        /// </summary>
        public LogComposer()
        {
            // The day stamp names the file and the month stamp names the folder, so every day's
            // file for one month ends up in the same folder.
            string strToday = Strings.Format(DateAndTime.Now, "yyyyMMdd");
            string strYM = Strings.Format(DateAndTime.Now, "yyyyMM");

            m_Env = CommInfo.Env;

            // Only the exact string "2" turns debug output on. Any other value, such as "1" or "",
            // leaves it off.
            m_Debug = CommInfo.DebugMode.Equals("2") ? true : false;

            m_FuncId = CommInfo.FuncID;
            m_UserId = CommInfo.UserID;
            // The month folder sits directly under the configured log directory, and the file name
            // adds the environment code after the day stamp.
            m_logFileDir = CommInfo.LogFileDirectory + "\\" + strYM;
            m_logFilePath = m_logFileDir + "\\" + strToday + "_" + m_Env + ".log";

            // Backslashes are swapped for the platform separator only for these two directory
            // calls. CreateDirectory also builds any missing parent folders, so the first write
            // needs no folder handling.
            if (Directory.Exists(m_logFileDir.Replace('\\', Path.DirectorySeparatorChar)) == false)
            {
                Directory.CreateDirectory(m_logFileDir.Replace('\\', Path.DirectorySeparatorChar));
            }
        }

        /// <summary>
        /// Write-only. It replaces the debug decision made from CommInfo.DebugMode for this
        /// instance only.
        /// </summary>
        public System.Boolean Debug
        {
            set
            {
                m_Debug = value;
            }
        }

        /// <summary>
        /// Write-only. It replaces the function ID taken from CommInfo in the constructor, and
        /// affects only later MsgLog and DebugMsgLog lines.
        /// </summary>
        public System.String FuncId
        {
            set
            {
                m_FuncId = value;
            }
        }

        /// <summary>
        /// Write-only. It replaces the user ID taken from CommInfo, which appears only in lines
        /// written when CommInfo.Env is not "WM".
        /// </summary>
        public System.String UserId
        {
            set
            {
                m_UserId = value;
            }
        }


        /// <summary>
        /// Writes the given text every time, whatever the debug flag. The line is the timestamp,
        /// one space, and strLog with no level or ID tags.
        /// </summary>
        public void Log(string strLog)
        {
            // Seconds and milliseconds are run together with no separator, so 5.123 seconds prints
            // as "05123".
            string strTime = Strings.Format(DateAndTime.Now, "yyyy/MM/dd HH:mm:ssfff");
            string strLogText = "";

            try
            {
                strLogText = strTime + " " + strLog;
                Common.WriteAdd(m_logFilePath, strLogText, m_append, m_Encoding);
            }
            catch (Exception e)
            {
                // Rethrows the same exception with its stack trace, so a failed write always
                // reaches the caller.
                throw;
            }
        }

        /// <summary>
        /// Same line format as Log, but written only while m_Debug is true. Otherwise the call
        /// returns without touching the file.
        /// </summary>
        public void DebugLog(string strDebugLog)
        {
            // The timestamp is taken before the debug check, so it is computed even when nothing
            // is written.
            string strTime = Strings.Format(DateAndTime.Now, "yyyy/MM/dd HH:mm:ssfff");
            if (m_Debug)
            {
                string strLogText = "";

                try
                {
                    strLogText = strTime + " " + strDebugLog;
                    Common.WriteAdd(m_logFilePath, strLogText, m_append, m_Encoding);
                }
                catch (Exception e)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Writes a catalogue message. strValue fills the ｛n｝ placeholders and must match the
        /// message's MsgSub count. strErrorInf is appended right after the message text with no
        /// separator.
        /// </summary>
        public void MsgLog(string strMsgId, string[] strValue = null, string strErrorInf = "")
        {
            string strTime = Strings.Format(DateAndTime.Now, "yyyy/MM/dd HH:mm:ssfff");
            string strLogText = "";
            string strLogMsg = "";
            try
            {
                // Loads the message master on first use. It throws if the master cannot be read,
                // the ID is not in the master, or the placeholder count does not match; the catch
                // below passes each of these on to the caller.
                Message.srtMsg udtMsg = Message.GetMessage(strMsgId, strValue);
                // Level tag chosen from the last character of the ID; an ID ending in "E" becomes
                // "[ERROR]".
                strLogMsg = FormatLogLvl(udtMsg);

                // HISを利用しない場合は、ログにユーザIDは出力しない
                // HISを利用する場合は使用予定
                if (CommInfo.Env == "WM")
                {
                    // Line shape: time, level, [version], [function ID], message ID, a full-width
                    // colon, message text, then strErrorInf.
                    strLogText = strTime + " " + strLogMsg + " [" + CommInfo.VersionNo + "] [" + m_FuncId + "] " + udtMsg.MsgId + "：" + udtMsg.MsgVal + strErrorInf;
                }
                else
                {
                    // Same shape, with [user ID] placed between the version and the function ID.
                    strLogText = strTime + " " + strLogMsg + " [" + CommInfo.VersionNo + "] [" + m_UserId + "] [" + m_FuncId + "] " + udtMsg.MsgId + "：" + udtMsg.MsgVal + strErrorInf;
                }
                // Written even when the level tag is empty, as with an ID whose last character is
                // not I, W, E or D.
                Common.WriteAdd(m_logFilePath, strLogText, m_append, m_Encoding);
            }
            catch (Exception e)
            {
                // The original exception is rethrown unchanged, so callers see GetMessage's own
                // error text.
                throw;
            }
        }

        /// <summary>
        /// Same as MsgLog, but written only while m_Debug is true, and the line leaves out the
        /// version number.
        /// </summary>
        public void DebugMsgLog(string strMsgId, string[] strValue = null, string strErrorInf = "")
        {
            string strTime = Strings.Format(DateAndTime.Now, "yyyy/MM/dd HH:mm:ssfff");
            if (m_Debug)
            {
                string strLogText = "";
                string strLogMsg = "";

                try
                {

                    // Runs only in debug mode, so a bad message ID or a wrong argument count goes
                    // unnoticed here while debug output is off.
                    Message.srtMsg udtMsg = Message.GetMessage(strMsgId, strValue);
                    strLogMsg = FormatLogLvl(udtMsg);

                    // HISを利用しない場合は、ログにユーザIDは出力しない
                    // HISを利用する場合は使用予定
                    if (CommInfo.Env == "WM")
                    {
                        // No version and no user ID: time, level, [function ID], ID, colon, text,
                        // extra info.
                        strLogText = strTime + " " + strLogMsg + " [" + m_FuncId + "] " + udtMsg.MsgId + "：" + udtMsg.MsgVal + strErrorInf;
                    }
                    else
                    {
                        // Adds [user ID] before [function ID] when the environment is not "WM".
                        strLogText = strTime + " " + strLogMsg + " [" + m_UserId + "] [" + m_FuncId + "] " + udtMsg.MsgId + "：" + udtMsg.MsgVal + strErrorInf;
                    }
                    Common.WriteAdd(m_logFilePath, strLogText, m_append, m_Encoding);
                }
                catch (Exception e)
                {
                    throw;
                }
            }
        }
        /// <summary>
        /// Maps the last character of a message ID to a bracketed level tag. The match is
        /// case-sensitive, so "X001e" gets no tag.
        /// </summary>
        public string FormatLogLvl(Message.srtMsg srtMsg)
        {
            if (Information.IsNothing(srtMsg))
            {
                return "";
            }

            // Strings.Right takes at most one character from the end; for example "X001W" yields
            // "W" and becomes "[WARNING]".
            string strId = Strings.Right(srtMsg.MsgId, 1);

            switch (strId)
            {
                case "I":
                    return "[INFO]";

                case "W":
                    return "[WARNING]";

                case "E":
                    return "[ERROR]";

                case "D":
                    return "[DEBUG]";

                // Any other final character, including a digit, gives an empty tag. The log line
                // then keeps just the spaces around it.
                default:
                    return "";
            }
        }

        /// <summary>
        /// ボタン名にボタンの表示名を付記した文字列を返す
        /// </summary>
        /// <param name="displyName">ボタンの表示名</param>
        /// <param name="btnName">ボタン名</param>
        /// <returns>(ボタンの表示名[ボタン名])</returns>
        public string getMsgLogBtnName(string displyName, string btnName)
        {
            // For example, "Save" and "btnSave" give "Save[btnSave]".
            return displyName + "[" + btnName + "]";
        }
    }


    /// <summary>
    /// Catalogue of messages read from a CSV master. The catalogue is held in static state, loaded
    /// lazily by GetMessage and shared by every caller in the process.
    /// </summary>
    public class Message
    {
        // メッセージ内の置き換え文字
        public static string[] REPLACEMARK = new string[] { "｛0｝", "｛1｝", "｛2｝", "｛3｝" };
        /// <summary>
        /// メッセージマスタのレイアウトを表す列挙型
        /// 利用場所：GetMessage
        /// </summary>
        public enum MsgEnum
        {
            /// <summary>
            /// Column positions within one CSV row of the message master, read in this order by
            /// setLineData.
            /// </summary>
            MsgId = 0,
            MsgVal = 1,
            MsgSub = 2,
            MsgDel = 3,
        }
        // メッセージマスタ保存用構造体
        public struct srtMsg
        {
            /// <summary>
            /// MsgSub holds the placeholder count as text and must convert to a number, because
            /// GetMessage compares it numerically. MsgDel "1" marks a row that loading skips.
            /// </summary>
            public string MsgId;
            public string MsgVal;
            public string MsgSub;
            public string MsgDel;
        }

        // メッセージ格納用
        public static Hashtable htMsg = null;
        // メッセージファイルのパス
        public static string MsgMasterPath = CommInfo.MsgPropertyDirectory + @"\" + CommInfo.MsgPropertyFileID;

        /// <summary>
        /// メッセージファイルの情報をHashtableに格納する
        /// </summary>
        /// <remarks></remarks>
        public static void GetMsgInf()
        {
            // HashTable生成
            htMsg = new Hashtable();

            // Each row is kept unless it is marked deleted, its ID is empty, or its ID is already
            // stored. With duplicate IDs, the first row in the file wins and later rows are
            // dropped.
            try
            {
                // CSVファイルオープン
                FileReader frMsgMaster = Common.OpenCSVFile(MsgMasterPath);

                // CSVファイル読込み
                while (frMsgMaster.Read())
                {
                    // A fresh struct per row, so no field value carries over from the previous
                    // row.
                    srtMsg udtMsg;
                    // 構造体の初期化
                    udtMsg = new srtMsg();

                    // 読み込んだデータの格納
                    udtMsg = setLineData(frMsgMaster);

                    // 削除済みではない且つ
                    if (!(udtMsg.MsgDel == "1" | udtMsg.MsgId == "" | htMsg.ContainsKey(udtMsg.MsgId)))
                    {
                        // HashTableには保存していない
                        htMsg.Add(udtMsg.MsgId, udtMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                // Clearing the table makes the next GetMessage call retry the whole load instead
                // of working from a partly filled table. The original exception is replaced by a
                // generic one.
                htMsg = null;
                throw new Exception("メッセージファイルの読込に失敗しました。");
            }
        }

        /// <summary>
        /// アプリのメッセージ表示メソッド
        /// <param name="MsgId">編集対象のメッセージID</param>
        /// <param name="strSub">置き換える文字（置き換え文字マーク付きを想定）</param>
        /// </summary>
        /// <returns>変換後のメッセージ</returns>
        public static srtMsg GetMessage(string MsgId, string[] strSub = null)
        {
            // メッセージファイル情報をHashtableに保存していない場合はファイルを読みに行く
            if (Information.IsNothing(htMsg))
            {
                // The first call in the process does the load; later calls reuse the static table
                // until a load fails.
                GetMsgInf();
            }

            // A missing ID yields a default struct, whose null MsgId is caught just below.
            // Unboxing copies the stored struct, so the placeholder replacement further down
            // changes only the returned copy and never the cached entry. A null MsgId argument
            // throws from the Hashtable itself.
            srtMsg udtMsg = (srtMsg)(Message.htMsg[MsgId] ?? new srtMsg());
            // 引数のメッセージIDを提示して検索
            if (Information.IsNothing(udtMsg.MsgId))
            {
                // Raised for any ID not kept by GetMsgInf, including rows marked deleted.
                throw new Exception("対応するメッセージIDが存在しません。");
            }
            // 置き換え文字部分の処理
            if (Information.IsNothing(strSub) & Conversions.ToDouble(udtMsg.MsgSub) == 0)
            {
                // Both sides of the non-short-circuit "&" are evaluated, so MsgSub is converted
                // even when strSub is null. A message with a count of 0 comes back untouched when
                // no values are passed.
                return udtMsg;
            }
            else if (strSub.Length == Conversions.ToDouble(udtMsg.MsgSub))
            {
                // The array length must equal MsgSub exactly. For example, MsgVal "Saved ｛0｝ rows"
                // with MsgSub "1" and strSub {"5"} becomes "Saved 5 rows". An empty array against
                // a count of 0 also lands here and returns the text unchanged.
                for (int i = 0; i <= strSub.Length - 1; i++)
                {
                    // Placeholder i is looked up in REPLACEMARK, so at most four values, indexes 0
                    // to 3, can be substituted. The full-width braces have no special meaning as
                    // regex characters, so each mark is matched literally.
                    udtMsg.MsgVal = Regex.Replace(udtMsg.MsgVal, REPLACEMARK[i], strSub[i]);
                }
                return udtMsg;
            }
            else
            {
                // Raised when the counts differ, for example two values for a message whose master
                // says 1, or any values for a count of 0.
                throw new Exception("設定する引数の数が不正です。");
            }
        }

        /// <summary>
        /// １行の情報をMessage構造体に保存する
        /// </summary>
        /// <param name="fr">ファイルリーダ</param>
        /// <returns>ファイルから取り出した１行の情報を保存したMessage構造体</returns>
        /// <remarks></remarks>
        private static srtMsg setLineData(FileReader fr)
        {
            // Reads the four columns by their MsgEnum positions from the row FileReader currently
            // holds; the caller must have advanced the reader first.
            srtMsg udtResult = new srtMsg();
            udtResult.MsgId = Common.SetData(fr, (int)MsgEnum.MsgId);
            udtResult.MsgVal = Common.SetData(fr, (int)MsgEnum.MsgVal);
            udtResult.MsgSub = Common.SetData(fr, (int)MsgEnum.MsgSub);
            udtResult.MsgDel = Common.SetData(fr, (int)MsgEnum.MsgDel);
            return udtResult;
        }
    }

    /// <summary>
    /// 説明
    /// 請求入力の明細エリア(1～3）のチェックで使うオブジェクト
    /// ｻﾌﾞ画面ごとにコードを作成せずに使えるようｸﾗｽ化する
    /// </summary>
    /// <remarks></remarks>
    public class SeikyuDataCheckConstants
    {
        /// <summary>
        /// Positions of the claim items used by the indexer below, running from 0
        /// (TEISYUTSUSAKI_CD) to 30 (BIKO). Each value must have a matching case in both the get
        /// and the set accessors.
        /// </summary>
        public enum RezeptDataEnum
        {
            TEISYUTSUSAKI_CD = 0,
            HOKENSHA_NO,
            SEIKYU_YM,
            BUNBEN_KBN,
            IRYOKIKAN_NO,
            BUNBENKANRI_NO,
            KANYUSEIDO_KBN,
            HON_KAZOK_KBN,
            HIHOKENSYA_KIGO,
            HIHOKENSYA_BNGO,
            NINPU_SIMEI,
            SEINEN_YMD,
            ZAITAI_SHUSU,
            SHUSAN_YMD,
            SHIZAN_UM,
            SHUSAN_SU,
            NYUIN_NISU,
            SANKAIRYO_BUNBENKBN,
            NYUIN_RYO,
            SITURYO_SAGAKU,
            BUNBENKAIJO_RYO,
            BUNBEN_RYO,
            SINSEIJI_HOIKURYO,
            KENSAYAKUZAI_RYO,
            SYOCHITEATE_RYO,
            SANKAIRYO_HOSYO,
            SONOTA,
            ICHIBUFUTAN_KIN,
            NINPU_GOKEIKIN,
            DAIRI_UKETORIGAK,
            BIKO,
        }

        /// <summary>
        /// Holds one check object per claim item so the detail-area checks can address items by
        /// RezeptDataEnum position instead of by field name.
        /// </summary>
        public struct SeikyuDataCheckObject
        {
            /// <summary>
            /// No RezeptDataEnum member points here, so this field can be reached only by name and
            /// never through the indexer.
            /// </summary>
            public FormatCheckMod.err_check_object REZE_SHIKIBETU_KBN;
            public FormatCheckMod.err_check_object REZE_TEISYUTSUSAKI_CD;
            public FormatCheckMod.err_check_object REZE_HOKENSHA_NO;
            public FormatCheckMod.err_check_object REZE_SEIKYU_YM;
            public FormatCheckMod.err_check_object REZE_BUNBEN_KBN;
            public FormatCheckMod.err_check_object REZE_IRYOKIKAN_NO;
            public FormatCheckMod.err_check_object REZE_BUNBENKANRI_NO;
            public FormatCheckMod.err_check_object REZE_KANYUSEIDO_KBN;
            public FormatCheckMod.err_check_object REZE_HON_KAZOK_KBN;
            public FormatCheckMod.err_check_object REZE_HIHOKENSYA_KIGO;
            public FormatCheckMod.err_check_object REZE_HIHOKENSYA_BNGO;
            public FormatCheckMod.err_check_object REZE_NINPU_SIMEI;
            public FormatCheckMod.err_check_object REZE_SEINEN_YMD;
            public FormatCheckMod.err_check_object REZE_ZAITAI_SHUSU;
            public FormatCheckMod.err_check_object REZE_SHUSAN_YMD;
            public FormatCheckMod.err_check_object REZE_SHIZAN_UM;
            public FormatCheckMod.err_check_object REZE_SHUSAN_SU;
            public FormatCheckMod.err_check_object REZE_NYUIN_NISU;
            public FormatCheckMod.err_check_object REZE_SANKAIRYO_BUNBENKBN;
            public FormatCheckMod.err_check_object REZE_NYUIN_RYO;
            public FormatCheckMod.err_check_object REZE_SITURYO_SAGAKU;
            public FormatCheckMod.err_check_object REZE_BUNBENKAIJO_RYO;
            public FormatCheckMod.err_check_object REZE_BUNBEN_RYO;
            public FormatCheckMod.err_check_object REZE_SINSEIJI_HOIKURYO;
            public FormatCheckMod.err_check_object REZE_KENSAYAKUZAI_RYO;
            public FormatCheckMod.err_check_object REZE_SYOCHITEATE_RYO;
            public FormatCheckMod.err_check_object REZE_SANKAIRYO_HOSYO;
            public FormatCheckMod.err_check_object REZE_SONOTA;
            public FormatCheckMod.err_check_object REZE_ICHIBUFUTAN_KIN;
            public FormatCheckMod.err_check_object REZE_NINPU_GOKEIKIN;
            public FormatCheckMod.err_check_object REZE_DAIRI_UKETORIGAK;
            public FormatCheckMod.err_check_object REZE_BIKO;

            /// <summary>
            /// Index by RezeptDataEnum value. Get fills in the item's control ID and display name
            /// before returning it; set stores the object as given.
            /// </summary>
            public FormatCheckMod.err_check_object this[int Index]
            {
                get
                {
                    switch (Index)
                    {
                        // Each read overwrites CheckId and CheckName with the constants for that
                        // position, so values a setter wrote into those two members are replaced
                        // on the next get.
                        case (int)RezeptDataEnum.TEISYUTSUSAKI_CD:
                            REZE_TEISYUTSUSAKI_CD.CheckId = TEISYUTSUSAKI_CD_OBJ_ID;
                            REZE_TEISYUTSUSAKI_CD.CheckName = TEISYUTUSAKI_CD_ITEM_NAME;
                            return REZE_TEISYUTSUSAKI_CD;

                        case (int)RezeptDataEnum.HOKENSHA_NO:
                            REZE_HOKENSHA_NO.CheckId = HOKENSHA_NO_OBJ_ID;
                            REZE_HOKENSHA_NO.CheckName = HOKENSHA_NO_ITEM_NAME;
                            return REZE_HOKENSHA_NO;

                        case (int)RezeptDataEnum.SEIKYU_YM:
                            REZE_SEIKYU_YM.CheckId = SEIKYU_YM_OBJ_ID;
                            REZE_SEIKYU_YM.CheckName = SEIKYU_YM_ITEM_NAME;
                            return REZE_SEIKYU_YM;

                        case (int)RezeptDataEnum.BUNBEN_KBN:
                            REZE_BUNBEN_KBN.CheckId = BUNBEN_KBN_OBJ_ID;
                            REZE_BUNBEN_KBN.CheckName = BUNBEN_KBN_ITEM_NAME;
                            return REZE_BUNBEN_KBN;

                        case (int)RezeptDataEnum.IRYOKIKAN_NO:
                            REZE_IRYOKIKAN_NO.CheckId = IRYOKIKAN_NO_OBJ_ID;
                            REZE_IRYOKIKAN_NO.CheckName = IRYOKIKAN_NO_ITEM_NAME;
                            return REZE_IRYOKIKAN_NO;

                        case (int)RezeptDataEnum.BUNBENKANRI_NO:
                            REZE_BUNBENKANRI_NO.CheckId = BUNBENKANRI_NO_OBJ_ID;
                            REZE_BUNBENKANRI_NO.CheckName = BUNBENKANRI_NO_ITEM_NAME;
                            return REZE_BUNBENKANRI_NO;

                        case (int)RezeptDataEnum.KANYUSEIDO_KBN:
                            REZE_KANYUSEIDO_KBN.CheckId = KANYUSEIDO_KBN_OBJ_ID;
                            REZE_KANYUSEIDO_KBN.CheckName = KANYUSEIDO_KBN_ITEM_NAME;
                            return REZE_KANYUSEIDO_KBN;

                        case (int)RezeptDataEnum.HON_KAZOK_KBN:
                            REZE_HON_KAZOK_KBN.CheckId = HON_KAZOK_KBN_OBJ_ID;
                            REZE_HON_KAZOK_KBN.CheckName = HON_KAZOK_KBN_ITEM_NAME;
                            return REZE_HON_KAZOK_KBN;

                        case (int)RezeptDataEnum.HIHOKENSYA_KIGO:
                            REZE_HIHOKENSYA_KIGO.CheckId = HIHOKENSYA_KIGO_OBJ_ID;
                            REZE_HIHOKENSYA_KIGO.CheckName = HIHOKENSYA_KIGO_ITEM_NAME;
                            return REZE_HIHOKENSYA_KIGO;

                        case (int)RezeptDataEnum.HIHOKENSYA_BNGO:
                            REZE_HIHOKENSYA_BNGO.CheckId = HIHOKENSYA_BNGO_OBJ_ID;
                            REZE_HIHOKENSYA_BNGO.CheckName = HIHOKENSYA_BNGO_ITEM_NAME;
                            return REZE_HIHOKENSYA_BNGO;

                        case (int)RezeptDataEnum.NINPU_SIMEI:
                            REZE_NINPU_SIMEI.CheckId = NINPU_SIMEI_OBJ_ID;
                            REZE_NINPU_SIMEI.CheckName = NINPU_SIMEI_ITEM_NAME;
                            return REZE_NINPU_SIMEI;

                        case (int)RezeptDataEnum.SEINEN_YMD:
                            REZE_SEINEN_YMD.CheckId = SEINEN_YMD_OBJ_ID;
                            REZE_SEINEN_YMD.CheckName = SEINEN_YMD_ITEM_NAME;
                            return REZE_SEINEN_YMD;

                        case (int)RezeptDataEnum.ZAITAI_SHUSU:
                            REZE_ZAITAI_SHUSU.CheckId = ZAITAI_SHUSU_OBJ_ID;
                            REZE_ZAITAI_SHUSU.CheckName = ZAITAI_SHUSU_ITEM_NAME;
                            return REZE_ZAITAI_SHUSU;

                        case (int)RezeptDataEnum.SHUSAN_YMD:
                            REZE_SHUSAN_YMD.CheckId = SHUSAN_YMD_OBJ_ID;
                            REZE_SHUSAN_YMD.CheckName = SHUSAN_YMD_ITEM_NAME;
                            return REZE_SHUSAN_YMD;

                        case (int)RezeptDataEnum.SHIZAN_UM:
                            REZE_SHIZAN_UM.CheckId = SHIZAN_UM_OBJ_ID;
                            REZE_SHIZAN_UM.CheckName = SHIZAN_UM_ITEM_NAME;
                            return REZE_SHIZAN_UM;

                        case (int)RezeptDataEnum.SHUSAN_SU:
                            REZE_SHUSAN_SU.CheckId = SHUSAN_SU_OBJ_ID;
                            REZE_SHUSAN_SU.CheckName = SHUSAN_SU_ITEM_NAME;
                            return REZE_SHUSAN_SU;

                        case (int)RezeptDataEnum.NYUIN_NISU:
                            REZE_NYUIN_NISU.CheckId = NYUIN_NISU_OBJ_ID;
                            REZE_NYUIN_NISU.CheckName = NYUIN_NISU_ITEM_NAME;
                            return REZE_NYUIN_NISU;

                        // This item and SANKAIRYO_HOSYO at position 25 receive the same display
                        // name text from ItemNameConstants. Only their control IDs tell them
                        // apart.
                        case (int)RezeptDataEnum.SANKAIRYO_BUNBENKBN:
                            REZE_SANKAIRYO_BUNBENKBN.CheckId = SANKAIRYO_BUNBENKBN_OBJ_ID;
                            REZE_SANKAIRYO_BUNBENKBN.CheckName = SANKAIRYO_BUNBENKBN_ITEM_NAME;
                            return REZE_SANKAIRYO_BUNBENKBN;

                        case (int)RezeptDataEnum.NYUIN_RYO:
                            REZE_NYUIN_RYO.CheckId = NYUIN_RYO_OBJ_ID;
                            REZE_NYUIN_RYO.CheckName = NYUIN_RYO_ITEM_NAME;
                            return REZE_NYUIN_RYO;

                        case (int)RezeptDataEnum.SITURYO_SAGAKU:
                            REZE_SITURYO_SAGAKU.CheckId = SITURYO_SAGAKU_OBJ_ID;
                            REZE_SITURYO_SAGAKU.CheckName = SITURYO_SAGAKU_ITEM_NAME;
                            return REZE_SITURYO_SAGAKU;

                        case (int)RezeptDataEnum.BUNBENKAIJO_RYO:
                            REZE_BUNBENKAIJO_RYO.CheckId = BUNBENKAIJO_RYO_OBJ_ID;
                            REZE_BUNBENKAIJO_RYO.CheckName = BUNBENKAIJO_RYO_ITEM_NAME;
                            return REZE_BUNBENKAIJO_RYO;

                        case (int)RezeptDataEnum.BUNBEN_RYO:
                            REZE_BUNBEN_RYO.CheckId = BUNBEN_RYO_OBJ_ID;
                            REZE_BUNBEN_RYO.CheckName = BUNBEN_RYO_ITEM_NAME;
                            return REZE_BUNBEN_RYO;

                        case (int)RezeptDataEnum.SINSEIJI_HOIKURYO:
                            REZE_SINSEIJI_HOIKURYO.CheckId = SINSEIJI_HOIKURYO_OBJ_ID;
                            REZE_SINSEIJI_HOIKURYO.CheckName = SINSEIJI_HOIKURYO_ITEM_NAME;
                            return REZE_SINSEIJI_HOIKURYO;

                        case (int)RezeptDataEnum.KENSAYAKUZAI_RYO:
                            REZE_KENSAYAKUZAI_RYO.CheckId = KENSAYAKUZAI_RYO_OBJ_ID;
                            REZE_KENSAYAKUZAI_RYO.CheckName = KENSAYAKUZAI_RYO_ITEM_NAME;
                            return REZE_KENSAYAKUZAI_RYO;

                        case (int)RezeptDataEnum.SYOCHITEATE_RYO:
                            REZE_SYOCHITEATE_RYO.CheckId = SYOCHITEATE_RYO_OBJ_ID;
                            REZE_SYOCHITEATE_RYO.CheckName = SYOCHITEATE_RYO_ITEM_NAME;
                            return REZE_SYOCHITEATE_RYO;

                        // Display name is the same text as position 17; the control ID points to
                        // the box beside the lump-sum amount.
                        case (int)RezeptDataEnum.SANKAIRYO_HOSYO:
                            REZE_SANKAIRYO_HOSYO.CheckId = SANKAIRYO_HOSYO_OBJ_ID;
                            REZE_SANKAIRYO_HOSYO.CheckName = SANKAIRYO_HOSYO_ITEM_NAME;
                            return REZE_SANKAIRYO_HOSYO;

                        case (int)RezeptDataEnum.SONOTA:
                            REZE_SONOTA.CheckId = SONOTA_OBJ_ID;
                            REZE_SONOTA.CheckName = SONOTA_ITEM_NAME;
                            return REZE_SONOTA;

                        case (int)RezeptDataEnum.ICHIBUFUTAN_KIN:
                            REZE_ICHIBUFUTAN_KIN.CheckId = ICHIBUFUTAN_KIN_OBJ_ID;
                            REZE_ICHIBUFUTAN_KIN.CheckName = ICHIBUFUTAN_KIN_ITEM_NAME;
                            return REZE_ICHIBUFUTAN_KIN;

                        case (int)RezeptDataEnum.NINPU_GOKEIKIN:
                            REZE_NINPU_GOKEIKIN.CheckId = NINPU_GOKEIKIN_OBJ_ID;
                            REZE_NINPU_GOKEIKIN.CheckName = NINPU_GOKEIKIN_ITEM_NAME;
                            return REZE_NINPU_GOKEIKIN;

                        case (int)RezeptDataEnum.DAIRI_UKETORIGAK:
                            REZE_DAIRI_UKETORIGAK.CheckId = DAIRI_UKETORIGAK_OBJ_ID;
                            REZE_DAIRI_UKETORIGAK.CheckName = DAIRI_UKETORIGAK_ITEM_NAME;
                            return REZE_DAIRI_UKETORIGAK;

                        case (int)RezeptDataEnum.BIKO:
                            REZE_BIKO.CheckId = BIKO_OBJ_ID;
                            REZE_BIKO.CheckName = BIKO_ITEM_NAME;
                            return REZE_BIKO;

                        // Any index outside 0 to 30, including negatives, throws here rather than
                        // returning a default object.
                        default:
                            throw new NullReferenceException();
                    }
                }
                // Stores the whole object in the field for that position; CheckId and CheckName
                // are set again on the next get anyway.
                set
                {
                    switch (Index)
                    {
                        // Cases mirror the getter one for one, so a position added to one accessor
                        // must be added to the other.
                        case (int)RezeptDataEnum.TEISYUTSUSAKI_CD:
                            REZE_TEISYUTSUSAKI_CD = value;
                            break;

                        case (int)RezeptDataEnum.HOKENSHA_NO:
                            REZE_HOKENSHA_NO = value;
                            break;

                        case (int)RezeptDataEnum.SEIKYU_YM:
                            REZE_SEIKYU_YM = value;
                            break;

                        case (int)RezeptDataEnum.BUNBEN_KBN:
                            REZE_BUNBEN_KBN = value;
                            break;

                        case (int)RezeptDataEnum.IRYOKIKAN_NO:
                            REZE_IRYOKIKAN_NO = value;
                            break;

                        case (int)RezeptDataEnum.BUNBENKANRI_NO:
                            REZE_BUNBENKANRI_NO = value;
                            break;

                        case (int)RezeptDataEnum.KANYUSEIDO_KBN:
                            REZE_KANYUSEIDO_KBN = value;
                            break;

                        case (int)RezeptDataEnum.HON_KAZOK_KBN:
                            REZE_HON_KAZOK_KBN = value;
                            break;

                        case (int)RezeptDataEnum.HIHOKENSYA_KIGO:
                            REZE_HIHOKENSYA_KIGO = value;
                            break;

                        case (int)RezeptDataEnum.HIHOKENSYA_BNGO:
                            REZE_HIHOKENSYA_BNGO = value;
                            break;

                        case (int)RezeptDataEnum.NINPU_SIMEI:
                            REZE_NINPU_SIMEI = value;
                            break;

                        case (int)RezeptDataEnum.SEINEN_YMD:
                            REZE_SEINEN_YMD = value;
                            break;

                        case (int)RezeptDataEnum.ZAITAI_SHUSU:
                            REZE_ZAITAI_SHUSU = value;
                            break;

                        case (int)RezeptDataEnum.SHUSAN_YMD:
                            REZE_SHUSAN_YMD = value;
                            break;

                        case (int)RezeptDataEnum.SHIZAN_UM:
                            REZE_SHIZAN_UM = value;
                            break;

                        case (int)RezeptDataEnum.SHUSAN_SU:
                            REZE_SHUSAN_SU = value;
                            break;

                        case (int)RezeptDataEnum.NYUIN_NISU:
                            REZE_NYUIN_NISU = value;
                            break;

                        case (int)RezeptDataEnum.SANKAIRYO_BUNBENKBN:
                            REZE_SANKAIRYO_BUNBENKBN = value;
                            break;

                        case (int)RezeptDataEnum.NYUIN_RYO:
                            REZE_NYUIN_RYO = value;
                            break;

                        case (int)RezeptDataEnum.SITURYO_SAGAKU:
                            REZE_SITURYO_SAGAKU = value;
                            break;

                        case (int)RezeptDataEnum.BUNBENKAIJO_RYO:
                            REZE_BUNBENKAIJO_RYO = value;
                            break;

                        case (int)RezeptDataEnum.BUNBEN_RYO:
                            REZE_BUNBEN_RYO = value;
                            break;

                        case (int)RezeptDataEnum.SINSEIJI_HOIKURYO:
                            REZE_SINSEIJI_HOIKURYO = value;
                            break;

                        case (int)RezeptDataEnum.KENSAYAKUZAI_RYO:
                            REZE_KENSAYAKUZAI_RYO = value;
                            break;

                        case (int)RezeptDataEnum.SYOCHITEATE_RYO:
                            REZE_SYOCHITEATE_RYO = value;
                            break;

                        case (int)RezeptDataEnum.SANKAIRYO_HOSYO:
                            REZE_SANKAIRYO_HOSYO = value;
                            break;

                        case (int)RezeptDataEnum.SONOTA:
                            REZE_SONOTA = value;
                            break;

                        case (int)RezeptDataEnum.ICHIBUFUTAN_KIN:
                            REZE_ICHIBUFUTAN_KIN = value;
                            break;

                        case (int)RezeptDataEnum.NINPU_GOKEIKIN:
                            REZE_NINPU_GOKEIKIN = value;
                            break;

                        case (int)RezeptDataEnum.DAIRI_UKETORIGAK:
                            REZE_DAIRI_UKETORIGAK = value;
                            break;

                        case (int)RezeptDataEnum.BIKO:
                            REZE_BIKO = value;
                            break;

                        default:
                            // Same out-of-range rule as the getter: an unknown index throws
                            // instead of being ignored.
                            throw new NullReferenceException();
                    }
                }
            }
        }

        // ***********************************************************
        // ★チェック対象オブジェクトの追加時は、下記を合わせて修正すること
        // ***********************************************************
        // 項目数
        public const int SEIKYU_DATA_ALL_COUNT = 30;

        // 検査対象オブジェクトID
        // 交換情報識別区分
        public const string SHIKIBETU_KBN_OBJ_ID = "";
        // 提出先番号
        public const string TEISYUTSUSAKI_CD_OBJ_ID = "cmbTeisyutsusaki";
        // 保険者番号
        public const string HOKENSHA_NO_OBJ_ID = "txtHokenBango";
        // 請求年月
        public const string SEIKYU_YM_OBJ_ID = "lblSeikyuGengo";
        /// <summary>
        /// Claim year-month is split over era, year and month controls. The indexer reports the era
        /// control, through SEIKYU_YM_OBJ_ID, for the whole item.
        /// </summary>
        public const string SEIKYU_NENGO_OBJ_ID = "lblSeikyuGengo";
        /// <summary>
        /// Year part of the claim year-month. The indexer does not return it, so callers must name
        /// it directly.
        /// </summary>
        public const string SEIKYU_NEN_OBJ_ID = "lblSeikyuNen";
        /// <summary>
        /// Month part of the claim year-month, also addressed only directly.
        /// </summary>
        public const string SEIKYU_TUKI_OBJ_ID = "lblSeikyuTuki";
        // 分娩区分
        public const string BUNBEN_KBN_OBJ_ID = "cmbBunbenKbn";
        // 医療機関等番号
        public const string IRYOKIKAN_NO_OBJ_ID = "";
        // 分娩機関管理番号
        public const string BUNBENKANRI_NO_OBJ_ID = "";
        // 加入制度区分
        public const string KANYUSEIDO_KBN_OBJ_ID = "cmbSeidoKbn";
        // 本人・家族区分
        public const string HON_KAZOK_KBN_OBJ_ID = "cmbFamilyKbn";
        // 被保険者記号
        public const string HIHOKENSYA_KIGO_OBJ_ID = "txtHiHokensyaKigo";
        // 被保険者番号
        public const string HIHOKENSYA_BNGO_OBJ_ID = "txtHiHokensyaBango";
        // 妊婦氏名
        public const string NINPU_SIMEI_OBJ_ID = "txtNinpuSimei";
        // 生年月日
        public const string SEINEN_YMD_OBJ_ID = "cmbSeinenGengo";
        /// <summary>
        /// Birth date spans era, year, month and day controls. SEINEN_YMD_OBJ_ID reuses the era
        /// control ID for the item as a whole.
        /// </summary>
        public const string SEINEN_NENGO_OBJ_ID = "cmbSeinenGengo";
        /// <summary>
        /// Year, month and day inputs of the birth date, reachable only through these constants.
        /// </summary>
        public const string SEINEN_NEN_OBJ_ID = "txtSeinenYear";
        public const string SEINEN_TUKI_OBJ_ID = "txtSeinenMonth";
        public const string SEINEN_HI_OBJ_ID = "txtSeinenDay";
        // 在胎週数
        public const string ZAITAI_SHUSU_OBJ_ID = "txtZaitaiShu";
        // 出産年月日
        public const string SHUSAN_YMD_OBJ_ID = "cmbShusanGengo";
        /// <summary>
        /// Birth-event date uses the same four-control split, and SHUSAN_YMD_OBJ_ID reuses this era
        /// control ID for the whole item.
        /// </summary>
        public const string SHUSAN_NENGO_OBJ_ID = "cmbShusanGengo";
        /// <summary>
        /// Year, month and day inputs of that date, none of them reachable through the indexer.
        /// </summary>
        public const string SHUSAN_NEN_OBJ_ID = "txtShusanYear";
        public const string SHUSAN_TUKI_OBJ_ID = "txtShusanMonth";
        public const string SHUSAN_HI_OBJ_ID = "txtShusanDay";
        // 死産有無
        public const string SHIZAN_UM_OBJ_ID = "cmbSizanUm";
        // 出産数
        public const string SHUSAN_SU_OBJ_ID = "cmbShussanVol";
        // 入院日数
        public const string NYUIN_NISU_OBJ_ID = "txtNyuinNisu";
        // 産科医療補償制度(分娩区分名の横のやつ)
        public const string SANKAIRYO_BUNBENKBN_OBJ_ID = "cmbSankaIryoSeido";
        // 入院料
        public const string NYUIN_RYO_OBJ_ID = "txtNyuinRyou";
        // 室料差額
        public const string SITURYO_SAGAKU_OBJ_ID = "txtSituryoSagaku";
        // 分娩介助料
        public const string BUNBENKAIJO_RYO_OBJ_ID = "txtBunbenKaijoRyou";
        // 分娩料
        public const string BUNBEN_RYO_OBJ_ID = "txtBunbenRyou";
        // 新生児管理保育料
        public const string SINSEIJI_HOIKURYO_OBJ_ID = "txtSinseiKanriHoiku";
        // 検査・薬剤料
        public const string KENSAYAKUZAI_RYO_OBJ_ID = "txtKensaYakzaiRyo";
        // 処置・手当料
        public const string SYOCHITEATE_RYO_OBJ_ID = "txtSyochTeateRyou";
        // 産科医療補償制度(出産育児一時金額テキストボックス横のやつ
        public const string SANKAIRYO_HOSYO_OBJ_ID = "txtSankaIryoHosyo";
        // その他
        public const string SONOTA_OBJ_ID = "txtSonota";
        // 一部負担金等
        public const string ICHIBUFUTAN_KIN_OBJ_ID = "txtIchibuFutanKin";
        // 妊婦合計負担額
        public const string NINPU_GOKEIKIN_OBJ_ID = "txtGokeiFutan";
        // 代理受取額
        public const string DAIRI_UKETORIGAK_OBJ_ID = "txtDairiJyuriGaku";
        // 備考
        public const string BIKO_OBJ_ID = "txtBiko";
    }
}
