/*
 * Lets the user choose which data set a report item uses. The constructor checks and stores its
 * arguments, builds the label and combo box, then fills the combo with the names of the data sets
 * of the PageReport being designed. The item's current DataSetName is preselected. When a
 * selection changes or the combo is validated, its text is written back to the item's DataSetName.
 */
using System;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal partial class DataSetNameEditor : DesignerActionContainer
    {
        #region Fields

        private readonly IServiceProvider _serviceProvider;
        private readonly ReportItem _reportItem;

        #endregion

        #region Constructor

        public DataSetNameEditor(IServiceProvider serviceProvider, ReportItem reportItem) : base(serviceProvider)
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException(nameof(serviceProvider));
            }
            if (reportItem == null)
            {
                throw new ArgumentNullException(nameof(reportItem));
            }

            // Both fields must be set before InitializeComponent, because the combo box and label
            // are created with _serviceProvider.
            _serviceProvider = serviceProvider;
            _reportItem = reportItem;

            InitializeComponent();
            // Must follow InitializeComponent, which creates the combo box that this call fills.
            InitializeDataSetsCombo();
        }

        #endregion

        #region Properties

        private ReportItem ReportItem => _reportItem;

        private IServiceProvider ServiceProvider => _serviceProvider;

        #endregion

        #region class Specific methods

        /// <summary>
        /// Returns null when there is no IDesignerHost or its root component is not a PageReport;
        /// the combo then lists no data sets but still shows the current name.
        /// </summary>
        private PageReport GetCurrentReport()
        {
            var designerHost = this.ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;

            if (designerHost == null)
            {
                return null;
            }

            var item = designerHost.RootComponent as PageReport;

            if (item == null)
            {
                return null;
            }

            return item;
        }

        #endregion
    }
}
