using System;
using System.Diagnostics;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace TORLARA
{
	public partial class frmEditData : Publics.Share.Util.CommonForm
	{
		
		[DebuggerStepThrough()]
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmEditData));
			this.btnBack = new System.Windows.Forms.Button();
			this.btnUpdate = new System.Windows.Forms.Button();
			this.lblKikan1 = new System.Windows.Forms.Label();
			this.lblHokenSeikyuTensu = new System.Windows.Forms.Label();
			this.lblFukusiSeikyuTensu = new System.Windows.Forms.Label();
			this.lblFukusiIryoSeikyuGaku = new System.Windows.Forms.Label();
			this.lblSyokujiKaisusu = new System.Windows.Forms.Label();
			this.lblSyokujiFutanGaku = new System.Windows.Forms.Label();
			this.lblSeikyuNen = new System.Windows.Forms.Label();
			this.lblSeikyuTuki = new System.Windows.Forms.Label();
			this.lblSeikyuGengo = new System.Windows.Forms.Label();
			this.lblSeikyuTuki1 = new System.Windows.Forms.Label();
			this.lblSeikyuNen1 = new System.Windows.Forms.Label();
			this.lblSeikyuNenGetu = new System.Windows.Forms.Label();
			this.lblKabetu = new System.Windows.Forms.Label();
			this.lblKabetu1 = new System.Windows.Forms.Label();
			this.lblKikanName = new System.Windows.Forms.Label();
			this.lblKikanCD = new System.Windows.Forms.Label();
			this.gpbSeikyuNaiyo = new System.Windows.Forms.GroupBox();
			this.txtGokeiFutan = new Publics.Share.Util.UserTextBox_NumOnly_ForZero();
			this.txtDairiJyuriGaku = new Publics.Share.Util.UserTextBox_NumOnly_ForZero();
			this.txtIchibuFutanKin = new Publics.Share.Util.UserTextBox_NumOnly_ForZero();
			this.txtSonota = new Publics.Share.Util.UserTextBox_NumOnly_ForZero();
			this.txtSankaIryoHosyo = new Publics.Share.Util.UserTextBox_NumOnly_ForZero();
			this.txtSyochTeateRyou = new Publics.Share.Util.UserTextBox_NumOnly_ForZero();
			this.txtKensaYakzaiRyo = new Publics.Share.Util.UserTextBox_NumOnly_ForZero();
			this.txtSinseiKanriHoiku = new Publics.Share.Util.UserTextBox_NumOnly_ForZero();
			this.txtSituryoSagaku = new Publics.Share.Util.UserTextBox_NumOnly_ForZero();
			this.txtNyuinRyou = new Publics.Share.Util.UserTextBox_NumOnly_ForZero();
			this.txtBunbenKaijoRyou = new Publics.Share.Util.UserTextBox_NumOnly_ForZero();
			this.txtBunbenRyou = new Publics.Share.Util.UserTextBox_NumOnly_ForZero();
			this.Label9 = new System.Windows.Forms.Label();
			this.lblKohi2KanjyaFutanGaku = new System.Windows.Forms.Label();
			this.lblKohi1KanjyaFutanGaku = new System.Windows.Forms.Label();
			this.lblFukusiSyokujiFutanGaku = new System.Windows.Forms.Label();
			this.lblFukusiSyokujiKaisu = new System.Windows.Forms.Label();
			this.lblKohi1SeikyuTensu = new System.Windows.Forms.Label();
			this.lblKohi2SeikyuTensu = new System.Windows.Forms.Label();
			this.gpbBiko = new System.Windows.Forms.GroupBox();
			this.txtBiko = new System.Windows.Forms.TextBox();
			this.btnDelete = new System.Windows.Forms.Button();
			this.gpbMessage = new System.Windows.Forms.GroupBox();
			this.rtbMessage = new System.Windows.Forms.RichTextBox();
			this.btnClear = new System.Windows.Forms.Button();
			this.UserStatusBar1 = new Publics.Share.Util.UserStatusBar();
			this.txtHokenBango = new System.Windows.Forms.TextBox();
			this.lblJyukyuBango = new System.Windows.Forms.Label();
			this.lblHiHokensyaBango = new System.Windows.Forms.Label();
			this.lblHiHokensyaKigo = new System.Windows.Forms.Label();
			this.lblSeinenGappi = new System.Windows.Forms.Label();
			this.cmbSeinenGengo = new System.Windows.Forms.ComboBox();
			this.txtNinpuSimei = new frmEditData.ImeTextBox();
			this.cmbFamilyKbn = new System.Windows.Forms.ComboBox();
			this.txtHiHokensyaKigo = new System.Windows.Forms.TextBox();
			this.lblWariaiKubun = new System.Windows.Forms.Label();
			this.txtHiHokensyaBango = new System.Windows.Forms.TextBox();
			this.lblJyukyusyaSimei = new System.Windows.Forms.Label();
			this.gpbJyukyusyaJyoho = new System.Windows.Forms.GroupBox();
			this.Label13 = new System.Windows.Forms.Label();
			this.txtSeinenDay = new Publics.Share.Util.UserTextBox_NumOnly();
			this.txtSeinenMonth = new Publics.Share.Util.UserTextBox_NumOnly();
			this.Label6 = new System.Windows.Forms.Label();
			this.Label4 = new System.Windows.Forms.Label();
			this.txtSeinenYear = new Publics.Share.Util.UserTextBox_NumOnly();
			this.Label3 = new System.Windows.Forms.Label();
			this.Label12 = new System.Windows.Forms.Label();
			this.cmbSeidoKbn = new System.Windows.Forms.ComboBox();
			this.gpbSyusanJyoho = new System.Windows.Forms.GroupBox();
			this.Label16 = new System.Windows.Forms.Label();
			this.txtShusanDay = new Publics.Share.Util.UserTextBox_NumOnly();
			this.Label15 = new System.Windows.Forms.Label();
			this.txtShusanMonth = new Publics.Share.Util.UserTextBox_NumOnly();
			this.Label14 = new System.Windows.Forms.Label();
			this.txtShusanYear = new Publics.Share.Util.UserTextBox_NumOnly();
			this.txtNyuinNisu = new Publics.Share.Util.UserTextBox_NumOnly_ForZero();
			this.txtZaitaiShu = new Publics.Share.Util.UserTextBox_NumOnly();
			this.Label11 = new System.Windows.Forms.Label();
			this.cmbSankaIryoSeido = new System.Windows.Forms.ComboBox();
			this.cmbBunbenKbn = new System.Windows.Forms.ComboBox();
			this.Label10 = new System.Windows.Forms.Label();
			this.cmbShussanVol = new System.Windows.Forms.ComboBox();
			this.Label1 = new System.Windows.Forms.Label();
			this.Label2 = new System.Windows.Forms.Label();
			this.cmbSizanUm = new System.Windows.Forms.ComboBox();
			this.cmbShusanGengo = new System.Windows.Forms.ComboBox();
			this.Label5 = new System.Windows.Forms.Label();
			this.Label7 = new System.Windows.Forms.Label();
			this.Label8 = new System.Windows.Forms.Label();
			this.cmbTeisyutsusaki = new System.Windows.Forms.ComboBox();
			this.lblTeisyutuSaki = new System.Windows.Forms.Label();
			this.Label17 = new System.Windows.Forms.Label();
			this.gpbSeikyuNaiyo.SuspendLayout();
			this.gpbBiko.SuspendLayout();
			this.gpbMessage.SuspendLayout();
			this.gpbJyukyusyaJyoho.SuspendLayout();
			this.gpbSyusanJyoho.SuspendLayout();
			this.SuspendLayout();
			//
			//btnBack
			//
			this.btnBack.BackColor = System.Drawing.Color.Transparent;
			this.btnBack.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.btnBack.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnBack.Location = new System.Drawing.Point(894, 550);
			this.btnBack.Name = "btnBack";
			this.btnBack.Size = new System.Drawing.Size(100, 29);
			this.btnBack.TabIndex = 8;
			this.btnBack.Text = "戻る";
			this.btnBack.UseVisualStyleBackColor = false;
			//
			//btnUpdate
			//
			this.btnUpdate.BackColor = System.Drawing.Color.Transparent;
			this.btnUpdate.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.btnUpdate.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnUpdate.Location = new System.Drawing.Point(19, 550);
			this.btnUpdate.Name = "btnUpdate";
			this.btnUpdate.Size = new System.Drawing.Size(99, 29);
			this.btnUpdate.TabIndex = 5;
			this.btnUpdate.Text = CONTROL_NAME_NEW;
			this.btnUpdate.UseVisualStyleBackColor = false;
			//
			//lblKikan1
			//
			this.lblKikan1.AutoSize = true;
			this.lblKikan1.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblKikan1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblKikan1.Location = new System.Drawing.Point(496, 9);
			this.lblKikan1.Name = "lblKikan1";
			this.lblKikan1.Size = new System.Drawing.Size(91, 13);
			this.lblKikan1.TabIndex = 103;
			this.lblKikan1.Text = "医療機関等：";
			//
			//lblHokenSeikyuTensu
			//
			this.lblHokenSeikyuTensu.AutoSize = true;
			this.lblHokenSeikyuTensu.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblHokenSeikyuTensu.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblHokenSeikyuTensu.Location = new System.Drawing.Point(21, 24);
			this.lblHokenSeikyuTensu.Name = "lblHokenSeikyuTensu";
			this.lblHokenSeikyuTensu.Size = new System.Drawing.Size(49, 13);
			this.lblHokenSeikyuTensu.TabIndex = 101;
			this.lblHokenSeikyuTensu.Text = "入院料";
			//
			//lblFukusiSeikyuTensu
			//
			this.lblFukusiSeikyuTensu.AutoSize = true;
			this.lblFukusiSeikyuTensu.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblFukusiSeikyuTensu.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblFukusiSeikyuTensu.Location = new System.Drawing.Point(21, 46);
			this.lblFukusiSeikyuTensu.Name = "lblFukusiSeikyuTensu";
			this.lblFukusiSeikyuTensu.Size = new System.Drawing.Size(119, 13);
			this.lblFukusiSeikyuTensu.TabIndex = 102;
			this.lblFukusiSeikyuTensu.Text = "新生児管理保育料";
			//
			//lblFukusiIryoSeikyuGaku
			//
			this.lblFukusiIryoSeikyuGaku.AutoSize = true;
			this.lblFukusiIryoSeikyuGaku.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblFukusiIryoSeikyuGaku.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblFukusiIryoSeikyuGaku.Location = new System.Drawing.Point(269, 46);
			this.lblFukusiIryoSeikyuGaku.Name = "lblFukusiIryoSeikyuGaku";
			this.lblFukusiIryoSeikyuGaku.Size = new System.Drawing.Size(91, 13);
			this.lblFukusiIryoSeikyuGaku.TabIndex = 105;
			this.lblFukusiIryoSeikyuGaku.Text = "検査・薬剤料";
			//
			//lblSyokujiKaisusu
			//
			this.lblSyokujiKaisusu.AutoSize = true;
			this.lblSyokujiKaisusu.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblSyokujiKaisusu.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblSyokujiKaisusu.Location = new System.Drawing.Point(474, 24);
			this.lblSyokujiKaisusu.Name = "lblSyokujiKaisusu";
			this.lblSyokujiKaisusu.Size = new System.Drawing.Size(77, 13);
			this.lblSyokujiKaisusu.TabIndex = 108;
			this.lblSyokujiKaisusu.Text = "分娩介助料";
			//
			//lblSyokujiFutanGaku
			//
			this.lblSyokujiFutanGaku.AutoSize = true;
			this.lblSyokujiFutanGaku.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblSyokujiFutanGaku.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblSyokujiFutanGaku.Location = new System.Drawing.Point(690, 24);
			this.lblSyokujiFutanGaku.Name = "lblSyokujiFutanGaku";
			this.lblSyokujiFutanGaku.Size = new System.Drawing.Size(49, 13);
			this.lblSyokujiFutanGaku.TabIndex = 112;
			this.lblSyokujiFutanGaku.Text = "分娩料";
			//
			//lblSeikyuNen
			//
			this.lblSeikyuNen.AutoSize = true;
			this.lblSeikyuNen.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblSeikyuNen.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblSeikyuNen.Location = new System.Drawing.Point(156, 11);
			this.lblSeikyuNen.Name = "lblSeikyuNen";
			this.lblSeikyuNen.Size = new System.Drawing.Size(23, 13);
			this.lblSeikyuNen.TabIndex = 112;
			this.lblSeikyuNen.Text = "11";
			this.lblSeikyuNen.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			//
			//lblSeikyuTuki
			//
			this.lblSeikyuTuki.AutoSize = true;
			this.lblSeikyuTuki.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblSeikyuTuki.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblSeikyuTuki.Location = new System.Drawing.Point(206, 11);
			this.lblSeikyuTuki.Name = "lblSeikyuTuki";
			this.lblSeikyuTuki.Size = new System.Drawing.Size(23, 13);
			this.lblSeikyuTuki.TabIndex = 114;
			this.lblSeikyuTuki.Text = "12";
			this.lblSeikyuTuki.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			//
			//lblSeikyuGengo
			//
			this.lblSeikyuGengo.AutoSize = true;
			this.lblSeikyuGengo.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblSeikyuGengo.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblSeikyuGengo.Location = new System.Drawing.Point(120, 11);
			this.lblSeikyuGengo.Name = "lblSeikyuGengo";
			this.lblSeikyuGengo.Size = new System.Drawing.Size(37, 13);
			this.lblSeikyuGengo.TabIndex = 111;
			this.lblSeikyuGengo.Text = "平成";
			//
			//lblSeikyuTuki1
			//
			this.lblSeikyuTuki1.AutoSize = true;
			this.lblSeikyuTuki1.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblSeikyuTuki1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblSeikyuTuki1.Location = new System.Drawing.Point(226, 11);
			this.lblSeikyuTuki1.Name = "lblSeikyuTuki1";
			this.lblSeikyuTuki1.Size = new System.Drawing.Size(22, 13);
			this.lblSeikyuTuki1.TabIndex = 115;
			this.lblSeikyuTuki1.Text = "月";
			//
			//lblSeikyuNen1
			//
			this.lblSeikyuNen1.AutoSize = true;
			this.lblSeikyuNen1.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblSeikyuNen1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblSeikyuNen1.Location = new System.Drawing.Point(178, 11);
			this.lblSeikyuNen1.Name = "lblSeikyuNen1";
			this.lblSeikyuNen1.Size = new System.Drawing.Size(22, 13);
			this.lblSeikyuNen1.TabIndex = 113;
			this.lblSeikyuNen1.Text = "年";
			//
			//lblSeikyuNenGetu
			//
			this.lblSeikyuNenGetu.AutoSize = true;
			this.lblSeikyuNenGetu.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblSeikyuNenGetu.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblSeikyuNenGetu.Location = new System.Drawing.Point(35, 10);
			this.lblSeikyuNenGetu.Name = "lblSeikyuNenGetu";
			this.lblSeikyuNenGetu.Size = new System.Drawing.Size(67, 13);
			this.lblSeikyuNenGetu.TabIndex = 101;
			this.lblSeikyuNenGetu.Text = "請求年月";
			//
			//lblKabetu
			//
			this.lblKabetu.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblKabetu.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblKabetu.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblKabetu.Location = new System.Drawing.Point(423, 6);
			this.lblKabetu.Name = "lblKabetu";
			this.lblKabetu.Size = new System.Drawing.Size(58, 19);
			this.lblKabetu.TabIndex = 102;
			this.lblKabetu.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			//lblKabetu1
			//
			this.lblKabetu1.AutoSize = true;
			this.lblKabetu1.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblKabetu1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblKabetu1.Location = new System.Drawing.Point(377, 8);
			this.lblKabetu1.Name = "lblKabetu1";
			this.lblKabetu1.Size = new System.Drawing.Size(49, 13);
			this.lblKabetu1.TabIndex = 101;
			this.lblKabetu1.Text = "科別：";
			//
			//lblKikanName
			//
			this.lblKikanName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblKikanName.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblKikanName.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblKikanName.Location = new System.Drawing.Point(653, 7);
			this.lblKikanName.Name = "lblKikanName";
			this.lblKikanName.Size = new System.Drawing.Size(341, 17);
			this.lblKikanName.TabIndex = 105;
			//
			//lblKikanCD
			//
			this.lblKikanCD.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblKikanCD.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblKikanCD.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblKikanCD.Location = new System.Drawing.Point(584, 7);
			this.lblKikanCD.Name = "lblKikanCD";
			this.lblKikanCD.Size = new System.Drawing.Size(65, 17);
			this.lblKikanCD.TabIndex = 104;
			this.lblKikanCD.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			//gpbSeikyuNaiyo
			//
			this.gpbSeikyuNaiyo.Controls.Add(this.txtGokeiFutan);
			this.gpbSeikyuNaiyo.Controls.Add(this.txtDairiJyuriGaku);
			this.gpbSeikyuNaiyo.Controls.Add(this.txtIchibuFutanKin);
			this.gpbSeikyuNaiyo.Controls.Add(this.txtSonota);
			this.gpbSeikyuNaiyo.Controls.Add(this.txtSankaIryoHosyo);
			this.gpbSeikyuNaiyo.Controls.Add(this.txtSyochTeateRyou);
			this.gpbSeikyuNaiyo.Controls.Add(this.txtKensaYakzaiRyo);
			this.gpbSeikyuNaiyo.Controls.Add(this.txtSinseiKanriHoiku);
			this.gpbSeikyuNaiyo.Controls.Add(this.txtSituryoSagaku);
			this.gpbSeikyuNaiyo.Controls.Add(this.txtNyuinRyou);
			this.gpbSeikyuNaiyo.Controls.Add(this.txtBunbenKaijoRyou);
			this.gpbSeikyuNaiyo.Controls.Add(this.txtBunbenRyou);
			this.gpbSeikyuNaiyo.Controls.Add(this.Label9);
			this.gpbSeikyuNaiyo.Controls.Add(this.lblKohi2KanjyaFutanGaku);
			this.gpbSeikyuNaiyo.Controls.Add(this.lblKohi1KanjyaFutanGaku);
			this.gpbSeikyuNaiyo.Controls.Add(this.lblFukusiSyokujiFutanGaku);
			this.gpbSeikyuNaiyo.Controls.Add(this.lblFukusiSyokujiKaisu);
			this.gpbSeikyuNaiyo.Controls.Add(this.lblKohi1SeikyuTensu);
			this.gpbSeikyuNaiyo.Controls.Add(this.lblKohi2SeikyuTensu);
			this.gpbSeikyuNaiyo.Controls.Add(this.lblSyokujiFutanGaku);
			this.gpbSeikyuNaiyo.Controls.Add(this.lblSyokujiKaisusu);
			this.gpbSeikyuNaiyo.Controls.Add(this.lblFukusiIryoSeikyuGaku);
			this.gpbSeikyuNaiyo.Controls.Add(this.lblFukusiSeikyuTensu);
			this.gpbSeikyuNaiyo.Controls.Add(this.lblHokenSeikyuTensu);
			this.gpbSeikyuNaiyo.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.gpbSeikyuNaiyo.ForeColor = System.Drawing.SystemColors.Highlight;
			this.gpbSeikyuNaiyo.Location = new System.Drawing.Point(22, 358);
			this.gpbSeikyuNaiyo.Name = "gpbSeikyuNaiyo";
			this.gpbSeikyuNaiyo.Size = new System.Drawing.Size(972, 116);
			this.gpbSeikyuNaiyo.TabIndex = 3;
			this.gpbSeikyuNaiyo.TabStop = false;
			this.gpbSeikyuNaiyo.Text = "◆ 請求内容";
			//
			//txtGokeiFutan
			//
			this.txtGokeiFutan.BackColor = System.Drawing.SystemColors.Control;
			this.txtGokeiFutan.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f);
			this.txtGokeiFutan.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtGokeiFutan.Location = new System.Drawing.Point(156, 88);
			this.txtGokeiFutan.MaxLength = 8;
			this.txtGokeiFutan.Name = "txtGokeiFutan";
			this.txtGokeiFutan.PermitChars = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};
			this.txtGokeiFutan.ReadOnly = true;
			this.txtGokeiFutan.Size = new System.Drawing.Size(86, 20);
			this.txtGokeiFutan.TabIndex = 12;
			this.txtGokeiFutan.TabStop = false;
			this.txtGokeiFutan.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtGokeiFutan.Value = "";
			//
			//txtDairiJyuriGaku
			//
			this.txtDairiJyuriGaku.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f);
			this.txtDairiJyuriGaku.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtDairiJyuriGaku.Location = new System.Drawing.Point(373, 88);
			this.txtDairiJyuriGaku.MaxLength = 8;
			this.txtDairiJyuriGaku.Name = "txtDairiJyuriGaku";
			this.txtDairiJyuriGaku.PermitChars = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};
			this.txtDairiJyuriGaku.Size = new System.Drawing.Size(86, 20);
			this.txtDairiJyuriGaku.TabIndex = 11;
			this.txtDairiJyuriGaku.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtDairiJyuriGaku.Value = "";
			//
			//txtIchibuFutanKin
			//
			this.txtIchibuFutanKin.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f);
			this.txtIchibuFutanKin.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtIchibuFutanKin.Location = new System.Drawing.Point(373, 64);
			this.txtIchibuFutanKin.MaxLength = 8;
			this.txtIchibuFutanKin.Name = "txtIchibuFutanKin";
			this.txtIchibuFutanKin.PermitChars = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};
			this.txtIchibuFutanKin.Size = new System.Drawing.Size(86, 20);
			this.txtIchibuFutanKin.TabIndex = 10;
			this.txtIchibuFutanKin.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtIchibuFutanKin.Value = "";
			//
			//txtSonota
			//
			this.txtSonota.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f);
			this.txtSonota.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtSonota.Location = new System.Drawing.Point(156, 64);
			this.txtSonota.MaxLength = 8;
			this.txtSonota.Name = "txtSonota";
			this.txtSonota.PermitChars = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};
			this.txtSonota.Size = new System.Drawing.Size(86, 20);
			this.txtSonota.TabIndex = 9;
			this.txtSonota.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtSonota.Value = "";
			//
			//txtSankaIryoHosyo
			//
			this.txtSankaIryoHosyo.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f);
			this.txtSankaIryoHosyo.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtSankaIryoHosyo.Location = new System.Drawing.Point(815, 43);
			this.txtSankaIryoHosyo.MaxLength = 6;
			this.txtSankaIryoHosyo.Name = "txtSankaIryoHosyo";
			this.txtSankaIryoHosyo.PermitChars = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};
			this.txtSankaIryoHosyo.Size = new System.Drawing.Size(86, 20);
			this.txtSankaIryoHosyo.TabIndex = 8;
			this.txtSankaIryoHosyo.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtSankaIryoHosyo.Value = "";
			//
			//txtSyochTeateRyou
			//
			this.txtSyochTeateRyou.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f);
			this.txtSyochTeateRyou.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtSyochTeateRyou.Location = new System.Drawing.Point(571, 43);
			this.txtSyochTeateRyou.MaxLength = 8;
			this.txtSyochTeateRyou.Name = "txtSyochTeateRyou";
			this.txtSyochTeateRyou.PermitChars = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};
			this.txtSyochTeateRyou.Size = new System.Drawing.Size(86, 20);
			this.txtSyochTeateRyou.TabIndex = 7;
			this.txtSyochTeateRyou.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtSyochTeateRyou.Value = "";
			//
			//txtKensaYakzaiRyo
			//
			this.txtKensaYakzaiRyo.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f);
			this.txtKensaYakzaiRyo.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtKensaYakzaiRyo.Location = new System.Drawing.Point(373, 40);
			this.txtKensaYakzaiRyo.MaxLength = 8;
			this.txtKensaYakzaiRyo.Name = "txtKensaYakzaiRyo";
			this.txtKensaYakzaiRyo.PermitChars = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};
			this.txtKensaYakzaiRyo.Size = new System.Drawing.Size(86, 20);
			this.txtKensaYakzaiRyo.TabIndex = 6;
			this.txtKensaYakzaiRyo.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtKensaYakzaiRyo.Value = "";
			//
			//txtSinseiKanriHoiku
			//
			this.txtSinseiKanriHoiku.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f);
			this.txtSinseiKanriHoiku.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtSinseiKanriHoiku.Location = new System.Drawing.Point(156, 40);
			this.txtSinseiKanriHoiku.MaxLength = 8;
			this.txtSinseiKanriHoiku.Name = "txtSinseiKanriHoiku";
			this.txtSinseiKanriHoiku.PermitChars = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};
			this.txtSinseiKanriHoiku.Size = new System.Drawing.Size(86, 20);
			this.txtSinseiKanriHoiku.TabIndex = 5;
			this.txtSinseiKanriHoiku.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtSinseiKanriHoiku.Value = "";
			//
			//txtSituryoSagaku
			//
			this.txtSituryoSagaku.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f);
			this.txtSituryoSagaku.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtSituryoSagaku.Location = new System.Drawing.Point(373, 16);
			this.txtSituryoSagaku.MaxLength = 8;
			this.txtSituryoSagaku.Name = "txtSituryoSagaku";
			this.txtSituryoSagaku.PermitChars = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};
			this.txtSituryoSagaku.Size = new System.Drawing.Size(86, 20);
			this.txtSituryoSagaku.TabIndex = 2;
			this.txtSituryoSagaku.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtSituryoSagaku.Value = "";
			//
			//txtNyuinRyou
			//
			this.txtNyuinRyou.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f);
			this.txtNyuinRyou.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtNyuinRyou.Location = new System.Drawing.Point(156, 16);
			this.txtNyuinRyou.MaxLength = 8;
			this.txtNyuinRyou.Name = "txtNyuinRyou";
			this.txtNyuinRyou.PermitChars = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};
			this.txtNyuinRyou.Size = new System.Drawing.Size(86, 20);
			this.txtNyuinRyou.TabIndex = 1;
			this.txtNyuinRyou.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtNyuinRyou.Value = "";
			//
			//txtBunbenKaijoRyou
			//
			this.txtBunbenKaijoRyou.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f);
			this.txtBunbenKaijoRyou.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtBunbenKaijoRyou.Location = new System.Drawing.Point(571, 17);
			this.txtBunbenKaijoRyou.MaxLength = 8;
			this.txtBunbenKaijoRyou.Name = "txtBunbenKaijoRyou";
			this.txtBunbenKaijoRyou.PermitChars = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};
			this.txtBunbenKaijoRyou.Size = new System.Drawing.Size(86, 20);
			this.txtBunbenKaijoRyou.TabIndex = 3;
			this.txtBunbenKaijoRyou.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtBunbenKaijoRyou.Value = "";
			//
			//txtBunbenRyou
			//
			this.txtBunbenRyou.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f);
			this.txtBunbenRyou.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtBunbenRyou.Location = new System.Drawing.Point(815, 16);
			this.txtBunbenRyou.MaxLength = 8;
			this.txtBunbenRyou.Name = "txtBunbenRyou";
			this.txtBunbenRyou.PermitChars = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};
			this.txtBunbenRyou.Size = new System.Drawing.Size(86, 20);
			this.txtBunbenRyou.TabIndex = 4;
			this.txtBunbenRyou.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtBunbenRyou.Value = "";
			//
			//Label9
			//
			this.Label9.AutoSize = true;
			this.Label9.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.Label9.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Label9.Location = new System.Drawing.Point(269, 24);
			this.Label9.Name = "Label9";
			this.Label9.Size = new System.Drawing.Size(63, 13);
			this.Label9.TabIndex = 117;
			this.Label9.Text = "室料差額";
			//
			//lblKohi2KanjyaFutanGaku
			//
			this.lblKohi2KanjyaFutanGaku.AutoSize = true;
			this.lblKohi2KanjyaFutanGaku.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblKohi2KanjyaFutanGaku.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblKohi2KanjyaFutanGaku.Location = new System.Drawing.Point(254, 90);
			this.lblKohi2KanjyaFutanGaku.Name = "lblKohi2KanjyaFutanGaku";
			this.lblKohi2KanjyaFutanGaku.Size = new System.Drawing.Size(98, 13);
			this.lblKohi2KanjyaFutanGaku.TabIndex = 107;
			this.lblKohi2KanjyaFutanGaku.Text = "* 代理受取額";
			//
			//lblKohi1KanjyaFutanGaku
			//
			this.lblKohi1KanjyaFutanGaku.AutoSize = true;
			this.lblKohi1KanjyaFutanGaku.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblKohi1KanjyaFutanGaku.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblKohi1KanjyaFutanGaku.Location = new System.Drawing.Point(269, 68);
			this.lblKohi1KanjyaFutanGaku.Name = "lblKohi1KanjyaFutanGaku";
			this.lblKohi1KanjyaFutanGaku.Size = new System.Drawing.Size(91, 13);
			this.lblKohi1KanjyaFutanGaku.TabIndex = 106;
			this.lblKohi1KanjyaFutanGaku.Text = "一部負担金等";
			//
			//lblFukusiSyokujiFutanGaku
			//
			this.lblFukusiSyokujiFutanGaku.AutoSize = true;
			this.lblFukusiSyokujiFutanGaku.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblFukusiSyokujiFutanGaku.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblFukusiSyokujiFutanGaku.Location = new System.Drawing.Point(690, 46);
			this.lblFukusiSyokujiFutanGaku.Name = "lblFukusiSyokujiFutanGaku";
			this.lblFukusiSyokujiFutanGaku.Size = new System.Drawing.Size(119, 13);
			this.lblFukusiSyokujiFutanGaku.TabIndex = 113;
			this.lblFukusiSyokujiFutanGaku.Text = "産科医療補償制度";
			//
			//lblFukusiSyokujiKaisu
			//
			this.lblFukusiSyokujiKaisu.AutoSize = true;
			this.lblFukusiSyokujiKaisu.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblFukusiSyokujiKaisu.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblFukusiSyokujiKaisu.Location = new System.Drawing.Point(474, 46);
			this.lblFukusiSyokujiKaisu.Name = "lblFukusiSyokujiKaisu";
			this.lblFukusiSyokujiKaisu.Size = new System.Drawing.Size(91, 13);
			this.lblFukusiSyokujiKaisu.TabIndex = 109;
			this.lblFukusiSyokujiKaisu.Text = "処置・手当料";
			//
			//lblKohi1SeikyuTensu
			//
			this.lblKohi1SeikyuTensu.AutoSize = true;
			this.lblKohi1SeikyuTensu.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblKohi1SeikyuTensu.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblKohi1SeikyuTensu.Location = new System.Drawing.Point(21, 68);
			this.lblKohi1SeikyuTensu.Name = "lblKohi1SeikyuTensu";
			this.lblKohi1SeikyuTensu.Size = new System.Drawing.Size(49, 13);
			this.lblKohi1SeikyuTensu.TabIndex = 103;
			this.lblKohi1SeikyuTensu.Text = "その他";
			//
			//lblKohi2SeikyuTensu
			//
			this.lblKohi2SeikyuTensu.AutoSize = true;
			this.lblKohi2SeikyuTensu.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblKohi2SeikyuTensu.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblKohi2SeikyuTensu.Location = new System.Drawing.Point(5, 90);
			this.lblKohi2SeikyuTensu.Name = "lblKohi2SeikyuTensu";
			this.lblKohi2SeikyuTensu.Size = new System.Drawing.Size(128, 13);
			this.lblKohi2SeikyuTensu.TabIndex = 104;
			this.lblKohi2SeikyuTensu.Text = "* 妊婦合計負担額";
			//
			//gpbBiko
			//
			this.gpbBiko.Controls.Add(this.txtBiko);
			this.gpbBiko.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.gpbBiko.ForeColor = System.Drawing.SystemColors.Highlight;
			this.gpbBiko.Location = new System.Drawing.Point(22, 480);
			this.gpbBiko.Name = "gpbBiko";
			this.gpbBiko.Size = new System.Drawing.Size(972, 60);
			this.gpbBiko.TabIndex = 4;
			this.gpbBiko.TabStop = false;
			this.gpbBiko.Text = "◆ 備考";
			//
			//txtBiko
			//
			this.txtBiko.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.txtBiko.ImeMode = System.Windows.Forms.ImeMode.On;
			this.txtBiko.Location = new System.Drawing.Point(24, 28);
			this.txtBiko.MaxLength = 60;
			this.txtBiko.Name = "txtBiko";
			this.txtBiko.Size = new System.Drawing.Size(859, 20);
			this.txtBiko.TabIndex = 0;
			//
			//btnDelete
			//
			this.btnDelete.BackColor = System.Drawing.Color.Transparent;
			this.btnDelete.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.btnDelete.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnDelete.Location = new System.Drawing.Point(229, 550);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(99, 29);
			this.btnDelete.TabIndex = 7;
			this.btnDelete.Text = "削除";
			this.btnDelete.UseVisualStyleBackColor = false;
			//
			//gpbMessage
			//
			this.gpbMessage.Controls.Add(this.rtbMessage);
			this.gpbMessage.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.gpbMessage.ForeColor = System.Drawing.SystemColors.Highlight;
			this.gpbMessage.Location = new System.Drawing.Point(22, 585);
			this.gpbMessage.Name = "gpbMessage";
			this.gpbMessage.Size = new System.Drawing.Size(972, 119);
			this.gpbMessage.TabIndex = 106;
			this.gpbMessage.TabStop = false;
			this.gpbMessage.Text = "メッセージ領域";
			//
			//rtbMessage
			//
			this.rtbMessage.BackColor = System.Drawing.SystemColors.Control;
			this.rtbMessage.Font = new System.Drawing.Font("ＭＳ ゴシック", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.rtbMessage.ForeColor = System.Drawing.Color.Red;
			this.rtbMessage.Location = new System.Drawing.Point(8, 22);
			this.rtbMessage.Name = "rtbMessage";
			this.rtbMessage.ReadOnly = true;
			this.rtbMessage.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
			this.rtbMessage.Size = new System.Drawing.Size(958, 86);
			this.rtbMessage.TabIndex = 30;
			this.rtbMessage.TabStop = false;
			this.rtbMessage.Text = "";
			//
			//btnClear
			//
			this.btnClear.BackColor = System.Drawing.Color.Transparent;
			this.btnClear.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.btnClear.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnClear.Location = new System.Drawing.Point(124, 550);
			this.btnClear.Name = "btnClear";
			this.btnClear.Size = new System.Drawing.Size(99, 29);
			this.btnClear.TabIndex = 6;
			this.btnClear.Text = "クリア";
			this.btnClear.UseVisualStyleBackColor = false;
			//
			//UserStatusBar1
			//
			this.UserStatusBar1.BackGroundColor = System.Drawing.SystemColors.Control;
			this.UserStatusBar1.CurrentTime = "2010/04/20 16:27:02 ";
			this.UserStatusBar1.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.UserStatusBar1.FontColor = System.Drawing.SystemColors.ControlText;
			this.UserStatusBar1.Interval = 1000;
			this.UserStatusBar1.Location = new System.Drawing.Point(0, 714);
			this.UserStatusBar1.Name = "UserStatusBar1";
			this.UserStatusBar1.ShowPanels = true;
			this.UserStatusBar1.Size = new System.Drawing.Size(1018, 22);
			this.UserStatusBar1.SizingGrip = false;
			this.UserStatusBar1.TabIndex = 128;
			this.UserStatusBar1.Text = "UserStatusBar1";
			this.UserStatusBar1.UserId = "";
			//
			//txtHokenBango
			//
			this.txtHokenBango.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.txtHokenBango.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtHokenBango.Location = new System.Drawing.Point(403, 26);
			this.txtHokenBango.MaxLength = 8;
			this.txtHokenBango.Name = "txtHokenBango";
			this.txtHokenBango.Size = new System.Drawing.Size(65, 20);
			this.txtHokenBango.TabIndex = 2;
			this.txtHokenBango.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			//
			//lblJyukyuBango
			//
			this.lblJyukyuBango.AutoSize = true;
			this.lblJyukyuBango.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblJyukyuBango.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblJyukyuBango.Location = new System.Drawing.Point(299, 29);
			this.lblJyukyuBango.Name = "lblJyukyuBango";
			this.lblJyukyuBango.Size = new System.Drawing.Size(98, 13);
			this.lblJyukyuBango.TabIndex = 101;
			this.lblJyukyuBango.Text = "* 保険者番号";
			//
			//lblHiHokensyaBango
			//
			this.lblHiHokensyaBango.AutoSize = true;
			this.lblHiHokensyaBango.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Bold);
			this.lblHiHokensyaBango.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblHiHokensyaBango.Location = new System.Drawing.Point(4, 134);
			this.lblHiHokensyaBango.Name = "lblHiHokensyaBango";
			this.lblHiHokensyaBango.Size = new System.Drawing.Size(128, 13);
			this.lblHiHokensyaBango.TabIndex = 106;
			this.lblHiHokensyaBango.Text = "* 被保険者証番号";
			//
			//lblHiHokensyaKigo
			//
			this.lblHiHokensyaKigo.AutoSize = true;
			this.lblHiHokensyaKigo.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblHiHokensyaKigo.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblHiHokensyaKigo.Location = new System.Drawing.Point(21, 109);
			this.lblHiHokensyaKigo.Name = "lblHiHokensyaKigo";
			this.lblHiHokensyaKigo.Size = new System.Drawing.Size(105, 13);
			this.lblHiHokensyaKigo.TabIndex = 105;
			this.lblHiHokensyaKigo.Text = "被保険者証記号";
			//
			//lblSeinenGappi
			//
			this.lblSeinenGappi.AutoSize = true;
			this.lblSeinenGappi.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblSeinenGappi.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblSeinenGappi.Location = new System.Drawing.Point(5, 84);
			this.lblSeinenGappi.Name = "lblSeinenGappi";
			this.lblSeinenGappi.Size = new System.Drawing.Size(83, 13);
			this.lblSeinenGappi.TabIndex = 104;
			this.lblSeinenGappi.Text = "* 生年月日";
			//
			//cmbSeinenGengo
			//
			this.cmbSeinenGengo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSeinenGengo.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.cmbSeinenGengo.FormattingEnabled = true;
			this.cmbSeinenGengo.Location = new System.Drawing.Point(156, 79);
			this.cmbSeinenGengo.Name = "cmbSeinenGengo";
			this.cmbSeinenGengo.Size = new System.Drawing.Size(53, 21);
			this.cmbSeinenGengo.TabIndex = 5;
			//
			//txtNinpuSimei
			//
			this.txtNinpuSimei.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.txtNinpuSimei.ImeMode = System.Windows.Forms.ImeMode.Katakana;
			this.txtNinpuSimei.ImeModeFlg = false;
			this.txtNinpuSimei.Location = new System.Drawing.Point(156, 53);
			this.txtNinpuSimei.MaxLength = 20;
			this.txtNinpuSimei.Name = "txtNinpuSimei";
			this.txtNinpuSimei.Size = new System.Drawing.Size(332, 20);
			this.txtNinpuSimei.TabIndex = 4;
			//
			//cmbFamilyKbn
			//
			this.cmbFamilyKbn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbFamilyKbn.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.cmbFamilyKbn.FormattingEnabled = true;
			this.cmbFamilyKbn.Location = new System.Drawing.Point(738, 26);
			this.cmbFamilyKbn.Name = "cmbFamilyKbn";
			this.cmbFamilyKbn.Size = new System.Drawing.Size(68, 21);
			this.cmbFamilyKbn.TabIndex = 3;
			//
			//txtHiHokensyaKigo
			//
			this.txtHiHokensyaKigo.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.txtHiHokensyaKigo.ImeMode = System.Windows.Forms.ImeMode.On;
			this.txtHiHokensyaKigo.Location = new System.Drawing.Point(156, 106);
			this.txtHiHokensyaKigo.MaxLength = 19;
			this.txtHiHokensyaKigo.Name = "txtHiHokensyaKigo";
			this.txtHiHokensyaKigo.Size = new System.Drawing.Size(332, 20);
			this.txtHiHokensyaKigo.TabIndex = 9;
			//
			//lblWariaiKubun
			//
			this.lblWariaiKubun.AutoSize = true;
			this.lblWariaiKubun.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblWariaiKubun.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblWariaiKubun.Location = new System.Drawing.Point(611, 29);
			this.lblWariaiKubun.Name = "lblWariaiKubun";
			this.lblWariaiKubun.Size = new System.Drawing.Size(121, 13);
			this.lblWariaiKubun.TabIndex = 106;
			this.lblWariaiKubun.Text = "* 本人･家族区分";
			//
			//txtHiHokensyaBango
			//
			this.txtHiHokensyaBango.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.txtHiHokensyaBango.ImeMode = System.Windows.Forms.ImeMode.On;
			this.txtHiHokensyaBango.Location = new System.Drawing.Point(156, 132);
			this.txtHiHokensyaBango.MaxLength = 19;
			this.txtHiHokensyaBango.Name = "txtHiHokensyaBango";
			this.txtHiHokensyaBango.Size = new System.Drawing.Size(332, 20);
			this.txtHiHokensyaBango.TabIndex = 10;
			//
			//lblJyukyusyaSimei
			//
			this.lblJyukyusyaSimei.AutoSize = true;
			this.lblJyukyusyaSimei.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblJyukyusyaSimei.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblJyukyusyaSimei.Location = new System.Drawing.Point(4, 56);
			this.lblJyukyusyaSimei.Name = "lblJyukyusyaSimei";
			this.lblJyukyusyaSimei.Size = new System.Drawing.Size(143, 13);
			this.lblJyukyusyaSimei.TabIndex = 102;
			this.lblJyukyusyaSimei.Text = "* 妊婦氏名（カナ）";
			//
			//gpbJyukyusyaJyoho
			//
			this.gpbJyukyusyaJyoho.CausesValidation = false;
			this.gpbJyukyusyaJyoho.Controls.Add(this.Label13);
			this.gpbJyukyusyaJyoho.Controls.Add(this.txtSeinenDay);
			this.gpbJyukyusyaJyoho.Controls.Add(this.txtSeinenMonth);
			this.gpbJyukyusyaJyoho.Controls.Add(this.Label6);
			this.gpbJyukyusyaJyoho.Controls.Add(this.Label4);
			this.gpbJyukyusyaJyoho.Controls.Add(this.txtSeinenYear);
			this.gpbJyukyusyaJyoho.Controls.Add(this.Label3);
			this.gpbJyukyusyaJyoho.Controls.Add(this.Label12);
			this.gpbJyukyusyaJyoho.Controls.Add(this.cmbSeidoKbn);
			this.gpbJyukyusyaJyoho.Controls.Add(this.lblJyukyusyaSimei);
			this.gpbJyukyusyaJyoho.Controls.Add(this.txtHiHokensyaBango);
			this.gpbJyukyusyaJyoho.Controls.Add(this.lblWariaiKubun);
			this.gpbJyukyusyaJyoho.Controls.Add(this.txtHiHokensyaKigo);
			this.gpbJyukyusyaJyoho.Controls.Add(this.cmbFamilyKbn);
			this.gpbJyukyusyaJyoho.Controls.Add(this.txtNinpuSimei);
			this.gpbJyukyusyaJyoho.Controls.Add(this.cmbSeinenGengo);
			this.gpbJyukyusyaJyoho.Controls.Add(this.lblSeinenGappi);
			this.gpbJyukyusyaJyoho.Controls.Add(this.lblHiHokensyaKigo);
			this.gpbJyukyusyaJyoho.Controls.Add(this.lblHiHokensyaBango);
			this.gpbJyukyusyaJyoho.Controls.Add(this.lblJyukyuBango);
			this.gpbJyukyusyaJyoho.Controls.Add(this.txtHokenBango);
			this.gpbJyukyusyaJyoho.Font = new System.Drawing.Font("ＭＳ ゴシック", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.gpbJyukyusyaJyoho.ForeColor = System.Drawing.SystemColors.Highlight;
			this.gpbJyukyusyaJyoho.Location = new System.Drawing.Point(22, 69);
			this.gpbJyukyusyaJyoho.Name = "gpbJyukyusyaJyoho";
			this.gpbJyukyusyaJyoho.Size = new System.Drawing.Size(972, 158);
			this.gpbJyukyusyaJyoho.TabIndex = 1;
			this.gpbJyukyusyaJyoho.TabStop = false;
			this.gpbJyukyusyaJyoho.Text = "◆ 妊婦情報";
			//
			//Label13
			//
			this.Label13.AutoSize = true;
			this.Label13.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.Label13.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Label13.Location = new System.Drawing.Point(376, 84);
			this.Label13.Name = "Label13";
			this.Label13.Size = new System.Drawing.Size(21, 13);
			this.Label13.TabIndex = 163;
			this.Label13.Text = "日";
			//
			//txtSeinenDay
			//
			this.txtSeinenDay.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f);
			this.txtSeinenDay.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtSeinenDay.Location = new System.Drawing.Point(340, 79);
			this.txtSeinenDay.MaxLength = 2;
			this.txtSeinenDay.Name = "txtSeinenDay";
			this.txtSeinenDay.PermitChars = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};
			this.txtSeinenDay.Size = new System.Drawing.Size(30, 20);
			this.txtSeinenDay.TabIndex = 8;
			this.txtSeinenDay.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtSeinenDay.Value = "";
			//
			//txtSeinenMonth
			//
			this.txtSeinenMonth.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f);
			this.txtSeinenMonth.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtSeinenMonth.Location = new System.Drawing.Point(276, 79);
			this.txtSeinenMonth.MaxLength = 2;
			this.txtSeinenMonth.Name = "txtSeinenMonth";
			this.txtSeinenMonth.PermitChars = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};
			this.txtSeinenMonth.Size = new System.Drawing.Size(30, 20);
			this.txtSeinenMonth.TabIndex = 7;
			this.txtSeinenMonth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtSeinenMonth.Value = "";
			//
			//Label6
			//
			this.Label6.AutoSize = true;
			this.Label6.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.Label6.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Label6.Location = new System.Drawing.Point(311, 84);
			this.Label6.Name = "Label6";
			this.Label6.Size = new System.Drawing.Size(21, 13);
			this.Label6.TabIndex = 160;
			this.Label6.Text = "月";
			//
			//Label4
			//
			this.Label4.AutoSize = true;
			this.Label4.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.Label4.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Label4.Location = new System.Drawing.Point(248, 84);
			this.Label4.Name = "Label4";
			this.Label4.Size = new System.Drawing.Size(21, 13);
			this.Label4.TabIndex = 159;
			this.Label4.Text = "年";
			//
			//txtSeinenYear
			//
			this.txtSeinenYear.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f);
			this.txtSeinenYear.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtSeinenYear.Location = new System.Drawing.Point(215, 79);
			this.txtSeinenYear.MaxLength = 2;
			this.txtSeinenYear.Name = "txtSeinenYear";
			this.txtSeinenYear.PermitChars = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};
			this.txtSeinenYear.Size = new System.Drawing.Size(30, 20);
			this.txtSeinenYear.TabIndex = 6;
			this.txtSeinenYear.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtSeinenYear.Value = "";
			//
			//Label3
			//
			this.Label3.AutoSize = true;
			this.Label3.Font = new System.Drawing.Font("ＭＳ ゴシック", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.Label3.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Label3.Location = new System.Drawing.Point(494, 60);
			this.Label3.Name = "Label3";
			this.Label3.Size = new System.Drawing.Size(269, 11);
			this.Label3.TabIndex = 109;
			this.Label3.Text = "※姓と名の間に１文字スペースを空けてください";
			//
			//Label12
			//
			this.Label12.AutoSize = true;
			this.Label12.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.Label12.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Label12.Location = new System.Drawing.Point(4, 29);
			this.Label12.Name = "Label12";
			this.Label12.Size = new System.Drawing.Size(83, 13);
			this.Label12.TabIndex = 108;
			this.Label12.Text = "* 制度区分";
			//
			//cmbSeidoKbn
			//
			this.cmbSeidoKbn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSeidoKbn.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.cmbSeidoKbn.FormattingEnabled = true;
			this.cmbSeidoKbn.Location = new System.Drawing.Point(156, 26);
			this.cmbSeidoKbn.Name = "cmbSeidoKbn";
			this.cmbSeidoKbn.Size = new System.Drawing.Size(68, 21);
			this.cmbSeidoKbn.TabIndex = 1;
			//
			//gpbSyusanJyoho
			//
			this.gpbSyusanJyoho.CausesValidation = false;
			this.gpbSyusanJyoho.Controls.Add(this.Label16);
			this.gpbSyusanJyoho.Controls.Add(this.txtShusanDay);
			this.gpbSyusanJyoho.Controls.Add(this.Label15);
			this.gpbSyusanJyoho.Controls.Add(this.txtShusanMonth);
			this.gpbSyusanJyoho.Controls.Add(this.Label14);
			this.gpbSyusanJyoho.Controls.Add(this.txtShusanYear);
			this.gpbSyusanJyoho.Controls.Add(this.txtNyuinNisu);
			this.gpbSyusanJyoho.Controls.Add(this.txtZaitaiShu);
			this.gpbSyusanJyoho.Controls.Add(this.Label11);
			this.gpbSyusanJyoho.Controls.Add(this.cmbSankaIryoSeido);
			this.gpbSyusanJyoho.Controls.Add(this.cmbBunbenKbn);
			this.gpbSyusanJyoho.Controls.Add(this.Label10);
			this.gpbSyusanJyoho.Controls.Add(this.cmbShussanVol);
			this.gpbSyusanJyoho.Controls.Add(this.Label1);
			this.gpbSyusanJyoho.Controls.Add(this.Label2);
			this.gpbSyusanJyoho.Controls.Add(this.cmbSizanUm);
			this.gpbSyusanJyoho.Controls.Add(this.cmbShusanGengo);
			this.gpbSyusanJyoho.Controls.Add(this.Label5);
			this.gpbSyusanJyoho.Controls.Add(this.Label7);
			this.gpbSyusanJyoho.Controls.Add(this.Label8);
			this.gpbSyusanJyoho.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.gpbSyusanJyoho.ForeColor = System.Drawing.SystemColors.Highlight;
			this.gpbSyusanJyoho.Location = new System.Drawing.Point(22, 233);
			this.gpbSyusanJyoho.Name = "gpbSyusanJyoho";
			this.gpbSyusanJyoho.Size = new System.Drawing.Size(972, 116);
			this.gpbSyusanJyoho.TabIndex = 2;
			this.gpbSyusanJyoho.TabStop = false;
			this.gpbSyusanJyoho.Text = "◆ 出産情報";
			//
			//Label16
			//
			this.Label16.AutoSize = true;
			this.Label16.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.Label16.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Label16.Location = new System.Drawing.Point(376, 60);
			this.Label16.Name = "Label16";
			this.Label16.Size = new System.Drawing.Size(21, 13);
			this.Label16.TabIndex = 164;
			this.Label16.Text = "日";
			//
			//txtShusanDay
			//
			this.txtShusanDay.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f);
			this.txtShusanDay.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtShusanDay.Location = new System.Drawing.Point(340, 55);
			this.txtShusanDay.MaxLength = 2;
			this.txtShusanDay.Name = "txtShusanDay";
			this.txtShusanDay.PermitChars = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};
			this.txtShusanDay.Size = new System.Drawing.Size(30, 20);
			this.txtShusanDay.TabIndex = 7;
			this.txtShusanDay.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtShusanDay.Value = "";
			//
			//Label15
			//
			this.Label15.AutoSize = true;
			this.Label15.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.Label15.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Label15.Location = new System.Drawing.Point(311, 60);
			this.Label15.Name = "Label15";
			this.Label15.Size = new System.Drawing.Size(21, 13);
			this.Label15.TabIndex = 162;
			this.Label15.Text = "月";
			//
			//txtShusanMonth
			//
			this.txtShusanMonth.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f);
			this.txtShusanMonth.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtShusanMonth.Location = new System.Drawing.Point(276, 55);
			this.txtShusanMonth.MaxLength = 2;
			this.txtShusanMonth.Name = "txtShusanMonth";
			this.txtShusanMonth.PermitChars = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};
			this.txtShusanMonth.Size = new System.Drawing.Size(30, 20);
			this.txtShusanMonth.TabIndex = 6;
			this.txtShusanMonth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtShusanMonth.Value = "";
			//
			//Label14
			//
			this.Label14.AutoSize = true;
			this.Label14.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.Label14.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Label14.Location = new System.Drawing.Point(248, 60);
			this.Label14.Name = "Label14";
			this.Label14.Size = new System.Drawing.Size(21, 13);
			this.Label14.TabIndex = 160;
			this.Label14.Text = "年";
			//
			//txtShusanYear
			//
			this.txtShusanYear.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f);
			this.txtShusanYear.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtShusanYear.Location = new System.Drawing.Point(215, 55);
			this.txtShusanYear.MaxLength = 2;
			this.txtShusanYear.Name = "txtShusanYear";
			this.txtShusanYear.PermitChars = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};
			this.txtShusanYear.Size = new System.Drawing.Size(30, 20);
			this.txtShusanYear.TabIndex = 5;
			this.txtShusanYear.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtShusanYear.Value = "";
			//
			//txtNyuinNisu
			//
			this.txtNyuinNisu.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f);
			this.txtNyuinNisu.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtNyuinNisu.Location = new System.Drawing.Point(700, 83);
			this.txtNyuinNisu.MaxLength = 3;
			this.txtNyuinNisu.Name = "txtNyuinNisu";
			this.txtNyuinNisu.PermitChars = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};
			this.txtNyuinNisu.Size = new System.Drawing.Size(42, 20);
			this.txtNyuinNisu.TabIndex = 10;
			this.txtNyuinNisu.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtNyuinNisu.Value = "";
			//
			//txtZaitaiShu
			//
			this.txtZaitaiShu.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f);
			this.txtZaitaiShu.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.txtZaitaiShu.Location = new System.Drawing.Point(700, 51);
			this.txtZaitaiShu.MaxLength = 2;
			this.txtZaitaiShu.Name = "txtZaitaiShu";
			this.txtZaitaiShu.PermitChars = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};
			this.txtZaitaiShu.Size = new System.Drawing.Size(42, 20);
			this.txtZaitaiShu.TabIndex = 8;
			this.txtZaitaiShu.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtZaitaiShu.Value = "";
			//
			//Label11
			//
			this.Label11.AutoSize = true;
			this.Label11.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.Label11.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Label11.Location = new System.Drawing.Point(6, 90);
			this.Label11.Name = "Label11";
			this.Label11.Size = new System.Drawing.Size(143, 13);
			this.Label11.TabIndex = 111;
			this.Label11.Text = "* 産科医療補償制度";
			//
			//cmbSankaIryoSeido
			//
			this.cmbSankaIryoSeido.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSankaIryoSeido.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.cmbSankaIryoSeido.FormattingEnabled = true;
			this.cmbSankaIryoSeido.Location = new System.Drawing.Point(156, 86);
			this.cmbSankaIryoSeido.Name = "cmbSankaIryoSeido";
			this.cmbSankaIryoSeido.Size = new System.Drawing.Size(126, 21);
			this.cmbSankaIryoSeido.TabIndex = 9;
			//
			//cmbBunbenKbn
			//
			this.cmbBunbenKbn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbBunbenKbn.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.cmbBunbenKbn.FormattingEnabled = true;
			this.cmbBunbenKbn.Location = new System.Drawing.Point(156, 22);
			this.cmbBunbenKbn.Name = "cmbBunbenKbn";
			this.cmbBunbenKbn.Size = new System.Drawing.Size(98, 21);
			this.cmbBunbenKbn.TabIndex = 1;
			//
			//Label10
			//
			this.Label10.AutoSize = true;
			this.Label10.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.Label10.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Label10.Location = new System.Drawing.Point(6, 25);
			this.Label10.Name = "Label10";
			this.Label10.Size = new System.Drawing.Size(83, 13);
			this.Label10.TabIndex = 108;
			this.Label10.Text = "* 分娩区分";
			//
			//cmbShussanVol
			//
			this.cmbShussanVol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbShussanVol.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.cmbShussanVol.FormattingEnabled = true;
			this.cmbShussanVol.Location = new System.Drawing.Point(700, 21);
			this.cmbShussanVol.Name = "cmbShussanVol";
			this.cmbShussanVol.Size = new System.Drawing.Size(42, 21);
			this.cmbShussanVol.TabIndex = 3;
			//
			//Label1
			//
			this.Label1.AutoSize = true;
			this.Label1.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.Label1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Label1.Location = new System.Drawing.Point(611, 54);
			this.Label1.Name = "Label1";
			this.Label1.Size = new System.Drawing.Size(83, 13);
			this.Label1.TabIndex = 102;
			this.Label1.Text = "* 在胎週数";
			//
			//Label2
			//
			this.Label2.AutoSize = true;
			this.Label2.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.Label2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Label2.Location = new System.Drawing.Point(299, 25);
			this.Label2.Name = "Label2";
			this.Label2.Size = new System.Drawing.Size(83, 13);
			this.Label2.TabIndex = 106;
			this.Label2.Text = "* 死産有無";
			//
			//cmbSizanUm
			//
			this.cmbSizanUm.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSizanUm.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.cmbSizanUm.FormattingEnabled = true;
			this.cmbSizanUm.Location = new System.Drawing.Point(388, 21);
			this.cmbSizanUm.Name = "cmbSizanUm";
			this.cmbSizanUm.Size = new System.Drawing.Size(91, 21);
			this.cmbSizanUm.TabIndex = 2;
			//
			//cmbShusanGengo
			//
			this.cmbShusanGengo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbShusanGengo.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.cmbShusanGengo.FormattingEnabled = true;
			this.cmbShusanGengo.Location = new System.Drawing.Point(156, 54);
			this.cmbShusanGengo.Name = "cmbShusanGengo";
			this.cmbShusanGengo.Size = new System.Drawing.Size(53, 21);
			this.cmbShusanGengo.TabIndex = 4;
			//
			//Label5
			//
			this.Label5.AutoSize = true;
			this.Label5.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.Label5.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Label5.Location = new System.Drawing.Point(6, 57);
			this.Label5.Name = "Label5";
			this.Label5.Size = new System.Drawing.Size(98, 13);
			this.Label5.TabIndex = 104;
			this.Label5.Text = "* 出産年月日";
			//
			//Label7
			//
			this.Label7.AutoSize = true;
			this.Label7.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.Label7.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Label7.Location = new System.Drawing.Point(611, 25);
			this.Label7.Name = "Label7";
			this.Label7.Size = new System.Drawing.Size(68, 13);
			this.Label7.TabIndex = 105;
			this.Label7.Text = "* 出産数";
			//
			//Label8
			//
			this.Label8.AutoSize = true;
			this.Label8.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Bold);
			this.Label8.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Label8.Location = new System.Drawing.Point(611, 86);
			this.Label8.Name = "Label8";
			this.Label8.Size = new System.Drawing.Size(83, 13);
			this.Label8.TabIndex = 106;
			this.Label8.Text = "* 入院日数";
			//
			//cmbTeisyutsusaki
			//
			this.cmbTeisyutsusaki.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbTeisyutsusaki.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.cmbTeisyutsusaki.FormattingEnabled = true;
			this.cmbTeisyutsusaki.Location = new System.Drawing.Point(124, 37);
			this.cmbTeisyutsusaki.Name = "cmbTeisyutsusaki";
			this.cmbTeisyutsusaki.Size = new System.Drawing.Size(187, 21);
			this.cmbTeisyutsusaki.TabIndex = 158;
			//
			//lblTeisyutuSaki
			//
			this.lblTeisyutuSaki.AutoSize = true;
			this.lblTeisyutuSaki.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.lblTeisyutuSaki.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblTeisyutuSaki.Location = new System.Drawing.Point(28, 40);
			this.lblTeisyutuSaki.Name = "lblTeisyutuSaki";
			this.lblTeisyutuSaki.Size = new System.Drawing.Size(68, 13);
			this.lblTeisyutuSaki.TabIndex = 157;
			this.lblTeisyutuSaki.Text = "* 提出先";
			//
			//Label17
			//
			this.Label17.AutoSize = true;
			this.Label17.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
			this.Label17.ForeColor = System.Drawing.Color.Red;
			this.Label17.Location = new System.Drawing.Point(827, 50);
			this.Label17.Name = "Label17";
			this.Label17.Size = new System.Drawing.Size(167, 16);
			this.Label17.TabIndex = 159;
			this.Label17.Text = "*は入力必須項目です";
			//
			//frmEditData
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(1018, 736);
			this.Controls.Add(this.Label17);
			this.Controls.Add(this.cmbTeisyutsusaki);
			this.Controls.Add(this.lblTeisyutuSaki);
			this.Controls.Add(this.gpbSyusanJyoho);
			this.Controls.Add(this.lblSeikyuNen);
			this.Controls.Add(this.UserStatusBar1);
			this.Controls.Add(this.lblSeikyuTuki);
			this.Controls.Add(this.btnClear);
			this.Controls.Add(this.lblSeikyuGengo);
			this.Controls.Add(this.lblKabetu);
			this.Controls.Add(this.lblSeikyuTuki1);
			this.Controls.Add(this.lblSeikyuNen1);
			this.Controls.Add(this.gpbMessage);
			this.Controls.Add(this.lblSeikyuNenGetu);
			this.Controls.Add(this.lblKabetu1);
			this.Controls.Add(this.btnDelete);
			this.Controls.Add(this.gpbBiko);
			this.Controls.Add(this.gpbSeikyuNaiyo);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.btnUpdate);
			this.Controls.Add(this.lblKikanName);
			this.Controls.Add(this.lblKikanCD);
			this.Controls.Add(this.gpbJyukyusyaJyoho);
			this.Controls.Add(this.lblKikan1);
			this.ForeColor = System.Drawing.SystemColors.GradientActiveCaption;
			this.Icon = (System.Drawing.Icon) (resources.GetObject("$this.Icon"));
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(1024, 768);
			this.Name = "frmEditData";
			this.Text = "出産育児一時金請求書データ作成 - 訂正";
			this.gpbSeikyuNaiyo.ResumeLayout(false);
			this.gpbSeikyuNaiyo.PerformLayout();
			this.gpbBiko.ResumeLayout(false);
			this.gpbBiko.PerformLayout();
			this.gpbMessage.ResumeLayout(false);
			this.gpbJyukyusyaJyoho.ResumeLayout(false);
			this.gpbJyukyusyaJyoho.PerformLayout();
			this.gpbSyusanJyoho.ResumeLayout(false);
			this.gpbSyusanJyoho.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
	}
	
}
