/*
 * Hosts the report design surface and, once a component that isn't a report element is added,
 * docks a component tray with a splitter beneath it. The constructor subscribes to the host's
 * component added and removed events, and Dispose unsubscribes them. Adds that are not filtered
 * out go through ComponentAdd, which docks the tray the first time and then hands each component
 * to the tray. On a removal, an empty tray is taken out of the panel along with its splitter, and
 * the next add docks it again.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Toolbar;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
    internal class DesignerTabPanel : Panel
    {
        private readonly IComponentChangeService _componentChangeService;
        private readonly ReportDesigner _reportDesigner;
        private ReportDesignerViewControl _reportDesignerView;
        private Splitter _splitter;
        private ReportComponentTray _componentTray;
        /// <summary>
        /// True while the splitter and tray are in Controls. ComponentAdd sets it and the removal
        /// handler clears it.
        /// </summary>
        private bool _trayInitialized;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal ColorTheme ColorTheme
        {
            set
            {
                _reportDesignerView.SetColorTheme(value);
            }
        }

        public DesignerTabPanel(ReportDesigner reportDesigner)
        {
            _reportDesigner = reportDesigner;
            InitializeComponent();
            InitializeComponent2();
            // PackageService is used if present, otherwise CodeDomPackageService. Both may be
            // missing, leaving ThemeManager null, and then the view is not registered with a theme
            // manager.
            ThemeManager = _reportDesigner.PackageService?.ThemeManager ?? _reportDesigner.CodeDomPackageService?.ThemeManager;
            ThemeManager?.AddControl(_reportDesignerView);

            // The next line dereferences the result, so the host must supply
            // IComponentChangeService.
            _componentChangeService = (IComponentChangeService)reportDesigner.Host.GetService(typeof(IComponentChangeService));
            _componentChangeService.ComponentAdded += componentChangeService_ComponentAdded;
            _componentChangeService.ComponentRemoved += componentChangeService_ComponentRemoved;
        }

        private Viewer.Win.Theming.IThemeManager ThemeManager { get; set; }

        /// <summary>
        /// Handlers are detached first so the change service no longer calls into this panel. The
        /// view leaves the theme manager before it is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _componentChangeService.ComponentAdded -= componentChangeService_ComponentAdded;
                _componentChangeService.ComponentRemoved -= componentChangeService_ComponentRemoved;
                if (_reportDesignerView != null)
                {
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
                {
                    _componentTray.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The tray exists from construction on, but it is only shown after ComponentAdd has docked
        /// it.
        /// </summary>
        public ReportComponentTray Tray
        {
            get
            {
                return _componentTray;
            }
        }

        public ReportDesignerViewControl ReportDesignerView
        {
            get
            {
                return _reportDesignerView;
            }
        }

        private void InitializeComponent()
        {
            Name = "DesignerTabPage";
            Size = new Size(768, 472);
        }

        /// <summary>
        /// Builds all three child controls, but only the design view goes into Controls here. The
        /// splitter and tray stay out until the first ComponentAdd.
        /// </summary>
        private void InitializeComponent2()
        {
            _reportDesignerView = new ReportDesignerViewControl(_reportDesigner);
            _splitter = new Splitter();
            _componentTray = new ReportComponentTray(_reportDesigner);
            SuspendLayout();

            // 
            // _reportDesignerView
            // 
            _reportDesignerView.Size = new Size(100, 100);
            // Fill lets the view take whatever space the bottom-docked splitter and tray leave.
            _reportDesignerView.Dock = DockStyle.Fill;
            _reportDesignerView.DockPadding.Right = 2;

            _splitter = new Splitter();
            _splitter.Dock = DockStyle.Bottom;
            _splitter.Height = 4;
            _splitter.TabIndex = 1;
            _splitter.BackColor = SystemColors.Control;

            _componentTray.AutoArrange = true;
            _componentTray.TabIndex = 2;
            // Fill is a placeholder; ComponentAdd switches the tray to Bottom before adding it.
            _componentTray.Dock = DockStyle.Fill;

            Name = "DesignerTabPage";
            Size = new Size(768, 472);
            Controls.Add(_reportDesignerView);

            ResumeLayout();
        }

        /// <summary>
        /// Controls, report elements, fields, parameters and data commands are handled elsewhere,
        /// so only other components reach the tray.
        /// </summary>
        private void componentChangeService_ComponentAdded(object sender, ComponentEventArgs e)
        {
            if (e.Component is Control || e.Component is ARControl || e.Component is Section || e.Component is SectionReport || e.Component is Data.Field || e.Component is Parameter || e.Component is IDbCommand)
            {
                return;
            }
            ComponentAdd(e.Component);
        }

        /// <summary>
        /// Is internal, so callers can reach the tray directly without the event filter.
        /// </summary>
        internal void ComponentAdd(IComponent component)
        {
            if (!_trayInitialized)
            {
                SuspendLayout();
                // The tray is added after the splitter. WinForms docks the last control in the
                // collection first, so the tray takes the bottom edge, the splitter sits above it,
                // and the view fills the rest.
                _componentTray.Dock = DockStyle.Bottom;
                int minHeight = 80;
                // For example, a tray 50 high grows to 80, while one 120 high keeps its height.
                if (_componentTray.Height < minHeight)
                {
                    _componentTray.Height = minHeight;  // minimum height
                }
                Controls.Add(_splitter);
                Controls.Add(_componentTray);
                ResumeLayout();
                _trayInitialized = true;
            }
            // This runs on every call, so after the first dock the tray only receives the
            // component.
            _componentTray.AddComponent(component);
        }

        /// <summary>
        /// This handler does not remove the component from the tray. It only checks whether the
        /// tray is empty now.
        /// </summary>
        private void componentChangeService_ComponentRemoved(object sender, ComponentEventArgs e)
        {
            if (e.Component is Control || e.Component is ARControl || e.Component is Section || e.Component is SectionReport || e.Component is Data.Field || e.Component is Parameter)
            {
                return;
            }
            if (_componentTray.Items.Count == 0 )
            {
                SuspendLayout();
                // The tray is taken out of Controls but not disposed, so ComponentAdd can add it
                // again later.
                Controls.Remove(_componentTray);
                Controls.Remove(_splitter);
                ResumeLayout();
                _trayInitialized = false;
            }
        }
    }
}
