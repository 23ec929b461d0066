using System.ComponentModel;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// The property grid's converter for a ReportInfo's FormatString (written from its caller,
	/// ReportInfo's attribute): the format is edited as text.
	/// </summary>
	internal class ReportInfoFormatStringTypeConverter : StringConverter
	{
	}
}
