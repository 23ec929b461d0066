using System.ComponentModel;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// The property grid's converter for an input field's MaxLength (written from its caller,
	/// InputFieldText's attribute): the value is edited as a whole number.
	/// </summary>
	internal class IntegerTypeConverter : Int32Converter
	{
	}
}
