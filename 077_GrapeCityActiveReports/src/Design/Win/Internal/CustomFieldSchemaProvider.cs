/*
 * Supplies schema fields built from a data set's custom fields, but only for data sources that use
 * the Object provider; any other provider yields an empty array. Each key/value entry becomes a
 * string-typed field, and the result is returned as an already completed task.
 */
using System;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class CustomFieldSchemaProvider : SchemaProviderBase
	{
		/// <summary>
		/// No wizard settings are needed, so the base class receives null.
		/// </summary>
		public CustomFieldSchemaProvider() : base(null)
        {
		}

        internal override Task<GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField[]> GetFieldsAsync(DataSetNode dataset, PageReportModel.DataSource dataSource)
        {
			if(dataSource.ConnectionProperties.DataProvider != DataSourceDescriptor.Object.Provider)
				return Task.FromResult(new ISchemaField[] { });

			return Task.FromResult(dataset.CustomFields.Select(c => new CustomSchemaField(c.Key, c.Value)).Cast<ISchemaField>().ToArray());
        }

		private sealed class CustomSchemaField : ISchemaField
		{
			public CustomSchemaField(string name, string fieldValue)
			{
				Name = name;
				Value = fieldValue;
			}

		    public string Name { get; }
			public string Value { get; }
			public Type DataType => typeof(string);
		}
	}
}
