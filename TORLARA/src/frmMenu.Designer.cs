using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace TORLARA
{
	[global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
	public partial class frmMenu : Publics.Share.Util.CommonForm
	{
		private System.ComponentModel.IContainer components;

		//Form は Dispose をオーバーライドして、コンポーネント一覧後処理を実行します。
		[DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		internal virtual GroupBox GroupBox1 {
			get {
				return _GroupBox1;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_GroupBox1 = value;
			}
		}

		internal virtual Button btnSearch {
			get {
				return _btnSearch;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				EventHandler eventHandler = cmdEditData_Click;
				Button button__btnSearch = _btnSearch;
				if (button__btnSearch != null) {
					button__btnSearch.Click -= eventHandler;
				}
				_btnSearch = value;
				button__btnSearch = _btnSearch;
				if (button__btnSearch != null) {
					button__btnSearch.Click += eventHandler;
				}
			}
		}

		internal virtual Button btnNewEntry {
			get {
				return _btnNewEntry;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				EventHandler eventHandler = cmdEntryData_Click;
				Button button__btnNewEntry = _btnNewEntry;
				if (button__btnNewEntry != null) {
					button__btnNewEntry.Click -= eventHandler;
				}
				_btnNewEntry = value;
				button__btnNewEntry = _btnNewEntry;
				if (button__btnNewEntry != null) {
					button__btnNewEntry.Click += eventHandler;
				}
			}
		}

		#region Windows フォーム デザイナ生成コード 

		//この呼び出しは Windows フォーム デザイナで必要です。
		[DebuggerStepThrough()]
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMenu));
			this.GroupBox1 = new System.Windows.Forms.GroupBox();
			this.lblSeikyuTuki = new System.Windows.Forms.Label();
			this.cmbSeikyuTuki = new System.Windows.Forms.ComboBox();
			this.lblSeikyuNen = new System.Windows.Forms.Label();
			this.cmbSeikyuNen = new System.Windows.Forms.ComboBox();
			this.cmbSeikyuGengo = new System.Windows.Forms.ComboBox();
			this.lblSeikyuNenGetu = new System.Windows.Forms.Label();
			this.btnNewEntry = new System.Windows.Forms.Button();
			this.btnMakeFile = new System.Windows.Forms.Button();
			this.btnSearch = new System.Windows.Forms.Button();
			this.GroupBox2 = new System.Windows.Forms.GroupBox();
			this.Panel1 = new System.Windows.Forms.Panel();
			this.btnMedicalInfo = new System.Windows.Forms.Button();
			this.btnFinish = new System.Windows.Forms.Button();
			this.gpbMessage = new System.Windows.Forms.GroupBox();
			this.rtbMessage = new System.Windows.Forms.RichTextBox();
			this.GroupBox3 = new System.Windows.Forms.GroupBox();
			this.txtToiawase = new System.Windows.Forms.RichTextBox();
			this.UserStatusBar1 = new Publics.Share.Util.UserStatusBar();
			this.GroupBox1.SuspendLayout();
			this.GroupBox2.SuspendLayout();
			this.gpbMessage.SuspendLayout();
			this.GroupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// GroupBox1
			// 
			this.GroupBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.GroupBox1.Controls.Add(this.lblSeikyuTuki);
			this.GroupBox1.Controls.Add(this.cmbSeikyuTuki);
			this.GroupBox1.Controls.Add(this.lblSeikyuNen);
			this.GroupBox1.Controls.Add(this.cmbSeikyuNen);
			this.GroupBox1.Controls.Add(this.cmbSeikyuGengo);
			this.GroupBox1.Controls.Add(this.lblSeikyuNenGetu);
			this.GroupBox1.Controls.Add(this.btnNewEntry);
			this.GroupBox1.Controls.Add(this.btnMakeFile);
			this.GroupBox1.Controls.Add(this.btnSearch);
			this.GroupBox1.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.GroupBox1.ForeColor = System.Drawing.SystemColors.Highlight;
			this.GroupBox1.Location = new System.Drawing.Point(57, 42);
			this.GroupBox1.Name = "GroupBox1";
			this.GroupBox1.Size = new System.Drawing.Size(466, 327);
			this.GroupBox1.TabIndex = 1;
			this.GroupBox1.TabStop = false;
			this.GroupBox1.Text = "◆ 請求データ作成";
			// 
			// lblSeikyuTuki
			// 
			this.lblSeikyuTuki.AutoSize = true;
			this.lblSeikyuTuki.Font = new System.Drawing.Font("HG丸ｺﾞｼｯｸM-PRO", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.lblSeikyuTuki.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblSeikyuTuki.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblSeikyuTuki.Location = new System.Drawing.Point(368, 60);
			this.lblSeikyuTuki.Name = "lblSeikyuTuki";
			this.lblSeikyuTuki.Size = new System.Drawing.Size(29, 19);
			this.lblSeikyuTuki.TabIndex = 103;
			this.lblSeikyuTuki.Text = "月";
			// 
			// cmbSeikyuTuki
			// 
			this.cmbSeikyuTuki.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSeikyuTuki.Font = new System.Drawing.Font("HG丸ｺﾞｼｯｸM-PRO", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.cmbSeikyuTuki.ForeColor = System.Drawing.SystemColors.ControlText;
			this.cmbSeikyuTuki.FormattingEnabled = true;
			this.cmbSeikyuTuki.Location = new System.Drawing.Point(312, 55);
			this.cmbSeikyuTuki.Name = "cmbSeikyuTuki";
			this.cmbSeikyuTuki.Size = new System.Drawing.Size(55, 27);
			this.cmbSeikyuTuki.TabIndex = 3;
			// 
			// lblSeikyuNen
			// 
			this.lblSeikyuNen.AutoSize = true;
			this.lblSeikyuNen.Font = new System.Drawing.Font("HG丸ｺﾞｼｯｸM-PRO", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.lblSeikyuNen.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblSeikyuNen.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblSeikyuNen.Location = new System.Drawing.Point(277, 60);
			this.lblSeikyuNen.Name = "lblSeikyuNen";
			this.lblSeikyuNen.Size = new System.Drawing.Size(29, 19);
			this.lblSeikyuNen.TabIndex = 102;
			this.lblSeikyuNen.Text = "年";
			// 
			// cmbSeikyuNen
			// 
			this.cmbSeikyuNen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSeikyuNen.Font = new System.Drawing.Font("HG丸ｺﾞｼｯｸM-PRO", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.cmbSeikyuNen.ForeColor = System.Drawing.SystemColors.ControlText;
			this.cmbSeikyuNen.FormattingEnabled = true;
			this.cmbSeikyuNen.Location = new System.Drawing.Point(211, 55);
			this.cmbSeikyuNen.Name = "cmbSeikyuNen";
			this.cmbSeikyuNen.Size = new System.Drawing.Size(60, 27);
			this.cmbSeikyuNen.TabIndex = 2;
			// 
			// cmbSeikyuGengo
			// 
			this.cmbSeikyuGengo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSeikyuGengo.Font = new System.Drawing.Font("HG丸ｺﾞｼｯｸM-PRO", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.cmbSeikyuGengo.ForeColor = System.Drawing.SystemColors.ControlText;
			this.cmbSeikyuGengo.FormattingEnabled = true;
			this.cmbSeikyuGengo.Items.AddRange(new object[] {
            "平成"});
			this.cmbSeikyuGengo.Location = new System.Drawing.Point(137, 55);
			this.cmbSeikyuGengo.Name = "cmbSeikyuGengo";
			this.cmbSeikyuGengo.Size = new System.Drawing.Size(68, 27);
			this.cmbSeikyuGengo.TabIndex = 1;
			// 
			// lblSeikyuNenGetu
			// 
			this.lblSeikyuNenGetu.AutoSize = true;
			this.lblSeikyuNenGetu.Font = new System.Drawing.Font("ＭＳ ゴシック", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.lblSeikyuNenGetu.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblSeikyuNenGetu.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblSeikyuNenGetu.Location = new System.Drawing.Point(31, 60);
			this.lblSeikyuNenGetu.Name = "lblSeikyuNenGetu";
			this.lblSeikyuNenGetu.Size = new System.Drawing.Size(93, 19);
			this.lblSeikyuNenGetu.TabIndex = 100;
			this.lblSeikyuNenGetu.Text = "請求年月";
			// 
			// btnNewEntry
			// 
			this.btnNewEntry.BackColor = System.Drawing.Color.Transparent;
			this.btnNewEntry.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.btnNewEntry.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnNewEntry.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnNewEntry.Location = new System.Drawing.Point(47, 121);
			this.btnNewEntry.Name = "btnNewEntry";
			this.btnNewEntry.Size = new System.Drawing.Size(343, 32);
			this.btnNewEntry.TabIndex = 7;
			this.btnNewEntry.Text = "新規登録";
			this.btnNewEntry.UseVisualStyleBackColor = false;
			// 
			// btnMakeFile
			// 
			this.btnMakeFile.BackColor = System.Drawing.Color.Transparent;
			this.btnMakeFile.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.btnMakeFile.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnMakeFile.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnMakeFile.Location = new System.Drawing.Point(47, 252);
			this.btnMakeFile.Name = "btnMakeFile";
			this.btnMakeFile.Size = new System.Drawing.Size(343, 32);
			this.btnMakeFile.TabIndex = 9;
			this.btnMakeFile.Text = "請求データファイル作成";
			this.btnMakeFile.UseVisualStyleBackColor = false;
			// 
			// btnSearch
			// 
			this.btnSearch.BackColor = System.Drawing.Color.Transparent;
			this.btnSearch.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.btnSearch.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnSearch.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnSearch.Location = new System.Drawing.Point(46, 186);
			this.btnSearch.Name = "btnSearch";
			this.btnSearch.Size = new System.Drawing.Size(343, 32);
			this.btnSearch.TabIndex = 8;
			this.btnSearch.Text = "検索・訂正";
			this.btnSearch.UseVisualStyleBackColor = false;
			// 
			// GroupBox2
			// 
			this.GroupBox2.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.GroupBox2.Controls.Add(this.Panel1);
			this.GroupBox2.Controls.Add(this.btnMedicalInfo);
			this.GroupBox2.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.GroupBox2.ForeColor = System.Drawing.SystemColors.Highlight;
			this.GroupBox2.Location = new System.Drawing.Point(58, 375);
			this.GroupBox2.Name = "GroupBox2";
			this.GroupBox2.Size = new System.Drawing.Size(465, 104);
			this.GroupBox2.TabIndex = 2;
			this.GroupBox2.TabStop = false;
			this.GroupBox2.Text = "◆ システム管理";
			// 
			// Panel1
			// 
			this.Panel1.Location = new System.Drawing.Point(152, 106);
			this.Panel1.Name = "Panel1";
			this.Panel1.Size = new System.Drawing.Size(200, 100);
			this.Panel1.TabIndex = 104;
			// 
			// btnMedicalInfo
			// 
			this.btnMedicalInfo.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.btnMedicalInfo.BackColor = System.Drawing.Color.Transparent;
			this.btnMedicalInfo.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.btnMedicalInfo.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnMedicalInfo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnMedicalInfo.Location = new System.Drawing.Point(46, 39);
			this.btnMedicalInfo.Name = "btnMedicalInfo";
			this.btnMedicalInfo.Size = new System.Drawing.Size(343, 32);
			this.btnMedicalInfo.TabIndex = 10;
			this.btnMedicalInfo.Text = "医療機関等基本情報登録";
			this.btnMedicalInfo.UseVisualStyleBackColor = false;
			// 
			// btnFinish
			// 
			this.btnFinish.BackColor = System.Drawing.Color.Transparent;
			this.btnFinish.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.btnFinish.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnFinish.Location = new System.Drawing.Point(866, 533);
			this.btnFinish.Name = "btnFinish";
			this.btnFinish.Size = new System.Drawing.Size(111, 30);
			this.btnFinish.TabIndex = 11;
			this.btnFinish.Tag = "2";
			this.btnFinish.Text = "終了";
			this.btnFinish.UseVisualStyleBackColor = false;
			// 
			// gpbMessage
			// 
			this.gpbMessage.Controls.Add(this.rtbMessage);
			this.gpbMessage.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.gpbMessage.ForeColor = System.Drawing.SystemColors.Highlight;
			this.gpbMessage.Location = new System.Drawing.Point(57, 569);
			this.gpbMessage.Name = "gpbMessage";
			this.gpbMessage.Size = new System.Drawing.Size(920, 135);
			this.gpbMessage.TabIndex = 50;
			this.gpbMessage.TabStop = false;
			this.gpbMessage.Text = "メッセージ領域";
			// 
			// rtbMessage
			// 
			this.rtbMessage.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F);
			this.rtbMessage.ForeColor = System.Drawing.Color.Red;
			this.rtbMessage.Location = new System.Drawing.Point(12, 27);
			this.rtbMessage.Name = "rtbMessage";
			this.rtbMessage.ReadOnly = true;
			this.rtbMessage.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
			this.rtbMessage.Size = new System.Drawing.Size(898, 102);
			this.rtbMessage.TabIndex = 92;
			this.rtbMessage.TabStop = false;
			this.rtbMessage.Text = "";
			// 
			// GroupBox3
			// 
			this.GroupBox3.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.GroupBox3.Controls.Add(this.txtToiawase);
			this.GroupBox3.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.GroupBox3.ForeColor = System.Drawing.SystemColors.Highlight;
			this.GroupBox3.Location = new System.Drawing.Point(551, 43);
			this.GroupBox3.Name = "GroupBox3";
			this.GroupBox3.Size = new System.Drawing.Size(427, 436);
			this.GroupBox3.TabIndex = 10;
			this.GroupBox3.TabStop = false;
			this.GroupBox3.Text = "◆ 問い合わせ情報";
			// 
			// txtToiawase
			// 
			this.txtToiawase.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtToiawase.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.txtToiawase.Location = new System.Drawing.Point(19, 55);
			this.txtToiawase.Name = "txtToiawase";
			this.txtToiawase.ReadOnly = true;
			this.txtToiawase.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
			this.txtToiawase.ShowSelectionMargin = true;
			this.txtToiawase.Size = new System.Drawing.Size(405, 275);
			this.txtToiawase.TabIndex = 1;
			this.txtToiawase.TabStop = false;
			this.txtToiawase.Text = "お問い合わせ先\n　　\n　　　  ○○○○○○○○○○\n　　　  ○○○○○\n　　" +
    "　  e-mail:xxxxx@xxxxxxx.xxx\n        対応時間：９時～１７時３０分\n　　　　　　　　" +
    "　　　　　　　　　　　　　　（月～金）";
			// 
			// UserStatusBar1
			// 
			this.UserStatusBar1.BackGroundColor = System.Drawing.Color.Empty;
			this.UserStatusBar1.CurrentTime = "2010/04/19 14:32:18 ";
			this.UserStatusBar1.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F);
			this.UserStatusBar1.FontColor = System.Drawing.SystemColors.ControlText;
			this.UserStatusBar1.Interval = 1000;
			this.UserStatusBar1.Location = new System.Drawing.Point(0, 714);
			this.UserStatusBar1.Name = "UserStatusBar1";
			this.UserStatusBar1.ShowPanels = true;
			this.UserStatusBar1.Size = new System.Drawing.Size(1018, 22);
			this.UserStatusBar1.SizingGrip = false;
			this.UserStatusBar1.TabIndex = 137;
			this.UserStatusBar1.Text = "UserStatusBar1";
			this.UserStatusBar1.UserId = "";
			// 
			// frmMenu
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1018, 736);
			this.Controls.Add(this.UserStatusBar1);
			this.Controls.Add(this.gpbMessage);
			this.Controls.Add(this.GroupBox3);
			this.Controls.Add(this.btnFinish);
			this.Controls.Add(this.GroupBox2);
			this.Controls.Add(this.GroupBox1);
			this.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F);
			this.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(1024, 768);
			this.Name = "frmMenu";
			this.Text = "出産育児一時金請求書データ作成業務 - ソフトウェアメニュー";
			this.GroupBox1.ResumeLayout(false);
			this.GroupBox1.PerformLayout();
			this.GroupBox2.ResumeLayout(false);
			this.gpbMessage.ResumeLayout(false);
			this.GroupBox3.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		internal virtual GroupBox GroupBox2 {
			get {
				return _GroupBox2;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_GroupBox2 = value;
			}
		}

		internal virtual Button btnMedicalInfo {
			get {
				return _btnMedicalInfo;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				EventHandler eventHandler = cmdMedicalInfo_Click_1;
				Button button__btnMedicalInfo = _btnMedicalInfo;
				if (button__btnMedicalInfo != null) {
					button__btnMedicalInfo.Click -= eventHandler;
				}
				_btnMedicalInfo = value;
				button__btnMedicalInfo = _btnMedicalInfo;
				if (button__btnMedicalInfo != null) {
					button__btnMedicalInfo.Click += eventHandler;
				}
			}
		}

		internal virtual Label lblSeikyuTuki {
			get {
				return _lblSeikyuTuki;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_lblSeikyuTuki = value;
			}
		}

		internal virtual ComboBox cmbSeikyuTuki {
			get {
				return _cmbSeikyuTuki;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_cmbSeikyuTuki = value;
			}
		}

		internal virtual ComboBox cmbSeikyuNen {
			get {
				return _cmbSeikyuNen;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				EventHandler eventHandler = cmbSeikyuNen_TextChanged;
				ComboBox comboBox__cmbSeikyuNen = _cmbSeikyuNen;
				if (comboBox__cmbSeikyuNen != null) {
					comboBox__cmbSeikyuNen.TextChanged -= eventHandler;
				}
				_cmbSeikyuNen = value;
				comboBox__cmbSeikyuNen = _cmbSeikyuNen;
				if (comboBox__cmbSeikyuNen != null) {
					comboBox__cmbSeikyuNen.TextChanged += eventHandler;
				}
			}
		}

		internal virtual ComboBox cmbSeikyuGengo {
			get {
				return _cmbSeikyuGengo;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				EventHandler eventHandler = cmbSeikyuGen_TextChanged;
				ComboBox comboBox__cmbSeikyuGengo = _cmbSeikyuGengo;
				if (comboBox__cmbSeikyuGengo != null) {
					comboBox__cmbSeikyuGengo.TextChanged -= eventHandler;
				}
				_cmbSeikyuGengo = value;
				comboBox__cmbSeikyuGengo = _cmbSeikyuGengo;
				if (comboBox__cmbSeikyuGengo != null) {
					comboBox__cmbSeikyuGengo.TextChanged += eventHandler;
				}
			}
		}

		internal virtual Label lblSeikyuNenGetu {
			get {
				return _lblSeikyuNenGetu;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_lblSeikyuNenGetu = value;
			}
		}

		internal virtual Button btnFinish {
			get {
				return _btnFinish;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				EventHandler eventHandler = btnFinish_Click;
				Button button__btnFinish = _btnFinish;
				if (button__btnFinish != null) {
					button__btnFinish.Click -= eventHandler;
				}
				_btnFinish = value;
				button__btnFinish = _btnFinish;
				if (button__btnFinish != null) {
					button__btnFinish.Click += eventHandler;
				}
			}
		}

		internal virtual Button btnMakeFile {
			get {
				return _btnMakeFile;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				EventHandler eventHandler = cmdMakeFile_Click;
				Button button__btnMakeFile = _btnMakeFile;
				if (button__btnMakeFile != null) {
					button__btnMakeFile.Click -= eventHandler;
				}
				_btnMakeFile = value;
				button__btnMakeFile = _btnMakeFile;
				if (button__btnMakeFile != null) {
					button__btnMakeFile.Click += eventHandler;
				}
			}
		}

		internal virtual GroupBox gpbMessage {
			get {
				return _gpbMessage;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_gpbMessage = value;
			}
		}

		internal virtual RichTextBox rtbMessage {
			get {
				return _rtbMessage;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_rtbMessage = value;
			}
		}

		internal virtual GroupBox GroupBox3 {
			get {
				return _GroupBox3;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_GroupBox3 = value;
			}
		}

		internal virtual RichTextBox txtToiawase {
			get {
				return _txtToiawase;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				LinkClickedEventHandler linkClickedEventHandler = txtToiawase_LinkClicked;
				RichTextBox richTextBox__txtToiawase = _txtToiawase;
				if (richTextBox__txtToiawase != null) {
					richTextBox__txtToiawase.LinkClicked -= linkClickedEventHandler;
				}
				_txtToiawase = value;
				richTextBox__txtToiawase = _txtToiawase;
				if (richTextBox__txtToiawase != null) {
					richTextBox__txtToiawase.LinkClicked += linkClickedEventHandler;
				}
			}
		}

		internal virtual Panel Panel1 {
			get {
				return _Panel1;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_Panel1 = value;
			}
		}

		internal virtual Label lblSeikyuNen {
			get {
				return _lblSeikyuNen;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_lblSeikyuNen = value;
			}
		}

		internal virtual Publics.Share.Util.UserStatusBar UserStatusBar1 {
			get {
				return _UserStatusBar1;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_UserStatusBar1 = value;
			}
		}
		private GroupBox _GroupBox1;

		private Button _btnSearch;

		private Button _btnNewEntry;

		private GroupBox _GroupBox2;
		
		private Button _btnMedicalInfo;

		private Label _lblSeikyuTuki;

		private ComboBox _cmbSeikyuTuki;

		private ComboBox _cmbSeikyuNen;

		private ComboBox _cmbSeikyuGengo;

		private Label _lblSeikyuNenGetu;

		private Button _btnFinish;

		private Button _btnMakeFile;

		private GroupBox _gpbMessage;

		private RichTextBox _rtbMessage;

		private GroupBox _GroupBox3;

		private RichTextBox _txtToiawase;

		private Panel _Panel1;

		private Label _lblSeikyuNen;

		private Publics.Share.Util.UserStatusBar _UserStatusBar1;
	#endregion
	}
}
