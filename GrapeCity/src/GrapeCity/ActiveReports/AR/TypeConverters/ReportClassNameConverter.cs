using System.ComponentModel;

namespace GrapeCity.ActiveReports.AR.TypeConverters
{
	/// <summary>
	/// The property grid's converter for a class name of a section report control (written from its
	/// callers' attributes): the name is edited as text.
	/// </summary>
	internal class ReportClassNameConverter : StringConverter
	{
	}
}
