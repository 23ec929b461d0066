/*
 * Shows the connection builder object in a property grid on the data source's advanced settings
 * page. The constructor rejects a null builder and builds the grid with that builder as its
 * selected object. When the builder implements IConnectionBuilder, the page subscribes to its
 * property and connection string change events so the grid redraws, and Dispose removes those same
 * handlers.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    using  DdrDesigner.ReportViewerWinForms.UI.Controls;
    using GrapeCity.ActiveReports.Design.Controls;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    using ReportDataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;
    using ReportViewerWinForms.UI;
    using ConnectionBuilders.Base;
    
    internal sealed partial class DataSourceAdvancedPropertiesPage : DataSourcePageBase
    {
        public DataSourceAdvancedPropertiesPage(IServiceProvider sp, ReportDataSource dataSource, object connectionBuilder) :
              base(sp, dataSource, "AdvancedSettings")
        {
            _connectionBuilder = connectionBuilder ?? throw new ArgumentNullException("connectionBuilder");
            InitializeComponents();
            var cb = _connectionBuilder as IConnectionBuilder;
            if (cb != null)
            {
                // Both events share one handler, and the grid is created in InitializeComponents
                // just before, so it already exists when either event calls Refresh.
                cb.ConnectionPropertyChanged += Refresh;
                cb.ConnectionStringChanged += Refresh;
            }
        }

        void Refresh(object sender, EventArgs e)
        {
            _propertyGridAdvancedProperties.Refresh();
        }

        private void InitializeComponents()
        {
            // The grid takes the font that the renderer reports for LabelEx controls.
            var ControlRenderer = new ControlRendering(ServiceProvider, null);
            var li = ControlRenderer.ControlInfo(typeof(LabelEx));
            using (new SuspendLayoutTransaction(this))
            {
                this.AutoScroll = true;
                this.Dock = DockStyle.Fill;
                _propertyGridAdvancedProperties = new PropertyGrid();
                _propertyGridAdvancedProperties.Font = li.Font;
                _propertyGridAdvancedProperties.Dock = DockStyle.Fill;
                _propertyGridAdvancedProperties.ToolbarVisible = false;
                _propertyGridAdvancedProperties.HelpVisible = true;
                _propertyGridAdvancedProperties.SelectedObject = _connectionBuilder;
                this.Controls.Add(_propertyGridAdvancedProperties);
            }
            _isInitialized = true;
        }

        public override Guid UserContext => SmartPanelContexts.ReportDataSourceSPGeneralAdvancedSettingsContext;

        protected override void Dispose(bool disposing)
        {
            // The handlers are removed only on explicit disposal, so the builder's events stop
            // referencing this page and its grid.
            if (disposing)
            {
                var cb = _connectionBuilder as IConnectionBuilder;
                if (cb != null)
                {
                    cb.ConnectionPropertyChanged -= Refresh;
                    cb.ConnectionStringChanged -= Refresh;
                }
            }
            base.Dispose(disposing);
        }
    }
}
