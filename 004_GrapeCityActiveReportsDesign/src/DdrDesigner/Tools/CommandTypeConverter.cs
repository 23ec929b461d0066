/*
 * Limits which query command types the designer offers for a data set, based on the data provider
 * of the data source that its query names. The provider is read from the data source's own
 * connection properties or from the shared data source it references. JSON, XML, EXCEL and SQLITE
 * get only Text, and most other providers get Text and StoredProcedure. OLEDB, or a query naming
 * no known data source, falls back to every enum value.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class CommandTypeConverter : EnumConverter
	{
		public CommandTypeConverter() : this(typeof(QueryCommandType))
		{
		}
		/// <summary>Converter constructor</summary>
		/// <param name="type">Enum type</param>
		public CommandTypeConverter(Type type)
			: base(type)
		{
		}

		/// <summary>
		/// Returning true makes the property grid offer only the listed values, with no free-text
		/// entry.
		/// </summary>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext? context)
		{
		    // Without a container this returns null. Instance is cast to DataSet, so any other
		    // instance type throws.
		    if (context?.Container == null) return null;
		    var query = ((DataSet)context.Instance).Query;
		    if (query != null)
		    {
		        var host = ReportHelper.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;
		        var report = ReportHelper.GetReportFromServiceProvider(host);
		        foreach (DataSource ds in report.DataSources)
		        {
		            // Names match case-insensitively, so "Sales" matches "sales".
		            if (string.Compare(query.DataSourceName, ds.Name, true) == 0)
		            {
		                var provider = GetDataProvider(ds, host);
		                if (string.Compare(provider, "JSON", true) == 0 || string.Compare(provider, "XML", true) == 0 || string.Compare(provider, "EXCEL", true) == 0 || string.Compare(provider, "SQLITE", true) == 0)
		                {
		                    return new StandardValuesCollection(new[] { QueryCommandType.Text });
                        }
                        // A null provider, from a failed shared load, also differs from "OLEDB"
                        // and so gets Text and StoredProcedure. OLEDB leaves the loop and ends at
                        // the base list.
                        if (string.Compare(provider, "OLEDB", true) != 0)
		                {
		                    return new StandardValuesCollection(new[] { QueryCommandType.Text, QueryCommandType.StoredProcedure });
		                }
		            }
		        }
            }
		    return base.GetStandardValues(context);
		}

		private string GetDataProvider(DataSource dataSource, IServiceProvider serviceProvider)
		{
			if (string.IsNullOrEmpty(dataSource.DataSourceReference))
			{
				return dataSource.ConnectionProperties.DataProvider;
			}

		    // The error message is discarded, and a failed load yields a null provider.
		    var ds = DataWizard.LoadSharedDataSource(serviceProvider, dataSource.DataSourceReference, out var errorMessage);
		    if (ds == null)
		    {
                return null;
            }
			return ds.ConnectionProperties.DataProvider;
		}
	}
}
