/*
 * Sets IsStacked100Pct so AreaSeriesBase rescales each stack before 3D area drawing.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class AreaOffset3DRenderer : Area3DRenderer
	{
		public AreaOffset3DRenderer()
		{
			IsStacked100Pct = true;
		}
	}
}
