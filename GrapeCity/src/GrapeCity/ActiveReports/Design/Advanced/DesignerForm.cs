/*
 * Builds and runs the main window of a report designer. The constructor creates the child
 * controls, then wires the title bar, ribbon, toolbox, property tabs, file panel, script editor
 * and preview viewer to one shared FlatDesigner and to each other through delegates and events.
 * Two split containers place the toolbox, the design surface and the property tabs side by side,
 * and their minimum sizes and splitter positions are recomputed whenever a panel is maximized,
 * hidden or resized. Keyboard shortcuts, drag and drop, command-line arguments and the file panel
 * all lead to the file panel's new, open and save calls. The session is restored on Load and saved
 * when the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Advanced.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Internal.Export;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Advanced
{
    using PassThroughPanel = GrapeCity.ActiveReports.Advanced.Win.Controls.PassThroughPanel;
	/// <summary>
	/// Represents a Report Designer main form.
	/// </summary>
	public class DesignerForm : ShadowedForm, IColorScheme
	{
		/// <summary>
		/// Gets or sets Report Designer main form's title.
		/// </summary>
		public string DesignerTitle
		{
			get { return designerTitle; }
			set
			{
				designerTitle = value;
				// The new title is stored before the file panel refreshes its report name.
				filePanel.UpdateReportName();
			}
		}

		/// <summary>
		/// Gets the instance of DesignerForm.
		/// </summary>
		internal static DesignerForm Instance { get; private set; }

		#region SessionSettings

		/// <summary>
		/// Built near the end of the constructor from this form, the tabs control, the ribbon title
		/// and the toolbox. It is restored in DesignerForm_Load and saved in
		/// DesignerForm_FormClosing.
		/// </summary>
		private readonly DesignerSessionManager sessionManager;
		
		/// <summary>
		/// Gets or sets an instance of the <see cref="ISessionSettingsStorage"/> used to store 
		/// and retrieve session settings.
		/// </summary>
		public ISessionSettingsStorage SessionSettingsStorage
		{
			get
			{
				return sessionManager.Storage;
			}
			set
			{
				// Assigning storage before the form loads puts it in place before RestoreSession
				// runs.
				sessionManager.Storage = value;
			}
		}

		#endregion

		/// <summary>
		/// Gets or sets an instance of the <see cref="IExportViewerFactory"/> used to export report.
		/// </summary>
		public IExportViewerFactory ExportViewerFactory { get; set; }

		/// <summary>
		/// Gets the instance of the <see cref="DesignerSessionManager"/>.
		/// </summary>
		internal DesignerSessionManager SessionManager
		{
			get { return sessionManager; }
		}

		/// <summary>
		/// Gets or sets a value that controls the visibility of the <see cref="SaveButton"/> and the <see cref="TitleBar"/>.
		/// </summary>
		internal bool TitleButtonsVisible
		{
			set
			{
				// Write-only. PreviewReport and CallShortCut turn the quick-access toolbar off,
				// and the viewer's back actions turn it back on.
				titleBar.EnableQat(value);
			}
		}

		/// <summary>
		/// Gets the Save button control.
		/// </summary>
		internal Button SaveButton
		{
			get
			{
				return titleBar.SaveButton;
			}
		}

		/// <summary>
		/// Sets the title label's text for the <see cref="TitleBar"/>.
		/// </summary>
		internal string TitleLabel
		{
			set
			{
				// Keeps the custom title bar and the window's own Text in step.
				titleBar.Text = value;
				this.Text = value;
			}
		}
		#region Resources

		/// <summary>
		/// Used by OnPaint to draw on the whole window rather than through the Paint Graphics. Each
		/// DC taken with GetDCEx is handed back with ReleaseDC.
		/// </summary>
		[DllImport("User32.dll")]
		public static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hRgn, [MarshalAs(UnmanagedType.U4)] int flags);
		[DllImport("User32.dll")]
		private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		#endregion

		/// <summary>
		/// Hooked to ribbonPanel.Paint, but it draws a one-pixel separator under the ribbon
		/// container on the form's window DC. No line is drawn while the viewer, the script editor
		/// or the recent-files list is visible.
		/// </summary>
		private void OnPaint(object a, PaintEventArgs b)
		{
			if (flatViewer.Visible || flatScriptEditor.Visible || recentFilesControl.Visible)
			{
				return;
			}

			// This is the window handle, not a DC. The DC comes from GetDCEx below.
			IntPtr hdcScr = this.Handle;
			IntPtr hRgn = IntPtr.Zero;
			// Requests a cached DC for the whole window rather than the client area only.
			var hdcFlags = DeviceContextValues.Window | DeviceContextValues.Cache | DeviceContextValues.LockWindowUpdate;
			IntPtr hdc = GetDCEx(hdcScr, hRgn, (int) hdcFlags);
			using (Graphics g = Graphics.FromHdc(hdc))
			{
				// Maps the ribbon panel's position into form client coordinates, so the rectangle
				// below is expressed in the same space as the window DC.
				Point ribbonLococation = ribbonPanel.FindForm().PointToClient(ribbonPanel.PointToScreen(ribbonPanel.Location));

				var rect = new Rectangle(ribbonLococation, ribbonContainer.Size);

				using (Pen pen = new Pen(SeparatorColor, 1))
				{
					// The line runs along the bottom edge and starts 4 pixels in from the left.
					// For example, a rect at (0,40) sized 800x120 gives a line from (4,160) to
					// (800,160).
					g.DrawLine(pen, rect.Left + 4, rect.Bottom, rect.Right, rect.Bottom);
				}
			}
			// Releases the DC only after the using block has disposed the Graphics that wrapped
			// it.
			ReleaseDC(hdcScr, hdc);
		}

		/// <summary>
		/// Set in the constructor to the frame thickness on one side. Applied as Padding while the
		/// window is maximized.
		/// </summary>
		private Padding maximizedPadding;
		/// <summary>
		/// The smallest width, in pixels, left for the design surface column. SetPanelsMinWidth
		/// applies it to both split containers.
		/// </summary>
		private const int minDesignerSize = 100;

		#region minMax values

		/// <summary>
		/// The toolbox column's minimum width: the larger value while the toolbox is maximized, the
		/// smaller while it is minimized. LeftPanelSize chooses between them.
		/// </summary>
		private int minMaximizedLeftPanelWidth = 230;
		private int minMinimizedLeftPanelWidth = 50;
		/// <summary>
		/// The property-tabs column's minimum width when shown and when hidden. A value of 1 lets
		/// the hidden column collapse to almost nothing.
		/// </summary>
		private int minMaximizedRigthPanelWidth = 200;
		private int minMinimizedRightPanelWidth = 1;

		#endregion

		#region Colors

		/// <summary>
		/// PrimaryColor is the frame and title background. SecondaryColor replaces it while the
		/// file panel is shown.
		/// </summary>
		internal readonly Color PrimaryColor = Color.FromArgb(51, 102, 153);
		internal readonly Color SecondaryColor = Color.FromArgb(241, 241, 241);
		internal readonly Color PrimaryFontColor = Color.WhiteSmoke;
		internal readonly Color SecondaryFontColor = Color.FromArgb(60, 60, 60);
		internal readonly Color SeparatorColor = Color.FromArgb(224, 224, 224);
		/// <summary>
		/// The title foreground used while the window is deactivated.
		/// </summary>
		internal readonly Color TitleNotActiveColor = Color.FromArgb(177, 177, 177);
		/// <summary>
		/// The foreground to restore on activation. SwitchToSecondaryColor updates it, so
		/// reactivation keeps the current scheme.
		/// </summary>
		internal Color currentForeColor = Color.WhiteSmoke;

		#endregion

		private string designerTitle;
		/// <summary>
		/// A 1-pixel border used whenever the window is not maximized.
		/// </summary>
		private Padding defaultPadding = new Padding(1,1,1,1);

		#region ActiveReport

		/// <summary>
		/// Created on the first export click and reused after that.
		/// </summary>
		private ExportForm _exportForm;
		/// <summary>
		/// Returned when the open report is neither a section report nor a page report.
		/// </summary>
		private const ExportForm.ReportType DefaultReportType = ExportForm.ReportType.PageCpl;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="DesignerForm"/> class.
		/// </summary>
		public DesignerForm()
		{
			#region Init MainForm

			var version = typeof(DesignerForm).Assembly.GetName().Version;
			// The title carries only the major and minor parts of this assembly's version.
			designerTitle = string.Format(AdvancedResources.DesignerFormTitle, version.Major, version.Minor);

			// Runs first, before Instance is set and before any control is created.
			FixSettings();//Fix broken settings

			// Set before InitializeComponent, so it is already available while the child controls
			// are built.
			Instance = this;
			InitializeComponent();
			MinimumSize = DpiScaler.ScaleToCurrentDpi(MinimumSize);

			// The title bar shows and hides the library tab through the ribbon title's methods.
			titleBar.HideLibraryTab = ribbonTitle.HideLibraryTab;
			titleBar.ShowLibraryTab = ribbonTitle.ShowLibraryTab;
			
			// SetColor walks the control tree, so it must run after InitializeComponent.
			SetColor(PrimaryColor);
			FrameColor = PrimaryColor;
			this.SetStyle(ControlStyles.ResizeRedraw, true);

			#endregion
			#region Init FlatDesigner parameters
			reportDesigner.Toolbox = toolBox.ToolboxService;
			ribbonTitle.SetTabsControl(tabsControl);
			ribbonTitle.FilePane = filePanel;
			toolBox.PreviewAction += () =>
			{
				// The back action is reassigned on every preview, so leaving the viewer returns to
				// where the preview started. The script-editor path below installs a different
				// one.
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
			filePanel.CloseAction += () =>
			{
				// Close goes through OnFormClosing, so the unsaved-changes prompt still applies.
				Close();
			};
			filePanel.ReportTypeChanged += (a) =>
			{
				toolBox.SetToolPanel(a);
			};
			recentFilesControl.FilePane = filePanel;

			flatViewer.ExportButtonClicked += FlatViewer_ExportButtonClicked;

			tabsControl.ReportDesigner = reportDesigner;
			reportDesigner.PropertyGrid = tabsControl.PropertyGrid;
			reportDesigner.PropertyGrid.ToolbarVisible = false;
			reportDesigner.PropertyGridShow += () =>
			{
				ribbonTitle.ShowPropertyGrid();
			};
			this.SizeChanged += DesignerForm_SizeChanged;
			titleBar.MainForm = this;
			statusBar.MainForm = this;
			statusBar.ReportDesigner = reportDesigner;
			reportDesigner.ReportTabsPanelVisible = false;
			reportDesigner.DeignerTabChanged += EnableTabs;

			ribbonPanel.Paint += OnPaint;

			flatScriptEditor.ReportDesigner = reportDesigner;
			// The quick-access toolbar is disabled while the script editor is enabled. When the
			// editor is disabled again, the ribbon is refreshed.
			flatScriptEditor.EnableChanged += (a) =>
			{
				titleBar.EnableQat(!a);
				if (!a)
				{
					RefreshMainScreen();
				}
			};
			flatScriptEditor.SetPreviewAction(() =>
			{
				flatViewer.BackButtonAction = () =>
				{
					flatScriptEditor.EnableScripting(true);
				};
				PreviewReport();
			});


			#endregion
			#region Init custom splitters

			// Showing or hiding the property tabs opens or collapses the right column through
			// CloseRightPanel.
			tabsControl.VisibleChanged += CloseRightPanel;

			toolBox.MaximizedAction += LeftPanelSize;

			toolBox.ToolsPanelSizeChanged += UpdateToolBoxMinimizedWidth;

			// Initial state: the right column is collapsed. A 1-pixel splitter is pushed to the
			// full width, and the left column is pinned to the minimized toolbox width.
			rightSplitContainer.Panel2MinSize = minMinimizedRightPanelWidth;

			rightSplitContainer.Panel1.AccessibleName = "rightSplitContainerPanel1";
			rightSplitContainer.Panel2.AccessibleName = "rightSplitContainerPanel2";
			leftSplitContainer.Panel1MinSize = toolBox.MinimizedWidth;
			leftSplitContainer.Panel1.AccessibleName = "leftSplitContainerPanel1";
			leftSplitContainer.Panel2.AccessibleName = "leftSplitContainerPanel2";

			rightSplitContainer.SplitterWidth = 1;
			rightSplitContainer.SplitterDistance = rightSplitContainer.Width;
			leftSplitContainer.SplitterDistance = toolBox.MinimizedWidth;

			// Both splitters start fixed. CloseRightPanel and LeftPanelSize unfix them when a
			// column is expanded.
			rightSplitContainer.IsSplitterFixed = true;
			leftSplitContainer.IsSplitterFixed = true;
			leftSplitContainer.FixedPanel = FixedPanel.Panel1;
			rightSplitContainer.FixedPanel = FixedPanel.Panel2;

			// Usint the splitter to determine the minimum width of the panels. 
			// The splitter has a hit zone of 5 pixels
			leftSplitContainer.SplitterMoved += (a, b) =>
			{
            	SetPanelsMinWidth();
			};
			rightSplitContainer.SplitterMoved += (a, b) =>
			{
            	SetPanelsMinWidth();
			};

			// This is to compensate for tabsControl moving between panels.
			rightSplitContainer.SizeChanged += (a, b) =>
			{
            	SetPanelsMinWidth();
			};
			ribbonTitle.TitleChanged += (a, b) =>
			{
				// A title change can alter the widest toolbox panel, which SetPanelsMinWidth
				// depends on.
				SetPanelsMinWidth();
			};

			#endregion
			#region Session manager init

			// This is half the width the frame adds around the client area. For example, if
			// SizeFromClientSize gives 816 for an 800-wide form, the padding is 8 on every side.
			var paddingValue = (this.SizeFromClientSize(Size).Width - this.Size.Width) / 2;
			maximizedPadding = new Padding(paddingValue, paddingValue, paddingValue, paddingValue);
			sessionManager = new DesignerSessionManager(this, tabsControl, ribbonTitle, toolBox);
			// The form starts on the design view, with the file panel hidden.
			EnableFilesPanel(false);

			#endregion
			#region Drag and drop init

			this.DragEnter += DesignerForm_DragEnter;
			this.DragDrop += DesignerForm_DragDrop;

			#endregion

			titleBar.ForegroundColor = currentForeColor;
			CaptionHeight = titleBar.Height;
			SysMenuSize = new Size(15, titleBar.Height);
			// The title text takes the current scheme's foreground when the window is active and
			// TitleNotActiveColor when it is not.
			Activated += () =>
			{
				titleBar.ForegroundColor = currentForeColor;
			};
			Deactivated += () =>
			{
				titleBar.ForegroundColor = TitleNotActiveColor;
			};
			
			UpdateMaximizedBounds();
			// Runs last, once every splitter has its initial size.
			SetPanelsMinWidth();
		}

		/// <summary>
		/// Opens the per-user roaming-and-local configuration and forces its section groups to be
		/// read. If that throws, the file is deleted, using the path found before the failure or,
		/// failing that, the Filename of a ConfigurationErrorsException. If no path is known, the
		/// exception is swallowed and nothing is deleted.
		/// </summary>
		private static void FixSettings()
		{
			string settingsPath = null;
			try
			{
				// Fix broken section groups and collections
				var userCongif = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.PerUserRoamingAndLocal);
				settingsPath = userCongif.FilePath;
				userCongif.GetSectionGroup("userSettings");//Trigger reading of SectionGroups and collections
			}
			catch (Exception ex)
			{
				if (string.IsNullOrEmpty(settingsPath))
					settingsPath = (ex as System.Configuration.ConfigurationErrorsException)?.Filename;
				if (!string.IsNullOrEmpty(settingsPath))
				{
					File.Delete(settingsPath);
				}
			}
		}

		/// <summary>
		/// Loads report from file.
		/// </summary>
		/// <param name="fileName">File name.</param>
		public void LoadReport(string fileName)
		{
			// Returns without loading if the user cancels the save-changes prompt.
			if (!filePanel.ConfirmSaveChanges(this))
			{
				return;
			}
			filePanel.TryLoadReport(fileName, true);
		}

		private void FlatViewer_ExportButtonClicked(object sender, EventArgs e)
		{
			// Show ExportForm
			this.Cursor = Cursors.WaitCursor;
			if (_exportForm is null)
			{
				_exportForm = new ExportForm();
			}
			// A new export viewer is built from the viewer's current report on every click, while
			// the form itself is reused.
			_exportForm.Show(this, ExportViewerFactory.CreateExportViewer(flatViewer.ReportViewer), DetermineReportType());

			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Determines the exported report depends on report's type.
		/// </summary>
		/// <returns>ReportType: PageCpl|PageFpl|Dashboard|Section</returns>
		private ExportForm.ReportType DetermineReportTypeByOpenedReport()
		{
			// OpenedReport.None and any unlisted value fall back to PageCpl.
			switch (reportDesigner.ReportViewer.OpenedReport)
			{
				case GrapeCity.Viewer.Common.ViewModel.OpenedReport.Fpl:
					return ExportForm.ReportType.PageFpl;
				case GrapeCity.Viewer.Common.ViewModel.OpenedReport.Dashboard:
					return ExportForm.ReportType.Dashboard;
				case GrapeCity.Viewer.Common.ViewModel.OpenedReport.Section:
					return ExportForm.ReportType.Section;
				case GrapeCity.Viewer.Common.ViewModel.OpenedReport.None:
				default:
					return ExportForm.ReportType.PageCpl; // the least complicated one
			}
		}

		/// <summary>
		/// Determines the exported report depends on report's type.
		/// </summary>
		/// <returns>ReportType: PageCpl|PageFpl|Dashboard|Section</returns>
		
		private ExportForm.ReportType DetermineReportType()
		{
			// During preview, the type comes from what the viewer opened. Otherwise it comes from
			// the design-time report model. For example, a page report whose first section body
			// holds exactly one FixedPage is PageFpl, and a body with two items is PageCpl.
			if (reportDesigner.ActiveTab == DesignerTab.Preview)
			{
				return DetermineReportTypeByOpenedReport();
			}

			if (reportDesigner.Report is SectionReport)
			{
				return ExportForm.ReportType.Section;
			}

			if (!(reportDesigner.Report is PageReport pageReport))
			{
				return DefaultReportType;
			}

			var detailedReport = pageReport.Report;

			if (detailedReport?.ViewerType == GrapeCity.ActiveReports.PageReportModel.ViewerType.Dashboard)
			{
				return ExportForm.ReportType.Dashboard;
			}

			// A page report with no sections or no body is treated as PageCpl.
			if (detailedReport?.ReportSections?.FirstOrDefault()?.Body == null)
			{
				return ExportForm.ReportType.PageCpl;
			}

			var reportItems = detailedReport.ReportSections.FirstOrDefault()?.Body.ReportItems;
			return reportItems?.Count == 1 && reportItems[0] is GrapeCity.ActiveReports.PageReportModel.FixedPage ? ExportForm.ReportType.PageFpl : ExportForm.ReportType.PageCpl;
		}

		private void UpdateToolBoxMinimizedWidth()
		{
			// While the toolbox is maximized its width is controlled by LeftPanelSize, so changes
			// here would fight that sizing.
			if (toolBox.IsMaximized)
				return;

			// The minimum size and the splitter distance both follow the minimized width, pinning
			// the column to exactly that size.
			leftSplitContainer.Panel1MinSize = toolBox.MinimizedWidth;
			leftSplitContainer.SplitterDistance = toolBox.MinimizedWidth;
		}

		/// <summary>
		/// Also updates currentForeColor, so the Activated handler restores the matching title
		/// foreground.
		/// </summary>
		internal void SwitchToSecondaryColor(bool secondary)
		{
			BackColor = secondary ? SecondaryColor : PrimaryColor;
			titleBar.ForegroundColor = secondary ? SecondaryFontColor : PrimaryFontColor;
			currentForeColor = secondary ? SecondaryFontColor : PrimaryFontColor;
		}

		private void CloseRightPanel(object sender, EventArgs e)
		{
			// The assignment both fixes or unfixes the splitter and decides the branch. A hidden
			// tabs control gives a fixed, collapsed column.
			if (rightSplitContainer.IsSplitterFixed = !tabsControl.Visible)
			{
				rightSplitContainer.Panel2MinSize = minMinimizedRightPanelWidth;
				rightSplitContainer.SplitterWidth = 1;
				rightSplitContainer.SplitterDistance = rightSplitContainer.Width;
			}
			else
			{
				rightSplitContainer.Panel2MinSize = minMaximizedRigthPanelWidth;
				rightSplitContainer.SplitterWidth = 4;
				// The tabs column gets PanelWidth. For example, a width of 1200 with a PanelWidth
				// of 268 puts the splitter at 932.
				rightSplitContainer.SplitterDistance = rightSplitContainer.Width - tabsControl.PanelWidth;
			}
		}

		private void LeftPanelSize(bool isMaximized, int distance)
		{
			// When minimizing, the minimum is lowered before the distance shrinks, so the smaller
			// distance is accepted. When maximizing, the distance grows first and the larger
			// minimum is applied after it.
			var minSize = isMaximized ? minMaximizedLeftPanelWidth : minMinimizedLeftPanelWidth;

			if (!isMaximized)
			{
				leftSplitContainer.Panel1MinSize = minSize;
			}
			leftSplitContainer.SplitterDistance = distance;
			leftSplitContainer.IsSplitterFixed = !isMaximized;

			// Update the minimum width of Panel1
			leftSplitContainer.Panel1MinSize = minSize;
		}

		private void DesignerForm_Load(object sender, EventArgs e)
		{
			// The session is restored before a command-line report is loaded.
			sessionManager.RestoreSession();

			string[] args = Environment.GetCommandLineArgs();

			// args[0] is the program path, so only the first real argument is checked.
			if (args.Length > 1)
			{
				if (IsReport(args[1]))
				{
					this.filePanel.TryLoadReport(args[1], true);
				}
			}
		}


		private bool IsReport(string filePath)
		{

			// This check ignores case. DesignerForm_DragEnter compares extensions exactly as
			// written.
			var extensions = new[] {".rpx", ".rdl", ".rdlx", ".rdlx-master"};
			var extension = Path.GetExtension(filePath);
			return extensions.Contains(extension, StringComparer.InvariantCultureIgnoreCase);

		}

		private void DesignerForm_KeyDown(object sender, KeyEventArgs e)
		{
			// This duplicates the Escape branch of CallShortCut for key events that reach KeyDown.
			if (e.KeyCode == Keys.Escape)
			{
				if (filePanel.Visible)
				{
					filePanel.EnablePanel(false);
				}
			}
		}

		private void DesignerForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// This handler is raised from base.OnFormClosing inside the override below, before the
			// save-changes prompt. The session is therefore saved even when the prompt cancels the
			// close.
			sessionManager.SaveSession();
		}

		internal void PerformSaveReport()
		{
			// These three members pass commands straight through to the file panel.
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
			// Uses the working area of the screen the form is on. The bounds start at 0,0 and take
			// the working area's width and height.
			var workingArea = Screen.FromControl(this).WorkingArea;
			var designerMaximizedBounds = new Rectangle(0, 0, workingArea.Width, workingArea.Height);
			MaximizedBounds = designerMaximizedBounds;
		}

		private void RefreshMainScreen()
		{
			ribbonContainer.RefreshRibbon();
		}

		/// <inheritdoc/>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// The FormClosing event fires first, and only then are unsaved changes confirmed.
			base.OnFormClosing(e);
			if (filePanel != null)
			{
				if (!filePanel.ConfirmSaveChanges(this))
				{
					e.Cancel = true;
					return;
				}
			}
		}

		/// <summary>
		/// Collects controls depth-first, but only descends into Panel-derived containers. Children
		/// of other container types are listed but not visited.
		/// </summary>
		private void GetAllControl(Control control, List<Control> list)
		{
			foreach (Control c in control.Controls)
			{
				list.Add(c);
				if(c is Panel)
					GetAllControl(c, list);
			}
		}

		/// <summary>
		/// Sets the specified color for the controls on the design surface.
		/// </summary>
		/// <param name="color">Color</param>
		[Obsolete("The function exists for internal purposes and can be changed/dropped in future version.")]
		public void SetColor(Color color)
		{
			// Each collected control that implements IColorScheme gets the color, and then the
			// title bar and the form are painted directly.
			var controls = new List<Control>();
			GetAllControl(this, controls);

			foreach(Control c in controls)
			{
				if(c is IColorScheme)
				{
					((IColorScheme)c).SetColor(color);
				}
			}

			titleBar.BackColor = color;
			titleBar.BackgroundColor = color;
			BackColor = color;
		}

		#region Form resizing
		internal void Maximize()
		{
			// The bounds are refreshed before maximizing, in case the form moved to another
			// screen.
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
		#endregion

		internal void EnableFilesPanel(bool b)
		{
			// The file view and the design view are mutually exclusive. Showing the file view also
			// switches the title background to SecondaryColor and selects the first recent file.
			designPanel.Visible = !b;
			filePanel.Visible = b;
			recentFilesControl.Visible = b;
			titleBar.BackgroundColor = b ? SecondaryColor : PrimaryColor;
			if (b)
			{
				recentFilesControl.SelectFirst();
			}
		}

		/// <summary>
		/// Sets the minimum width of the left and right panel.
		/// </summary>
		void SetPanelsMinWidth()
		{
			// A minimized window reports collapsed widths, which would produce meaningless
			// minimums.
			if (WindowState == FormWindowState.Minimized)
				return;

			// For example, a left container 1000 wide with a widest toolbox panel of 300 gives the
			// designer column a minimum of 700. With a panel of 950 the minimum floors at 100.
			var widthDiff = leftSplitContainer.Width - ribbonTitle.GetMaxToolBoxPanelWidth();

			leftSplitContainer.Panel2MinSize = Math.Max(minDesignerSize, widthDiff);

			// Keeps the design surface at least minDesignerSize wide next to the current toolbox.
			// For example, a 230-wide toolbox gives 330.
			rightSplitContainer.Panel1MinSize = leftSplitContainer.Panel1.Width + minDesignerSize;
		}

		private void DesignerForm_SizeChanged(object sender, EventArgs e)
		{
			// Padding follows the window state, so SizeChanged also covers maximize and restore
			// done by the system.
			Padding = WindowState == FormWindowState.Maximized ? maximizedPadding : defaultPadding;
			tabsControl.SizeUpdate(Width, Height);
		}

		void PreviewReport()
		{
			Cursor = Cursors.WaitCursor;
			reportDesigner.Focus();
			// The designer switches to preview before its ReportViewer is handed to the flat
			// viewer.
			reportDesigner.ExecuteAction(DesignerAction.EditPreview);
			if (reportDesigner?.ReportViewer != null)
			{

				if (flatViewer?.ReportViewer != null)
				{
					reportDesigner.ReportViewer.AutoBackgroundColor = false;
				}
			}
			flatViewer.ReportViewer = reportDesigner.ReportViewer;
			flatScriptEditor.EnableScripting(false);
			// Also disables scripting and the title buttons while the viewer is shown. The
			// viewer's enabled state depends on ExportViewerFactory being set.
			flatViewer.EnableViewer(ExportViewerFactory != null);
			TitleButtonsVisible = false;
			Cursor = Cursors.Default;
		}

		void PreviewHotKey()
		{
			// F5 does nothing while the file panel is enabled. In the script editor, it previews
			// through the editor, so the back action returns to scripting.
			if (filePanel.IsEnabled) return;
			else if (flatScriptEditor.IsEnabledPanel)
			{
				flatScriptEditor.PreviewReport();
				return;
			}
			toolBox.PreviewAction?.Invoke();
		}

		private void EnableTabs(DesignerTab tab)
		{
			// Only the Script tab needs extra work: it enables the script editor panel.
			switch (tab)
			{
				case DesignerTab.Script:
					flatScriptEditor.EnablePanel(true);
					break;
				default:
					break;
			}
		}

		#region Drag and drop

		private void DesignerForm_DragEnter(object sender, DragEventArgs e)
		{
			// Only the first dropped file decides the effect.
			if (this.Visible && !this.CanFocus) return;
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				FileInfo fileInfo = new FileInfo(((string[])e.Data.GetData(DataFormats.FileDrop))[0]);
				if (fileInfo.Extension == ".rdlx" || fileInfo.Extension == ".rpx"
					|| fileInfo.Extension == ".rdlx-master" || fileInfo.Extension == ".rdl")
				{
					e.Effect = DragDropEffects.Copy;
				}
				else
				{
					e.Effect = DragDropEffects.None;
				}
			}
		}

		private void DesignerForm_DragDrop(object sender, DragEventArgs e)
		{
			string[] file = (string[])e.Data.GetData(DataFormats.FileDrop);
			if (file.Length == 0)
			{
				return;
			}
			// The first file is loaded only after the user settles any unsaved changes.
			if (!filePanel.ConfirmSaveChanges(this))
			{
				return;
			}
			filePanel.TryLoadReport(file[0], true);

		}

		#endregion

		/// <summary>
		/// Works in two stages. First, a visible viewer or script editor handles or closes itself.
		/// Then the key falls through to the file commands. In the viewer, 's' is swallowed, and
		/// any other key that is not listed returns to the designer before the switch below.
		/// </summary>
		private void CallShortCut(Char ch)
		{
			if (flatViewer.Visible)
			{
				if (ch == 's')
					return;
				else if (ch == 'e')
				{
					flatViewer.CallExportReport();
					return;
				}
				else if (ch == 'x')
				{
					flatViewer.CloseViewer();
					return;
				}
				else if (ch == 'p')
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
			else if (flatScriptEditor.Visible)
			{
				// Any key except 'p' closes the script editor before the shared commands run.
				if (ch != 'p')
				{
					flatScriptEditor.CloseScriptEditor();
				}
			}
			if (filePanel == null)
			{
				return;
			}
			switch (ch)
			{
				case 'n':
					// New, open and save first leave the file panel if the designer panel is
					// hidden.
					if (!designerPanel.Visible)
					{
						filePanel.SwitchToDesigner();
					}
					filePanel.CallNewReport();
					break;
				case 'o':
					if (!designerPanel.Visible)
					{
						filePanel.SwitchToDesigner();
					}
					filePanel.CallOpenReport();
					break;
				case 's':
					if (!designerPanel.Visible)
					{
						filePanel.SwitchToDesigner();
					}
					filePanel.CallSaveReport();
					break;
				case 'p':
					PreviewHotKey();
					break;
				case 'g':
					ribbonTitle.ActivateTab(ActiveTab.PropertyGrid);
					tabsControl.EnablePropertyGrid(true);
					reportDesigner.PropertyGrid.Focus();
					break;
				case 'x':
					if (filePanel.Visible)
					{
						filePanel.EnablePanel(false);
					}
					break;
				default:
					break;
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Each matched key returns true, so it does not reach child controls. Anything else
			// goes to the base class.
			if (keyData == (Keys.Control | Keys.N))
			{
				CallShortCut('n');
			}
			else if (keyData == (Keys.Control | Keys.O))
			{
				CallShortCut('o');
			}
			else if (keyData == (Keys.Control | Keys.S))
			{
				CallShortCut('s');
			}
			else if (keyData == (Keys.Control | Keys.E))
			{
				CallShortCut('e');
			}
			else if (keyData == (Keys.Escape))
			{
				CallShortCut('x');
			}
			else if (keyData == (Keys.F5))
			{
				CallShortCut('p');
			}
			else if (keyData == (Keys.LButton | Keys.MButton | Keys.Back | Keys.Alt))
			{
				CallShortCut('g');
			}
			else if(keyData == (Keys.Control | Keys.Z) && flatScriptEditor.Visible)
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
			else if(keyData == (Keys.Control|Keys.C) && !flatScriptEditor.ContainsFocus && !tabsControl.ContainsFocus)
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
			else return base.ProcessCmdKey(ref msg, keyData);
			return true;
		}
		#region Form initialization
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Components are released only on explicit disposal, not from the finalizer path.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		private IContainer components;
		/// <summary>
		/// Holds the viewer, the script editor, the design panel, the recent-files list and the
		/// title bar. The file panel sits beside it, directly on the form.
		/// </summary>
		private PassThroughPanel mainPanel;
		private FlatTabsControl tabsControl;
		private TitleBar titleBar;
		private GrapeCity.ActiveReports.Design.Advanced.Controls.StatusBar statusBar;
		private FilePanel filePanel;
		private Panel designerPanel;
		private FlatDesigner reportDesigner;
		private GrapeCity.ActiveReports.Viewer.Win.FlatViewer flatViewer;
		private Panel ribbonPanel;
		private FlatRibbonContainer ribbonContainer;
		private FlatRibbonTitle ribbonTitle;
		private FlatToolBox toolBox;
		private PassThroughPanel designPanel;
		/// <summary>
		/// Toolbox on the left and the designer panel on the right. This container itself fills
		/// Panel1 of rightSplitContainer.
		/// </summary>
		private SplitContainer leftSplitContainer;
		/// <summary>
		/// Panel2 holds the property tabs control.
		/// </summary>
		private SplitContainer rightSplitContainer;
		private RecentFilesControl recentFilesControl;
		private GrapeCity.ActiveReports.Design.Controls.FlatScriptEditor flatScriptEditor;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesignerForm));
			this.mainPanel = new PassThroughPanel();
			this.flatViewer = new GrapeCity.ActiveReports.Viewer.Win.FlatViewer();
			this.flatScriptEditor = new GrapeCity.ActiveReports.Design.Controls.FlatScriptEditor();
			this.designPanel = new PassThroughPanel();
			this.rightSplitContainer = new System.Windows.Forms.SplitContainer();
			this.leftSplitContainer = new System.Windows.Forms.SplitContainer();
			this.toolBox = new GrapeCity.ActiveReports.Design.Advanced.Controls.FlatToolBox();
			this.designerPanel = new System.Windows.Forms.Panel();
			this.reportDesigner = new FlatDesigner();
			this.ribbonPanel = new System.Windows.Forms.Panel();
			this.ribbonContainer = new GrapeCity.ActiveReports.Design.Advanced.Controls.FlatRibbonContainer();
			this.tabsControl = new GrapeCity.ActiveReports.Design.Advanced.Controls.FlatTabsControl();
			this.statusBar = new GrapeCity.ActiveReports.Design.Advanced.Controls.StatusBar();
			this.ribbonTitle = new GrapeCity.ActiveReports.Design.Advanced.Controls.FlatRibbonTitle();
			this.recentFilesControl = new GrapeCity.ActiveReports.Design.Advanced.Controls.RecentFilesControl();
			this.titleBar = new GrapeCity.ActiveReports.Design.Advanced.Controls.TitleBar();
			this.filePanel = new GrapeCity.ActiveReports.Design.Advanced.Controls.FilePanel();
			this.mainPanel.SuspendLayout();
			this.designPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.rightSplitContainer)).BeginInit();
			this.rightSplitContainer.Panel1.SuspendLayout();
			this.rightSplitContainer.Panel2.SuspendLayout();
			this.rightSplitContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.leftSplitContainer)).BeginInit();
			this.leftSplitContainer.Panel1.SuspendLayout();
			this.leftSplitContainer.Panel2.SuspendLayout();
			this.leftSplitContainer.SuspendLayout();
			this.designerPanel.SuspendLayout();
			this.ribbonPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainPanel
			// 
			this.mainPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			this.mainPanel.Controls.Add(this.flatViewer);
			this.mainPanel.Controls.Add(this.flatScriptEditor);
			this.mainPanel.Controls.Add(this.designPanel);
			this.mainPanel.Controls.Add(this.recentFilesControl);
			this.mainPanel.Controls.Add(this.titleBar);
			resources.ApplyResources(this.mainPanel, "mainPanel");
			this.mainPanel.Name = "mainPanel";
			// 
			// flatViewer
			// 
			resources.ApplyResources(this.flatViewer, "flatViewer");
			this.flatViewer.Name = "flatViewer";
			this.flatViewer.ReportViewer = null;
			// 
			// flatScriptEditor
			// 
			resources.ApplyResources(this.flatScriptEditor, "flatScriptEditor");
			this.flatScriptEditor.Name = "flatScriptEditor";
			this.flatScriptEditor.ReportDesigner = null;
			// 
			// designPanel
			// 
			this.designPanel.Controls.Add(this.rightSplitContainer);
			this.designPanel.Controls.Add(this.statusBar);
			this.designPanel.Controls.Add(this.ribbonTitle);
			resources.ApplyResources(this.designPanel, "designPanel");
			this.designPanel.Name = "designPanel";
			// 
			// rightSplitContainer
			// 
			this.rightSplitContainer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
			resources.ApplyResources(this.rightSplitContainer, "rightSplitContainer");
			this.rightSplitContainer.Name = "rightSplitContainer";
			// 
			// rightSplitContainer.Panel1
			// 
			this.rightSplitContainer.Panel1.Controls.Add(this.leftSplitContainer);
			// 
			// rightSplitContainer.Panel2
			// 
			this.rightSplitContainer.Panel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			this.rightSplitContainer.Panel2.Controls.Add(this.tabsControl);
			resources.ApplyResources(this.rightSplitContainer.Panel2, "rightSplitContainer.Panel2");
			// 
			// leftSplitContainer
			// 
			this.leftSplitContainer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
			resources.ApplyResources(this.leftSplitContainer, "leftSplitContainer");
			this.leftSplitContainer.Name = "leftSplitContainer";
			// 
			// leftSplitContainer.Panel1
			// 
			this.leftSplitContainer.Panel1.Controls.Add(this.toolBox);
			// 
			// leftSplitContainer.Panel2
			// 
			this.leftSplitContainer.Panel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			this.leftSplitContainer.Panel2.Controls.Add(this.designerPanel);
			resources.ApplyResources(this.leftSplitContainer.Panel2, "leftSplitContainer.Panel2");
			// 
			// toolBox
			// 
			resources.ApplyResources(this.toolBox, "toolBox");
			this.toolBox.BackColor = System.Drawing.Color.Silver;
			this.toolBox.IsMaximized = false;
			this.toolBox.Name = "toolBox";
			this.toolBox.ReportDesigner = null;
			// 
			// designerPanel
			// 
			this.designerPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
			this.designerPanel.Controls.Add(this.reportDesigner);
			this.designerPanel.Controls.Add(this.ribbonPanel);
			resources.ApplyResources(this.designerPanel, "designerPanel");
			this.designerPanel.Name = "designerPanel";
			// 
			// reportDesigner
			// 
			this.reportDesigner.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			resources.ApplyResources(this.reportDesigner, "reportDesigner");
			this.reportDesigner.IsDirty = false;
			this.reportDesigner.LockControls = false;
			this.reportDesigner.Name = "reportDesigner";
			this.reportDesigner.PromptUser = false;
			this.reportDesigner.PropertyGrid = null;
			this.reportDesigner.ReportTabsPanelVisible = true;
			this.reportDesigner.ReportTabsVisible = true;
			this.reportDesigner.ShowDataSourceIcon = true;
			this.reportDesigner.Toolbox = null;
			this.reportDesigner.ToolBoxItem = null;
			// 
			// ribbonPanel
			// 
			this.ribbonPanel.Controls.Add(this.ribbonContainer);
			resources.ApplyResources(this.ribbonPanel, "ribbonPanel");
			this.ribbonPanel.Name = "ribbonPanel";
			// 
			// ribbonContainer
			// 
			resources.ApplyResources(this.ribbonContainer, "ribbonContainer");
			this.ribbonContainer.FilePane = null;
			this.ribbonContainer.Name = "ribbonContainer";
			this.ribbonContainer.ReportDesigner = null;
			// 
			// tabsControl
			// 
			this.tabsControl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
			resources.ApplyResources(this.tabsControl, "tabsControl");
			this.tabsControl.Name = "tabsControl";
			this.tabsControl.PanelWidth = 268;
			this.tabsControl.ReportDesigner = null;
			// 
			// statusBar
			// 
			resources.ApplyResources(this.statusBar, "statusBar");
			this.statusBar.Name = "statusBar";
			this.statusBar.ReportDesigner = null;
			// 
			// ribbonTitle
			// 
			resources.ApplyResources(this.ribbonTitle, "ribbonTitle");
			this.ribbonTitle.FilePane = null;
			this.ribbonTitle.MenuLabelText = "Toolbox";
			this.ribbonTitle.Name = "ribbonTitle";
			this.ribbonTitle.RibbonContainer = null;
			this.ribbonTitle.ScriptEditor = null;
			this.ribbonTitle.ToolBox = null;
			// 
			// recentFilesControl
			// 
			this.recentFilesControl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
			resources.ApplyResources(this.recentFilesControl, "recentFilesControl");
			this.recentFilesControl.FilePane = null;
			this.recentFilesControl.Name = "recentFilesControl";
			// 
			// titleBar
			// 
			this.titleBar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(166)))), ((int)(((byte)(154)))));
			this.titleBar.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(166)))), ((int)(((byte)(154)))));
			resources.ApplyResources(this.titleBar, "titleBar");
			this.titleBar.Name = "titleBar";
			this.titleBar.ReportDesigner = null;
			// 
			// filePanel
			// 
			resources.ApplyResources(this.filePanel, "filePanel");
			this.filePanel.Name = "filePanel";
			this.filePanel.ReportDesigner = null;
			// 
			// DesignerForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AllowDrop = true;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(166)))), ((int)(((byte)(154)))));
			this.Controls.Add(this.mainPanel);
			this.Controls.Add(this.filePanel);
			this.Name = "DesignerForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DesignerForm_FormClosing);
			this.Load += new System.EventHandler(this.DesignerForm_Load);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DesignerForm_KeyDown);
			this.mainPanel.ResumeLayout(false);
			this.designPanel.ResumeLayout(false);
			this.rightSplitContainer.Panel1.ResumeLayout(false);
			this.rightSplitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.rightSplitContainer)).EndInit();
			this.rightSplitContainer.ResumeLayout(false);
			this.leftSplitContainer.Panel1.ResumeLayout(false);
			this.leftSplitContainer.Panel1.PerformLayout();
			this.leftSplitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.leftSplitContainer)).EndInit();
			this.leftSplitContainer.ResumeLayout(false);
			this.designerPanel.ResumeLayout(false);
			this.ribbonPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
