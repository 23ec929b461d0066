using System.ComponentModel;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// The property grid's converter for a control's or section's DataField: the field name is edited as text (written from its callers, the section report controls' attributes).
	/// </summary>
	internal class DataFieldConverter : StringConverter
	{
	}
}
