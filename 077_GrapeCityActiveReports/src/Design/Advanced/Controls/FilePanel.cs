/*
 * Implements the report designer's file panel, a WinForms control whose buttons run new, open,
 * save, save-as, close and about operations. It keeps the current report path in _reportName and
 * its own dirty flag, and combines that flag with the designer's dirty state. Whenever the name,
 * type or dirty state changes, it rebuilds the main form's title and enables or disables the save
 * buttons. ReportDesigner and MainForm must be assigned before most members run, because those
 * members dereference both. Each button handler first hides the panel through SwitchToDesigner and
 * then runs its operation; New and Open first ask whether to save unsaved changes.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ReportsLibrary;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    using NotSelectableButton = GrapeCity.ActiveReports.Advanced.Win.Controls.NotSelectableButton;
    using Action = System.Action;
	/// <summary>
	/// Represents File panel in report designer.
	/// </summary>
	class FilePanel : UserControl, IColorScheme
	{
		/// <summary>
		/// Gets and sets parent <see cref="DesignerForm"/>
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal DesignerForm MainForm { get; set; }

		/// <summary>
		/// Written only by EnablePanel; true while the panel is shown over the designer.
		/// </summary>
		private bool _isEnabled;

		/// <summary>
		/// Gets if Files Panel is anabled.
		/// </summary>
		internal bool IsEnabled
		{
			get
			{
				return _isEnabled;
			}
		}

		/// <summary>
		/// Gets and sets <see cref="Designer"/> instance.
		/// </summary>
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
				// Subscribes to the designer's report, name and layout events so the title follows
				// it, then copies its report type, refreshes the title and enables both save
				// buttons.
				if (_reportDesigner != null)
				{
					// The handler ignores the event arguments and reapplies the stored name
					// through SetReportName, which also re-reads the type and dirty state.
					_reportDesigner.ReportChanged += (sender, e) => UpdateReportName();
					_reportDesigner.ReportNameChanged += OnReportNameChanged;

					_reportDesigner.LayoutChanged += OnDesignerLayoutChanged;
					ReportType = _reportDesigner.ReportType;

					UpdateReportName(_reportName);

					EnableSaveBtns(true);
				}
			}
		}

		public Designer _reportDesigner;
		/// <summary>
		/// Dirty flag owned by this panel, set when a failed load leaves a blank report or a master
		/// rename finds an existing file, and cleared on save or report clear.
		/// </summary>
		private bool _isDirty;
		private string _reportName;

		/// <summary>
		/// The report counts as unsaved if either the designer or this panel says so.
		/// </summary>
		private bool IsDirty => ReportDesigner.IsDirty || _isDirty;

		private DesignerReportType _reportType;
		private DesignerReportType ReportType
		{
			get => _reportType;
			set
			{
				// Each assignment raises ReportTypeChanged, even when the value is unchanged.
				_reportType = value;
				ReportTypeChanged?.Invoke(_reportType);
			}
		}
		public Action<DesignerReportType> ReportTypeChanged;

		/// <summary>
		/// Constructs new instance of FilePanel.
		/// </summary>
		public FilePanel()
		{
			InitializeComponent();

			// Set /DS-1696 Translate Main Form Tooltips
			toolTip.SetToolTip(backBtn, AdvancedResources.Back);

			saveBtn.RepaintTextOnDisable = true;
			saveBtn.TextRepaintColor = Color.DarkGray;
			// The repaint point is scaled from the screen DPI.
			saveBtn.TextRepaintPoint = GetTextRepaintPoint();
		}

		#region DPI
		/// /DS-1723 Fix for high DPI setting (125 or more dpi) scaling
		private Point GetTextRepaintPoint()
		{
			// Worked example: at 120 DPI, x = 25 * 120 / 96 = 31.25, which rounds to 31, and y = 8
			// * 120 / 96 = 10; at 96 DPI the point stays (25, 8).
			const float standardDpi = 96f;
			float dpiX, dpiY;
			try
			{
				// A Graphics object for a zero window handle reads the desktop DPI; if that
				// throws, both axes fall back to 96, giving a scale factor of 1.
				using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
				{
					dpiX = graphics.DpiX;
					dpiY = graphics.DpiY;
				}
			}
			catch
			{
				dpiX = standardDpi;
				dpiY = standardDpi;
			}

			return new Point(Convert.ToInt32(25f * dpiX / standardDpi), Convert.ToInt32(8f * dpiY / standardDpi));
		}
		#endregion DPI

		/// <summary>
		/// Enables specified controls.
		/// </summary>
		/// <param name="enabled">Value to enable.</param>
		public void EnablePanel(bool enabled)
		{
			Cursor = Cursors.WaitCursor;
			_isEnabled = enabled;
			// The main form's colour, title buttons and file panel are switched inside this scope,
			// then the title is rebuilt from the stored name.
			using (new dtc(MainForm))
			{
				MainForm.SwitchToSecondaryColor(enabled);
				MainForm.TitleButtonsVisible = !enabled;
				MainForm.EnableFilesPanel(enabled);
				UpdateReportName(_reportName);
			}

			Cursor = Cursors.Default;
		}
		private void backBtn_Click(object sender, EventArgs e)
		{
			EnablePanel(false);
		}

		/// <summary>
		/// Creates new report.
		/// </summary>
		public void CallNewReport()
		{
			// Cancel at the save prompt aborts; so does a Yes whose Save As dialog is then
			// cancelled.
			if (!ConfirmSaveChanges(this))
			{
				return;
			}

			ReportDesigner.ExecuteAction(DesignerAction.NewReport, MainForm);
		}

		private void EnableSaveBtns(bool value)
		{
			// Keeps the panel's save button and the main form's save button in the same state.
			saveBtn.Enabled = value;
			MainForm.SaveButton.Enabled = value;
		}

		internal void TryLoadReport(string fileName, bool showWaitCursor = true)
		{
			// An exception from LoadReport skips the name update and the recent-files entry, so
			// both happen only after a successful load.
			Action<string> loadAction = (pathToLoad) =>
			{
				ReportDesigner.LoadReport(new FileInfo(pathToLoad));
				SetReportName(pathToLoad);
				// /DS-4062 When opening unmatched report it isn't added to Recent Files panel
				RecentFilesManager.AddToRecentFiles(new RecentFile(pathToLoad, ReportDesigner.ReportType));
			};

			// The previous cursor is restored in the finally block, even when loading fails.
			var prevCursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				if (showWaitCursor)
				{
					using (new dtc(MainForm))
					{
						loadAction(fileName);
					}
				}
				else
				{
					loadAction(fileName);
				}
			}
			catch (Exception)
			{
				// The major and minor version fill the fallback title when the main form has none.
				var version = typeof(DesignerForm).Assembly.GetName().Version;
				MessageBox.Show(this, string.Format(AdvancedResources.ReportIsNotValid, fileName),
					MainForm.DesignerTitle ?? string.Format(AdvancedResources.DesignerFormTitle, version.Major, version.Minor), 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				// If a different existing file was open before the failed load, that file is
				// reloaded. Otherwise a blank report of the current type is created and marked dirty
				// so the user is asked before losing it.
				if (string.IsNullOrEmpty(_reportName) || string.Equals(_reportName, fileName, StringComparison.OrdinalIgnoreCase) || !new FileInfo(_reportName).Exists)
				{
					ReportDesigner.NewReport(ReportType);
					_isDirty = true;
				}
				else
				{
					// If this retry also fails, _reportName equals the file name it passed, so the
					// blank-report branch runs and the recursion ends.
					TryLoadReport(_reportName, true);
				}
			}
			finally
			{
				Cursor.Current = prevCursor;
			}
		}

		/// <summary>
		/// Shows open file dialog and opens selected report.
		/// </summary>
		public void CallOpenReport()
		{
			if (!ConfirmSaveChanges(this))
			{
				return;
			}

			using (var ofd = new OpenFileDialog { Filter = AdvancedResources.OpenFilter })
			{
				// Section reports get a plain open dialog, while other report types get a dialog
				// with one extra check box.
				if (ReportDesigner.Report is SectionReport)
				{
					if (ofd.ShowDialog(this) == DialogResult.OK)
					{
						TryLoadReport(ofd.FileName);
					}
				}
				else
				{
					if (ofd.ShowDialog(this, new[] { AdvancedResources.OpenAsLibrary }, out int checkBox) == DialogResult.OK)
					{
						// A result of 0 hands the file to the reports library service found
						// through the report's designer host, leaving _reportName and recent files
						// untouched; if either the host or the service is missing, nothing
						// happens.
						if (checkBox == 0)
						{
							var host = ((IComponent)ReportDesigner.Report).Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
							if (host?.GetService(typeof(IReportsLibraryService)) is IReportsLibraryService reportsLibrary)
							{
								reportsLibrary.LoadReport(ofd.FileName);
							}
						}
						else
						{
							TryLoadReport(ofd.FileName);
						}
					}
				}
			}
		}

		internal void SwitchToDesigner()
		{
			EnablePanel(false);
			// Processes pending window messages so the panel switch is handled before the
			// following operation runs.
			Application.DoEvents();
		}

		internal void UpdateReportName()
		{
			SetReportName(_reportName);
		}

		private void UpdateReportName(string reportName)
		{
			var version = typeof(DesignerForm).Assembly.GetName().Version;
			// The title joins the file name part (or the type's default name when no path is
			// stored), the dirty sign, and the designer title; for example, a stored path ending
			// in a.rdlx contributes a.rdlx.
			var titleString = string.Format(AdvancedResources.TitleFormat,
				string.IsNullOrEmpty(reportName) ?
					GetDefaultReportName(ReportType) :
					Path.GetFileName(reportName),
					IsDirty ? AdvancedResources.DirtySign : string.Empty,
					MainForm.DesignerTitle ?? string.Format(AdvancedResources.DesignerFormTitle, version.Major, version.Minor));
			MainForm.TitleLabel = titleString;
		}

		private void SetReportName(string reportName)
		{
			// The type is set before the title is built, so a null name gets the default name for
			// the new type; the save buttons are enabled only while the report is dirty.
			ReportType = ReportDesigner.ReportType;
			_reportName = reportName;
			EnableSaveBtns(IsDirty);

			UpdateReportName(reportName);
		}

		private string GetDefaultReportName(DesignerReportType reportType)
		{
			switch (reportType)
			{
				case DesignerReportType.Section:
					return AdvancedResources.DefaultReportNameRpx;
				case DesignerReportType.Rdl:
				case DesignerReportType.RdlMultiSection:
					// GetIsMaster inspects the designer's current type rather than this argument,
					// so for a dashboard it is true only when the designer holds an Rdl or
					// multi-section report.
					return GetIsMaster() 
						? AdvancedResources.DefaultReportNameRdlxMaster 
						: AdvancedResources.DefaultReportNameRdl;
				case DesignerReportType.RdlDashboard:
					return GetIsMaster() 
						? AdvancedResources.DefaultReportNameRdlxMaster 
						: AdvancedResources.DefaultReportNameRdlDashboard;
				case DesignerReportType.Page:
					return AdvancedResources.DefaultReportNameRdlx;
				default:
					// Any other type value throws here, including a type passed in by
					// ConfirmSaveChanges or PerformSaveAs.
					throw new ApplicationException("Unsupported report type: " + reportType.ToString());
			}
		}

		private bool GetIsMaster()
		{
			// Stays false for non-Rdl types, for a report without a site, and for a host that
			// lacks the master content service.
			bool isMaster = false;
			var reportType = ReportDesigner.ReportType;
			if (reportType == DesignerReportType.Rdl || reportType == DesignerReportType.RdlMultiSection)
			{
				if (((Component)ReportDesigner.Report)?.Site is IServiceProvider serviceProvider && serviceProvider.GetService(typeof(IDesignerHost)) is IDesignerHost host)
				{
					isMaster = host.GetService(typeof(IMasterContentService)) is IMasterContentService masterContentService && masterContentService.IsMaster;
				}
			}

			return isMaster;
		}

		/// <summary>
		/// Prompts user to save current report if it is needed.
		/// </summary>
		/// <param name="control">Control, containing report to show message box</param>
		/// <returns>False if user has pressed Cancel, otherwise - true.</returns>
		public bool ConfirmSaveChanges(Control control)
		{
			if (IsDirty)
			{
				var reportName = _reportName != null ? Path.GetFileName(_reportName) : GetDefaultReportName(_reportType);
				var result = MessageBox.Show(control, string.Format(AdvancedResources.EudUnsavedChangesMessage, reportName), AdvancedResources.EudUnsavedChangesTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				if (result == DialogResult.Cancel)
				{
					return false;
				}
				// No returns true without saving, so the caller goes on and the changes are
				// dropped.
				if (result == DialogResult.Yes)
				{
					return CallSaveReport();
				}
			}

			return true;
		}

		private bool PerformSaveAs()
		{
			// Suggests the current file name or the default name, with a filter chosen by report
			// type and master state.
			using (var sfd = new SaveFileDialog
			{
				FileName = _reportName != null ? Path.GetFileName(_reportName) : GetDefaultReportName(ReportType),
				Filter = GetSaveFilter(ReportDesigner.ReportType, GetIsMaster())
			})
			{
				if (sfd.ShowDialog(this) == DialogResult.OK)
				{
					// After the save, the dirty flag clears, the chosen path becomes the report
					// name and it is added to recent files; if the dialog is cancelled, the method
					// returns false and nothing changes.
					ReportDesigner.SaveReport(new FileInfo(sfd.FileName));
					_isDirty = false;
					SetReportName(sfd.FileName);
					RecentFilesManager.AddToRecentFiles(new RecentFile(sfd.FileName, ReportDesigner.ReportType));
					return true;
				}
			}

			return false;
		}

		private static string GetSaveFilter(DesignerReportType reportType, bool isMaster)
		{
			// Unknown types fall back to the section report filter instead of throwing.
			switch (reportType)
			{
				case DesignerReportType.Section:
					return AdvancedResources.SaveRpxFilter;
				case DesignerReportType.Page:
					return AdvancedResources.SaveRdlxFilter;
				case DesignerReportType.RdlMultiSection:
					return isMaster ? AdvancedResources.SaveRdlxMasterFilter : AdvancedResources.SaveRdlMultiSectionFilter;
				case DesignerReportType.RdlDashboard:
					return AdvancedResources.SaveRdlDashboardFilter;
				case DesignerReportType.Rdl:
					return isMaster ? AdvancedResources.SaveRdlxMasterFilter : AdvancedResources.SaveRdlFilter;
				default:
					return AdvancedResources.SaveRpxFilter;
			}
		}

		/// <summary>
		/// Saves current report.
		/// </summary>
		/// <returns>True if report successfully saved, otherwise - false.</returns>
		public bool CallSaveReport()
		{
			// Saving falls through to Save As when there is no name, when the name has no
			// directory part (for example a bare a.rdlx), or when the file is not on disk.
			if (string.IsNullOrEmpty(_reportName) || string.IsNullOrEmpty(Path.GetDirectoryName(_reportName)) || !File.Exists(_reportName))
			{
				return PerformSaveAs();
			}
			else
			{
				ReportDesigner.SaveReport(new FileInfo(_reportName));
				_isDirty = false;
				// The refresh goes through SetReportName, which also sets the save buttons from
				// the now-cleared dirty state.
				UpdateReportName();
			}

			return true;
		}

		#region Events handlers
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
			// The close delegate runs after the panel is hidden; if it is null, that step is
			// skipped.
			CloseAction?.Invoke();
		}

		public Action CloseAction;

		private void aboutBtn_Click(object sender, EventArgs e)
		{
			// The about box is reached by reflection: the designer type must carry exactly one
			// LicenseProviderAttribute, and the provider it names is created so its non-public
			// ShowAboutBox can be invoked with the designer type; if that method is missing,
			// nothing happens.
			var attributes = this._reportDesigner.GetType().GetCustomAttributes(typeof(LicenseProviderAttribute), false);
			if (attributes.Length != 1)
			{
				return;
			}
			var licenseProviderAttribute = (LicenseProviderAttribute)attributes[0];
			var licenseProvider = (LicenseProvider)Activator.CreateInstance(licenseProviderAttribute.LicenseProvider);
			var method = licenseProvider.GetType().GetMethod("ShowAboutBox", BindingFlags.NonPublic | BindingFlags.Instance);
			if (method != null)
			{
				method.Invoke(licenseProvider, new object[] { _reportDesigner.GetType() });
			}
		}

		/// <summary>
		/// Gets sets the color for File Operations panel.
		/// </summary>
		public void SetColor(Color color)
		{
			leftPanel.BackColor = color;
			backBtn.BackColor = color;
		}
		#endregion Events handlers

		private void FilePanel_KeyDown(object sender, KeyEventArgs e)
		{
			// Escape hides the panel, the same as the back button.
			if (e.KeyCode == Keys.Escape)
			{
				EnablePanel(false);
			}
		}

		private void OnDesignerLayoutChanged(object sender, LayoutChangedArgs e)
		{
			// A report clear resets the dirty flag and the name, so the title shows the default
			// name.
			if (e.Type == LayoutChangeType.ReportClear)
			{
				_isDirty = false;
				SetReportName(null);
			}
			if (e.Type == LayoutChangeType.ReportLoad)
			{
				// When a master report is loaded from an .rdl or .rdlx path, the name drops its
				// directory and extension; for example, a path ending in Sales.rdl becomes
				// Sales.rdlx-master, and the report is marked dirty if that relative name exists
				// in the current directory.
				if (!string.IsNullOrEmpty(_reportName) && GetIsMaster())
				{
					var ext = Path.GetExtension(_reportName);
					if (!string.IsNullOrEmpty(ext) && (ext.ToLowerInvariant() == ".rdl" || ext.ToLowerInvariant() == ".rdlx"))
					{
						_reportName = Path.GetFileNameWithoutExtension(_reportName) + ".rdlx-master";
						_isDirty = File.Exists(_reportName);
					}
				}
			}
			// The title refresh is posted so it runs after this event finishes, which needs the
			// control's window handle to exist.
			BeginInvoke(new MethodInvoker(UpdateReportName));
		}

		private void OnReportNameChanged(object sender, ReportNameChangedEventArgs e)
		{
			// A null or empty name in the event keeps the stored name, but the type, buttons and
			// title are still refreshed.
			SetReportName(string.IsNullOrEmpty(e?.ReportName) ? this._reportName : e.ReportName);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The components container owns the tooltip, so disposing it releases the tooltip
				// as well.
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method to support the Designer: do not modify the content of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilePanel));
			this.leftPanel = new System.Windows.Forms.Panel();
			this.operationPanel = new System.Windows.Forms.Panel();
			this.aboutBtn = new GrapeCity.ActiveReports.Design.Win.Internal.NotSelectableButton();
			this.separatorPanel = new System.Windows.Forms.Panel();
			this.separatorPictBox = new System.Windows.Forms.PictureBox();
			this.closeBtn = new GrapeCity.ActiveReports.Design.Win.Internal.NotSelectableButton();
			this.saveAsBtn = new GrapeCity.ActiveReports.Design.Win.Internal.NotSelectableButton();
			this.saveBtn = new GrapeCity.ActiveReports.Design.Win.Internal.NotSelectableButton();
			this.openBtn = new GrapeCity.ActiveReports.Design.Win.Internal.NotSelectableButton();
			this.newBtn = new GrapeCity.ActiveReports.Design.Win.Internal.NotSelectableButton();
			this.backPanel = new System.Windows.Forms.Panel();
			this.backBtn = new GrapeCity.ActiveReports.Design.Win.Internal.NotSelectableButton();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.leftPanel.SuspendLayout();
			this.operationPanel.SuspendLayout();
			this.separatorPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.separatorPictBox)).BeginInit();
			this.backPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// leftPanel
			// 
			this.leftPanel.BackColor = System.Drawing.Color.FromArgb(38, 166, 154);
			this.leftPanel.Controls.Add(this.operationPanel);
			this.leftPanel.Controls.Add(this.backPanel);
			resources.ApplyResources(this.leftPanel, "leftPanel");
			this.leftPanel.Name = "leftPanel";
			// 
			// operationPanel
			// 
			resources.ApplyResources(this.operationPanel, "operationPanel");
			this.operationPanel.Controls.Add(this.aboutBtn);
			this.operationPanel.Controls.Add(this.separatorPanel);
			this.operationPanel.Controls.Add(this.closeBtn);
			this.operationPanel.Controls.Add(this.saveAsBtn);
			this.operationPanel.Controls.Add(this.saveBtn);
			this.operationPanel.Controls.Add(this.openBtn);
			this.operationPanel.Controls.Add(this.newBtn);
			this.operationPanel.Name = "operationPanel";
			// 
			// aboutBtn
			// 
			resources.ApplyResources(this.aboutBtn, "aboutBtn");
			this.aboutBtn.FlatAppearance.BorderSize = 0;
			this.aboutBtn.ForeColor = System.Drawing.Color.White;
			this.aboutBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.aboutBtn.Name = "aboutBtn";
			this.aboutBtn.UseVisualStyleBackColor = true;
			this.aboutBtn.Click += new System.EventHandler(this.aboutBtn_Click);
			// 
			// separatorPanel
			// 
			this.separatorPanel.Controls.Add(this.separatorPictBox);
			resources.ApplyResources(this.separatorPanel, "separatorPanel");
			this.separatorPanel.Name = "separatorPanel";
			// 
			// separatorPictBox
			// 
			resources.ApplyResources(this.separatorPictBox, "separatorPictBox");
			this.separatorPictBox.Name = "separatorPictBox";
			this.separatorPictBox.TabStop = false;
			// 
			// closeBtn
			// 
			resources.ApplyResources(this.closeBtn, "closeBtn");
			this.closeBtn.FlatAppearance.BorderSize = 0;
			this.closeBtn.ForeColor = System.Drawing.Color.White;
			this.closeBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.closeBtn.Name = "closeBtn";
			this.closeBtn.UseVisualStyleBackColor = true;
			this.closeBtn.Click += new System.EventHandler(this.closeBtn_Click);
			// 
			// saveAsBtn
			// 
			resources.ApplyResources(this.saveAsBtn, "saveAsBtn");
			this.saveAsBtn.FlatAppearance.BorderSize = 0;
			this.saveAsBtn.ForeColor = System.Drawing.Color.White;
			this.saveAsBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.saveAsBtn.Name = "saveAsBtn";
			this.saveAsBtn.UseVisualStyleBackColor = true;
			this.saveAsBtn.Click += new System.EventHandler(this.saveAsBtn_Click);
			// 
			// saveBtn
			// 
			resources.ApplyResources(this.saveBtn, "saveBtn");
			this.saveBtn.FlatAppearance.BorderSize = 0;
			this.saveBtn.ForeColor = System.Drawing.Color.White;
			this.saveBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.saveBtn.Name = "saveBtn";
			this.saveBtn.UseVisualStyleBackColor = true;
			this.saveBtn.Click += new System.EventHandler(this.SaveBtn_Click);
			// 
			// openBtn
			// 
			resources.ApplyResources(this.openBtn, "openBtn");
			this.openBtn.FlatAppearance.BorderSize = 0;
			this.openBtn.ForeColor = System.Drawing.Color.White;
			this.openBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.openBtn.Name = "openBtn";
			this.openBtn.UseVisualStyleBackColor = true;
			this.openBtn.Click += new System.EventHandler(this.OpenBtn_Click);
			// 
			// newBtn
			// 
			resources.ApplyResources(this.newBtn, "newBtn");
			this.newBtn.FlatAppearance.BorderSize = 0;
			this.newBtn.ForeColor = System.Drawing.Color.White;
			this.newBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.newBtn.Name = "newBtn";
			this.newBtn.UseVisualStyleBackColor = true;
			this.newBtn.Click += new System.EventHandler(this.NewBtn_Click);
			// 
			// backPanel
			// 
			this.backPanel.Controls.Add(this.backBtn);
			resources.ApplyResources(this.backPanel, "backPanel");
			this.backPanel.Name = "backPanel";
			// 
			// backBtn
			// 
			resources.ApplyResources(this.backBtn, "backBtn");
			this.backBtn.BackColor = System.Drawing.Color.FromArgb(38, 166, 154);
			this.backBtn.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(38, 126, 154);
			this.backBtn.FlatAppearance.BorderSize = 0;
			this.backBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.backBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.backBtn.Name = "backBtn";
			this.backBtn.UseVisualStyleBackColor = false;
			this.backBtn.Click += new System.EventHandler(this.backBtn_Click);
			// 
			// FilePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.Controls.Add(this.leftPanel);
			this.Name = "FilePanel";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilePanel_KeyDown);
			this.leftPanel.ResumeLayout(false);
			this.leftPanel.PerformLayout();
			this.operationPanel.ResumeLayout(false);
			this.separatorPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.separatorPictBox)).EndInit();
			this.backPanel.ResumeLayout(false);
			this.backPanel.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion Component Designer generated code

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel leftPanel;
		private NotSelectableButton backBtn;
		private System.Windows.Forms.Panel operationPanel;
		private NotSelectableButton newBtn;
		private System.Windows.Forms.Panel backPanel;
		private NotSelectableButton saveAsBtn;
		private NotSelectableButton saveBtn;
		private NotSelectableButton openBtn;
		private NotSelectableButton closeBtn;
		private NotSelectableButton aboutBtn;
		
		private PictureBox separatorPictBox;
		private Panel separatorPanel;
		private ToolTip toolTip;
	}
}
