#if !(OLD_BUILD)
using GrapeCity.ActiveReports.Design.ReportsLibrary;
#endif
using GrapeCity.ActiveReports.Design.Advanced.Views;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
	internal partial class FilePanel : UserControl, Viewer.Win.Controls.IColorScheme
	{
        internal bool IsEnabled => _isEnabled;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Designer ReportDesigner
        {
            get
            {
                return _reportDesigner;
            }
            set
            {
                _reportDesigner = value;
                if (_reportDesigner != null)
                {
                    _reportDesigner.ReportChanged += (a, b) => UpdateReportName();
                    _reportDesigner.ReportNameChanged += OnReportNameChanged;
                    _reportDesigner.LayoutChanged += OnDesignerLayoutChanged;
                    ReportType = _reportDesigner.ReportType;
                    UpdateReportName(_reportName);
                    EnableSaveBtns(true);
                    
                }
            }
        }

        private bool IsDirty => ReportDesigner.IsDirty || _isDirty;

        private DesignerReportType ReportType
        {
            get { return _reportType; }
            set
            {
                _reportType = value;
                ReportTypeChanged?.Invoke(_reportType);
            }
        }

        public FilePanel()
		{
			InitializeComponent();
            toolTip.SetToolTip(backBtn, Design.Resources.AdvancedResources.Back);
            saveBtn.RepaintTextOnDisable = true;
            saveBtn.TextRepaintColor = Color.DarkGray;
            saveBtn.TextRepaintPoint = this.GetTextRepaintPoint();
        }

        private Point GetTextRepaintPoint()
        {
            float defaultDpi = 96;
            float dpiX = defaultDpi, dpiY = defaultDpi;
            try
            {
                using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
                {
                    dpiX = graphics.DpiX;
                    dpiY = graphics.DpiY;
                }
            }
            catch
            {
                dpiX = defaultDpi;
                dpiY = defaultDpi;
            }

            return new Point(Convert.ToInt32(25 * dpiX / defaultDpi), Convert.ToInt32(8 * dpiY / defaultDpi));
        }

        public void EnablePanel(bool enable)
        {
            Cursor = Cursors.WaitCursor;
            _isEnabled = enable;
            using(new MainFormSuspender(MainForm))
            {
                this.MainForm.SwitchToSecondaryColor(enable);
                this.MainForm.TitleButtonsVisible = !enable;
                this.MainForm.EnableFilesPanel(enable);
                UpdateReportName(_reportName);
            }
            Cursor = Cursors.Default;
        }

        private void backBtn_Click(object sender, EventArgs e)
		{
			EnablePanel(false);
		}

        public void CallNewReport()
        {
            if (!ConfirmSaveChanges(this))
            {
                return;
            }
            ReportDesigner.ExecuteAction(DesignerAction.NewReport, MainForm);
        }

        private void EnableSaveBtns(bool enable)
        {
            MainForm.SaveButton.Enabled = saveBtn.Enabled = enable;

        }

        internal void TryLoadReport(string path, bool showWaitCursor = true)
        {
            Action<string> loadAction = filePath =>
            {
                ReportDesigner.LoadReport(new FileInfo(filePath));
                SetReportName(filePath);
                RecentFilesManager.AddToRecentFiles(new RecentFile(filePath, ReportDesigner.ReportType));
            };
            
            var oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            
            try
            {
                if (showWaitCursor)
                {
                    using (new MainFormSuspender(MainForm)) { loadAction(path); }
                }
                else
                {
                    loadAction(path);
                }
            }
            catch (Exception)
            {
                var ver = typeof(DesignerForm).Assembly.GetName().Version;
                MessageBox.Show(this,
                    string.Format(Design.Resources.AdvancedResources.ReportIsNotValid, path),
                    MainForm.DesignerTitle ?? string.Format(GrapeCity.ActiveReports.Design.Resources.AdvancedResources.DesignerFormTitle, ver.Major, ver.Minor),
                     MessageBoxButtons.OK, MessageBoxIcon.Error);

                if (string.IsNullOrEmpty(_reportName) || !new FileInfo(_reportName).Exists || path == _reportName)
                {
                    ReportDesigner.NewReport(ReportType);
                    _isDirty = true;
                }
                else
                {
                    TryLoadReport(_reportName);
                }
            }
            finally
            {
                Cursor.Current = oldCursor;
            }
        }

        public void CallOpenReport()
        {
            if (!ConfirmSaveChanges(this))
            {
                return;
            }
            using (OpenFileDialog openFileDialog = new OpenFileDialog {Filter = Design.Resources.AdvancedResources.OpenFilter})
            {
                if (ReportDesigner.Report is SectionReport)
                {
                    if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        TryLoadReport(openFileDialog.FileName);
                    }
                }
                else
                {
                    if (openFileDialog.ShowDialog(this, new[] { Design.Resources.AdvancedResources.OpenAsLibrary }, out int opt) == DialogResult.OK)
                    {
                        if (opt == 0)
                        {
                            var designHost = ReportDesigner.Report.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                            var reportsLibService =
                                designHost?.GetService(typeof(IReportsLibraryService)) as IReportsLibraryService;
                            if (reportsLibService == null)
                            {
                                return;
                            }
                            reportsLibService.LoadReport(openFileDialog.FileName);
                            return;
                        }
                        TryLoadReport(openFileDialog.FileName);
                    }
                }
                
            }
        }

        internal void SwitchToDesigner()
        {
            EnablePanel(false);
            Application.DoEvents();
        }

        internal void UpdateReportName()
        {
            SetReportName(_reportName);
        }

        private void UpdateReportName(string reportName)
        {
            var ver = typeof(DesignerForm).Assembly.GetName().Version;
            var titleString = string.Format(
                Design.Resources.AdvancedResources.TitleFormat,
                string.IsNullOrEmpty(reportName) ? GetDefaultReportName(ReportType) : Path.GetFileName(reportName),
                IsDirty ? Design.Resources.AdvancedResources.DirtySign : string.Empty,
                MainForm.DesignerTitle ?? string.Format(Design.Resources.AdvancedResources.DesignerFormTitle, ver.Major, ver.Minor));
            MainForm.TitleLabel = titleString;
        }

        private void SetReportName(string path)
        {
            ReportType = ReportDesigner.ReportType;
            _reportName = path;
            EnableSaveBtns(IsDirty);
            UpdateReportName(path);
        }

        private string GetDefaultReportName(DesignerReportType type)
        {
            switch (type)
            {
                case DesignerReportType.Section:
                    return Design.Resources.AdvancedResources.DefaultReportNameRpx;
                case DesignerReportType.Rdl:
                case DesignerReportType.RdlMultiSection:
                    return GetIsMaster() ? Design.Resources.AdvancedResources.DefaultReportNameRdlxMaster : Design.Resources.AdvancedResources.DefaultReportNameRdl;
                case DesignerReportType.RdlDashboard:
                    return GetIsMaster() ? Design.Resources.AdvancedResources.DefaultReportNameRdlxMaster : Design.Resources.AdvancedResources.DefaultReportNameRdlDashboard;
                case DesignerReportType.Page:
                    return Design.Resources.AdvancedResources.DefaultReportNameRdlx;
                default:
                    throw new ApplicationException($"Unsupported report type: {type}");
            }
        }

        private bool GetIsMaster()
        {
            var supportsMaster = false;
            switch (ReportDesigner.ReportType)
            {
                case DesignerReportType.Rdl:
                case DesignerReportType.RdlMultiSection:
                    supportsMaster = true;
                    break;
            }
            var isMaster = false;
            if (supportsMaster)
            {
                var component = ReportDesigner.Report;
                var site = component?.Site;
                if (site != null)
                {
                    var designHost = site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                    if (designHost != null)
                    {
                        var service = designHost.GetService(typeof(IMasterContentService)) as IMasterContentService;
                        isMaster = service != null ? service.IsMaster : false;
                    }
                }
            }
            return isMaster;
        }

        public bool ConfirmSaveChanges(Control owner)
        {
            if (IsDirty)
            {
                var reportName = _reportName != null ? Path.GetFileName(_reportName) : GetDefaultReportName(_reportType);
                var result = MessageBox.Show(owner, string.Format(Design.Resources.AdvancedResources.EudUnsavedChangesMessage, reportName),
                    Design.Resources.AdvancedResources.EudUnsavedChangesTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (result == DialogResult.Cancel)
                {
                    return false;
                }
                if (result == DialogResult.Yes)
                {
                    return CallSaveReport();
                }
            }
            return true;
        }

        /// <summary>
        /// Helper method used by SaveAs and Save when required.
        /// </summary>
        /// <returns>True if the report is saved.</returns>
        private bool PerformSaveAs()
        {
            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
                var reportName = _reportName != null ? Path.GetFileName(_reportName) : GetDefaultReportName(ReportType);
                saveFileDialog.FileName = reportName;
                saveFileDialog.Filter = GetSaveFilter(ReportDesigner.ReportType, GetIsMaster());
                if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    ReportDesigner.SaveReport(new FileInfo(saveFileDialog.FileName));
                    _isDirty = false;
                    SetReportName(saveFileDialog.FileName);
                    RecentFilesManager.AddToRecentFiles(new RecentFile(saveFileDialog.FileName, ReportDesigner.ReportType));
                    return true;
                }
            }
            return false;
        }

        private static string GetSaveFilter(DesignerReportType type, bool isMaster)
        {
            switch (type)
            {
                case DesignerReportType.Section:
                    return Design.Resources.AdvancedResources.SaveRpxFilter;
                case DesignerReportType.Page:
                    return Design.Resources.AdvancedResources.SaveRdlxFilter;
                case DesignerReportType.RdlMultiSection:
                    return isMaster ? Design.Resources.AdvancedResources.SaveRdlxMasterFilter : Design.Resources.AdvancedResources.SaveRdlMultiSectionFilter;
                case DesignerReportType.RdlDashboard:
                    return Design.Resources.AdvancedResources.SaveRdlDashboardFilter;
                case DesignerReportType.Rdl:
                    return isMaster ? Design.Resources.AdvancedResources.SaveRdlxMasterFilter : Design.Resources.AdvancedResources.SaveRdlFilter;
                default:
                    return Design.Resources.AdvancedResources.SaveRpxFilter;
            }
        }

        public bool CallSaveReport()
        {
            if (string.IsNullOrEmpty(_reportName) || string.IsNullOrEmpty(Path.GetDirectoryName(_reportName)) || !File.Exists(_reportName))
            {
                return PerformSaveAs();
            }
            ReportDesigner.SaveReport(new FileInfo(_reportName));
            _isDirty = false;
            UpdateReportName();
            return true;
        }

        private void SaveBtn_Click(object sender, EventArgs e)
        {
            SwitchToDesigner();
            CallSaveReport();
        }

        private void OpenBtn_Click(object sender, EventArgs e)
        {
            SwitchToDesigner();
            CallOpenReport();
        }

        private void NewBtn_Click(object sender, EventArgs e)
        {
            SwitchToDesigner();
            CallNewReport();
        }

        private void saveAsBtn_Click(object sender, EventArgs e)
        {
            SwitchToDesigner();
            PerformSaveAs();
        }

        private void closeBtn_Click(object sender, EventArgs e)
        {
            EnablePanel(false);
            CloseAction?.Invoke();
        }

        private void aboutBtn_Click(object sender, EventArgs e)
        {
#if !(OLD_BUILD) 
            var attributes = _reportDesigner.GetType().GetCustomAttributes(typeof(LicenseProviderAttribute), false);
            if (attributes.Length != 1)
            {
                return;
            }

            var licenseProvider = (LicenseProvider)Activator.CreateInstance(((LicenseProviderAttribute)attributes[0]).LicenseProvider);
            var method = licenseProvider.GetType().GetMethod("ShowAboutBox", BindingFlags.NonPublic | BindingFlags.Instance);
            if (method != null)
                method.Invoke(licenseProvider, new object[] { _reportDesigner.GetType() });
#endif
        }

        public void SetColor(Color clr)
        {
            leftPanel.BackColor = clr;
            backBtn.BackColor = clr;
        }

        private void FilePanel_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                EnablePanel(false);
            }
        }

        private void OnDesignerLayoutChanged(object sender, LayoutChangedArgs e)
        {
            if (e.Type == LayoutChangeType.ReportClear)
            {
                _isDirty = false;
                SetReportName(null);
            }
            if (e.Type == LayoutChangeType.ReportLoad && !string.IsNullOrEmpty(_reportName)) 
            {
                if (GetIsMaster())
                {
                    var extension = Path.GetExtension(_reportName);
                    if (!string.IsNullOrEmpty(extension))
                    {
                        var lowerCaseExt = extension.ToLowerInvariant();
                        if (lowerCaseExt == ".rdl" || lowerCaseExt == ".rdlx")
                        {
                            _reportName = Path.GetFileNameWithoutExtension(_reportName) + ".rdlx-master";
                            _isDirty = File.Exists(_reportName);
                        }
                    }
                }
            }
            BeginInvoke(new MethodInvoker(UpdateReportName));
        }

        private void OnReportNameChanged(object sender, ReportNameChangedEventArgs e)
        {
            SetReportName(string.IsNullOrEmpty(e?.ReportName) ? _reportName : e.ReportName);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
	}
}
