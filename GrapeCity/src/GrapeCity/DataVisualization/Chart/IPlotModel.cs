/*
 * Read-only view model of one plot, exposing its name, option, raw items, point models and overlay
 * models.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IPlotModel : IViewModel
	{
		List<object> items { get; }
		List<IPointModel> points { get; }
		string name { get; }
		IPlotOption option { get; }
		List<IOverlayModel> overlays { get; }

	}
}
