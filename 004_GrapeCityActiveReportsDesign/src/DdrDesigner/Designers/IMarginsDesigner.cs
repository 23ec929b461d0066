/*
 * Designer exposing settable design margins, kept in an obsolete region.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	#region obsolete

	internal interface IMarginsDesigner
	{
		DesignMargins Margins { get; set; }
	}

	#endregion obsolete
}
