using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.XPath;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Font = System.Drawing.Font;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
    /// <summary>
    /// Base class for all Actions pages
    /// </summary>
    [ToolboxItem(false)]
    public partial class DesignerActionPage : DesignerActionPanel, IPanelEx, IContextSelector
    {
        /// <summary>
        /// Generates IsActiveChanged event
        /// </summary>
        internal event EventHandler IsActiveChanged;

        private SolidBrush successForeColor = new SolidBrush( Color.FromArgb( 130, 196, 75 ) );
        private Color successBackColor = Color.FromArgb( 242, 249, 236);
        private SolidBrush errorForeColor = new SolidBrush( Color.FromArgb( 254, 113, 40 ) );
        private Color errorBackColor = Color.FromArgb( 255, 246, 241);

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerActionPage"/> class.
        /// </summary>
        /// <param name="serviceProvider">Service provider</param>
        /// <param name="panelName">Panel name</param>
        public DesignerActionPage( IServiceProvider serviceProvider, string panelName = "" )
            : base( serviceProvider )
        {
            // The container is created before InitializeComponent so it exists for derived classes
            // through ComponentsToDispose, and it is disposed with the page.
            _components = new Container();

            InitializeComponent();

            AccessibleName = panelName;
         }

        /// <summary>
        /// Disposes any used resources.
        /// </summary>
        /// <param name="disposing">True to dispose managed and unmanaged resources; otherwise false.</param>
        protected override void Dispose (bool disposing)
        {
            if(disposing)
            {
                // Only the container is disposed here; the cached rendering helper and UI service
                // are just released, not disposed.
                if (_components != null)
                    _components.Dispose();

                if (_controlRendering != null)
                    _controlRendering = null;

                if (_coreUIService != null)
                    _coreUIService = null;
            }

            base.Dispose (disposing);
        }

        //required by the Panel control in the designer.
        private void InitializeComponent()
        {
            Size = new Size( 216, 320 );
        }

        /// <summary>
        /// Checks if panel is active
        /// </summary>
        public bool IsActive
        {
            get
            {
                return _isActive;
            }

            set
            {
                // Assigning the current value returns early, so neither the virtual hook nor the
                // IsActiveChanged event fires for a repeat set.
                if ( _isActive == value )
                    return;

                // The field is updated before notifying, so the override and the event subscribers
                // both read the new IsActive value.
                _isActive = value;

                // The derived-class hook runs before external subscribers are told about the
                // change.
                OnIsActiveChanged();

                // Copying the delegate to a local means a subscriber removed on another thread
                // between the check and the call cannot cause a null invocation.
                var handler = IsActiveChanged;

                handler?.Invoke( this, EventArgs.Empty );
            }
        }

        /// <summary>
        /// PanelBase validation method.
        /// </summary>
        /// <param name="e">Cancellation event arguments</param>
        public virtual void ValidatePage( CancelEventArgs e )
        {
        }

        /// <summary>
        /// Handles the active state change.
        /// </summary>
        protected virtual void OnIsActiveChanged()
        {
        }

        /// <summary>
        /// Provides access to the components for the derived classes.
        /// </summary>
        protected Container ComponentsToDispose { get { return _components; } }

        /// <summary>
        /// Gets access to the CoreUIService of the Forms Design surface.
        /// </summary>
        internal CoreUIService CoreUIService
        {
            get
            {
                // The lookup runs only while the cached value is null, so a provider that has no
                // CoreUIService is asked again on every read and the property returns null each
                // time.
                if ( _coreUIService == null )
                    _coreUIService = ServiceProvider.GetService( typeof ( CoreUIService ) ) as CoreUIService;

                return _coreUIService;
            }
        }

        /// <summary>
        /// Gets an instance of the ControlRendering class.
        /// </summary>
        protected ControlRendering ControlRendering
        {
            // Created on first read and then reused, so every caller on this page shares one
            // ControlRendering until Dispose clears the reference.
            get { return _controlRendering ?? ( _controlRendering = new ControlRendering( ServiceProvider, null ) ); }
        }

        /// <summary>
        /// Creates a Smart Panel control which provides access to the Setting Summary.
        /// </summary>
        /// <param name="wizardGroup">WizardGroup instance</param>
        /// <returns>SmartPanel control</returns>
        public Control CreateSmartPanelControl( IWizardNavigator wizardGroup )
        {
            // A null navigator is rejected up front, but a navigator that is not a WizardGroup is
            // not an error and leaves the panel's WizardGroup set to null.
            if ( wizardGroup == null )
                throw new ArgumentNullException( "wizardGroup" );

            var smartPanel = new SmartPanelControl( ServiceProvider );
            var wizGroup = wizardGroup as WizardGroup;

            smartPanel.WizardGroup = wizGroup;
            smartPanel.Style = SmartPanelStyle.DocumentView;

            return smartPanel;
        }

        /// <summary>
        /// Returns the UserContext associated with this panel.
        /// </summary>
        public virtual Guid UserContext
        {
            get
            {
                // Every page reports the chart UI context unless a derived class overrides this
                // property.
                return DvChartUIContexts.ChartUIContext;
            }
        }

        #region Action Editors

        /// <summary>
        /// Creates ActionEditor control.
        /// </summary>
        /// <param name="reportItem">Report item.</param>
        /// <param name="action">Action.</param>
        /// <returns>Instance of ActionEditor or null if cannot be created.</returns>
        public Control CreateActionEditor( ReportItem reportItem, GrapeCity.ActiveReports.PageReportModel.Action action )
        {
            // A null report item gives null instead of an editor; a null action is passed through
            // to DesignAction unchanged.
            return reportItem == null ? null : new ActionEditor( reportItem.Site, new DesignAction( reportItem, action ) );
        }

        /// <summary>
        /// Creates a control, which updates the name of the given report item.
        /// </summary>
        /// <param name="reportItem">A report item, referenced by the resulting UI.</param>
        /// <returns>A ReportItemNameEditor instance referencing the report item, or null if reportItem == null.</returns>
        public Control CreateReportItemNameEditor(ReportItem reportItem)
        {
            // As with the action editor, a null report item returns null, so callers must check
            // the result before adding it to a layout.
            return reportItem == null ? null : new ReportItemNameEditor(reportItem.Site, reportItem);
        }

        #endregion Action Editors

        /// <summary>
        /// Provides a font-sensitive method of computing string width
        /// </summary>
        /// <param name="text">the text string to measure</param>
        /// <param name="font">the font</param>
        /// <returns>width in pixels</returns>
        protected SizeF MeasureString(string text, System.Drawing.Font font)
        {
            // A Graphics for this control is created for each call and disposed right away, so
            // measuring repeatedly means allocating repeatedly and requires the control's window
            // handle.
            using (var g = CreateGraphics()) 
            { 
                return g.MeasureString(text, font); 
            }
        }
    }
}
