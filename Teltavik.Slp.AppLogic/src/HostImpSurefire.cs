/*
 * Imports a fixed-width host text file of PLU, ingredient, extra-message and cooler message lines
 * into the scale database, then queues delivery commands to the scales. DoImport opens the file,
 * checks its name, and fills shared instance state: scale lists, the font map, department lists, a
 * default PLU row and field-id lists. It then reads each line, choosing GetPluRecord or
 * GetMsgRecord by the three-character prefix; these append records to member lists or add error
 * strings. Afterwards it submits each table, builds per-record and table-wide scale commands,
 * requests scale operations and writes logs. Nothing here clears the member lists, so a second
 * DoImport call on the same instance adds to what the first left.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// Holds parsed records and lookup tables as instance fields, so GetScaleList, GetFontList,
    /// GetDeptNoList, GetPluDefault and InitID must run before any line is parsed. DoImport calls
    /// them in that order.
    /// </summary>
    public class HostImpSurefire
    {
        #region TargetFileName

        /// <summary>
        /// Strips the directory and upper-cases the name, then tests only the prefix. For example
        /// "C:\in\plufile.pnd.bak" becomes "PLUFILE.PND.BAK" and passes, while "XPLUFILE.PND"
        /// fails.
        /// </summary>
        public static bool CheckTargetFileName(string sFileName)
        {
            sFileName = Path.GetFileName(sFileName).ToUpper();

            if (sFileName.StartsWith("PLUFILE.PND")) return true;

            return false;
        }

        #endregion

        #region PLU列

        /// <summary>
        /// Gives the position of each value inside one PLU record ArrayList. InitID maps the same
        /// positions to database field ids, so records and field ids stay parallel.
        /// </summary>
        private enum PLU_COL : int
        {
            PLU_NO = 0,
            GROUP = 1,
            DEPT = 2,
            COST_PRICE = 3,
            UNIT_PRICE = 4,
            OPEN_PRICE = 5,
            WEIGHT = 6,
            TARE = 7,
            SALES_MODE = 8,
            PACK_QUANT = 9,
            POP_MSG = 10,
            EX_MESSAGE1 = 11,
            INGRED_PRINT_FLAG = 12,
            POS_SELECT = 13,
            BARCODE_NUM = 14,
            POS_FLAG = 15,
            POS_CODE = 16,
            DATE_FLAG = 17,
            SHELF_LIFE = 18,
            BEST_BEFORE = 19,
            TIME_FLAG = 20,
            PACK_TIME = 21,
            LABEL_FMT_NO1 = 22,
            LOGO1 = 23,
            FREE_MSG1 = 24,
            LABEL_FMT_NO2 = 25,
            SECOND_PRINT_FLG = 26,
            DESC_TEXT = 27,
            B_LABEL_TYPE = 28,
            /// <summary>
            /// Used as the count of PLU columns (29), both for the size of the field-id list and,
            /// through it, for each record.
            /// </summary>
            COL_END = 29,
        }

        #endregion

        /// <summary>
        /// Set to the exception message when DoImport fails inside its try block, so the caller can
        /// show the reason.
        /// </summary>
        public string m_sErrorMsg = "";
        /// <summary>
        /// Each entry is a PLU table field id at the index given by PLU_COL, and it matches the
        /// position of the value in every record of m_aPluRecords.
        /// </summary>
        private ArrayList m_aPluFieldIds = new ArrayList();                // PLUデータテーブルフィールドID
        private ArrayList m_aPluRecords = new ArrayList();                 // PLUデータレイアウト
        /// <summary>
        /// EMD lines are stored here as [PLU number, text] pairs, and DoImport submits the same
        /// list to three message tables.
        /// </summary>
        private ArrayList m_aExtraMsg1FieldIds = new ArrayList();          // 原料表示No+CO2データテーブルフィールドID
        private ArrayList m_aExtraMsg1Records = new ArrayList();           // 原料表示No+CO2データレイアウト
        private ArrayList m_aExtraMsg2FieldIds = new ArrayList();          // 原料データデーブルフィールドID
        private ArrayList m_aExtraMsg2Records = new ArrayList();           // 原料データレイアウト
        private ArrayList m_aFreeMsg1FieldIds = new ArrayList();           // フリーメッセージデータテーブルフィールドID
        private ArrayList m_aFreeMsg1Records = new ArrayList();            // クーラーデータレイアウト
        /// <summary>
        /// Enabled scales of the models tested in GetScaleList. When other scales also exist, they
        /// are sent the table-wide commands in aScaleList.
        /// </summary>
        private ArrayList m_aNet4ScaleList = new ArrayList();              // ネット4以上計量器リスト
        /// <summary>
        /// Every other enabled scale. These are sent one command per changed or deleted record.
        /// </summary>
        private ArrayList m_aOtherScaleList = new ArrayList();             // ネット4以上以外の計量器リスト

        /// <summary>
        /// Keyed by "height x width", such as "20x10", with the first enabled PLU font of that size
        /// as the value. After GetFontList, every F_ key is present.
        /// </summary>
        private Dictionary<string, int> m_aFontDic = new Dictionary<string, int>();       // サイズとフォントIDリスト
        private List<int> m_aDeptList = new List<int>();     // 部門リスト
        /// <summary>
        /// Each key is the start of an inclusive department range and the value is its end. A
        /// second range with the same start replaces the first.
        /// </summary>
        private Dictionary<int, int> m_aDeptRangeList = new Dictionary<int, int>(); // 部門範囲リスト
        /// <summary>
        /// Keyed by PLU number. It is false when the PLU line's ingredient flag is not "0001", and
        /// it becomes true once DoImport meets an ingredient line for that PLU. Entries still false
        /// at the end become dummy delete records.
        /// </summary>
        private Dictionary<int, bool> m_aNoPrintIngredList = new Dictionary<int, bool>();       // 印字無効原料表示リスト

        public SlpClient m_SlpClient;      // Slpクライアント
        /// <summary>
        /// Must be set before DoImport, which returns NoSetupData at once if it is null.
        /// </summary>
        public SlpSetupImport m_ImportSettings = null;  // 取込設定
        private SlpDbTable m_PluTable;
        /// <summary>
        /// A new row filled with PLU table defaults. GetPluRecord seeds each record from it, so any
        /// column a line leaves unset keeps the table default.
        /// </summary>
        private DataRow m_defDataRow;

        #region Font

        /// <summary>
        /// The format is height then width, matching the key built in GetFontList from m_nCharY and
        /// m_nCharX.
        /// </summary>
        private const string F_10_6 = "10x6";
        private const string F_14_7 = "14x7";
        private const string F_20_10 = "20x10";
        private const string F_30_15 = "30x15";
        private const string F_40_20 = "40x20";
        private const string F_60_30 = "60x30";
        private const string F_80_40 = "80x40";

        #endregion

        // コンストラクタ
        public HostImpSurefire()
        {
        }

        /// <summary>
        /// 計量器一覧取得
        /// </summary>
        private void GetScaleList()
        {
            // Skips disabled scale definitions, so they get no commands at all.
            for (int i = 0; i < SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Count; i++)
            {
                SlpScaleDef scale_def = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[i];
                if (scale_def.m_bIsEnabled)
                {
                    // The non-short-circuit | evaluates every comparison but gives the same result
                    // as ||. These five models go to the net list and all other enabled models go
                    // to the other list.
                    if (scale_def.m_nModel == SlpScaleModel.Scale | scale_def.m_nModel == SlpScaleModel.Net | scale_def.m_nModel == SlpScaleModel.Net7 | scale_def.m_nModel == SlpScaleModel.Net10 | scale_def.m_nModel == SlpScaleModel.Net12)
                    {
                        m_aNet4ScaleList.Add(scale_def.m_nId);
                    }
                    else
                    {
                        m_aOtherScaleList.Add(scale_def.m_nId);
                    }
                }
            }
        }

        /// <summary>
        /// フォントID取得
        /// </summary>
        private void GetFontList()
        {
            // Fetched first so it can fill any of the seven sizes that no enabled font provides.
            int nDefaultFont = SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, 0, 0);
            //フォントリストを取得
            foreach (SlpScaleFont fontinfo in SlpApp.theApp.theSetup.m_ScaleFontSettings.m_aScaleFonts)
            {
                // For example, a font with m_nCharY 20 and m_nCharX 10 gives the key "20x10",
                // matching F_20_10.
                string size = fontinfo.m_nCharY.ToString() + "x" + fontinfo.m_nCharX.ToString();
                if (fontinfo.m_bIsEnabled && fontinfo.IsEnabledForTable(SlpDataTableId.PLU))
                {
                    // Only the first enabled font of a given size is kept, and later fonts of the
                    // same size are ignored.
                    if (!m_aFontDic.ContainsKey(size))
                    {
                        m_aFontDic[size] = fontinfo.m_nId;
                    }
                }
            }

            //サイズに該当がない場合はデフォルトフォントになるはず
            if (!m_aFontDic.ContainsKey(F_10_6)) m_aFontDic[F_10_6] = nDefaultFont;
            // Once these fill-ins run, all seven keys exist, so the indexer lookups in
            // GetPluFontId cannot throw KeyNotFoundException.
            if (!m_aFontDic.ContainsKey(F_14_7)) m_aFontDic[F_14_7] = nDefaultFont;
            if (!m_aFontDic.ContainsKey(F_20_10)) m_aFontDic[F_20_10] = nDefaultFont;
            if (!m_aFontDic.ContainsKey(F_30_15)) m_aFontDic[F_30_15] = nDefaultFont;
            if (!m_aFontDic.ContainsKey(F_40_20)) m_aFontDic[F_40_20] = nDefaultFont;
            if (!m_aFontDic.ContainsKey(F_60_30)) m_aFontDic[F_60_30] = nDefaultFont;
            if (!m_aFontDic.ContainsKey(F_80_40)) m_aFontDic[F_80_40] = nDefaultFont;

        }

        /// <summary>
        /// 部門番号取得
        /// </summary>
        private void GetDeptNoList()
        {
            //部門番号リストを取得
            foreach (string st in SlpClient.m_Setup.m_GeneralSettings.m_sCoolDeptNo.Split(new char[] { ',' }))
            {
                // Skips empty pieces such as the one after a trailing comma in "3,5,". For
                // example, "3,10-20,25" yields the list [3, 25] and the range {10: 20}.
                if (st != "")
                {
                    // A hyphen marks a range. "10-20" stores m_aDeptRangeList[10] = 20, which
                    // IsWithinRangeDept treats as inclusive.
                    if (st.IndexOf('-') >= 0)
                    {
                        string[] deptarray = st.Split(new char[] { '-' });
                        // Pieces with more than one hyphen, such as "1-2-3", split into three
                        // parts and are ignored.
                        if (deptarray.Length == 2)
                        {
                            // A non-numeric bound throws FormatException, which reaches DoImport's
                            // catch and ends the import with NoSetupData.
                            m_aDeptRangeList[Convert.ToInt32(deptarray[0])] = Convert.ToInt32(deptarray[1]);
                        }
                    }
                    else
                    {
                        // A plain department number. Duplicates are added again but make no
                        // difference to Contains.
                        m_aDeptList.Add(Convert.ToInt32(st));
                    }
                }
            }
        }

        /// <summary>
        /// PLUテーブルデフォルトレコード取得
        /// </summary>
        private void GetPluDefault()
        {
            m_PluTable = m_SlpClient.GetTable(SlpDataTableId.PLU);
            DataTable tblSrc;
            // The returned DataTable is used here only to create a row with the PLU table's
            // columns.
            m_PluTable.Get(0, out tblSrc);
            m_defDataRow = tblSrc.NewRow();
            // Fills m_defDataRow with the table defaults that GetPluRecord reads through
            // GetStringValue and GetNumericValue.
            m_PluTable.SetDefaults(m_defDataRow, 0);
        }

        /// <summary>
        /// 取込実行
        /// </summary>
        /// <param name="nReqId">取込id</param>
        /// <param name="progress">処理状況表示</param>
        /// <param name="bSplitCmd">取込コマンド分割(true:分割する,false:分割しない)</param>
        /// <param name="scalelist">分割した計量器リスト</param>
        /// <param name="cmdlist">分割したコマンドリスト</param>
        /// <returns>エラーコード</returns>
        public SlpErrCode DoImport(out int nReqId, ImportProgressShow progress, bool bSplitCmd, out ArrayList scalelist, out ArrayList cmdlist)
        {
            // Holds the first error. The catch block replaces it only while it is still OK, so a
            // specific code set before a throw survives.
            SlpErrCode err = SlpErrCode.OK;
            FileStream fs = null;
            StreamReader stream = null;
            string strTmp, strLog;
            int nUpdateCount = 0;
            int nDeleteCount = 0;

            // These are replaced by the out arguments of SubmitRecordUpdates. Starting them empty
            // keeps the Count checks used for logging valid when a table is never submitted.
            ArrayList aChangedPlus = new ArrayList();
            ArrayList aDeletedPlus = new ArrayList();
            ArrayList aChangedExtraMsg1s = new ArrayList();
            ArrayList aDeletedExtraMsg1s = new ArrayList();
            ArrayList aChangedExtraMsg2s = new ArrayList();
            ArrayList aDeletedExtraMsg2s = new ArrayList();
            ArrayList aChangedFreeMsg1s = new ArrayList();
            ArrayList aDeletedFreeMsg1s = new ArrayList();
            ArrayList aChangedExtraMsg3s = new ArrayList();
            ArrayList aDeletedExtraMsg3s = new ArrayList();
            ArrayList aChangedExtraMsg4s = new ArrayList();
            ArrayList aDeletedExtraMsg4s = new ArrayList();
            ArrayList aErrorRecords = new ArrayList();
            ArrayList aScaleCmds = new ArrayList();
            // The out lists are assigned before the early returns, so callers always receive
            // non-null lists.
            scalelist = new ArrayList();
            cmdlist = new ArrayList();

            // Stays -1 unless a RequestScaleOp call is made.
            nReqId = -1;
            // Collects one table-wide command per submitted table, carrying its record list in
            // m_Tag. aScaleCmds instead holds one command per record.
            ArrayList aScaleList = new ArrayList();

            // These two checks return before the try block, so no log is written and no file is
            // opened.
            if (m_ImportSettings == null) return SlpErrCode.NoSetupData;
            if (!m_SlpClient.IsOperationSupported(SlpOperationId.HostImport)) return SlpErrCode.OperationNotSupported;

            try
            {
                //取込ファイル存在チェック
                if (!File.Exists(m_ImportSettings.m_sFilePath))
                {
                    // Setting err before throwing keeps FileNotExist as the result instead of the
                    // catch's NoSetupData.
                    err = SlpErrCode.FileNotExist;
                    throw new Exception(SlpUtils.GetErrorMessage(err));
                }

                //取込ファイル依存関係設定
                fs = new FileStream(m_ImportSettings.m_sFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                // The file is opened with FileShare.Read, so other readers can open it meanwhile.
                // Both stream and fs are closed in finally.
                stream = new StreamReader(fs);

                //申請ログ出力
                strLog = ResourceManage.GetString("LogTextImport");
                // The format arguments are the user name, a fixed label and the file path.
                strLog = string.Format(strLog, m_SlpClient.m_sUserName, "Surefire host import", m_ImportSettings.m_sFilePath);
                SlpClient.m_EventLog.LogMessage(strLog);
                m_SlpClient.WriteServerLog(strLog);

                //ファイル名特定
                if (!CheckTargetFileName(m_ImportSettings.m_sFilePath))
                {
                    // Returning inside try still runs finally, which closes the file, but it skips
                    // the error log after finally even though the start of the import was already
                    // logged.
                    return SlpErrCode.TextFormatError;
                }

                //計量器一覧を取得
                GetScaleList();

                //フォントリストを取得
                GetFontList();

                //部門リストを取得
                GetDeptNoList();

                //PLUテーブルのデフォルトレコードを取得
                GetPluDefault();


                //PLUデータテーブルフィールドID初期化
                InitID(ref m_aPluFieldIds, ref m_aExtraMsg1FieldIds, ref m_aExtraMsg2FieldIds, ref m_aFreeMsg1FieldIds);

                //取り込み
                strTmp = stream.ReadLine();
                // A 1-based line number used in error messages. It also advances on blank lines,
                // so it matches the line in the file.
                int icount = 1;
                string strCommand = string.Empty;
                // Nothing in the loop changes err, so the whole file is read up to end of file.
                while (err == SlpErrCode.OK && strTmp != null)
                {
                    // Blank lines are skipped but still counted.
                    if (!string.Empty.Equals(strTmp))
                    {
                        // A non-empty line shorter than three characters throws
                        // ArgumentOutOfRangeException here. No per-line handler catches it, so the
                        // whole import stops in the outer catch with NoSetupData.
                        strCommand = strTmp.Substring(0, 3);

                        switch (strCommand)
                        {
                            case "PND":	//PLU商品情報
                                // m_aPluFieldIds is passed only so GetPluRecord can seed each
                                // record with the table's default values.
                                GetPluRecord(strTmp, icount, m_aPluFieldIds, ref m_aPluRecords, ref aErrorRecords);
                                break;

                            case "EMD":	//原料表示No+CO2
                                // EMD records are later sent to ExtraMsg1, ExtraMsg3 and
                                // EXTRA_MESSAGE4 alike.
                                GetMsgRecord(strTmp, icount, SlpDataTableId.ExtraMsg1, ref m_aExtraMsg1Records, ref aErrorRecords);
                                break;

                            case "ING":	//原料
                                GetMsgRecord(strTmp, icount, SlpDataTableId.ExtraMsg2, ref m_aExtraMsg2Records, ref aErrorRecords);
                                break;

                            case "COO":	//フリーメッセージ
                                GetMsgRecord(strTmp, icount, SlpDataTableId.COOL, ref m_aFreeMsg1Records, ref aErrorRecords);
                                break;

                            default:
                                //対応していない形式
                                aErrorRecords.Add(string.Format("  Command Not Compatible(line:{0}) {1}", icount.ToString(), strTmp));
                                break;
                        }

                    }
                    strTmp = stream.ReadLine();
                    icount++;
                }

                // Line errors are only logged. They do not change err, and the valid lines are
                // still imported.
                if (aErrorRecords.Count > 0)
                {
                    SlpClient.m_EventLog.LogMessage(string.Format(ResourceManage.GetString("Import error {0} records."), aErrorRecords.Count));
                    foreach (string strerr in aErrorRecords)
                    {
                        SlpClient.m_EventLog.LogMessage(strerr);
                    }
                }


                //ImportExportコマンド設定
                //原料表示No+CO2取込
                //原料データベースへの削除行数の確認のために先に取り込む
                //原料表示No+CO2フィールド-ComboNoがない場合、原料表示Noへ削除設定
                ArrayList aOpTypes = new ArrayList();
                // Builds one op type per ingredient record, in the same order, and
                // SubmitRecordUpdates pairs them by index. Element 0 of each record is the PLU
                // number written by GetMsgRecord.
                for (int i = 0; i < m_aExtraMsg2Records.Count; i++)
                {
                    int nPluNo = (int)((ArrayList)m_aExtraMsg2Records[i])[0];
                    // A key here means that PLU's ingredient flag was off. Its ING record becomes
                    // a Delete, and the entry becomes true so no dummy is added for it. For
                    // example, PLU 1234 with flag "0000" plus an ING line for 1234 gives Delete.
                    if (m_aNoPrintIngredList.ContainsKey(nPluNo))
                    {
                        //原料印字無効チェック
                        m_aNoPrintIngredList[nPluNo] = true;
                        aOpTypes.Add(DataOpType.Delete);
                        continue;
                    }
                    else
                    {
                        // The PLU either printed its ingredients or had no PND line in this file,
                        // so its record is added or updated.
                        aOpTypes.Add(DataOpType.Add);
                    }
                }

                //取り込んだ情報に含まれていないものを削除対象にする。
                foreach (KeyValuePair<int, bool> pair in m_aNoPrintIngredList)
                {
                    // A PLU whose flag was off and had no ING line gets a dummy record and a
                    // Delete. Records and op types are both appended at the end, so their indexes
                    // stay aligned.
                    if (pair.Value == false)
                    {
                        //ノーコード
                        GetDummyExtraMsg2Record(pair.Key, ref m_aExtraMsg2Records);
                        aOpTypes.Add(DataOpType.Delete);
                    }
                }


                // The same field ids and records go to three tables in turn. None of them receives
                // op types.
                if (m_aExtraMsg1Records.Count > 0)
                {
                    //EXTRA_MESSAGE1 取込
                    err = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.ExtraMsg1, m_aExtraMsg1FieldIds, m_aExtraMsg1Records, null, null, progress, out aChangedExtraMsg1s, out aDeletedExtraMsg1s);
                    // err is already set, so the catch keeps this code rather than NoSetupData.
                    if (err != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(err)); }

                    //並べなおし
                    aChangedExtraMsg1s.Sort();

                    //ScaleCmds作成
                    AddScaleCmds(SlpDataTableId.ExtraMsg1, aChangedExtraMsg1s, aDeletedExtraMsg1s, ref aScaleCmds);

                    // Only changes are counted for this table. Its deleted records still become
                    // per-record delete commands, but they are neither counted nor sent as a
                    // table-wide delete.
                    nUpdateCount += aChangedExtraMsg1s.Count;

                    //SlpScaleCmdのパターン生成
                    if (aChangedExtraMsg1s.Count > 0)
                    {
                        // A table-wide send whose record numbers travel in m_Tag. It goes only
                        // into aScaleList, the list used for the net-model scales.
                        SlpScaleCmd ScaleCmdQ = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.ExtraMsg1, 1, 1);
                        ScaleCmdQ.m_bIsSerial = false;
                        ScaleCmdQ.m_Tag = aChangedExtraMsg1s;
                        aScaleList.Add(ScaleCmdQ);
                    }

                    //EXTRA_MESSAGE3 取込
                    err = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.ExtraMsg3, m_aExtraMsg1FieldIds, m_aExtraMsg1Records, null, null, progress, out aChangedExtraMsg3s, out aDeletedExtraMsg3s);
                    if (err != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(err)); }

                    //並べなおし
                    aChangedExtraMsg3s.Sort();

                    //ScaleCmds作成
                    AddScaleCmds(SlpDataTableId.ExtraMsg3, aChangedExtraMsg3s, aDeletedExtraMsg3s, ref aScaleCmds);

                    nUpdateCount += aChangedExtraMsg3s.Count;

                    //SlpScaleCmdのパターン生成
                    if (aChangedExtraMsg3s.Count > 0)
                    {
                        SlpScaleCmd ScaleCmdQ = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.ExtraMsg3, 1, 1);
                        ScaleCmdQ.m_bIsSerial = false;
                        ScaleCmdQ.m_Tag = aChangedExtraMsg3s;
                        aScaleList.Add(ScaleCmdQ);
                    }

                    //EXTRA_MESSAGE4 取込
                    err = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.EXTRA_MESSAGE4, m_aExtraMsg1FieldIds, m_aExtraMsg1Records, null, null, progress, out aChangedExtraMsg4s, out aDeletedExtraMsg4s);
                    if (err != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(err)); }

                    //並べなおし
                    aChangedExtraMsg4s.Sort();

                    //ScaleCmds作成
                    AddScaleCmds(SlpDataTableId.EXTRA_MESSAGE4, aChangedExtraMsg4s, aDeletedExtraMsg4s, ref aScaleCmds);

                    nUpdateCount += aChangedExtraMsg4s.Count;

                    //SlpScaleCmdのパターン生成
                    if (aChangedExtraMsg4s.Count > 0)
                    {
                        SlpScaleCmd ScaleCmdQ = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.EXTRA_MESSAGE4, 1, 1);
                        ScaleCmdQ.m_bIsSerial = false;
                        ScaleCmdQ.m_Tag = aChangedExtraMsg4s;
                        aScaleList.Add(ScaleCmdQ);
                    }
                }

                // Ingredient records, including the dummy rows, are the only ones submitted with
                // explicit op types.
                if (m_aExtraMsg2Records.Count > 0)
                {
                    //原料取込
                    err = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.ExtraMsg2, m_aExtraMsg2FieldIds, m_aExtraMsg2Records, null, aOpTypes, progress, out aChangedExtraMsg2s, out aDeletedExtraMsg2s);
                    if (err != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(err)); }

                    //並べなおし
                    aChangedExtraMsg2s.Sort();
                    // Deletes are sorted and counted only for this table, because only here can
                    // the op types request deletes.
                    aDeletedExtraMsg2s.Sort();

                    //ScaleCmds作成
                    AddScaleCmds(SlpDataTableId.ExtraMsg2, aChangedExtraMsg2s, aDeletedExtraMsg2s, ref aScaleCmds);

                    nUpdateCount += aChangedExtraMsg2s.Count;
                    nDeleteCount += aDeletedExtraMsg2s.Count;

                    //SlpScaleCmdのパターン生成
                    if (aChangedExtraMsg2s.Count > 0)
                    {
                        SlpScaleCmd ScaleCmdQ = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.ExtraMsg2, 1, 1);
                        ScaleCmdQ.m_bIsSerial = false;
                        ScaleCmdQ.m_Tag = aChangedExtraMsg2s;
                        aScaleList.Add(ScaleCmdQ);
                    }
                    if (aDeletedExtraMsg2s.Count > 0)
                    {
                        // Unlike the other tables, the ingredient table also gets a table-wide
                        // delete command for the net-model scales.
                        SlpScaleCmd ScaleCmdD = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)SlpDataTableId.ExtraMsg2, 1, 1);
                        ScaleCmdD.m_bIsSerial = false;
                        ScaleCmdD.m_Tag = aDeletedExtraMsg2s;
                        aScaleList.Add(ScaleCmdD);
                    }

                }

                // COO lines go to the COOL table with two fields, PLU number and text.
                if (m_aFreeMsg1Records.Count > 0)
                {
                    //フリーメッセージ取込
                    err = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.COOL, m_aFreeMsg1FieldIds, m_aFreeMsg1Records, null, null, progress, out aChangedFreeMsg1s, out aDeletedFreeMsg1s);
                    if (err != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(err)); }

                    //並べなおし
                    aChangedFreeMsg1s.Sort();

                    //ScaleCmds作成
                    AddScaleCmds(SlpDataTableId.COOL, aChangedFreeMsg1s, aDeletedFreeMsg1s, ref aScaleCmds);

                    nUpdateCount += aChangedFreeMsg1s.Count;

                    //SlpScaleCmdのパターン生成
                    if (aChangedFreeMsg1s.Count > 0)
                    {
                        SlpScaleCmd ScaleCmdQ = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.COOL, 1, 1);
                        ScaleCmdQ.m_bIsSerial = false;
                        ScaleCmdQ.m_Tag = aChangedFreeMsg1s;
                        aScaleList.Add(ScaleCmdQ);
                    }
                }

                // PLU records are submitted after all the message tables.
                if (m_aPluRecords.Count > 0)
                {
                    //PLU取込
                    err = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.PLU, m_aPluFieldIds, m_aPluRecords, null, null, progress, out aChangedPlus, out aDeletedPlus);
                    if (err != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(err)); }

                    //並べなおし
                    aChangedPlus.Sort();

                    //ScaleCmds作成
                    AddScaleCmds(SlpDataTableId.PLU, aChangedPlus, aDeletedPlus, ref aScaleCmds);

                    nUpdateCount += aChangedPlus.Count;

                    //SlpScaleCmdのパターン生成
                    if (aChangedPlus.Count > 0)
                    {
                        SlpScaleCmd ScaleCmdQ = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.PLU, 1, 1);
                        ScaleCmdQ.m_bIsSerial = false;
                        ScaleCmdQ.m_Tag = aChangedPlus;
                        aScaleList.Add(ScaleCmdQ);
                    }
                }

                // In batch mode AddScaleCmds adds nothing, so no scale request is made and nReqId
                // stays -1. Net-model scales are also skipped when there are no per-record
                // commands.
                if (!m_SlpClient.IsBatchMode && aScaleCmds.Count > 0)
                {
                    // When other scales exist, they get the per-record list first. When there are
                    // only net-model scales, they get the table-wide list here.
                    if (m_aOtherScaleList.Count > 0)
                    {
                        err = m_SlpClient.RequestScaleOp(m_aOtherScaleList, aScaleCmds, out nReqId);
                    }
                    else if (m_aNet4ScaleList.Count > 0)
                    {
                        err = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, aScaleList, out nReqId);
                    }
                    // Without splitting, when both kinds of scale exist, the net-model scales get
                    // their own request. nReqId then holds that second request's id, and err keeps
                    // the first failure.
                    if (!bSplitCmd)
                    {
                        //取込コマンド分割しない場合
                        if (m_aNet4ScaleList.Count > 0 && m_aOtherScaleList.Count > 0)
                        {
                            SlpErrCode err2 = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, aScaleList, out nReqId);
                            if (err == SlpErrCode.OK)
                                err = err2;
                        }
                    }
                    else
                    {
                        //取込コマンド分割する場合
                        if (m_aOtherScaleList.Count > 0)
                        {
                            // With splitting, the net-model scales and table-wide commands go back
                            // to the caller as shallow copies to request separately. When there
                            // are only net-model scales, they were already requested above and the
                            // out lists stay empty.
                            scalelist = (ArrayList)m_aNet4ScaleList.Clone();
                            cmdlist = (ArrayList)aScaleList.Clone();
                        }
                    }
                }
                SlpArrayList aScaleStatusList = null;
                // The status list is fetched even when a scale request failed, and it is used by
                // the logs below.
                m_SlpClient.GetScaleStatusList(out aScaleStatusList);

                //取込サマリーログ
                string strDbName = "";
                // Uses the current database definition's name when one is set, and otherwise the
                // last database name.
                if (m_SlpClient.m_DbDef != null)
                {
                    strDbName = m_SlpClient.m_DbDef.m_sDbName;
                }
                else
                {
                    strDbName = m_SlpClient.m_sLastDb;
                }
                // The summary log needs both the setting and at least one changed PLU.
                if (aChangedPlus.Count > 0 && SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSummary)
                {
                    m_SlpClient.WriteImportSummaryLog(strDbName, m_ImportSettings.m_sFilePath, aChangedPlus.Count, aDeletedPlus.Count, aScaleStatusList);
                }
                //PLU取込ログ
                if (SlpApp.theApp.theSetup.m_CustLog.m_bPluImport && aChangedPlus.Count > 0)
                {
                    ArrayList aPluList = m_SlpClient.GetLogData(aChangedPlus, strDbName, m_ImportSettings.m_sFilePath);
                    m_SlpClient.WriteImportLog(SlpCustLogType.PLU_IMPORT, aPluList, null);
                }
                //PLU取込送信ログ
                if (SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSend && aChangedPlus.Count > 0)
                {
                    ArrayList aPluList = m_SlpClient.GetLogData(aChangedPlus, strDbName, m_ImportSettings.m_sFilePath);
                    m_SlpClient.WriteImportLog(SlpCustLogType.PLU_SEND, aPluList, aScaleStatusList);
                }
                //取込結果ログ
                m_SlpClient.WriteImportLog(SlpCustLogType.SCALE_STATUS, null, aScaleStatusList);
                // The custom logs are rewritten whether or not err is OK.
                Utils.SlpUtils.RewriteCustomLogLastWriteTime(progress);

                if (err == SlpErrCode.OK)
                {
                    strLog = (string)ResourceManage.GetString("LogTextImportDone");
                    // nUpdateCount sums the changes from all six submits. For example, 3 EMD
                    // records changed in each of three tables count as 9. nDeleteCount comes from
                    // the ingredient table only.
                    strLog = string.Format(strLog, nUpdateCount, nDeleteCount);
                    SlpClient.m_EventLog.LogMessage(strLog);
                    m_SlpClient.WriteServerLog(strLog);
                }
            }
            catch (Exception ex)
            {
                // Any exception that did not set a specific code becomes NoSetupData, including
                // bad department settings and lines shorter than three characters.
                if (err == SlpErrCode.OK) err = SlpErrCode.NoSetupData;
                SlpClient.m_EventLog.LogException(ex);
                m_sErrorMsg = ex.Message;
            }
            finally
            {
                // The reader is closed before its underlying FileStream. Each is checked for null
                // because the failure may come before either is created.
                if (stream != null) stream.Close();
                if (fs != null) fs.Close();
            }

            // This logs every failure that reached the catch or came from a submit or scale
            // request. It does not run for the early TextFormatError return.
            if (err != SlpErrCode.OK)
            {
                strLog = (string)ResourceManage.GetString("LogTextImportError");
                strLog = string.Format(strLog, SlpUtils.GetErrorMessage(err));
                SlpClient.m_EventLog.LogMessage(strLog);
                m_SlpClient.WriteServerLog(strLog);
            }

            return err;
        }

        /// <summary>
        /// 計量器配信コマンド作成
        /// </summary>
        /// <param name="nTableId">テーブルID</param>
        /// <param name="aModifiedRecords">登録レコードリスト</param>
        /// <param name="aDeletedRecords">削除レコードリスト</param>
        /// <param name="aScaleCmds">計量器配信コマンドリスト</param>
        /// <returns></returns>
        private SlpErrCode AddScaleCmds(SlpDataTableId nTableId, ArrayList aModifiedRecords, ArrayList aDeletedRecords, ref ArrayList aScaleCmds)
        {
            // Adds all deletes first, then all sends, one command per record with the same start
            // and end. For example, deleted [7] and modified [3, 5] give Delete 7-7, Send 3-3,
            // Send 5-5. The result is always OK, and DoImport ignores it.
            SlpErrCode err = SlpErrCode.OK;
            // In batch mode nothing is added, which keeps aScaleCmds empty, so DoImport makes no
            // scale request.
            if (m_SlpClient.IsBatchMode) return err;

            //SlpScaleCmdのパターン生成
            foreach (long nRecNo in aDeletedRecords)
            {
                SlpScaleCmd ScaleCmdD = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)nTableId, nRecNo, nRecNo);
                aScaleCmds.Add(ScaleCmdD);
            }
            foreach (long nRecNo in aModifiedRecords)
            {
                SlpScaleCmd ScaleCmdQ = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)nTableId, nRecNo, nRecNo);
                aScaleCmds.Add(ScaleCmdQ);
            }

            return err;
        }

        /// <summary>
        /// フィールド配列初期化
        /// </summary>
        /// <param name="aPluFieldIds">PLUフィールドID配列格納先</param>
        /// <param name="aExtraMsg1FieldIds">原料表示No+CO2フィールドID配列格納先</param>
        /// <param name="aExtraMsg2FieldIds">原料フィールドID配列格納先</param>
        /// <param name="aFreeMsg1FieldIds">フリーメッセージ配列格納先</param>
        private void InitID(ref ArrayList aPluFieldIds, ref ArrayList aExtraMsg1FieldIds, ref ArrayList aExtraMsg2FieldIds, ref ArrayList aFreeMsg1FieldIds)
        {
            //PLUのフィールドID
            for (int i = 0; i < (int)PLU_COL.COL_END; i++)
            {
                // Fills 29 zero placeholders first, because the ArrayList indexer assignments
                // below throw if the index is past Count.
                aPluFieldIds.Add(0);
            }
            // Index is the PLU_COL position and value is the PLU table field id. GetPluRecord
            // treats ids 92 and 94 as text fields, so changing those ids means changing that check
            // too.
            aPluFieldIds[(int)PLU_COL.PLU_NO] = 0;
            aPluFieldIds[(int)PLU_COL.GROUP] = 72;
            aPluFieldIds[(int)PLU_COL.DEPT] = 71;
            aPluFieldIds[(int)PLU_COL.COST_PRICE] = 65;
            aPluFieldIds[(int)PLU_COL.UNIT_PRICE] = 62;
            aPluFieldIds[(int)PLU_COL.OPEN_PRICE] = 7;
            aPluFieldIds[(int)PLU_COL.WEIGHT] = 64;
            aPluFieldIds[(int)PLU_COL.TARE] = 43;
            aPluFieldIds[(int)PLU_COL.SALES_MODE] = 2;
            aPluFieldIds[(int)PLU_COL.PACK_QUANT] = 42;
            aPluFieldIds[(int)PLU_COL.POP_MSG] = 89;
            aPluFieldIds[(int)PLU_COL.EX_MESSAGE1] = 74;
            aPluFieldIds[(int)PLU_COL.INGRED_PRINT_FLAG] = 184;
            aPluFieldIds[(int)PLU_COL.POS_SELECT] = 6;
            aPluFieldIds[(int)PLU_COL.BARCODE_NUM] = 16;
            aPluFieldIds[(int)PLU_COL.POS_FLAG] = 47;
            aPluFieldIds[(int)PLU_COL.POS_CODE] = 92;
            aPluFieldIds[(int)PLU_COL.DATE_FLAG] = 4;
            aPluFieldIds[(int)PLU_COL.SHELF_LIFE] = 44;
            aPluFieldIds[(int)PLU_COL.BEST_BEFORE] = 56;
            aPluFieldIds[(int)PLU_COL.TIME_FLAG] = 5;
            aPluFieldIds[(int)PLU_COL.PACK_TIME] = 46;
            aPluFieldIds[(int)PLU_COL.LABEL_FMT_NO1] = 59;
            aPluFieldIds[(int)PLU_COL.LOGO1] = 53;
            aPluFieldIds[(int)PLU_COL.FREE_MSG1] = 84;
            aPluFieldIds[(int)PLU_COL.LABEL_FMT_NO2] = 60;
            aPluFieldIds[(int)PLU_COL.SECOND_PRINT_FLG] = 10;
            aPluFieldIds[(int)PLU_COL.DESC_TEXT] = 94;
            aPluFieldIds[(int)PLU_COL.B_LABEL_TYPE] = 120;

            //原料表示Noのフィールド
            aExtraMsg1FieldIds.Add(0);
            aExtraMsg1FieldIds.Add(4);

            //原料のフィールド
            aExtraMsg2FieldIds.Add(0);
            aExtraMsg2FieldIds.Add(4);

            //フリーメッセージフィールドID
            aFreeMsg1FieldIds.Add(0);
            aFreeMsg1FieldIds.Add(4);
        }

        /// <summary>
        /// PLUレコード
        /// </summary>
        /// <param name="sLine"></param>
        /// <param name="nCount"></param>
        /// <param name="aPluFieldIds"></param>
        /// <param name="aPluRecords"></param>
        /// <param name="aErrorRecords"></param>
        private void GetPluRecord(string sLine, int nCount, ArrayList aPluFieldIds, ref ArrayList aPluRecords, ref ArrayList aErrorRecords)
        {
            // Any failure in a line adds an error string and drops the record, because the record
            // is added only at the end. m_aNoPrintIngredList may already have been updated before
            // a later field fails.
            try
            {
                ArrayList aRecord = new ArrayList();

                //フィールド初期化
                for (int i = 0; i < aPluFieldIds.Count; i++)
                {
                    // POS_CODE (92) and DESC_TEXT (94) are text, and every other column is seeded
                    // with a numeric default.
                    int nFieldsId = Convert.ToInt32(aPluFieldIds[i]);

                    if (nFieldsId == 92 || nFieldsId == 94)
                    {
                        aRecord.Add(m_PluTable.GetStringValue(m_defDataRow, nFieldsId));
                    }
                    else
                    {
                        aRecord.Add(m_PluTable.GetNumericValue(m_defDataRow, nFieldsId));
                    }
                }

                // Columns 5 to 12 hold an 8-digit PLU number. For example, "00001234" gives 1234.
                // Columns 3 and 4 are not read.
                int nPluNo = Convert.ToInt32(sLine.Substring(5, 8));
                aRecord[(int)PLU_COL.PLU_NO] = nPluNo;

                //部門、グループNo
                aRecord[(int)PLU_COL.GROUP] = Convert.ToInt32(sLine.Substring(13, 1));
                int nDeptNo = Convert.ToInt32(sLine.Substring(14, 2));
                aRecord[(int)PLU_COL.DEPT] = nDeptNo;

                //原価
                aRecord[(int)PLU_COL.COST_PRICE] = Convert.ToInt32(sLine.Substring(16, 6));

                //単価商品の場合
                int nPluType = Convert.ToInt32(sLine.Substring(28, 1));
                switch (nPluType)
                {
                    //私製商品
                    case 0:
                        aRecord[(int)PLU_COL.OPEN_PRICE] = 0;
                        break;
                    //表示用商品
                    case 1:
                        aRecord[(int)PLU_COL.OPEN_PRICE] = 2;
                        break;
                    //量り売り商品
                    case 2:
                        aRecord[(int)PLU_COL.OPEN_PRICE] = 1;
                        break;
                    default:
                        aRecord[(int)PLU_COL.OPEN_PRICE] = 0;
                        break;
                }

                //時価
                aRecord[(int)PLU_COL.WEIGHT] = Convert.ToInt32(sLine.Substring(35, 6));

                //風袋、風袋フラグ
                if (!SlpClient.m_Setup.m_GeneralSettings.m_bCoolSkipTare)
                {
                    aRecord[(int)PLU_COL.TARE] = Convert.ToInt32(sLine.Substring(41, 4));
                }

                //風袋の直接入力フラグ
                int nTareFlag = Convert.ToInt32(sLine.Substring(45, 1));
                // Column 45 is stored as SALES_MODE and also picks the unit price source: 1 reads
                // columns 29 to 34, and anything else reads columns 22 to 27.
                aRecord[(int)PLU_COL.SALES_MODE] = nTareFlag;

                //0：単価
                //1：個数
                if (nTareFlag == 1)
                {
                    aRecord[(int)PLU_COL.UNIT_PRICE] = Convert.ToInt32(sLine.Substring(29, 6));
                }
                else
                {
                    aRecord[(int)PLU_COL.UNIT_PRICE] = Convert.ToInt32(sLine.Substring(22, 6));
                }

                //個数
                aRecord[(int)PLU_COL.PACK_QUANT] = Convert.ToInt32(sLine.Substring(46, 4));

                //原料表示印字無効
                aRecord[(int)PLU_COL.POP_MSG] = Convert.ToInt32(sLine.Substring(52, 1));

                if (SlpClient.m_Setup.m_GeneralSettings.m_bCoolImpExtraMsgNo)
                {
                    // With this setting on, the message number comes from columns 53 to 60.
                    // Otherwise it equals the PLU number, which links the record to the message
                    // records keyed by that number.
                    aRecord[(int)PLU_COL.EX_MESSAGE1] = Convert.ToInt32(sLine.Substring(53, 8));
                }
                else
                {
                    //原料番号 普通はPLU番号と同じ
                    aRecord[(int)PLU_COL.EX_MESSAGE1] = nPluNo;
                }

                //原料印字フラグ
                if (sLine.Substring(61, 4) == "0001")
                {
                    //原料
                    aRecord[(int)PLU_COL.INGRED_PRINT_FLAG] = 1;
                    // A "0001" flag at columns 61 to 64 removes the PLU from the no-print map, so
                    // an earlier line for the same PLU with the flag off no longer causes a
                    // delete. The last line for a PLU wins.
                    if (m_aNoPrintIngredList.ContainsKey(nPluNo))
                    {
                        m_aNoPrintIngredList.Remove(nPluNo);
                    }

                    //部門リストに部門番号が存在する場合
                    if (IsWithinRangeDept(nDeptNo))
                    {
                        // For a department in the configured list or ranges, this turns on the
                        // second print, sets its format from the settings and sets B label type 4.
                        aRecord[(int)PLU_COL.SECOND_PRINT_FLG] = 1;
                        aRecord[(int)PLU_COL.LABEL_FMT_NO2] = SlpClient.m_Setup.m_GeneralSettings.m_nCoolFmtNo;
                        aRecord[(int)PLU_COL.B_LABEL_TYPE] = 4;
                    }
                }
                else
                {
                    //フリーメッセージ
                    m_aNoPrintIngredList[nPluNo] = false;
                    // Any flag other than "0001" marks the PLU false in the map, and DoImport
                    // later turns that into an ingredient delete.
                    aRecord[(int)PLU_COL.INGRED_PRINT_FLAG] = 0;
                }

                //バーコードタイプ、制御フラグ、ソースフラグ、表示桁数
                string strBarType = sLine.Substring(65, 2);
                // The two-character type at columns 65 to 66 sets the POS fields and how long the
                // POS code read from column 69 is: "00" and "01" take 5 characters, "02" takes 4
                // and "03" takes 10. Any other type keeps the defaults.
                switch (strBarType)
                {
                    case "00":
                        aRecord[(int)PLU_COL.POS_SELECT] = 0;
                        aRecord[(int)PLU_COL.BARCODE_NUM] = 0;
                        aRecord[(int)PLU_COL.POS_CODE] = sLine.Substring(69, 5);
                        break;
                    case "01":
                        aRecord[(int)PLU_COL.POS_SELECT] = 1;
                        aRecord[(int)PLU_COL.BARCODE_NUM] = 1;
                        aRecord[(int)PLU_COL.POS_CODE] = sLine.Substring(69, 5);
                        break;
                    case "02":
                        aRecord[(int)PLU_COL.POS_SELECT] = 1;
                        aRecord[(int)PLU_COL.BARCODE_NUM] = 6;
                        aRecord[(int)PLU_COL.POS_CODE] = sLine.Substring(69, 4);
                        break;
                    case "03":
                        aRecord[(int)PLU_COL.POS_SELECT] = 3;
                        aRecord[(int)PLU_COL.BARCODE_NUM] = 0;
                        aRecord[(int)PLU_COL.POS_CODE] = sLine.Substring(69, 10);
                        break;
                    default:
                        break;
                }

                //寿命切換日オフセット
                aRecord[(int)PLU_COL.POS_FLAG] = Convert.ToInt32(sLine.Substring(67, 2));

                //DL切換、寿命期限、注意書き下限、販売期限時間
                aRecord[(int)PLU_COL.DATE_FLAG] = Convert.ToInt32(sLine.Substring(79, 1));        //DL切換
                // Columns 79 to 90 are fixed-width date and time fields, read in order.
                aRecord[(int)PLU_COL.SHELF_LIFE] = Convert.ToInt32(sLine.Substring(80, 3));       //寿命期限
                aRecord[(int)PLU_COL.BEST_BEFORE] = Convert.ToInt32(sLine.Substring(83, 3));      //注意書き
                aRecord[(int)PLU_COL.TIME_FLAG] = Convert.ToInt32(sLine.Substring(86, 1));        //時間
                aRecord[(int)PLU_COL.PACK_TIME] = Convert.ToInt32(sLine.Substring(87, 4));        //販売期限

                //ラベルサイズ
                aRecord[(int)PLU_COL.LABEL_FMT_NO1] = Convert.ToInt32(sLine.Substring(91, 2));

                //時間オフセット
                int nTimeOffset = Convert.ToInt32(sLine.Substring(93, 2)) - 10;
                // Columns 93 to 94 minus 10, floored at zero. For example, "15" gives 5 and "07"
                // gives -3, which becomes 0. The result is stored in LOGO1.
                if (nTimeOffset < 0)
                {
                    nTimeOffset = 0;
                }
                aRecord[(int)PLU_COL.LOGO1] = nTimeOffset;

                //公休No
                aRecord[(int)PLU_COL.FREE_MSG1] = Convert.ToInt32(sLine.Substring(95, 8));

                //区切り文字、販売文字
                string strDelimiter = sLine.Substring(103, 1);
                // Column 103 is the delimiter and everything after it is the text. A line of
                // exactly 104 characters leaves an empty text whose single empty segment throws,
                // so that line is recorded as an analysis error.
                string strWork = sLine.Substring(104);

                string strCharSize = string.Empty;
                StringBuilder sbDescText = new StringBuilder("");
                string[] strDesc = strWork.Split(new char[] { strDelimiter[0] });

                //ラベルサイズ
                SlpClient.m_Setup.m_LabelSizeSettings.GetDefaultLabelSize((long)nPluNo, (int)nDeptNo);

                // In each segment, characters 2 to 3 are a size code and the text starts at
                // character 4. Characters 0 to 1 are not used. With delimiter '|',
                // "xx01ABC|xx03DEF" gives the 20x10 font plus "ABC", then the 40x20 font plus
                // "DEF".
                for (int i = 0; i < strDesc.Length; i++)
                {
                    //フォントID+メッセージを作成し設定する
                    strCharSize = strDesc[i].Substring(2, 2);

                    // An unknown size code falls back to the default PLU font.
                    int nFontId = GetPluFontId(strCharSize);

                    sbDescText.Append(SlpDescTextUtils.GetScaleFontString(nFontId));
                    sbDescText.Append(strDesc[i].Substring(4));
                }

                aRecord[(int)PLU_COL.DESC_TEXT] = sbDescText.ToString();

                // The record is added only after every field has parsed, so a failing line leaves
                // no partial record.
                aPluRecords.Add(aRecord);
            }
            catch (ArgumentOutOfRangeException)
            {
                // A line too short for a fixed field, or with a segment under four characters,
                // makes Substring throw, and the line is recorded as an analysis error.
                aErrorRecords.Add(string.Format("  Analysis error(line:{0}) {1}", nCount.ToString(), sLine));
                return;
            }
            catch (FormatException)
            {
                // A non-numeric fixed field makes Convert.ToInt32 throw, and the line is recorded
                // as a numeric conversion error.
                aErrorRecords.Add(string.Format("  Numeric conversion error(line:{0}) {1}", nCount.ToString(), sLine));
                return;
            }
            catch (Exception ex)
            {
                aErrorRecords.Add(string.Format("  Exception error:{0}(line:{1}) {2}", ex.Message, nCount.ToString(), sLine));
                return;
            }
        }

        private int GetPluFontId(string sCharSize)
        {
            // Codes 00 to 06 and 07 to 13 map to the same seven sizes. For example, "09" and "02"
            // both give the 30x15 font. Any other code keeps this default. This relies on
            // GetFontList having filled every key.
            int nFontId = SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, 0, 0);

            switch (sCharSize)
            {
                case "00":
                case "07":
                    nFontId = m_aFontDic[F_14_7];
                    break;
                case "01":
                case "08":
                    nFontId = m_aFontDic[F_20_10];
                    break;
                case "02":
                case "09":
                    nFontId = m_aFontDic[F_30_15];
                    break;
                case "03":
                case "10":
                    nFontId = m_aFontDic[F_40_20];
                    break;
                case "04":
                case "11":
                    nFontId = m_aFontDic[F_60_30];
                    break;
                case "05":
                case "12":
                    nFontId = m_aFontDic[F_80_40];
                    break;
                case "06":
                case "13":
                    nFontId = m_aFontDic[F_10_6];
                    break;
                default:
                    break;
            }
            return nFontId;
        }

        /// <summary>
        /// 部門取得
        /// </summary>
        /// <param name="nDeptNo">部門番号</param>
        /// <returns></returns>
        private bool IsWithinRangeDept(int nDeptNo)
        {
            // The single-number list is checked first, then each range inclusively. With range
            // {10: 20}, departments 10 and 20 match and 21 does not. A range whose start is above
            // its end never matches.
            if (m_aDeptList.Contains(nDeptNo))
            {
                //部門リストに存在する
                return true;
            }
            else
            {
                //範囲部門リストに存在するかどうか
                foreach (KeyValuePair<int, int> info in m_aDeptRangeList)
                {
                    if (info.Key <= nDeptNo && nDeptNo <= info.Value)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 原料、原料N+クーラーデータ
        /// </summary>
        /// <param name="sLine"></param>
        /// <param name="nCount"></param>
        /// <param name="tblId"></param>
        /// <param name="aMsgRecords"></param>
        /// <param name="aErrorRecords"></param>
        private void GetMsgRecord(string sLine, int nCount, SlpDataTableId tblId, ref ArrayList aMsgRecords, ref ArrayList aErrorRecords)
        {
            try
            {
                // Columns 5 to 12 hold the PLU number, column 13 the delimiter, and the text
                // starts at column 14. A line shorter than 15 characters throws here and is
                // recorded as an error.
                int nPLUNo = Convert.ToInt32(sLine.Substring(5, 8));
                string strDelimiter = sLine.Substring(13, 1);
                string strWork = sLine.Substring(14);
                StringBuilder sbWork = new StringBuilder("");
                ArrayList aRecord = new ArrayList();

                aRecord.Add(nPLUNo);

                // Unlike PLU text, the first four characters of each segment are dropped unread,
                // and every segment gets the table's default message font. With delimiter '|',
                // "abcdText|efghMore" gives font plus "Text" followed by font plus "More".
                string[] strDesc = strWork.Split(new char[] { strDelimiter[0] });
                for (int i = 0; i < strDesc.Length; i++)
                {
                    //フォントID+文字を作成し設定する
                    sbWork.Append(SlpUtils.GetDefaultMsgFont(tblId));
                    sbWork.Append(strDesc[i].Substring(4));
                }

                // This gives [PLU number, text], in the order of the field ids 0 and 4 set in
                // InitID.
                aRecord.Add(sbWork.ToString());

                aMsgRecords.Add(aRecord);
            }
            catch (ArgumentOutOfRangeException)
            {
                // A segment shorter than four characters throws in Substring, and the line is
                // recorded as an analysis error.
                aErrorRecords.Add(string.Format("  Analysis error(line:{0}) {1}", nCount.ToString(), sLine));
                return;
            }
            catch (FormatException)
            {
                aErrorRecords.Add(string.Format("  Numeric conversion error(line:{0}) {1}", nCount.ToString(), sLine));
                return;
            }
            catch (Exception ex)
            {
                aErrorRecords.Add(string.Format("  Exception error:{0}(line:{1}) {2}", ex.Message, nCount.ToString(), sLine));
                return;
            }
        }

        /// <summary>
        /// ダミー原料レコードを生成(ノーコード検索の代用)
        /// </summary>
        /// <param name="nPluNo"></param>
        /// <param name="aMsgRecords"></param>
        private void GetDummyExtraMsg2Record(int nPluNo, ref ArrayList aMsgRecords)
        {
            // Builds a record of the same shape as GetMsgRecord's output, so it can be submitted
            // with the real ones. Only the PLU number matters, because DoImport pairs it with a
            // Delete op type.
            ArrayList aRecord = new ArrayList();
            aRecord.Add(nPluNo);
            aRecord.Add(string.Empty);
            aMsgRecords.Add(aRecord);
        }

    }
}
