/*
 * Offers the DataElementOutput choices that suit the edited report item's runtime type. Text
 * items, tablixes, charts and subreports get NoOutput, Output and Auto. Maps get NoOutput and
 * Output, and any other instance gets every enum value.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal class DataElementOutputTypeConverter : EnumConverter
	{
		public DataElementOutputTypeConverter(Type type) : base(type)
		{
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// An instance that is not a ReportItem becomes null, matches no type test and falls
			// through to the full enum list.
			var item = context.Instance as ReportItem;
			if (item is TextItem || item is Tablix || item is Chart || item is Subreport)
			{
				return new TypeConverter.StandardValuesCollection(new []{DataElementOutput.NoOutput, DataElementOutput.Output, DataElementOutput.Auto });
			}
			if (item is Map)
			{
				return new TypeConverter.StandardValuesCollection(new[] { DataElementOutput.NoOutput, DataElementOutput.Output });
			}
			return new TypeConverter.StandardValuesCollection(Enum.GetValues(typeof(DataElementOutput)));
		}
	}
}
