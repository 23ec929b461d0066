/*
 * Builds and runs the main window of a report designer: InitializeComponent creates the control
 * tree, and the constructor then links the designer, toolbox, ribbon, property tabs, file panel,
 * viewer and script editor so that each can reach the others. The form switches between three
 * views: the design area with its two split containers, the file panel with recent files, and the
 * preview viewer or script editor laid over the design area. Hotkeys go through ProcessCmdKey into
 * CallShortCut, which first leaves any open viewer or script editor and then runs the file or
 * preview action. Session state is restored on Load and saved on closing through a
 * SessionStateManager built at the end of the constructor. Splitter minimum widths are
 * recalculated whenever a splitter, the right container or the ribbon title changes.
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
using GrapeCity.ActiveReports.Advanced.Win.Controls;
using GrapeCity.ActiveReports.Advanced.Win.Forms;
using GrapeCity.ActiveReports.Advanced.Win.Internal;
using GrapeCity.ActiveReports.Design.Advanced.Controls;
using static GrapeCity.ActiveReports.Resources;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Internal.Export;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Design.Advanced
{
    using RecentFilesControl = GrapeCity.ActiveReports.Advanced.Win.Controls.RecentFilesControl;
    using FlatTabsControl = GrapeCity.ActiveReports.Advanced.Win.Controls.FlatTabsControl;
    using Color = System.Drawing.Color;
    /// <summary>
    /// Represents a main form of the report designer.
    /// </summary>
    /// <remarks>Use an instance of the designer form to control a designer form from C# code.</remarks>
    public class DesignerForm : ShadowedForm, IColorScheme
    {
        #region Constants
        /// <summary>
        /// Smallest width, in pixels, that SetPanelsMinWidth leaves for the designer area between
        /// the toolbox and the property tabs.
        /// </summary>
        private const int minDesignerSize = 100;
        /// <summary>
        /// Fallback export type used by both DetermineReportType methods when no more specific case
        /// matches.
        /// </summary>
        private const ExportForm.ReportType DefaultReportType = ExportForm.ReportType.PageReport;
        #endregion //Constants

        #region Fields 

        /// <summary>
        /// Padding applied while maximized, one frame thickness per side; computed once in the
        /// constructor.
        /// </summary>
        private Padding maximizedPadding;

        /// <summary>
        /// Created at the end of the constructor, after the controls it receives have been linked.
        /// </summary>
        private readonly SessionStateManager sessionManager;
        private string designerTitle;
        /// <summary>
        /// Created on the first export click and reused for every later export.
        /// </summary>
        private ExportForm _exportForm = null;

        private IContainer components;
        private DesignHostPanel mainPanel;
        private FlatTabsControl tabsControl;
        private TitleBarControl titleBar;
        private StatusBarControl statusBar;
        private FilePanelControl filePanel;
        private Panel designerPanel;
        private FlatDesigner reportDesigner;
        private FlatViewer flatViewer;
        private Panel ribbonPanel;
        private FlatRibbonContainerControl ribbonContainer;
        private FlatRibbonTitleControl ribbonTitle;
        private FlatToolBoxControl toolBox;
        private DesignHostPanel designPanel;
        private SplitContainer leftSplitContainer;
        private SplitContainer rightSplitContainer;
        private RecentFilesControl recentFilesControl;
        private FlatScriptEditorControl flatScriptEditor;
        #endregion


        #region Winapi
        /// <summary>
        /// Function GetDCEx.
        /// </summary>
        /// <param name="hWnd">IntPtr hWnd.</param>
        /// <param name="hRgn">IntPtr hRgn.</param>
        /// <param name="flags">int flags.</param>
        /// <returns>The IntPtr.</returns>
        [DllImport("User32.dll")]
        public static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hRgn, int flags);

        /// <summary>
        /// Releases the device context that OnPaint obtains with GetDCEx; every GetDCEx call must
        /// be paired with this.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
        #endregion

        #region Properties

        /// <summary>
        /// Gets an instance of the form saved in the static variable.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal static DesignerForm Instance
        {
            // Set by the constructor, so it holds the most recently constructed form.
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a string used as a title for the designer form.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string DesignerTitle
        {
            get => designerTitle;
            set
            {
                designerTitle = value;
                // The file panel shows the report name alongside this title, so it is refreshed on
                // every assignment.
                filePanel.UpdateReportName();
            }
        }

        /// <summary>
        /// Gets or sets the storage to be used to store the Designer state between sessions.
        /// </summary>
        /// <remarks>
        /// By default, the Designer uses the default storage and thus tab states should be handled in the code.
        /// To change this behavior, one should use a custom storage. 
        /// To do this, one should create a class that implements the ISessionSettingsStorage interface, 
        /// instantiate it, and assign to the SessionSettingsStorage property of Designer.
        /// </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ISessionSettingsStorage SessionSettingsStorage
        {
            // Reads and writes go straight to the session manager, which exists once construction
            // has finished.
            get => sessionManager.Storage;
            set => sessionManager.Storage = value;
        }

        /// <summary>
        /// Provides instance of the export viewer to the designer. 
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public IExportViewerFactory ExportViewerFactory { get; set; }

        internal SessionStateManager SessionManager => sessionManager;

        /// <summary>
        /// Sets the visibility of title buttons.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal bool TitleButtonsVisible { set => titleBar.EnableQat(value); }

        internal Button SaveButton => titleBar.SaveButton;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal string TitleLabel { set { titleBar.Text = value; Text = value; } }
        /// <summary>
        /// Attached to ribbonPanel.Paint. It draws a one-pixel separator in SeparatorColor along
        /// the bottom edge of the ribbon container, starting 4 pixels in from the left. Drawing
        /// goes through a device context obtained for the whole form window, not through
        /// e.Graphics.
        /// </summary>
        private void OnPaint(object sender, PaintEventArgs e)
        {
            // The viewer, script editor and recent files list cover the design area, so no
            // separator is drawn while any of them is shown.
            if (flatViewer.Visible || flatScriptEditor.Visible || recentFilesControl.Visible)
                return;

            var graphicsHWND = Handle;

            var graphicsHRGN = IntPtr.Zero;
            var dwFlags = DeviceContextValues.Window | DeviceContextValues.Cache
                | DeviceContextValues.LockWindowUpdate;
            var hdc = GetDCEx(graphicsHWND, graphicsHRGN, (int)dwFlags);
            try
            {
                using Graphics g = Graphics.FromHdc(hdc);
                using Pen pen = new Pen(SeparatorColor, 1);
                // Converts the ribbon panel's position to screen coordinates and then into the
                // form's client coordinates, so the line is placed relative to the form rather
                // than the panel.
                Point titlePoint = ribbonPanel.FindForm().PointToClient(ribbonPanel.PointToScreen(ribbonPanel.Location));
                var titleRect = new Rectangle(titlePoint, ribbonContainer.Size);
                g.DrawLine(pen, titleRect.Left + 4, titleRect.Bottom, titleRect.Right, titleRect.Bottom);
            }
            finally
            {
                // Runs even if drawing throws, so the device context is always released.
                ReleaseDC(graphicsHWND, hdc);
            }
        }
        #endregion //Properties

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerForm"/> class.
        /// </summary>
        public DesignerForm()
        {
            var ver = typeof(DesignerForm).Assembly.GetName().Version;
            // The resource string is a format with two placeholders, filled with the assembly's
            // major and minor version numbers; for example, version 3.1 passes 3 and 1.
            designerTitle = string.Format(GrapeCity.ActiveReports.Advanced.Win.Resources.AdvancedResources.DesignerFormTitle.ToString(), ver.Major, ver.Minor);

            // Runs before the controls are built, so a user.config that cannot be parsed is
            // removed before anything else in the constructor runs.
            FixSettings();

            Instance = this;

            InitializeComponent();

            // Scales the minimum size set from resources to the current DPI, after
            // InitializeComponent has applied it.
            MinimumSize = DpiScaling.ScaleToCurrentDpi(MinimumSize);

            titleBar.HideLibraryTab = ribbonTitle.HideLibraryTab;
            titleBar.ShowLibraryTab = ribbonTitle.ShowLibraryTab;

            // Field initializers run before the constructor body, so PrimaryColor and the other
            // color fields already hold their values here.
            SetColor(PrimaryColor);
            FrameColor = PrimaryColor;
            SetStyle(ControlStyles.ResizeRedraw, true);

            reportDesigner.Toolbox = toolBox.ToolboxService;

            ribbonTitle.SetTabsControl(tabsControl);
            ribbonTitle.FilePane = filePanel;

            // The toolbox preview installs a back action that cancels the designer's preview and
            // shows the title buttons again, then opens the preview.
            toolBox.PreviewAction += () =>
            {
                flatViewer.BackButtonAction = () =>
                {
                    reportDesigner.ExecuteAction(DesignerAction.Cancel);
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
            filePanel.CloseAction += () => Close();
            // A change of report type swaps the toolbox's set of tools to match.
            filePanel.ReportTypeChanged += reportType =>
            {
                toolBox.SetToolPanel(reportType);
            };

            recentFilesControl.FilePane = filePanel;

            flatViewer.ExportButtonClicked += FlatViewer_ExportButtonClicked;

            tabsControl.ReportDesigner = reportDesigner;
            reportDesigner.PropertyGrid = tabsControl.PropertyGrid;
            reportDesigner.PropertyGridShow += () => ribbonTitle.ShowPropertyGrid();
            SizeChanged += DesignerForm_SizeChanged;
            reportDesigner.PropertyGrid.ToolbarVisible = false;
            titleBar.MainForm = this;
            statusBar.MainForm = this;
            statusBar.ReportDesigner = reportDesigner;
            reportDesigner.ReportTabsPanelVisible = false; //hide report tabs 
            // Only the Script tab has an effect here; EnableTabs ignores the other tabs.
            reportDesigner.DeignerTabChanged += tab => EnableTabs(tab);
            ribbonPanel.Paint += new PaintEventHandler(OnPaint);
            flatScriptEditor.ReportDesigner = reportDesigner;
            // While scripting is enabled the title bar's quick-access buttons are disabled; when
            // it is disabled again the ribbon is refreshed.
            flatScriptEditor.EnableChanged += enable =>
            {
                titleBar.EnableQat(!enable);

                if (!enable)
                    RefreshMainScreen();
            };
            // A preview started from the script editor returns to scripting when the viewer's back
            // button is used, not to the designer.
            flatScriptEditor.SetPreviewAction(() =>
            {
                flatViewer.BackButtonAction = () => flatScriptEditor.EnableScripting(true);
                PreviewReport();
            });
            tabsControl.VisibleChanged += CloseRightPanel;
            toolBox.MaximizedAction += LeftPanelSize;
            toolBox.ToolsPanelSizeChanged += UpdateToolBoxMinimizedWidth;
            // A right panel minimum of 1 pixel lets the property tabs collapse completely while
            // they are hidden.
            rightSplitContainer.Panel2MinSize = minMinimizedRightPanelWidth;
            // Accessible name is needed to correct identification of the controls.
            rightSplitContainer.Panel1.AccessibleName = "rightSplitContainerPanel1";
            rightSplitContainer.Panel2.AccessibleName = "rightSplitContainerPanel2";
            leftSplitContainer.Panel1MinSize = toolBox.MinimizedWidth;
            leftSplitContainer.Panel1.AccessibleName = "leftSplitContainerPanel1";
            leftSplitContainer.Panel2.AccessibleName = "leftSplitContainerPanel2";
            //Восстанавливает размер панели reportDesigner
            rightSplitContainer.SplitterWidth = 1;
            // Moving the splitter to the full width collapses the property tabs panel;
            // CloseRightPanel opens it when the tabs become visible.
            rightSplitContainer.SplitterDistance = rightSplitContainer.Width;
            leftSplitContainer.SplitterDistance = toolBox.MinimizedWidth;
            //Фиксирует размер tabsControl
            rightSplitContainer.IsSplitterFixed = true;
            leftSplitContainer.IsSplitterFixed = true;
            // Fixing the outer panels means that resizing the form changes only the designer area,
            // not the toolbox or the property tabs.
            leftSplitContainer.FixedPanel = FixedPanel.Panel1;
            rightSplitContainer.FixedPanel = FixedPanel.Panel2;
            // Any change to a splitter, the right container size or the ribbon title can change
            // the space available, so the minimum widths are recalculated.
            leftSplitContainer.SplitterMoved += (_, __) => SetPanelsMinWidth();
            rightSplitContainer.SplitterMoved += (_, __) => SetPanelsMinWidth();
            rightSplitContainer.SizeChanged += (_, __) => SetPanelsMinWidth();
            ribbonTitle.TitleChanged += (_, __) => SetPanelsMinWidth();
            // SizeFromClientSize adds the frame to the given size; half of the difference is one
            // side's frame thickness. For example, if the frame adds 16 pixels of width, each side
            // of the padding gets 8.
            var deltaWidth = (SizeFromClientSize(Size).Width - Size.Width) / 2;
            maximizedPadding = new Padding(deltaWidth, deltaWidth, deltaWidth, deltaWidth);
            // Built last, because it reads the tabs control, ribbon title and toolbox, which are
            // only fully linked at this point.
            sessionManager = new SessionStateManager(this, tabsControl, ribbonTitle, toolBox);
            // The form always starts in the design view, with the file panel and recent files
            // hidden.
            EnableFilesPanel(false);
            DragEnter += DesignerForm_DragEnter;
            DragDrop += DesignerForm_DragDrop;

            titleBar.ForegroundColor = currentForeColor;
            // The caption height and system menu size come from the custom title bar's height.
            CaptionHeight = titleBar.Height;
            SysMenuSize = new Size(15, titleBar.Height);
            // The active title color comes from currentForeColor, which SwitchToSecondaryColor
            // updates, so reactivation restores whichever scheme is current.
            Activated += () => titleBar.ForegroundColor = currentForeColor;
            Deactivated += () => titleBar.ForegroundColor = TitleNotActiveColor;

            UpdateMaximizedBounds();
            SetPanelsMinWidth();
        }

        /// <summary>
        /// Opening the per-user configuration and reading its userSettings group forces the file to
        /// be parsed. If that throws after the file path is known, the file is deleted. If opening
        /// itself fails, the path is still empty and nothing is deleted.
        /// </summary>
        private static void FixSettings()
        {
            //If there are some loading problems caused by user.config, it should be deleted.
            //We can't save the state, if settings'll be broken.
            var settingsPath = string.Empty;
            try
            {
                var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
                settingsPath = configuration.FilePath;
                configuration.GetSectionGroup("userSettings");
            }
            catch (Exception)
            {
                if (!string.IsNullOrEmpty(settingsPath))
                    File.Delete(settingsPath);
            }
        }

        /// <summary>
        /// Method to load the report.
        /// </summary>
        /// <param name="fileName">Path to report to load.</param>
        public void LoadReport(string fileName)
        {
            // ConfirmSaveChanges returning false means the user kept the current report, so
            // nothing is loaded.
            if (!filePanel.ConfirmSaveChanges(this))
                return;
            filePanel.TryLoadReport(fileName, true);
        }

        private void FlatViewer_ExportButtonClicked(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            if (_exportForm == null)
            {
                _exportForm = new ExportForm();
            }
            // The export viewer is built from the preview's report viewer each time, so an export
            // always uses the current preview.
            _exportForm.Show(this, ExportViewerFactory.CreateExportViewer(flatViewer.ReportViewer), DetermineReportType());
            Cursor = Cursors.Default;
        }

        private ExportForm.ReportType DetermineReportTypeByOpenedReport()
        {
            // Used only while the Preview tab is active, when the viewer knows which kind of
            // report it has opened.
            switch (reportDesigner.ReportViewer.OpenedReport)
            {
                case OpenedReport.RdlReport:
                    return ExportForm.ReportType.RdlReport;
                case OpenedReport.FixedPage:
                    return ExportForm.ReportType.FixedPageType;
                case OpenedReport.RplReport:
                    return ExportForm.ReportType.RplReport;
                default:
                    return DefaultReportType;
            }
        }

        /// <summary>
        /// Cases are checked in order. In preview the viewer's opened report decides. A section
        /// report maps to RplReport, and anything that is not a page report gets the default. A
        /// multi-page viewer page report maps to RdlReport. Otherwise, a first section whose body
        /// holds exactly one item that is a fixed page maps to FixedPageType, and every other
        /// layout gets the default.
        /// </summary>
        private ExportForm.ReportType DetermineReportType()
        {
            if (reportDesigner.ActiveTab == DesignerTab.Preview) return DetermineReportTypeByOpenedReport();
            if (reportDesigner.Report is SectionReport) return ExportForm.ReportType.RplReport;
            if (!(reportDesigner.Report is PageReport pageReport)) return DefaultReportType;
            var pageReportModel = pageReport.Report;
            if (pageReportModel?.ViewerType == PageReportModel.ViewerType.MultiPageViewer) return ExportForm.ReportType.RdlReport;
            var reportBody = pageReportModel?.ReportSections?.FirstOrDefault()?.Body;
            if (reportBody == null) return DefaultReportType;
            var items = pageReportModel?.ReportSections?.FirstOrDefault()?.Body.ReportItems;
            if (items == null || items.Count != 1)
                return DefaultReportType;
            return items[0] is PageReportModel.FixedPage ? ExportForm.ReportType.FixedPageType : DefaultReportType;
        }

        /// <summary>
        /// Updates the width of toolBox for minimized state.
        /// </summary>
        private void UpdateToolBoxMinimizedWidth()
        {
            // While the toolbox is maximized its width is controlled by LeftPanelSize, so only the
            // minimized width is tracked here.
            if (toolBox.IsMaximized)
                return;
            leftSplitContainer.Panel1MinSize = toolBox.MinimizedWidth;
            leftSplitContainer.SplitterDistance = toolBox.MinimizedWidth;
        }

        internal void SwitchToSecondaryColor(bool isSecondary)
        {
            BackColor = isSecondary ? SecondaryColor : PrimaryColor;
            titleBar.ForegroundColor = isSecondary ? SecondaryFontColor : PrimaryFontColor;
            // currentForeColor is stored as well, because the Activated handler reads it to
            // restore the title color.
            currentForeColor = isSecondary ? SecondaryFontColor : PrimaryFontColor;
        }

        private void CloseRightPanel(object sender, EventArgs e)
        {
            // The assignment fixes the splitter when the tabs are hidden and frees it when they
            // are shown, and its value picks the branch.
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
                // Leaves exactly the tabs panel width on the right; with a container 1200 pixels
                // wide and the PanelWidth of 268 set in InitializeComponent, the splitter sits at
                // 932.
                rightSplitContainer.SplitterDistance = rightSplitContainer.Width - tabsControl.PanelWidth;
            }
        }

        /// <summary>
        /// Minimum widths used by LeftPanelSize and CloseRightPanel for the toolbox and property
        /// tab panels in their open and collapsed states.
        /// </summary>
        private int minMaximizedLeftPanelWidth = 230;
        private int minMinimizedLeftPanelWidth = 50;
        private int minMaximizedRigthPanelWidth = 200;
        private int minMinimizedRightPanelWidth = 1;
        /// <summary>
        /// Order matters when collapsing: the minimum is lowered before the splitter moves, so the
        /// smaller width does not fall below the old open-state minimum. When opening, the splitter
        /// moves first and the larger minimum is applied afterwards. The splitter stays fixed while
        /// the toolbox is collapsed.
        /// </summary>
        private void LeftPanelSize(bool isPanelActivated, int width)
        {
            var minWidth = isPanelActivated ? minMaximizedLeftPanelWidth : minMinimizedLeftPanelWidth;
            if (!isPanelActivated)
            {
                leftSplitContainer.Panel1MinSize = minWidth;
            }
            leftSplitContainer.SplitterDistance = width;
            leftSplitContainer.IsSplitterFixed = !isPanelActivated;
            leftSplitContainer.Panel1MinSize = minWidth;
        }

        private void DesignerForm_Load(object sender, EventArgs e)
        {
            // The previous session is restored before any report is loaded from the command line.
            sessionManager.RestoreSession();
            string[] args = Environment.GetCommandLineArgs();

            // Element 0 is the program itself, so only the first real argument is examined, and it
            // is loaded only if IsReport accepts its extension.
            if (args.Length > 1)
            {
                if (IsReport(args[1]))
                    filePanel.TryLoadReport(args[1], true);
            }
        }

        private bool IsReport(string fileName)
        {
            // The extension comparison ignores case, so ".RDLX" is accepted as well.
            var validExtensions = new[] { ".rpx", ".rdl", ".rdlx", ".rdlx-master" };
            string ext = Path.GetExtension(fileName);
            return validExtensions.Contains(ext, StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Escape closes the file panel if it is visible.
        /// </summary>
        private void DesignerForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                if (filePanel.Visible)
                    filePanel.EnablePanel(false);
            }
        }

        private void DesignerForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Raised by base.OnFormClosing before the save confirmation, so the session is saved
            // even when the user then cancels the close.
            sessionManager.SaveSession();
        }

        /// <summary>
        /// Fires save action.
        /// </summary>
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

        /// <summary>
        /// Uses the working area of the screen the form is currently on, so it is recalculated
        /// before every maximize in case the form has moved.
        /// </summary>
        private void UpdateMaximizedBounds()
        {
            var workingArea = Screen.FromControl(this).WorkingArea;
            //Устанавливает размер окна, как при WindowState = Maximize.
            Rectangle maximizedBounds = new Rectangle(
                0, 
                0,
                workingArea.Width,
                workingArea.Height);
            MaximizedBounds = maximizedBounds;
        }

        private void RefreshMainScreen()
        {
            ribbonContainer.RefreshRibbon();
        }

        /// <summary>
        /// Confirm for save the report if the report is about to be closed.
        /// We can open another report, or create a new report or close the designer form.
        /// </summary>
        /// <param name="e">FormClosingEventArgs e.</param>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The base call raises FormClosing first; a false result from ConfirmSaveChanges then
            // sets Cancel and the form stays open.
            base.OnFormClosing(e);
            if (filePanel != null)
            {
                if (!filePanel.ConfirmSaveChanges(this))
                    e.Cancel = true;
            }
        }

        /// <summary>Method GetAllControl.</summary>
        /// <param name="c">Control.</param>
        /// <param name="list">List(Control).</param>
        private void GetAllControl(Control c, List<Control> list)
        {
            foreach (Control control in c.Controls)
            {
                list.Add(control);

                if (control is Panel)
                    GetAllControl(control, list);
            }
        }

        /// <summary>
        /// Sets the color, so you can change the colors easily in one place.
        /// </summary>
        /// <param name="color">Color.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("The function exists for internal purposes and can be changed/dropped in future version.")]
        public void SetColor(Color color)
        {
            List<Control> list = new List<Control>();
            GetAllControl(this, list);

            // Only controls that implement IColorScheme are recolored; the title bar and the form
            // itself are set directly below.
            foreach (Control c in list)
            {
                if (c is IColorScheme scheme)
                    scheme.SetColor(color);
            }

            titleBar.BackColor = color;
            titleBar.BackgroundColor = color;

            BackColor = color;
        }
        internal void Maximize()
        {
            UpdateMaximizedBounds();
            WindowState = FormWindowState.Maximized;
            // Padding of one frame thickness per side, set together with the maximized state;
            // DesignerForm_SizeChanged sets the same value.
            Padding = maximizedPadding;
        }
        internal void Minimize()
        {
            WindowState = FormWindowState.Minimized;
        }
        internal void Restore()
        {
            WindowState = FormWindowState.Normal;
            // Returns to the one-pixel border used in the normal state.
            Padding = defaultPadding;
        }
        internal void EnableFilesPanel(bool isEnable)
        {
            // The design panel and the file panel are never shown together; the title bar switches
            // to the light color while files are shown.
            designPanel.Visible = !isEnable;
            filePanel.Visible = isEnable;
            recentFilesControl.Visible = isEnable;
            
            titleBar.BackgroundColor = isEnable ? SecondaryColor : PrimaryColor;

            // Selects the first recent file so the list can be used from the keyboard at once.
            if (isEnable)
                recentFilesControl.SelectFirst();
        }
        #region Colors
        /// <summary>
        /// Colors of the main scheme; SwitchToSecondaryColor and EnableFilesPanel toggle between
        /// the primary and secondary pairs.
        /// </summary>
        internal readonly Color PrimaryColor = Color.FromArgb(51, 102, 153);
        internal readonly Color SecondaryColor = Color.FromArgb(241, 241, 241);
        internal readonly Color PrimaryFontColor = Color.WhiteSmoke;
        internal readonly Color SecondaryFontColor = Color.FromArgb(60, 60, 60);
        internal readonly Color SeparatorColor = Color.FromArgb(224, 224, 224);
        internal readonly Color TitleNotActiveColor = Color.FromArgb(177, 177, 177);

        /// <summary>
        /// Current title bar text color, changed by SwitchToSecondaryColor and read whenever the
        /// form is activated.
        /// </summary>
        internal Color currentForeColor = Color.WhiteSmoke;
        #endregion
        #region Padding
        /// <summary>
        /// Border padding used outside the maximized state.
        /// </summary>
        private Padding defaultPadding = new Padding(1, 1, 1, 1);
        #endregion

        private void SetPanelsMinWidth()
        {
            // Skipped while minimized so the minimums are not computed from the minimized window's
            // sizes.
            if (WindowState == FormWindowState.Minimized)
                return;
            // The designer side must keep at least the container width minus the widest toolbox
            // panel. For example, 1000 minus 300 gives 700, raised to minDesignerSize if smaller.
            // The right container's left side must then fit the current toolbox width plus 100
            // pixels.
            var maxLeftPanelWidth = leftSplitContainer.Width - ribbonTitle.GetMaxToolBoxPanelWidth();
            leftSplitContainer.Panel2MinSize = Math.Max(minDesignerSize, maxLeftPanelWidth);
            rightSplitContainer.Panel1MinSize = leftSplitContainer.Panel1.Width + minDesignerSize;
        }

        private void DesignerForm_SizeChanged(object sender, EventArgs e)
        {
            // Keeps the padding in step with the window state whenever the form is resized,
            // including maximize and restore through the system.
            Padding = WindowState == FormWindowState.Maximized ? maximizedPadding : defaultPadding;
            tabsControl.SizeUpdate(Width, Height);
        }

        private void PreviewReport()
        {
            Cursor = Cursors.WaitCursor;
            reportDesigner.Focus();
            // The designer's preview action fills its report viewer, which is then handed to the
            // flat viewer.
            reportDesigner.ExecuteAction(DesignerAction.Preview);
            if (reportDesigner?.ReportViewer != null && flatViewer?.ReportViewer != null)
                reportDesigner.ReportViewer.AutoBackgroundColor = false;
            SuspendLayout();
            // Layout is suspended while the viewer is swapped in, so the form is laid out once
            // afterwards.
            flatViewer.ReportViewer = reportDesigner.ReportViewer;
            ResumeLayout();
            flatScriptEditor.EnableScripting(false);
            // Passes whether an export viewer factory is set, since exporting needs one.
            flatViewer.EnableViewer(ExportViewerFactory != null);
            TitleButtonsVisible = false;
            Cursor = Cursors.Default;
        }
        private void PreviewHotKey()
        {
            // F5 does nothing while the file panel is shown. The script editor previews through
            // its own action, which returns to scripting afterwards; otherwise the toolbox preview
            // action set in the constructor is used.
            if (filePanel.IsEnabled)
                return;
            if (flatScriptEditor.IsEnabledPanel)
            {
                flatScriptEditor.PreviewReport();
                return;
            }
            toolBox.PreviewAction?.Invoke();
        }

        private void EnableTabs(DesignerTab tab)
        {
            // Only the Script tab has an action; every other tab leaves the script editor alone.
            switch (tab)
            {
                case DesignerTab.Script:
                    flatScriptEditor.EnablePanel(true);
                    break;
                default:
                    return;
            }
        }

        void DesignerForm_DragEnter(object sender, DragEventArgs e)
        {
            // A visible form that cannot take focus does not handle the drag.
            if (Visible && !CanFocus)
                return;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Only the first dropped file is checked, with an exact, case-sensitive comparison
                // of its extension.
                string file = ((string[])e.Data.GetData(DataFormats.FileDrop))[0];
                FileInfo fi = new FileInfo(file);
                if (fi.Extension == ".rdlx" || fi.Extension == ".rpx" || fi.Extension == ".rdlx-master" || fi.Extension == ".rdl")
                {
                    e.Effect = DragDropEffects.Copy;
                }
                else
                    e.Effect = DragDropEffects.None;
            }
        }
        void DesignerForm_DragDrop(object sender, DragEventArgs e)
        {
            // Only the first file is loaded, and only after the user has confirmed or discarded
            // unsaved changes.
            string[] documents = (string[])e.Data.GetData(DataFormats.FileDrop);

            if (documents.Length == 0)
                return;
            if (!filePanel.ConfirmSaveChanges(this))
                return;
            filePanel.TryLoadReport(documents[0], true);
        }

        /// <summary>
        /// With the viewer open, 's' is ignored and 'e', 'x' and 'p' act on the viewer and return.
        /// Any other code closes the preview and then falls through to the file actions below. With
        /// the script editor open, any code except 'p' closes it first. For example, Ctrl+N during
        /// preview cancels the preview and then creates a new report.
        /// </summary>
        void CallShortCut(char code)
        {
            if (flatViewer.Visible)
            {
                if (code == 's')
                    return;
                if (code == 'e')
                {
                    flatViewer.CallExportReport();
                    return;
                }
                else if (code == 'x')
                {
                    flatViewer.CloseViewer();
                    return;
                }
                else if (code == 'p')
                {
                    flatViewer.Refresh();
                    return;
                }
                else
                {
                    Cursor = Cursors.WaitCursor;
                    reportDesigner.ExecuteAction(DesignerAction.Cancel);
                    TitleButtonsVisible = true;
                    flatViewer.EnableViewer(false);
                    Cursor = Cursors.Default;
                }
            }
            else if (flatScriptEditor.Visible && code != 'p')
            {
                flatScriptEditor.CloseScriptEditor();
            }

            if (filePanel == null)
                return;

            switch (code)
            {
                case 'n':
                    // If the design area is hidden, the file panel switches back to the designer
                    // before the file action runs.
                    if (!designerPanel.Visible)
                        filePanel.SwitchToDesigner();
                    filePanel.CallNewReport();
                    break;
                case 'o':
                    if (!designerPanel.Visible)
                        filePanel.SwitchToDesigner();
                    filePanel.CallOpenReport();
                    break;
                case 's':
                    if (!designerPanel.Visible)
                        filePanel.SwitchToDesigner();
                    filePanel.CallSaveReport();
                    break;
                case 'p':
                    PreviewHotKey();
                    break;
                case 'g':
                    // Alt+Enter opens the property grid tab and moves focus into the grid.
                    ribbonTitle.ActivateTab(ActiveTab.PropertyGrid);
                    tabsControl.EnablePropertyGrid(true);
                    reportDesigner.PropertyGrid.Focus();
                    break;
                case 'q':
                case 'r':
                    break;
                default:
                    // Escape, with no viewer open, closes the file panel.
                    if (code == 'x' && filePanel.Visible)
                        filePanel.EnablePanel(false);
                    break;
            }
        }

        /// <summary>
        /// Performs actions by codes of the keys pressed.
        /// </summary>
        /// <param name="keyData">Code of the keys.</param>
        /// <returns>Is redeclared.</returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Handling hotkeys

            if (keyData == (Keys.Control | Keys.N))
                CallShortCut('n');
            else if (keyData == (Keys.Control | Keys.O))
                CallShortCut('o');
            else if (keyData == (Keys.Control | Keys.S))
                CallShortCut('s');
            else if (keyData == (Keys.Control | Keys.E))
                CallShortCut('e');
            else if (keyData == Keys.Escape)
                CallShortCut('x');
            else if (keyData == Keys.F5)
                CallShortCut('p');
            else if (keyData == (Keys.Alt | Keys.Enter))
                CallShortCut('g');
            else if (keyData == (Keys.Control | Keys.Z) && flatScriptEditor.Visible)
                flatScriptEditor.Undo();
            else if (keyData == (Keys.Control | Keys.Y) && flatScriptEditor.Visible)
                flatScriptEditor.Redo();
            else if (keyData == (Keys.Control | Keys.Z) && reportDesigner.Visible)
                reportDesigner.ExecuteAction(DesignerAction.Undo);
            else if (keyData == (Keys.Control | Keys.Y) && reportDesigner.Visible)
                reportDesigner.ExecuteAction(DesignerAction.Redo);
            else if (keyData == (Keys.Control | Keys.C) && !flatScriptEditor.ContainsFocus && !tabsControl.ContainsFocus)
                reportDesigner.ExecuteAction(DesignerAction.Copy);
            else if (keyData == (Keys.Control | Keys.X) && !flatScriptEditor.ContainsFocus && !tabsControl.ContainsFocus)
                reportDesigner.ExecuteAction(DesignerAction.Cut);
            else if (keyData == (Keys.Control | Keys.V) && !flatScriptEditor.ContainsFocus && !tabsControl.ContainsFocus)
                reportDesigner.ExecuteAction(DesignerAction.Paste);
            else return base.ProcessCmdKey(ref msg, keyData);

            return true;
        }

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the control tree. mainPanel holds the viewer, the script editor, the design
        /// panel, recent files and the title bar. The design panel holds the right split container,
        /// the status bar and the ribbon title. The right container holds the left container and
        /// the property tabs, and the left container holds the toolbox and the designer with its
        /// ribbon. filePanel sits directly on the form. The constructor replaces the null links set
        /// here and changes some settings, such as hiding the report tabs panel.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DesignerForm));
            mainPanel = new DesignHostPanel();
            flatViewer = new FlatViewer();
            flatScriptEditor = new FlatScriptEditorControl();
            designPanel = new DesignHostPanel();
            rightSplitContainer = new SplitContainer();
            leftSplitContainer = new SplitContainer();
            toolBox = new FlatToolBoxControl();
            designerPanel = new Panel();
            reportDesigner = new FlatDesigner();
            ribbonPanel = new Panel();
            ribbonContainer = new FlatRibbonContainerControl();
            tabsControl = new FlatTabsControl();
            statusBar = new StatusBarControl();
            ribbonTitle = new FlatRibbonTitleControl();
            recentFilesControl = new RecentFilesControl();
            titleBar = new TitleBarControl();
            filePanel = new FilePanelControl();
            mainPanel.SuspendLayout();
            designPanel.SuspendLayout();
            ((ISupportInitialize)rightSplitContainer).BeginInit();
            rightSplitContainer.Panel1.SuspendLayout();
            rightSplitContainer.Panel2.SuspendLayout();
            rightSplitContainer.SuspendLayout();
            ((ISupportInitialize)leftSplitContainer).BeginInit();
            leftSplitContainer.Panel1.SuspendLayout();
            leftSplitContainer.Panel2.SuspendLayout();
            leftSplitContainer.SuspendLayout();
            designerPanel.SuspendLayout();
            ribbonPanel.SuspendLayout();
            SuspendLayout();
            // 
            // mainPanel
            // 
            mainPanel.BackColor = Color.FromArgb(224, 224, 224);
            mainPanel.Controls.Add(flatViewer);
            mainPanel.Controls.Add(flatScriptEditor);
            mainPanel.Controls.Add(designPanel);
            mainPanel.Controls.Add(recentFilesControl);
            mainPanel.Controls.Add(titleBar);
            resources.ApplyResources(mainPanel, "mainPanel");
            mainPanel.Name = "mainPanel";
            // 
            // flatViewer
            // 
            resources.ApplyResources(flatViewer, "flatViewer");
            flatViewer.Name = "flatViewer";
            flatViewer.ReportViewer = null;
            // 
            // flatScriptEditor
            // 
            resources.ApplyResources(flatScriptEditor, "flatScriptEditor");
            flatScriptEditor.Name = "flatScriptEditor";
            flatScriptEditor.ReportDesigner = null;
            // 
            // designPanel
            // 
            designPanel.Controls.Add(rightSplitContainer);
            designPanel.Controls.Add(statusBar);
            designPanel.Controls.Add(ribbonTitle);
            resources.ApplyResources(designPanel, "designPanel");
            designPanel.Name = "designPanel";
            // 
            // rightSplitContainer
            // 
            rightSplitContainer.BackColor = Color.FromArgb(241, 241, 241);
            resources.ApplyResources(rightSplitContainer, "rightSplitContainer");
            rightSplitContainer.Name = "rightSplitContainer";
            rightSplitContainer.Panel1.Controls.Add(leftSplitContainer);
            rightSplitContainer.Panel2.BackColor = Color.FromArgb(224, 224, 224);
            rightSplitContainer.Panel2.Controls.Add(tabsControl);
            resources.ApplyResources(rightSplitContainer.Panel2, "rightSplitContainer.Panel2");
            // 
            // leftSplitContainer
            // 
            leftSplitContainer.BackColor = Color.FromArgb(241, 241, 241);
            resources.ApplyResources(leftSplitContainer, "leftSplitContainer");
            leftSplitContainer.Name = "leftSplitContainer";
            leftSplitContainer.Panel1.Controls.Add(toolBox);
            leftSplitContainer.Panel2.BackColor = Color.FromArgb(224, 224, 224);
            leftSplitContainer.Panel2.Controls.Add(designerPanel);
            resources.ApplyResources(leftSplitContainer.Panel2, "leftSplitContainer.Panel2");
            // 
            // toolBox
            // 
            resources.ApplyResources(toolBox, "toolBox");
            toolBox.BackColor = Color.Silver;
            toolBox.IsMaximized = false;
            toolBox.Name = "toolBox";
            toolBox.ReportDesigner = null;
            // 
            // designerPanel
            // 
            designerPanel.BackColor = Color.FromArgb(241, 241, 241);
            designerPanel.Controls.Add(reportDesigner);
            designerPanel.Controls.Add(ribbonPanel);
            resources.ApplyResources(designerPanel, "designerPanel");
            designerPanel.Name = "designerPanel";
            // 
            // reportDesigner
            // 
            reportDesigner.BackColor = Color.FromArgb(224, 224, 224);
            resources.ApplyResources(reportDesigner, "reportDesigner");
            reportDesigner.IsDirty = false;
            reportDesigner.LockControls = false;
            reportDesigner.Name = "reportDesigner";
            reportDesigner.PromptUser = false;
            reportDesigner.PropertyGrid = null;
            reportDesigner.ReportTabsPanelVisible = true;
            reportDesigner.ReportTabsVisible = true;
            reportDesigner.ShowDataSourceIcon = true;
            reportDesigner.Toolbox = null;
            reportDesigner.ToolBoxItem = null;
            // 
            // ribbonPanel
            // 
            ribbonPanel.Controls.Add(ribbonContainer);
            resources.ApplyResources(ribbonPanel, "ribbonPanel");
            ribbonPanel.Name = "ribbonPanel";
            // 
            // ribbonContainer
            // 
            resources.ApplyResources(ribbonContainer, "ribbonContainer");
            ribbonContainer.FilePane = null;
            ribbonContainer.Name = "ribbonContainer";
            ribbonContainer.ReportDesigner = null;
            // 
            // tabsControl
            // 
            tabsControl.BackColor = Color.FromArgb(241, 241, 241);
            resources.ApplyResources(tabsControl, "tabsControl");
            tabsControl.Name = "tabsControl";
            tabsControl.PanelWidth = 268;
            tabsControl.ReportDesigner = null;
            // 
            // statusBar
            // 
            resources.ApplyResources(statusBar, "statusBar");
            statusBar.Name = "statusBar";
            statusBar.ReportDesigner = null;
            // 
            // ribbonTitle
            // 
            resources.ApplyResources(ribbonTitle, "ribbonTitle");
            ribbonTitle.FilePane = null;
            ribbonTitle.MenuLabelText = "Toolbox";
            ribbonTitle.Name = "ribbonTitle";
            ribbonTitle.RibbonContainer = null;
            ribbonTitle.ScriptEditor = null;
            ribbonTitle.ToolBox = null;
            // 
            // recentFilesControl
            // 
            recentFilesControl.BackColor = Color.FromArgb(241, 241, 241);
            resources.ApplyResources(recentFilesControl, "recentFilesControl");
            recentFilesControl.FilePane = null;
            recentFilesControl.Name = "recentFilesControl";
            // 
            // titleBar
            // 
            titleBar.BackColor = Color.FromArgb(38, 166, 154);
            titleBar.BackgroundColor = Color.FromArgb(38, 166, 154);
            resources.ApplyResources(titleBar, "titleBar");
            titleBar.Name = "titleBar";
            titleBar.ReportDesigner = null;
            // 
            // filePanel
            // 
            resources.ApplyResources(filePanel, "filePanel");
            filePanel.Name = "filePanel";
            filePanel.ReportDesigner = null;
            // 
            // DesignerForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            AllowDrop = true;
            BackColor = Color.FromArgb(38, 166, 154);
            Controls.Add(mainPanel);
            Controls.Add(filePanel);
            Name = "DesignerForm";
            FormClosing += new FormClosingEventHandler(DesignerForm_FormClosing);
            Load += new EventHandler(DesignerForm_Load);
            KeyDown += new KeyEventHandler(DesignerForm_KeyDown);
            mainPanel.ResumeLayout(false);
            designPanel.ResumeLayout(false);
            rightSplitContainer.Panel1.ResumeLayout(false);
            rightSplitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)rightSplitContainer).EndInit();
            rightSplitContainer.ResumeLayout(false);
            leftSplitContainer.Panel1.ResumeLayout(false);
            leftSplitContainer.Panel1.PerformLayout();
            leftSplitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)leftSplitContainer).EndInit();
            leftSplitContainer.ResumeLayout(false);
            designerPanel.ResumeLayout(false);
            ribbonPanel.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
