/*
 * A base panel for designer action pages that tracks whether the page is active and tells
 * listeners when that state changes. It also resolves a shared UI service and a rendering helper
 * from its service provider on first use. The constructor copies per-type success and error
 * colours into inherited fields and creates a component container that Dispose releases. Setting
 * IsActive calls the OnIsActiveChanged hook first and then raises IsActiveChanged, so overriding
 * pages react before outside subscribers do. Factory methods wrap report items, actions or wizard
 * navigators in editor controls for the smart panel.
 */
using GrapeCity.ActiveReports.Core.Rdl;
using GrapeCity.ActiveReports.Design.DdrDesigner.Instrumentation;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
    /// <summary>
    /// Specify the <see cref="T:System.Windows.Forms.Panel"/> for Report Design.
    /// </summary>
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DesignerActionPage : DesignerActionPanel, IPanelEx, IActivatablePage
    {
        /// <summary>
        /// These four colour values are static and shared by every page, so instance Dispose leaves
        /// them alone; the static constructor assigns them.
        /// </summary>
        private static readonly SolidBrush SuccessForeground;

        private static readonly SolidBrush ErrorForeground;

        private static readonly Color SuccessBackColor;

        private static readonly Color ErrorBackColor;

        /// <summary>
        /// Backing delegate for IsActiveChanged; the custom add and remove accessors below update
        /// it without a lock.
        /// </summary>
        private EventHandler _isActiveChanged;

        private bool _isActive;

        private global::System.ComponentModel.Container _components;

        private ControlRendering _controlRendering;

        private CoreUIService _coreUIService;

        /// <summary>
        /// The add and remove accessors use a compare-and-swap loop so that two threads subscribing
        /// at once cannot overwrite each other's handler lists.
        /// </summary>
        internal event EventHandler IsActiveChanged
        {
            add
            {
                EventHandler eventHandler = this._isActiveChanged;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
                    // CompareExchange stores the combined delegate only if the field still equals
                    // the snapshot, and it returns the field's current value. If another thread
                    // changed the field in between, that value differs from the snapshot and the
                    // loop retries with it.
                    eventHandler = Interlocked.CompareExchange(ref this._isActiveChanged, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler eventHandler = this._isActiveChanged;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    // Delegate.Remove yields null once the last handler is gone, which leaves the
                    // field null so the IsActive setter skips raising the event.
                    EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref this._isActiveChanged, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// Initializes the <see cref="T:GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.DesignerActionPage"/> instance.
        /// </summary>
        protected DesignerActionPage(IServiceProvider serviceProvider, string panelName = "")
            : base(serviceProvider)
        {
            // The static constructor has already run by the time any instance is built, so these
            // shared colours are ready to copy into the inherited fields.
            this.successForeColor = SuccessForeground;
            this.successBackColor = SuccessBackColor;
            this.errorForeColor = ErrorForeground;
            this.errorBackColor = ErrorBackColor;
            // The container must exist before InitializeComponent runs. Derived pages reach it
            // through ComponentsToDispose, so components they add to it are released in Dispose.
            this._components = new global::System.ComponentModel.Container();
            this.InitializeComponent();
            base.AccessibleName = panelName;
        }

        static DesignerActionPage()
        {
            SuccessForeground = new SolidBrush(Color.FromArgb(130, 196, 75));
            ErrorForeground = new SolidBrush(Color.FromArgb(254, 113, 40));
            SuccessBackColor = Color.FromArgb(242, 249, 236);
            ErrorBackColor = Color.FromArgb(255, 246, 241);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed members are released only on an explicit Dispose; when disposing is false,
            // only the base class cleans up.
            if (disposing)
            {
                if (this._components != null)
                {
                    this._components.Dispose();
                }

                // The rendering helper and the service are dropped, not disposed. Reading their
                // properties afterwards would create or resolve them again.
                if (this._controlRendering != null)
                {
                    this._controlRendering = null;
                }

                if (_coreUIService != null)
                {
                    _coreUIService = null;
                }
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            base.Size = new Size(216, 320);
        }

        #endregion

        /// <summary>
        /// Gets or sets flag indicating whether this page is currently active.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return this._isActive;
            }
            set
            {
                // ignore if nothing changed
                if (this._isActive == value)
                    return;

                // The backing field is updated before the hook and the event run, so both see the
                // new value when they read IsActive.
                this._isActive = value;
                this.OnIsActiveChanged();
                // Copying the delegate to a local means a handler removed on another thread after
                // the null check cannot make the call fail.
                var eventHandler = this._isActiveChanged;
                if (eventHandler == null)
                {
                    return;
                }

                eventHandler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Validates the values entered in this page before next pages are activated.
        /// Actual validation must be implemented in the overriden method.
        /// </summary>
        /// <param name="e">Contains event data.
        /// Setting Cancel property of the event data to true prevents next page from being activated.</param>
        public virtual void ValidatePage(CancelEventArgs e)
        {
        }

        /// <summary>
        /// Method called before IsActiveChanged event is raised.
        /// </summary>
        protected virtual void OnIsActiveChanged()
        {
        }

        /// <summary>
        /// Gives derived pages the container this page disposes, so they can tie the lifetime of
        /// their own components to the page.
        /// </summary>
        protected global::System.ComponentModel.Container ComponentsToDispose
        {
            get
            {
                return this._components;
            }
        }

        internal CoreUIService CoreUIService
        {
            get
            {
                if (_coreUIService == null)
                {
                    // The service is looked up on first access and cached. If the provider does
                    // not return a CoreUIService, the `as` cast yields null, nothing is cached,
                    // and the next access looks it up again.
                    _coreUIService = (ServiceProvider.GetService(typeof(CoreUIService)) as CoreUIService);
                }

                return _coreUIService;
            }
        }

        /// <summary>
        /// Gets reference to an instance of ControlRendering class.
        /// </summary>
        protected ControlRendering ControlRendering
        {
            get
            {
                var controlRendering = _controlRendering;
                if (controlRendering == null)
                {
                    // Created on first access with a null second argument and cached in the field,
                    // so later reads return the same instance.
                    var rendering = new ControlRendering(ServiceProvider, null);
                    var result = rendering;
                    _controlRendering = rendering;
                    return result;
                }

                return controlRendering;
            }
        }

        /// <summary>
        /// Creates a control to be used in Smart Panel.
        /// </summary>
        public global::System.Windows.Forms.Control CreateSmartPanelControl(IWizardNavigator wizardGroup)
        {
            if (wizardGroup == null)
                throw new ArgumentNullException(nameof(wizardGroup));

            SmartPanelControl smartPanelControl = new SmartPanelControl(ServiceProvider);
            // The null check passes any navigator, but one that is not a WizardGroup becomes null
            // here through `as`, and the control gets no group.
            WizardGroup group = wizardGroup as WizardGroup;
            smartPanelControl.WizardGroup = group;
            smartPanelControl.Style = SmartPanelStyle.DocumentView;
            return smartPanelControl;
        }

        public virtual Guid UserContext
        {
            get
            {
                // Default UI context that every page returns unless a derived page overrides it.
                return DesignUIContexts.ChartUIContext;
            }
        }

        /// <summary>
        /// Create a control to be used in Smart Panel.
        /// </summary>
        /// <param name="reportItem"><see cref="T:GrapeCity.ActiveReports.PageReportModel.ReportItem"/> instance.</param>
        /// <param name="action"><see cref="T:GrapeCity.ActiveReports.PageReportModel.Action"/> instance.</param>
        /// <returns><see cref="T:System.Windows.Forms.Control"/> instance.</returns>
        public global::System.Windows.Forms.Control CreateActionEditor(global::GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem, global::GrapeCity.ActiveReports.PageReportModel.Action action)
        {
            // A null item gives a null control instead of an exception, which differs from
            // CreateSmartPanelControl.
            if (reportItem == null)
                return null;
          
            // The editor uses the report item's Site as its service context and edits a
            // DesignAction that pairs the item with the given action, which may itself be null.
            return new ActionEditor(reportItem.Site, new DesignAction(reportItem, action));
        }

        public global::System.Windows.Forms.Control CreateReportItemNameEditor(global::GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem)
        {
            if (reportItem == null)
                return null;
      
            return new ReportItemNameEditor(reportItem.Site, reportItem);
        }

        protected global::System.Drawing.SizeF MeasureString(string text, global::System.Drawing.Font font)
        {
            // The Graphics object is created from this control and disposed as soon as the
            // measurement returns, so text is measured with this control's drawing settings.
            using (Graphics graphics = this.CreateGraphics())
            {
                return graphics.MeasureString(text, font);
            }
        }
    }
}
