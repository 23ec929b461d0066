using System.ComponentModel;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// The property grid's converter for a control's PointF location, shown as its X and Y (written from its caller, ARControl's attribute).
	/// </summary>
	internal class PointFConverter : ExpandableObjectConverter
	{
	}
}
