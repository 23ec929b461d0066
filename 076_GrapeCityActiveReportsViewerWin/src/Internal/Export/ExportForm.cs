/*
 * Modal dialog where the user picks an export format, edits its options and then chooses a target
 * file or folder. The constructor builds four export lists once: section, CPL page, FPL page and
 * dashboard. Each list is ordered and kept to enabled entries. Show picks one list by report type,
 * loads it into the combo box and runs the dialog. Choosing a format pushes its options and hidden
 * property names into the grid, and OK prompts for a path and calls DoExport. While the viewer
 * cannot export, a timer polls it. Cancelling the save prompt reopens this dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
    public class ExportForm : Form
    {
#region Constructors (1) 

        [Obsolete]
        public ExportForm(bool usePdfExportFilter) : this()
        {
        }

        public ExportForm()
        {
            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;
            lblExport.Font = DefaultFontFactory.GetApplicationDefaultFont(Font.Size + 1f, FontStyle.Bold);

            var sectionExports = new List<Export>();
            var cplExports = new List<Export>();
            var fplExports = new List<Export>();
            var dashboardExports = new List<Export>();

            // Every ExportType value is visited, and one value can land in several lists.
            foreach (ExportType exportType in Enum.GetValues(typeof(ExportType)))
            {
                // Dashboards get only these six types, all built as FPL page exports.
                if (exportType == ExportType.Xml || exportType == ExportType.Csv || exportType == ExportType.Json || exportType == ExportType.ExcelTD || exportType == ExportType.Txt || exportType == ExportType.Snapshot)
                {
                    dashboardExports.Add(new PageExport(exportType, isFpl: true));
                }
                switch (exportType)
                {
                    // Rdf and Snapshot are left out of the per-type entries; RDF gets dedicated
                    // classes below and Snapshot is inserted at the head of the page lists.
                    case ExportType.Rdf:
                    case ExportType.Snapshot:
                        break;
                    default:
                    {
                        // ExcelTD has no section export but still gets both page exports.
                        if (exportType != ExportType.ExcelTD)
                            sectionExports.Add(new SectionExport(exportType));
                        cplExports.Add(new PageExport(exportType, isFpl: false));
                        fplExports.Add(new PageExport(exportType, isFpl: true));
                    }
                    break;
                }
            }
            // These add one-file HTML entries beside the per-type HTML entries; the section
            // variant passes checkRdfRe false.
            sectionExports.Add(new SectionExport(ExportType.Html, forceOneFile: true, checkRdfRe: false));
            cplExports.Add(new PageExport(ExportType.Html, isFpl: false, forceOneFile: true));
            fplExports.Add(new PageExport(ExportType.Html, isFpl: true, forceOneFile: true));

            {cplExports.Add(new SectionExport(ExportType.Word, forceOneFile: true, checkRdfRe: true));}
            {fplExports.Add(new SectionExport(ExportType.Word, forceOneFile: true, checkRdfRe: true));}

            // Sorting by extension, case-insensitively in the current culture, sets the combo box
            // order; the inserts below come after sorting so those entries stay on top.
            sectionExports.Sort((e1, e2) => string.Compare(e1.Extension, e2.Extension, StringComparison.CurrentCultureIgnoreCase));
            cplExports.Sort((e1, e2) => string.Compare(e1.Extension, e2.Extension, StringComparison.CurrentCultureIgnoreCase));
            fplExports.Sort((e1, e2) => string.Compare(e1.Extension, e2.Extension, StringComparison.CurrentCultureIgnoreCase));
            dashboardExports.Sort((e1, e2) => string.Compare(e1.Extension, e2.Extension, StringComparison.CurrentCultureIgnoreCase));

            // In the page lists the Snapshot inserts that follow push RDF to second place, leaving
            // Snapshot first.
            sectionExports.Insert(0, new SectionToRdfExport());
            cplExports.Insert(0, new PageToRdfExport());
            fplExports.Insert(0, new PageToRdfExport());

            //add these on top of their corresponding lists
            cplExports.Insert(0, new PageExport(ExportType.Snapshot, isFpl: false, forceOneFile: true));
            fplExports.Insert(0, new PageExport(ExportType.Snapshot, isFpl: true, forceOneFile: true));

            _sectionExports = sectionExports.Where(e => e.Enabled).ToArray();
            _cplExports = cplExports.Where(e => e.Enabled).ToArray();
            _fplExports = fplExports.Where(e => e.Enabled).ToArray();
            _dashboardExports = dashboardExports.Where(e => e.Enabled).ToArray();
        }

#endregion Constructors 

#region Methods (8) 

// Public Methods (1) 

        public void Show(Control parent, IExportViewer viewer, ReportType reportType)
        {
            _viewer = viewer;
            // Each section export takes the open document's compatibility mode; with no document
            // the modes stay as they were.
            foreach (SectionExport sectionExport in _sectionExports.Where(e => e is SectionExport))
                if (_viewer.Document != null)
                    sectionExport.SetMode(_viewer.Document.CompatibilityMode);
            // With the viewer not ready, OK stays disabled and StartTimer re-enables it once
            // CanExport turns true.
            if (!viewer.CanExport)
            {
                Cursor = Cursors.WaitCursor;
                btnOK.Enabled = false;
                StartTimer();
            }
            // The section list is used for ReportType.Section and any value not matched below.
            var exports = _sectionExports;
            switch (reportType)
            {
                case ReportType.PageCpl:
                    exports = _cplExports;
                    break;
                case ReportType.PageFpl:
                    exports = _fplExports;
                    break;
                case ReportType.Dashboard:
                    exports = _dashboardExports;
                    break;
            }

            btnOK.Enabled = exports.Any() && viewer.CanExport;

            pgOptions.ReportType = reportType;
            // The previous index is kept so a reopened dialog shows the same format, clamped into
            // range. For example, index 7 with 5 items selects 4, and -1 (nothing selected)
            // selects 0.
            int selecteIndex = this.cboExportFormat.SelectedIndex;
            cboExportFormat.Items.Clear();
            cboExportFormat.Items.AddRange(exports);
            if (cboExportFormat.Items.Count > 0)
            {
                // BeginInvoke needs a window handle, so one is created here; the queued selection
                // runs once ShowDialog's message loop starts.
                if (this.Handle == IntPtr.Zero)
                {
                    this.CreateHandle();
                }
                this.BeginInvoke((System.Windows.Forms.MethodInvoker)(() => { this.cboExportFormat.SelectedIndex = Math.Max(0, Math.Min(selecteIndex, this.cboExportFormat.Items.Count - 1)); }));
            }
            ShowDialog(parent);

            // After a cancelled save prompt, the flag is cleared before recursing, so each cancel
            // reopens the dialog exactly once.
            if (_cancelPressedInSaveDialog)
            {
                _cancelPressedInSaveDialog = false;
                Show(parent, viewer, reportType);
            }
        }

        private void StartTimer()
        {
            // The timer is created once and reused; a later call restarts it. Every 100 ms it
            // checks the viewer and stops once export is possible, enabling OK only if a format is
            // selected.
            if (_timer == null)
            {
                _timer = new Timer {Interval = 100};
                _timer.Tick += (a, b) =>
                {
                    if (_viewer.CanExport)
                    {
                        _timer.Stop();
                        Cursor = Cursors.Default;
                        btnOK.Enabled = cboExportFormat.SelectedItem != null;
                    }
                };
            }
            else
                _timer.Stop();
            _timer.Start();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            var cursor = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                var export = (Export)cboExportFormat.SelectedItem;
                if (export.IsOneFileExport)
                {
                    var fileName = PromptSaveFile(export);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        export.DoExport(_viewer, fileName);
                    }
                }
                else
                {
                    // Multi-file exports ask for a folder and pass a path built from the default
                    // file name plus extension. For example, folder Out with ".html" gives Out\
                    // followed by that name and ".html".
                    var folder = PromptSaveFiles(export);
                    if (!string.IsNullOrEmpty(folder))
                    {
                        var extension = export.Extension;
                        var filename = Path.Combine(folder, ExportResources.DefaultFileName + extension);
                        export.DoExport(_viewer, filename);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from prompting or exporting go to the viewer's handler instead of
                // propagating out of the click.
                _viewer.HandleError(ex);
            }
            finally
            {
                Cursor.Current = cursor;
                // The dialog hides in every case, including a cancelled prompt, which returns
                // control to Show so it can check the cancel flag.
                Hide();
            }
        }

        private string PromptSaveFile(Export export)
        {
            var cursor = Cursor.Current;
            var extension = export.Extension;

            // The save dialog is reused across calls, so its filter, name and extension are reset
            // for each export.
            dlgSaveFile.Filter = export.Filter;
            dlgSaveFile.FileName = ExportResources.DefaultFileName + extension;
            dlgSaveFile.FilterIndex = 0;
            dlgSaveFile.RestoreDirectory = true;
            dlgSaveFile.DefaultExt = extension;

            if (dlgSaveFile.ShowDialog(this) == DialogResult.OK)
            {
                Cursor.Current = cursor;
                _cancelPressedInSaveDialog = false;
                return dlgSaveFile.FileName;
            }
            // Show reads this flag after ShowDialog returns to decide whether to reopen.
            _cancelPressedInSaveDialog = true;
            return null;
        }

        private string PromptSaveFiles(Export export)
        {
            var cursor = Cursor.Current;

            if (dlgSaveFiles.ShowDialog(this) == DialogResult.OK)
            {
                Cursor.Current = cursor;
                _cancelPressedInSaveDialog = false;
                return dlgSaveFiles.SelectedPath;
            }
            _cancelPressedInSaveDialog = true;
            return null;
        }

        /// <summary>
        /// FilteredProperties is set before SelectedObject because the grid reads the name list
        /// through a delegate when it rebuilds for the new object.
        /// </summary>
        private void cboExportFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            var export = (Export)cboExportFormat.SelectedItem;
            pgOptions.FilteredProperties = export.FilteredProperties;
            pgOptions.SelectedObject = export.ExportOptions;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Hiding rather than closing keeps the form and its lists for later Show calls.
            Hide();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The timer is not in the components container, so it is disposed here and nulled
                // so StartTimer would rebuild it.
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

#endregion Methods 

#region Fields (13) 

        /// <summary>
        /// The lists are object arrays so Show can pass them straight to Items.AddRange.
        /// </summary>
        private readonly object[] _sectionExports;
        private readonly object[] _cplExports;
        private readonly object[] _fplExports;
        private readonly object[] _dashboardExports;
        
        private IExportViewer _viewer;
        private Timer _timer;

        // flag for indetifying if Cancel button of Save file dialog clicked
        private bool _cancelPressedInSaveDialog;

        #endregion Fields 
        /// <summary>
        /// Chooses the export list in Show and, through the grid, whether CplOnly or FplOnly
        /// options are hidden.
        /// </summary>
        public enum ReportType
        {
            Section,
            PageCpl,
            PageFpl,
            Dashboard
        }
        private Label lblExport;
        private Label lblDescription;
        private ComboBox cboExportFormat;
        private Label lblExportFormat;
        private Button btnOK;
        private Button btnCancel;
        private System.ComponentModel.Container components;
        private Panel pBanner;
        private Label lblExportOptions;
        private SaveFileDialog dlgSaveFile;
        private FolderBrowserDialog dlgSaveFiles;
        private FilteredPropertyGrid pgOptions;

        /// <summary>
        /// Text and layout come from the form's resources; the OK and Cancel buttons also set
        /// DialogResult, which ends ShowDialog when clicked.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportForm));
            this.pBanner = new System.Windows.Forms.Panel();
            this.lblDescription = new System.Windows.Forms.Label();
            this.lblExport = new System.Windows.Forms.Label();
            this.cboExportFormat = new System.Windows.Forms.ComboBox();
            this.lblExportFormat = new System.Windows.Forms.Label();
            this.lblExportOptions = new System.Windows.Forms.Label();
            this.dlgSaveFile = new System.Windows.Forms.SaveFileDialog();
            this.dlgSaveFiles = new System.Windows.Forms.FolderBrowserDialog();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pgOptions = new GrapeCity.ActiveReports.Viewer.Win.Internal.Export.FilteredPropertyGrid();
            this.pBanner.SuspendLayout();
            this.SuspendLayout();
            // 
            // pBanner
            // 
            resources.ApplyResources(this.pBanner, "pBanner");
            this.pBanner.BackColor = System.Drawing.Color.White;
            this.pBanner.Controls.Add(this.lblDescription);
            this.pBanner.Controls.Add(this.lblExport);
            this.pBanner.Name = "pBanner";
            // 
            // lblDescription
            // 
            resources.ApplyResources(this.lblDescription, "lblDescription");
            this.lblDescription.Name = "lblDescription";
            // 
            // lblExport
            // 
            resources.ApplyResources(this.lblExport, "lblExport");
            this.lblExport.Name = "lblExport";
            // 
            // cboExportFormat
            // 
            resources.ApplyResources(this.cboExportFormat, "cboExportFormat");
            this.cboExportFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboExportFormat.Name = "cboExportFormat";
            this.cboExportFormat.SelectedIndexChanged += new System.EventHandler(this.cboExportFormat_SelectedIndexChanged);
            // 
            // lblExportFormat
            // 
            resources.ApplyResources(this.lblExportFormat, "lblExportFormat");
            this.lblExportFormat.Name = "lblExportFormat";
            // 
            // lblExportOptions
            // 
            resources.ApplyResources(this.lblExportOptions, "lblExportOptions");
            this.lblExportOptions.Name = "lblExportOptions";
            // 
            // dlgSaveFile
            // 
            this.dlgSaveFile.FileName = "ActiveReports";
            // 
            // dlgSaveFiles
            // 
            this.dlgSaveFiles.RootFolder = System.Environment.SpecialFolder.MyComputer;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // pgOptions
            // 
            resources.ApplyResources(this.pgOptions, "pgOptions");
            this.pgOptions.FilteredProperties = null;
            this.pgOptions.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.pgOptions.Name = "pgOptions";
            // 
            // ExportForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.pgOptions);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblExportOptions);
            this.Controls.Add(this.lblExportFormat);
            this.Controls.Add(this.cboExportFormat);
            this.Controls.Add(this.pBanner);
            this.Name = "ExportForm";
            this.pBanner.ResumeLayout(false);
            this.pBanner.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
