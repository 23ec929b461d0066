/*
 * Vector map layer: its spatial elements, color scale ranges and data-element export settings,
 * plus ProcessLegend, which turns a given legend into legend items.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IMapVectorLayer : IMapLayer
	{
		IEnumerable<IMapSpatialElement> Elements { get; }
		IEnumerable<IMapColorScaleElement> ColorScaleElements { get; }
		IEnumerable<IMapLegendItem> ProcessLegend(IMapLegend legend);

		string DataElementName { get; }
		DataElementOutput DataElementOutput { get; }
	}
}
