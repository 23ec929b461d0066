using System.ComponentModel;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// The property grid's converter for a textbox's SummaryGroup, the name of a group header
	/// (written from its caller, TextBox's attribute): the name is edited as text.
	/// </summary>
	internal class GroupNameConverter : StringConverter
	{
	}
}
