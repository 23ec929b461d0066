using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// This is a basic enum converter for data element output that limits the available
	/// choices depending on the report item being edited.
	/// </summary>
	/// <exclude/>
	internal class DataElementOutputTypeConverter : EnumConverter
	{
		public DataElementOutputTypeConverter( Type type ) : base( type)
		{}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// A null context throws here, because context.Instance is read without a check.
		/// </summary>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// scope the choices of available enums down depending on the report item. 	
			ReportItem item = context.Instance as ReportItem;
			// Text items, tablixes, charts and subreports also get Auto; maps get only NoOutput
			// and Output.
			if ( item is TextItem || item is Tablix || item is PageReportModel.Chart || item is Subreport )
			{
				return new StandardValuesCollection(new PageReportModel.DataElementOutput[] {
					PageReportModel.DataElementOutput.NoOutput,                        
					PageReportModel.DataElementOutput.Output,
					PageReportModel.DataElementOutput.Auto
				});
			}
			else if ( item is Map )
			{
				return new StandardValuesCollection(new PageReportModel.DataElementOutput[] {
					PageReportModel.DataElementOutput.NoOutput,                        
					PageReportModel.DataElementOutput.Output
				});
			}

            // defaults for all other report items
			return new StandardValuesCollection(Enum.GetValues(typeof(PageReportModel.DataElementOutput)));
		}
	}  

}
