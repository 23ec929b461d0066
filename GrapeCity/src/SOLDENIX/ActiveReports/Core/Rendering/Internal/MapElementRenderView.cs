/*
 * Picks the spatial elements that a map element view centres on: the elements of one named vector
 * layer, optionally narrowed to those whose data matches every field binding. The result feeds the
 * bounds and centre that the base view computes lazily, so none of this runs until CenterX or
 * CenterY is first read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data;
using GrapeCity.Enterprise.Data.Expressions;
using static GrapeCity.ActiveReports.PageReportModel.MapElementView;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class MapElementRenderView : MapViewBase<GrapeCity.ActiveReports.PageReportModel.MapElementView>
	{
		public MapElementRenderView(GrapeCity.ActiveReports.PageReportModel.MapElementView definition, IMap map, IExpressionEvaluatorService evaluator)
			: base(definition, map, evaluator)
		{
		}

		protected override IEnumerable<IMapSpatialElement> SelectElements(GrapeCity.ActiveReports.PageReportModel.MapElementView definition, IMap map, IExpressionEvaluatorService evaluator)
		{
			// A null layer name selects no elements.
			var layerName = evaluator.Evaluate<string>(definition.LayerName);
			if (layerName == null)
				return Array.Empty<IMapSpatialElement>();

			// Layer names match case-insensitively under the invariant culture, and if several
			// layers share a name the first one wins.
			var layer = map.Layers.FirstOrDefault(x => StringComparer.InvariantCultureIgnoreCase.Equals(x.Name, layerName));
			if (layer == null || !IsLayerVisible(layer))
				return Array.Empty<IMapSpatialElement>();

			// Only a vector layer that is visible at the view's zoom supplies elements, so any
			// other layer type yields none.
			if (!(layer is GrapeCity.ActiveReports.Rendering.Components.Map.MapVectorLayer vectorLayer))
				return Array.Empty<IMapSpatialElement>();

			// With no bindings, every element of the layer is selected.
			if (definition.MapBindingFieldPairs.Count == 0)
				return vectorLayer.Elements.ToArray();

			// Each binding becomes a pair of a field reference built from the evaluated field name
			// (a name of Region gives #Region) and the evaluated binding value. Pairs whose field
			// name is null or empty are dropped, and if all of them are dropped, the All test
			// below passes for every element.
			var bindings = definition.MapBindingFieldPairs.Select(p =>
			{
				var fieldName = evaluator.Evaluate(p.FieldName, default(string));
				return new Tuple<ExpressionInfo, object>(
					!string.IsNullOrEmpty(fieldName) ? ExpressionInfo.FromString($"#{fieldName}") : null,
					evaluator.Evaluate(p.BindingExpression));
			}).Where(p => p.Item1 != null).ToArray();

			var elements = vectorLayer.Elements.ToArray();
			// The data item at index ix is paired with the element at the same index. An element
			// is kept only if, for each binding, evaluating the field in its data item's scope is
			// equal to the binding value by object.Equals.
			return
				vectorLayer.DataProvider.Data
					.Select((spatialData, ix) => new Tuple<SpatialData, IMapSpatialElement>(spatialData, elements[ix]))
					.Where(x => bindings.All(binding => Equals(x.Item1.Scope.Evaluate(binding.Item1), binding.Item2)))
					.Select(x => x.Item2);
		}
	}
}
