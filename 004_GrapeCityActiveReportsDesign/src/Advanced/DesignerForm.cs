/*
 * Builds the main designer window: it wires a report designer surface, toolbox, ribbon, property
 * tabs, file panel, script editor and preview viewer together and moves the user between design,
 * preview, script and file views. The constructor sets colors and size limits, then hooks each
 * child control to the shared reportDesigner and to callbacks that resize the left and right split
 * panels. Keyboard shortcuts go through ProcessCmdKey into CallShortCut, which first leaves the
 * viewer or script editor when needed and then runs file, preview or property-grid commands.
 * Session settings are restored on load and saved on closing, and closing can be cancelled from
 * the unsaved-changes prompt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Advanced.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Internal.Export;
using GrapeCity.Viewer.Common.ViewModel;
using ExportFormatText = GrapeCity.ActiveReports.Design.Resources.AdvancedResources;

namespace GrapeCity.ActiveReports.Design.Advanced
{
	/// <summary>
	/// This is the standard form that appears when the report designer is initialized, shows the second level options like
	/// opening a new report, the report preview, the report edit window.
	/// </summary>
	public partial class DesignerForm : ShadowedForm, IColorScheme
	{
		#region Public properties
		/// <summary>
		/// Gets or sets the title of the designer, which is shown together with the report name.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string DesignerTitle
		{
			get { return designerTitle; }

			set
			{
				designerTitle = value;
				// The file panel shows the report name together with this title, so it is
				// refreshed as soon as the title changes.
				filePanel.UpdateReportName();
			}
		}
		/// <summary>
		/// Designer session settings storage property. Assign it as a storage that each session settings will be saved to.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ISessionSettingsStorage SessionSettingsStorage
		{
			get { return sessionManager.Storage; }
			// The storage lives on the session manager, so this property only works after the
			// constructor has created sessionManager.
			set { sessionManager.Storage = value; }
		}

		/// <summary>
		/// Gets the session manager of the ReportDesigner.
		/// </summary>
		internal DesignSessionManager SessionManager => sessionManager;

		/// <summary>
		/// Sets whether the tool buttons of the title bar are enabled.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal bool TitleButtonsVisible
		{
			set { titleBar.EnableQat(value); }
		}

		/// <summary>
		/// Gets a button container for 'Save' tool button.
		/// </summary>
		internal Button SaveButton => titleBar.SaveButton;

		/// <summary>
		/// Sets the title text of the form and its title bar.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal string TitleLabel
		{
			set
			{
				titleBar.Text = value;
				// Both the custom title bar and the form's own Text are set, so the painted
				// caption and the system caption stay the same.
				Text = value;
			}
		}
		#endregion

		#region EventHandlers

		private void OnPaint(object sender, PaintEventArgs e)
		{
			// The separator below the ribbon is only drawn in design view; when the viewer, script
			// editor or recent-files list covers the area the handler returns early.
			if (flatViewer.Visible || flatScriptEditor.Visible || recentFilesControl.Visible)
				return;

			// Draws through a window device context instead of the paint event's Graphics, so the
			// line can be drawn outside the ribbon panel's own client area.
			var dc = GetDCEx(Handle, IntPtr.Zero, (int)(DeviceContextValues.Window | DeviceContextValues.LockWindowUpdate | DeviceContextValues.Cache));

			using (var g = Graphics.FromHdc(dc))
			{
				// Converts the ribbon panel position into the form's client coordinates so the
				// line lines up with the ribbon container's width and bottom edge.
				var clientLocation = ribbonPanel.FindForm().PointToClient(ribbonPanel.PointToScreen(ribbonPanel.Location));
				var ribbonRect = new Rectangle(clientLocation, ribbonContainer.Size);
				using (var pen = new Pen(SeparatorColor, 1))
					g.DrawLine(pen, ribbonRect.Left + 4, ribbonRect.Bottom, ribbonRect.Right, ribbonRect.Bottom);

			}
			// The device context from GetDCEx must be handed back after drawing; the using block
			// only disposes the Graphics wrapper.
			ReleaseDC(Handle, dc);
		}

		[DllImport("user32.dll")]
		private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
		#endregion

		#region Event and Constructor`s block

		/// <summary>
		/// Initializes a new instance of the <see cref="DesignerForm"/> class.
		/// </summary>
		public DesignerForm()
		{
			// Split-panel limits in pixels: the toolbox panel is at least 230 when expanded and 50
			// when collapsed; the right tabs panel is at least 200 when shown and 1 when hidden.
			minMaximizedLeftPanelWidth = 230;
			minMinimizedLeftPanelWidth = 50;
			minMaximizedRigthPanelWidth = 200;
			minMinimizedRightPanelWidth = 1;
			defaultPadding = new Padding(1, 1, 1, 1);
			PrimaryColor = Color.FromArgb(51, 102, 153);
			SecondaryColor = Color.FromArgb(241, 241, 241);
			PrimaryFontColor = Color.WhiteSmoke;
			SecondaryFontColor = Color.FromArgb(60, 60, 60);
			SeparatorColor = Color.FromArgb(224, 224, 224);
			TitleNotActiveColor = Color.FromArgb(177, 177, 177);
			currentForeColor = Color.WhiteSmoke;
			var version = typeof(DesignerForm).Assembly.GetName().Version;
			// The title is built from the major and minor numbers of this assembly's version
			// through a resource format string.
			designerTitle = string.Format(ExportFormatText.DesignerFormTitle, version.Major, version.Minor);
			// Runs before InitializeComponent, so an unreadable user settings file is removed
			// before any child control is created.
			FixSettings();
			// Instance is set before the components are built, so child controls created in
			// InitializeComponent can already reach this form.
			Instance = this;
			InitializeComponent();

			MinimumSize = DpiScaler.ScaleToCurrentDpi(MinimumSize);
			titleBar.HideLibraryTab = new Action(ribbonTitle.HideLibraryTab);
			titleBar.ShowLibraryTab = new Action(ribbonTitle.ShowLibraryTab);
			SetColor(PrimaryColor);
			FrameColor = PrimaryColor;
			SetStyle(ControlStyles.ResizeRedraw, true);
			reportDesigner.Toolbox = toolBox.ToolboxService;
			ribbonTitle.SetTabsControl(tabsControl);
			ribbonTitle.FilePane = filePanel;
			// Preview from the toolbox sets the viewer's back button to return to the designer and
			// turn the title-bar buttons back on.
			toolBox.PreviewAction += () =>
			{
				flatViewer.BackButtonAction = () =>
				{
					reportDesigner.ExecuteAction(DesignerAction.EditDesigner);
					TitleButtonsVisible = true;
				};
				PreviewReport();
			};
			toolBox.ReportDesigner = reportDesigner;
			ribbonTitle.RibbonContainer = ribbonContainer;
			ribbonTitle.ToolBox = toolBox;
			ribbonTitle.ScriptEditor = flatScriptEditor;
			titleBar.ReportDesigner = reportDesigner;
			ribbonContainer.ReportDesigner = reportDesigner;
			ribbonContainer.FilePane = filePanel;
			filePanel.MainForm = this;
			filePanel.ReportDesigner = reportDesigner;
			filePanel.CloseAction += new Action(() => Close());
			filePanel.ReportTypeChanged += (reportType) => toolBox.SetToolPanel(reportType);
			recentFilesControl.FilePane = filePanel;
			flatViewer.ExportButtonClicked += FlatViewer_ExportButtonClicked;
			tabsControl.ReportDesigner = reportDesigner;
			reportDesigner.PropertyGrid = tabsControl.PropertyGrid;
			reportDesigner.PropertyGrid.ToolbarVisible = false;
			reportDesigner.PropertyGridShow += () => ribbonTitle.ShowPropertyGrid();
			this.SizeChanged += DesignerForm_SizeChanged;
			titleBar.MainForm = this;
			statusBar.MainForm = this;
			statusBar.ReportDesigner = reportDesigner;
			reportDesigner.ReportTabsPanelVisible = false;
			reportDesigner.DeignerTabChanged += EnableTabs;
			ribbonPanel.Paint += OnPaint;
			flatScriptEditor.ReportDesigner = reportDesigner;
			// While the script editor is enabled the title-bar buttons are off; when it closes
			// they come back and the ribbon is refreshed.
			flatScriptEditor.EnableChanged += (a) =>
			{
				titleBar.EnableQat(!a);
				if (!a) { RefreshMainScreen(); }
			};
			// Preview started from the script editor makes the back button reopen scripting
			// instead of the designer.
			flatScriptEditor.SetPreviewAction(() =>
			 {
				 flatViewer.BackButtonAction = () => flatScriptEditor.EnableScripting(true);
				 PreviewReport();
			 });
			tabsControl.VisibleChanged += CloseRightPanel;
			toolBox.MaximizedAction += LeftPanelSize;
			toolBox.ToolsPanelSizeChanged += UpdateToolBoxMinimizedWidth;
			rightSplitContainer.Panel2MinSize = minMinimizedRightPanelWidth;
			rightSplitContainer.Panel1.AccessibleName = "rightSplitContainerPanel1";
			rightSplitContainer.Panel2.AccessibleName = "rightSplitContainerPanel2";
			leftSplitContainer.Panel1MinSize = toolBox.MinimizedWidth;
			leftSplitContainer.Panel1.AccessibleName = "leftSplitContainerPanel1";
			leftSplitContainer.Panel2.AccessibleName = "leftSplitContainerPanel2";
			rightSplitContainer.SplitterWidth = 1;
			// Starts with the right tabs panel collapsed: the splitter sits at the full width,
			// leaving the 1-pixel minimum panel.
			rightSplitContainer.SplitterDistance = rightSplitContainer.Width;
			leftSplitContainer.SplitterDistance = toolBox.MinimizedWidth;
			rightSplitContainer.IsSplitterFixed = true;
			leftSplitContainer.IsSplitterFixed = true;
			leftSplitContainer.FixedPanel = FixedPanel.Panel1;
			rightSplitContainer.FixedPanel = FixedPanel.Panel2;
			leftSplitContainer.SplitterMoved += (s,e) => SetPanelsMinWidth();
			rightSplitContainer.SplitterMoved += (s, e) => SetPanelsMinWidth();
			rightSplitContainer.SizeChanged += (s, e) => SetPanelsMinWidth();
			ribbonTitle.TitleChanged += (s, e) => SetPanelsMinWidth();
			// Half the difference between the window size and the size needed for that client area
			// gives the frame thickness on one side; for example a difference of 16 gives 8 pixels
			// of padding on each edge when maximized.
			var verticalScrollBarWidth = (SizeFromClientSize(Size).Width - Size.Width) / 2;
			maximizedPadding = new Padding(verticalScrollBarWidth, verticalScrollBarWidth, verticalScrollBarWidth, verticalScrollBarWidth);

			sessionManager = new DesignSessionManager(this, tabsControl, ribbonTitle, toolBox);
			// The form opens in design view with the file panel hidden.
			EnableFilesPanel(false);
			DragEnter += DesignerForm_DragEnter;
			DragDrop += DesignerForm_DragDrop;
			titleBar.ForegroundColor = currentForeColor;
			CaptionHeight = titleBar.Height;
			SysMenuSize = new Size(15, titleBar.Height);
			// currentForeColor is restored on activation, so a color chosen by
			// SwitchToSecondaryColor survives losing and regaining focus.
			Activated += () =>
			{
				titleBar.ForegroundColor = currentForeColor;
			};
			Deactivated += () =>
			{
				titleBar.ForegroundColor = TitleNotActiveColor;
			};
			UpdateMaximizedBounds();
			// Sets minimum panel sizes once now, because the splitter and size events that
			// normally do this have not fired yet.
			SetPanelsMinWidth();
		}
		/// <summary>
		/// Deletes the user settings file when it cannot be read.
		/// </summary>
		private static void FixSettings()
		{
			string path = null;
			try
			{
				// Opening the per-user configuration and reading the userSettings group makes the
				// file get parsed, so a damaged file raises an exception here.
				var currentUserConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
				path = currentUserConfig.FilePath;
				var groupUserSettings = currentUserConfig.GetSectionGroup("userSettings");
			}
			catch (Exception ex)
			{
				// If the failure happened before the path was known, the file name is taken from a
				// ConfigurationErrorsException; with no path at all nothing is deleted.
				if (string.IsNullOrEmpty(path))
					path = (ex as ConfigurationErrorsException)?.Filename;
				if (!string.IsNullOrEmpty(path))
					File.Delete(path);
			}
		}

		/// <summary>
		/// Loads the report to the designer.
		/// </summary>
		/// <param name="fileName">Path to the report file.</param>
		public void LoadReport(string fileName)
		{
			// If the user cancels the unsaved-changes prompt, the current report stays open and
			// nothing is loaded.
			if(!filePanel.ConfirmSaveChanges(this))
				return;
			filePanel.TryLoadReport(fileName, true);
		}

		private void FlatViewer_ExportButtonClicked(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			// A single export form is created on first use and reused for later exports.
			if (_exportForm == null)
				_exportForm = new ExportForm();
			// The export viewer is built from the viewer's current ReportViewer, and the report
			// type chooses which export formats the form offers.
			_exportForm.Show(this, ExportViewerFactory.CreateExportViewer(flatViewer.ReportViewer), DetermineReportType());
			Cursor = Cursors.Default;
		}

		private ExportForm.ReportType DetermineReportTypeByOpenedReport()
		{
			switch (reportDesigner.ReportViewer.OpenedReport)
			{
				case OpenedReport.MultiPage:
					return ExportForm.ReportType.MultiPage;
				case OpenedReport.Section:
					return ExportForm.ReportType.Section;
				case OpenedReport.Paged:
					return ExportForm.ReportType.Paged;
				default:
					// Any opened-report value other than the three listed is exported as Fpl.
					return ExportForm.ReportType.Fpl;
			}
		}

		private ExportForm.ReportType DetermineReportType()
		{
			// In preview the type comes from what the viewer actually opened; otherwise it is
			// worked out from the report model.
			if (reportDesigner.ActiveTab == DesignerTab.Preview)
				return DetermineReportTypeByOpenedReport();

			if (reportDesigner.Report is SectionReport)
				return ExportForm.ReportType.Section;
			// A report that is neither a SectionReport nor a PageReport is treated as Fpl.
			if (!(reportDesigner.Report is PageReport sr))
				return ExportForm.ReportType.Fpl;

			var report = sr.Report;
			if (report?.ViewerType == GrapeCity.ActiveReports.PageReportModel.ViewerType.MultiPage)
				return ExportForm.ReportType.MultiPage;

			// A page report with no first section or no body in it is Fpl.
			if (report?.ReportSections?.FirstOrDefault()?.Body == null)
				return ExportForm.ReportType.Fpl;

			var reportItems = report.ReportSections?.FirstOrDefault()?.Body.ReportItems;
			// Only a body holding exactly one FixedPage item counts as Paged; a body with two
			// items, or one item of another kind, is Fpl.
			if (reportItems == null || reportItems.Count != 1 || !(reportItems[0] is GrapeCity.ActiveReports.PageReportModel.FixedPage))
				return ExportForm.ReportType.Fpl;

			return ExportForm.ReportType.Paged;
		}

		private void UpdateToolBoxMinimizedWidth()
		{
			// if toolbox maximized, we don't need it.
			if (toolBox.IsMaximized)
				return;

			// The minimum size is set before the splitter distance so the panel cannot be held
			// wider than the new collapsed toolbox width.
			leftSplitContainer.Panel1MinSize = toolBox.MinimizedWidth;
			leftSplitContainer.SplitterDistance = toolBox.MinimizedWidth;
		}

		internal void SwitchToSecondaryColor(bool isSecondary)
		{
			BackColor = isSecondary ? SecondaryColor : PrimaryColor;
			titleBar.ForegroundColor = isSecondary ? SecondaryFontColor : PrimaryFontColor;
			// Stored so the Activated handler puts back the same title color.
			currentForeColor = isSecondary ? SecondaryFontColor : PrimaryFontColor;
		}

		private void CloseRightPanel(object sender, EventArgs e)
		{
			// Hiding the tabs control locks and collapses the right panel; showing it unlocks the
			// splitter and opens the panel.
			rightSplitContainer.IsSplitterFixed = !tabsControl.Visible;
			if (rightSplitContainer.IsSplitterFixed)
			{
				rightSplitContainer.Panel2MinSize = minMinimizedRightPanelWidth;
				rightSplitContainer.SplitterWidth = 1;
				rightSplitContainer.SplitterDistance = rightSplitContainer.Width;
			}
			else
			{
				rightSplitContainer.Panel2MinSize = minMaximizedRigthPanelWidth;
				rightSplitContainer.SplitterWidth = 4;
				// Opens the panel to the tabs control's width; for example a 1000-pixel container
				// with a 300-pixel panel puts the splitter at 700.
				rightSplitContainer.SplitterDistance = rightSplitContainer.Width - tabsControl.PanelWidth;
			}
		}

		private void LeftPanelSize(bool isMaximized, int w)
		{
			int minSize = isMaximized ? minMaximizedLeftPanelWidth : minMinimizedLeftPanelWidth;
			// When collapsing, the minimum drops to 50 before the splitter moves, so the smaller
			// distance is within range; when expanding, the 230 minimum is applied only after the
			// splitter has moved to the wider position.
			if (!isMaximized)
				leftSplitContainer.Panel1MinSize = minSize;
			leftSplitContainer.SplitterDistance = w;
			// The splitter can be dragged only while the toolbox is expanded.
			leftSplitContainer.IsSplitterFixed = !isMaximized;
			leftSplitContainer.Panel1MinSize = minSize;
		}

		private void DesignerForm_Load(object sender, EventArgs e)
		{
			// The previous session is restored before a report from the command line is loaded, so
			// the loaded report is not replaced by the restored state.
			sessionManager.RestoreSession();
			var args = Environment.GetCommandLineArgs();
			// args[0] is the program path, so only the first real argument is checked and opened
			// if it has a report extension.
			if (args.Length > 1)
			{
				if (IsReport(args[1]))
				{
					filePanel.TryLoadReport(args[1], true);
				}
			}
		}

		private bool IsReport(string file)
		{
			var ext = Path.GetExtension(file);
			// The comparison ignores case, so "Sales.RDLX" is accepted; Path.GetExtension returns
			// ".rdlx-master" whole for a name ending that way.
			return new[] { ".rpx", ".rdl", ".rdlx", ".rdlx-master" }.Contains(ext, StringComparer.InvariantCultureIgnoreCase);
		}

		private void DesignerForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				// close filePanel on Esc key down
				if (filePanel.Visible)
				{
					filePanel.EnablePanel(false);
				}
			}
		}

		private void DesignerForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// OnFormClosing calls the base method before its prompt, so this session save runs
			// before the unsaved-changes question is asked.
			sessionManager.SaveSession();
		}

		internal void PerformSaveReport()
		{
			filePanel.CallSaveReport();
		}
		internal void PerformOpenReport()
		{
			filePanel.CallOpenReport();
		}
		internal void PerformNewReport()
		{
			filePanel.CallNewReport();
		}

		private void UpdateMaximizedBounds()
		{
			// Set MaximizedBounds size to work area size
			Rectangle screen = Screen.FromControl(this).WorkingArea;
			// The maximized size is the working area of the monitor that holds the form, which
			// leaves the taskbar uncovered.
			Rectangle rec = new Rectangle(0, 0, screen.Width, screen.Height);
			MaximizedBounds = rec;
		}

		private void RefreshMainScreen()
		{
			ribbonContainer.RefreshRibbon();
		}
		/// <summary>
		/// Raises the <see cref="E:FormClosing"/> event.
		/// </summary>
		/// <param name="e">A <see cref="System.Windows.Forms.FormClosingEventArgs"/> that contains the event data.</param>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);

			if (filePanel != null)
			{
				// Declining the save prompt cancels closing and keeps the form open.
				if (!filePanel.ConfirmSaveChanges(this))
					e.Cancel = true;
			}
		}

		#region Set Color
		private void GetAllControl(Control ctr, List<Control> listControl)
		{
			foreach (Control control in ctr.Controls)
			{
				listControl.Add(control);
				// Only Panel controls are searched for children, so controls inside other kinds of
				// containers are not collected.
				if (control is Panel)
				{
					GetAllControl(control, listControl);
				}
			}
		}
		/// <summary>
		/// Applies a color for the form control.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("The function exists for internal purposes and can be changed/dropped in future version.")]
		public void SetColor(Color color)
		{
			List<Control> list = new List<Control>();
			GetAllControl(this, list);
			foreach (Control control in list)
			{
				// Only controls that implement IColorScheme are recolored; the title bar and the
				// form itself are set directly afterwards.
				if (control is IColorScheme)
				{
					((IColorScheme)control).SetColor(color);
				}
			}
			titleBar.BackColor = color;
			titleBar.BackgroundColor = color;
			BackColor = color;
		}
		#endregion

		internal void Maximize()
		{
			// Bounds are recomputed first so maximizing uses the working area of the monitor the
			// form is on now.
			UpdateMaximizedBounds();
			WindowState = FormWindowState.Maximized;
			Padding = maximizedPadding;
		}

		internal void Minimize()
		{
			WindowState = FormWindowState.Minimized;
		}

		internal void Restore()
		{
			WindowState = FormWindowState.Normal;
			Padding = defaultPadding;
		}

		internal void EnableFilesPanel(bool isUp)
		{
			// The design panel and the file panel with its recent-files list are shown in turn,
			// never both; the title bar uses the light color while the file panel is up.
			designPanel.Visible = !isUp;
			filePanel.Visible = isUp;
			recentFilesControl.Visible = isUp;
			titleBar.BackgroundColor = isUp ? SecondaryColor : PrimaryColor;
			if (isUp)
			{
				recentFilesControl.SelectFirst();
			}
		}

		private void SetPanelsMinWidth()
		{
			// Minimized windows report collapsed sizes, which would make the computed minimums
			// useless.
			if (WindowState == FormWindowState.Minimized)
			{
				return;
			}
			int width = leftSplitContainer.Width - ribbonTitle.GetMaxToolBoxPanelWidth();
			// The designer area keeps at least the width left beside the widest toolbox panel; for
			// example a 1200-pixel container and a 230-pixel toolbox give 970 unless
			// minDesignerSize is larger.
			leftSplitContainer.Panel2MinSize = Math.Max(minDesignerSize, width);
			// The right container's left part must fit the current toolbox plus the minimum
			// designer width.
			rightSplitContainer.Panel1MinSize = leftSplitContainer.Panel1.Width + minDesignerSize;
		}

		private void DesignerForm_SizeChanged(object sender, EventArgs e)
		{
			// Maximized windows get the frame-thickness padding computed in the constructor, other
			// states the 1-pixel padding.
			Padding = WindowState == FormWindowState.Maximized ? maximizedPadding : defaultPadding;
			tabsControl.SizeUpdate(Width, Height);
		}
		#endregion

		#region PreviewReport function and EventHandlers

		private void PreviewReport()
		{
			Cursor = Cursors.WaitCursor;
			reportDesigner.Focus();
			// The designer switches to preview first, which makes its ReportViewer available to
			// hand to the flat viewer.
			reportDesigner.ExecuteAction(DesignerAction.EditPreview);
			if (reportDesigner?.ReportViewer != null)
			{
				if (flatViewer?.ReportViewer != null)
				{
					// With both viewers present, automatic background coloring is turned off on
					// the designer's viewer before the flat viewer takes it.
					reportDesigner.ReportViewer.AutoBackgroundColor = false;
				}
			}
			flatViewer.ReportViewer = reportDesigner.ReportViewer;
			flatScriptEditor.EnableScripting(false);
			// The viewer is enabled with export available only when an export viewer factory has
			// been set.
			flatViewer.EnableViewer(ExportViewerFactory != null);
			TitleButtonsVisible = false;
			Cursor = Cursors.Default;
		}

		private void PreviewHotKey()
		{
			// F5 does nothing while the file panel is open; in the script editor it previews from
			// there, so the back button returns to scripting.
			if (filePanel.IsEnabled)
			{
				return;
			}
			if (flatScriptEditor.IsEnabledPanel)
			{
				flatScriptEditor.PreviewReport();
				return;
			}
			toolBox.PreviewAction?.Invoke();
		}

		private void EnableTabs(DesignerTab tab)
		{
			// Only the Script tab needs handling here; it opens the script editor panel.
			switch (tab)
			{
				case DesignerTab.Script:
					flatScriptEditor.EnablePanel(true);
					break;
			}
		}

		private void DesignerForm_DragEnter(object sender, DragEventArgs e)
		{
			if (Visible)
			{
				// A visible form that cannot take focus leaves the drag effect untouched.
				if (!CanFocus)
					return;
			}
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				// Only the first dropped file decides whether the drop is accepted as a copy.
				FileInfo fi = new FileInfo(((string[])e.Data.GetData(DataFormats.FileDrop))[0]);
				if (fi.Extension == ".rdlx" || fi.Extension == ".rpx" || fi.Extension == ".rdlx-master" || fi.Extension == ".rdl")
					e.Effect = DragDropEffects.Copy;
				else
					e.Effect = DragDropEffects.None;
			}
		}

		private void DesignerForm_DragDrop(object sender, DragEventArgs e)
		{
			string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
			// An empty drop list is ignored before asking about unsaved changes.
			if (files.Length == 0)
				return;
			// при открытии файла по inplace - если отказались, то ничего не делаем
			if(!filePanel.ConfirmSaveChanges(this))
				return;
			filePanel.TryLoadReport(files[0], true);
		}

		private void CallShortCut(char key)
		{
			char Save = 's', // file save
				 Escape = 'x', // escape
				 Export = 'e', // export to any type
				 Print = 'p'; // print/preview

			// In the viewer, Ctrl+S is ignored, Ctrl+E exports, Esc closes the viewer and F5
			// refreshes it; any other shortcut returns to the designer and then runs below.
			if (flatViewer.Visible)
			{
				if (key == Save) return;
				if (key == Export)
				{
					flatViewer.CallExportReport();
					return;
				}
				else if (key == Escape)
				{
					flatViewer.CloseViewer();
					return;
				}
				else if (key == Print)
				{
					flatViewer.Refresh();
					return;
				}
				else
				{
					Cursor = Cursors.WaitCursor;
					reportDesigner.ExecuteAction(DesignerAction.EditDesigner);
					TitleButtonsVisible = true;
					flatViewer.EnableViewer(false);
					Cursor = Cursors.Default;
				}
			}
			else if (flatScriptEditor.Visible && key != Print)
			{
				flatScriptEditor.CloseScriptEditor();
			}
			if (filePanel == null)
				return;

			switch (key)
			{
				case ('n'):
					{
						// New, open and save first switch to the designer when the designer panel
						// is hidden.
						if (!designerPanel.Visible)
						{
							filePanel.SwitchToDesigner();
						}
						filePanel.CallNewReport();
					}
					break;
				case ('o'):
					{
						if (!designerPanel.Visible)
						{
							filePanel.SwitchToDesigner();
						}
						filePanel.CallOpenReport();
					}
					break;
				case ('s'):
					{
						if (!designerPanel.Visible)
						{
							filePanel.SwitchToDesigner();
						}
						filePanel.CallSaveReport();
					}
					break;
				case ('p'):
					PreviewHotKey();
					break;
				case ('g'):
					{
						// Alt+Enter activates the property grid tab, enables it and moves focus
						// into the grid.
						ribbonTitle.ActivateTab(ActiveTab.PropertyGrid);
						tabsControl.EnablePropertyGrid(true);
						this.reportDesigner.PropertyGrid.Focus();
					}
					break;
				// These keys are accepted but do nothing.
				case ('q'):
				case ('r'):
					break;
				case ('x'):
					{
						// Esc after other views have been closed also hides the file panel if it
						// is open.
						if (filePanel.Visible)
						{
							// close filePanel on Ctrl + x  key down
							filePanel.EnablePanel(false);
						}
					}
					break;
			}

		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Each handled key returns true so it is not passed on; all other keys go to the base
			// processing.
			if (keyData == (Keys.Control | Keys.N))
			{
				CallShortCut('n');}
			else if (keyData == (Keys.Control | Keys.O)) // Open the Open File dialog. Ctrl+O.
			{
				CallShortCut('o');}
			else if (keyData == (Keys.Control | Keys.S)) // Open the Save File dialog. Ctrl+S.
			{
				CallShortCut('s');
			}
			else if (keyData == (Keys.Control | Keys.E))
			{
				CallShortCut('e');
			}
			else if (keyData == Keys.Escape)
			{
				CallShortCut('x');
			}
			else if (keyData == Keys.F5)
			{
				CallShortCut('p');
			}
			else if (keyData == (Keys.Alt | Keys.Enter))
			{
				CallShortCut('g');
			}
			else if (keyData == (Keys.Control | Keys.Z) && flatScriptEditor.Visible)
			{
				flatScriptEditor.Undo();
			}
			else if (keyData == (Keys.Control | Keys.Y) && flatScriptEditor.Visible)
			{
				flatScriptEditor.Redo();
			}
			else if (keyData == (Keys.Control | Keys.Z) && reportDesigner.Visible)
			{
				reportDesigner.ExecuteAction(DesignerAction.EditUndo);
			}
			else if (keyData == (Keys.Control | Keys.Y) && reportDesigner.Visible)
			{
				reportDesigner.ExecuteAction(DesignerAction.EditRedo);
			}
			else if (keyData == (Keys.Control | Keys.C) && !flatScriptEditor.ContainsFocus && !tabsControl.ContainsFocus)
			{
				reportDesigner.ExecuteAction(DesignerAction.EditCopy);
			}
			else if (keyData == (Keys.Control | Keys.V) && !flatScriptEditor.ContainsFocus && !tabsControl.ContainsFocus)
			{
				reportDesigner.ExecuteAction(DesignerAction.EditPaste);
			}
			else if (keyData == (Keys.Control | Keys.X) && !flatScriptEditor.ContainsFocus && !tabsControl.ContainsFocus)
			{
				reportDesigner.ExecuteAction(DesignerAction.EditCut);
			}
			else
			{
				return base.ProcessCmdKey(ref msg, keyData);
			}
			return true;
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// components holds the designer-created components and may be null when none were
				// added.
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}
}
