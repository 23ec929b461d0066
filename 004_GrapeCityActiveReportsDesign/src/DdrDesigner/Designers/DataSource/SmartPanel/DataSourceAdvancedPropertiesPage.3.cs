/*
 * Hosts the advanced connection settings page: a single PropertyGrid that fills the page and whose
 * selected object is the IAdvancedConnectionBuilder passed in. The grid is redrawn from the
 * builder whenever the builder raises ConnectionPropertyChanged or ConnectionStringChanged.
 * Dispose removes those subscriptions, so the builder and the page stay in step only for the
 * page's lifetime.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    /// <summary>
    /// DataSourceAdvancedPropertiesPage
    /// </summary>
    internal sealed partial class DataSourceAdvancedPropertiesPage : DataSourcePageBase
    {

        #region Public API's

        /// <summary>
        /// Initializes a new instance of the DataSourceAdvancedPropertiesPage class.
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <param name="dataSource">An associated <see cref="DataSource"/> object.</param>
        /// <param name="connectionBuilder"></param>
        public DataSourceAdvancedPropertiesPage(System.IServiceProvider serviceProvider,
          DataSource dataSource, ConnectionBuilders.Base.IAdvancedConnectionBuilder connectionBuilder)
          : base(serviceProvider, dataSource, "AdvancedSettings")
        {
            // A null builder is rejected before any subscription or grid setup, since both read
            // from it.
            _connectionBuilder = connectionBuilder ?? throw new ArgumentNullException("connectionBuilder");

            InitializeComponents();
            // The subscriptions come after InitializeComponents so the grid exists before any
            // change event can reach Refresh.
            _connectionBuilder.ConnectionPropertyChanged += Refresh;
            _connectionBuilder.ConnectionStringChanged += Refresh;
        }

        private void Refresh(object sender, EventArgs e)
        {
            // PropertyGrid.Refresh rereads property values from the selected builder, so changes
            // made elsewhere show in the grid.
            _propertyGridAdvancedProperties.Refresh();
        }
        private void InitializeComponents()
        {
            var controlRendering = new ControlRendering(ServiceProvider, null);
            // The grid takes the font that ControlRendering reports for LabelEx controls.
            var ci = controlRendering.ControlInfo(typeof(LabelEx));
            using (new Design.Controls.SuspendLayoutTransaction(this))
            {
                AutoScroll = true;
                Dock = DockStyle.Fill;

                _propertyGridAdvancedProperties = new PropertyGrid
                {
                    Font = ci.Font,
                    Dock = DockStyle.Fill,
                    ToolbarVisible = false,
                    HelpVisible = true,
                    SelectedObject = _connectionBuilder
                };
                Controls.Add(_propertyGridAdvancedProperties);
            }

            _isInitialized = true;
        }
        #endregion

        #region IDataSourcePropertiesPage Implementation
        public override Guid UserContext
        {
            get
            {
                return SmartPanelContexts.ReportDataSourceSPGeneralAdvancedSettingsContext;
            }
        }
        #endregion //IDataSourcePropertiesPage Implementation

        #region Methods

        protected override void Dispose(bool disposing)
        {
            // Unsubscribing drops the builder's references to this page, so later builder changes
            // no longer call Refresh on the disposed grid.
            _connectionBuilder.ConnectionPropertyChanged -= Refresh;
            _connectionBuilder.ConnectionStringChanged -= Refresh;
            base.Dispose(disposing);
        }
        #endregion //Methods
    }
}
