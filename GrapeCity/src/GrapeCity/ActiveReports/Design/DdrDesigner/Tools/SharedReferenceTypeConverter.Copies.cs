using System;
using System.ComponentModel;
using System.Collections;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Limits data output to NoOutput and Output and blocks free-text input; the parameterless
	/// constructor binds it to DataElementOutput.
	/// </summary>
	internal class DataInstanceElementOutputTypeConverter : EnumConverter
	{
		public DataInstanceElementOutputTypeConverter() : this(typeof( GrapeCity.ActiveReports.PageReportModel.DataElementOutput )) 
		{}

		public DataInstanceElementOutputTypeConverter(Type type) : base(type)
		{}

		/// <summary>
		/// We need to block free-text input for this editor and force selection from the list
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// We support a limited set of choices for data element output. The visible options are Output
		/// and NoOutput.
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// Outside a container-backed context the list is null, so no drop-down values are
			// offered.
			if (context != null && context.Container != null)
			{
				return new StandardValuesCollection(new GrapeCity.ActiveReports.PageReportModel.DataElementOutput[] {
                    GrapeCity.ActiveReports.PageReportModel.DataElementOutput.NoOutput,                        
                    GrapeCity.ActiveReports.PageReportModel.DataElementOutput.Output                        
                });
			}

			return null;
		}
	}
}
