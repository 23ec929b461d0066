/*
 * Runs the main menu of a claim-data application. On load it stops when another holder already
 * owns a named mutex, applies the configured colour scheme, writes start-up log entries, loads the
 * medical-institution details and fills the era, year and month pickers for the claim month. The
 * new-entry, search, file and institution buttons each call setSeikyuNengappi before opening their
 * dialog modally; that call turns the picked era, year and month into a Western year-month and
 * stores it in the shared CommInfo. If the institution file is missing, the data buttons and
 * pickers stay disabled until the institution dialog returns OK. Most handlers report an
 * unexpected exception through WelSystemException and then end the whole application.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace TORLARA
{
    public partial class frmMenu : Publics.Share.Util.CommonForm
	{
		/// <summary>
		/// Load is hooked here, before InitializeComponent runs. The designer's control properties
		/// then wire the button, combo box and link handlers as each control is assigned.
		/// </summary>
		public frmMenu()
			: base()
		{
			Load += frmMenu_Load;
			logs = new Publics.Share.Util.LogComposer();
			commErr = new Publics.Share.Util.CommErr();
			SYSTEM_ERR_MESSAGE = "システムエラーが発生しました。";

			//この呼び出しは Windows フォーム デザイナで必要です。
			InitializeComponent();
		}

		/// <summary>
		/// Shared logger. Its FuncId is set at the start of frmMenu_Load, before the first MsgLog
		/// call.
		/// </summary>
		private Publics.Share.Util.LogComposer logs;
		/// <summary>
		/// Form-wide error helper used by the mutex check, setSeikyuNengappi and setIryokikanInfo.
		/// Load and the institution handler each create a separate local instance, used only to
		/// clear rtbMessage.
		/// </summary>
		private Publics.Share.Util.CommErr commErr;
		/// <summary>
		/// Named mutex taken in frmMenu_Load. This field keeps the reference for as long as the
		/// form lives.
		/// </summary>
		private Mutex objmutex;
		/// <summary>
		/// Set in the constructor and passed as the message parameter of every MWMA9999E system
		/// error.
		/// </summary>
		private string SYSTEM_ERR_MESSAGE;

		#region frmMenu.cs
		
		/// <summary>
		/// The order of steps matters here. DefualtColorEdit must run before WindowColorEdit,
		/// because the latter paints from the CommInfo colours the former fills. The institution
		/// file is checked twice, because the dialog shown after the first check may create it.
		/// </summary>
		private void frmMenu_Load(object sender, EventArgs e)
		{
			// すでに起動していたら終了
			objmutex = new Mutex(false, "birth");
			// WaitOne with a zero timeout returns false at once when another holder owns the mutex
			// named "birth", and the form then warns and closes. This return sits before the try,
			// so the end-of-screen entry in the finally block is not logged on this path.
			if (objmutex.WaitOne(0, false) == false) {
				Publics.Share.Util.CommErr.err_object errobj = commErr.setErrorObject("MWMA0005W", new Publics.Share.Util.FormatCheckMod.err_check_object(), null);
				commErr.alertErrorMsg(errobj, null);
				this.Close();
				return;
			}

			// From here on, an exception is reported and the application is ended. On the normal
			// path the finally block logs MWMA0004I with the form title.
			try {
				// 起動時
				Console.WriteLine(Assembly.GetExecutingAssembly().ImageRuntimeVersion);

				//色の初期値取得
				DefualtColorEdit();

				//各コントロールの色
				WindowColorEdit();

				// Runs before any message below is logged or shown.
				Publics.Share.Util.Message.GetMsgInf();

				//ログ出力制御
				logs.FuncId = "WMA010";
				//画面起動メッセージ
				String[] replacements = null;
				// The start-up log entry carries one string that joins the OS version, the .NET
				// Framework version and the runtime version with no separator.
				String os = Publics.Share.Util.Common.getOSVersion() + Publics.Share.Util.Common.getNetFrameWorkVersion() + Environment.Version.ToString();
				logs.MsgLog("MWMA0001I", replacements, os);
				//画面起動メッセージ(処理開始メッセージ)
				replacements = new String[] { this.Text };
				logs.MsgLog("MWMA0003I", replacements, "");

				// The code master properties are loaded before setIryokikanInfo runs, which
				// resolves the prefecture and category names through getCodeName.
				Publics.Share.Util.Common.setPropertiesDataAll("CodeMaster.properties");

				//エラー　メッセージクラスの初期化
				Publics.Share.Util.CommErr commErr = new Publics.Share.Util.CommErr();
				// This local CommErr is separate from the field and is only used to clear the
				// message area.
				commErr.resetErrorMsg(this.rtbMessage);

				//医療機関等情報ファイルが存在しない場合は、医療機関等情報入力を表示する
				if (Publics.Share.Util.Common.CheckFileExist(Publics.Share.WM.Util.CommWMInfo.MedicalInfoDirectory + "\\" + Publics.Share.WM.Util.CommWMInfo.MedicalInfoFileID) == false) {
					// First check: when the institution file is missing, the user is told, and the
					// institution dialog opens modally so the file can be created before the menu
					// is usable.
					Publics.Share.Util.CommErr.err_object commobj = commErr.setErrorObject("MWMA0010I", new Publics.Share.Util.FormatCheckMod.err_check_object(), null);
					commErr.alertErrorMsg(commobj, null);

					//画面の遷移 医療機関等情報入力へ
					frmMedicalInfo frmMedicalInfo = new frmMedicalInfo();
					frmMedicalInfo.ShowDialog();
				}

				// Second check, after the dialog. If the file now exists, its values are read. If
				// it is still missing, the claim-data controls are disabled and MWMA0010I is
				// written into rtbMessage instead of a pop-up. btnMedicalInfo and btnFinish stay
				// enabled, so the user can still enter the details or quit.
				if (Publics.Share.Util.Common.CheckFileExist(Publics.Share.WM.Util.CommWMInfo.MedicalInfoDirectory + "\\" + Publics.Share.WM.Util.CommWMInfo.MedicalInfoFileID) == true) {
					setIryokikanInfo();
				} else {
					//機能ボタン使用不可
					setEnabledFlg(false);
					Publics.Share.Util.CommErr.err_object commobj = commErr.setErrorObject("MWMA0010I", new Publics.Share.Util.FormatCheckMod.err_check_object(), null);
					commErr.setErrorMsg(commobj, this.rtbMessage, false);
				}

				//請求年月のセット
				Publics.Share.Util.Common.nengappi_status gengou = new Publics.Share.Util.Common.nengappi_status();
				//「元号」コンボボックスコントロールに元号を表示
				Publics.Share.Util.Common.setComboBoxKijyunGengoData(this.cmbSeikyuGengo, false);
				// Mono's ComboBox raises no TextChanged when the fill sets DisplayMember: the era handler
				// is called as .NET's event would call it.
				cmbSeikyuGen_TextChanged(this.cmbSeikyuGengo, EventArgs.Empty);
				// The era and year are read only after the era handler has filled the year list,
				// so the month list below is built from the values now selected.
				gengou.gengo = Conversions.ToString(cmbSeikyuGengo.SelectedValue);
				gengou.year = Conversions.ToString(cmbSeikyuNen.SelectedValue);
				// Load passes the string form of true to the month helper, while
				// cmbSeikyuNen_TextChanged passes the string form of false.
				Publics.Share.Util.Common.setComboBoxKijyunMonthData(this.cmbSeikyuTuki, gengou, Conversions.ToString(true));

				//問い合わせ先情報
				string strToiawase = Publics.Share.Util.CommInfo.MsgPropertyDirectory + "\\" + Publics.Share.WM.Util.CommWMInfo.ToiawaseInfoFileID;
				// If the contact file is absent, the designer's built-in contact text stays.
				// Otherwise the whole file, read with the shared encoding, replaces it.
				if (Publics.Share.Util.Common.CheckFileExist(strToiawase)) {
					var sr = new StreamReader(strToiawase, Publics.Share.Util.Common.ENCODING);
					//全体を読み込む
					this.txtToiawase.Text = sr.ReadToEnd();
					sr.Close();
				}

			} catch (IOException ex) {
				// An IOException is reported through the single-argument WelSystemException, and
				// then the form is disposed and the application ended. This includes the one
				// setIryokikanInfo throws when the institution file cannot be read.
				ProjectData.SetProjectError(ex);
				IOException ee = ex;
				//部品「WEL1」の汎用ライブラリを利用したシステムエラーメッセージ出力

				//終了処理
				new Publics.Share.Util.WelSystemException(ee);
				this.Dispose(false);
				ProjectData.EndApp();
				ProjectData.ClearProjectError();
			} catch (Exception ex) {
				// Any other failure is reported as MWMA9999E with the full exception text,
				// including an institution line with too few fields.
				ProjectData.SetProjectError(ex);
				Exception ee = ex;
				//部品「WEL1」の汎用ライブラリを利用したシステムエラーメッセージ出力
				String[] messagePrm = { this.SYSTEM_ERR_MESSAGE };
				//終了処理
				new Publics.Share.Util.WelSystemException("MWMA9999E", new Exception(ee.ToString()), messagePrm);
				this.Dispose(false);
				ProjectData.EndApp();
				ProjectData.ClearProjectError();
			} finally {
				//ログ出力制御
				//画面起動メッセージ(処理終了メッセージ)
				String[] replacements = { this.Text };
				logs.MsgLog("MWMA0004I", replacements, "");
			}
		}
		
		#endregion
		
		#region メニューボタン押下時

		/// <summary>
		/// This handler checks the claim month before logging, unlike the other menu handlers, so
		/// nothing is logged when no month is selected.
		/// </summary>
		private void cmdEntryData_Click(object sender, EventArgs e)
		{
			try {
				// setSeikyuNengappi returns a boxed bool. False means it has already shown
				// MWMA0236E, and the edit screen is not opened.
				if (Conversions.ToBoolean(this.setSeikyuNengappi())) {
					//ログ出力制御(処理開始メッセージ)
					String[] replacements = { logs.getMsgLogBtnName(this.Text, this.btnNewEntry.Text), TORLARA.My.MyProject.Forms.frmEditData.Text };
					// The second replacement is the target screen's title, taken from the
					// project's default frmEditData instance.
					logs.MsgLog("MWMA0005I", replacements, "");

					frmEditData frmEditData = new frmEditData();
					//新規登録
					frmEditData.EditData_FormType = 0;
					// The form type is set before ShowDialog, and the menu stays blocked until the
					// edit screen closes.
					frmEditData.ShowDialog();
				}
			} catch (Exception ex) {
				ProjectData.SetProjectError(ex);
				Exception ee = ex;
				String[] messagePrm = { this.SYSTEM_ERR_MESSAGE };
				//終了処理
				new Publics.Share.Util.WelSystemException("MWMA9999E", new Exception(ee.ToString()), messagePrm);
				this.Dispose(false);
				ProjectData.EndApp();
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Logs the transition first, then opens the search screen modally only when
		/// setSeikyuNengappi accepts the selected claim month.
		/// </summary>
		private void cmdEditData_Click(object sender, EventArgs e)
		{
			try {
				//ログ出力制御(処理開始メッセージ)
				String[] replacements = { logs.getMsgLogBtnName(this.Text, this.btnSearch.Text), TORLARA.My.MyProject.Forms.frmSearchData.Text };
				logs.MsgLog("MWMA0005I", replacements, "");

				if (Conversions.ToBoolean(setSeikyuNengappi())) {
					frmSearchData frmSearchData = new frmSearchData();
					frmSearchData.ShowDialog();
				}
			} catch (Exception ex) {
				ProjectData.SetProjectError(ex);
				Exception ee = ex;
				String[] messagePrm = { this.SYSTEM_ERR_MESSAGE };
				//終了処理
				new Publics.Share.Util.WelSystemException("MWMA9999E", new Exception(ee.ToString()), messagePrm);
				this.Dispose(false);
				ProjectData.EndApp();
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Same pattern as cmdEditData_Click: log, check the claim month, then open frmMakeFile
		/// modally.
		/// </summary>
		private void cmdMakeFile_Click(object sender, EventArgs e)
		{
			try {
				//ログ出力制御(処理開始メッセージ)
				String[] replacements = { logs.getMsgLogBtnName(this.Text, this.btnMakeFile.Text), TORLARA.My.MyProject.Forms.frmMakeFile.Text };
				logs.MsgLog("MWMA0005I", replacements, "");

				if (Conversions.ToBoolean(setSeikyuNengappi())) {
					frmMakeFile frmMakeFile = new frmMakeFile();
					frmMakeFile.ShowDialog();
				}
			} catch (Exception ex) {
				ProjectData.SetProjectError(ex);
				Exception ee = ex;
				String[] messagePrm = { this.SYSTEM_ERR_MESSAGE };
				//終了処理
				new Publics.Share.Util.WelSystemException("MWMA9999E", new Exception(ee.ToString()), messagePrm);
				this.Dispose(false);
				ProjectData.EndApp();
				ProjectData.ClearProjectError();
			}
		}
		#endregion

		/// <summary>
		/// Even this dialog needs a valid claim month. Only an OK result re-reads the institution
		/// file, re-enables the controls Load may have disabled and clears the message area. Any
		/// other result leaves the menu as it was.
		/// </summary>
		private void cmdMedicalInfo_Click_1(object sender, EventArgs e)
		{
			try {
				//ログ出力制御(処理開始メッセージ)
				String[] replacements = { logs.getMsgLogBtnName(this.Text, this.btnMedicalInfo.Text), TORLARA.My.MyProject.Forms.frmMedicalInfo.Text };
				logs.MsgLog("MWMA0005I", replacements, "");

				//「医療機関等情報設定」ボタンを選択した場合
				//システムファイルの請求年月が設定されていること
				if (Conversions.ToBoolean(setSeikyuNengappi())) {
					frmMedicalInfo frmMedicalInfo = new frmMedicalInfo();
					if (frmMedicalInfo.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
						setIryokikanInfo();
						this.setEnabledFlg(true);

						//エラー　メッセージクラスの初期化
						Publics.Share.Util.CommErr commErr = new Publics.Share.Util.CommErr();
						commErr.resetErrorMsg(this.rtbMessage);
					}
				}
			} catch (IOException ex) {
				// The IOException thrown by setIryokikanInfo lands here and ends the application,
				// as it does in Load.
				ProjectData.SetProjectError(ex);
				IOException ee = ex;
				//部品「WEL1」の汎用ライブラリを利用したシステムエラーメッセージ出力

				//終了処理
				new Publics.Share.Util.WelSystemException(ee);

				this.Dispose(false);
				ProjectData.EndApp();
				ProjectData.ClearProjectError();
			} catch (Exception ex) {
				ProjectData.SetProjectError(ex);
				Exception ee = ex;
				//部品「WEL1」の汎用ライブラリを利用したシステムエラーメッセージ出力
				String[] messagePrm = { this.SYSTEM_ERR_MESSAGE };
				//終了処理
				new Publics.Share.Util.WelSystemException("MWMA9999E", new Exception(ee.ToString()), messagePrm);
				this.Dispose(false);
				ProjectData.EndApp();
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Logs the screen-end entry and then the application-end entry, before closing and
		/// disposing the form.
		/// </summary>
		private void btnFinish_Click(object sender, EventArgs e)
		{
			try {
				//ログ出力制御
				//画面起動メッセージ
				String[] replacements = { this.Text };
				logs.MsgLog("MWMA0004I", replacements, "");
				//画面起動メッセージ(処理終了メッセージ)
				replacements = null;
				logs.MsgLog("MWMA0002I", replacements, "");

				this.Close();
				this.Dispose();
			} catch (Exception ex) {
				ProjectData.SetProjectError(ex);
				Exception ee = ex;
				//部品「WEL1」の汎用ライブラリを利用したシステムエラーメッセージ出力
				String[] messagePrm = { this.SYSTEM_ERR_MESSAGE };
				//終了処理
				new Publics.Share.Util.WelSystemException("MWMA9999E", new Exception(ee.ToString()), messagePrm);
				this.Dispose(false);
				ProjectData.EndApp();
				ProjectData.ClearProjectError();
			}
		}

		#region 元号、年、月 コンボボックス変更時

		/// <summary>
		/// Refills the year list whenever the era text changes. The DataRowView comparison skips
		/// the case where SelectedValue still returns a whole bound row instead of its value, as
		/// can happen while a bound list is being set up. A null SelectedValue throws at ToString,
		/// and a non-numeric era throws at ToInteger; both reach the catch and end the application.
		/// </summary>
		private void cmbSeikyuGen_TextChanged(object sender, EventArgs e)
		{
			try {
				//年を設定
				if (Operators.CompareString(this.cmbSeikyuGengo.SelectedValue.ToString(), (typeof(DataRowView)).ToString(), false) != 0) {
					Publics.Share.Util.Common.nengappi_status gengou = new Publics.Share.Util.Common.nengappi_status();
					gengou.gengo = Conversions.ToString(this.cmbSeikyuGengo.SelectedValue);
					Publics.Share.Util.Common.setComboBoxKijyunNenData(this.cmbSeikyuNen, Conversions.ToInteger(gengou.gengo));
				}
			} catch (Exception ex) {
				ProjectData.SetProjectError(ex);
				Exception ee = ex;
				//部品「WEL1」の汎用ライブラリを利用したシステムエラーメッセージ出力
				String[] messagePrm = { this.SYSTEM_ERR_MESSAGE };
				new Publics.Share.Util.WelSystemException("MWMA9999E", new Exception(ee.ToString()), messagePrm);
				this.Dispose(false);
				ProjectData.EndApp();
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Refills the month list from the current era and year whenever the year text changes,
		/// with the same DataRowView guard as the era handler.
		/// </summary>
		private void cmbSeikyuNen_TextChanged(object sender, EventArgs e)
		{
			try {
				//月を設定
				if (Operators.CompareString(this.cmbSeikyuNen.SelectedValue.ToString(), (typeof(DataRowView)).ToString(), false) != 0) {
					Publics.Share.Util.Common.nengappi_status gengou = new Publics.Share.Util.Common.nengappi_status();
					gengou.gengo = Conversions.ToString(this.cmbSeikyuGengo.SelectedValue);
					gengou.year = Conversions.ToString(this.cmbSeikyuNen.SelectedValue);
					Publics.Share.Util.Common.setComboBoxKijyunMonthData(this.cmbSeikyuTuki, gengou, Conversions.ToString(false));
				}
			} catch (Exception ex) {
				ProjectData.SetProjectError(ex);
				Exception ee = ex;
				//部品「WEL1」の汎用ライブラリを利用したシステムエラーメッセージ出力
				String[] messagePrm = { this.SYSTEM_ERR_MESSAGE };
				new Publics.Share.Util.WelSystemException("MWMA9999E", new Exception(ee.ToString()), messagePrm);
				this.Dispose(false);
				ProjectData.EndApp();
				ProjectData.ClearProjectError();
			}
		}
		#endregion
		#region 処理

		private void setIryokikanInfo()
		{
			//ログ出力制御(処理開始メッセージ)
			String strMyFncName;
			strMyFncName = "医療機関等基本情報取得処理";
			String[] replacementsD = { strMyFncName };
			logs.DebugMsgLog("MWMA0001D", replacementsD, "");

			//例外発生処理
			try {
				//医療機関等情報ファイルを読み込む
				String filepath = Publics.Share.WM.Util.CommWMInfo.MedicalInfoDirectory + "\\" + Publics.Share.WM.Util.CommWMInfo.MedicalInfoFileID;
				var sr = new StreamReader(filepath, Publics.Share.Util.Common.ENCODING);
				while (sr.EndOfStream == false) {
					//１行の取得
					var buff = sr.ReadLine();

					if (!Publics.Share.Util.Common.isEmpty(buff) && buff.StartsWith("'") == false) {
						//カンマで区切って配列に格納
						var fields = buff.Split(',');
						//医療機関等情報をCommWMInfoへ格納
						Publics.Share.WM.Util.CommWMInfo.TodofukenCd = fields[0];
						Publics.Share.WM.Util.CommWMInfo.TodofukenName = Publics.Share.Util.Common.getCodeName("CWBA000", Publics.Share.WM.Util.CommWMInfo.TodofukenCd);
						Publics.Share.WM.Util.CommWMInfo.IryoKikanCd = fields[1];
						Publics.Share.WM.Util.CommWMInfo.IryoKikanName = fields[4];
						Publics.Share.WM.Util.CommWMInfo.KabetsuCd = fields[2];
						Publics.Share.WM.Util.CommWMInfo.KabetsuName = Publics.Share.Util.Common.getCodeName("CWBA002", Publics.Share.WM.Util.CommWMInfo.KabetsuCd);
						Publics.Share.WM.Util.CommWMInfo.BunbenKikanNo = fields[3];
					}
				}

				sr.Close();

			} catch (IOException ex) {
				ProjectData.SetProjectError(ex);
				//医療機関等情報ファイル
				String[] messagePrm = { "医療機関等基本情報ファイル" };
				// An IOException while opening or reading the file is replaced by a new one
				// carrying the MWMA0100E message text. The end debug entry below is logged only
				// when reading succeeds.
				throw new IOException(commErr.setErrorMessage("MWMA0100E", "", messagePrm).errMessage); // 医療機関等基本情報ファイルが存在しません
			}

			//ログ出力制御(処理終了メッセージ)
			replacementsD[0] = strMyFncName;
			logs.DebugMsgLog("MWMA0002D", replacementsD, "");
		}

		//請求年月制御
		private object setSeikyuNengappi()
		{
			// Clears rtbMessage first, so an error left by an earlier click does not stay visible.
			// Returns a boxed bool: false after showing MWMA0236E when no month is selected, and
			// true after storing the Western year-month in CommInfo.SeikyuNenGetu.
			object ret;
			//日付文字列作成
			Publics.Share.Util.Common.nengappi_status gengou = new Publics.Share.Util.Common.nengappi_status();

			//エラーメッセージの表示行を削除
			this.rtbMessage.Lines = new string[0];

			gengou.gengo = Conversions.ToString(this.cmbSeikyuGengo.SelectedValue);
			gengou.year = Conversions.ToString(this.cmbSeikyuNen.SelectedValue);
			gengou.month = Conversions.ToString(this.cmbSeikyuTuki.SelectedValue);
			// VB string comparison treats null as equal to the empty string, so a month combo box
			// with no selection takes the error branch.
			if (Operators.CompareString(gengou.month, "", false) == 0) {
				//エラーメッセージ表示
				Publics.Share.Util.CommErr.err_object commobj = commErr.setErrorObject("MWMA0236E", new Publics.Share.Util.FormatCheckMod.err_check_object(), null);
				commErr.setErrorMsg(commobj, this.rtbMessage, false);
				ret = false;
				return ret;
			} else {
				//請求年月を西暦で取得する
				Publics.Share.Util.CommInfo.SeikyuNenGetu = Publics.Share.Util.Common.GetSeireki_YM(gengou);
				ret = true;
				return ret;
			}
		}
		#endregion
		#region その他

		/// <summary>
		/// Toggles only the three claim-month pickers and the three data buttons. The institution
		/// and finish buttons are left as they are.
		/// </summary>
		private void setEnabledFlg(bool EnabledFlg)
		{
			//使用可能－使用不可切替
			this.cmbSeikyuGengo.Enabled = EnabledFlg;
			this.cmbSeikyuNen.Enabled = EnabledFlg;
			this.cmbSeikyuTuki.Enabled = EnabledFlg;
			this.btnMakeFile.Enabled = EnabledFlg;
			this.btnNewEntry.Enabled = EnabledFlg;
			this.btnSearch.Enabled = EnabledFlg;

		}

		private void txtToiawase_LinkClicked(object sender, LinkClickedEventArgs e)
		{
			// Hands the clicked link text to the shell, so a link in the contact text opens in its
			// default handler.
			Process.Start(e.LinkText);
		}

		//色の初期値設定
		private void DefualtColorEdit()
		{
			//カラーバージョン
			String strColorVersion = Publics.Share.WM.Util.CommWMInfo.ColorVersion;

			//1:カラバリ１
			if ("1".Equals(strColorVersion)) {
				// Version "1" copies the _Main palette and version "2" the _Sub palette into
				// CommInfo. For any other value, including "0", CommInfo keeps the colours it
				// already held.
				Publics.Share.Util.CommInfo.WindowBaseColor = Publics.Share.WM.Util.CommWMInfo.WindowBaseColor_Main;
				Publics.Share.Util.CommInfo.WindowGroupTitleFontColor = Publics.Share.WM.Util.CommWMInfo.WindowGroupTitleFontColor_Main;
				Publics.Share.Util.CommInfo.WindowGroupFontColor = Publics.Share.WM.Util.CommWMInfo.WindowGroupFontColor_Main;
				Publics.Share.Util.CommInfo.ButtonFontColor = Publics.Share.WM.Util.CommWMInfo.ButtonFontColor_Main;
				Publics.Share.Util.CommInfo.ButtonBackColor = Publics.Share.WM.Util.CommWMInfo.ButtonBackColor_Main;
				Publics.Share.Util.CommInfo.TableColumnColor = Publics.Share.WM.Util.CommWMInfo.TableColumnColor_Main;
				Publics.Share.Util.CommInfo.TableHeaderFontColor = Publics.Share.WM.Util.CommWMInfo.TableHeaderFontColor_Main;
				Publics.Share.Util.CommInfo.TableRowColor = Publics.Share.WM.Util.CommWMInfo.TableRowColor_Main;
				Publics.Share.Util.CommInfo.TableFontColor = Publics.Share.WM.Util.CommWMInfo.TableFontColor_Main;
				
			//2:カラバリ２
			} else if ("2".Equals(strColorVersion)) {
				Publics.Share.Util.CommInfo.WindowBaseColor = Publics.Share.WM.Util.CommWMInfo.WindowBaseColor_Sub;
				Publics.Share.Util.CommInfo.WindowGroupTitleFontColor = Publics.Share.WM.Util.CommWMInfo.WindowGroupTitleFontColor_Sub;
				Publics.Share.Util.CommInfo.WindowGroupFontColor = Publics.Share.WM.Util.CommWMInfo.WindowGroupFontColor_Sub;
				Publics.Share.Util.CommInfo.ButtonFontColor = Publics.Share.WM.Util.CommWMInfo.ButtonFontColor_Sub;
				Publics.Share.Util.CommInfo.ButtonBackColor = Publics.Share.WM.Util.CommWMInfo.ButtonBackColor_Sub;
				Publics.Share.Util.CommInfo.TableColumnColor = Publics.Share.WM.Util.CommWMInfo.TableColumnColor_Sub;
				Publics.Share.Util.CommInfo.TableHeaderFontColor = Publics.Share.WM.Util.CommWMInfo.TableHeaderFontColor_Sub;
				Publics.Share.Util.CommInfo.TableRowColor = Publics.Share.WM.Util.CommWMInfo.TableRowColor_Sub;
				Publics.Share.Util.CommInfo.TableFontColor = Publics.Share.WM.Util.CommWMInfo.TableFontColor_Sub;
			}
		}

		/// <summary>
		/// Paints each control from the CommInfo colour names through Color.FromName. Version "0"
		/// leaves the designer colours untouched. Any version other than "0", "1" or "2" still
		/// paints, using whatever CommInfo held before DefualtColorEdit ran.
		/// </summary>
		private void WindowColorEdit()
		{
			//カラバリ0：なし の場合は処理無し
			if ("0".Equals(Publics.Share.WM.Util.CommWMInfo.ColorVersion) == false) {
				//フォーム部の色設定
				this.BackColor = Color.FromName(Publics.Share.Util.CommInfo.WindowBaseColor);
				//各グループ部の色設定
				this.GroupBox1.BackColor = Color.FromName(Publics.Share.Util.CommInfo.WindowBaseColor);
				this.GroupBox2.BackColor = Color.FromName(Publics.Share.Util.CommInfo.WindowBaseColor);
				this.GroupBox3.BackColor = Color.FromName(Publics.Share.Util.CommInfo.WindowBaseColor);
				this.txtToiawase.BackColor = Color.FromName(Publics.Share.Util.CommInfo.WindowBaseColor);
				this.gpbMessage.BackColor = Color.FromName(Publics.Share.Util.CommInfo.WindowBaseColor);
				this.rtbMessage.BackColor = Color.FromName(Publics.Share.Util.CommInfo.WindowBaseColor);
				// The status bar takes the base colour through its own BackGroundColor property.
				this.UserStatusBar1.BackGroundColor = Color.FromName(Publics.Share.Util.CommInfo.WindowBaseColor);
				
				//ボタン色
				this.btnNewEntry.ForeColor = Color.FromName(Publics.Share.Util.CommInfo.ButtonFontColor);
				this.btnSearch.ForeColor = Color.FromName(Publics.Share.Util.CommInfo.ButtonFontColor);
				this.btnMakeFile.ForeColor = Color.FromName(Publics.Share.Util.CommInfo.ButtonFontColor);
				this.btnMedicalInfo.ForeColor = Color.FromName(Publics.Share.Util.CommInfo.ButtonFontColor);
				this.btnFinish.ForeColor = Color.FromName(Publics.Share.Util.CommInfo.ButtonFontColor);

				//ボタン色
				this.btnNewEntry.BackColor = Color.FromName(Publics.Share.Util.CommInfo.ButtonBackColor);
				this.btnSearch.BackColor = Color.FromName(Publics.Share.Util.CommInfo.ButtonBackColor);
				this.btnMakeFile.BackColor = Color.FromName(Publics.Share.Util.CommInfo.ButtonBackColor);
				this.btnMedicalInfo.BackColor = Color.FromName(Publics.Share.Util.CommInfo.ButtonBackColor);
				this.btnFinish.BackColor = Color.FromName(Publics.Share.Util.CommInfo.ButtonBackColor);

				//グループタイトル色
				this.GroupBox1.ForeColor = Color.FromName(Publics.Share.Util.CommInfo.WindowGroupTitleFontColor);
				this.GroupBox2.ForeColor = Color.FromName(Publics.Share.Util.CommInfo.WindowGroupTitleFontColor);
				this.GroupBox3.ForeColor = Color.FromName(Publics.Share.Util.CommInfo.WindowGroupTitleFontColor);
				this.gpbMessage.ForeColor = Color.FromName(Publics.Share.Util.CommInfo.WindowGroupTitleFontColor);
				
				//ラベル色
				this.lblSeikyuNen.ForeColor = Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				this.lblSeikyuNenGetu.ForeColor = Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				this.lblSeikyuTuki.ForeColor = Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				// The read-only contact text uses the same group font colour as the claim-month
				// labels above.
				this.txtToiawase.ForeColor = Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				
			}
		}
		#endregion
	}
}
