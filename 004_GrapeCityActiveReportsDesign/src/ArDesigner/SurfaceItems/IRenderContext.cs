/*
 * Carries the GDI+ Graphics that surface items render into.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	internal interface IRenderContext
	{
		Graphics Graphics { get; }
	}
}
