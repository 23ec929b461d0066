/*
 * Two designer engine kinds, Ar and Ddr, hidden from editor browsing.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum DesignerEngine
	{
		Ar,
		Ddr
	}
}
