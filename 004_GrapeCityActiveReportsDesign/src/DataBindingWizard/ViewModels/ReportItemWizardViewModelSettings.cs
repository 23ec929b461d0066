/*
 * Carries the input for the table, tablix, chart and AI-based wizard view models: the map from
 * each data set descriptor to its schema fields, plus one flag.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal class ReportItemWizardViewModelSettings
    {
        public Dictionary<DataSetFieldsMapProvider.DataSetDescriptor, ISchemaField[]> DataSetFields { get; }

        public bool IsDndApiCall { get; }

        public ReportItemWizardViewModelSettings(
            Dictionary<DataSetFieldsMapProvider.DataSetDescriptor, ISchemaField[]> dataSetFields)
        {
            DataSetFields = dataSetFields;
        }

        /// <summary>
        /// The one-argument constructor leaves IsDndApiCall false, and only this overload sets it.
        /// </summary>
        public ReportItemWizardViewModelSettings(
            Dictionary<DataSetFieldsMapProvider.DataSetDescriptor, ISchemaField[]> dataSetFields,
            bool isDndApiCall) : this(dataSetFields)
        {
            IsDndApiCall = isDndApiCall;
        }
    }
}
