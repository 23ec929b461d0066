using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Microsoft.VisualStudio.Shell.Interop;
using System.Runtime.InteropServices;
using System.Drawing.Drawing2D;
using Microsoft.VisualStudio;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Action = GrapeCity.ActiveReports.PageReportModel.Action;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
    /// <summary>
    /// DesignerActionPage
    /// </summary>
    [ToolboxItem(false)]
    public class DesignerActionPage :
            DesignerActionPanel, IPanelEx, ReportViewerWinForms.Utils.IContextSelector
    {
        private readonly System.ComponentModel.Container _components;

        private CoreUIService _coreUIService;

        internal event EventHandler IsActiveChanged;

        private bool _isActive;

        private ReportViewerWinForms.UI.ControlRendering _controlRendering;

        /// <summary>
        ///  constructor
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <param name="panelName"></param>
        public DesignerActionPage(IServiceProvider serviceProvider, string panelName = "")
            : base(serviceProvider)
        {
            // The container is created before InitializeComponent so that it already exists for
            // ComponentsToDispose and Dispose.
            _components = new System.ComponentModel.Container();
            InitializeComponent();
            // The panel name becomes the accessible name, which is empty when no name is supplied.
            this.AccessibleName = panelName;
        }

        /// <summary>
        /// .Disposes the container
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the component container is disposed here. The rendering helper and the UI
                // service are just released by clearing their references.
                if (_components != null)
                {
                    _components.Dispose();
                }
                if (_controlRendering != null)
                {
                    _controlRendering = null;
                }
                if (_coreUIService != null)
                {
                    _coreUIService = null;
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.Size = new System.Drawing.Size(216, 320);
        }

        /// <summary>
        /// property Step
        /// </summary>
        public WizardStep Step
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether page is active.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                // Returns early when the value is unchanged, so OnIsActiveChanged and
                // IsActiveChanged fire only on a real transition.
                if (_isActive == value)
                {
                    return;
                }

                _isActive = value;
                // The virtual hook runs before external subscribers are notified, so a derived
                // page can update its own state first.
                this.OnIsActiveChanged();
                IsActiveChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// On IsActive property change action
        /// </summary>
        protected virtual void OnIsActiveChanged()
        {
        }

        /// <summary>
        /// Called by Wizard to validate page on Next button press and disable Next and Finish buttons if page isn't valid.
        /// </summary>
        /// <param name="e">Cancel property is expected to set true if page isn't valid.</param>
        public virtual void ValidatePage(System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Componentse to dispose
        /// </summary>
        protected System.ComponentModel.Container ComponentsToDispose
        {
            get
            {
                return _components;
            }
        }

        internal CoreUIService CoreUIService
        {
            get
            {
                // The service is resolved on first use and then cached. If the provider has no
                // CoreUIService, the lookup repeats on later calls and the property can return
                // null.
                if (_coreUIService == null)
                {
                    _coreUIService = ServiceProvider.GetService(typeof(CoreUIService)) as CoreUIService;
                }

                return _coreUIService;
            }
        }


        protected ReportViewerWinForms.UI.ControlRendering ControlRendering
        {
            get
            {
                // Created lazily on first access and reused after that.
                return _controlRendering ?? (_controlRendering = new ReportViewerWinForms.UI.ControlRendering(ServiceProvider, null));
            }
        }

        /// <summary>
        /// Creates smart panel with wizard navigator.
        /// </summary>
        /// <param name="wizardGroup">Wizard navigator</param>
        /// <returns>Smart panel control</returns>
        public Control CreateSmartPanelControl(IWizardNavigator wizardGroup)
        {
            if (wizardGroup == null)
            {
                throw new ArgumentNullException("wizardGroup");
            }

            var smartPanel = new SmartPanelControl(this.ServiceProvider);
            // A navigator that is not a WizardGroup yields null here, so the panel is then built
            // without a group.
            var group = wizardGroup as WizardGroup;
            smartPanel.WizardGroup = group;
            // DocumentView is always applied, whichever navigator is passed.
            smartPanel.Style = SmartPanelStyle.DocumentView;
            return smartPanel;
        }
        
        /// <summary>
        /// Return ChartContext by default.
        /// </summary>
        public virtual Guid UserContext => UIContexts.ChartUIContext;

        /// <summary>
        /// Create Action editor
        /// </summary>
        /// <param name="reportItem"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public Control CreateActionEditor(ReportItem reportItem, Action action)
        {
            // Returns null instead of throwing when there is no report item, so callers must
            // handle a missing editor. The editor gets its services from the item's Site.
            if (reportItem == null) return null;
            return new ActionEditor(reportItem.Site,
                new DesignAction(reportItem, action));
        }

        /// <summary>
        /// Create Report Item Name Editor
        /// </summary>
        /// <param name="reportItem"></param>
        /// <returns></returns>
        public Control CreateReportItemNameEditor(ReportItem reportItem)
        {
            // Same null rule as CreateActionEditor; the item's Site supplies the editor's
            // services.
            if (reportItem == null) return null;
            return new ReportItemNameEditor(reportItem.Site, reportItem);
        }

        protected System.Drawing.SizeF MeasureString(string text, Font font)
        {
            // Creates a Graphics for each call and disposes it afterwards. The measurement
            // therefore uses this control's current device context.
            using(Graphics graphics = this.CreateGraphics())
            return graphics.MeasureString(text, font);
        }

        /// <summary>
        /// Color of the success icon
        /// </summary>
        protected Brush successForeColor = new SolidBrush(Color.FromArgb(130, 196, 75));

        /// <summary>
        /// Color of the success info rect backcolor
        /// </summary>
        protected Color successBackColor = Color.FromArgb(242, 249, 236);
        /// <summary>
        /// Color of the error icon
        /// </summary>
        protected Brush errorForeColor = new SolidBrush(Color.FromArgb(254, 113, 40));

        /// <summary>
        /// Color of the error info rect backcolor
        /// </summary>
        protected Color errorBackColor = Color.FromArgb(255, 246, 241);
    }
}
