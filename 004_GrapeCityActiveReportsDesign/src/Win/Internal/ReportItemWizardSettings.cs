/*
 * Carries the inputs a report item wizard is built from: the map from each data set descriptor to
 * its schema fields, plus the IsDndApiCall flag, which stays false unless the two-argument
 * constructor sets it.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ReportItemWizardSettings
	{
		public Dictionary<DataSetFieldMapper.DataSetDescriptor, ISchemaField[]> DataSetFields { get; }

		public bool IsDndApiCall { get; }

		public ReportItemWizardSettings(Dictionary<DataSetFieldMapper.DataSetDescriptor, ISchemaField[]> dataSetFields)
		{
			DataSetFields = dataSetFields;
		}

		public ReportItemWizardSettings(Dictionary<DataSetFieldMapper.DataSetDescriptor, ISchemaField[]> dataSetFields, bool isDndApiCall)
			: this(dataSetFields)
		{
			IsDndApiCall = isDndApiCall;
		}
	}
}
