using System.ComponentModel;

namespace GrapeCity.ActiveReports.AR.TypeConverters
{
	/// <summary>
	/// The property grid's converter for a control's SizeF, shown as its width and height (written
	/// from its caller, ARControl's attribute).
	/// </summary>
	internal class SizeFConverter : ExpandableObjectConverter
	{
	}
}
