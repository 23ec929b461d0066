/*
 * Lets a user create, open, save and save-as the report held by the attached Designer, and keeps
 * the host form's title and save buttons in step with the report's file name and dirty state.
 * Setting ReportDesigner subscribes to the designer's report, name and layout events, which all
 * lead to SetReportName and UpdateReportName to refresh the title. The new, open, save and save-as
 * buttons first return to the designer view, then run the matching Call method; new and open go
 * through ConfirmSaveChanges, which may save first. MainForm must be set before ReportDesigner,
 * because the setter already updates the title and save buttons through it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Advanced.Win.Internal;
using GrapeCity.ActiveReports.Advanced.Win.Resources;
using GrapeCity.ActiveReports.Design.ReportsLibrary;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    using Action = System.Action;
	internal partial class FilePanelControl : UserControl, IColorScheme
	{
		/// <summary>
		/// True after EnablePanel(true) shows the panel; set to false by every path that returns to
		/// the designer.
		/// </summary>
		private bool _isEnabled;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal DesignerForm MainForm { get; set; }

		internal bool IsEnabled => _isEnabled;

		/// <summary>
		/// Assigning this field directly skips the event subscriptions done by the ReportDesigner
		/// setter.
		/// </summary>
		public Designer _reportDesigner;

		/// <summary>
		/// Panel-level dirty flag combined with the designer's own, so a report is treated as
		/// unsaved even when the designer says it is clean, e.g. after a failed load falls back to
		/// a new report.
		/// </summary>
		private bool _isDirty;

		/// <summary>
		/// Full path of the current report file; null or empty means unsaved, and the title then
		/// shows a default name for the report type.
		/// </summary>
		private string _reportName;

		private DesignerReportType _reportType;

		/// <summary>
		/// Raised on every assignment to ReportType, even when the value does not change.
		/// </summary>
		public Action<DesignerReportType> ReportTypeChanged;

		public Action CloseAction;


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Designer ReportDesigner
		{
			get => _reportDesigner;
			// Each assignment adds another set of handlers to the given designer, then syncs the
			// type, title and save buttons from it.
			set
			{
				_reportDesigner = value;
				if (_reportDesigner != null)
				{
					_reportDesigner.ReportChanged += (_, __) => UpdateReportName();
					_reportDesigner.ReportNameChanged += OnReportNameChanged;
					_reportDesigner.LayoutChanged += OnDesignerLayoutChanged;
					ReportType = _reportDesigner.ReportType;
					UpdateReportName(_reportName);
					EnableSaveBtns(true);
				}
			}
		}

		/// <summary>
		/// Either the designer's changes or the panel's own flag make the report count as unsaved.
		/// </summary>
		private bool IsDirty => ReportDesigner.IsDirty || _isDirty;

		private DesignerReportType ReportType
		{
			get => _reportType;
			set
			{
				_reportType = value;
				ReportTypeChanged?.Invoke(_reportType);
			}
		}


		/// <summary>
		/// When the save button is disabled, its text is repainted in dark gray at a DPI-scaled
		/// offset.
		/// </summary>
		public FilePanelControl()
		{
			InitializeComponent();
			LocalizeComponent();
			saveBtn.RepaintTextOnDisable = true;
			saveBtn.TextRepaintColor = Color.DarkGray;
			saveBtn.TextRepaintPoint = GetTextRepaintPoint();
		}

		private void LocalizeComponent()
		{
			toolTip.SetToolTip(backBtn, AdvancedResources.Back);
			saveBtn.Text = AdvancedResources.Save_button;
			saveAsBtn.Text = AdvancedResources.SaveAs_button;
			openBtn.Text = AdvancedResources.Open_button;
			newBtn.Text = AdvancedResources.New_button;
			closeBtn.Text = AdvancedResources.Exit_button;
			aboutBtn.Text = AdvancedResources.About_button;
		}

		/// <summary>
		/// Scales the (25, 8) offset from 96 DPI to the screen DPI; at 120 DPI this gives (31, 10).
		/// If the screen DPI cannot be read, 96 is used and the point stays (25, 8).
		/// </summary>
		private Point GetTextRepaintPoint()
		{
			const float defaultDpi = 96f;
			var xRate = defaultDpi;
			var yRate = defaultDpi;
			try
			{
				using var g = Graphics.FromHwnd(IntPtr.Zero);
				xRate = g.DpiX;
				yRate = g.DpiY;
			}
			catch
			{
				xRate = defaultDpi;
				yRate = defaultDpi;
			}
			return new Point(Convert.ToInt32(25 * xRate / defaultDpi), Convert.ToInt32(8 * yRate / defaultDpi));
		}

		public void EnablePanel(bool enable)
		{
			Cursor = Cursors.WaitCursor;

			_isEnabled = enable;

			// Redraw is suspended so the colour switch, title buttons and panel visibility change
			// together.
			using (new RedrawSuspender(MainForm))
			{
				MainForm.SwitchToSecondaryColor(enable);
				MainForm.TitleButtonsVisible = !enable;
				MainForm.EnableFilesPanel(enable);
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
				return;
			ReportDesigner.ExecuteAction(DesignerAction.NewReport, MainForm);
		}

		private void EnableSaveBtns(bool isEnable)
		{
			saveBtn.Enabled = isEnable;
			MainForm.SaveButton.Enabled = isEnable;
		}

		/// <summary>
		/// On failure the user sees an error. If there is no previous file, it no longer exists, or
		/// it is the file that just failed, a new report of the current type is started and marked
		/// dirty. Otherwise the previous file is reloaded. If that reload fails too, fileName then
		/// equals _reportName, so the recursion stops with a new report.
		/// </summary>
		internal void TryLoadReport(string fileName, bool useSuspender = true)
		{
			Action<string> loadAction = (name) =>
			{
				ReportDesigner.LoadReport(new FileInfo(name));
				SetReportName(name);
				RecentFilesManager.AddToRecentFiles(new RecentFileEntry(name, ReportDesigner.ReportType));
			};

			// The cursor is restored in finally, whether the load succeeds or fails.
			var prevCursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				if (useSuspender)
					using (new RedrawSuspender(MainForm))
						loadAction(fileName);
				else
					loadAction(fileName);
			}
			catch (Exception)
			{
				var currentAssemblyVersion = typeof(DesignerForm).Assembly.GetName().Version;
				MessageBox.Show(this,
					string.Format(AdvancedResources.ReportIsNotValid, fileName),
					MainForm.DesignerTitle ?? string.Format(AdvancedResources.DesignerFormTitle, currentAssemblyVersion.Major, currentAssemblyVersion.Minor),
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);

				if (string.IsNullOrEmpty(_reportName) || !new FileInfo(_reportName).Exists || _reportName == fileName)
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
				Cursor.Current = prevCursor;
			}
		}

		public void CallOpenReport()
		{
			if (!ConfirmSaveChanges(this))
				return;
			using var dlg = new OpenFileDialog
			{
				Filter = AdvancedResources.OpenFilter
			};

			// Section reports get a plain open dialog. Other report types get an extra
			// OpenAsLibrary choice.
			var isSectionReport = ReportDesigner.Report is SectionReport;
			if (isSectionReport)
			{
				if (dlg.ShowDialog(this) == DialogResult.OK)
					TryLoadReport(dlg.FileName);
				return;
			}

			if (dlg.ShowDialog(this, new[] { AdvancedResources.OpenAsLibrary }, out var result) != DialogResult.OK)
				return;

			// This branch loads the file into the reports library service of the report's designer
			// host instead of replacing the current report. If the host or service is missing,
			// nothing is loaded.
			if (result == 0)
			{
				var host = ((IComponent)ReportDesigner.Report).Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (host?.GetService(typeof(IReportsLibraryService)) is not IReportsLibraryService library)
					return;
				library.LoadReport(dlg.FileName);
				return;
			}

			TryLoadReport(dlg.FileName);
		}

		/// <summary>
		/// Processes pending messages so the form redraws in designer view before any dialog that
		/// follows.
		/// </summary>
		internal void SwitchToDesigner()
		{
			EnablePanel(false);
			Application.DoEvents();
		}

		internal void UpdateReportName() => SetReportName(_reportName);

		/// <summary>
		/// The title combines the file name (or the type's default name), a dirty sign, and the
		/// designer title or a version-based default title.
		/// </summary>
		private void UpdateReportName(string reportName)
		{
			var currentAssemblyVersion = typeof(DesignerForm).Assembly.GetName().Version;
			var title = string.Format(
				AdvancedResources.TitleFormat,
				string.IsNullOrEmpty(reportName) ? GetDefaultReportName(ReportType) : Path.GetFileName(reportName),
				IsDirty ? AdvancedResources.DirtySign : string.Empty,
				MainForm.DesignerTitle ?? string.Format(AdvancedResources.DesignerFormTitle, currentAssemblyVersion.Major, currentAssemblyVersion.Minor)
			);
			MainForm.TitleLabel = title;
		}

		/// <summary>
		/// Save buttons are enabled only while the report is dirty.
		/// </summary>
		private void SetReportName(string reportName)
		{
			ReportType = ReportDesigner.ReportType;
			_reportName = reportName;
			EnableSaveBtns(IsDirty);
			UpdateReportName(reportName);
		}

		/// <summary>
		/// Unknown types throw here, while GetSaveFilter falls back to the rpx filter.
		/// </summary>
		private string GetDefaultReportName(DesignerReportType reportType)
		{
			switch (reportType)
			{
				case DesignerReportType.Section:
					return AdvancedResources.DefaultReportNameRpx;
				case DesignerReportType.Rdl:
				case DesignerReportType.RdlMultiSection:
				{
					return GetIsMaster() ? AdvancedResources.DefaultReportNameRdlxMaster : AdvancedResources.DefaultReportNameRdl;
				}
				case DesignerReportType.RdlDashboard:
				{
					return GetIsMaster() ? AdvancedResources.DefaultReportNameRdlxMaster : AdvancedResources.DefaultReportNameRdlDashboard;
				}
				case DesignerReportType.Page:
					return AdvancedResources.DefaultReportNameRdlx;
				default:
					throw new ApplicationException("Unsupported report type: " + reportType.ToString());
			}
		}

		/// <summary>
		/// True only for Rdl or RdlMultiSection designers whose host offers a master content
		/// service reporting a master. A missing site, host or service gives false.
		/// </summary>
		private bool GetIsMaster()
		{
			var result = false;
			if (ReportDesigner.ReportType is DesignerReportType.Rdl or DesignerReportType.RdlMultiSection)
			{
				if (ReportDesigner.Report is Component component)
					if (component.Site?.GetService(typeof(IDesignerHost)) is IDesignerHost host)
						if (host.GetService(typeof(IMasterContentService)) is IMasterContentService mStore)
							result = mStore.IsMaster;
			}
			return result;
		}

		/// <summary>
		/// Returns true when the caller may go on. No discards the changes, Cancel stops, and Yes
		/// continues only if the save succeeds.
		/// </summary>
		public bool ConfirmSaveChanges(Control control)
		{
			if (IsDirty)
			{
				var reportName = _reportName == null ? GetDefaultReportName(_reportType) : Path.GetFileName(_reportName);
				var result = MessageBox.Show(
					control,
					string.Format(AdvancedResources.EudUnsavedChangesMessage, reportName),
					AdvancedResources.EudUnsavedChangesTitle,
					MessageBoxButtons.YesNoCancel,
					MessageBoxIcon.Question
					);
				if (result == DialogResult.Cancel)
					return false;
				if (result == DialogResult.Yes)
					return CallSaveReport();
			}
			return true;
		}

		/// <summary>
		/// Returns false when the dialog is cancelled. Exceptions from SaveReport reach the caller,
		/// so save-as errors are reported by the button handler or by CallSaveReport.
		/// </summary>
		private bool PerformSaveAs()
		{
			using var dlg = new SaveFileDialog();
			var suggestedName = _reportName == null ? GetDefaultReportName(ReportType) : Path.GetFileName(_reportName);

			dlg.FileName = suggestedName;
			dlg.Filter = GetSaveFilter(ReportDesigner.ReportType, GetIsMaster());

			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				ReportDesigner.SaveReport(new FileInfo(dlg.FileName));
				_isDirty = false;
				SetReportName(dlg.FileName);
				RecentFilesManager.AddToRecentFiles(new RecentFileEntry(dlg.FileName, ReportDesigner.ReportType));
				return true;
			}

			return false;
		}

		private static string GetSaveFilter(DesignerReportType type, bool isMaster)
		{
			switch (type)
			{
				case DesignerReportType.Section:
					return AdvancedResources.SaveRpxFilter;
				case DesignerReportType.RdlMultiSection:
					return isMaster ? AdvancedResources.SaveRdlxMasterFilter : AdvancedResources.SaveRdlMultiSectionFilter;
				case DesignerReportType.Rdl:
					return isMaster ? AdvancedResources.SaveRdlxMasterFilter : AdvancedResources.SaveRdlFilter;
				case DesignerReportType.Page:
					return AdvancedResources.SaveRdlxFilter;
				case DesignerReportType.RdlDashboard:
					return AdvancedResources.SaveRdlDashboardFilter;
				default:
					return AdvancedResources.SaveRpxFilter;
			}
		}

		/// <summary>
		/// Falls back to Save As when there is no name, the name has no directory part, or the file
		/// no longer exists. For example, a bare "a.rdlx-master" has an empty directory and opens
		/// the dialog.
		/// </summary>
		public bool CallSaveReport()
		{
			try
			{
				if (string.IsNullOrEmpty(_reportName) || string.IsNullOrEmpty(Path.GetDirectoryName(_reportName)) || !File.Exists(_reportName))
					return PerformSaveAs();

				ReportDesigner.SaveReport(new FileInfo(_reportName));
				_isDirty = false;

				// Goes through SetReportName, so the save buttons are re-evaluated against the
				// cleared dirty state.
				UpdateReportName();
				return true;
			}
			catch (Exception exc)
			{
				var currentAssemblyVersion = typeof(DesignerForm).Assembly.GetName().Version;
				var defaultTitle = string.Format(AdvancedResources.DesignerFormTitle, currentAssemblyVersion.Major, currentAssemblyVersion.Minor);
				MessageBox.Show(this,
					exc.Message,
					MainForm.DesignerTitle ?? defaultTitle,
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
			// Reached only after an exception, which has already been shown to the user.
			return false;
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
			try
			{
				PerformSaveAs();
			}
			catch (Exception exc)
			{
				var currentAssemblyVersion = typeof(DesignerForm).Assembly.GetName().Version;
				var defaultTitle = string.Format(AdvancedResources.DesignerFormTitle, currentAssemblyVersion.Major, currentAssemblyVersion.Minor);
				MessageBox.Show(this,
					exc.Message,
					MainForm.DesignerTitle ?? defaultTitle,
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Hides the panel before running the host-supplied close action.
		/// </summary>
		private void closeBtn_Click(object sender, EventArgs e)
		{
			EnablePanel(false);
			CloseAction?.Invoke();
		}

		/// <summary>
		/// Uses reflection to find the designer type's LicenseProviderAttribute, creates that
		/// provider and calls its non-public ShowAboutBox. Nothing happens if there is not exactly
		/// one attribute or the method is not found.
		/// </summary>
		private void aboutBtn_Click(object sender, EventArgs e)
		{
			var attributes = _reportDesigner.GetType().GetCustomAttributes(typeof(LicenseProviderAttribute), false);
			if (attributes.Length != 1)
				return;

			var lc = (LicenseProvider)Activator.CreateInstance(((LicenseProviderAttribute)attributes[0]).LicenseProvider);

			MethodInfo showAboutBox = lc.GetType().GetMethod("ShowAboutBox", BindingFlags.NonPublic | BindingFlags.Instance);
			if (showAboutBox != null)
				showAboutBox.Invoke(lc, new object[] { _reportDesigner.GetType() });
		}

		/// <summary>
		/// Only the left panel and the back button follow the colour scheme.
		/// </summary>
		public void SetColor(Color color)
		{
			leftPanel.BackColor = color;
			backBtn.BackColor = color;
		}

		private void FilePanel_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
				EnablePanel(false);
		}

		/// <summary>
		/// A new layout clears the panel's dirty flag and the name. A content-type change on a
		/// master report renames an .rdl or .rdlx file to .rdlx-master.
		/// Path.GetFileNameWithoutExtension drops the directory, so C:\r\a.rdlx becomes
		/// a.rdlx-master, and dirty then depends on whether that bare name exists relative to the
		/// current directory.
		/// </summary>
		private void OnDesignerLayoutChanged(object sender, LayoutChangedArgs e)
		{
			if (e.Type == LayoutChangeType.New)
			{
				_isDirty = false;
				SetReportName(null);
			}
			else if (e.Type == LayoutChangeType.ContentTypeChanged)
			{
				if (!string.IsNullOrEmpty(_reportName) && GetIsMaster())
				{
					var extension = Path.GetExtension(_reportName);
					if (!string.IsNullOrEmpty(extension))
					{
						if (extension.ToLowerInvariant() == ".rdl" || extension.ToLowerInvariant() == ".rdlx")
						{
							_reportName = Path.GetFileNameWithoutExtension(_reportName) + ".rdlx-master";
							_isDirty = File.Exists(_reportName);
						}
					}
				}
			}
			// BeginInvoke defers the title refresh until the current event handling has finished.
			BeginInvoke(new System.Windows.Forms.MethodInvoker(UpdateReportName));
		}

		/// <summary>
		/// A null or empty name keeps the current one, but still refreshes the type, save buttons
		/// and title.
		/// </summary>
		private void OnReportNameChanged(object sender, ReportNameChangedEventArgs e)
		{
			SetReportName(string.IsNullOrEmpty(e?.ReportName) ? _reportName : e.ReportName);
		}
	}
}
