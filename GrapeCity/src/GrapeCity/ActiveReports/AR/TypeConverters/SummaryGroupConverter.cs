using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.AR.TypeConverters
{
	/// <summary>
	/// The section designer's converter for a text box's or report info's SummaryGroup (written from its callers, the
	/// control designers, declared in no file of the tree): the name is typed, or chosen from the group headers of the
	/// report being designed.
	/// </summary>
	internal sealed class SummaryGroupConverter : StringConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => false;

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			var report = (context?.GetService(typeof(IDesignerHost)) as IDesignerHost)?.RootComponent as SectionReport;
			if (report == null)
				return new StandardValuesCollection(new string[0]);
			return new StandardValuesCollection(report.Sections.OfType<GroupHeader>().Select(group => group.Name).ToArray());
		}
	}
}
