using System.ComponentModel;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// The property grid's converter for a control's RectangleF bounds, shown as its parts (written from its caller, ARControl's attribute).
	/// </summary>
	internal class RectangleFConverter : ExpandableObjectConverter
	{
	}
}
