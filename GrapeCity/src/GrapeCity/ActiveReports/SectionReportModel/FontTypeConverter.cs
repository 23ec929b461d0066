using System.ComponentModel;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// The property grid's converter for an input field's Font (written from its caller,
	/// InputFieldText's attribute): the font is shown with its members.
	/// </summary>
	internal class FontTypeConverter : ExpandableObjectConverter
	{
	}
}
