/*
 * Limits the command types offered for a data set's query in a property grid, based on the data
 * provider of the data source that the query names. GetStandardValues gets the report through the
 * designer host and matches the query's DataSourceName against each data source name, ignoring
 * case. It gets the provider through GetDataProvider, either from the source's own connection
 * properties or from a shared data source. JSON, XML, EXCEL and SQLITE get Text only, and other
 * providers except OLEDB get Text and StoredProcedure. OLEDB, or no match, falls back to the full
 * enum list.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class CommandTypeConverter : EnumConverter
	{
		public CommandTypeConverter() : this(typeof(QueryCommandType))
		{
		}

		public CommandTypeConverter(Type type) : base(type)
		{
		}

		/// <summary>
		/// Returning true makes the list exclusive, so the grid accepts only the listed command
		/// types.
		/// </summary>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			if (context != null && context.Container != null)
			{
				// The edited instance is cast straight to DataSet, so any other instance type
				// throws InvalidCastException here.
				var dsQuery = ((DataSet)context.Instance).Query;
				if (dsQuery != null)
				{
					var host = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;
					foreach (DataSource dataSource in DesignerHelpers.GetReportFromServiceProvider(host).DataSources)
					{
						if (string.Compare(dsQuery.DataSourceName, dataSource.Name, true) == 0)
						{
							string dataProvider = GetDataProvider(dataSource, host);
							// The comparisons ignore case, so a provider stored as "json" or
							// "Sqlite" still counts as text-only and gets a single choice.
							if (string.Compare(dataProvider, "JSON", true) == 0 || string.Compare(dataProvider, "XML", true) == 0 ||
								string.Compare(dataProvider, "EXCEL", true) == 0 || string.Compare(dataProvider, "SQLITE", true) == 0)
							{
								return new StandardValuesCollection(new[]{QueryCommandType.Text});
							}
							// A null provider, such as one from a shared data source that failed
							// to load, is not equal to "OLEDB", so it also gets Text and
							// StoredProcedure.
							if (string.Compare(dataProvider, "OLEDB", true) != 0)
							{
								return new StandardValuesCollection(new[] { QueryCommandType.Text, QueryCommandType.StoredProcedure });
							}
						}
					}
				}
				// Reached when Query is null, when no data source name matches, or when the
				// matched provider is OLEDB; the base EnumConverter then lists every
				// QueryCommandType value.
				return base.GetStandardValues(context);
			}
			return null;
		}

		private string GetDataProvider(DataSource dataSource, IServiceProvider serviceProvider)
		{
			// With no shared reference, the provider is stored inline in the data source's
			// connection properties.
			if (string.IsNullOrEmpty(dataSource.DataSourceReference))
			{
				return dataSource.ConnectionProperties.DataProvider;
			}

			// The out value from the load is discarded; a null shared source yields a null
			// provider rather than an exception.
			var sharedDataSource = ReportExplorer2.LoadSharedDataSource(serviceProvider, dataSource.DataSourceReference, out _);
			return sharedDataSource?.ConnectionProperties.DataProvider;
		}
	}
}
