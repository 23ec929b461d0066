/*
 * Collects, from each map vector layer that passes the visibility check, the spatial elements
 * whose matching data entries are data-bound. Data entries and elements are matched only by their
 * position within each layer.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class MapDataBoundElements : MapViewBase<GrapeCity.ActiveReports.PageReportModel.MapDataBoundView>
    {
        public MapDataBoundElements(
            GrapeCity.ActiveReports.PageReportModel.MapDataBoundView mapDataBoundView,
            IMap map,
            IExpressionEvaluatorService evaluator) : base(mapDataBoundView, map, evaluator)
        {
        }

        protected override IEnumerable<IMapSpatialElement> SelectElements(
            GrapeCity.ActiveReports.PageReportModel.MapDataBoundView mapView,
            IMap map,
            IExpressionEvaluatorService evaluator)
        {
            // The i-th data entry is paired with the i-th element of the array snapshot, so a
            // layer must not have more data entries than elements or the index lookup fails;
            // elements whose entries are not data-bound are left out.
            return from layer in map.Layers.OfType<MapVectorLayer>().Where(IsLayerVisible)
                let elements = layer.Elements.ToArray()
                from data in layer.DataProvider.Data.Select((data, i) => new { Data = data, Element = elements[i] }).Where(x => x.Data.IsDataBound)
                select data.Element;
        }
    }
}
