namespace GrapeCity.ActiveReports.Imports.Win
{
    partial class RpxOptionsUserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RpxOptionsUserControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.TableLayoutPanel();
            this.chbUseNewChartModeAll = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.chbUseBandedListModeAll = new System.Windows.Forms.CheckBox();
            this.cbReportType = new System.Windows.Forms.ComboBox();
            this._tbSelectedFolder = new System.Windows.Forms.TextBox();
            this._btnOpenFile = new System.Windows.Forms.Button();
            this._outputReports = new System.Windows.Forms.DataGridView();
            this.dataGridViewCheckBoxColumn1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataGridViewDisabledCheckBoxColumn1 = new GrapeCity.ActiveReports.Imports.Win.DataGridViewDisabledCheckBoxColumn();
            this._outReportNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._outputReportImportColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this._outReportFormatColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this._outReportUseBandedListModeColumn = new GrapeCity.ActiveReports.Imports.Win.DataGridViewDisabledCheckBoxColumn();
            this._outReportUseDVChartColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.tableLayoutPanel4.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._outputReports)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel4.Controls.Add(this._tbSelectedFolder, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this._btnOpenFile, 1, 0);
            this.tableLayoutPanel4.Controls.Add(this._outputReports, 0, 2);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.SetColumnSpan(this.panel1, 2);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label1, 0, 0);
            this.panel1.Controls.Add(this.cbReportType, 1, 0);
            this.panel1.Controls.Add(this.chbUseBandedListModeAll, 2, 0);
            this.panel1.Controls.Add(this.chbUseNewChartModeAll, 3, 0);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // chbUseNewChartModeAll
            // 
            resources.ApplyResources(this.chbUseNewChartModeAll, "chbUseNewChartModeAll");
            this.chbUseNewChartModeAll.Checked = true;
            this.chbUseNewChartModeAll.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chbUseNewChartModeAll.Name = "chbUseNewChartModeAll";
            this.chbUseNewChartModeAll.ThreeState = true;
            this.chbUseNewChartModeAll.UseVisualStyleBackColor = true;
            this.chbUseNewChartModeAll.CheckStateChanged += new System.EventHandler(this.chbUseNewChartModeAll_CheckStateChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // chbUseBandedListModeAll
            // 
            resources.ApplyResources(this.chbUseBandedListModeAll, "chbUseBandedListModeAll");
            this.chbUseBandedListModeAll.Name = "chbUseBandedListModeAll";
            this.chbUseBandedListModeAll.ThreeState = true;
            this.chbUseBandedListModeAll.UseVisualStyleBackColor = true;
            this.chbUseBandedListModeAll.CheckStateChanged += new System.EventHandler(this.chbUseBandedListModeAll_CheckStateChanged);
            // 
            // cbReportType
            // 
            resources.ApplyResources(this.cbReportType, "cbReportType");
            this.cbReportType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbReportType.FormattingEnabled = true;
            this.cbReportType.Name = "cbReportType";
            this.cbReportType.SelectedValueChanged += new System.EventHandler(this.cbReportType_SelectedValueChanged);
            // 
            // _tbSelectedFolder
            // 
            resources.ApplyResources(this._tbSelectedFolder, "_tbSelectedFolder");
            this._tbSelectedFolder.Name = "_tbSelectedFolder";
            // 
            // _btnOpenFile
            // 
            resources.ApplyResources(this._btnOpenFile, "_btnOpenFile");
            this._btnOpenFile.Name = "_btnOpenFile";
            this._btnOpenFile.UseVisualStyleBackColor = true;
            this._btnOpenFile.Click += new System.EventHandler(this._btnOpenFile_Click);
            // 
            // _outputReports
            // 
            this._outputReports.AllowUserToAddRows = false;
            this._outputReports.AllowUserToDeleteRows = false;
            this._outputReports.AllowUserToResizeRows = false;
            resources.ApplyResources(this._outputReports, "_outputReports");
            this._outputReports.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this._outputReports.BackgroundColor = System.Drawing.SystemColors.Control;
            this._outputReports.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this._outputReports.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this._outputReports.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._outputReports.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._outReportNameColumn,
            this._outputReportImportColumn,
            this._outReportFormatColumn,
            this._outReportUseBandedListModeColumn,
            this._outReportUseDVChartColumn});
            this.tableLayoutPanel4.SetColumnSpan(this._outputReports, 2);
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this._outputReports.DefaultCellStyle = dataGridViewCellStyle2;
            this._outputReports.Name = "_outputReports";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this._outputReports.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this._outputReports.RowHeadersVisible = false;
            this._outputReports.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this._outputReports_CellFormatting);
            this._outputReports.CurrentCellDirtyStateChanged += new System.EventHandler(this._outputReports_CurrentCellDirtyStateChanged);
            this._outputReports.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OutputReportsMouseClick);
            // 
            // dataGridViewCheckBoxColumn1
            // 
            this.dataGridViewCheckBoxColumn1.DataPropertyName = "Import";
            resources.ApplyResources(this.dataGridViewCheckBoxColumn1, "dataGridViewCheckBoxColumn1");
            this.dataGridViewCheckBoxColumn1.Name = "dataGridViewCheckBoxColumn1";
            this.dataGridViewCheckBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewDisabledCheckBoxColumn1
            // 
            this.dataGridViewDisabledCheckBoxColumn1.DataPropertyName = "UseBandedListMode";
            resources.ApplyResources(this.dataGridViewDisabledCheckBoxColumn1, "dataGridViewDisabledCheckBoxColumn1");
            this.dataGridViewDisabledCheckBoxColumn1.Name = "dataGridViewDisabledCheckBoxColumn1";
            this.dataGridViewDisabledCheckBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewDisabledCheckBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // _outReportNameColumn
            // 
            this._outReportNameColumn.DataPropertyName = "Name";
            resources.ApplyResources(this._outReportNameColumn, "_outReportNameColumn");
            this._outReportNameColumn.Name = "_outReportNameColumn";
            this._outReportNameColumn.ReadOnly = true;
            // 
            // _outputReportImportColumn
            // 
            this._outputReportImportColumn.DataPropertyName = "Import";
            resources.ApplyResources(this._outputReportImportColumn, "_outputReportImportColumn");
            this._outputReportImportColumn.Name = "_outputReportImportColumn";
            this._outputReportImportColumn.ReadOnly = true;
            // 
            // _outReportFormatColumn
            // 
            this._outReportFormatColumn.DataPropertyName = "OutputFormat";
            resources.ApplyResources(this._outReportFormatColumn, "_outReportFormatColumn");
            this._outReportFormatColumn.Name = "_outReportFormatColumn";
            // 
            // _outReportUseBandedListModeColumn
            // 
            this._outReportUseBandedListModeColumn.DataPropertyName = "UseBandedListMode";
            resources.ApplyResources(this._outReportUseBandedListModeColumn, "_outReportUseBandedListModeColumn");
            this._outReportUseBandedListModeColumn.Name = "_outReportUseBandedListModeColumn";
            this._outReportUseBandedListModeColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this._outReportUseBandedListModeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // _outReportUseDVChartColumn
            // 
            this._outReportUseDVChartColumn.DataPropertyName = "UseDvChart";
            resources.ApplyResources(this._outReportUseDVChartColumn, "_outReportUseDVChartColumn");
            this._outReportUseDVChartColumn.Name = "_outReportUseDVChartColumn";
            this._outReportUseDVChartColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this._outReportUseDVChartColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // RpxOptionsUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel4);
            this.Name = "RpxOptionsUserControl";
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._outputReports)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.TextBox _tbSelectedFolder;
        private System.Windows.Forms.Button _btnOpenFile;
        private System.Windows.Forms.DataGridView _outputReports;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;
        private DataGridViewDisabledCheckBoxColumn dataGridViewDisabledCheckBoxColumn1;
        private System.Windows.Forms.TableLayoutPanel panel1;
        private System.Windows.Forms.CheckBox chbUseBandedListModeAll;
        private System.Windows.Forms.ComboBox cbReportType;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox chbUseNewChartModeAll;
        private System.Windows.Forms.DataGridViewTextBoxColumn _outReportNameColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn _outputReportImportColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn _outReportFormatColumn;
        private DataGridViewDisabledCheckBoxColumn _outReportUseBandedListModeColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn _outReportUseDVChartColumn;
    }
}
