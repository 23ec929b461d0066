/*
 * Mutable per-point record of a marker's position, measured label size and label text, filled
 * during layout and read when drawing.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Core.Rendering.Tablix2;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;


namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2 {
internal sealed class MarkerLayout {
	public PointF Position;
	public SizeF BoundRect;
	public string Text;
}
}
