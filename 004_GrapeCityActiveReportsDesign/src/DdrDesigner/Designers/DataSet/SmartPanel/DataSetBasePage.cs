using System;
using System.Linq;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
    using Controls = Services.UI.DesignerActionUI.Controls;

    /// <summary>
    /// Base DesignerActionPage for data set smart panel pages
    /// </summary>
    internal partial class DataSetBasePage : DesignerActionPage
    {
        /// <summary>
        /// Never null after construction; the constructor throws otherwise.
        /// </summary>
        private readonly DataSetDesigner _designer;
        private readonly IDataSet _dataSet;
        private readonly Controls.IUserMessageProvider _userMessageProvider;

        /// <summary>
        /// Constructs an instance of DataSetBasePage class
        /// </summary>
        /// <param name="serviceProvider">Services provider object.</param>
        /// <param name="dataSet">Data set to which this page corresponds.</param>
        /// <param name="panelName">Panel name.</param>
        protected DataSetBasePage(IServiceProvider serviceProvider, IDataSet dataSet, string panelName)
            : base(serviceProvider, panelName)
        {
            if (dataSet is null)
            {
                throw new ArgumentNullException(nameof(dataSet));
            }
            _dataSet = dataSet;
            // Obtains or creates the designer for this data set; a null result is treated as a
            // fatal setup error.
            _designer = DataSetSmartPanelBuilder.EnsureDataSetDesigner(serviceProvider, dataSet);
            if (_designer is null)
            {
                throw new InvalidOperationException("Can't get IDesigner for data set smart panel");
            }

            // May be null when the service is not registered; derived pages must check before use.
            _userMessageProvider = serviceProvider.GetService(typeof(Controls.IUserMessageProvider)) as Controls.IUserMessageProvider;
            var stackLayoutManager = new StackLayoutManager(this, serviceProvider)
            {
                Direction = StackLayoutDirection.Vertical
            };
            // Registered for disposal together with the page.
            ComponentsToDispose.Add(stackLayoutManager);
        }

        /// <summary>
        /// Gets FieldsPage of this smart panel
        /// </summary>
        protected DatasetFieldsListPage FieldsPage => GetPage<DatasetFieldsListPage>();

        /// <summary>
        /// Gets ParametersPage of this smart panel
        /// </summary>
        protected DataSetParametersPage ParametersPage => GetPage<DataSetParametersPage>();

        
        /// <summary>
        /// Finds a sibling page of type T among the wizard steps of this page's group; returns null
        /// if none, and requires Step to be assigned.
        /// </summary>
        private T GetPage<T>() where T : DataSetBasePage
        {
            return Step.Group.Steps.Cast<WizardStep>()
                .Select(x => x.Page)
                .FirstOrDefault(page => page is T) as T;
        }


        /// <summary>
        /// Gets DataSetDesigner instance for current data set
        /// </summary>
        protected DataSetDesigner Designer => _designer;

        /// <summary>
        /// Gets DataSet instance for current data set
        /// </summary>
        protected IDataSet DataSet => _dataSet;

        /// <summary>
        /// Gets UserMessageProvider service object
        /// </summary>
        protected Controls.IUserMessageProvider UserMessageProvider => _userMessageProvider;
    }
}
