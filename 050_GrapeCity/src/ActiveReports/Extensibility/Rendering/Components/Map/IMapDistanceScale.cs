/*
 * Dockable distance scale for a map: scale and border colors and a scale factor.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IMapDistanceScale : IMapDockableSubItem
	{
		Color ScaleColor { get; }
		Color ScaleBorderColor { get; }
		double ScaleFactor { get; }
	}
}
