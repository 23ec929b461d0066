/*
 * Runs a WinForms screen that edits one record of facility details: prefecture, facility code,
 * department, management number and name. That record is saved as a single comma-separated line.
 * On Load the form applies the configured colour scheme, fills the two combo boxes from code lists
 * and clears the text boxes, then reads the saved file, if there is one, back into the controls.
 * The confirm button runs single-field checks and, only when those pass, cross-field checks on the
 * management number, then writes the five values in the order the loader reads them. Errors go to
 * the read-only message box, and each step logs start and end messages through the shared
 * LogComposer.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Publics.Share.Util;
using Publics.Share.WM.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

namespace TORLARA
{
    [DesignerGenerated()]
    public partial class frmMedicalInfo : CommonForm
    {
        private IContainer components;
        /// <summary>
        /// Backing field for btnBack; only assignments through the property, as InitializeComponent
        /// makes, attach the Click handler.
        /// </summary>
        private Button _btnBack;

        internal virtual Button btnBack
        {
            get
            {
                return _btnBack;
            }

            // When the button is replaced, Click is removed from the old button before being added
            // to the new one. The handler therefore never fires twice or stays on a discarded
            // button.
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = btnBack_Click;
                var button = _btnBack;
                if (button != null)
                {
                    button.Click -= handler;
                }

                _btnBack = value;
                button = _btnBack;
                if (button != null)
                {
                    button.Click += handler;
                }
            }
        }

        /// <summary>
        /// Backing field for btnKakutei; the Click handler is attached only when the property is
        /// assigned.
        /// </summary>
        private Button _btnKakutei;
        internal virtual Button btnKakutei
        {
            get
            {
                return _btnKakutei;
            }

            // Same rewiring as btnBack, for cmdKakute_Click.
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = cmdKakute_Click;
                var button = _btnKakutei;
                if (button != null)
                {
                    button.Click -= handler;
                }

                _btnKakutei = value;
                button = _btnKakutei;
                if (button != null)
                {
                    button.Click += handler;
                }
            }
        }

        /// <summary>
        /// These controls carry no handlers, so their synchronized setters only store the new
        /// control.
        /// </summary>
        private TextBox _txtKikanName;
        internal virtual TextBox txtKikanName
        {
            get
            {
                return _txtKikanName;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _txtKikanName = value;
            }
        }

        private Label _lblKikanName;
        internal virtual Label lblKikanName
        {
            get
            {
                return _lblKikanName;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _lblKikanName = value;
            }
        }

        /// <summary>
        /// Set up in InitializeComponent with a 1000 interval; its background is recoloured by
        /// WindowColorEdit when a colour scheme is active.
        /// </summary>
        private UserStatusBar _UserStatusBar1;

        internal virtual UserStatusBar UserStatusBar1
        {
            get
            {
                return _UserStatusBar1;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _UserStatusBar1 = value;
            }
        }

        private Label _lblKikanCD;
        internal virtual Label lblKikanCD
        {
            get
            {
                return _lblKikanCD;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _lblKikanCD = value;
            }
        }

        private Label _lblTodofuken;
        internal virtual Label lblTodofuken
        {
            get
            {
                return _lblTodofuken;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _lblTodofuken = value;
            }
        }

        private Label _lblKabetu;
        internal virtual Label lblKabetu
        {
            get
            {
                return _lblKabetu;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _lblKabetu = value;
            }
        }

        /// <summary>
        /// Its SelectedValue is saved as the third field and checked against the CWBA002 code
        /// values in TankoumokuCheck.
        /// </summary>
        private ComboBox _cmbKabetu;
        internal virtual ComboBox cmbKabetu
        {
            get
            {
                return _cmbKabetu;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _cmbKabetu = value;
            }
        }

        private GroupBox _gpbMessage;
        internal virtual GroupBox gpbMessage
        {
            get
            {
                return _gpbMessage;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _gpbMessage = value;
            }
        }

        private GroupBox _gpbKihon;
        internal virtual GroupBox gpbKihon
        {
            get
            {
                return _gpbKihon;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _gpbKihon = value;
            }
        }

        private Label _lblSogoIppanKubun;
        internal virtual Label lblSogoIppanKubun
        {
            get
            {
                return _lblSogoIppanKubun;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _lblSogoIppanKubun = value;
            }
        }

        /// <summary>
        /// Every error report on this screen ends up here: syokiHyoji and TankoumokuCheck reset it,
        /// nyuryokuCheck fills it with check errors, and each catch block passes it by ref to
        /// OutputErrInfo.
        /// </summary>
        private RichTextBox _rtbMessage;
        internal virtual RichTextBox rtbMessage
        {
            get
            {
                return _rtbMessage;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _rtbMessage = value;
            }
        }

        /// <summary>
        /// Its designer MaxLength of 10 matches the fixed-length argument "10" used in
        /// TankoumokuCheck.
        /// </summary>
        private TextBox _txtBunbenKikancd;
        internal virtual TextBox txtBunbenKikancd
        {
            get
            {
                return _txtBunbenKikancd;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _txtBunbenKikancd = value;
            }
        }

        /// <summary>
        /// Its designer MaxLength of 7 matches the fixed-length argument "7" used in
        /// TankoumokuCheck.
        /// </summary>
        private TextBox _txtKikanCD;
        internal virtual TextBox txtKikanCD
        {
            get
            {
                return _txtKikanCD;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _txtKikanCD = value;
            }
        }

        /// <summary>
        /// Its SelectedValue is saved as the first field and compared by SoukanCheck with
        /// characters four and five of the management number.
        /// </summary>
        private ComboBox _cmbFuken;
        internal virtual ComboBox cmbFuken
        {
            get
            {
                return _cmbFuken;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _cmbFuken = value;
            }
        }

        private Label _Label1;
        internal virtual Label Label1
        {
            get
            {
                return _Label1;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Label1 = value;
            }
        }

        /// <summary>
        /// Gets its FuncId in the Load handler; each handler and helper below logs a start and an
        /// end message through it.
        /// </summary>
        private LogComposer logs;
        /// <summary>
        /// Shared error helper used by syokiHyoji, medicalInfoFileMake, nyuryokuCheck, SoukanCheck
        /// and cmdKakute_Click; TankoumokuCheck declares a local of the same name that hides it.
        /// </summary>
        private CommErr commErr;
        /// <summary>
        /// Stays empty until the Load handler builds it, and both reading and writing use this one
        /// value.
        /// </summary>
        private string filePath;
        /// <summary>
        /// The logger and error helper are created before InitializeComponent, so both exist by the
        /// time Load fires.
        /// </summary>
        public frmMedicalInfo()
        {
            // Load is hooked in the constructor, so the saved file is read each time the form
            // loads.
            Load += frm_MedicalInfo_Load;
            logs = new LogComposer();
            commErr = new CommErr();
            filePath = "";
            InitializeComponent();
        }

        /// <summary>
        /// base.Dispose sits in finally, so it runs even if disposing the container throws.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Designer layout. The sample texts in the text boxes only fill the form at design time,
        /// because syokiHyoji clears all three on Load. MaxLength caps typed input at 7, 10 and 40
        /// characters for the code, the management number and the name. SuspendLayout and
        /// ResumeLayout bracket the setup so layout is computed once at the end.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMedicalInfo));
            lblKikanName = new Label();
            txtKikanName = new TextBox();
            btnBack = new Button();
            btnKakutei = new Button();
            lblKikanCD = new Label();
            lblTodofuken = new Label();
            lblKabetu = new Label();
            cmbKabetu = new ComboBox();
            gpbMessage = new GroupBox();
            rtbMessage = new RichTextBox();
            gpbKihon = new GroupBox();
            cmbFuken = new ComboBox();
            txtBunbenKikancd = new TextBox();
            lblSogoIppanKubun = new Label();
            txtKikanCD = new TextBox();
            Label1 = new Label();
            UserStatusBar1 = new UserStatusBar();
            gpbMessage.SuspendLayout();
            gpbKihon.SuspendLayout();
            SuspendLayout();
            lblKikanName.AutoSize = true;
            lblKikanName.Font = new System.Drawing.Font("ＭＳ ゴシック", 18f, FontStyle.Bold, GraphicsUnit.Point, Conversions.ToByte(128));
            lblKikanName.ForeColor = SystemColors.ControlText;
            lblKikanName.Location = new System.Drawing.Point(19, 249);
            lblKikanName.Name = "lblKikanName";
            lblKikanName.Size = new System.Drawing.Size(211, 24);
            lblKikanName.TabIndex = 12;
            lblKikanName.Text = "* 医療機関等名称";
            txtKikanName.Font = new System.Drawing.Font("ＭＳ ゴシック", 15.75f, FontStyle.Regular, GraphicsUnit.Point, Conversions.ToByte(128));
            txtKikanName.ForeColor = SystemColors.WindowText;
            txtKikanName.ImeMode = ImeMode.On;
            txtKikanName.Location = new System.Drawing.Point(284, 249);
            txtKikanName.MaxLength = 40;
            txtKikanName.Name = "txtKikanName";
            txtKikanName.Size = new System.Drawing.Size(453, 28);
            txtKikanName.TabIndex = 5;
            txtKikanName.Text = "零一二三四五六七八九零一二三四五六七八九";
            btnBack.BackColor = Color.Transparent;
            btnBack.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 14.25f, FontStyle.Bold, GraphicsUnit.Point, Conversions.ToByte(128));
            btnBack.ForeColor = SystemColors.ControlText;
            btnBack.Location = new System.Drawing.Point(890, 485);
            btnBack.Name = "btnBack";
            btnBack.Size = new System.Drawing.Size(100, 30);
            btnBack.TabIndex = 6;
            btnBack.Text = "戻る";
            btnBack.UseVisualStyleBackColor = false;
            btnKakutei.BackColor = Color.Transparent;
            btnKakutei.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 14.25f, FontStyle.Bold, GraphicsUnit.Point, Conversions.ToByte(128));
            btnKakutei.ForeColor = SystemColors.ControlText;
            btnKakutei.Location = new System.Drawing.Point(29, 483);
            btnKakutei.Name = "btnKakutei";
            btnKakutei.Size = new System.Drawing.Size(100, 30);
            btnKakutei.TabIndex = 5;
            btnKakutei.Text = "確定";
            btnKakutei.UseVisualStyleBackColor = false;
            lblKikanCD.AutoSize = true;
            lblKikanCD.Font = new System.Drawing.Font("ＭＳ ゴシック", 18f, FontStyle.Bold, GraphicsUnit.Point, Conversions.ToByte(128));
            lblKikanCD.ForeColor = SystemColors.ControlText;
            lblKikanCD.Location = new System.Drawing.Point(19, 149);
            lblKikanCD.Name = "lblKikanCD";
            lblKikanCD.Size = new System.Drawing.Size(236, 24);
            lblKikanCD.TabIndex = 22;
            lblKikanCD.Text = "* 医療機関等コード";
            lblTodofuken.AutoSize = true;
            lblTodofuken.Font = new System.Drawing.Font("ＭＳ ゴシック", 18f, FontStyle.Bold, GraphicsUnit.Point, Conversions.ToByte(128));
            lblTodofuken.ForeColor = SystemColors.ControlText;
            lblTodofuken.Location = new System.Drawing.Point(19, 49);
            lblTodofuken.Name = "lblTodofuken";
            lblTodofuken.Size = new System.Drawing.Size(136, 24);
            lblTodofuken.TabIndex = 25;
            lblTodofuken.Text = "* 都道府県";
            lblKabetu.AutoSize = true;
            lblKabetu.Font = new System.Drawing.Font("ＭＳ ゴシック", 18f, FontStyle.Bold, GraphicsUnit.Point, Conversions.ToByte(128));
            lblKabetu.ForeColor = SystemColors.ControlText;
            lblKabetu.Location = new System.Drawing.Point(19, 99);
            lblKabetu.Name = "lblKabetu";
            lblKabetu.Size = new System.Drawing.Size(86, 24);
            lblKabetu.TabIndex = 45;
            lblKabetu.Text = "* 科別";
            cmbKabetu.BackColor = Color.White;
            cmbKabetu.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbKabetu.Font = new System.Drawing.Font("ＭＳ ゴシック", 15.75f, FontStyle.Regular, GraphicsUnit.Point, Conversions.ToByte(128));
            cmbKabetu.FormattingEnabled = true;
            cmbKabetu.Items.AddRange(new object[] { "医科", "歯科", "調剤", "訪問" });
            cmbKabetu.Location = new System.Drawing.Point(284, 99);
            cmbKabetu.Name = "cmbKabetu";
            cmbKabetu.Size = new System.Drawing.Size(130, 29);
            cmbKabetu.TabIndex = 2;
            gpbMessage.Controls.Add(rtbMessage);
            gpbMessage.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 15.75f, FontStyle.Bold, GraphicsUnit.Point, Conversions.ToByte(128));
            gpbMessage.ForeColor = SystemColors.Highlight;
            gpbMessage.Location = new System.Drawing.Point(29, 521);
            gpbMessage.Name = "gpbMessage";
            gpbMessage.Size = new System.Drawing.Size(961, 186);
            gpbMessage.TabIndex = 3;
            gpbMessage.TabStop = false;
            gpbMessage.Text = "メッセージ領域";
            rtbMessage.Font = new System.Drawing.Font("ＭＳ ゴシック", 9f, FontStyle.Regular, GraphicsUnit.Point, Conversions.ToByte(128));
            rtbMessage.ForeColor = Color.Red;
            rtbMessage.Location = new System.Drawing.Point(6, 27);
            rtbMessage.Name = "rtbMessage";
            rtbMessage.ReadOnly = true;
            rtbMessage.ScrollBars = RichTextBoxScrollBars.ForcedVertical;
            rtbMessage.Size = new System.Drawing.Size(949, 153);
            rtbMessage.TabIndex = 31;
            rtbMessage.TabStop = false;
            rtbMessage.Text = resources.GetString("rtbMessage.Text");
            gpbKihon.Controls.Add(cmbFuken);
            gpbKihon.Controls.Add(txtBunbenKikancd);
            gpbKihon.Controls.Add(lblSogoIppanKubun);
            gpbKihon.Controls.Add(lblTodofuken);
            gpbKihon.Controls.Add(txtKikanCD);
            gpbKihon.Controls.Add(txtKikanName);
            gpbKihon.Controls.Add(cmbKabetu);
            gpbKihon.Controls.Add(lblKikanName);
            gpbKihon.Controls.Add(lblKabetu);
            gpbKihon.Controls.Add(lblKikanCD);
            gpbKihon.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 21.75f, FontStyle.Bold, GraphicsUnit.Point, Conversions.ToByte(128));
            gpbKihon.ForeColor = SystemColors.Highlight;
            gpbKihon.Location = new System.Drawing.Point(29, 43);
            gpbKihon.Name = "gpbKihon";
            gpbKihon.Size = new System.Drawing.Size(961, 305);
            gpbKihon.TabIndex = 1;
            gpbKihon.TabStop = false;
            gpbKihon.Text = "◆ 基本情報";
            cmbFuken.BackColor = Color.White;
            cmbFuken.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbFuken.Font = new System.Drawing.Font("ＭＳ ゴシック", 15.75f, FontStyle.Regular, GraphicsUnit.Point, Conversions.ToByte(128));
            cmbFuken.FormattingEnabled = true;
            cmbFuken.Location = new System.Drawing.Point(284, 49);
            cmbFuken.Name = "cmbFuken";
            cmbFuken.Size = new System.Drawing.Size(130, 29);
            cmbFuken.TabIndex = 1;
            txtBunbenKikancd.Font = new System.Drawing.Font("ＭＳ ゴシック", 15.75f, FontStyle.Regular, GraphicsUnit.Point, Conversions.ToByte(128));
            txtBunbenKikancd.ImeMode = ImeMode.Disable;
            txtBunbenKikancd.Location = new System.Drawing.Point(284, 199);
            txtBunbenKikancd.MaxLength = 10;
            txtBunbenKikancd.Name = "txtBunbenKikancd";
            txtBunbenKikancd.Size = new System.Drawing.Size(130, 28);
            txtBunbenKikancd.TabIndex = 4;
            txtBunbenKikancd.Text = "9999999999";
            txtBunbenKikancd.TextAlign = HorizontalAlignment.Center;
            lblSogoIppanKubun.AutoSize = true;
            lblSogoIppanKubun.Font = new System.Drawing.Font("ＭＳ ゴシック", 18f, FontStyle.Regular, GraphicsUnit.Point, Conversions.ToByte(128));
            lblSogoIppanKubun.ForeColor = SystemColors.ControlText;
            lblSogoIppanKubun.Location = new System.Drawing.Point(45, 199);
            lblSogoIppanKubun.Name = "lblSogoIppanKubun";
            lblSogoIppanKubun.Size = new System.Drawing.Size(202, 24);
            lblSogoIppanKubun.TabIndex = 47;
            lblSogoIppanKubun.Text = "分娩機関管理番号";
            txtKikanCD.Font = new System.Drawing.Font("ＭＳ ゴシック", 15.75f, FontStyle.Regular, GraphicsUnit.Point, Conversions.ToByte(128));
            txtKikanCD.ImeMode = ImeMode.Disable;
            txtKikanCD.Location = new System.Drawing.Point(284, 149);
            txtKikanCD.MaxLength = 7;
            txtKikanCD.Name = "txtKikanCD";
            txtKikanCD.Size = new System.Drawing.Size(108, 28);
            txtKikanCD.TabIndex = 3;
            txtKikanCD.Text = "9999999";
            txtKikanCD.TextAlign = HorizontalAlignment.Center;
            Label1.AutoSize = true;
            Label1.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 12f, FontStyle.Bold, GraphicsUnit.Point, Conversions.ToByte(128));
            Label1.ForeColor = Color.Red;
            Label1.Location = new System.Drawing.Point(823, 24);
            Label1.Name = "Label1";
            Label1.Size = new System.Drawing.Size(167, 16);
            Label1.TabIndex = 21;
            Label1.Text = "*は入力必須項目です";
            UserStatusBar1.BackGroundColor = Color.Empty;
            UserStatusBar1.CurrentTime = "2010/04/20 12:51:44 ";
            UserStatusBar1.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75f, FontStyle.Regular, GraphicsUnit.Point, Conversions.ToByte(128));
            UserStatusBar1.FontColor = SystemColors.ControlText;
            UserStatusBar1.Interval = 1000;
            UserStatusBar1.Location = new System.Drawing.Point(0, 714);
            UserStatusBar1.Name = "UserStatusBar1";
            UserStatusBar1.ShowPanels = true;
            UserStatusBar1.Size = new System.Drawing.Size(1018, 22);
            UserStatusBar1.SizingGrip = false;
            UserStatusBar1.TabIndex = 20;
            UserStatusBar1.Text = "UserStatusBar1";
            UserStatusBar1.UserId = "";
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1018, 736);
            Controls.Add(Label1);
            Controls.Add(gpbKihon);
            Controls.Add(gpbMessage);
            Controls.Add(UserStatusBar1);
            Controls.Add(btnKakutei);
            Controls.Add(btnBack);
            ForeColor = SystemColors.Desktop;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MaximumSize = new Size(1024, 768);
            MinimizeBox = false;
            Name = "frmMedicalInfo";
            Text = "出産育児一時金請求書データ作成業務 - 医療機関等基本情報登録";
            gpbMessage.ResumeLayout(false);
            gpbKihon.ResumeLayout(false);
            gpbKihon.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// 画面読込処理
        /// </summary>
        private void frm_MedicalInfo_Load(object sender, EventArgs e)
        {
            // FuncId is set before the first log call so every message from this screen carries
            // it.
            logs.FuncId = "WMA900";
            // The same parms array, holding the window title, is reused by the end message in
            // finally, so both log lines name this screen.
            string[] parms;
            parms = new string[] { this.Text };
            logs.MsgLog("MWMA0003I", parms);
            try
            {
                // The order is colour, then clearing and list filling, then the file. Values from
                // the file therefore overwrite the cleared fields, and selecting combo values
                // needs the lists already loaded.
                WindowColorEdit();
                // 初期表示
                syokiHyoji();
                // filePath is set only here, and medicalInfoFileMake writes to this same path.
                filePath = CommWMInfo.MedicalInfoDirectory + @"\" + CommWMInfo.MedicalInfoFileID;
                // When no file exists, the controls keep the empty state that syokiHyoji just set.
                if (Common.CheckFileExist(filePath))
                {
                    string readLine;
                    string[] textSplit;
                    // Common.ENCODING is the same encoding medicalInfoFileMake passes to WriteAdd,
                    // so a saved line reads back unchanged.
                    var sr = new StreamReader(filePath, Common.ENCODING);

                    while (!sr.EndOfStream)
                    {
                        readLine = sr.ReadLine();
                        // Blank lines and lines starting with an apostrophe are skipped. Every
                        // other line overwrites all five fields, so when the file holds several
                        // data lines, the last one is what the screen shows.
                        if (!Common.isEmpty(readLine) && !readLine.StartsWith("'"))
                        {
                            // The split honours no quoting. A line with fewer than five fields
                            // throws, and the catches below report it in the message area.
                            textSplit = readLine.Split(',');
                            // Fields are taken in the order medicalInfoFileMake writes them:
                            // prefecture, code, department, management number, name. The first and
                            // third fields are matched as values against the code lists that
                            // syokiHyoji loaded.
                            cmbFuken.SelectedValue = textSplit[0];
                            txtKikanCD.Text = textSplit[1];
                            cmbKabetu.SelectedValue = textSplit[2];
                            txtBunbenKikancd.Text = textSplit[3];
                            txtKikanName.Text = textSplit[4];
                        }
                    }
                    sr.Close();
                }
                // These two lines are reached only when loading succeeds. After an exception,
                // Enter-key navigation is not attached.
                this.KeyPreview = true;
                this.KeyDown += frmEditData_KeyDown;
            }
            catch (WMException ex)
            {
                // OutputErrInfo takes the box by ref, so it is copied to a local and then assigned
                // back through the property.
                RichTextBox rtb = rtbMessage;
                // A WMException is reported as it is; other exceptions are wrapped in a new
                // WMException first, below.
                ex.OutputErrInfo(ref rtb, true);
                rtbMessage = rtb;
            }
            catch (Exception ex)
            {
                WMException ex2 = new WMException(ex);
                RichTextBox rtb = rtbMessage;
                ex2.OutputErrInfo(ref rtb, true);
                rtbMessage = rtb;
            }
            finally
            {
                // The end message is logged whether loading succeeded or not.
                logs.MsgLog("MWMA0004I", parms);
            }
        }

        /// <summary>
        /// 確定ボタン押下
        /// </summary>
        private void cmdKakute_Click(object sender, EventArgs e)
        {
            // 確定の場合はその旨をログ出力
            string btnTitle = logs.getMsgLogBtnName(this.Text, btnKakutei.Text);
            // parms feeds the start and end log messages, while infoParms names the record for the
            // success alert and the failure messages.
            string[] parms;
            parms = new string[] { btnTitle };
            logs.MsgLog("MWMA0003I", parms);
            string[] infoParms = new string[] { "医療機関等基本情報" };
            // Validation runs before any writing. When it fails, nyuryokuCheck has already shown
            // the errors, and the form stays open for correction.
            try
            {
                // 入力チェック処理
                if (!nyuryokuCheck())
                {
                    // On this path the end message is logged here and again by the finally block.
                    logs.MsgLog("MWMA0004I", parms);
                    return;
                }
                // 医療機関等基本情報ファイル作成
                if (medicalInfoFileMake())
                {
                    // The success alert is shown before the form closes.
                    Common.alertMsg("MWMA0006I", infoParms);
                    // OK is set only after a successful write.
                    this.DialogResult = System.Windows.Forms.DialogResult.OK;
                    this.Close();
                }
                else
                {
                    // A false return from the write is reported and the form still closes, but
                    // DialogResult is not set to OK.
                    logs.MsgLog("MWMA0105E", infoParms);
                    // The error object is built with an empty check object, and alertErrorMsg
                    // shows it with a null owner argument.
                    CommErr.err_object commErrMsg = commErr.setErrorObject("MWMA0105E", new FormatCheckMod.err_check_object(), infoParms);
                    commErr.alertErrorMsg(commErrMsg, null);
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from medicalInfoFileMake arrive here, including the missing-template
                // exception and the rewrapped IOException carrying the MWMA0102E text. The form is
                // not closed on this path.
                WMException ex2 = new WMException(ex);
                RichTextBox rtb = rtbMessage;
                ex2.OutputErrInfo(ref rtb, true);
                rtbMessage = rtb;
            }
            finally
            {
                logs.MsgLog("MWMA0004I", parms);
            }
        }

        /// <summary>
        /// 戻るボタン押下
        /// </summary>
        private void btnBack_Click(object sender, EventArgs e)
        {
            // 「戻る」の場合はその旨をログ出力
            string btnTitle = logs.getMsgLogBtnName(this.Text, btnBack.Text);
            string[] parms;
            // The second parameter is the menu form's title, so the log line names the screen
            // being returned to.
            parms = new string[] { btnTitle, TORLARA.My.MyProject.Forms.frmMenu.Text };
            logs.MsgLog("MWMA0005I", parms);
            // parms is replaced so that the end message names this screen instead.
            parms = new string[] { this.Text };
            logs.MsgLog("MWMA0004I", parms);
            try
            {
                // syokiHyoji gave this button DialogResult.Cancel, so a caller that showed the
                // form modally sees Cancel.
                this.Close();
                // After Dispose the form cannot be shown again.
                this.Dispose();
            }
            catch (Exception ex)
            {
                WMException ex2 = new WMException(ex);
                RichTextBox rtb = rtbMessage;
                ex2.OutputErrInfo(ref rtb, true);
                rtbMessage = rtb;
            }
        }

        /// <summary>
        /// 初期表示
        /// </summary>
        private void syokiHyoji()
        {
            // コードリストから値をセット
            string commtitle = "初期表示";
            string[] parms = new string[] { commtitle };
            logs.DebugMsgLog("MWMA0003I", parms);

            // Clears any earlier messages before the lists and fields are reset.
            commErr.resetErrorMsg(rtbMessage);
            // 都道府県
            List<Common.codeProparties> cmbSrcList = new List<Common.codeProparties>();
            cmbSrcList = Common.getCodeList("CWBA000", "0", "1");
            // Prefecture and department are both filled from code lists; the prefecture combo
            // alone gets the extra true argument.
            Common.setComboBoxData(cmbFuken, cmbSrcList, true);
            // 科別
            cmbSrcList = Common.getCodeList("CWBA002", "0", "1");
            // Unlike the prefecture box, the department box is filled without the extra true
            // argument.
            Common.setComboBoxData(cmbKabetu, cmbSrcList);
            // テキストボックス
            txtKikanCD.Text = "";  // 医療機関等コード
            txtKikanName.Text = "";  // 医療機関等名称
            txtBunbenKikancd.Text = ""; // 分娩機関管理番号

            // 戻るボタンを、DialogResult.Cancelを返すボタンとする
            this.btnBack.DialogResult = System.Windows.Forms.DialogResult.Cancel;

            logs.MsgLog("MWMA0004I", parms);
        }

        /// <summary>
        /// 医療機関等基本情報ファイルの作成
        /// </summary>
        private bool medicalInfoFileMake()
        {
            bool functionReturnValue;
            string commtitle = "医療機関等基本情報作成";
            string[] parms = new string[] { commtitle };
            logs.DebugMsgLog("MWMA0003I", parms);

            // The output directory is created before the template check and the write.
            try
            {
                // 出力先ディレクトリの確認
                Common.makeDirectory(CommWMInfo.MedicalInfoDirectory);

                // CSVファイル文字列作成
                string csvString = "";
                // 都道府県
                csvString = csvString + cmbFuken.SelectedValue + ",";
                // 医療機関等コード
                csvString = csvString + txtKikanCD.Text + ",";
                // 科別
                csvString = csvString + cmbKabetu.SelectedValue + ",";
                // 分娩機関管理番号
                csvString = csvString + txtBunbenKikancd.Text + ",";
                // 医療機関等名称
                csvString = csvString + txtKikanName.Text;

                // TORLARA002CSVファイル
                string tmpTempFile = CommInfo.TmplateDirectory + @"\" + "FWBA002" + ".csv";
                // This plain Exception is not an IOException, so it bypasses the catch below and
                // is shown by the handler in cmdKakute_Click.
                if (!Common.CheckFileExist(tmpTempFile))
                {
                    throw new Exception("指定のテンプレートファイルが存在しません(" + tmpTempFile + ")");
                }
                // Four commas join the five values in the order the loader reads them back. For
                // example, code "1234567" with an empty management number yields a line with
                // "1234567", the department value, an empty fourth field and the name; the empty
                // field reloads as an empty box. WriteAdd also receives the checked template path,
                // and its result is returned unchanged, so false reaches the else branch in
                // cmdKakute_Click.
                functionReturnValue = Common.WriteAdd(filePath, csvString, false, Common.ENCODING, tmpTempFile);
                return functionReturnValue;
            }
            catch (IOException ex)
            {
                // Only IOException is rewrapped; every other exception passes through unchanged to
                // the caller.
                FormatCheckMod.err_check_object errObj = new FormatCheckMod.err_check_object();
                string[] errParms = new string[] { "医療機関等基本情報" };
                // Rewraps the error with the MWMA0102E message and keeps the original exception as
                // InnerException.
                throw new IOException(commErr.setErrorObject("MWMA0102E", errObj, errParms).errMessage, ex);
            }
            finally
            {
                // The end message is logged on success, on a false return and on any exception.
                logs.MsgLog("MWMA0004I", parms);
            }
        }

        /// <summary>
        /// 入力チェック処理
        /// </summary>
        private bool nyuryokuCheck()
        {
            string commtitle = "入力チェック処理";
            string[] parms = new string[] { commtitle };
            // Start and end are logged at debug level, with the end message written on each of the
            // three return paths.
            logs.DebugMsgLog("MWMA0001D", parms);

            // エラー配列
            var errObjectList = new System.Collections.Generic.List<CommErr.err_object>();
            // 単項目チェック
            errObjectList = TankoumokuCheck(errObjectList);
            // TankoumokuCheck runs every field's checks and gathers all errors in one list. Any
            // error stops here, so SoukanCheck only sees values that passed their format checks.
            if (errObjectList.Count > 0)
            {
                // setErrorMsg writes the texts into the message area, and setError marks the
                // failing controls on this form.
                commErr.setErrorMsg(errObjectList, rtbMessage);
                commErr.setError(errObjectList, this);
                logs.DebugMsgLog("MWMA0002D", parms);
                return false;
            }
            // 相関チェック
            errObjectList = SoukanCheck(errObjectList);
            // The list was empty on entry to SoukanCheck, so any entry here comes from the
            // cross-field checks alone.
            if (errObjectList.Count > 0)
            {
                commErr.setErrorMsg(errObjectList, rtbMessage);
                commErr.setError(errObjectList, this);
                logs.DebugMsgLog("MWMA0002D", parms);
                return false;
            }

            logs.DebugMsgLog("MWMA0002D", parms);
            return true;
        }


        /// <summary>
        /// 単項目チェック
        /// </summary>
        /// <returns>共通エラーメッセージクラスの配列</returns>
        private System.Collections.Generic.List<CommErr.err_object> TankoumokuCheck(System.Collections.Generic.List<CommErr.err_object> errObjectList)
        {
            // A separate CommErr instance clears the previous messages and error marks before
            // checking again, so a repeated press of the button starts from a clean screen.
            CommErr commErr = new CommErr();
            commErr.resetErrorMsg(rtbMessage);
            commErr.resetError(this);

            // 単項目チェック配列
            var vbCheckList = new List<string>();

            // 科別
            var codeList = new List<Common.codeProparties>();
            var cdList = new List<string>();
            cdList.Clear();
            codeList = Common.getCodeList("CWBA002", "0", "1");
            // Only the codeVlue strings are copied, giving codeCheck a plain list of allowed
            // department codes.
            for (int i = 0; i <= codeList.Count - 1; i++)
            {
                cdList.Add(codeList[i].codeVlue);
            }
            // Each control's colour is reset before its own check, so a field corrected since the
            // last attempt loses its error colour.
            Common.setDefaultColor(cmbKabetu);
            FormatCheckMod.err_check_object errMess = new FormatCheckMod.err_check_object();
            errMess = commErr.getCheckObject(cmbKabetu, "科別");
            // The valid department codes come from the same code list, CWBA002, that fills
            // cmbKabetu.
            errObjectList = FormatCheckMod.codeCheck(errObjectList, cdList, errMess);

            // 都道府県
            vbCheckList.Clear();
            // The prefecture has only a required check; its values come from a drop-down list, so
            // format checks would add nothing.
            vbCheckList.Add("isHissu"); // 必須チェック
            Common.setDefaultColor(cmbFuken);
            errMess = commErr.getCheckObject(cmbFuken, "都道府県");
            // Each formatCheck call takes the list and returns it, so errors from all fields pile
            // up in a single pass instead of stopping at the first.
            errObjectList = FormatCheckMod.formatCheck(errObjectList, vbCheckList, errMess);

            // 医療機関等コード
            vbCheckList.Clear();
            vbCheckList.Add("isHissu"); // 必須チェック
            // The list holds check names, each followed by its argument where it takes one; "7"
            // belongs to checkFixedLength.
            vbCheckList.Add("checkFixedLength"); // 7桁固定長チェック
            vbCheckList.Add("7");
            vbCheckList.Add("isHankaku"); // 半角チェック
            vbCheckList.Add("isNumber"); // 数字チェック
            Common.setDefaultColor(txtKikanCD);
            // getCheckObject pairs the control with the field title that appears in its error
            // messages.
            errMess = commErr.getCheckObject(txtKikanCD, "医療機関等番号");
            errObjectList = FormatCheckMod.formatCheck(errObjectList, vbCheckList, errMess);

            // 分娩機関管理番号
            vbCheckList.Clear();
            // There is no required check here. The management number may be left empty, and
            // SoukanCheck then skips it.
            vbCheckList.Add("checkFixedLength"); // 10桁固定長チェック
            // "10" is the argument of checkFixedLength and is read with it; the entries after it
            // are checks of their own.
            vbCheckList.Add("10");
            vbCheckList.Add("isHankaku"); // 半角チェック
            vbCheckList.Add("isNumber"); // 数字チェック
            Common.setDefaultColor(txtBunbenKikancd);
            errMess = commErr.getCheckObject(txtBunbenKikancd, "分娩機関管理番号");
            errObjectList = FormatCheckMod.formatCheck(errObjectList, vbCheckList, errMess);

            // 医療機関等名称
            vbCheckList.Clear();
            vbCheckList.Add("isHissu"); // 必須チェック
            vbCheckList.Add("checkMinLength"); // 文字数チェック20文字
            // "20" is the argument that belongs to checkMinLength.
            vbCheckList.Add("20");
            // Line breaks and half-width commas are rejected because the saved file is read back
            // one line at a time and split on commas. Either would shift the fields on the next
            // load.
            vbCheckList.Add("isBreak"); // 改行チェック
            vbCheckList.Add("isHanKakuKanma"); // 半角カンマチェック
            vbCheckList.Add("isGaiji"); // 外字チェック
            Common.setDefaultColor(txtKikanName);
            errMess = commErr.getCheckObject(txtKikanName, "医療機関等名称");
            errObjectList = FormatCheckMod.formatCheck(errObjectList, vbCheckList, errMess);

            // Returns every error collected across the four fields; an empty list means all
            // single-field checks passed.
            return errObjectList;
        }

        /// <summary>
        /// 相関チェック
        /// </summary>
        /// <returns>共通エラーメッセージクラスの配列</returns>
        private System.Collections.Generic.List<CommErr.err_object> SoukanCheck(System.Collections.Generic.List<CommErr.err_object> errObjectList)
        {
            // 分娩機関管理番号
            string bunbenKikancd = txtBunbenKikancd.Text;
            FormatCheckMod.err_check_object errMess = new FormatCheckMod.err_check_object();
            // The form's shared commErr builds these error objects, and all three errors point at
            // the management number box.
            errMess = commErr.getCheckObject(txtBunbenKikancd, "分娩機関管理番号");
            // 空白時はチェックしない
            if (Common.isEmpty(bunbenKikancd) || bunbenKikancd.Length < 10)
            {
                // Empty or shorter values end here. The length guard also keeps the three
                // Substring calls below within range, since the last one reads characters four and
                // five.
                return errObjectList;
            }
            // Worked example: "0021300001" splits into "00" (must be 00), "2" (must be 1, 2 or 3)
            // and "13" (must equal the selected prefecture value). Each failing part adds its own
            // error, so up to three can be reported together.
            string kikanKubun = bunbenKikancd.Substring(0, 2);
            if (!"00".Equals(kikanKubun))
            {
                errObjectList.Add(commErr.setErrorObject("MWMA0301E", errMess));
            }

            // The third character is the only one checked against a set of values, not a fixed
            // string.
            string kikanShubetu = bunbenKikancd.Substring(2, 1);
            if (!("1".Equals(kikanShubetu) || "2".Equals(kikanShubetu) || "3".Equals(kikanShubetu)))
            {
                errObjectList.Add(commErr.setErrorObject("MWMA0302E", errMess));
            }

            // SelectedValue.Equals compares the combo value with this two-character string. It
            // matches only when the selected value is a string holding those same two characters.
            string todofuken = bunbenKikancd.Substring(3, 2);
            if (!cmbFuken.SelectedValue.Equals(todofuken))
            {
                errObjectList.Add(commErr.setErrorObject("MWMA0303E", errMess));
            }

            // Whatever list came in is returned with zero to three errors added.
            return errObjectList;
        }

        #region フォームのイベント処理
        private void frmEditData_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Enter moves to the next tab stop and Shift+Enter to the previous one, wrapping
                // at the ends. Setting Handled stops the focused control's own KeyDown handling.
                bool isNext = !(e.Modifiers == Keys.Shift);
                // The three true arguments restrict the move to tab stops, include controls nested
                // inside the group boxes, and wrap around.
                this.SelectNextControl((System.Windows.Forms.Control)this.ActiveControl, isNext, true, true, true);
                e.Handled = true;
            }
        }
        #endregion

        /// <summary>
        /// 画面カラー設定
        /// </summary>
        private void WindowColorEdit()
        {
            //画面カラーを変える場合
            if (!"0".Equals(CommWMInfo.ColorVersion))
            {
                //[画面の背景色] 
                //画面
                this.BackColor = Color.FromName(CommInfo.WindowBaseColor);
                //GroupBox
                this.gpbKihon.BackColor = Color.FromName(CommInfo.WindowBaseColor);
                // Every colour comes from a colour name in CommInfo through Color.FromName. When
                // ColorVersion is "0", none of this runs and the designer colours stay.
                this.gpbMessage.BackColor = Color.FromName(CommInfo.WindowBaseColor);
                //TextBox
                this.rtbMessage.BackColor = Color.FromName(CommInfo.WindowBaseColor);
                //StatusBar
                this.UserStatusBar1.BackGroundColor = Color.FromName(CommInfo.WindowBaseColor);
                //[ボタンの文字色]
                this.btnKakutei.ForeColor = Color.FromName(CommInfo.ButtonFontColor);
                // Both buttons get the same text colour and, below, the same background colour.
                this.btnBack.ForeColor = Color.FromName(CommInfo.ButtonFontColor);
                //[ボタンの背景色]
                this.btnKakutei.BackColor = Color.FromName(CommInfo.ButtonBackColor);
                this.btnBack.BackColor = Color.FromName(CommInfo.ButtonBackColor);
                //[グループの文字色]
                this.gpbKihon.ForeColor = Color.FromName(CommInfo.WindowGroupTitleFontColor);
                // Both group titles share one colour, separate from the label colour used below.
                this.gpbMessage.ForeColor = Color.FromName(CommInfo.WindowGroupTitleFontColor);
                //[文字色]
                this.lblTodofuken.ForeColor = Color.FromName(CommInfo.WindowGroupFontColor);
                // Only the five field labels are recoloured; Label1, the required-field note,
                // keeps its designer red.
                this.lblKabetu.ForeColor = Color.FromName(CommInfo.WindowGroupFontColor);
                this.lblKikanCD.ForeColor = Color.FromName(CommInfo.WindowGroupFontColor);
                this.lblSogoIppanKubun.ForeColor = Color.FromName(CommInfo.WindowGroupFontColor);
                this.lblKikanName.ForeColor = Color.FromName(CommInfo.WindowGroupFontColor);
            }
        }
    }
}
