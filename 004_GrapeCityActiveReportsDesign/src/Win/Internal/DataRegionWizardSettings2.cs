/*
 * Holds the inputs for DataRegionWizard in one of two forms. One is a ready field dictionary. The
 * other is the services, data set definitions and data source needed to load fields later, in
 * which case NeedUpdate starts true.
 */
#nullable enable
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class DataRegionWizardSettings2
    {
        private Dictionary<DataSetFieldMapper.DataSetDescriptor, ISchemaField[]>? _fields;
        public IDataWizardService ReportServices { get; }
        public DataSetDefinition[] DataSets { get; }
        public DataSourceInfo DataSource { get; }
        public ExpressionBuilder? ExpressionBuilder { get; }
        public bool NeedUpdate { get; private set; }
        public bool IsDndApiCall { get; private set; }

        public Dictionary<DataSetFieldMapper.DataSetDescriptor, ISchemaField[]>? DataSetFields
        {
            get { return _fields; }
            // Setting the fields, even to null, marks them as current, so DataRegionWizard stops
            // reloading them.
            set
            {
                _fields = value;
                NeedUpdate = false;
            }
        }

        public DataRegionWizardSettings2(Dictionary<DataSetFieldMapper.DataSetDescriptor, ISchemaField[]>? dataSetFields, bool isDndApiCall = false)
        {
            _fields = dataSetFields;
            IsDndApiCall = isDndApiCall;
        }

        /// <summary>
        /// DataSetFields stays null until DataRegionWizard loads it, and IsDndApiCall keeps its
        /// default of false.
        /// </summary>
        public DataRegionWizardSettings2(IDataWizardService services, DataSetDefinition[] dataSets, DataSourceInfo dataSource, ExpressionBuilder? expressionBuilder)
        {
            NeedUpdate = true;
            ReportServices = services;
            DataSets = dataSets;
            DataSource = dataSource;
            ExpressionBuilder = expressionBuilder;
        }
    }
}
