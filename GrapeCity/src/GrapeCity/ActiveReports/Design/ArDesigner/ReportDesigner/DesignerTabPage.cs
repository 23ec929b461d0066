/*
 * Hosts a report's design surface in a panel and adds a component tray below it only once a
 * non-visual component appears. The constructor builds the view, splitter and tray, registers the
 * view with the optional theme manager, and subscribes to the host's component change service.
 * ComponentAdd docks the tray on first use, and the removal handler takes it out again when the
 * tray holds no items. The _trayInitialized flag is shared by those two paths, so the splitter and
 * tray are added to Controls only once while shown. Dispose unsubscribes and releases the child
 * controls.
 */
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Toolbar;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
    internal class DesignerTabPage : Panel
    {
        /// <summary>
        /// Obtained from the designer host in the constructor; the host must provide this service
        /// or the event subscriptions there fail with a null reference.
        /// </summary>
        private readonly IComponentChangeService _componentChangeService;
        private readonly ReportDesigner _reportDesigner;
        private ReportDesignerView _reportDesignerView;
        private Splitter _splitter;
        private ReportComponentTray _componentTray;
        /// <summary>
        /// True while the splitter and tray are in Controls; ComponentAdd sets it and the removal
        /// handler clears it.
        /// </summary>
        private bool _trayInitialized;
        private IThemeManager ThemeManager { get; set; }
        /// <summary>
        /// Write-only and forwarded to the design view, so it can be used only while the view
        /// exists, between construction and disposal.
        /// </summary>
        internal ColorTheme ColorTheme { set { _reportDesignerView.SetColorTheme(value); } }

        public DesignerTabPage(ReportDesigner reportDesigner)
        {
            _reportDesigner = reportDesigner;
            this.InitializeComponent();
            // Must run before the theme manager registration below, which needs the view instance
            // created here.
            this.InitializeComponent2();
            ThemeManager = _reportDesigner.PackageService?.ThemeManager;
            ThemeManager?.AddControl(_reportDesignerView);
            _componentChangeService = (IComponentChangeService)reportDesigner.Host.GetService(typeof(IComponentChangeService));
            _componentChangeService.ComponentAdded += new ComponentEventHandler(componentChangeService_ComponentAdded);
            _componentChangeService.ComponentRemoved += new ComponentEventHandler(componentChangeService_ComponentRemoved);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches the same handlers attached in the constructor, so the service no longer
                // calls into a disposed page.
                _componentChangeService.ComponentAdded -= new ComponentEventHandler(componentChangeService_ComponentAdded);
                _componentChangeService.ComponentRemoved -= new ComponentEventHandler(componentChangeService_ComponentRemoved);

                if (_reportDesignerView != null)
                {
                    // Unregisters the view from the theme manager before it is disposed, mirroring
                    // the AddControl call in the constructor.
                    ThemeManager?.RemoveControl(_reportDesignerView);
                    _reportDesignerView.Dispose();
                    _reportDesignerView = null;
                }
                if (_splitter != null)
                {
                    _splitter.Dispose();
                    _splitter = null;
                }
                if (_componentTray != null)
                    _componentTray.Dispose();
            }
            base.Dispose(disposing);
        }

        public ReportComponentTray Tray { get { return _componentTray; } }
        public ReportDesignerView ReportDesignerView { get { return _reportDesignerView; } }

        private void InitializeComponent()
        {
            this.Name = "DesignerTabPage";
            this.Size = new Size(768, 472);
        }
        private void InitializeComponent2()
        {
            this._reportDesignerView = new ReportDesignerView(_reportDesigner);
            this._splitter = new Splitter();
            this._componentTray = new ReportComponentTray(_reportDesigner);
            this.SuspendLayout();
            // 
            // reportDesignerView
            // 
            this._reportDesignerView.Size = new Size(100, 100);
            this._reportDesignerView.Dock = DockStyle.Fill;
            this._reportDesignerView.DockPadding.Right = 2;
            // 
            // _splitter
            // 
            this._splitter = new Splitter();
            this._splitter.Dock = DockStyle.Bottom;
            this._splitter.Height = 4;
            this._splitter.TabIndex = 1;
            this._splitter.BackColor = SystemColors.Control;
            // 
            // _componentTray
            // 
            this._componentTray.AutoArrange = true;
            this._componentTray.TabIndex = 2;
            // Starts as fill-docked; ComponentAdd switches it to bottom docking when it is first
            // shown.
            this._componentTray.Dock = DockStyle.Fill;
            // 
            // DesignerTabPage
            // 
            this.Name = "DesignerTabPage";
            this.Size = new Size(768, 472);
            // Only the view is added here; the splitter and tray stay out of Controls until
            // ComponentAdd needs them.
            this.Controls.Add(this._reportDesignerView);
            this.ResumeLayout();
        }
        private void componentChangeService_ComponentAdded(object sender, ComponentEventArgs e)
        {
            // Report items, sections, the report itself, fields, parameters and database commands
            // are ignored, so only other components reach the tray.
            if (e.Component is Control ||
               e.Component is ARControl ||
               e.Component is Section ||
               e.Component is SectionReport ||
               e.Component is Field ||
               e.Component is Parameter ||
               e.Component is System.Data.IDbCommand
               )
                return;

            ComponentAdd(e.Component);
        }
        /// <summary>
        /// Add Component to Tray 
        /// </summary>
        internal void ComponentAdd(System.ComponentModel.IComponent component)
        {
            // First tray component: dock the tray at the bottom with at least 80 pixels of height.
            // For example, a tray 30 high grows to 80, while one 120 high keeps its height.
            if (!_trayInitialized)
            {
                this.SuspendLayout();
                _componentTray.Dock = DockStyle.Bottom;
                const int componentTrayInitialHeight = 80;
                if (_componentTray.Height < componentTrayInitialHeight)
                    _componentTray.Height = componentTrayInitialHeight;
                // Docking is laid out from the last-added control backwards. The tray therefore
                // takes the bottom edge first, the splitter sits just above it, and the
                // fill-docked view gets the rest.
                this.Controls.Add(_splitter);
                this.Controls.Add(_componentTray);
                this.ResumeLayout();
                this._trayInitialized = true;
            }

            _componentTray.AddComponent(component);
        }

        private void componentChangeService_ComponentRemoved(object sender, ComponentEventArgs e)
        {
            if (e.Component is Control ||
                e.Component is ARControl ||
                e.Component is Section ||
                e.Component is SectionReport ||
                e.Component is Field ||
                e.Component is Parameter
                )
                return;

            // When the tray reports no items, the tray and splitter are removed from Controls
            // without being disposed. The flag is cleared so the next ComponentAdd docks them
            // again.
            if (_componentTray.Items.Count == 0)
            {
                this.SuspendLayout();
                this.Controls.Remove(_componentTray);
                this.Controls.Remove(_splitter);
                this.ResumeLayout();
                this._trayInitialized = false;
            }
        }
    }
}
