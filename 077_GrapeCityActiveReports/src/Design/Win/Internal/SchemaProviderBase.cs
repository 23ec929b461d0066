/*
 * Base for providers that asynchronously list the schema fields of a data set for a given data
 * source, holding the wizard settings for subclasses. The settings may be null, because the custom
 * field provider passes null.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal abstract class SchemaProviderBase
	{
        private DataRegionWizardSettings _settings;

        internal abstract Task<GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField[]>  GetFieldsAsync(DataSetNode dataset, PageReportModel.DataSource dataSource);

		protected SchemaProviderBase(DataRegionWizardSettings settings)
		{
            _settings = settings;
		}

		protected DataRegionWizardSettings Settings
		{
			get
			{
				return _settings;
			}
		}
	}
}
