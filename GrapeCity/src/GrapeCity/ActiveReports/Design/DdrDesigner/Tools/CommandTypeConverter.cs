using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Provides the list of query command types supported by the data provider of the data set.
	/// </summary>
	internal sealed class CommandTypeConverter : EnumConverter
	{
		/// <summary>
		/// Generic constructor with no type information.
		/// </summary>
		public CommandTypeConverter()
			: this(typeof(GrapeCity.ActiveReports.PageReportModel.QueryCommandType))
		{		}

		/// <summary>
		/// Constructor that retains type information from the base converter. This constructor may not be useful in most cases.
		/// </summary>
		/// <param name="type"></param>
		public CommandTypeConverter(Type type)
			:
			base(type)
		{		}

		/// <summary>
		/// GetStandardValuesExclusive limits the data types to the list provided (no others are permitted)
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// GetStandardValuesSupported notifies the property grid to show the dropdown arrow
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{	
			if (context != null && context.Container != null)
			{
				// Assumes the grid instance is a DataSet; any other instance makes this cast
				// throw.
				Query query = ((DataSet)context.Instance).Query;

				if (query != null)
				{					
                    IDesignerHost host = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;

					PageReportModel.Report report = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetReportFromServiceProvider( host );
					foreach (PageReportModel.DataSource source in report.DataSources)
					{
						// Data source names match case-insensitively.
						if( string.Compare( query.DataSourceName, source.Name, true ) == 0 )
						{
							string dataProvider = GetDataProvider( source, host );
                            // These providers take only Text, matched case-insensitively.
                            if (string.Compare(dataProvider, "JSON", true) == 0 || 
                                string.Compare(dataProvider, "XML", true) == 0 ||
                                string.Compare(dataProvider, "EXCEL", true) == 0 ||
                                string.Compare(dataProvider, "SQLITE", true) == 0)
                            {
                                return new StandardValuesCollection(new GrapeCity.ActiveReports.PageReportModel.QueryCommandType[1]
                                {
                                    GrapeCity.ActiveReports.PageReportModel.QueryCommandType.Text                                    
                                });
							}
							else if( string.Compare( dataProvider, "OLEDB", true ) != 0 )
							{
								return new StandardValuesCollection(new GrapeCity.ActiveReports.PageReportModel.QueryCommandType[]{ 
									GrapeCity.ActiveReports.PageReportModel.QueryCommandType.Text,
									GrapeCity.ActiveReports.PageReportModel.QueryCommandType.StoredProcedure});
                                
							}
						}
					}
				}
				// With no query, no matching source, or an OLEDB provider, the full list is
				// returned.
				return base.GetStandardValues(context);
			}
			
			return null;
		}

		private string GetDataProvider( PageReportModel.DataSource source, IServiceProvider sp )
		{
			// Without a shared reference the provider comes from the inline connection properties;
			// otherwise the shared source is loaded, and a load failure returns null, which then
			// gets Text and StoredProcedure.
			if ( string.IsNullOrEmpty( source.DataSourceReference ) )
			{
				return source.ConnectionProperties.DataProvider;
			}
			else
			{
                string connString;

                PageReportModel.DataSource ds = GrapeCity.ActiveReports.Design.Win.Internal.ReportExplorer2.LoadSharedDataSource( sp, source.DataSourceReference, out connString );

				if (ds == null)
				{
					return null;
				}

				return ds.ConnectionProperties.DataProvider;
			}
		}
	}
}
