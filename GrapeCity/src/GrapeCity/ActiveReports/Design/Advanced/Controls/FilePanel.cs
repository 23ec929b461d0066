/*
 * Runs the backstage file panel of the report designer: the new, open, save, save as, close, back
 * and about buttons. The panel keeps the current file name, its own dirty flag and the report
 * type, and from them rebuilds the main form's title and the save buttons' state. MainForm must be
 * assigned before ReportDesigner, because the ReportDesigner setter already calls code that reads
 * MainForm. Most buttons first hide the panel through EnablePanel(false) and then run their
 * action. Unsaved work is guarded by ConfirmSaveChanges, which may lead to CallSaveReport and then
 * to PerformSaveAs.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    using NotSelectableButton = GrapeCity.ActiveReports.Advanced.Win.Controls.NotSelectableButton;
    using Action = System.Action;
	/// <summary>
	/// user control that corresponds to backstage view visuals
	/// </summary>
	internal partial class FilePanel : UserControl, IColorScheme
	{
		/// <summary>
		/// designer form that contains this user control
		/// </summary>
		internal DesignerForm MainForm { get; set; }

		// indicates whether IsEnabled=true or not
		private bool _isEnabled;

		/// <summary>
		/// Holds the last value passed to EnablePanel; true means the panel is shown and the main
		/// form's title buttons are hidden.
		/// </summary>
		internal bool IsEnabled { get { return _isEnabled; } }

		/// <summary>
		/// designer that is controlled via this user control
		/// </summary>
		public Designer _reportDesigner;

		/// <summary>
		/// property that refers to _reportDesigner field
		/// </summary>
		public Designer ReportDesigner
		{
			get
			{
				return _reportDesigner;
			}
			// Setting a non-null designer subscribes the panel to its events, copies its report
			// type, refreshes the title and enables both save buttons whatever the dirty state.
			set
			{
				_reportDesigner = value;

				if (_reportDesigner != null)
				{
					_reportDesigner.ReportChanged += (a, b) =>
					{
						// Goes through SetReportName, so each report change also recomputes
						// ReportType and the save buttons from IsDirty.
						UpdateReportName();
					};
					_reportDesigner.LayoutChanged += OnDesignerLayoutChanged;

					ReportType = _reportDesigner.ReportType;

					UpdateReportName(_reportName);
					// Later calls to SetReportName set these buttons from IsDirty instead.
					EnableSaveBtns(true);
				}
			}
		}

		// true if report isn't saved
		private bool _isDirty;

		// true if changes are made since last save or new report
		private bool IsDirty { get { return ReportDesigner.IsDirty || _isDirty; } }

		// report file name - null if report newly created
		private string _reportName;

		// report type
		private DesignerReportType _reportType;

		private DesignerReportType ReportType
		{
			get => _reportType;
			// Raises ReportTypeChanged on every assignment, even when the value does not change.
			set
			{
				_reportType = value;
				ReportTypeChanged?.Invoke(_reportType);
			}
		}

		/// <summary>
		/// Subscribers receive the new report type each time the ReportType property is set.
		/// </summary>
		public Action<DesignerReportType> ReportTypeChanged;

		/// <summary>
		/// Invoked by the close button after the panel has been hidden.
		/// </summary>
		public Action CloseAction;

		// constructor
		public FilePanel()
		{
			InitializeComponent();
			toolTip.SetToolTip(backBtn, AdvancedResources.Back);
			// When disabled, the save button redraws its own text in dark gray at a DPI-scaled
			// offset.
			saveBtn.RepaintTextOnDisable = true;
			saveBtn.TextRepaintColor = Color.DarkGray;
			saveBtn.TextRepaintPoint = GetTextRepaintPoint();
		}

		/// <summary>
		/// Reads the desktop DPI and falls back to 96 on both axes if the Graphics object cannot be
		/// created.
		/// </summary>
		private Point GetTextRepaintPoint()
		{
			var defaultDpi = 96f;
			var dpiX = defaultDpi;
			var dpiY = defaultDpi;

			try
			{
				// A zero window handle gives a Graphics object for the whole screen, so its DpiX
				// and DpiY are the display's values.
				using (var screen = Graphics.FromHwnd(IntPtr.Zero))
				{
					dpiX = screen.DpiX;
					dpiY = screen.DpiY;
				}
			}
			catch
			{
				dpiX = defaultDpi;
				dpiY = defaultDpi;
			}

			// The offsets scale with screen DPI. At 96 DPI this gives (25, 8), and at 144 DPI
			// it gives (38, 12).
			return new Point(Convert.ToInt32(25f*dpiX/defaultDpi), Convert.ToInt32(8f*dpiY/defaultDpi));
		}

		/// <summary>
		/// enable or disable this control
		/// </summary>
		/// <param name="value">if false, this control is disabled</param>
		public void EnablePanel(bool value)
		{
			Cursor = Cursors.WaitCursor;

			// With true, the main form switches to its secondary color, hides its title buttons
			// and shows the files panel; false reverses all three.
			_isEnabled = value;

			using (new FormUpdateSuspender(MainForm))
			{
				MainForm.SwitchToSecondaryColor(value);
				MainForm.TitleButtonsVisible = !value;
				MainForm.EnableFilesPanel(value);
				// The stored file name is reused, so only the title's dirty sign or designer title
				// can change here.
				UpdateReportName(_reportName);
			}

			Cursor = Cursors.Default;
		}

		// on back button clicked
		private void backBtn_Click(object sender, EventArgs e)
		{
			EnablePanel(false);
		}

		/// <summary>
		/// open new report
		/// </summary>
		public void CallNewReport()
		{
			// A false result means the user cancelled or a save did not complete, and the current
			// report stays open.
			if (!ConfirmSaveChanges(this))
				return;

			ReportDesigner.ExecuteAction(DesignerAction.NewReport, MainForm);
		}

		// enable or disable the save buttons
		private void EnableSaveBtns(bool value)
		{
			saveBtn.Enabled = value;
			// The panel's save button and the main form's save button are always set together.
			MainForm.SaveButton.Enabled = value;
		}

        // load the report
        internal void TryLoadReport(string path, bool errTipVisible = true)
        {
            // The name and the recent-files entry are recorded only after LoadReport returns
            // without throwing.
            void load(string p)
            {
                ReportDesigner.LoadReport(new FileInfo(p));
                SetReportName(p);
                RecentFilesManager.AddToRecentFiles(new RecentFile(p, ReportDesigner.ReportType));
            }

            var cur = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                // This flag only decides whether the load runs inside a FormUpdateSuspender; a
                // failed load shows the error box either way.
                if (errTipVisible)
                {
                    using (new FormUpdateSuspender(MainForm))
                    {
                        load(path);
                    }
                }
                else
                    load(path);
            }
            catch (Exception)
            {
                var v = typeof(DesignerForm).Assembly.GetName().Version;
                MessageBox.Show(this, string.Format(AdvancedResources.ReportIsNotValid, path),
                    MainForm.DesignerTitle != null ? MainForm.DesignerTitle : String.Format(AdvancedResources.DesignerFormTitle, v.Major, v.Minor),
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Recovery path. If b.rdlx fails to load while a.rdlx is open, a.rdlx is loaded
                // again; if that also fails, path now equals _reportName and a new report of the
                // current type is created, so the recursion goes at most one level deep.
                if (string.IsNullOrEmpty(_reportName) || path == _reportName)
                    ReportDesigner.NewReport(ReportType);
                else
                    TryLoadReport(_reportName, true);
            }
            finally
            {
                // Puts back the cursor saved before the wait cursor was set, on success and on
                // failure alike.
                Cursor.Current = cur;
            }
        }

        /// <summary>
        /// open a report
        /// </summary>
        public void CallOpenReport()
        {
            if (!ConfirmSaveChanges(this))
                return;

            using (OpenFileDialog dlg = new OpenFileDialog { Filter = AdvancedResources.OpenFilter })
            {
                if (ReportDesigner.Report is SectionReport)
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                        TryLoadReport(dlg.FileName);
                }
                else
                {
                    // Page-based reports get an extra open-as-library choice. Index 0 sends the
                    // file to the reports library service instead of replacing the report; if the
                    // host or service is missing, nothing happens.
                    if (dlg.ShowDialog(this, new[]{AdvancedResources.OpenAsLibrary}, out int selectedFilterIndex) == DialogResult.OK)
                    {
                        if (selectedFilterIndex == 0)
                        {
                            var host = (ReportDesigner.Report as IComponent).Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                            var proxy = host?.GetService(typeof(ReportsLibrary.IReportsLibraryService)) as ReportsLibrary.IReportsLibraryService;
                            proxy?.LoadReport(dlg.FileName);
                            return;
                        }

                        TryLoadReport(dlg.FileName);
                    }
                }
            }
        }

        /// <summary>
        /// disable this user control and return to designer
        /// </summary>
        internal void SwitchToDesigner()
        {
            EnablePanel(false);
            // Processes pending messages so the hidden panel repaints before a dialog opens.
            Application.DoEvents();
        }

        /// <summary>
        /// update report name
        /// </summary>
        internal void UpdateReportName()
        {
            // Unlike the private overload, this refreshes ReportType and the save buttons as well
            // as the title.
            SetReportName(_reportName);
        }
        private void UpdateReportName(string name)
        {
            var v = typeof(DesignerForm).Assembly.GetName().Version;

            // The title has three parts: the file name (or the default name for the type), the
            // dirty sign, and the designer title, which falls back to one built from this
            // assembly's major and minor version.
            var title = string.Format(AdvancedResources.TitleFormat ,
                string.IsNullOrEmpty(name) ? GetDefaultReportName(ReportType) : Path.GetFileName(name),
                IsDirty ? AdvancedResources.DirtySign : string.Empty ,
                MainForm.DesignerTitle != null ? MainForm.DesignerTitle : string.Format(AdvancedResources.DesignerFormTitle, v.Major, v.Minor));
            // window form title
            MainForm.TitleLabel = title;
        }

        // set report name and update title label
        private void SetReportName(string name) // name == null if new report
        {
            ReportType = ReportDesigner.ReportType;
            _reportName = name;
            // Save buttons are enabled only while there are unsaved changes.
            EnableSaveBtns(IsDirty);
            UpdateReportName(name);
        }

        // get default report name
        private string GetDefaultReportName(DesignerReportType designerReportType)
        {
            // Every case returns. Any type not listed reaches the exception below.
            switch (designerReportType)
            {
                case DesignerReportType.Section:
                    return AdvancedResources.DefaultReportNameRpx;
                case DesignerReportType.Rdl:
                case DesignerReportType.RdlMultiSection:
                    return (GetIsMaster()) ? AdvancedResources.DefaultReportNameRdlxMaster : AdvancedResources.DefaultReportNameRdl;
                case DesignerReportType.RdlDashboard:
                    return (GetIsMaster()) ? AdvancedResources.DefaultReportNameRdlxMaster : AdvancedResources.DefaultReportNameRdlDashboard;
                case DesignerReportType.Page:
                    return AdvancedResources.DefaultReportNameRdlx;
                // do not use "default" here in order to get warning if some report type item was added but not processed here
            }

            throw new ApplicationException("Unsupported report type: " + designerReportType);
        }

        // is master content file for page report
        private bool GetIsMaster()
        {
            bool masterContent = false;
            // Only Rdl and RdlDashboard reports can be master content; RdlMultiSection always
            // gives false here, as does any report without a site or designer host.
            if ((ReportDesigner.ReportType == DesignerReportType.Rdl || ReportDesigner.ReportType == DesignerReportType.RdlDashboard) &&
                (ReportDesigner.Report as Component)?.Site is { } site &&
                site.GetService(typeof(IDesignerHost)) is IDesignerHost idh)
            {
                if (idh.GetService(typeof(IMasterContentService)) is IMasterContentService ims && ims.IsMaster)
                {
                    masterContent = true;
                }
            }

            return masterContent;
        }

        /// <summary>
        /// confirm to save changes
        /// </summary>
        /// <param name="ctrl">parent control for MessageBox</param>
        /// <returns></returns>
        public bool ConfirmSaveChanges(Control ctrl)
        {
            if (IsDirty)
            {
                string name = _reportName != null ? Path.GetFileName(_reportName) : GetDefaultReportName(_reportType);
                DialogResult result = MessageBox.Show(ctrl, string.Format(AdvancedResources.EudUnsavedChangesMessage, name),
                    AdvancedResources.EudUnsavedChangesTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                // Choosing No returns true without saving. Choosing Yes returns the save result,
                // so cancelling a Save As also stops the caller.
                if (result == DialogResult.Cancel)
                    return false;
                if (result == DialogResult.Yes)
                    return CallSaveReport();
            }
            return true;
        }

        // perform save as
        private bool PerformSaveAs()
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                // The dialog suggests the current file name, or the default name for the type when
                // the report has never been saved.
                var name = _reportName != null ? Path.GetFileName(_reportName) : GetDefaultReportName(ReportType);
                dlg.FileName = name;
                dlg.Filter = GetSaveFilter(ReportDesigner.ReportType, GetIsMaster());
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    ReportDesigner.SaveReport(new FileInfo(dlg.FileName));
                    // Only the panel's own flag is reset here; IsDirty still also reads
                    // ReportDesigner.IsDirty.
                    _isDirty = false;
                    SetReportName(dlg.FileName);
                    RecentFilesManager.AddToRecentFiles(new RecentFile(dlg.FileName, ReportDesigner.ReportType));
                    return true;
                }
            }
            return false;
        }

        // get the file dialog filters
        private static string GetSaveFilter(DesignerReportType ert, bool master)
        {
            // RdlDashboard has no master filter variant, and any type not listed gets the section
            // report filter.
            switch (ert)
            {
                case DesignerReportType.Section:
                    return AdvancedResources.SaveRpxFilter;
                case DesignerReportType.Page:
                    return AdvancedResources.SaveRdlxFilter;
                case DesignerReportType.RdlMultiSection:
                    return (master) ? AdvancedResources.SaveRdlxMasterFilter : AdvancedResources.SaveRdlMultiSectionFilter;
                case DesignerReportType.RdlDashboard:
                    return AdvancedResources.SaveRdlDashboardFilter;
                case DesignerReportType.Rdl:
                    return (master) ? AdvancedResources.SaveRdlxMasterFilter : AdvancedResources.SaveRdlFilter;
            }

            return AdvancedResources.SaveRpxFilter;
        }

        /// <summary>
        /// save current report
        /// </summary>
        /// <returns>true if report is saved, false otherwise</returns>
        public bool CallSaveReport()
        {
            // Falls back to Save As when there is no name, when the name has no directory part
            // (for example "a.rdlx-master") or when the file no longer exists.
            if (string.IsNullOrEmpty(_reportName) ||
                string.IsNullOrEmpty(Path.GetDirectoryName(_reportName)) || !File.Exists(_reportName))
                return PerformSaveAs();

            ReportDesigner.SaveReport(new FileInfo(_reportName));
            _isDirty = false;
            // Refreshes the title and the save buttons after a successful save.
            UpdateReportName();
            return true;
        }

        // save current report button
        private void SaveBtn_Click(object sender, EventArgs e)
        {
            // Each of these handlers hides the panel first, so any dialog opens over the designer.
            SwitchToDesigner();
            CallSaveReport();
        }

        // open report
        private void OpenBtn_Click(object sender, EventArgs e)
        {
            SwitchToDesigner();
            CallOpenReport();
        }

        // new report
        private void NewBtn_Click(object sender, EventArgs e)
        {
            SwitchToDesigner();
            CallNewReport();
        }

        // save report as
        private void saveAsBtn_Click(object sender, EventArgs e)
        {
            SwitchToDesigner();
            // The result of Save As is not used here.
            PerformSaveAs();
        }

        // close the report designer
        private void closeBtn_Click(object sender, EventArgs e)
        {
            EnablePanel(false);
            CloseAction?.Invoke();
        }

        private void aboutBtn_Click(object sender, EventArgs e)
        {
            // Needs exactly one LicenseProviderAttribute on the designer's type. It creates that
            // provider and, through reflection, calls a non-public instance method ShowAboutBox on
            // it with the designer type; if the method is missing, nothing happens.
            var licAttrs = _reportDesigner.GetType().GetCustomAttributes(typeof(LicenseProviderAttribute), false);
            if (licAttrs.Length != 1)
                return;
            LicenseProvider prov = (LicenseProvider)Activator.CreateInstance(((LicenseProviderAttribute)licAttrs[0]).LicenseProvider);

            MethodInfo m = prov.GetType().GetMethod("ShowAboutBox", BindingFlags.NonPublic | BindingFlags.Instance);
            if (m != null)
                m.Invoke(prov, new object[] { _reportDesigner.GetType() });
        }

        public void SetColor(Color color)
        {
            // Lets the color scheme recolor the left strip and the back button together, since
            // they share one background.
            leftPanel.BackColor = color;
            backBtn.BackColor = color;
        }

        private void FilePanel_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape hides the panel, the same as the back button.
            if (e.KeyCode == Keys.Escape)
                EnablePanel(false);
        }

        private void OnDesignerLayoutChanged(object sender, LayoutChangedArgs args)
        {
            if (args.Type == LayoutChangeType.ReportClear)
            {
                // A cleared report has no file, so the title falls back to the default name for
                // its type.
                _isDirty = false;
                SetReportName(null);
            }

            // When master content is loaded from an .rdl or .rdlx file, the name becomes a bare
            // .rdlx-master name without its directory. For example, C:\r\a.rdlx becomes
            // a.rdlx-master, so the next save goes through Save As.
            if (args.Type == LayoutChangeType.ReportLoad && !string.IsNullOrEmpty(_reportName) && GetIsMaster())
            {
                var ext = Path.GetExtension(_reportName);
                if(!string.IsNullOrEmpty(ext))
                    if (ext.ToLowerInvariant() == ".rdl" || ext.ToLowerInvariant() == ".rdlx")
                    {
                        _reportName = Path.GetFileNameWithoutExtension(_reportName) + ".rdlx-master";
                        // With no directory, File.Exists resolves this name against the process's
                        // current directory.
                        _isDirty = File.Exists(_reportName);
                    }
            }

            // The title update is queued on the UI thread and runs after this event handler has
            // returned.
            BeginInvoke(new MethodInvoker(UpdateReportName));
        }
    }
}
