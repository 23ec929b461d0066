using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Data;

namespace GrapeCity.ActiveReports.AR.TypeConverters
{
	/// <summary>
	/// The section designer's converter for a control's or group header's DataField (written from its callers, the
	/// control and section designers, declared in no file of the tree): the name is typed, or chosen from the fields of
	/// the report being designed, its calculated fields and the fields its data source gives.
	/// </summary>
	internal sealed class ReportFieldNameConverter : StringConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => false;

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			var names = new List<string>();
			if ((context?.GetService(typeof(IDesignerHost)) as IDesignerHost)?.RootComponent is SectionReport report)
			{
				names.AddRange(report.CalculatedFields.OfType<Field>().Select(field => field.Name));
				try
				{
					// The bound fields come from the data source, which may be unreachable at design time.
					names.AddRange(report.Fields.OfType<Field>().Select(field => field.Name));
				}
				catch (Exception)
				{
				}
			}
			return new StandardValuesCollection(names.Where(name => !string.IsNullOrEmpty(name)).Distinct().OrderBy(name => name, StringComparer.CurrentCultureIgnoreCase).ToArray());
		}
	}
}
