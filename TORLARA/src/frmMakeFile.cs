/*
 * Sums one submission target's claim data and writes it out as a record file in a folder the user
 * picks. On load, and whenever the target combo changes, SummaryAction reads the source file from
 * WMCommon.getRezeptFilePath and keeps only the rows whose first field matches the selected
 * target. Through getGoukei it then builds seikyuFileOutputDataList: a control record, a count
 * record, one detail record per kept row and a closing record. The totals fill the labels, the
 * file name and folder follow the target, and dataCntCheck turns saving on or off. The save button
 * writes that list as it stands, so it must start empty before each summary; the event handlers
 * show caught exceptions in the message box.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Publics.Share.Util;
using Publics.Share.WM.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
namespace TORLARA
{
	/// <summary>
	/// A single-window form whose controls are wired to their handlers through the property setters
	/// below, so the handlers only work once InitializeComponent has assigned the controls.
	/// </summary>
	[DesignerGenerated()]
	public class frmMakeFile : CommonForm
	{
		private System.ComponentModel.IContainer components;
		[AccessedThroughProperty("lblKabetsu")]
		private Label _lblKabetsu;
		[AccessedThroughProperty("Label20")]
		private Label _Label20;
		[AccessedThroughProperty("lblKikanName")]
		private Label _lblKikanName;
		[AccessedThroughProperty("lblKikanCD")]
		private Label _lblKikanCD;
		[AccessedThroughProperty("lblKikan")]
		private Label _lblKikan;
		[AccessedThroughProperty("lblSeikyuNengetsu")]
		private Label _lblSeikyuNengetsu;
		[AccessedThroughProperty("Label4")]
		private Label _Label4;
		[AccessedThroughProperty("Label2")]
		private Label _Label2;
		[AccessedThroughProperty("UserStatusBar1")]
		private UserStatusBar _UserStatusBar1;
		[AccessedThroughProperty("btnHozon")]
		private Button _btnHozon;
		[AccessedThroughProperty("GroupBox1")]
		private GroupBox _GroupBox1;
		[AccessedThroughProperty("gpbMessage")]
		private GroupBox _gpbMessage;
		[AccessedThroughProperty("btnBack")]
		private Button _btnBack;
		[AccessedThroughProperty("rtbMessage")]
		private RichTextBox _rtbMessage;
		[AccessedThroughProperty("Label1")]
		private Label _Label1;
		[AccessedThroughProperty("txtFileName")]
		private TextBox _txtFileName;
		[AccessedThroughProperty("Label11")]
		private Label _Label11;
		[AccessedThroughProperty("groupBox2")]
		private GroupBox _groupBox2;
		[AccessedThroughProperty("lblDairiUketoriTotal")]
		private Label _lblDairiUketoriTotal;
		[AccessedThroughProperty("Label10")]
		private Label _Label10;
		[AccessedThroughProperty("lblSyusanSu")]
		private Label _lblSyusanSu;
		[AccessedThroughProperty("Label12")]
		private Label _Label12;
		[AccessedThroughProperty("lblKensu")]
		private Label _lblKensu;
		[AccessedThroughProperty("Label14")]
		private Label _Label14;
		[AccessedThroughProperty("btnFolder")]
		private Button _btnFolder;
		[AccessedThroughProperty("FolderDialog")]
		private FolderBrowserDialog _FolderDialog;
		[AccessedThroughProperty("txtFolderPath")]
		private TextBox _txtFolderPath;
		[AccessedThroughProperty("Label3")]
		private Label _Label3;
		[AccessedThroughProperty("Label5")]
		private Label _Label5;
		[AccessedThroughProperty("cmbTeisyutsusaki")]
		private ComboBox _cmbTeisyutsusaki;
		/// <summary>
		/// Start and end log messages go through this composer; its FuncId is set in the Load
		/// handler before the first message is logged.
		/// </summary>
		private LogComposer logs = new LogComposer();
		/// <summary>
		/// Shared error helper that the save handler, dataCntCheck and setErrInfo use to clear,
		/// mark and display errors.
		/// </summary>
		private CommErr commErr = new CommErr();
		/// <summary>
		/// Every line of the source file, replaced on each getGoukei call that finds the file.
		/// </summary>
		private System.Collections.Generic.List<string> seikyuFileInputDataList;
		/// <summary>
		/// The finished output lines in file order. getGoukei only appends and inserts, so callers
		/// must give it an empty list: the initializer does this for the first load, and the combo
		/// handler makes a new one.
		/// </summary>
		private System.Collections.Generic.List<string> seikyuFileOutputDataList = new System.Collections.Generic.List<string>();
		public frmMakeFile()
		{
			// Load is attached before InitializeComponent, so it fires after the controls already
			// exist.
			Load += frmMakeFile_Load;
			InitializeComponent();
		}
		//Form は、コンポーネント一覧に後処理を実行するために dispose をオーバーライドします。
		[DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			// base.Dispose runs in finally, so the form's own cleanup still happens if disposing
			// the component container throws.
			try {
				if (disposing && components != null) {
					components.Dispose();
				}
			} finally {
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Designer layout. The label and text box texts set here are placeholders that the Load
		/// handler and SummaryAction overwrite with real values.
		/// </summary>
		[DebuggerStepThrough()]
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMakeFile));
			lblKabetsu = new Label();
			Label20 = new Label();
			lblKikanName = new Label();
			lblKikanCD = new Label();
			lblKikan = new Label();
			lblSeikyuNengetsu = new Label();
			Label4 = new Label();
			Label2 = new Label();
			btnHozon = new Button();
			GroupBox1 = new GroupBox();
			cmbTeisyutsusaki = new ComboBox();
			Label3 = new Label();
			Label5 = new Label();
			txtFolderPath = new TextBox();
			btnFolder = new Button();
			Label1 = new Label();
			txtFileName = new TextBox();
			Label11 = new Label();
			groupBox2 = new GroupBox();
			lblDairiUketoriTotal = new Label();
			Label10 = new Label();
			lblSyusanSu = new Label();
			Label12 = new Label();
			lblKensu = new Label();
			Label14 = new Label();
			gpbMessage = new GroupBox();
			rtbMessage = new RichTextBox();
			btnBack = new Button();
			UserStatusBar1 = new UserStatusBar();
			FolderDialog = new FolderBrowserDialog();
			GroupBox1.SuspendLayout();
			groupBox2.SuspendLayout();
			gpbMessage.SuspendLayout();
			SuspendLayout();
			//
			//lblKabetsu
			//
			lblKabetsu.BorderStyle = BorderStyle.Fixed3D;
			lblKabetsu.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)128);
			lblKabetsu.Location = new System.Drawing.Point(457, 8);
			lblKabetsu.Name = "lblKabetsu";
			lblKabetsu.Size = new System.Drawing.Size(47, 18);
			lblKabetsu.TabIndex = 134;
			lblKabetsu.Text = "医科";
			lblKabetsu.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			//Label20
			//
			Label20.AutoSize = true;
			Label20.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)128);
			Label20.ForeColor = System.Drawing.SystemColors.ControlText;
			Label20.Location = new System.Drawing.Point(412, 11);
			Label20.Name = "Label20";
			Label20.Size = new System.Drawing.Size(49, 13);
			Label20.TabIndex = 133;
			Label20.Text = "科別：";
			//
			//lblKikanName
			//
			lblKikanName.BorderStyle = BorderStyle.Fixed3D;
			lblKikanName.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)128);
			lblKikanName.Location = new System.Drawing.Point(663, 8);
			lblKikanName.Name = "lblKikanName";
			lblKikanName.Size = new System.Drawing.Size(341, 18);
			lblKikanName.TabIndex = 132;
			lblKikanName.Text = "零一二三四五六七八九零一二三四五六七八九零一二三四五六七八九零一二三四五六七八九";
			lblKikanName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			//lblKikanCD
			//
			lblKikanCD.BorderStyle = BorderStyle.Fixed3D;
			lblKikanCD.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)128);
			lblKikanCD.Location = new System.Drawing.Point(599, 8);
			lblKikanCD.Name = "lblKikanCD";
			lblKikanCD.Size = new System.Drawing.Size(58, 18);
			lblKikanCD.TabIndex = 131;
			lblKikanCD.Text = "0123456";
			lblKikanCD.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			//lblKikan
			//
			lblKikan.AutoSize = true;
			lblKikan.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)128);
			lblKikan.ForeColor = System.Drawing.SystemColors.ControlText;
			lblKikan.Location = new System.Drawing.Point(510, 11);
			lblKikan.Name = "lblKikan";
			lblKikan.Size = new System.Drawing.Size(91, 13);
			lblKikan.TabIndex = 130;
			lblKikan.Text = "医療機関等：";
			//
			//lblSeikyuNengetsu
			//
			lblSeikyuNengetsu.AutoSize = true;
			lblSeikyuNengetsu.Font = new System.Drawing.Font("ＭＳ ゴシック", 14.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)128);
			lblSeikyuNengetsu.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			lblSeikyuNengetsu.Location = new System.Drawing.Point(40, 35);
			lblSeikyuNengetsu.Name = "lblSeikyuNengetsu";
			lblSeikyuNengetsu.Size = new System.Drawing.Size(219, 19);
			lblSeikyuNengetsu.TabIndex = 124;
			lblSeikyuNengetsu.Text = "平成\u3000２１年\u3000９月分";
			//
			//Label4
			//
			Label4.AutoSize = true;
			Label4.Font = new System.Drawing.Font("ＭＳ ゴシック", 14.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)128);
			Label4.ForeColor = System.Drawing.SystemColors.ControlText;
			Label4.Location = new System.Drawing.Point(253, 35);
			Label4.Name = "Label4";
			Label4.Size = new System.Drawing.Size(489, 19);
			Label4.TabIndex = 124;
			Label4.Text = "の請求データファイルを指定フォルダに作成します。";
			//
			//Label2
			//
			Label2.AutoSize = true;
			Label2.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 14.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)128);
			Label2.ForeColor = System.Drawing.SystemColors.ControlText;
			Label2.Location = new System.Drawing.Point(51, 244);
			Label2.Name = "Label2";
			Label2.Size = new System.Drawing.Size(226, 19);
			Label2.TabIndex = 124;
			Label2.Text = "保存先を指定してください。";
			//
			//btnHozon
			//
			btnHozon.BackColor = System.Drawing.Color.Transparent;
			btnHozon.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 14.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)128);
			btnHozon.Location = new System.Drawing.Point(12, 471);
			btnHozon.Name = "btnHozon";
			btnHozon.Size = new System.Drawing.Size(100, 28);
			btnHozon.TabIndex = 2;
			btnHozon.Text = "実行";
			btnHozon.UseVisualStyleBackColor = false;
			//
			//GroupBox1
			//
			GroupBox1.Controls.Add(cmbTeisyutsusaki);
			GroupBox1.Controls.Add(Label3);
			GroupBox1.Controls.Add(Label5);
			GroupBox1.Controls.Add(txtFolderPath);
			GroupBox1.Controls.Add(btnFolder);
			GroupBox1.Controls.Add(Label1);
			GroupBox1.Controls.Add(txtFileName);
			GroupBox1.Controls.Add(Label11);
			GroupBox1.Controls.Add(groupBox2);
			GroupBox1.Controls.Add(lblSeikyuNengetsu);
			GroupBox1.Controls.Add(Label4);
			GroupBox1.Controls.Add(Label2);
			GroupBox1.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 15.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)128);
			GroupBox1.ForeColor = System.Drawing.SystemColors.Highlight;
			GroupBox1.Location = new System.Drawing.Point(12, 29);
			GroupBox1.Name = "GroupBox1";
			GroupBox1.Size = new System.Drawing.Size(992, 358);
			GroupBox1.TabIndex = 1;
			GroupBox1.TabStop = false;
			GroupBox1.Text = "◆ 請求データファイル作成";
			//
			//cmbTeisyutsusaki
			//
			cmbTeisyutsusaki.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbTeisyutsusaki.Font = new System.Drawing.Font("ＭＳ ゴシック", 15.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)128);
			cmbTeisyutsusaki.FormattingEnabled = true;
			cmbTeisyutsusaki.Location = new System.Drawing.Point(165, 80);
			cmbTeisyutsusaki.Name = "cmbTeisyutsusaki";
			cmbTeisyutsusaki.Size = new System.Drawing.Size(279, 29);
			cmbTeisyutsusaki.TabIndex = 155;
			//
			//Label3
			//
			Label3.AutoSize = true;
			Label3.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 15.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)128);
			Label3.ForeColor = System.Drawing.SystemColors.ControlText;
			Label3.Location = new System.Drawing.Point(51, 83);
			Label3.Name = "Label3";
			Label3.Size = new System.Drawing.Size(95, 21);
			Label3.TabIndex = 154;
			Label3.Text = "* 提出先";
			//
			//Label5
			//
			Label5.AutoSize = true;
			Label5.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 15.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)128);
			Label5.ForeColor = System.Drawing.SystemColors.ControlText;
			Label5.Location = new System.Drawing.Point(143, 83);
			Label5.Name = "Label5";
			Label5.Size = new System.Drawing.Size(22, 21);
			Label5.TabIndex = 153;
			Label5.Text = "：";
			//
			//txtFolderPath
			//
			txtFolderPath.BackColor = System.Drawing.SystemColors.InactiveBorder;
			txtFolderPath.Font = new System.Drawing.Font("ＭＳ ゴシック", 14.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)128);
			txtFolderPath.Location = new System.Drawing.Point(291, 241);
			txtFolderPath.Name = "txtFolderPath";
			txtFolderPath.ReadOnly = true;
			txtFolderPath.Size = new System.Drawing.Size(586, 26);
			txtFolderPath.TabIndex = 152;
			txtFolderPath.TabStop = false;
			//
			//btnFolder
			//
			btnFolder.BackColor = System.Drawing.Color.Transparent;
			btnFolder.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 14.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)128);
			btnFolder.ForeColor = System.Drawing.SystemColors.ControlText;
			btnFolder.Location = new System.Drawing.Point(883, 238);
			btnFolder.Name = "btnFolder";
			btnFolder.Size = new System.Drawing.Size(64, 30);
			btnFolder.TabIndex = 151;
			btnFolder.Text = "参照";
			btnFolder.UseVisualStyleBackColor = false;
			//
			//Label1
			//
			Label1.AutoSize = true;
			Label1.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 14.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)128);
			Label1.ForeColor = System.Drawing.SystemColors.ControlText;
			Label1.Location = new System.Drawing.Point(137, 279);
			Label1.Name = "Label1";
			Label1.Size = new System.Drawing.Size(129, 19);
			Label1.TabIndex = 149;
			Label1.Text = "作成ファイル名";
			//
			//txtFileName
			//
			txtFileName.BackColor = System.Drawing.SystemColors.InactiveBorder;
			txtFileName.Font = new System.Drawing.Font("ＭＳ ゴシック", 14.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)128);
			txtFileName.Location = new System.Drawing.Point(291, 276);
			txtFileName.Name = "txtFileName";
			txtFileName.ReadOnly = true;
			txtFileName.Size = new System.Drawing.Size(223, 26);
			txtFileName.TabIndex = 148;
			txtFileName.TabStop = false;
			txtFileName.Text = "XAAAAAAA.UKE";
			//
			//Label11
			//
			Label11.AutoSize = true;
			Label11.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 14.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)128);
			Label11.ForeColor = System.Drawing.SystemColors.ControlText;
			Label11.Location = new System.Drawing.Point(263, 279);
			Label11.Name = "Label11";
			Label11.Size = new System.Drawing.Size(19, 19);
			Label11.TabIndex = 144;
			Label11.Text = "：";
			//
			//groupBox2
			//
			groupBox2.Controls.Add(lblDairiUketoriTotal);
			groupBox2.Controls.Add(Label10);
			groupBox2.Controls.Add(lblSyusanSu);
			groupBox2.Controls.Add(Label12);
			groupBox2.Controls.Add(lblKensu);
			groupBox2.Controls.Add(Label14);
			groupBox2.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)128);
			groupBox2.ForeColor = System.Drawing.SystemColors.Highlight;
			groupBox2.Location = new System.Drawing.Point(48, 128);
			groupBox2.Name = "groupBox2";
			groupBox2.Size = new System.Drawing.Size(908, 72);
			groupBox2.TabIndex = 140;
			groupBox2.TabStop = false;
			groupBox2.Text = "対象請求データ";
			//
			//lblDairiUketoriTotal
			//
			lblDairiUketoriTotal.BackColor = System.Drawing.Color.White;
			lblDairiUketoriTotal.BorderStyle = BorderStyle.Fixed3D;
			lblDairiUketoriTotal.Font = new System.Drawing.Font("ＭＳ ゴシック", 14.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)128);
			lblDairiUketoriTotal.ForeColor = System.Drawing.SystemColors.ControlText;
			lblDairiUketoriTotal.Location = new System.Drawing.Point(611, 28);
			lblDairiUketoriTotal.Name = "lblDairiUketoriTotal";
			lblDairiUketoriTotal.Size = new System.Drawing.Size(162, 25);
			lblDairiUketoriTotal.TabIndex = 133;
			lblDairiUketoriTotal.Text = "999,999,999,999";
			lblDairiUketoriTotal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			//
			//Label10
			//
			Label10.AutoSize = true;
			Label10.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 14.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)128);
			Label10.ForeColor = System.Drawing.SystemColors.ControlText;
			Label10.Location = new System.Drawing.Point(459, 31);
			Label10.Name = "Label10";
			Label10.Size = new System.Drawing.Size(152, 19);
			Label10.TabIndex = 132;
			Label10.Text = "代理受取額合計：";
			//
			//lblSyusanSu
			//
			lblSyusanSu.BackColor = System.Drawing.Color.White;
			lblSyusanSu.BorderStyle = BorderStyle.Fixed3D;
			lblSyusanSu.Font = new System.Drawing.Font("ＭＳ ゴシック", 14.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)128);
			lblSyusanSu.ForeColor = System.Drawing.SystemColors.ControlText;
			lblSyusanSu.Location = new System.Drawing.Point(340, 27);
			lblSyusanSu.Name = "lblSyusanSu";
			lblSyusanSu.Size = new System.Drawing.Size(90, 25);
			lblSyusanSu.TabIndex = 131;
			lblSyusanSu.Text = "999,999";
			lblSyusanSu.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			//
			//Label12
			//
			Label12.AutoSize = true;
			Label12.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 14.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)128);
			Label12.ForeColor = System.Drawing.SystemColors.ControlText;
			Label12.Location = new System.Drawing.Point(264, 30);
			Label12.Name = "Label12";
			Label12.Size = new System.Drawing.Size(76, 19);
			Label12.TabIndex = 130;
			Label12.Text = "出産数：";
			//
			//lblKensu
			//
			lblKensu.BackColor = System.Drawing.Color.White;
			lblKensu.BorderStyle = BorderStyle.Fixed3D;
			lblKensu.Font = new System.Drawing.Font("ＭＳ ゴシック", 14.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)128);
			lblKensu.ForeColor = System.Drawing.SystemColors.ControlText;
			lblKensu.Location = new System.Drawing.Point(145, 27);
			lblKensu.Name = "lblKensu";
			lblKensu.Size = new System.Drawing.Size(90, 25);
			lblKensu.TabIndex = 1;
			lblKensu.Text = "999,999";
			lblKensu.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			//
			//Label14
			//
			Label14.AutoSize = true;
			Label14.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 14.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)128);
			Label14.ForeColor = System.Drawing.SystemColors.ControlText;
			Label14.Location = new System.Drawing.Point(89, 30);
			Label14.Name = "Label14";
			Label14.Size = new System.Drawing.Size(57, 19);
			Label14.TabIndex = 0;
			Label14.Text = "件数：";
			//
			//gpbMessage
			//
			gpbMessage.Controls.Add(rtbMessage);
			gpbMessage.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 15.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)128);
			gpbMessage.ForeColor = System.Drawing.SystemColors.Highlight;
			gpbMessage.Location = new System.Drawing.Point(12, 505);
			gpbMessage.Name = "gpbMessage";
			gpbMessage.Size = new System.Drawing.Size(992, 203);
			gpbMessage.TabIndex = 139;
			gpbMessage.TabStop = false;
			gpbMessage.Text = "メッセージ領域";
			//
			//rtbMessage
			//
			rtbMessage.Font = new System.Drawing.Font("ＭＳ ゴシック", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)128);
			rtbMessage.ForeColor = System.Drawing.Color.Red;
			rtbMessage.Location = new System.Drawing.Point(11, 22);
			rtbMessage.Name = "rtbMessage";
			rtbMessage.ReadOnly = true;
			rtbMessage.ScrollBars = RichTextBoxScrollBars.ForcedVertical;
			rtbMessage.Size = new System.Drawing.Size(971, 175);
			rtbMessage.TabIndex = 32;
			rtbMessage.TabStop = false;
			rtbMessage.Text = "";
			//
			//btnBack
			//
			btnBack.BackColor = System.Drawing.Color.Transparent;
			btnBack.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 14.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)128);
			btnBack.Location = new System.Drawing.Point(904, 474);
			btnBack.Name = "btnBack";
			btnBack.Size = new System.Drawing.Size(100, 28);
			btnBack.TabIndex = 3;
			btnBack.Text = "戻る";
			btnBack.UseVisualStyleBackColor = false;
			//
			//UserStatusBar1
			//
			UserStatusBar1.BackGroundColor = System.Drawing.Color.Empty;
			UserStatusBar1.CurrentTime = "2010/04/19 15:32:02 ";
			UserStatusBar1.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)128);
			UserStatusBar1.FontColor = System.Drawing.Color.Empty;
			UserStatusBar1.Interval = 1000;
			UserStatusBar1.Location = new System.Drawing.Point(0, 714);
			UserStatusBar1.Name = "UserStatusBar1";
			UserStatusBar1.ShowPanels = true;
			UserStatusBar1.Size = new System.Drawing.Size(1018, 22);
			UserStatusBar1.SizingGrip = false;
			UserStatusBar1.TabIndex = 136;
			UserStatusBar1.Text = "UserStatusBar1";
			UserStatusBar1.UserId = "";
			//
			//frmMakeFile
			//
			AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(1018, 736);
			Controls.Add(gpbMessage);
			Controls.Add(GroupBox1);
			Controls.Add(btnBack);
			Controls.Add(btnHozon);
			Controls.Add(UserStatusBar1);
			Controls.Add(lblKabetsu);
			Controls.Add(Label20);
			Controls.Add(lblKikanName);
			Controls.Add(lblKikanCD);
			Controls.Add(lblKikan);
			Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			MaximizeBox = false;
			MaximumSize = new System.Drawing.Size(1024, 768);
			Name = "frmMakeFile";
			Text = "出産育児一時金請求書データ作成業務 - 請求データファイル作成";
			GroupBox1.ResumeLayout(false);
			GroupBox1.PerformLayout();
			groupBox2.ResumeLayout(false);
			groupBox2.PerformLayout();
			gpbMessage.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}

		internal virtual Label lblKabetsu {
			get { return _lblKabetsu; }
			// Synchronized makes each setter lock the form instance while it runs; the plain
			// setters only store the control.
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _lblKabetsu = value; }
		}
		internal virtual Label Label20 {
			get { return _Label20; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _Label20 = value; }
		}
		internal virtual Label lblKikanName {
			get { return _lblKikanName; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _lblKikanName = value; }
		}
		internal virtual Label lblKikanCD {
			get { return _lblKikanCD; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _lblKikanCD = value; }
		}
		internal virtual Label lblKikan {
			get { return _lblKikan; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _lblKikan = value; }
		}
		internal virtual Label lblSeikyuNengetsu {
			get { return _lblSeikyuNengetsu; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _lblSeikyuNengetsu = value; }
		}
		internal virtual Label Label4 {
			get { return _Label4; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _Label4 = value; }
		}
		internal virtual Label Label2 {
			get { return _Label2; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _Label2 = value; }
		}
		internal virtual UserStatusBar UserStatusBar1 {
			get { return _UserStatusBar1; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _UserStatusBar1 = value; }
		}
		internal virtual Button btnHozon {
			get { return _btnHozon; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				// Detaching from the old button before attaching to the new one keeps Click from
				// ever calling btnHozon_Click twice after a reassignment.
				if (_btnHozon != null) {
					_btnHozon.Click -= btnHozon_Click;
				}
				_btnHozon = value;
				if (_btnHozon != null) {
					_btnHozon.Click += btnHozon_Click;
				}
			}
		}
		internal virtual GroupBox GroupBox1 {
			get { return _GroupBox1; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _GroupBox1 = value; }
		}
		internal virtual GroupBox gpbMessage {
			get { return _gpbMessage; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _gpbMessage = value; }
		}
		internal virtual Button btnBack {
			get { return _btnBack; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				// Same detach-then-attach pattern as btnHozon, wiring btnBack_Click.
				if (_btnBack != null) {
					_btnBack.Click -= btnBack_Click;
				}
				_btnBack = value;
				if (_btnBack != null) {
					_btnBack.Click += btnBack_Click;
				}
			}
		}
		internal virtual RichTextBox rtbMessage {
			get { return _rtbMessage; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _rtbMessage = value; }
		}
		internal virtual Label Label1 {
			get { return _Label1; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _Label1 = value; }
		}
		internal virtual TextBox txtFileName {
			get { return _txtFileName; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _txtFileName = value; }
		}
		internal virtual Label Label11 {
			get { return _Label11; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _Label11 = value; }
		}
		internal virtual GroupBox groupBox2 {
			get { return _groupBox2; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _groupBox2 = value; }
		}
		internal virtual Label lblDairiUketoriTotal {
			get { return _lblDairiUketoriTotal; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _lblDairiUketoriTotal = value; }
		}
		internal virtual Label Label10 {
			get { return _Label10; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _Label10 = value; }
		}
		internal virtual Label lblSyusanSu {
			get { return _lblSyusanSu; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _lblSyusanSu = value; }
		}
		internal virtual Label Label12 {
			get { return _Label12; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _Label12 = value; }
		}
		internal virtual Label lblKensu {
			get { return _lblKensu; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _lblKensu = value; }
		}
		internal virtual Label Label14 {
			get { return _Label14; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _Label14 = value; }
		}
		internal virtual Button btnFolder {
			get { return _btnFolder; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				// Same detach-then-attach pattern, wiring btnFolder_Click.
				if (_btnFolder != null) {
					_btnFolder.Click -= btnFolder_Click;
				}
				_btnFolder = value;
				if (_btnFolder != null) {
					_btnFolder.Click += btnFolder_Click;
				}
			}
		}
		internal virtual FolderBrowserDialog FolderDialog {
			get { return _FolderDialog; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _FolderDialog = value; }
		}
		internal virtual TextBox txtFolderPath {
			get { return _txtFolderPath; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _txtFolderPath = value; }
		}
		internal virtual Label Label3 {
			get { return _Label3; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _Label3 = value; }
		}
		internal virtual Label Label5 {
			get { return _Label5; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _Label5 = value; }
		}
		internal virtual ComboBox cmbTeisyutsusaki {
			get { return _cmbTeisyutsusaki; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				// SelectionChangeCommitted fires only on a user's choice, not when code sets the
				// selection, so filling the combo during Load does not start a second summary.
				if (_cmbTeisyutsusaki != null) {
					_cmbTeisyutsusaki.SelectionChangeCommitted -= cmbTeisyutsusaki_SelectionChangeCommitted;
				}
				_cmbTeisyutsusaki = value;
				if (_cmbTeisyutsusaki != null) {
					_cmbTeisyutsusaki.SelectionChangeCommitted += cmbTeisyutsusaki_SelectionChangeCommitted;
				}
			}
		}

		private void frmMakeFile_Load(object sender, System.EventArgs e)
		{
			// FuncId must be set before the first MsgLog so the start message carries this
			// screen's id.
			logs.FuncId = "WMA400";

			// The window title is the substitution text for both the start message and the end
			// message in finally.
			string[] strMessageSubs = { Text };

			logs.MsgLog("MWMA0003I", strMessageSubs);
			try {
				// Colours are applied before any data work, so the theme still shows if the
				// summary below fails.
				WindowColorEdit();

				new CommErr().resetErrorMsg(rtbMessage);

				lblKabetsu.Text = Publics.Share.WM.Util.CommWMInfo.KabetsuName;
				lblKikanCD.Text = Publics.Share.WM.Util.CommWMInfo.IryoKikanCd;
				lblKikanName.Text = Publics.Share.WM.Util.CommWMInfo.IryoKikanName;

				//          レセプト請求年月　Set
				lblSeikyuNengetsu.Text = Common.GetWareki_JDISP_WIDE_S(CommInfo.SeikyuNenGetu) + "分";

				// The combo has to be filled before SummaryAction, because the summary, file name
				// and folder all read its SelectedValue.
				WMCommon.setTEISYUTSUSAKIComboBox(cmbTeisyutsusaki, CommInfo.SeikyuNenGetu);

				SummaryAction();
			} catch (WMException ex) {
				// OutputErrInfo takes its RichTextBox by ref, and a property cannot be passed by
				// ref, so the box is copied into a local and the result is assigned back through
				// the property.
				Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
				WMException appEx = ex;
				RichTextBox tmpRtb = rtbMessage;
				appEx.OutputErrInfo(ref tmpRtb);
				rtbMessage = tmpRtb;
				Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
			} catch (Exception ex) {
				Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
				Exception appEx = ex;
				// Other exceptions are wrapped in a WMException so that they are shown in the
				// message box the same way.
				WMException wex = new WMException(appEx);
				RichTextBox tmpRtb = rtbMessage;
				wex.OutputErrInfo(ref tmpRtb);
				rtbMessage = tmpRtb;
				Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
			} finally {

				// The end message is logged in finally, so it is written even when loading fails.
				logs.MsgLog("MWMA0004I", strMessageSubs);

			}
		}

		/// <summary>
		/// サマリ情報
		/// </summary>
		/// <remarks></remarks>
		private void SummaryAction()
		{
			// Starts as an empty total, so the labels read 0 when the source file is missing.
			WMCommon.total_seikyu_object goukei = new WMCommon.total_seikyu_object();
			try {
				goukei = getGoukei(WMCommon.getRezeptFilePath());
			} catch (Exception) {
				// On failure the partly built list is thrown away and both buttons are disabled,
				// so a half-summed file cannot be saved. The exception then goes to the calling
				// handler.
				seikyuFileOutputDataList.Clear();
				btnHozon.Enabled = false;
				btnFolder.Enabled = false;
				throw;
			}
			// The VB format "#,0." adds thousands separators and no decimals; for example, a total
			// of 1234567 shows as 1,234,567.
			lblKensu.Text = Strings.Format(goukei.totalKensu, "#,0.");
			lblSyusanSu.Text = Strings.Format(goukei.totalSyusanSu, "#,0.");
			lblDairiUketoriTotal.Text = Strings.Format(goukei.totalDairiUkeTotal, "#,0.");

			// The file name and folder depend on the selected target, so they are recomputed on
			// every summary.
			txtFileName.Text = WMCommon.getSeikyuFileName(Conversions.ToString(cmbTeisyutsusaki.SelectedValue));
			txtFolderPath.Text = WMCommon.getSeikyuDataFileDirectory(Conversions.ToString(cmbTeisyutsusaki.SelectedValue));

			// Runs last because it reads the count label text written just above.
			dataCntCheck();
		}

		/// <summary>
		/// 「保存」ボタン押下 Click時
		/// </summary>
		/// <param name="eventSender"></param>
		/// <param name="eventArgs"></param>
		/// <remarks></remarks>
		private void btnHozon_Click(object eventSender, System.EventArgs eventArgs)
		{
			// Errors left by an earlier attempt are cleared from the message box and from the form
			// before this save is validated.
			commErr.resetErrorMsg(rtbMessage);
			commErr.resetError(this);

			string[] strMessageSubs = { logs.getMsgLogBtnName(Text, btnHozon.Text) };
			logs.MsgLog("MWMA0003I", strMessageSubs);

			StreamWriter stwSeikyuFile = null;

			try {
				// An empty folder is the only case reported through setErrInfo; nothing is written
				// and the rest of the handler is skipped.
				if (txtFolderPath.Text == "") {
					string[] errMessageSubs = { "保存先フォルダ" };
					setErrInfo("MWMA0001E", errMessageSubs);
				} else {
					//出力ファイル名
					string filePath = "";
					// The path is joined with a backslash; the file name is the one SummaryAction
					// derived from the target.
					filePath = txtFolderPath.Text + @"\" + txtFileName.Text;

					//フォルダが存在しない場合は作成
					if (!Common.makeDirectory(txtFolderPath.Text)) {
						// A failure to create the folder is raised as an ApplicationException so
						// that it reaches the MWMA0114E handler below.
						throw new System.ApplicationException("請求データファイルフォルダ不在");
					}

					//ファイルが存在する場合は上書確認メッセージを出力
					Int32 intBTNPtn = 1;
					if (Common.CheckFileExist(filePath)) {
						intBTNPtn = (int)Common.alertOkCancel("MWMA0006W");
					}

					if (intBTNPtn == 1) {
						//出力ファイルを開く
						stwSeikyuFile = new System.IO.StreamWriter(filePath, false, Common.ENCODING);

						//ファイルに書込
						foreach (var row in seikyuFileOutputDataList) {
							stwSeikyuFile.WriteLine(row);
						}
						stwSeikyuFile.Flush();
						stwSeikyuFile.Close();
						stwSeikyuFile.Dispose();
						// Setting the writer to null after closing it keeps the finally block from
						// closing it a second time.
						stwSeikyuFile = null;

						// The success message names the claim month, not the file path.
						string[] arrMessageSubs = { getHozonFileName() };
						Common.alertMsg("MWMA0006I", arrMessageSubs);
					}
				}
			} catch (IOException ex) {
				Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
				// Write and path errors are reported as MWMA0114E with the claim month's display
				// name.
				IOException eIO = ex;

				//処理に失敗しました。
				string[] strErrMessageSubs = { getHozonFileName() };
				WMException weIO = new WMException("MWMA0114E", strErrMessageSubs, eIO);
				RichTextBox tmpRtb = rtbMessage;
				weIO.OutputErrInfo(ref tmpRtb);
				rtbMessage = tmpRtb;
				Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();

			} catch (ApplicationException ex) {
				Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
				ApplicationException e = ex;

				//処理に失敗しました。
				string[] errMessageSubs = { getHozonFileName() };
				WMException we = new WMException("MWMA0114E", errMessageSubs, e);
				RichTextBox tmpRtb = rtbMessage;
				we.OutputErrInfo(ref tmpRtb);
				rtbMessage = tmpRtb;
				Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
			} catch (WMException ex) {
				Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
				WMException wex = ex;
				WMException appEx = wex;
				RichTextBox tmpRtb = rtbMessage;
				appEx.OutputErrInfo(ref tmpRtb);
				rtbMessage = tmpRtb;
				Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
			} catch (Exception ex) {
				Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
				Exception e = ex;
				//処理に失敗しました。
				string[] errMessageSubs = { getHozonFileName() };
				WMException weIO = new WMException("MWMA0102E", errMessageSubs, e);
				RichTextBox tmpRtb = rtbMessage;
				weIO.OutputErrInfo(ref tmpRtb);
				rtbMessage = tmpRtb;
				Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
			} finally {
				// Closes a writer left open by an exception partway through writing.
				if (!Common.isEmpty(stwSeikyuFile)) {
					stwSeikyuFile.Close();
					stwSeikyuFile.Dispose();
				}
				logs.MsgLog("MWMA0004I", strMessageSubs);
			}

		}

		/// <summary>
		/// 「参照」ボタン押下 Click時
		/// </summary>
		/// <param name="eventSender"></param>
		/// <param name="eventArgs"></param>
		/// <remarks></remarks>
		private void btnFolder_Click(object eventSender, System.EventArgs eventArgs)
		{
			string[] strMessageSubs = { logs.getMsgLogBtnName(Text, btnHozon.Text) };
			logs.MsgLog("MWMA0003I", strMessageSubs);
			try {
				// When the user cancels the dialog, the folder text stays as it was.
				FolderDialog.Description = "フォルダを選択してください。";
				if (FolderDialog.ShowDialog() == DialogResult.OK) {
					// 参照し終えた後に、選択された文字列をテキスト ボックスに表示する。
					txtFolderPath.Text = FolderDialog.SelectedPath;
				}

			} catch (WMException ex) {
				Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
				WMException wex = ex;
				WMException appEx = wex;
				RichTextBox tmpRtb = rtbMessage;
				appEx.OutputErrInfo(ref tmpRtb);
				rtbMessage = tmpRtb;
				Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
			} catch (Exception ex) {
				Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
				Exception appEx = ex;
				WMException wex = new WMException(appEx);
				RichTextBox tmpRtb = rtbMessage;
				wex.OutputErrInfo(ref tmpRtb);
				rtbMessage = tmpRtb;
				Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
			} finally {

				logs.MsgLog("MWMA0004I", strMessageSubs);

			}
		}

		/// <summary>
		/// 「戻る」ボタン押下 Click時
		/// </summary>
		/// <param name="eventSender"></param>
		/// <param name="eventArgs"></param>
		/// <remarks></remarks>
		private void btnBack_Click(object eventSender, System.EventArgs eventArgs)
		{
			// One message logs the move back to the menu, giving the button label and the menu
			// title; the second logs the end of this screen. Both are written before the form
			// closes.
			string[] strMessageSubs2 = { logs.getMsgLogBtnName(Text, btnBack.Text), My.MyProject.Forms.frmMenu.Text };
			logs.MsgLog("MWMA0005I", strMessageSubs2);

			string[] strMessageSubs = { Text };
			logs.MsgLog("MWMA0004I", strMessageSubs);
			try {
				// Closing and then disposing releases the controls, and with them the components
				// container through the Dispose override above.
				Close();
				Dispose();
			} catch (Exception ex) {
				Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
				Exception wex = ex;
				WMException appEx = new WMException(wex);
				RichTextBox tmpRtb = rtbMessage;
				appEx.OutputErrInfo(ref tmpRtb);
				rtbMessage = tmpRtb;
				Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
			}
		}
		/// <summary>
		/// 合計取得
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		/// <remarks></remarks>
		private WMCommon.total_seikyu_object getGoukei(String filePath)
		{

			//開始メッセージ
			string strFunc = "請求データ合計値算出処理";
			string[] strMessageSubs = { strFunc };
			// Debug start and end messages bracket the calculation; nothing between them catches
			// errors, so a failure skips the end message.
			logs.DebugMsgLog("MWMA0001D", strMessageSubs);

			long lngRecNo;
			WMCommon.total_seikyu_object totalObject = new WMCommon.total_seikyu_object();

			//一次データ取得
			if (Common.CheckFileExist(filePath)) {

				//データファイル作成 項目 1ページ目の１行目(固定値)、コントロールテーブルの１行目(固定値)、データテーブル、
				//                  2ページ目の１行目(固定値)、レセ件数テーブルの１行目(固定値)
				lngRecNo = 2;

				//データファイル作成 明細データ
				seikyuFileInputDataList = Common.filereadLine(filePath);
				// Rows are split on every comma, with no handling of quoted fields.
				foreach (var rowIn in seikyuFileInputDataList) {
					string[] wkData = rowIn.Split(',');
					// Only rows whose first field equals the selected target are counted and
					// copied; any other row leaves no trace in the output.
					if (!Common.isEmpty(wkData)) {
						string strHJitsusaki = wkData[Conversions.ToInteger("0")];
						if (cmbTeisyutsusaki.SelectedValue.Equals(strHJitsusaki)) {
							totalObject.totalKensu += 1;
							// Field 15 is summed as the birth count and field 29 as the
							// proxy-received amount. A blank field counts as 0. Non-numeric text
							// makes double.Parse throw, and a row with fewer than 30 fields throws
							// on indexing. Both are reported by the caller's handlers, the
							// output list is emptied and saving is disabled.
							if (Common.isEmpty(wkData[Conversions.ToInteger("15")])) {
								totalObject.totalSyusanSu = totalObject.totalSyusanSu + double.Parse(Conversions.ToString(0));
							} else {
								totalObject.totalSyusanSu = totalObject.totalSyusanSu + double.Parse(wkData[Conversions.ToInteger("15")]);
							}
							if (Common.isEmpty(wkData[Conversions.ToInteger("29")])) {
								totalObject.totalDairiUkeTotal = totalObject.totalDairiUkeTotal + double.Parse(Conversions.ToString(0));
							} else {
								totalObject.totalDairiUkeTotal = totalObject.totalDairiUkeTotal + double.Parse(wkData[Conversions.ToInteger("29")]);
							}
							// Detail records are numbered from 3, because 1 and 2 are kept for the
							// control and count records. For example, five matching rows get the
							// numbers 3 to 7.
							lngRecNo += 1;
							seikyuFileOutputDataList.Add(addMeisaiFile(rowIn, lngRecNo));
						}
					}
				}

				//データファイル作成 コントロールテーブルのデータ
				lngRecNo = 1;
				// The control record goes to index 0 first. This leaves the list non-empty, so the
				// count record's Insert at index 1 cannot fall outside the list even when no row
				// matched.
				addControl(lngRecNo, totalObject);

				//データファイル作成 レセ件数テーブルのデータ
				lngRecNo = 2;
				// Inserted at index 1, directly after the control record and before the detail
				// records.
				addHeader(lngRecNo, totalObject);

				//データファイル作成 最終行

				lngRecNo = Convert.ToInt64(Math.Round(totalObject.totalKensu + 3));
				addGoukei(lngRecNo, totalObject);

			}

			//終了メッセージ
			logs.DebugMsgLog("MWMA0002D", strMessageSubs);

			// When the file is missing, the zero totals are returned and the output list is left
			// unchanged.
			return totalObject;
		}
		/// <summary>
		/// 請求データ用　明細行情報返却
		/// </summary>
		/// <param name="csvFile">1行</param>
		/// <param name="lngRecNo">データ順モノ</param>
		/// <returns></returns>
		/// <remarks></remarks>
		/// 
		private string addMeisaiFile(string csvFile, Int64 lngRecNo)
		{

			//データ項目１を削除
			if (!Common.isEmpty(csvFile) && csvFile.Length > 2) {
				// Drops the first two characters, meaning the leading target field and its comma
				// when that field is one character long. For example, "1,ABC,..." becomes
				// "ABC,...".
				csvFile = csvFile.Substring(2, csvFile.Length - 2);
			}

			//返却用データ取得
			string str返却用データ = "2" + ","        //データ項目１（レコード種別）
			  + Conversions.ToString(lngRecNo) + ","      //データ項目2（データ順モノ）
			  + GetKoukanShikibetsuCdMeisai() + ","  //データ項目3（交換情報識別番号）
			  + csvFile               //データ項目5以降の文字列
			  ;
			// Continuing that example for the first matching row under target 1:
			// "2,3,7121,ABC,...".
			return str返却用データ;

		}

		/// <summary>
		/// 請求データ用　コントロールテーブル行情報返却
		/// </summary>
		/// <param name="lngRecNo">データ順モノ</param>
		/// <param name="totalObject">合計情報</param>
		/// <returns></returns>
		/// <remarks></remarks>
		private void addControl(Int64 lngRecNo, WMCommon.total_seikyu_object totalObject)
		{

			//データ項目5（提出先分類コード）
			string hSinryoKeitai = Conversions.ToString(cmbTeisyutsusaki.SelectedValue);

			//支払基金の場合は、1にする。
			if (hSinryoKeitai == "4") {
				hSinryoKeitai = "1";
			}

			//返却用データ取得
			string str返却用データ = "1" + ","        //データ項目1（レコード種別）
			+ hSinryoKeitai + ","                 //データ項目5（提出先分類コード）
			+ Conversions.ToString(lngRecNo) + ","      //データ項目6（データ順モノ）
			+ "0" + ","                         //データ項目7（データ種別）
			+ Conversions.ToString(Math.Round(totalObject.totalKensu + 1)) + ","  //データ項目8（件数）
			+ CommWMInfo.TodofukenCd
			+ CommWMInfo.KabetsuCd
			+ CommWMInfo.IryoKikanCd + ","       //データ項目9（都道府県コード科別医療機関(7桁・他番号)）
			+ CommWMInfo.BunbenKikanNo + ","      //データ項目10（振分機関番号）
			+ Common.GetWareki_CD(CommInfo.SeikyuNenGetu, 0) + "," //データ項目11（被保険者集計年月）
			;
			//データテーブル最上行に挿入
			seikyuFileOutputDataList.Insert(0, str返却用データ);
		}
		/// <summary>
		/// 請求データ用　レセ件数テーブル行情報返却
		/// </summary>
		/// <param name="lngRecNo">データ順モノ</param>
		/// <param name="totalObject">合計情報</param>
		/// <returns></returns>
		/// <remarks></remarks>
		private void addHeader(Int64 lngRecNo, WMCommon.total_seikyu_object totalObject)
		{

			//返却用データ取得
			string str返却用データ = "2" + ","                    //データ項目１（レコード種別）
			  + Conversions.ToString(lngRecNo) + ","              //データ項目2（データ順モノ）
			  + GetKoukanShikibetsuCdSeikyu() + ","    //データ項目3（交換情報識別番号）
			  + Common.GetWareki_CD(CommInfo.SeikyuNenGetu, 0) + "," //データ項目4（レセプト請求年月）
			  + CommWMInfo.TodofukenCd
			  + CommWMInfo.KabetsuCd
			  + CommWMInfo.IryoKikanCd + ","         //データ項目5（都道府県コード科別医療機関(7桁・他番号)）
			  + CommWMInfo.BunbenKikanNo + ","          //データ項目6（振分機関番号）
			  + totalObject.totalKensu + ","          //データ項目7（請求レセプト件数）
			  + totalObject.totalSyusanSu + ","        //データ項目8（出産数）
			  + totalObject.totalDairiUkeTotal        //データ項目9（代理受取額合計）
			  ;

			//データテーブル２行目に挿入
			seikyuFileOutputDataList.Insert(1, str返却用データ);
		}
		/// <summary>
		/// 請求データ用　最終行情報返却
		/// </summary>
		/// <param name="lngRecNo">データ順モノ</param>
		/// <param name="totalObject">合計情報</param>
		/// <returns></returns>
		/// <remarks></remarks>
		private void addGoukei(Int64 lngRecNo, WMCommon.total_seikyu_object totalObject)
		{

			//返却用データ取得
			string str返却用データ = "3" + "," //データ項目１（レコード種別）
			  + Conversions.ToString(lngRecNo)               //データ項目2（データ順モノ）
			  ;

			//データテーブル最終行に挿入
			seikyuFileOutputDataList.Add(str返却用データ);
		}

		/// <summary>
		/// データ件数チェック
		/// </summary>
		/// <remarks></remarks>
		private void dataCntCheck()
		{
			//開始メッセージ
			string strFunc = "データ件数チェック";
			string[] strMessageSubs = { strFunc };
			logs.DebugMsgLog("MWMA0003I", strMessageSubs);

			//件数チェック
			if (Common.isEmptyAndZero(lblKensu.Text)) {

				//ボタン使用不可
				btnHozon.Enabled = false;
				btnFolder.Enabled = false;

				//０件メッセージ
				FormatCheckMod.err_check_object tmpErrData = new FormatCheckMod.err_check_object();
				CommErr.err_object tmpErrObject = new CommErr.err_object();
				// An empty check object is passed, so the warning depends only on its message id.
				tmpErrObject = commErr.setErrorObject("MWMA0102W", tmpErrData);
				commErr.setErrorMsg(tmpErrObject, rtbMessage, false);
			} else {

				//ボタン使用可
				btnHozon.Enabled = true;
				btnFolder.Enabled = true;
			}

			//終了メッセージ
			logs.MsgLog("MWMA0004I", strMessageSubs);
		}

		/// <summary>
		/// 「保存」ボタン Click時 メッセージ表示用
		/// </summary>
		/// <returns></returns>
		/// <remarks></remarks>
		private string getHozonFileName()
		{
			// The display name is built from the era, year and month of the claim month, and is
			// used in both the success and the failure messages.
			Common.nengappi_status nenGetu = Common.GetWareki_CD_YM_Status(CommInfo.SeikyuNenGetu);
			return "請求データ（" + Common.GetJGengo(nenGetu.gengo) + nenGetu.year + "年" + nenGetu.month + "月分）";
		}

		/// <summary>
		/// フォーマットチェックのエラーをセット
		/// </summary>
		/// <param name="errMsgId">メッセージID</param>
		/// <param name="errMessageSubs">メッセージ置換文字列</param>
		/// <remarks></remarks>
		/// 
		private void setErrInfo(string errMsgId, string[] errMessageSubs = null)
		{
			CommErr.err_object args = new CommErr.err_object();
			FormatCheckMod.err_check_object err_Data = new FormatCheckMod.err_check_object();
			// The folder text is recorded as the check id so that setError can mark the matching
			// field on the form.
			err_Data.CheckId = txtFolderPath.Text;
			err_Data.CheckName = "保存フォルダ";
			err_Data.CheckValue = "";
			args = commErr.setErrorObject(errMsgId, err_Data, errMessageSubs);
			// The same error object marks the form, raises a popup and is written into the message
			// box.
			commErr.setError(args, this);
			commErr.alertErrorMsg(args);
			commErr.setErrorMsg(args, rtbMessage, false);

		}

		private void cmbTeisyutsusaki_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			try {
				new CommErr().resetErrorMsg(rtbMessage);
				// A fresh list is needed because getGoukei only appends to it; without this, the
				// previous target's rows would stay in the file.
				seikyuFileOutputDataList = new System.Collections.Generic.List<string>();
				// A failure here disables saving through the catch in SummaryAction, and is then
				// shown by the handlers below.
				SummaryAction();
			} catch (WMException ex) {
				Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
				WMException appEx = ex;
				RichTextBox tmpRtb = rtbMessage;
				appEx.OutputErrInfo(ref tmpRtb);
				rtbMessage = tmpRtb;
				Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
			} catch (Exception ex) {
				Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
				Exception appEx = ex;
				WMException wex = new WMException(appEx);
				RichTextBox tmpRtb = rtbMessage;
				wex.OutputErrInfo(ref tmpRtb);
				rtbMessage = tmpRtb;
				Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// 請求データ用　交換情報識別番号取得（提出先分類により変化）
		/// </summary>
		/// <returns></returns>
		/// <remarks></remarks>
		/// 
		private object GetKoukanShikibetsuCdSeikyu()
		{
			object GetKoukanShikibetsuCd = null;

			string strHJitsusaki = Conversions.ToString(cmbTeisyutsusaki.SelectedValue);

			// Targets 1 and 2 give the count record code 7111, and targets 3 and 4 give 7112.
			if ("1".Equals(strHJitsusaki) || "2".Equals(strHJitsusaki))
				//全て社保国保
			{
				GetKoukanShikibetsuCd = "7111";

			} else if ("3".Equals(strHJitsusaki) || "4".Equals(strHJitsusaki))
				//全て労災
			{
				GetKoukanShikibetsuCd = "7112";

			} else {
				// Any other target throws. Because addHeader runs inside getGoukei, the whole
				// summary fails and saving is disabled.
				throw new Exception(Publics.Share.Util.Message.GetMessage("MWMA0102E", new[] { "請求データ" }).MsgVal);
			}

			return GetKoukanShikibetsuCd;

		}

		/// <summary>
		/// 請求データ用　交換情報識別番号取得（提出先分類により変化）
		/// </summary>
		/// <returns></returns>
		/// <remarks></remarks>
		/// 
		private object GetKoukanShikibetsuCdMeisai()
		{
			object GetKoukanShikibetsuCd = null;

			string strHJitsusaki = Conversions.ToString(cmbTeisyutsusaki.SelectedValue);

			// The detail-record codes run parallel to the count-record codes: 7121 for targets 1
			// and 2, 7122 for 3 and 4.
			if ("1".Equals(strHJitsusaki) | "2".Equals(strHJitsusaki))
				//全て社保国保
			{
				GetKoukanShikibetsuCd = "7121";

			} else if ("3".Equals(strHJitsusaki) || "4".Equals(strHJitsusaki))
				//全て労災
			{
				GetKoukanShikibetsuCd = "7122";

			} else {
				// Thrown during the first matching row, so an unknown target leaves no detail
				// records.
				throw new Exception(Publics.Share.Util.Message.GetMessage("MWMA0102E", new[] { "請求データ" }).MsgVal);
			}

			return GetKoukanShikibetsuCd;

		}

		private void WindowColorEdit()
		{
			// The configured colour names are applied only when ColorVersion is not "0"; otherwise
			// the designer colours stay.
			if (!("0".Equals(CommWMInfo.ColorVersion))) {
				BackColor = System.Drawing.Color.FromName(CommInfo.WindowBaseColor);
				GroupBox1.BackColor = System.Drawing.Color.FromName(CommInfo.WindowBaseColor);
				groupBox2.BackColor = System.Drawing.Color.FromName(CommInfo.WindowBaseColor);
				gpbMessage.BackColor = System.Drawing.Color.FromName(CommInfo.WindowBaseColor);
				rtbMessage.BackColor = System.Drawing.Color.FromName(CommInfo.WindowBaseColor);
				// The status bar is coloured through its own BackGroundColor property rather than
				// BackColor.
				UserStatusBar1.BackGroundColor = System.Drawing.Color.FromName(CommInfo.WindowBaseColor);

				btnHozon.ForeColor = System.Drawing.Color.FromName(CommInfo.ButtonFontColor);
				btnFolder.ForeColor = System.Drawing.Color.FromName(CommInfo.ButtonFontColor);
				btnBack.ForeColor = System.Drawing.Color.FromName(CommInfo.ButtonFontColor);
				btnHozon.BackColor = System.Drawing.Color.FromName(CommInfo.ButtonBackColor);
				btnFolder.BackColor = System.Drawing.Color.FromName(CommInfo.ButtonBackColor);
				btnBack.BackColor = System.Drawing.Color.FromName(CommInfo.ButtonBackColor);

				// The group titles get one colour, and the plain labels below get another.
				GroupBox1.ForeColor = System.Drawing.Color.FromName(CommInfo.WindowGroupTitleFontColor);
				groupBox2.ForeColor = System.Drawing.Color.FromName(CommInfo.WindowGroupTitleFontColor);
				gpbMessage.ForeColor = System.Drawing.Color.FromName(CommInfo.WindowGroupTitleFontColor);

				Label12.ForeColor = System.Drawing.Color.FromName(CommInfo.WindowGroupFontColor);
				Label3.ForeColor = System.Drawing.Color.FromName(CommInfo.WindowGroupFontColor);
				Label10.ForeColor = System.Drawing.Color.FromName(CommInfo.WindowGroupFontColor);
				Label2.ForeColor = System.Drawing.Color.FromName(CommInfo.WindowGroupFontColor);
				Label5.ForeColor = System.Drawing.Color.FromName(CommInfo.WindowGroupFontColor);
				Label14.ForeColor = System.Drawing.Color.FromName(CommInfo.WindowGroupFontColor);
				Label1.ForeColor = System.Drawing.Color.FromName(CommInfo.WindowGroupFontColor);
				Label11.ForeColor = System.Drawing.Color.FromName(CommInfo.WindowGroupFontColor);
				Label4.ForeColor = System.Drawing.Color.FromName(CommInfo.WindowGroupFontColor);
			}
		}
	}
}
