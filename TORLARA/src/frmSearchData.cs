/*
 * Runs the search screen: one month's claim rows are read from a CSV file into a shared DataTable,
 * filtered into the grid, and can then be edited, deleted or printed. A search turns the chosen
 * era, year and month into a Western year-month, builds the file path from it, and rereads the CSV
 * only when that month differs from the cached one. It then binds a fresh DataView whose RowFilter
 * comes from the other criteria. Edits go through the modal frmEditData with the selected row
 * index left in a static field. Deletes go through the same view and rewrite the whole table to
 * the CSV. Printing feeds the view and the last saved criteria into rptRezeptList and exports a
 * PDF.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Diagnostics;
using System.Text.RegularExpressions;

using Publics.Share.Util;
using static Publics.Share.Util.Common;
using static Publics.Share.Util.FormatCheckMod;
using static Publics.Share.Util.CommErr;
using static Publics.Share.Util.CommInfo;
using Publics.Share.WM.Util;
using static Publics.Share.WM.Util.CommWMInfo;

using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualBasic;
using System.IO;

namespace TORLARA
{

    /// <summary>
    /// frmSearchData
    /// </summary>
    /// <remarks>検索画面</remarks>
    public partial class frmSearchData : CommonForm
    {

        /// <summary>
        /// Static, so it outlives this form instance. It is replaced by a new DataSet each time the
        /// CSV is reread and is set to null by the Back button.
        /// </summary>
        public static DataSet DsRezeptData = default;                          // 電子レセプトデータ
        /// <summary>
        /// Holds every row of the loaded CSV. Together with tmpSeikyuNengetu it acts as the read
        /// cache: when it is null, or the month differs, the next search rereads the file.
        /// </summary>
        public static DataTable DtRezeptData = default;                        // 電子レセプトデータ格納
        /// <summary>
        /// Rebuilt on each search over DtRezeptData with the current RowFilter. The grid is bound
        /// to this view, so a grid row index is also a position in this view; edit, delete and
        /// print all rely on that.
        /// </summary>
        public static DataView DvRezeptData = default;                         // 電子レセプトデータ格納View
        /// <summary>
        /// Set by ActionChange to the selected grid row index just before the edit dialog opens.
        /// </summary>
        public static int SelectedRowIndex;
        /// <summary>
        /// Western year-month returned by GetSeireki_YM. Both the CSV folder name and the CSV file
        /// name are built from it.
        /// </summary>
        public static string SearchSeikyuNenGetu = "";

        /// <summary>
        /// Created in the Load handler. Every button handler writes start and end logs through it.
        /// </summary>
        public LogComposer logs;
        /// <summary>
        /// Month of the data now held in DtRezeptData. It is reset to null after a failed read, so
        /// the next search for any month rereads the file.
        /// </summary>
        public string tmpSeikyuNengetu;
        /// <summary>
        /// Static, because the static OutPutEditDataToCsv takes no path of its own. Whatever file
        /// the last search opened is the file that deletions rewrite.
        /// </summary>
        public static string RezeptFilePath = "";
        /// <summary>
        /// Built at the start of each search from the combo texts. It is inserted into the read,
        /// write and print error messages.
        /// </summary>
        public string ErrMsgSeikyuNenGetu;
        /// <summary>
        /// Saved only after a search finishes binding. Printing reads it, so the report header
        /// shows the criteria of the last completed search, not the current state of the controls.
        /// </summary>
        public SearchCondition searchCondition;             //検索条件
        /// <summary>
        /// Builds and shows most error messages on this screen. Handlers that declare a local
        /// objCommErr reach this field through this.objCommErr.
        /// </summary>
        public CommErr objCommErr;
        public string FuncId;
        CommErr commErr;

        /// <summary>
        /// Used only for the DataSet created in Load. A search replaces that DataSet with an
        /// unnamed one.
        /// </summary>
        private const string DATASET_NAME = "REZEPT_DATA";
        /// <summary>
        /// Name of the table the CSV rows go into. It is also used as the report's DataMember.
        /// </summary>
        private const string TABLE_NAME = "REZEPT_DATA_TABLE";
        private const string pdfDateFormat = "yyyyMMddHHmmss";
        /// <summary>
        /// The PDF always gets this fixed name, so each print replaces the previous file in the
        /// report folder.
        /// </summary>
        private const string pdfFileName = "LWBA001";
        private const string DEFUALT_SEARCH_COUNT_ZERO = "0";
        // constructor
        public frmSearchData()
        {
            // The handler is attached before InitializeComponent and runs when the form is first
            // shown. All code-list and combo setup happens there, not in this constructor.
            this.Load += new System.EventHandler(DataSarch_Load);
            tmpSeikyuNengetu = "";
            ErrMsgSeikyuNenGetu = "";
            objCommErr = new CommErr();
            commErr = new CommErr();
            InitializeComponent();

        }

        /// <summary>
        /// frmSearchData
        /// </summary>
        /// <remarks>画面のLoadイベント</remarks>
        private void DataSarch_Load(object sender, EventArgs e)
        {

            // Order matters here: the era combo is filled first, its SelectedValue feeds the year
            // list, and the year then feeds the month list.
            try
            {
                // Applies configured colors over the designer defaults before any data is shown.
                WindowColorEdit();
                //メッセージ制御インスタンス取得
                logs = new LogComposer();

                // [初]ログ出力
                FuncId = "WMA200";
                // FuncId must be set before the first MsgLog so the start log carries it.
                logs.FuncId = FuncId;
                string[] messagearry = { Text };
                logs.MsgLog("MWMA0003I", messagearry);

                //データセットの生成
                DsRezeptData = new DataSet(DATASET_NAME);

                // This list is reused in turn for the submission-destination, system-class and
                // delivery-class code lists.
                List<codeProparties> dtCmbSeikyuGengo = new List<codeProparties>();
                nengappi_status kijunJikan = default;

                // 初期表示処理
                setComboBoxKijyunGengoData(cmbSeikyuGengo, false);                     // 請求年月（元号）
                // The era value must convert to a 16-bit integer on the next line. If it does not,
                // the exception goes to the generic catch and is shown in rtbMessage.
                kijunJikan.gengo = Convert.ToString( cmbSeikyuGengo.SelectedValue );
                setComboBoxKijyunNenData(cmbSeikyuNen, Convert.ToInt16( kijunJikan.gengo ));                 // 請求年月（年）
                kijunJikan.year = Convert.ToString( cmbSeikyuNen.SelectedValue );
                // The month list is built from the chosen era and year. This initial call passes
                // the string "True"; the year-change handler passes "False".
                setComboBoxKijyunMonthData(cmbSeikyuTuki, kijunJikan, Convert.ToString( true ));         // 請求年月（月）

                //提出先プルダウンデフォルト設定
                dtCmbSeikyuGengo = getCodeList("CWBA009", "0", "1");
                // All three filter combos are filled the same way. DefaultForm then selects the
                // value "" in each, and GetSearchCondition treats "" as no filter.
                setComboBoxData(cmbTeisyutsusaki, dtCmbSeikyuGengo, true,"0");

                // 科別
                lblKabetu.Text = getCodeName("CWBA002", CommWMInfo.KabetsuCd);
                // 医療機関等コード
                lblKikanCD.Text = CommWMInfo.IryoKikanCd;
                // 医療機関等名                
                lblKikanName.Text = CommWMInfo.IryoKikanName;

                //制度区分プルダウンデフォルト設定
                dtCmbSeikyuGengo = getCodeList("CWBA004", "1", "1");
                // Same pattern for the system-class combo, whose "" selection means no
                // KANYUSEIDO_KBN filter.
                setComboBoxData(cmbSeidoKbn, dtCmbSeikyuGengo, true,"0");

                //分娩区分プルダウンデフォルト設定
                dtCmbSeikyuGengo = getCodeList("CWBA003", "1", "1");
                // Same pattern for the delivery-class combo, whose "" selection means no
                // BUNBEN_KBN filter.
                setComboBoxData(cmbBunbenKbn, dtCmbSeikyuGengo, true, "0");

                //各項目のデフォルト表示
                DefaultForm();

                //キー押下を有効化
                KeyPreview = true;

                // フォームでキープレス
                this.KeyDown += new System.Windows.Forms.KeyEventHandler(frmEditData_KeyDown);
            }
            catch (WMException ex)
            {
                 // A WMException already carries its message data, so it is output unchanged.
                 WMException wmex = ex;
                 // OutputErrInfo takes the box by ref, so a local copy is passed and then written
                 // back to the field in case the call replaced it. The same pattern appears in
                 // every catch block on this screen.
                 RichTextBox rtbMsg = rtbMessage;
                 wmex.OutputErrInfo(ref rtbMsg);
                 rtbMessage = rtbMsg;
            }
            catch (Exception ex)
            {
                 // Any other exception is wrapped with an empty second argument so it takes the
                 // same output path.
                 WMException wmex = new WMException(ex, "");
                 RichTextBox rtbMsg = rtbMessage;
                 wmex.OutputErrInfo(ref rtbMsg);
                 rtbMessage = rtbMsg;
            }
        }

        /// <summary>
        /// dgvKekka_RowStateChaned
        /// </summary>
        /// <remarks>グリッドの件数変更時のイベント</remarks>
        private void dgvKekka_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
          
            // RowStateChanged fires while the grid is rebound. The count label and the print
            // button therefore follow every bind, unbind and delete.
            try
            {
                // 件数表示
                this.lblHitKensu.Text = Strings.Format(this.dgvKekka.Rows.Count, "#,0.");

                // 件数が1件以上ある場合は印刷ボタン活性
                if (this.dgvKekka.Rows.Count > 0) {
                    // Print is enabled only while at least one row is shown. Setting DataSource to
                    // null drops the count to 0 and disables it again.
                    btnPrint.Enabled = true;
                } else {
                    btnPrint.Enabled = false;
                }
                
            }
            catch (Exception ex)
            {
                WMException wmex = new WMException(ex, "");
                RichTextBox rtbMsg =rtbMessage;
                wmex.OutputErrInfo(ref rtbMsg);
                rtbMessage = rtbMsg;
            }
        }

        /// <remarks>検索ボタン押下時の処理</remarks>
        private void btnSearch_Click(object sender, EventArgs e)
        {
            //マウスカーソルを変更
            Cursor = Cursors.WaitCursor;

            // Disabled to block repeat clicks while the file is read. Each early return below
            // re-enables it, and so does the finally block.
            btnSearch.Enabled = false;

            // [初]ログ出力
            string[] messagearry = { logs.getMsgLogBtnName(Text, btnSearch.Text) };
            // The start log is written before the try, so it is logged even when validation fails.
            // The finally block writes the matching end log once per click, including after early
            // returns.
            logs.MsgLog("MWMA0003I", messagearry);

            try
            {
                err_check_object objCheck = default;
                // This local shadows the objCommErr field. The field is reached as this.objCommErr
                // throughout this method.
                err_object objCommErr = default;

                // メッセージ消去
                this.rtbMessage.Lines = new string[0];

                // Built from the displayed combo texts, not the values. For year text 6 and month
                // text 4, it reads "電子レセプトデータ(" plus the era text plus "6年4月分)".
                ErrMsgSeikyuNenGetu = "電子レセプトデータ(" + cmbSeikyuGengo.Text + cmbSeikyuNen.Text + "年" + cmbSeikyuTuki.Text + "月分)";

                // The month is required. An unselected month converts to "", which shows the
                // required-field error and stops the search.
                if( Convert.ToString( cmbSeikyuTuki.SelectedValue ) == "" ) {
                    // レセ請求年月(和暦)に未入力があります。
                    objCommErr = this.objCommErr.setErrorObject("MWMA0236E", objCheck, null);
                    this.objCommErr.setErrorMsg(objCommErr, rtbMessage, false);

                    //マウスカーソルを変更
                    Cursor = Cursors.Default;
                    btnSearch.Enabled = true;
                    // The return still runs the finally block, which resets the cursor and writes
                    // the end log.
                    return;
                }

                // 検索条件の請求年月を西暦に変更
                SearchSeikyuNenGetu = Convert.ToString( Common.GetSeireki_YM( Convert.ToString(cmbSeikyuGengo.SelectedValue) + cmbSeikyuNen.SelectedValue + cmbSeikyuTuki.SelectedValue ) );

                // 検索条件の入力チェック処理
                if (InputCheck() == false)
                {
                    //マウスカーソルを変更
                    Cursor = Cursors.Default;
                    // Input errors have already been shown and highlighted by InputCheck.
                    btnSearch.Enabled = true;
                    return;
                }

                // WBAXXX_YYYYMM出力フォルダ
                string torlaraPath = CommWMInfo.RezeptDataDirectory + "\\" + SearchSeikyuNenGetu;
                // For year-month 202404 and KabetsuCd "01", the name becomes FWBA001_202404_1 +
                // IryoKikanCd + "_2.csv". Convert.ToInt32 drops the leading zero of the class
                // code.
                RezeptFilePath = torlaraPath + @"\FWBA001_" + SearchSeikyuNenGetu + "_" + Convert.ToInt32(CommWMInfo.KabetsuCd) + CommWMInfo.IryoKikanCd + "_2.csv";

                //ファイルの存在チェック
                if (File.Exists(RezeptFilePath.Replace('\\', Path.DirectorySeparatorChar)) == false)
                {

                    //ファイルが存在しない場合
                    var ErrTargetSeikyuNengapi = cmbSeikyuGengo.Text + cmbSeikyuNen.Text + "年" + cmbSeikyuTuki.Text + "月";
                    // The file is checked on every search, even when a cached table exists. A
                    // missing file empties the grid and count but leaves DtRezeptData untouched.
                    logs.MsgLog("MWMA0025E", new string[] { ErrTargetSeikyuNengapi });
                    objCommErr = this.objCommErr.setErrorObject("MWMA0025E", objCheck, new string[] { ErrTargetSeikyuNengapi });
                    this.objCommErr.setErrorMsg(objCommErr, rtbMessage, false);

                    //検索ファイルが存在しないので、グリッドデータを消去
                    dgvKekka.DataSource = null;
                    //検索結果件数を0件とする
                    lblHitKensu.Text = "0";

                    //マウスカーソルを変更
                    Cursor = Cursors.Default;
                    btnSearch.Enabled = true;
                    return;
                }

                //ファイルを読み込むかどうか、請求年月単位でチェクし、CSVファイルの読み込み
                if (Information.IsNothing(DtRezeptData) | (SearchSeikyuNenGetu != tmpSeikyuNengetu))
                {

                    // The cache key is updated before reading. If the read fails, the key is set
                    // to null just below so that a retry rereads the file.
                    tmpSeikyuNengetu = SearchSeikyuNenGetu;

                    //データテーブル生成
                    DsRezeptData = new DataSet();
                    // A new table replaces any previous one, so rows from an earlier month are
                    // never mixed in. The columns must exist before ReadRezeptFile adds rows.
                    DtRezeptData = DsRezeptData.Tables.Add(TABLE_NAME);

                    //データテーブルにカラムを作る
                    CreateRezeptDataDT(DtRezeptData);

                    //読込が失敗した場合はエラーメッセージを表示
                    if (!ReadRezeptFile())
                    {
                        // ReadRezeptFile has already output the exception itself. This message
                        // names the month whose data could not be read.
                        logs.MsgLog("MWMA0104E", new string[] { ErrMsgSeikyuNenGetu });
                        objCommErr = this.objCommErr.setErrorObject("MWMA0104E", objCheck, new string[] { ErrMsgSeikyuNenGetu });
                        this.objCommErr.setErrorMsg(objCommErr, rtbMessage, false);

                        //マウスカーソルを変更
                        Cursor = Cursors.Default;
                        btnSearch.Enabled = true;

                        //検索ファイル情報(キー)を初期化
                        tmpSeikyuNengetu = null;
                        return;
                    }
                }

                //検索条件を作成し、格納データから検索
                if (!Information.IsNothing(DvRezeptData))
                {
                    // A new view is made on each search, so the filter always applies to the
                    // current DtRezeptData.
                    DvRezeptData = null;
                }
                // GetSearchCondition returns "" when no criteria are set, and an empty RowFilter
                // shows every row.
                DvRezeptData = new DataView(DtRezeptData);
                DvRezeptData.RowFilter = GetSearchCondition();

                //グリッドに表示＋検索条件のRowFilterを作成
                DataGridView dgvTagetKekka = dgvKekka;
                // With auto-generation off, only the designer columns appear, matched through
                // their DataPropertyName. The code columns stay in the view for the edit screen
                // and the report.
                dgvTagetKekka.AutoGenerateColumns = false;
                // Binding raises RowStateChanged, which updates the hit count and the print
                // button.
                dgvTagetKekka.DataSource = DvRezeptData;

                //選択解除
                dgvTagetKekka.ClearSelection();


                //検索条件を保存
                searchCondition = setSearchCondition();


            }
            catch (WMException ex)
            {
                WMException wmex = ex;
                RichTextBox rtbMsg = rtbMessage;
                wmex.OutputErrInfo(ref rtbMsg);
                rtbMessage = rtbMsg;
            }
            catch (Exception ex)
            {
                WMException wmex = new WMException(ex, "");
                RichTextBox rtbMsg = rtbMessage;
                wmex.OutputErrInfo(ref rtbMsg);
                rtbMessage = rtbMsg;
            }
            finally
            {
                // ローディング終了
                Cursor = Cursors.Default;
                // Runs on every path, including early returns and caught errors, so the search
                // button never stays disabled.
                btnSearch.Enabled = true;
                logs.MsgLog("MWMA0004I", messagearry);
            }
        }

        /// <remarks>クリアボタン押下時の処理</remarks>
        private void btnClear_Click(object sender, EventArgs e)
        {

            // DefaultForm resets the controls and unbinds the grid but keeps DtRezeptData and
            // tmpSeikyuNengetu. A later search for the same month therefore reuses the cached
            // table without rereading the file.
            try
            {
                // ローディング開始
                Cursor = Cursors.WaitCursor;

                // Search is blocked while the controls are being reset.
                btnSearch.Enabled = false;

                // [初]ログ出力
                string[] messagearry = { logs.getMsgLogBtnName(Text,btnClear.Text) };
                logs.MsgLog("MWMA0003I", messagearry);

                // 各項目のデフォルト表示
                DefaultForm();

                // [終]ログ出力
                logs.MsgLog("MWMA0004I", messagearry);

                // ローディング終了
                Cursor = Cursors.Default;

                btnSearch.Enabled = true;


            }
            catch (WMException ex)
            {
                WMException wmex = ex;
                RichTextBox rtbMsg = rtbMessage;
                wmex.OutputErrInfo(ref rtbMsg);
                rtbMessage = rtbMsg;
            }
            catch (Exception ex)
            {
                WMException wmex = new WMException(ex, "");
                RichTextBox rtbMsg = rtbMessage;
                wmex.OutputErrInfo(ref rtbMsg);
                rtbMessage = rtbMsg;
            }

        }

        /// <remarks>修正ボタン押下時の処理</remarks>
        private void btnChange_Click(object sender, EventArgs e)
        {
            // [初]ログ出力
            string[] messagearry = { Text };
            // Unlike the other buttons, the start log here carries only the window title.
            logs.MsgLog("MWMA0003I", messagearry);

            try
            {
                // Disabled while the modal edit dialog is open. The finally block re-enables it.
                btnChange.Enabled = false;

                // ActionChange is shared with the grid double-click. It catches and shows its own
                // exceptions.
                ActionChange();

            }
            catch (WMException ex)
            {
                WMException wmex = ex;
                RichTextBox rtbMsg = rtbMessage;
                wmex.OutputErrInfo(ref rtbMsg);
                rtbMessage = rtbMsg;
            }
            catch (Exception ex)
            {
                WMException wmex = new WMException(ex, "");
                RichTextBox rtbMsg = rtbMessage;
                wmex.OutputErrInfo(ref rtbMsg);
                rtbMessage = rtbMsg;
            }
            finally
            {
                btnChange.Enabled = true;

                logs.MsgLog("MWMA0004I", messagearry);

            }

        }

        /// <remarks>修正ボタン押下時の処理</remarks>
        private void ActionChange()
        {
            // Requires exactly one selected grid row. The grid uses full-row selection and does
            // not turn off multi-select, so selecting two rows also leads to the no-selection
            // error.
            try
            {
                // ローディング開始
                // マウスカーソルを砂時計に
                Cursor = Cursors.WaitCursor;

                // Clears earlier messages before the dialog opens.
                this.rtbMessage.Lines = new string[0];

                // The dialog object is created before the selection check. When no row is selected
                // it is never shown.
                frmEditData f = new frmEditData();
                // A static setting on the edit form class, assigned before ShowDialog so the
                // dialog can read it.
                frmEditData.EditData_FormType = 1;

                // [初]ログ出力
                err_check_object objCheck = default;
                err_object objCommErr = default;
                string[] messagearry = { logs.getMsgLogBtnName(Text, btnChange.Text), "出産育児一時金請求書データ作成業務 - 訂正" };
                // Logs the button name together with the title of the screen being opened.
                logs.MsgLog("MWMA0005I", messagearry);

                //選択済みグリッド行数
                if (dgvKekka.SelectedRows.Count == 1)
                {
                    // The row count is taken before the dialog opens, so a change in the number of
                    // visible rows can be detected afterwards.
                    int RowCount = dgvKekka.RowCount;

                    //編集画面に渡す番号
                    SelectedRowIndex = dgvKekka.SelectedRows[0].Index;
                    // 編集画面ロード
                    f.ShowDialog();

                    //データ再取得＋RowFilter
                    DataGridView dgvTagetKekka = dgvKekka;
                    // Rebinding to the shared DvRezeptData shows any changes made to that view or
                    // its table while the dialog was open.
                    dgvTagetKekka.DataSource = DvRezeptData;

                    //再取得前後じゃ件数が変わったら、選択行を解除
                    if (RowCount != dgvTagetKekka.RowCount)
                    {
                        // If the row count changed, for example because an edited row no longer
                        // matches RowFilter and dropped out of the view, the old selection may
                        // point at a different row, so it is cleared.
                        dgvTagetKekka.ClearSelection();
                    }

                    // Forces a repaint of the rebound grid.
                    dgvTagetKekka.Refresh();
                    dgvTagetKekka = null;

                }
                else
                {
                    //編集対象行が選択されていない('MA0026E')
                    logs.MsgLog("MWMA0026E");
                    // The message goes to rtbMessage and does not open a popup.
                    objCommErr = this.objCommErr.setErrorObject("MWMA0026E", objCheck, null);
                    this.objCommErr.setErrorMsg(objCommErr, rtbMessage, false);

                }

                // The end log names the button, matching the start log written by the caller.
                messagearry = new string[] { logs.getMsgLogBtnName(Text, btnChange.Text) };
                logs.MsgLog("MWMA0004I", messagearry);

                // ローディング終了
                Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                WMException wmex = new WMException(ex, "");
                RichTextBox rtbMsg = rtbMessage;
                wmex.OutputErrInfo(ref rtbMsg);
                rtbMessage = rtbMsg;
            }
        }

        /// <remarks>戻るを押下した時</remarks>
        private void btnBack_Click(object sender, EventArgs e)
        {

            // [初]ログ出力
            string[] messagearry = { logs.getMsgLogBtnName(Text, btnBack.Text),  
                Application.OpenForms["frmMenu"]?.Text
            };
            // The menu form is looked up by name. If no frmMenu is open, the null-conditional
            // leaves that log argument null instead of throwing.
            logs.MsgLog("MWMA0005I", messagearry);

            try
            {

                // メッセージ消去
                this.rtbMessage.Lines = new string[0];

                //テーブルをクリア
                if (!Information.IsNothing(DtRezeptData))
                {
                    // Releasing the static data means the next time this screen opens, its first
                    // search finds DtRezeptData null and reads the file again.
                    DvRezeptData = null;
                    DtRezeptData = null;
                }
                // Dropped even if no table was ever loaded.
                DsRezeptData = null;

                // [終]ログ出力
                messagearry = new[] { Text };
                logs.MsgLog("MWMA0004I", messagearry);

                // フォーム終了
                Close();
                // The form is disposed right after closing. GC.Collect then asks the runtime to
                // reclaim the released table.
                Dispose();
                System.GC.Collect();

            }
            catch (Exception ex)
            {
                WMException wmex = new WMException(ex, "");
                RichTextBox rtbMsg = rtbMessage;
                wmex.OutputErrInfo(ref rtbMsg);
                rtbMessage = rtbMsg;
            }



        }

        /// <remarks>印刷ボタン押下時の処理</remarks>
        private void btnPrint_Click(object sender, EventArgs e)
        {
            // [初]ログ出力
            string[] messagearry = { logs.getMsgLogBtnName(Text, btnPrint.Text) };
            // The start log is written before the try; the end log is written at the bottom on
            // both the normal and the error paths.
            logs.MsgLog("MWMA0003I", messagearry);

            // マウスカーソルを砂時計に
            Cursor = Cursors.WaitCursor;

            // Disabled until the PDF is written or an error is shown.
            btnPrint.Enabled = false;

            try
            {
                 // メッセージ消去
                this.rtbMessage.Lines = new string[0];

                // A new report is built on every print, with header fields taken from the saved
                // criteria and the facility settings.
                rptRezeptList rpt = new rptRezeptList();
                // nvl turns an empty or missing criterion into "" so the header field is never
                // given a null value.
                rpt.txtSeikyuYm.Text = nvl(searchCondition.SearchSeikyu, "");      // 請求年月
                rpt.txtHospitalName.Text = CommWMInfo.IryoKikanName;       // 医療機関等名称
                // The facility code shown is the prefecture, class and facility codes joined with
                // no separator.
                rpt.txtIryokikanCD.Text = CommWMInfo.TodofukenCd + CommWMInfo.KabetsuCd + CommWMInfo.IryoKikanCd;              // 医療機関等コード
                rpt.txtBunbenKikanCD.Text = CommWMInfo.BunbenKikanNo;        // 分娩機関コード
                rpt.txtHokenNoFrom.Text = nvl(searchCondition.SearchHokenNoFrom, "");      // 保険者番号自
                rpt.txtHokenNoTo.Text = nvl(searchCondition.SearchHokenNoTo, "");      // 保険者番号至
                rpt.txtBunbenKbn.Text = nvl(searchCondition.SearchBunbenKbn, "");      // 分娩区分
                rpt.txtSeidoKbn.Text = nvl(searchCondition.SearchSeidoKbn, "");      // 制度区分
                rpt.txtTeisyutsusaki.Text = nvl(searchCondition.SearchTeisyutusakiCd, "");      // 提出先
                // The report reads the filtered view, so the printed rows match what the grid
                // shows.
                rpt.DataSource = DvRezeptData;
                // Must equal the table name given when the table was created.
                rpt.DataMember = TABLE_NAME;

                // Pdf出力
                rpt.Run();

                // CreateDirectory does nothing when the folder already exists.
                var outputPath = CommWMInfo.ReportDataDirectory;
                //フォルダーがなければ作る。あったら作成処理はなにもしない（上書きモード）
                System.IO.Directory.CreateDirectory(outputPath.Replace('\\', System.IO.Path.DirectorySeparatorChar));
                GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport pdf = new GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport();

                //ファイル名
                string pdfFileFullName = outputPath + "\\" + pdfFileName + ".pdf";
                //ファイルが既に存在している場合、削除を行う

                err_check_object objCheck = default;
                // Report name passed into the print error messages.
                string[] msgMessageList = { "入出明細一覧表" };

                // The && means deletion is tried only when the file exists. The error path is
                // taken only when an existing file could not be deleted.
                if ( CheckFileExist(pdfFileFullName) && FileDelete(pdfFileFullName)== false )
                {
                    // ","が既に使用されているため、帳票を出力することが出来ませんでした。
                    err_object objCommErr =commErr.setErrorObject( "MWMA0105E", objCheck, msgMessageList );
                    this.objCommErr.setErrorMsg(objCommErr, rtbMessage, false);
                    //検索用の格納データを削除する
                    dgvKekka.DataSource = null;
                    // On this path the cached data is dropped as well, so the next search rereads
                    // the CSV.
                    DvRezeptData = null;
                    DtRezeptData = null;

                    //ログ出力
                    logs.MsgLog("MWMA0105E", new string[] { ErrMsgSeikyuNenGetu });

                    // エラーメッセージ表示
                    objCommErr = this.objCommErr.setErrorObject("MWMA0105E", objCheck, new string[] { ErrMsgSeikyuNenGetu });
                    this.objCommErr.setErrorMsg(objCommErr, rtbMessage, false);
                    //マウスカーソルを変更
                    Cursor = Cursors.Default;
                    btnPrint.Enabled = true;

                    //ログ出力
                    logs.MsgLog("MWMA0004I", messagearry);

                    // This return skips the re-enable at the bottom, which is why this branch
                    // re-enables the button and writes the end log itself.
                    return;
                }

                // Writes the rendered report to the fixed PDF path.
                pdf.Export(rpt.Document, pdfFileFullName);
                //ダイアログ閉処理
                rpt = null;

                // The file is opened only if the export actually created it.
                if (System.IO.File.Exists(pdfFileFullName.Replace('\\', System.IO.Path.DirectorySeparatorChar)))
                {

                    //オープンファイル
                    System.Diagnostics.ProcessStartInfo ps = new System.Diagnostics.ProcessStartInfo();
                    System.Diagnostics.Process p = new System.Diagnostics.Process();

                    ps.FileName = pdfFileFullName;
                    ps.CreateNoWindow = false;
                    ps.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                    p.StartInfo = ps;
                    // Hands the PDF path to Process.Start as the file to open.
                    p.Start();
                }

            }
            catch (Exception ex)
            {
                // Any print failure is reported with its own message ID and the report name, not
                // as a generic error.
                WMException wmex = new WMException("MWMA0106E", new string[] { "入出明細一覧表" }, ex);
                RichTextBox rtbMsg = rtbMessage;
                wmex.OutputErrInfo(ref rtbMsg);
                rtbMessage = rtbMsg;
            }

            // ローディング終了
            Cursor = Cursors.Default;

            // This sits after the try/catch, not in a finally, so it runs after both success and a
            // caught error.
            btnPrint.Enabled = true;

            // [終]ログ出力
            logs.MsgLog("MWMA0004I", messagearry);


        }

        /// <remarks>削除ボタン押下時の処理</remarks>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            // [初]ログ出力
            string[] messagearry = { logs.getMsgLogBtnName(Text, btnDelete.Text) };
            // The start log comes before the try. The finally block writes the end log on every
            // path, including a cancelled confirmation.
            logs.MsgLog("MWMA0003I", messagearry);

            try
            {

                // ローディング開始
                Cursor = Cursors.WaitCursor;

                // Search is blocked too, so the grid cannot be rebound while rows are being
                // deleted.
                btnDelete.Enabled = false;
                btnSearch.Enabled = false;

                err_check_object objCheck = default;
                // This local shadows the objCommErr field, which is reached as this.objCommErr.
                err_object objCommErr = default;
                // メッセージ消去
                this.rtbMessage.Lines = new string[0];

                //指定行削除
                DataGridViewSelectedRowCollection objSelectedRow = dgvKekka.SelectedRows;

                // 選択行が無い場合はエラー
                if (objSelectedRow.Count == 0)
                {

                    //削除対象行が選択されていない
                    logs.MsgLog("MWMA0027E");
                    // Nothing is deleted and no confirmation is asked when no row is selected.
                    objCommErr = this.objCommErr.setErrorObject("MWMA0027E", objCheck, null);
                    this.objCommErr.setErrorMsg(objCommErr, rtbMessage, false);

                    //マウスカーソルを変更
                    Cursor = Cursors.Default;

                    btnDelete.Enabled = true;
                    btnSearch.Enabled = true;
                    // The finally block still runs after this return.
                    return;
                }



                // 入力チェック
                if (alertOkCancel("MWMA0003W", null, MsgBoxStyle.DefaultButton2) == MsgBoxResult.Ok)
                {

                    //'画面上のデータグリッドを削除＋格納データからも削除
                    for (var i = 0; i <= objSelectedRow.Count - 1; i++)
                    {
                        //テーブルから削除
                        DvRezeptData.Delete(objSelectedRow[i].Index);
                    }

                    // DataView.Delete only marks rows as deleted. AcceptChanges removes them from
                    // Rows, so the CSV writer reads only live rows; reading field values of a row
                    // still marked deleted would throw.
                    DtRezeptData.AcceptChanges();


                    //CSVファイルを更新
                    if (!OutPutEditDataToCsv(ref DtRezeptData, logs))
                    {
                        //検索ファイルが存在しないので、グリッドデータを消去
                        dgvKekka.DataSource = null;
                        // A failed rewrite discards the cached data. The next search then rereads
                        // whatever the file now holds.
                        DvRezeptData = null;
                        DtRezeptData = null;

                        //ログ出力
                        logs.MsgLog("MWMA0105E", new string[] { ErrMsgSeikyuNenGetu });

                        // エラーメッセージ表示
                        objCommErr = this.objCommErr.setErrorObject("MWMA0105E", objCheck, new string[] { ErrMsgSeikyuNenGetu });
                        // The write error is shown in rtbMessage.
                        this.objCommErr.setErrorMsg(objCommErr, rtbMessage, false);

                    }
                    else
                    {
                        //選択削除
                        dgvKekka.ClearSelection();

                        //ログ出力
                        logs.MsgLog("MWMA0008I", new string[] { btnDelete.Text });

                        // 完了メッセージ表示
                        objCommErr = this.objCommErr.setErrorObject("MWMA0008I", objCheck, new string[] { btnDelete.Text });
                        // On success the completion notice is shown in a popup, not in rtbMessage.
                        this.objCommErr.alertErrorMsg(objCommErr);
                    }
                }
                else
                {
                    // 入力チェックNG
                    logs.MsgLog("MWMA0007I", messagearry);
                }


                // Returning here still runs the finally block.
                return;
            }
            catch (Exception ex)
            {
                WMException wmex = new WMException(ex, "");
                RichTextBox rtbMsg = rtbMessage;
                wmex.OutputErrInfo(ref rtbMsg);
                rtbMessage = rtbMsg;
            }
            finally
            {
                // [終]ログ出力
                logs.MsgLog("MWMA0004I", messagearry);

                // ローディング終了
                Cursor = Cursors.Default;

                // Both buttons are re-enabled on every path through this method.
                btnDelete.Enabled = true;
                btnSearch.Enabled = true;
            }
        }

        /// <remarks>テキスト変更時のイベント</remarks>
        private void cmbSeikyuGengo_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // While the combo is being bound, SelectedValue can still be the bound row object,
                // whose ToString is its type name. The check on the next line skips that moment.
                string setGengo = cmbSeikyuGengo.SelectedValue.ToString();
                if (setGengo != "System.Data.DataRowView")
                {
                    // Only the era is needed to rebuild the year list.
                    nengappi_status strSeikyuKijykGengo = default;

                    // 西暦から抽出
                    strSeikyuKijykGengo.gengo = Convert.ToString( cmbSeikyuGengo.SelectedValue );

                    // 基準な請求年月（年）
                    setComboBoxKijyunNenData(cmbSeikyuNen, Convert.ToInt16(strSeikyuKijykGengo.gengo));


                }
            }
            catch (Exception ex)
            {
                WMException wmex = new WMException(ex, "");
                RichTextBox rtbMsg = rtbMessage;
                wmex.OutputErrInfo(ref rtbMsg);
                rtbMessage = rtbMsg;
            }
        }

        /// <remarks>テキスト変更時のイベント</remarks>
        private void cmbSeikyuNen_TextChanged(object sender, EventArgs e)
        {
            try
            {
                string setYear = cmbSeikyuNen.SelectedValue.ToString();
                if (setYear != "System.Data.DataRowView")
                {
                    // The month list depends on both era and year, so both values are read again
                    // from the combos.
                    nengappi_status strSeikyuKijykMonth = default;

                    //和暦から取る場合に使う
                    strSeikyuKijykMonth.gengo = Convert.ToString( cmbSeikyuGengo.SelectedValue );

                    // 基準な請求年月（月）
                    strSeikyuKijykMonth.year = Convert.ToString( cmbSeikyuNen.SelectedValue );
                    // Passes the string "False", where the initial load passes "True".
                    setComboBoxKijyunMonthData(cmbSeikyuTuki, strSeikyuKijykMonth, Convert.ToString( false ));
                }
            }
            catch (Exception ex)
            {
                WMException wmex = new WMException(ex, "");
                RichTextBox rtbMsg = rtbMessage;
                wmex.OutputErrInfo(ref rtbMsg);
                rtbMessage = rtbMsg;
            }
        }

        /// <remarks>データグリッド部をダブルクリックした時</remarks>
        private void dgvKekka_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {

            // [初]ログ出力
            string[] messagearry = { logs.getMsgLogBtnName(Text, btnChange.Text) };
            // The start log uses the change button's name, because a double-click runs the same
            // action.
            logs.MsgLog("MWMA0003I", messagearry);

            try
            {

                //修正画面を開く
                if (e.RowIndex >= 0)
                {
                    // Clicking a column header gives RowIndex -1, so only double-clicks on data
                    // rows open the editor.
                    ActionChange();
                }

            }
            catch (Exception ex)
            {
                // [終]ログ出力
                logs.MsgLog("MWMA0004I", messagearry);
            }

        }

        /// <returns>boolean</returns>
        /// <remarks>レセプトのパスからデータを読み込む</remarks>
        private bool ReadRezeptFile()
        {
            // Stays false unless every line has been read and added.
            bool functionReturnValue = false;
            string funcName = "電子レセプトファイル読込処理";

            // [初]ログ出力
            string[] messagearry = new string[] { funcName };
            logs.DebugMsgLog("MWMA0001D", messagearry);

            try
            {
                // Reads the file chosen by the last search. DtRezeptData must already have its
                // columns.
                FileReader objFileReader = OpenCSVFile(RezeptFilePath);

                //ファイルをひとつづつreadしてDataTableにセット
                while (objFileReader.Read())
                {
                    //1行目は項目名のためスキップ
                    if (objFileReader.Line != 0)
                    {
                        //各項目をDataTableに
                        setRowsRezeptTbl(objFileReader, ref DtRezeptData);
                    }
                }

                //閉じる
                objFileReader.close();

                // The reader is closed before success is reported.
                functionReturnValue = true;
                return functionReturnValue;
            }
            catch (Exception ex)
            {
                WMException wmex = new WMException(ex, "");
                RichTextBox rtbMsg = rtbMessage;
                wmex.OutputErrInfo(ref rtbMsg);
                rtbMessage = rtbMsg;
            }
          
            finally
            {

                // [終]ログ出力
                logs.DebugMsgLog("MWMA0002D", messagearry);
            }

            // Reached only after an exception, which has already been shown in rtbMessage.
            return functionReturnValue;
        }

        /// <returns>String</returns>
        /// <remarks>検索条件作成</remarks>
        private string GetSearchCondition()
        {
            string functionReturnValue = null;

            try
            {
                string funcName = "検索条件抽出処理";

                // [初]ログ出力
                string[] messagearry = new string[] { funcName };
                logs.DebugMsgLog("MWMA0001D", messagearry);

                // Each condition is added with a leading " AND ". The first one is stripped at the
                // end, so the order of the blocks does not matter.
                string tand = " AND ";
                string OutText = "";

                //保険者番号
                if (txtHokenshaBangoFrom.Text != "")
                {
                    if (txtHokenshaBangoTo.Text != "")
                    {
                        // When both From and To are filled, a range condition is used. When only
                        // From is filled, an exact match is used. When only To is filled, no
                        // insurer condition is added at all.
                        OutText = OutText + tand + "HOKENSHA_NO >= " + txtHokenshaBangoFrom.Text + tand + "HOKENSHA_NO <= " + txtHokenshaBangoTo.Text;
                    }
                    else
                    {
                        //完全一致
                        OutText = OutText + tand + "HOKENSHA_NO = " + "'" + txtHokenshaBangoFrom.Text.PadLeft(8) + "'";

                    }
                }

                //分娩区分
                if (Convert.ToString(cmbBunbenKbn.SelectedValue) != "")
                {
                    // Each combo contributes a condition only when its value is not "".
                    OutText = Convert.ToString(OutText + tand + "BUNBEN_KBN = '" + cmbBunbenKbn.SelectedValue + "'");
                }

                //制度区分
                if (Convert.ToString(cmbSeidoKbn.SelectedValue) != "")
                {
                    OutText = Convert.ToString(OutText + tand + "KANYUSEIDO_KBN = '" + cmbSeidoKbn.SelectedValue + "'");
                }

                //提出先
                if (Convert.ToString(cmbTeisyutsusaki.SelectedValue) != "")
                {
                    OutText = Convert.ToString(OutText + tand + "TEISYUTSUSAKI_CD = '" + cmbTeisyutsusaki.SelectedValue + "'");
                }

                //最初の「AND」を消す
                OutText = Regex.Replace(OutText, "^" + tand, "");

                // For From "1234", To empty and delivery class "1", the result is "HOKENSHA_NO = '
                // 1234' AND BUNBEN_KBN = '1'". PadLeft(8) adds spaces in front up to 8 characters.
                functionReturnValue = OutText;
                return functionReturnValue;

            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a WMException for the caller's catch to show.
                throw new WMException(ex, "");
            }

        }

        /// <returns>boolean</returns>
        /// <remarks>テーブルの内容をCSVファイルに書き込む</remarks>
        public static bool OutPutEditDataToCsv(ref DataTable dttable, LogComposer logs)
        {
            bool functionReturnValue = false;

            try
            {

                string funcName = "更新データ書込処理";

                // [初]ログ出力
                string[] messagearry = new string[] { funcName };
                logs.DebugMsgLog("MWMA0001D", messagearry);

                // The first write overwrites the file and later writes append to it.
                bool append = false;

                //読み取った文字列をテーブルに書き込む
                string str;

                //テーブルの行数を取得
                int rowCount = dttable.Rows.Count;

                //CSVファイルの出力で先に削除すると消失してしまうしまう
                if(rowCount == 0) {
                    // With no rows left, an empty string is written with append off. The file is
                    // emptied rather than left holding the deleted rows.
                    append = false;
                    str = "";
                    if( WriteAdd(RezeptFilePath, str, append, Common.ENCODING, "") == false ) {
                        return functionReturnValue;
                    }
                } else {
                    // Rows are written in table order.
                    for (var hantei_row_cnt = 0; hantei_row_cnt <= rowCount - 1; hantei_row_cnt++)
                    {
    
                        var tmp_row = dttable.Rows[hantei_row_cnt];
                        str = "";
    
                        // データ行を読込み
                        for (var tmp_l_cnt = 0; tmp_l_cnt <= 30; tmp_l_cnt++)
                        {
                            // Only columns 0 to 30 are written, joined by commas as they are, with
                            // no quoting. This relies on CreateRezeptDataDT placing the 31 CSV
                            // fields first and the display columns after them.
                            if( tmp_l_cnt == 0 ) {
    
                                str +=  tmp_row[tmp_l_cnt].ToString();
    
                            } else {
    
                                str = str +  "," +  tmp_row[tmp_l_cnt].ToString();
    
                            }
                        }
    
                        // With 3 rows, row 0 is written with append false, which replaces the
                        // file, and rows 1 and 2 are appended.
                        if (hantei_row_cnt > 0)
                        {
                            append = true;
                        }
    
                        // On a failed write the method returns false at once. Rows already written
                        // stay in the file.
                        if( WriteAdd(RezeptFilePath, str, append, Common.ENCODING, "") == false ) {
                            //処理失敗時はエラーメッセージを表示して処理終了
                            return functionReturnValue;
                        }
                    }
                  }

                // [終]ログ出力
                logs.DebugMsgLog("MWMA0002D", messagearry);


                // Reached only after every row has been written.
                functionReturnValue = true;

                return functionReturnValue;


            }
            catch (Exception ex)
            {
                // Exceptions are wrapped for the caller; delete catches them in its generic
                // handler.
                throw new WMException(ex, "");
            }

        }


        /// <returns>boolean</returns>
        /// <remarks>入力チェック処理</remarks>
        public bool InputCheck()
        {
            // Returns true only when neither insurer number has a format or range error.
            bool functionReturnValue = false;

            try
            {
                string funcName = "入力チェック処理";

                // [初]ログ出力
                string[] messagearry = new string[] { funcName };
                logs.DebugMsgLog("MWMA0001D", messagearry);

                // チェック結果
                var cnd = true;

                //メッセージ欄をクリア
                this.rtbMessage.Lines = new string[0];

                List<string> scales = new List<string>();
                List<err_object> msgs = new List<err_object>();
                err_check_object hokensyaFrom =default;                        //保険者番号(自)
                err_check_object hokensyoTo = default;                        //保険者番号(至)
                CommErr tmpObjErr = new CommErr();
                // Clears error markings left from an earlier check before the new checks run.
                tmpObjErr.resetError(this);

                //保険者番号
                //' チェック種類
                scales = new List<string>();
                scales.Clear();
                // Both insurer number boxes must contain half-width characters and digits only.
                scales.Add("isHankaku");
                scales.Add("isNumber");

                hokensyaFrom = objCommErr.getCheckObject(txtHokenshaBangoFrom, "保険者番号(自)");
                msgs = formatCheck(msgs, scales, hokensyaFrom, null);

                hokensyoTo = objCommErr.getCheckObject(txtHokenshaBangoTo, "保険者番号(至)");
                msgs = formatCheck(msgs, scales, hokensyoTo, null);

                // The message count is saved first so that a growth after FromToCheck shows the
                // range check itself failed. Only then are both boxes colored pink.
                int msgsCnt = msgs.Count;
                msgs = FromToCheck(msgs, hokensyaFrom, hokensyoTo);
                if (msgsCnt < msgs.Count)
                {
                    txtHokenshaBangoFrom.BackColor = Color.Pink;
                    txtHokenshaBangoTo.BackColor = Color.Pink;
                }


                //チェックエラーがある場合
                if (msgs.Count > 0)
                {
                    // Messages are written to rtbMessage and the failing controls are marked
                    // through setError.
                    tmpObjErr.setErrorMsg(msgs, this.rtbMessage);
                    tmpObjErr.setError(msgs, this);
                    logs.DebugMsgLog("MWMA0002D", messagearry);
                    cnd = false;

                }

                //' チェック終了
                logs.DebugMsgLog("MWMA0002D", messagearry);
                // cnd starts true and becomes false only when any message was collected.
                functionReturnValue = cnd;
                return functionReturnValue;

            }
            catch (Exception ex)
            {
                throw new WMException(ex, "");
            }

        }


        /// <remarks>デフォルト表示の設定</remarks>
        public void DefaultForm()
        {
            // Sets the era, year and month combos from the current claim month and clears all
            // other criteria and the grid.
            try
            {
                string funcName = "デフォルト値設定処理";

                // [初]ログ出力
                string[] messagearry = new string[] { funcName };
                logs.DebugMsgLog("MWMA0001D", messagearry);

                nengappi_status strKijyunYm = default;

                string wareki = "";

                {
                    // The claim month is taken as a year-month string, so "202404" gives year
                    // "2024" and month "04".
                    strKijyunYm.year = Microsoft.VisualBasic.Strings.Mid(CommInfo.SeikyuNenGetu, 1, 4);
                    strKijyunYm.month = Microsoft.VisualBasic.Strings.Mid(CommInfo.SeikyuNenGetu, 5, 2);
                    // The Japanese-era code is then split by position: character 1 is the era,
                    // characters 2 and 3 are the year, and characters 4 and 5 are the month.
                    wareki = GetWareki_CD(strKijyunYm);
                }

                //西暦から直接変換すると、プルダウンメニュー選択の時に和暦から自動
                //変換されるのとかちあって新年号＋新年号４月までが、四次元空間に行くので和暦で保持。
                // 和暦取得
                // 請求年月（元号）
                cmbSeikyuGengo.SelectedValue = Microsoft.VisualBasic.Strings.Mid(wareki, 1, 1);
                // Resets any error color left by an earlier check.
                setDefaultColor(cmbSeikyuGengo);


                // 請求年月（年）
                cmbSeikyuNen.SelectedValue = Microsoft.VisualBasic.Strings.Mid(wareki, 2, 2);
                // Assigning the year can rebuild the month list through the year's TextChanged
                // handler, so the month is set after it.
                setDefaultColor(cmbSeikyuNen);


                // 請求年月（月）
                cmbSeikyuTuki.SelectedValue = Microsoft.VisualBasic.Strings.Mid(wareki, 4, 2);
                setDefaultColor(cmbSeikyuTuki);


                // 分娩区分
                cmbBunbenKbn.SelectedValue = "";

                // 制度区分
                cmbSeidoKbn.SelectedValue = "";

                // 保険者番号自
                txtHokenshaBangoFrom.Text = "";
                // Also clears the pink left by a failed range check.
                setDefaultColor(txtHokenshaBangoFrom);

                // 保険者番号至
                txtHokenshaBangoTo.Text = "";
                setDefaultColor(txtHokenshaBangoTo);

                // 提出先
                cmbTeisyutsusaki.SelectedValue = "";


                // グリッドの初期化
                dgvKekka.DataSource = null;

                // 件数初期化
                lblHitKensu.Text = "0";

                // Print stays off until a search binds at least one row.
                btnPrint.Enabled = false;

                rtbMessage.Lines = new string[0];

                // [終]ログ出力
                logs.DebugMsgLog("MWMA0002D", messagearry);

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }


        /// <remarks>csvからデータをデータテーブルに登録する</remarks>
        public void setRowsRezeptTbl(FileReader fr, ref DataTable dt)
        {
            // Adds one table row from the current CSV line, taking fields by position.
            try
            {
                // An empty row is added first and then fetched as the last row so its fields can
                // be filled by column name.
                dt.Rows.Add();

                DataRow row = dt.Rows[dt.Rows.Count - 1];

                row["TEISYUTSUSAKI_CD"] = SetData(fr, 0);
                // Each code field is paired with a display text looked up from a code list. The
                // grid shows the display columns.
                row["TEISYUTSUSAKI_DISP"] = getCodeName("CWBA009", SetData(fr, 0), "1", "1");
                row["HOKENSHA_NO"] = SetData(fr, 1);
                row["SEIKYU_YM"] = SetData(fr, 2);
                row["BUNBEN_KBN"] = SetData(fr, 3);
                row["BUNBEN_KBN_DISP"] = getCodeName("CWBA003", SetData(fr, 3),"2","1");
                row["IRYOKIKAN_NO"] = SetData(fr, 4);
                row["BUNBENKANRI_NO"] = SetData(fr, 5);
                row["KANYUSEIDO_KBN"] = SetData(fr, 6);
                row["KANYUSEIDO_KBN_DISP"] = getCodeName("CWBA004", SetData(fr, 6),"1","1");
                row["HON_KAZOK_KBN"] = SetData(fr, 7);
                row["HON_KAZOK_KBN_DISP"] = getCodeName("CWBA005", SetData(fr, 7));
                row["HIHOKENSYA_KIGO"] = SetData(fr, 8);
                row["HIHOKENSYA_BNGO"] = SetData(fr, 9);
                row["NINPU_SIMEI"] = SetData(fr, 10);
                row["SEINEN_YMD"] = SetData(fr, 11);
                // The birth date is stored both raw and as display text.
                row["SEINEN_YMD_DISP"] = GetDISP_GYYMMDD(SetData(fr, 11));
                row["ZAITAI_SHUSU"] = SetData(fr, 12);
                row["SHUSAN_YMD"] = SetData(fr, 13);
                row["SHUSAN_YMD_DISP"] = GetDISP_GYYMMDD(SetData(fr, 13));
                row["SHIZAN_UM"] = SetData(fr,14);
                row["SHIZAN_UM_DISP"] = getCodeName("CWBA006", SetData(fr, 14),"1","1");
                row["SHUSAN_SU"] = SetData(fr, 15);
                row["NYUIN_NISU"] = SetData(fr, 16);
                row["SANKAIRYO_BUNBENKBN"] = SetData(fr, 17);
                row["SANKAIRYO_BUNBENKBN_DISP"] = getCodeName("CWBA008", SetData(fr, 17),"1","1");
                // Fields 18 to 29 go into Int32 columns. Empty fields are skipped and stay DBNull,
                // and non-empty ones are converted with Val.
                if (SetData(fr, 18) !="") { row["NYUIN_RYO"] = Microsoft.VisualBasic.Conversion.Val(SetData(fr, 18)); }
                if (SetData(fr, 19) !="") { row["SITURYO_SAGAKU"] = Microsoft.VisualBasic.Conversion.Val(SetData(fr, 19)); }
                if (SetData(fr, 20) !="") { row["BUNBENKAIJO_RYO"] = Microsoft.VisualBasic.Conversion.Val(SetData(fr, 20)); }
                if (SetData(fr, 21) !="") { row["BUNBEN_RYO"] = Microsoft.VisualBasic.Conversion.Val(SetData(fr, 21)); }
                if (SetData(fr, 22) !="") { row["SINSEIJI_HOIKURYO"] = Microsoft.VisualBasic.Conversion.Val(SetData(fr, 22)); }
                if (SetData(fr, 23) !="") { row["KENSAYAKUZAI_RYO"] = Microsoft.VisualBasic.Conversion.Val(SetData(fr, 23)); }
                if (SetData(fr, 24) !="") { row["SYOCHITEATE_RYO"] = Microsoft.VisualBasic.Conversion.Val(SetData(fr, 24)); }
                if (SetData(fr, 25) !="") { row["SANKAIRYO_HOSYO"] = Microsoft.VisualBasic.Conversion.Val(SetData(fr, 25)); }
                if (SetData(fr, 26) !="") { row["SONOTA"] = Microsoft.VisualBasic.Conversion.Val(SetData(fr, 26)); }
                if (SetData(fr, 27) !="") { row["ICHIBUFUTAN_KIN"] = Microsoft.VisualBasic.Conversion.Val(SetData(fr, 27)); }
                if (SetData(fr, 28) !="") { row["NINPU_GOKEIKIN"] = Microsoft.VisualBasic.Conversion.Val(SetData(fr, 28)); }
                if (SetData(fr, 29) !="") { row["DAIRI_UKETORIGAK"] = Microsoft.VisualBasic.Conversion.Val(SetData(fr, 29)); }
                // Field 30 is the last CSV field, which matches the 31 fields written back by
                // OutPutEditDataToCsv.
                row["BIKO"] = SetData(fr, 30);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <remarks>レセプトデータ用データテーブル作成関数</remarks>
        public static void CreateRezeptDataDT(DataTable dtTable)
        {
            try
            {
                // The first 31 columns follow the CSV field order, index 0 to 30. Inserting a
                // column before BIKO would shift what OutPutEditDataToCsv writes.
                dtTable.Columns.Add("TEISYUTSUSAKI_CD", System.Type.GetType("System.String"));
                dtTable.Columns.Add("HOKENSHA_NO", System.Type.GetType("System.String"));
                dtTable.Columns.Add("SEIKYU_YM", System.Type.GetType("System.String"));
                dtTable.Columns.Add("BUNBEN_KBN", System.Type.GetType("System.String"));
                dtTable.Columns.Add("IRYOKIKAN_NO", System.Type.GetType("System.String"));
                dtTable.Columns.Add("BUNBENKANRI_NO", System.Type.GetType("System.String"));
                dtTable.Columns.Add("KANYUSEIDO_KBN", System.Type.GetType("System.String"));
                dtTable.Columns.Add("HON_KAZOK_KBN", System.Type.GetType("System.String"));
                dtTable.Columns.Add("HIHOKENSYA_KIGO", System.Type.GetType("System.String"));
                dtTable.Columns.Add("HIHOKENSYA_BNGO", System.Type.GetType("System.String"));
                dtTable.Columns.Add("NINPU_SIMEI", System.Type.GetType("System.String"));
                dtTable.Columns.Add("SEINEN_YMD", System.Type.GetType("System.String"));
                // Counts and amounts are Int32 columns, so their cell values must convert to
                // integers.
                dtTable.Columns.Add("ZAITAI_SHUSU", System.Type.GetType("System.Int32"));
                dtTable.Columns.Add("SHUSAN_YMD", System.Type.GetType("System.String"));
                dtTable.Columns.Add("SHIZAN_UM", System.Type.GetType("System.String"));
                dtTable.Columns.Add("SHUSAN_SU", System.Type.GetType("System.Int32"));
                dtTable.Columns.Add("NYUIN_NISU", System.Type.GetType("System.Int32"));
                dtTable.Columns.Add("SANKAIRYO_BUNBENKBN", System.Type.GetType("System.String"));
                dtTable.Columns.Add("NYUIN_RYO", System.Type.GetType("System.Int32"));
                dtTable.Columns.Add("SITURYO_SAGAKU", System.Type.GetType("System.Int32"));
                dtTable.Columns.Add("BUNBENKAIJO_RYO", System.Type.GetType("System.Int32"));
                dtTable.Columns.Add("BUNBEN_RYO", System.Type.GetType("System.Int32"));
                dtTable.Columns.Add("SINSEIJI_HOIKURYO", System.Type.GetType("System.Int32"));
                dtTable.Columns.Add("KENSAYAKUZAI_RYO", System.Type.GetType("System.Int32"));
                dtTable.Columns.Add("SYOCHITEATE_RYO", System.Type.GetType("System.Int32"));
                dtTable.Columns.Add("SANKAIRYO_HOSYO", System.Type.GetType("System.Int32"));
                dtTable.Columns.Add("SONOTA", System.Type.GetType("System.Int32"));
                dtTable.Columns.Add("ICHIBUFUTAN_KIN", System.Type.GetType("System.Int32"));
                dtTable.Columns.Add("NINPU_GOKEIKIN", System.Type.GetType("System.Int32"));
                dtTable.Columns.Add("DAIRI_UKETORIGAK", System.Type.GetType("System.Int32"));
                dtTable.Columns.Add("BIKO", System.Type.GetType("System.String"));

                // The display columns come after BIKO, so they are never written to the CSV.
                dtTable.Columns.Add("SEINEN_YMD_DISP", System.Type.GetType("System.String"));
                dtTable.Columns.Add("BUNBEN_KBN_DISP", System.Type.GetType("System.String"));
                dtTable.Columns.Add("SHUSAN_YMD_DISP", System.Type.GetType("System.String"));
                dtTable.Columns.Add("KANYUSEIDO_KBN_DISP", System.Type.GetType("System.String"));
                dtTable.Columns.Add("HON_KAZOK_KBN_DISP", System.Type.GetType("System.String"));
                dtTable.Columns.Add("SHIZAN_UM_DISP", System.Type.GetType("System.String"));
                dtTable.Columns.Add("SANKAIRYO_BUNBENKBN_DISP", System.Type.GetType("System.String"));
                dtTable.Columns.Add("TEISYUTSUSAKI_DISP", System.Type.GetType("System.String"));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //検索処理ボタンの検索処理で使う
        /// <remarks>画面項目から検索条件を作成</remarks>
        public SearchCondition setSearchCondition()
        {
            // Captures the criteria as they stand after a successful search, for the report
            // header.
            var dat = new SearchCondition();

            // The era, year and month codes are joined as one string, not converted to a Western
            // date.
            dat.SearchSeikyu = Convert.ToString( cmbSeikyuGengo.SelectedValue ) + Convert.ToString( cmbSeikyuNen.SelectedValue ) + Convert.ToString( cmbSeikyuTuki.SelectedValue );
            dat.SearchSeidoKbn = Convert.ToString( cmbSeidoKbn.SelectedValue );
            dat.SearchBunbenKbn = Convert.ToString( cmbBunbenKbn.SelectedValue );
            // The raw text is stored, without the padding that the exact-match filter adds.
            dat.SearchHokenNoFrom = txtHokenshaBangoFrom.Text;
            dat.SearchHokenNoTo = txtHokenshaBangoTo.Text;
            dat.SearchTeisyutusakiCd = Convert.ToString( cmbTeisyutsusaki.SelectedValue );

            return dat;
        }



        //プログラム検査員さんのアドバイスで関数化
        /// <remarks>Null値置換</remarks>
        public string nvl(string value, string tran)
        {
            // When isEmpty reports the value empty, the replacement is returned; otherwise the
            // value passes through.
            if (isEmpty(value))
            {
                //NULLだったら文言を置換する
                value = tran;
            }
            return value;
        }


        /// <remarks>Enterキー押下処理</remarks>     
        private void frmEditData_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter moves focus like Tab. This works because KeyPreview, set in Load, lets the
            // form see the key before the focused control does.
            if (e.KeyCode == Keys.Enter)
            {
                // Only Shift alone reverses the direction. Any other modifier combination moves
                // forward.
                bool forward = !(e.Modifiers == Keys.Shift);
                // Moves only through tab stops, including nested controls, and wraps from the last
                // control to the first.
                SelectNextControl(this.ActiveControl, forward, true, true, true);
                // Marks Enter as handled so the focused control does not act on it as well.
                e.Handled = true;
            }
        }

        /// <remarks>カラーリング編集</remarks>
        private void WindowColorEdit()
        {

            // When ColorVersion is "0", the designer colors are kept unchanged.
            if (CommWMInfo.ColorVersion != "0")
            {
                // フォームカラー
                BackColor = Color.FromName(CommInfo.WindowBaseColor);
                // Each color is given as a name and resolved with Color.FromName.
                gpbJyoken.BackColor = Color.FromName(CommInfo.WindowBaseColor);
                gpbMessage.BackColor = Color.FromName(CommInfo.WindowBaseColor);
                rtbMessage.BackColor = Color.FromName(CommInfo.WindowBaseColor);
                UserStatusBar1.BackGroundColor = Color.FromName(CommInfo.WindowBaseColor);

                // ボタン文字色
                btnSearch.ForeColor = Color.FromName(CommInfo.ButtonFontColor);
                btnClear.ForeColor = Color.FromName(CommInfo.ButtonFontColor);
                btnChange.ForeColor = Color.FromName(CommInfo.ButtonFontColor);
                btnDelete.ForeColor = Color.FromName(CommInfo.ButtonFontColor);
                btnPrint.ForeColor = Color.FromName(CommInfo.ButtonFontColor);
                btnBack.ForeColor = Color.FromName(CommInfo.ButtonFontColor);

                // ボタン背景色
                btnSearch.BackColor = Color.FromName(CommInfo.ButtonBackColor);
                btnClear.BackColor = Color.FromName(CommInfo.ButtonBackColor);
                btnChange.BackColor = Color.FromName(CommInfo.ButtonBackColor);
                btnDelete.BackColor = Color.FromName(CommInfo.ButtonBackColor);
                btnPrint.BackColor = Color.FromName(CommInfo.ButtonBackColor);
                btnBack.BackColor = Color.FromName(CommInfo.ButtonBackColor);

                // ウィンドウグループタイトル文字色
                gpbJyoken.ForeColor = Color.FromName(CommInfo.WindowGroupTitleFontColor);
                gpbMessage.ForeColor = Color.FromName(CommInfo.WindowGroupTitleFontColor);

                // ウィンドウグループ文字色
                lblSeikyuNengetu.ForeColor = Color.FromName(CommInfo.WindowGroupFontColor);
                Label1.ForeColor = Color.FromName(CommInfo.WindowGroupFontColor);
                Label2.ForeColor = Color.FromName(CommInfo.WindowGroupFontColor);
                lblSeikyuNen.ForeColor = Color.FromName(CommInfo.WindowGroupFontColor);
                lblSeikyuTuki.ForeColor = Color.FromName(CommInfo.WindowGroupFontColor);
                Label10.ForeColor = Color.FromName(CommInfo.WindowGroupFontColor);
                lblJyukyuSikakuBango.ForeColor = Color.FromName(CommInfo.WindowGroupFontColor);
                Label3.ForeColor = Color.FromName(CommInfo.WindowGroupFontColor);

                // テーブル列色
                dgvKekka.ColumnHeadersDefaultCellStyle.BackColor = Color.FromName(CommInfo.TableColumnColor);
                // The designer turns off EnableHeadersVisualStyles, which lets these header colors
                // take effect.
                dgvKekka.ColumnHeadersDefaultCellStyle.ForeColor = Color.FromName(CommInfo.TableHeaderFontColor);
                dgvKekka.DefaultCellStyle.ForeColor = Color.FromName(CommInfo.TableFontColor);
                dgvKekka.BackgroundColor = Color.FromName(CommInfo.TableRowColor);
            }
        }

    }
}
