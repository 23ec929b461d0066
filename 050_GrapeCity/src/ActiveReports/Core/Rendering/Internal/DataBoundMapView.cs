using System.Linq;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data;
using Map = GrapeCity.ActiveReports.PageReportModel.Map;
using MapDataBoundView = GrapeCity.ActiveReports.PageReportModel.MapDataBoundView;
using MapVectorLayer = GrapeCity.ActiveReports.Rendering.Components.Map.MapVectorLayer;
using IMap = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.IMap;
using IMapSpatialElement = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.IMapSpatialElement;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// A model that encompasses all the properties for rendering
	/// a Map DataBoundView item.
	/// </summary>
	internal class DataBoundMapView : MapViewBase<MapDataBoundView>
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="definition">The original definition of the report component</param>
		/// <param name="map">The map component</param>
		/// <param name="evaluator">IExpressionEvaluatorService</param>
		public DataBoundMapView(MapDataBoundView definition,IMap map, IExpressionEvaluatorService evaluator) : base(definition, map, evaluator)
		{
		}

		/// <inheritdoc cref="MapViewBase{T}.SelectSpatialElements"/>
		protected override IEnumerable<IMapSpatialElement> SelectSpatialElements(
			MapDataBoundView definition, IMap map, IExpressionEvaluatorService evaluator)
		{
			// Only vector layers that pass IsLayerVisible contribute elements; other layer types
			// are skipped without error.
			return map.Layers.OfType<MapVectorLayer>()
				.Where(IsLayerVisible)
				.SelectMany(layer =>
				{
					// Elements are snapshotted into an array so each data row can be paired with
					// the element at the same index. This assumes the data list is no longer than
					// the element list, otherwise indexing throws.
					var elements = layer.Elements.ToArray();
					// The pairing keeps index alignment before filtering, so rows that are not
					// data bound are dropped without shifting later elements.
					return layer.DataProvider.Data
						.Select((sd, i) => new SpatialDataPair<SpatialData, IMapSpatialElement>(sd, elements[i]))
						.Where(pair => pair.Data.IsDataBound)
						.Select(pair => pair.Element);
				});
		}
	}
}
