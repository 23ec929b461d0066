namespace TORLARA
{
    public partial class frmSearchData
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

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

        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle10 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle11 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle12 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSearchData));
            this.gpbJyoken = new System.Windows.Forms.GroupBox();
            this.cmbTeisyutsusaki = new System.Windows.Forms.ComboBox();
            this.Label3 = new System.Windows.Forms.Label();
            this.cmbSeidoKbn = new System.Windows.Forms.ComboBox();
            this.cmbBunbenKbn = new System.Windows.Forms.ComboBox();
            this.Label2 = new System.Windows.Forms.Label();
            this.Label1 = new System.Windows.Forms.Label();
            this.cmbSeikyuGengo = new System.Windows.Forms.ComboBox();
            this.cmbSeikyuNen = new System.Windows.Forms.ComboBox();
            this.cmbSeikyuTuki = new System.Windows.Forms.ComboBox();
            this.lblSeikyuTuki = new System.Windows.Forms.Label();
            this.lblSeikyuNen = new System.Windows.Forms.Label();
            this.Label10 = new System.Windows.Forms.Label();
            this.txtHokenshaBangoTo = new System.Windows.Forms.TextBox();
            this.lblJyukyuSikakuBango = new System.Windows.Forms.Label();
            this.txtHokenshaBangoFrom = new System.Windows.Forms.TextBox();
            this.btnSearch = new System.Windows.Forms.Button();
            this.btnClear = new System.Windows.Forms.Button();
            this.lblSeikyuNengetu = new System.Windows.Forms.Label();
            this.dgvKekka = new System.Windows.Forms.DataGridView();
            this.TeisyutsuSaki = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.bunbenKbn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.kanyuseidoKbn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvIryoHokensyaBango = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvFukusiFutansyaBango = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvJyukyusyaSimei = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvSeinengappi = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvHokenSeikyu = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvBiko = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnChange = new System.Windows.Forms.Button();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.lblKikanName = new System.Windows.Forms.Label();
            this.lblKikanCD = new System.Windows.Forms.Label();
            this.lblKikan = new System.Windows.Forms.Label();
            this.gpbMessage = new System.Windows.Forms.GroupBox();
            this.rtbMessage = new System.Windows.Forms.RichTextBox();
            this.lblKabetu1 = new System.Windows.Forms.Label();
            this.lblKabetu = new System.Windows.Forms.Label();
            this.btnPrint = new System.Windows.Forms.Button();
            this.PdfExport1 = new GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport();
            this.Label4 = new System.Windows.Forms.Label();
            this.Label5 = new System.Windows.Forms.Label();
            this.lblHitKensu = new System.Windows.Forms.Label();
            this.UserStatusBar1 = new Publics.Share.Util.UserStatusBar();
            this.gpbJyoken.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvKekka)).BeginInit();
            this.gpbMessage.SuspendLayout();
            this.SuspendLayout();
            // 
            // gpbJyoken
            // 
            this.gpbJyoken.Controls.Add(this.cmbTeisyutsusaki);
            this.gpbJyoken.Controls.Add(this.Label3);
            this.gpbJyoken.Controls.Add(this.cmbSeidoKbn);
            this.gpbJyoken.Controls.Add(this.cmbBunbenKbn);
            this.gpbJyoken.Controls.Add(this.Label2);
            this.gpbJyoken.Controls.Add(this.Label1);
            this.gpbJyoken.Controls.Add(this.cmbSeikyuGengo);
            this.gpbJyoken.Controls.Add(this.cmbSeikyuNen);
            this.gpbJyoken.Controls.Add(this.cmbSeikyuTuki);
            this.gpbJyoken.Controls.Add(this.lblSeikyuTuki);
            this.gpbJyoken.Controls.Add(this.lblSeikyuNen);
            this.gpbJyoken.Controls.Add(this.Label10);
            this.gpbJyoken.Controls.Add(this.txtHokenshaBangoTo);
            this.gpbJyoken.Controls.Add(this.lblJyukyuSikakuBango);
            this.gpbJyoken.Controls.Add(this.txtHokenshaBangoFrom);
            this.gpbJyoken.Controls.Add(this.btnSearch);
            this.gpbJyoken.Controls.Add(this.btnClear);
            this.gpbJyoken.Controls.Add(this.lblSeikyuNengetu);
            this.gpbJyoken.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.gpbJyoken.ForeColor = System.Drawing.SystemColors.Highlight;
            this.gpbJyoken.Location = new System.Drawing.Point(12, 30);
            this.gpbJyoken.Name = "gpbJyoken";
            this.gpbJyoken.Size = new System.Drawing.Size(994, 133);
            this.gpbJyoken.TabIndex = 0;
            this.gpbJyoken.TabStop = false;
            this.gpbJyoken.Text = "◆ 検索条件";
            // 
            // cmbTeisyutsusaki
            // 
            this.cmbTeisyutsusaki.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTeisyutsusaki.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.cmbTeisyutsusaki.FormattingEnabled = true;
            this.cmbTeisyutsusaki.Location = new System.Drawing.Point(488, 21);
            this.cmbTeisyutsusaki.Name = "cmbTeisyutsusaki";
            this.cmbTeisyutsusaki.Size = new System.Drawing.Size(187, 21);
            this.cmbTeisyutsusaki.TabIndex = 8;
            // 
            // Label3
            // 
            this.Label3.AutoSize = true;
            this.Label3.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Label3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Label3.Location = new System.Drawing.Point(433, 22);
            this.Label3.Name = "Label3";
            this.Label3.Size = new System.Drawing.Size(49, 13);
            this.Label3.TabIndex = 131;
            this.Label3.Text = "提出先";
            // 
            // cmbSeidoKbn
            // 
            this.cmbSeidoKbn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSeidoKbn.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.cmbSeidoKbn.FormattingEnabled = true;
            this.cmbSeidoKbn.Location = new System.Drawing.Point(119, 75);
            this.cmbSeidoKbn.Name = "cmbSeidoKbn";
            this.cmbSeidoKbn.Size = new System.Drawing.Size(92, 21);
            this.cmbSeidoKbn.TabIndex = 5;
            // 
            // cmbBunbenKbn
            // 
            this.cmbBunbenKbn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBunbenKbn.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.cmbBunbenKbn.FormattingEnabled = true;
            this.cmbBunbenKbn.Location = new System.Drawing.Point(119, 46);
            this.cmbBunbenKbn.Name = "cmbBunbenKbn";
            this.cmbBunbenKbn.Size = new System.Drawing.Size(92, 21);
            this.cmbBunbenKbn.TabIndex = 4;
            // 
            // Label2
            // 
            this.Label2.AutoSize = true;
            this.Label2.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Label2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Label2.Location = new System.Drawing.Point(32, 78);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(63, 13);
            this.Label2.TabIndex = 127;
            this.Label2.Text = "制度区分";
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Label1.Location = new System.Drawing.Point(32, 49);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(63, 13);
            this.Label1.TabIndex = 126;
            this.Label1.Text = "分娩区分";
            // 
            // cmbSeikyuGengo
            // 
            this.cmbSeikyuGengo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSeikyuGengo.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.cmbSeikyuGengo.FormattingEnabled = true;
            this.cmbSeikyuGengo.Location = new System.Drawing.Point(119, 20);
            this.cmbSeikyuGengo.Name = "cmbSeikyuGengo";
            this.cmbSeikyuGengo.Size = new System.Drawing.Size(53, 21);
            this.cmbSeikyuGengo.TabIndex = 1;
            this.cmbSeikyuGengo.TextChanged += new System.EventHandler(this.cmbSeikyuGengo_TextChanged);
            // 
            // cmbSeikyuNen
            // 
            this.cmbSeikyuNen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSeikyuNen.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.cmbSeikyuNen.FormattingEnabled = true;
            this.cmbSeikyuNen.Location = new System.Drawing.Point(178, 20);
            this.cmbSeikyuNen.Name = "cmbSeikyuNen";
            this.cmbSeikyuNen.Size = new System.Drawing.Size(42, 21);
            this.cmbSeikyuNen.TabIndex = 2;
            this.cmbSeikyuNen.TextChanged += new System.EventHandler(this.cmbSeikyuNen_TextChanged);
            // 
            // cmbSeikyuTuki
            // 
            this.cmbSeikyuTuki.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSeikyuTuki.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.cmbSeikyuTuki.FormattingEnabled = true;
            this.cmbSeikyuTuki.Location = new System.Drawing.Point(249, 20);
            this.cmbSeikyuTuki.Name = "cmbSeikyuTuki";
            this.cmbSeikyuTuki.Size = new System.Drawing.Size(42, 21);
            this.cmbSeikyuTuki.TabIndex = 3;
            // 
            // lblSeikyuTuki
            // 
            this.lblSeikyuTuki.AutoSize = true;
            this.lblSeikyuTuki.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblSeikyuTuki.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblSeikyuTuki.Location = new System.Drawing.Point(296, 24);
            this.lblSeikyuTuki.Name = "lblSeikyuTuki";
            this.lblSeikyuTuki.Size = new System.Drawing.Size(21, 13);
            this.lblSeikyuTuki.TabIndex = 125;
            this.lblSeikyuTuki.Text = "月";
            // 
            // lblSeikyuNen
            // 
            this.lblSeikyuNen.AutoSize = true;
            this.lblSeikyuNen.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblSeikyuNen.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblSeikyuNen.Location = new System.Drawing.Point(222, 24);
            this.lblSeikyuNen.Name = "lblSeikyuNen";
            this.lblSeikyuNen.Size = new System.Drawing.Size(21, 13);
            this.lblSeikyuNen.TabIndex = 124;
            this.lblSeikyuNen.Text = "年";
            // 
            // Label10
            // 
            this.Label10.AutoSize = true;
            this.Label10.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Label10.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Label10.Location = new System.Drawing.Point(222, 108);
            this.Label10.Name = "Label10";
            this.Label10.Size = new System.Drawing.Size(21, 13);
            this.Label10.TabIndex = 123;
            this.Label10.Text = "～";
            // 
            // txtHokenshaBangoTo
            // 
            this.txtHokenshaBangoTo.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.txtHokenshaBangoTo.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.txtHokenshaBangoTo.Location = new System.Drawing.Point(249, 105);
            this.txtHokenshaBangoTo.MaxLength = 8;
            this.txtHokenshaBangoTo.Name = "txtHokenshaBangoTo";
            this.txtHokenshaBangoTo.Size = new System.Drawing.Size(92, 20);
            this.txtHokenshaBangoTo.TabIndex = 7;
            this.txtHokenshaBangoTo.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblJyukyuSikakuBango
            // 
            this.lblJyukyuSikakuBango.AutoSize = true;
            this.lblJyukyuSikakuBango.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblJyukyuSikakuBango.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblJyukyuSikakuBango.Location = new System.Drawing.Point(32, 108);
            this.lblJyukyuSikakuBango.Name = "lblJyukyuSikakuBango";
            this.lblJyukyuSikakuBango.Size = new System.Drawing.Size(77, 13);
            this.lblJyukyuSikakuBango.TabIndex = 27;
            this.lblJyukyuSikakuBango.Text = "保険者番号";
            // 
            // txtHokenshaBangoFrom
            // 
            this.txtHokenshaBangoFrom.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.txtHokenshaBangoFrom.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.txtHokenshaBangoFrom.Location = new System.Drawing.Point(119, 105);
            this.txtHokenshaBangoFrom.MaxLength = 8;
            this.txtHokenshaBangoFrom.Name = "txtHokenshaBangoFrom";
            this.txtHokenshaBangoFrom.Size = new System.Drawing.Size(92, 20);
            this.txtHokenshaBangoFrom.TabIndex = 6;
            this.txtHokenshaBangoFrom.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // btnSearch
            // 
            this.btnSearch.BackColor = System.Drawing.Color.Transparent;
            this.btnSearch.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnSearch.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnSearch.Location = new System.Drawing.Point(777, 96);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(99, 28);
            this.btnSearch.TabIndex = 10;
            this.btnSearch.Text = "検索";
            this.btnSearch.UseVisualStyleBackColor = false;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // btnClear
            // 
            this.btnClear.BackColor = System.Drawing.Color.Transparent;
            this.btnClear.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnClear.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnClear.Location = new System.Drawing.Point(882, 96);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(100, 28);
            this.btnClear.TabIndex = 11;
            this.btnClear.Text = "クリア";
            this.btnClear.UseVisualStyleBackColor = false;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // lblSeikyuNengetu
            // 
            this.lblSeikyuNengetu.AutoSize = true;
            this.lblSeikyuNengetu.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblSeikyuNengetu.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblSeikyuNengetu.Location = new System.Drawing.Point(17, 23);
            this.lblSeikyuNengetu.Name = "lblSeikyuNengetu";
            this.lblSeikyuNengetu.Size = new System.Drawing.Size(83, 13);
            this.lblSeikyuNengetu.TabIndex = 6;
            this.lblSeikyuNengetu.Text = "* 請求年月";
            // 
            // dgvKekka
            // 
            this.dgvKekka.AllowUserToAddRows = false;
            this.dgvKekka.AllowUserToDeleteRows = false;
            this.dgvKekka.AllowUserToResizeColumns = false;
            this.dgvKekka.AllowUserToResizeRows = false;
            this.dgvKekka.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            this.dgvKekka.BackgroundColor = System.Drawing.SystemColors.ControlDark;
            this.dgvKekka.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.Raised;
            this.dgvKekka.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle8.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle8.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle8.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle8.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle8.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle8.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvKekka.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle8;
            this.dgvKekka.ColumnHeadersHeight = 33;
            this.dgvKekka.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgvKekka.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.TeisyutsuSaki,
            this.bunbenKbn,
            this.kanyuseidoKbn,
            this.dgvIryoHokensyaBango,
            this.dgvFukusiFutansyaBango,
            this.dgvJyukyusyaSimei,
            this.dgvSeinengappi,
            this.dgvHokenSeikyu,
            this.dgvBiko});
            this.dgvKekka.EnableHeadersVisualStyles = false;
            this.dgvKekka.Location = new System.Drawing.Point(12, 192);
            this.dgvKekka.Name = "dgvKekka";
            this.dgvKekka.ReadOnly = true;
            dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle9.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle9.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle9.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle9.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle9.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle9.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvKekka.RowHeadersDefaultCellStyle = dataGridViewCellStyle9;
            this.dgvKekka.RowHeadersVisible = false;
            this.dgvKekka.RowHeadersWidth = 200;
            dataGridViewCellStyle10.Padding = new System.Windows.Forms.Padding(1);
            dataGridViewCellStyle10.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvKekka.RowsDefaultCellStyle = dataGridViewCellStyle10;
            this.dgvKekka.RowTemplate.Height = 30;
            this.dgvKekka.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvKekka.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvKekka.Size = new System.Drawing.Size(994, 394);
            this.dgvKekka.StandardTab = true;
            this.dgvKekka.TabIndex = 1;
            this.dgvKekka.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvKekka_CellDoubleClick);
            this.dgvKekka.RowStateChanged += new System.Windows.Forms.DataGridViewRowStateChangedEventHandler(this.dgvKekka_RowStateChanged);
            // 
            // TeisyutsuSaki
            // 
            this.TeisyutsuSaki.DataPropertyName = "Teisyutsusaki_DISP";
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.TeisyutsuSaki.DefaultCellStyle = dataGridViewCellStyle2;
            this.TeisyutsuSaki.FillWeight = 80F;
            this.TeisyutsuSaki.HeaderText = "提出先";
            this.TeisyutsuSaki.Name = "TeisyutsuSaki";
            this.TeisyutsuSaki.ReadOnly = true;
            this.TeisyutsuSaki.Width = 80;
            // 
            // bunbenKbn
            // 
            this.bunbenKbn.DataPropertyName = "BUNBEN_KBN_DISP";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.bunbenKbn.DefaultCellStyle = dataGridViewCellStyle3;
            this.bunbenKbn.FillWeight = 80F;
            this.bunbenKbn.HeaderText = "分娩区分";
            this.bunbenKbn.Name = "bunbenKbn";
            this.bunbenKbn.ReadOnly = true;
            this.bunbenKbn.Width = 80;
            // 
            // kanyuseidoKbn
            // 
            this.kanyuseidoKbn.DataPropertyName = "KANYUSEIDO_KBN_DISP";
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.kanyuseidoKbn.DefaultCellStyle = dataGridViewCellStyle4;
            this.kanyuseidoKbn.FillWeight = 80F;
            this.kanyuseidoKbn.HeaderText = "制度区分";
            this.kanyuseidoKbn.Name = "kanyuseidoKbn";
            this.kanyuseidoKbn.ReadOnly = true;
            this.kanyuseidoKbn.Width = 80;
            // 
            // dgvIryoHokensyaBango
            // 
            this.dgvIryoHokensyaBango.DataPropertyName = "HOKENSHA_NO";
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.dgvIryoHokensyaBango.DefaultCellStyle = dataGridViewCellStyle5;
            this.dgvIryoHokensyaBango.HeaderText = "保険者番号";
            this.dgvIryoHokensyaBango.Name = "dgvIryoHokensyaBango";
            this.dgvIryoHokensyaBango.ReadOnly = true;
            // 
            // dgvFukusiFutansyaBango
            // 
            this.dgvFukusiFutansyaBango.DataPropertyName = "SEINEN_YMD_DISP";
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.dgvFukusiFutansyaBango.DefaultCellStyle = dataGridViewCellStyle6;
            this.dgvFukusiFutansyaBango.FillWeight = 120F;
            this.dgvFukusiFutansyaBango.HeaderText = "妊婦生年月日";
            this.dgvFukusiFutansyaBango.Name = "dgvFukusiFutansyaBango";
            this.dgvFukusiFutansyaBango.ReadOnly = true;
            this.dgvFukusiFutansyaBango.Width = 120;
            // 
            // dgvJyukyusyaSimei
            // 
            this.dgvJyukyusyaSimei.DataPropertyName = "NINPU_SIMEI";
            this.dgvJyukyusyaSimei.FillWeight = 150F;
            this.dgvJyukyusyaSimei.HeaderText = "妊婦氏名";
            this.dgvJyukyusyaSimei.Name = "dgvJyukyusyaSimei";
            this.dgvJyukyusyaSimei.ReadOnly = true;
            this.dgvJyukyusyaSimei.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvJyukyusyaSimei.Width = 150;
            // 
            // dgvSeinengappi
            // 
            this.dgvSeinengappi.DataPropertyName = "SHUSAN_YMD_DISP";
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.dgvSeinengappi.DefaultCellStyle = dataGridViewCellStyle7;
            this.dgvSeinengappi.FillWeight = 120F;
            this.dgvSeinengappi.HeaderText = "出産年月日";
            this.dgvSeinengappi.Name = "dgvSeinengappi";
            this.dgvSeinengappi.ReadOnly = true;
            this.dgvSeinengappi.Width = 120;
            // 
            // dgvHokenSeikyu
            // 
            this.dgvHokenSeikyu.DataPropertyName = "DAIRI_UKETORIGAK";
            dataGridViewCellStyle11.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle11.Format = "N0";
            dataGridViewCellStyle11.NullValue = null;
            this.dgvHokenSeikyu.DefaultCellStyle = dataGridViewCellStyle11;
            this.dgvHokenSeikyu.HeaderText = "請求額";
            this.dgvHokenSeikyu.Name = "dgvHokenSeikyu";
            this.dgvHokenSeikyu.ReadOnly = true;
            // 
            // dgvBiko
            // 
            this.dgvBiko.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dgvBiko.DataPropertyName = "BIKO";
            dataGridViewCellStyle12.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle12.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvBiko.DefaultCellStyle = dataGridViewCellStyle12;
            this.dgvBiko.FillWeight = 50F;
            this.dgvBiko.HeaderText = "備考";
            this.dgvBiko.Name = "dgvBiko";
            this.dgvBiko.ReadOnly = true;
            // 
            // btnChange
            // 
            this.btnChange.BackColor = System.Drawing.Color.Transparent;
            this.btnChange.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnChange.Location = new System.Drawing.Point(8, 593);
            this.btnChange.Name = "btnChange";
            this.btnChange.Size = new System.Drawing.Size(100, 28);
            this.btnChange.TabIndex = 2;
            this.btnChange.Text = "修正";
            this.btnChange.UseVisualStyleBackColor = false;
            this.btnChange.Click += new System.EventHandler(this.btnChange_Click);
            // 
            // btnBack
            // 
            this.btnBack.BackColor = System.Drawing.Color.Transparent;
            this.btnBack.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnBack.Location = new System.Drawing.Point(906, 593);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(100, 28);
            this.btnBack.TabIndex = 5;
            this.btnBack.Text = "戻る";
            this.btnBack.UseVisualStyleBackColor = false;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.BackColor = System.Drawing.Color.Transparent;
            this.btnDelete.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnDelete.Location = new System.Drawing.Point(114, 593);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(100, 28);
            this.btnDelete.TabIndex = 3;
            this.btnDelete.Text = "削除";
            this.btnDelete.UseVisualStyleBackColor = false;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // lblKikanName
            // 
            this.lblKikanName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblKikanName.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblKikanName.Location = new System.Drawing.Point(665, 9);
            this.lblKikanName.Name = "lblKikanName";
            this.lblKikanName.Size = new System.Drawing.Size(341, 18);
            this.lblKikanName.TabIndex = 124;
            this.lblKikanName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblKikanCD
            // 
            this.lblKikanCD.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblKikanCD.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblKikanCD.Location = new System.Drawing.Point(588, 8);
            this.lblKikanCD.Name = "lblKikanCD";
            this.lblKikanCD.Size = new System.Drawing.Size(71, 18);
            this.lblKikanCD.TabIndex = 123;
            this.lblKikanCD.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblKikan
            // 
            this.lblKikan.AutoSize = true;
            this.lblKikan.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblKikan.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblKikan.Location = new System.Drawing.Point(502, 10);
            this.lblKikan.Name = "lblKikan";
            this.lblKikan.Size = new System.Drawing.Size(91, 13);
            this.lblKikan.TabIndex = 122;
            this.lblKikan.Text = "医療機関等：";
            // 
            // gpbMessage
            // 
            this.gpbMessage.Controls.Add(this.rtbMessage);
            this.gpbMessage.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.gpbMessage.ForeColor = System.Drawing.SystemColors.Highlight;
            this.gpbMessage.Location = new System.Drawing.Point(8, 627);
            this.gpbMessage.Name = "gpbMessage";
            this.gpbMessage.Size = new System.Drawing.Size(998, 71);
            this.gpbMessage.TabIndex = 5;
            this.gpbMessage.TabStop = false;
            this.gpbMessage.Text = "メッセージ領域";
            // 
            // rtbMessage
            // 
            this.rtbMessage.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.rtbMessage.ForeColor = System.Drawing.Color.Red;
            this.rtbMessage.Location = new System.Drawing.Point(10, 21);
            this.rtbMessage.Name = "rtbMessage";
            this.rtbMessage.ReadOnly = true;
            this.rtbMessage.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
            this.rtbMessage.Size = new System.Drawing.Size(976, 37);
            this.rtbMessage.TabIndex = 32;
            this.rtbMessage.TabStop = false;
            this.rtbMessage.Text = "";
            // 
            // lblKabetu1
            // 
            this.lblKabetu1.AutoSize = true;
            this.lblKabetu1.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblKabetu1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblKabetu1.Location = new System.Drawing.Point(400, 11);
            this.lblKabetu1.Name = "lblKabetu1";
            this.lblKabetu1.Size = new System.Drawing.Size(49, 13);
            this.lblKabetu1.TabIndex = 127;
            this.lblKabetu1.Text = "科別：";
            // 
            // lblKabetu
            // 
            this.lblKabetu.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblKabetu.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblKabetu.Location = new System.Drawing.Point(445, 8);
            this.lblKabetu.Name = "lblKabetu";
            this.lblKabetu.Size = new System.Drawing.Size(47, 18);
            this.lblKabetu.TabIndex = 128;
            this.lblKabetu.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnPrint
            // 
            this.btnPrint.BackColor = System.Drawing.Color.Transparent;
            this.btnPrint.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnPrint.Location = new System.Drawing.Point(225, 593);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(100, 28);
            this.btnPrint.TabIndex = 4;
            this.btnPrint.Text = "印刷";
            this.btnPrint.UseVisualStyleBackColor = false;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // Label4
            // 
            this.Label4.AutoSize = true;
            this.Label4.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Label4.Location = new System.Drawing.Point(985, 172);
            this.Label4.Name = "Label4";
            this.Label4.Size = new System.Drawing.Size(21, 13);
            this.Label4.TabIndex = 134;
            this.Label4.Text = "件";
            // 
            // Label5
            // 
            this.Label5.AutoSize = true;
            this.Label5.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Label5.Location = new System.Drawing.Point(881, 172);
            this.Label5.Name = "Label5";
            this.Label5.Size = new System.Drawing.Size(84, 13);
            this.Label5.TabIndex = 133;
            this.Label5.Text = "検索結果 ：";
            // 
            // lblHitKensu
            // 
            this.lblHitKensu.Location = new System.Drawing.Point(951, 173);
            this.lblHitKensu.Name = "lblHitKensu";
            this.lblHitKensu.Size = new System.Drawing.Size(35, 13);
            this.lblHitKensu.TabIndex = 135;
            this.lblHitKensu.Text = "999";
            this.lblHitKensu.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // UserStatusBar1
            // 
            this.UserStatusBar1.BackGroundColor = System.Drawing.Color.Empty;
            this.UserStatusBar1.CurrentTime = "2010/04/21 09:24:36 ";
            this.UserStatusBar1.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.UserStatusBar1.FontColor = System.Drawing.SystemColors.ControlText;
            this.UserStatusBar1.Interval = 1000;
            this.UserStatusBar1.Location = new System.Drawing.Point(0, 714);
            this.UserStatusBar1.Name = "UserStatusBar1";
            this.UserStatusBar1.ShowPanels = true;
            this.UserStatusBar1.Size = new System.Drawing.Size(1018, 22);
            this.UserStatusBar1.SizingGrip = false;
            this.UserStatusBar1.TabIndex = 0;
            this.UserStatusBar1.UserId = "";
            // 
            // frmSearchData
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1018, 736);
            this.Controls.Add(this.Label4);
            this.Controls.Add(this.Label5);
            this.Controls.Add(this.btnPrint);
            this.Controls.Add(this.lblKabetu);
            this.Controls.Add(this.lblKabetu1);
            this.Controls.Add(this.gpbMessage);
            this.Controls.Add(this.UserStatusBar1);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.lblKikanName);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.lblKikanCD);
            this.Controls.Add(this.btnChange);
            this.Controls.Add(this.lblKikan);
            this.Controls.Add(this.dgvKekka);
            this.Controls.Add(this.gpbJyoken);
            this.Controls.Add(this.lblHitKensu);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1024, 768);
            this.Name = "frmSearchData";
            this.Text = "出産育児一時金請求書データ作成業務 - 検索";
            this.gpbJyoken.ResumeLayout(false);
            this.gpbJyoken.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvKekka)).EndInit();
            this.gpbMessage.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        internal System.Windows.Forms.GroupBox gpbJyoken;
        internal System.Windows.Forms.DataGridView dgvKekka;
        internal System.Windows.Forms.Button btnSearch;
        internal System.Windows.Forms.Button btnClear;
        internal System.Windows.Forms.Button btnChange;
        internal System.Windows.Forms.Button btnBack;
        internal System.Windows.Forms.Label lblJyukyuSikakuBango;
        internal System.Windows.Forms.TextBox txtHokenshaBangoFrom;
        internal System.Windows.Forms.Label lblSeikyuNengetu;
        internal System.Windows.Forms.Button btnDelete;
        internal Publics.Share.Util.UserStatusBar UserStatusBar1;
        internal System.Windows.Forms.Label lblKikanName;
        internal System.Windows.Forms.Label lblKikanCD;
        internal System.Windows.Forms.Label lblKikan;
        internal System.Windows.Forms.Label Label10;
        internal System.Windows.Forms.TextBox txtHokenshaBangoTo;
        internal System.Windows.Forms.GroupBox gpbMessage;
        internal System.Windows.Forms.ComboBox cmbSeikyuNen;
        internal System.Windows.Forms.ComboBox cmbSeikyuTuki;
        internal System.Windows.Forms.Label lblSeikyuTuki;
        internal System.Windows.Forms.Label lblSeikyuNen;
        internal System.Windows.Forms.Label lblKabetu1;
        internal System.Windows.Forms.Label lblKabetu;
        internal System.Windows.Forms.Button btnPrint;
        internal System.Windows.Forms.ComboBox cmbSeikyuGengo;
        internal GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport PdfExport1;
        internal System.Windows.Forms.DataGridViewTextBoxColumn 食事療養費;
        internal System.Windows.Forms.Label Label4;
        internal System.Windows.Forms.Label Label5;
        internal System.Windows.Forms.Label lblHitKensu;
        internal System.Windows.Forms.RichTextBox rtbMessage;
        internal System.Windows.Forms.Label Label2;
        internal System.Windows.Forms.Label Label1;
        internal System.Windows.Forms.ComboBox cmbBunbenKbn;
        internal System.Windows.Forms.ComboBox cmbSeidoKbn;
        internal System.Windows.Forms.ComboBox cmbTeisyutsusaki;
        internal System.Windows.Forms.Label Label3;
        internal System.Windows.Forms.DataGridViewTextBoxColumn TeisyutsuSaki;
        internal System.Windows.Forms.DataGridViewTextBoxColumn bunbenKbn;
        internal System.Windows.Forms.DataGridViewTextBoxColumn kanyuseidoKbn;
        internal System.Windows.Forms.DataGridViewTextBoxColumn dgvIryoHokensyaBango;
        internal System.Windows.Forms.DataGridViewTextBoxColumn dgvFukusiFutansyaBango;
        internal System.Windows.Forms.DataGridViewTextBoxColumn dgvJyukyusyaSimei;
        internal System.Windows.Forms.DataGridViewTextBoxColumn dgvSeinengappi;
        internal System.Windows.Forms.DataGridViewTextBoxColumn dgvHokenSeikyu;
        internal System.Windows.Forms.DataGridViewTextBoxColumn dgvBiko;
    }
}
