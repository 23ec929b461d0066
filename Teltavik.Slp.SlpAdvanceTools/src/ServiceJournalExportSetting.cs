/*
 * Shows a dialog that collects service journal export options: which scales, report or CSV format,
 * and an optional date range. OK, or Enter in any option control, records the scale and format
 * choices as strings. It then opens a save dialog for that format, which fills in the file name
 * and date range fields. Cancel clears m_bExport. The caller reads the public fields after the
 * form closes. The date pickers stay disabled unless the date range checkbox is checked.
 */
namespace Teltavik.Slp.SlpAdvanceTools
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Teltavik.Slp.UI.WinControls;
	using Teltavik.Slp.Resource;

    /// <summary>
    /// Service Journal export setting
    /// </summary>
    public class ServiceJournalExportSetting : Teltavik.Slp.UI.WinControls.FormEx
    {
        private Teltavik.Slp.UI.WinControls.ButtonEx buttonOK;
        private Teltavik.Slp.UI.WinControls.ButtonEx buttonCancel;
        private Teltavik.Slp.UI.WinControls.GroupBoxEx groupBoxExportForScale;
        private Teltavik.Slp.UI.WinControls.GroupBoxEx groupBoxExportFormat;
        private Teltavik.Slp.UI.WinControls.GroupBoxEx groupBoxDateRange;
        private Teltavik.Slp.UI.WinControls.RadioButtonEx radioButtonAllScale;
        private Teltavik.Slp.UI.WinControls.RadioButtonEx radioButtonOnlyScale;
        private Teltavik.Slp.UI.WinControls.RadioButtonEx radioButtonCSV;
        private Teltavik.Slp.UI.WinControls.RadioButtonEx radioButtonReportFormat;
        private System.Windows.Forms.DateTimePicker dateTimePickerTo;
        private System.Windows.Forms.DateTimePicker dateTimePickerFrom;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTo;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelFrom;
        private Teltavik.Slp.UI.WinControls.CheckBoxEx checkBoxSpecifyDate;

        /// <summary>
        /// Set only when the save file dialog returns OK; otherwise it keeps its earlier value.
        /// </summary>
        public string m_sSaveFileName = "";
        public System.DateTime m_dtDateFrom;
        public System.DateTime m_dtDateTo;
        /// <summary>
        /// Holds "one" when the selected scale only option is checked, otherwise "all";
        /// m_sExportFormat below holds "csv" or "txt".
        /// </summary>
        public string m_sExportForScale;
        public string m_sExportFormat;
        /// <summary>
        /// Along with the two dates above, set only once a save path has been chosen; the dates are
        /// cut to midnight by .Date.
        /// </summary>
        public bool m_bDateRange;
        /// <summary>
        /// True after OK and false after Cancel; on a new instance it stays false if the form is
        /// closed any other way.
        /// </summary>
        public bool m_bExport;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sj">ServiceJournal</param>
        public ServiceJournalExportSetting(ServiceJournal sj)
        {
            // Must run before the lines below, which replace the designer's default texts with
            // localized strings from ResourceManage.
            InitializeComponent();

            groupBoxExportForScale.Text = ResourceManage.GetString("gbExportSelection");
            groupBoxExportFormat.Text = ResourceManage.GetString("gbExportFormat");
            groupBoxDateRange.Text = ResourceManage.GetString("gbDateRange");
            radioButtonAllScale.Text = ResourceManage.GetString("rbScaleAll");
            radioButtonOnlyScale.Text = ResourceManage.GetString("rbScaleOne");
            radioButtonCSV.Text = ResourceManage.GetString("rbReportCSV");
            radioButtonReportFormat.Text = ResourceManage.GetString("rbReportFormat");
            checkBoxSpecifyDate.Text = ResourceManage.GetString("cbSpecifyDate");
            labelFrom.Text = ResourceManage.GetString("lblFrom");
            labelTo.Text = ResourceManage.GetString("lblTo");
            buttonOK.Text = ResourceManage.GetString("btnOK");
            buttonCancel.Text = ResourceManage.GetString("btnCancel");
        }

        /// <summary>
        /// Nothing in InitializeComponent assigns this, so it stays null and Dispose only passes on
        /// to the base class.
        /// </summary>
        private System.ComponentModel.Container components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the starting state: selected scale only and report format are checked, and both
        /// date pickers start disabled until DoSpecifyDate enables them.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServiceJournalExportSetting));
            this.groupBoxExportForScale = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
            this.radioButtonAllScale = new Teltavik.Slp.UI.WinControls.RadioButtonEx();
            this.radioButtonOnlyScale = new Teltavik.Slp.UI.WinControls.RadioButtonEx();
            this.groupBoxExportFormat = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
            this.radioButtonCSV = new Teltavik.Slp.UI.WinControls.RadioButtonEx();
            this.radioButtonReportFormat = new Teltavik.Slp.UI.WinControls.RadioButtonEx();
            this.groupBoxDateRange = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
            this.dateTimePickerTo = new System.Windows.Forms.DateTimePicker();
            this.dateTimePickerFrom = new System.Windows.Forms.DateTimePicker();
            this.labelTo = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelFrom = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.checkBoxSpecifyDate = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
            this.buttonOK = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.buttonCancel = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.groupBoxExportForScale.SuspendLayout();
            this.groupBoxExportFormat.SuspendLayout();
            this.groupBoxDateRange.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxExportForScale
            // 
            this.groupBoxExportForScale.BackColor = System.Drawing.Color.WhiteSmoke;
            this.groupBoxExportForScale.Controls.Add(this.radioButtonAllScale);
            this.groupBoxExportForScale.Controls.Add(this.radioButtonOnlyScale);
            this.groupBoxExportForScale.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.groupBoxExportForScale.Location = new System.Drawing.Point(16, 15);
            this.groupBoxExportForScale.Name = "groupBoxExportForScale";
            this.groupBoxExportForScale.Size = new System.Drawing.Size(268, 103);
            this.groupBoxExportForScale.TabIndex = 0;
            this.groupBoxExportForScale.TabStop = false;
            this.groupBoxExportForScale.Text = "Export for which scales?";
            // 
            // radioButtonAllScale
            // 
            this.radioButtonAllScale.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.radioButtonAllScale.Location = new System.Drawing.Point(16, 59);
            this.radioButtonAllScale.Name = "radioButtonAllScale";
            this.radioButtonAllScale.Size = new System.Drawing.Size(246, 22);
            this.radioButtonAllScale.TabIndex = 1;
            this.radioButtonAllScale.Text = "All scales";
            this.radioButtonAllScale.KeyDown += new System.Windows.Forms.KeyEventHandler(this.radioButtonAllScale_KeyDown);
            // 
            // radioButtonOnlyScale
            // 
            this.radioButtonOnlyScale.Checked = true;
            this.radioButtonOnlyScale.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.radioButtonOnlyScale.Location = new System.Drawing.Point(16, 22);
            this.radioButtonOnlyScale.Name = "radioButtonOnlyScale";
            this.radioButtonOnlyScale.Size = new System.Drawing.Size(246, 23);
            this.radioButtonOnlyScale.TabIndex = 0;
            this.radioButtonOnlyScale.TabStop = true;
            this.radioButtonOnlyScale.Text = "Selected scale only";
            this.radioButtonOnlyScale.KeyDown += new System.Windows.Forms.KeyEventHandler(this.radioButtonOnlyScale_KeyDown);
            // 
            // groupBoxExportFormat
            // 
            this.groupBoxExportFormat.BackColor = System.Drawing.Color.WhiteSmoke;
            this.groupBoxExportFormat.Controls.Add(this.radioButtonCSV);
            this.groupBoxExportFormat.Controls.Add(this.radioButtonReportFormat);
            this.groupBoxExportFormat.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.groupBoxExportFormat.Location = new System.Drawing.Point(292, 15);
            this.groupBoxExportFormat.Name = "groupBoxExportFormat";
            this.groupBoxExportFormat.Size = new System.Drawing.Size(276, 103);
            this.groupBoxExportFormat.TabIndex = 1;
            this.groupBoxExportFormat.TabStop = false;
            this.groupBoxExportFormat.Text = "Export format";
            // 
            // radioButtonCSV
            // 
            this.radioButtonCSV.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.radioButtonCSV.Location = new System.Drawing.Point(16, 59);
            this.radioButtonCSV.Name = "radioButtonCSV";
            this.radioButtonCSV.Size = new System.Drawing.Size(254, 22);
            this.radioButtonCSV.TabIndex = 1;
            this.radioButtonCSV.Text = "CSV format (for Excel)";
            this.radioButtonCSV.KeyDown += new System.Windows.Forms.KeyEventHandler(this.radioButtonCSV_KeyDown);
            // 
            // radioButtonReportFormat
            // 
            this.radioButtonReportFormat.Checked = true;
            this.radioButtonReportFormat.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.radioButtonReportFormat.Location = new System.Drawing.Point(16, 22);
            this.radioButtonReportFormat.Name = "radioButtonReportFormat";
            this.radioButtonReportFormat.Size = new System.Drawing.Size(254, 23);
            this.radioButtonReportFormat.TabIndex = 0;
            this.radioButtonReportFormat.TabStop = true;
            this.radioButtonReportFormat.Text = "Report format";
            this.radioButtonReportFormat.KeyDown += new System.Windows.Forms.KeyEventHandler(this.radioButtonReportFormat_KeyDown);
            // 
            // groupBoxDateRange
            // 
            this.groupBoxDateRange.BackColor = System.Drawing.Color.WhiteSmoke;
            this.groupBoxDateRange.Controls.Add(this.dateTimePickerTo);
            this.groupBoxDateRange.Controls.Add(this.dateTimePickerFrom);
            this.groupBoxDateRange.Controls.Add(this.labelTo);
            this.groupBoxDateRange.Controls.Add(this.labelFrom);
            this.groupBoxDateRange.Controls.Add(this.checkBoxSpecifyDate);
            this.groupBoxDateRange.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.groupBoxDateRange.Location = new System.Drawing.Point(16, 133);
            this.groupBoxDateRange.Name = "groupBoxDateRange";
            this.groupBoxDateRange.Size = new System.Drawing.Size(552, 81);
            this.groupBoxDateRange.TabIndex = 2;
            this.groupBoxDateRange.TabStop = false;
            this.groupBoxDateRange.Text = "Date range";
            // 
            // dateTimePickerTo
            // 
            this.dateTimePickerTo.Enabled = false;
            this.dateTimePickerTo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.dateTimePickerTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePickerTo.Location = new System.Drawing.Point(368, 51);
            this.dateTimePickerTo.Name = "dateTimePickerTo";
            this.dateTimePickerTo.Size = new System.Drawing.Size(152, 21);
            this.dateTimePickerTo.TabIndex = 5;
            this.dateTimePickerTo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dateTimePickerTo_KeyDown);
            // 
            // dateTimePickerFrom
            // 
            this.dateTimePickerFrom.Checked = false;
            this.dateTimePickerFrom.CustomFormat = "";
            this.dateTimePickerFrom.Enabled = false;
            this.dateTimePickerFrom.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.dateTimePickerFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePickerFrom.Location = new System.Drawing.Point(106, 52);
            this.dateTimePickerFrom.Name = "dateTimePickerFrom";
            this.dateTimePickerFrom.Size = new System.Drawing.Size(152, 21);
            this.dateTimePickerFrom.TabIndex = 4;
            this.dateTimePickerFrom.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dateTimePickerFrom_KeyDown);
            // 
            // labelTo
            // 
            this.labelTo.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTo.Location = new System.Drawing.Point(286, 51);
            this.labelTo.Name = "labelTo";
            this.labelTo.Size = new System.Drawing.Size(73, 22);
            this.labelTo.TabIndex = 3;
            this.labelTo.Text = "To";
            // 
            // labelFrom
            // 
            this.labelFrom.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelFrom.Location = new System.Drawing.Point(16, 51);
            this.labelFrom.Name = "labelFrom";
            this.labelFrom.Size = new System.Drawing.Size(84, 22);
            this.labelFrom.TabIndex = 1;
            this.labelFrom.Text = "From";
            // 
            // checkBoxSpecifyDate
            // 
            this.checkBoxSpecifyDate.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.checkBoxSpecifyDate.Location = new System.Drawing.Point(16, 22);
            this.checkBoxSpecifyDate.Name = "checkBoxSpecifyDate";
            this.checkBoxSpecifyDate.Size = new System.Drawing.Size(504, 23);
            this.checkBoxSpecifyDate.TabIndex = 0;
            this.checkBoxSpecifyDate.Text = "Specify a date range";
            this.checkBoxSpecifyDate.CheckedChanged += new System.EventHandler(this.DoSpecifyDate);
            this.checkBoxSpecifyDate.KeyDown += new System.Windows.Forms.KeyEventHandler(this.checkBoxSpecifyDate_KeyDown);
            // 
            // buttonOK
            // 
            this.buttonOK.BackImage = null;
            this.buttonOK.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)(((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.SystemButton | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.OK) 
            | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.AutoSize)));
            this.buttonOK.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Image")));
            this.buttonOK.Location = new System.Drawing.Point(237, 233);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(62, 30);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.BackImage = null;
            this.buttonCancel.ButtonType = ((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes)(((Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.SystemButton | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.CANCEL) 
            | Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.AutoSize)));
            this.buttonCancel.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Image")));
            this.buttonCancel.Location = new System.Drawing.Point(305, 233);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(62, 30);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // ServiceJournalExportSetting
            // 
            this.ClientSize = new System.Drawing.Size(589, 275);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.groupBoxDateRange);
            this.Controls.Add(this.groupBoxExportFormat);
            this.Controls.Add(this.groupBoxExportForScale);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ServiceJournalExportSetting";
            this.ShowInTaskbar = false;
            this.Text = "Service Journal Export Settings";
            this.groupBoxExportForScale.ResumeLayout(false);
            this.groupBoxExportFormat.ResumeLayout(false);
            this.groupBoxDateRange.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Clears the export flag before closing so the caller can tell a cancel from an OK.
        /// </summary>
        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            m_bExport = false;
            this.Close();
        }

        /// <summary>
        /// Wired to the checkbox's CheckedChanged event, so the enabled state of the pickers always
        /// follows the checkbox.
        /// </summary>
        private void DoSpecifyDate(object sender, System.EventArgs e)
        {
            if (checkBoxSpecifyDate.Checked == true)
            {
                dateTimePickerFrom.Enabled = true;
                dateTimePickerTo.Enabled = true;
            }
            else
            {
                dateTimePickerFrom.Enabled = false;
                dateTimePickerTo.Enabled = false;
            }
        }

        /// <summary>
        /// The save dialog opens before Close, so this form stays open until the user picks a file
        /// or dismisses it. For example, All scales with CSV checked gives "all" and "csv" and then
        /// calls SaveCsvFile.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            m_bExport = true;

            if (radioButtonOnlyScale.Checked == true)
            {
                m_sExportForScale = "one";
            }
            else
            {
                m_sExportForScale = "all";
            }

            if (radioButtonCSV.Checked == true)
            {
                m_sExportFormat = "csv";
                SaveCsvFile();
            }
            else
            {
                m_sExportFormat = "txt";
                SaveFormatFile();
            }

            this.Close();
        }

        /// <summary>
        /// If the dialog is not confirmed, it returns early and leaves the file name and date
        /// fields unchanged. Any exception is shown in a message box and not passed to the caller.
        /// A picker value of 14:30 becomes midnight of the same day.
        /// </summary>
        private void SaveCsvFile()
        {
            try
            {
                SaveFileDialog theDialog = new SaveFileDialog();
                theDialog.FileName = "*.csv";
                theDialog.Filter = "Comma Separated Value Files (*.csv)|*.csv|All Files (*.*)|*.*";
                DialogResult result = theDialog.ShowDialog();
                if (result != DialogResult.OK)
                {
                    return;
                }
                else
                {
                    m_sSaveFileName = theDialog.FileName;

                    if (checkBoxSpecifyDate.Checked == false)
                    {
                        m_bDateRange = false;
                    }
                    else
                    {
                        m_bDateRange = true;
                        m_dtDateFrom = dateTimePickerFrom.Value.Date;
                        m_dtDateTo = dateTimePickerTo.Value.Date;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Same steps as SaveCsvFile but with a .txt name and filter, so a change to the date
        /// handling must be made in both methods.
        /// </summary>
        private void SaveFormatFile()
        {
            try
            {
                SaveFileDialog theDialog = new SaveFileDialog();
                theDialog.FileName = "*.txt";
                theDialog.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
                DialogResult result = theDialog.ShowDialog();
                if (result != DialogResult.OK)
                {
                    return;
                }
                else
                {
                    m_sSaveFileName = theDialog.FileName;

                    if (checkBoxSpecifyDate.Checked == false)
                    {
                        m_bDateRange = false;
                    }
                    else
                    {
                        m_bDateRange = true;
                        m_dtDateFrom = dateTimePickerFrom.Value.Date;
                        m_dtDateTo = dateTimePickerTo.Value.Date;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Enter in this option acts like clicking OK; the form passes itself as sender and the key
        /// event as plain EventArgs. The handlers below do the same for the other option controls.
        /// </summary>
        private void radioButtonOnlyScale_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Enter)
            {
                this.buttonOK_Click(this, e);
            }
        }

        private void radioButtonAllScale_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Enter)
            {
                this.buttonOK_Click(this, e);
            }
        }

        private void radioButtonReportFormat_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Enter)
            {
                this.buttonOK_Click(this, e);
            }
        }

        private void radioButtonCSV_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Enter)
            {
                this.buttonOK_Click(this, e);
            }
        }

        private void checkBoxSpecifyDate_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Enter)
            {
                this.buttonOK_Click(this, e);
            }
        }
        /// <summary>
        /// Enter here also triggers OK, and OK reads the picker's current value.
        /// </summary>
        private void dateTimePickerFrom_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Enter)
            {
                this.buttonOK_Click(this, e);
            }
        }

        private void dateTimePickerTo_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Enter)
            {
                this.buttonOK_Click(this, e);
            }
        }

    }
}
