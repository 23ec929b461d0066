/*
 * Turns a map report item into data-engine regions: one simple region holding the expressions used
 * by the map's own properties, sub-items and unbound layers; one simple region per data region
 * that vector layers bind to; and one list per vector layer whose spatial data is a data set.
 * Build drives the walk. ItemFields, GridLinesFields and ViewFields gather property expressions,
 * and BuildMember turns a data region's member chain into nested grouped lists. Data sets are
 * requested on the shared child context only for top-level maps, and only when the lazily
 * projected region sequences are enumerated.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using Filter = GrapeCity.Enterprise.Data.DataEngine.Definitions.Filter;
using Group = GrapeCity.Enterprise.Data.DataEngine.Definitions.Group;
using List = GrapeCity.Enterprise.Data.DataEngine.Definitions.List;
using Sort = GrapeCity.Enterprise.Data.DataEngine.Definitions.Sort;

namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
	public static partial class ReportBuilder
	{
		private static partial class Map
		{
			public static IEnumerable<Region> Build(Context parentContext, GrapeCity.ActiveReports.PageReportModel.Map mapItem, bool isTopLevel)
			{
				GrapeCity.ActiveReports.PageReportModel.Map map = mapItem;
				bool topLevel = isTopLevel;
				// Every data region and spatial data set list built below shares this one child
				// context, made from the map item.
				Context ctx = parentContext.MakeChildContext((ReportItem)map);
				// Vector layers that name a MapDataRegionName are left out here because their
				// fields go into that data region's content instead. Other layer kinds and unbound
				// vector layers feed the map's own field list.
				IEnumerable<MapLayer> layers = from layer in (IEnumerable<MapLayer>)map.MapLayers
					select new { layer, vectorLayer = layer as MapVectorLayer } into pair
					where pair.vectorLayer == null || string.IsNullOrEmpty(pair.vectorLayer.MapDataRegionName)
					select pair.layer;
				// The three singular sub-items may be null. ItemFields returns no expressions for
				// a null item, so the array needs no filtering.
				IEnumerable<MapSubItem> subItems = new MapSubItem[] { map.MapColorScale, map.MapDistanceScale, map.MapViewport }.Concat<MapSubItem>(map.MapTitles.Cast<MapSubItem>()).Concat<MapSubItem>(map.MapLegends.Cast<MapSubItem>());
				// Uniq collapses expressions referenced by more than one property, so the map's
				// simple region lists each expression once. Unbound vector layers contribute
				// through LayerFields; other layers contribute only their visibility, zoom and
				// transparency settings.
				ExpressionInfo[] fields = EnumerableExtensions2.Uniq<ExpressionInfo>(ReportBuilder.Concat<ExpressionInfo>(ReportBuilder.Fields((ReportItem)map), ReportBuilder.Fields(map.AccessibleDescription), ReportBuilder.Fields(map.TileLanguage, map.ShadowIntensity, map.TextAntiAliasingQuality, map.AntiAliasing), ReportBuilder.Fields(map.PageBreak), ReportBuilder.Fields(map.ActionInfo), ReportBuilder.MapOrDefault<MapBorderSkin, IEnumerable<ExpressionInfo>>(map.MapBorderSkin, (Func<MapBorderSkin, IEnumerable<ExpressionInfo>>)((MapBorderSkin borderSkin) => ReportBuilder.Concat<ExpressionInfo>(ReportBuilder.Fields(borderSkin.Style), ReportBuilder.Fields(borderSkin.MapBorderSkinType)))), ReportBuilder.Fields(subItems.SelectMany<MapSubItem, ExpressionInfo>((Func<MapSubItem, IEnumerable<ExpressionInfo>>)ItemFields)), ReportBuilder.Fields(layers.SelectMany<MapLayer, ExpressionInfo>((Func<MapLayer, IEnumerable<ExpressionInfo>>)((MapLayer layer) => (layer is MapVectorLayer mapVectorLayer) ? LayerFields(mapVectorLayer) : ReportBuilder.Fields(layer.VisibilityMode, layer.MinimumZoom, layer.MaximumZoom, layer.Transparency))))));
				// Layers bound to the same region name form one group, so two layers naming
				// "Region1" yield one data region whose fields combine both layers. The region is
				// looked up by name with FirstOrDefault, so among duplicate names the first one
				// wins.
				var dataRegions = from vectorLayer in map.MapLayers.OfType<MapVectorLayer>()
					where !string.IsNullOrEmpty(vectorLayer.MapDataRegionName)
					group vectorLayer by vectorLayer.MapDataRegionName into layerGroup
					select new { DataRegion = map.MapDataRegions.FirstOrDefault<MapDataRegion>((Func<MapDataRegion, bool>)((MapDataRegion region) => region.Name == layerGroup.Key)), Fields = LayerFields((IEnumerable<MapVectorLayer>)layerGroup) };
				// Every vector layer whose spatial data is a MapSpatialDataSet gets its own list,
				// bound or not. The layer name is kept so lists over the same data set get
				// distinct names. Other kinds of spatial data yield nothing here.
				var spatialDataSets = from vectorLayer in map.MapLayers.OfType<MapVectorLayer>()
					select new { Name = vectorLayer.Name, MapSpatialData = vectorLayer.MapSpatialData as MapSpatialDataSet } into item
					where item.MapSpatialData != null
					select item;
				// The map's own region comes first, then data regions in group order, then spatial
				// data set lists in layer order. The Select projections are lazy, so
				// BuildDataRegion and BuildDataSet, with their data set requests, run only when
				// these sequences are enumerated.
				return Concat<Region>(new Region[1]
				{
					new SimpleRegion(map.Name, null, new Content(fields, null))
				}, dataRegions.Select(item => BuildDataRegion(ctx, map, item.DataRegion, item.Fields, topLevel)), spatialDataSets.Select(item => BuildDataSet(ctx, map, item.MapSpatialData, topLevel, item.Name)));
			}

			/// <summary>
			/// Builds an unfiltered, ungrouped, unsorted list whose detail content holds the
			/// layer's spatial data fields. Its name joins map, layer and data set names: map
			/// "Map1", layer "Layer1" and data set "States" give "Map1.Layer1.States".
			/// </summary>
			private static Region BuildDataSet(Context context, GrapeCity.ActiveReports.PageReportModel.Map mapItem, MapSpatialDataSet spatialDataSet, bool isTopLevel, string layerName)
			{
				GrapeCity.ActiveReports.PageReportModel.Map map = mapItem;
				MapSpatialDataSet dataSetItem = spatialDataSet;
				bool topLevel = isTopLevel;
				string mapDataRegionName = layerName;
				Context ctx = context;
				Content content = new Content(SpatialDataFields(dataSetItem, ctx), null);
				List simpleRegion = new List(map.Name + "." + mapDataRegionName + "." + (string)dataSetItem.DataSetName, Content.Empty, (IEnumerable<Filter>)ReportBuilder.NoFilters, ReportBuilder.NoGroup, (IEnumerable<Sort>)ReportBuilder.NoSort, content, false);
				// Only a top-level map asks the context for the data set; otherwise the list is
				// returned without a request.
				if (topLevel)
				{
					ctx.RequestDataSet(simpleRegion, (string)dataSetItem.DataSetName, dataSetItem);
				}
				return simpleRegion;
			}

			/// <summary>
			/// Builds the region for one map data region. Its content carries the combined fields
			/// of every layer bound to it, plus the nested lists from its member chain. Its name
			/// joins map and region names, so "Map1" and "Region1" give "Map1.Region1".
			/// </summary>
			private static Region BuildDataRegion(Context context, GrapeCity.ActiveReports.PageReportModel.Map mapItem, MapDataRegion dataRegion, ExpressionInfo[] fields, bool isTopLevel)
			{
				GrapeCity.ActiveReports.PageReportModel.Map map = mapItem;
				MapDataRegion dataSetItem = dataRegion;
				ExpressionInfo[] contentFields = fields;
				bool topLevel = isTopLevel;
				Context ctx = context;
				Content content = new Content(contentFields, BuildMember(dataSetItem.MapMember, contentFields, dataSetItem.Filters));
				SimpleRegion simpleRegion = new SimpleRegion(map.Name + "." + dataSetItem.Name, null, content);
				// As with spatial data sets, the data set is requested only for a top-level map.
				if (topLevel)
				{
					ctx.RequestDataSet(simpleRegion, dataSetItem.DataSetName, dataSetItem);
				}
				return simpleRegion;
			}

			/// <summary>
			/// Converts a report grouping into an engine group and returns null when there is none.
			/// A missing grouping name becomes the empty string.
			/// </summary>
			private static Group Group(Grouping grouping, Filter[] filters)
			{
				if (grouping == null)
				{
					return null;
				}
				return new Group(grouping.Name ?? string.Empty, grouping.GroupExpressions.ToArray(), filters, grouping.Parent);
			}

			/// <summary>
			/// The regions of a map data region's member chain: one list a member, grouped by the
			/// member's grouping (with the data region's filters on the first level), its child
			/// member nested inside under the same fields.
			/// </summary>
			private static IEnumerable<Region> BuildMember(MapMember member, ExpressionInfo[] fields, IEnumerable<PageReportModel.Filter> regionFilters)
			{
				// The recursion stops at the first null member. Because this is an iterator, child
				// levels are built only when enumerated.
				if (member == null)
					yield break;
				// Only the first level receives the region filters; the recursive call passes
				// null, so deeper levels are unfiltered. If the member has no grouping, Group
				// returns null and those filters are dropped as well. Header and detail contents
				// carry the same fields.
				yield return new List(string.Empty, new Content(fields, Enumerable.Empty<Region>()), null,
					Group(member.Group, regionFilters == null ? null : Filters(regionFilters)), null,
					new Content(fields, BuildMember(member.ChildMember, fields, null)), false);
			}

			/// <summary>
			/// Gathers one sub-item's expressions. It starts with the size, location, margin,
			/// z-index and style settings common to sub-items, then adds type-specific blocks. Each
			/// block is fed an as cast, which is null for items of other types.
			/// </summary>
			private static IEnumerable<ExpressionInfo> ItemFields(MapSubItem item)
			{
				if (item == null)
				{
					return Enumerable.Empty<ExpressionInfo>();
				}
				return ReportBuilder.Concat<ExpressionInfo>(ReportBuilder.Fields(item.ZIndex, item.BottomMargin, item.TopMargin, item.RightMargin, item.LeftMargin, item.BottomMargin), ReportBuilder.MapOrDefault<MapSize, IEnumerable<ExpressionInfo>>(item.MapSize, (Func<MapSize, IEnumerable<ExpressionInfo>>)((MapSize size) => ReportBuilder.Fields(size.Width, size.Height, size.Unit))), ReportBuilder.MapOrDefault<MapLocation, IEnumerable<ExpressionInfo>>(item.MapLocation, (Func<MapLocation, IEnumerable<ExpressionInfo>>)((MapLocation location) => ReportBuilder.Fields(location.Left, location.Top, location.Unit))), ReportBuilder.Fields(item.Style), ReportBuilder.MapOrDefault<MapDockableSubItem, IEnumerable<ExpressionInfo>>(item as MapDockableSubItem, (Func<MapDockableSubItem, IEnumerable<ExpressionInfo>>)((MapDockableSubItem dockable) => ReportBuilder.Concat<ExpressionInfo>(ReportBuilder.Fields(dockable.ActionInfo), ReportBuilder.Fields(dockable.Position, dockable.DockOutsideViewport, dockable.Hidden, dockable.ToolTip)))), ReportBuilder.MapOrDefault<MapTitle, IEnumerable<ExpressionInfo>>(item as MapTitle, (Func<MapTitle, IEnumerable<ExpressionInfo>>)((MapTitle title) => ReportBuilder.Fields(title.Text, title.Angle, title.TextShadowOffset))), ReportBuilder.MapOrDefault<MapColorScale, IEnumerable<ExpressionInfo>>(item as MapColorScale, (Func<MapColorScale, IEnumerable<ExpressionInfo>>)((MapColorScale colorScale) => ReportBuilder.Concat<ExpressionInfo>(ReportBuilder.MapOrDefault<MapColorScaleTitle, IEnumerable<ExpressionInfo>>(colorScale.MapColorScaleTitle, (Func<MapColorScaleTitle, IEnumerable<ExpressionInfo>>)((MapColorScaleTitle scaleTitle) => ReportBuilder.Concat<ExpressionInfo>(ReportBuilder.Fields(scaleTitle.Style), ReportBuilder.Fields(scaleTitle.Caption)))), ReportBuilder.Fields(colorScale.NoDataText, colorScale.RangeGapColor, colorScale.HideEndLabels, colorScale.LabelBehavior, colorScale.LabelPlacement, colorScale.LabelFormat, colorScale.LabelInterval, colorScale.ColorBarBorderColor, colorScale.TickMarkLength)))), ReportBuilder.MapOrDefault<MapDistanceScale, IEnumerable<ExpressionInfo>>(item as MapDistanceScale, (Func<MapDistanceScale, IEnumerable<ExpressionInfo>>)((MapDistanceScale distanceScale) => ReportBuilder.Fields(distanceScale.ScaleColor, distanceScale.ScaleBorderColor))), ReportBuilder.MapOrDefault<MapLegend, IEnumerable<ExpressionInfo>>(item as MapLegend, (Func<MapLegend, IEnumerable<ExpressionInfo>>)((MapLegend legend) => ReportBuilder.Concat<ExpressionInfo>(ReportBuilder.MapOrDefault<MapLegendTitle, IEnumerable<ExpressionInfo>>(legend.MapLegendTitle, (Func<MapLegendTitle, IEnumerable<ExpressionInfo>>)((MapLegendTitle legendTitle) => ReportBuilder.Concat<ExpressionInfo>(ReportBuilder.Fields(legendTitle.Style), ReportBuilder.Fields(legendTitle.Caption, legendTitle.TitleSeparator, legendTitle.TitleSeparatorColor)))), ReportBuilder.Fields(legend.TextWrapThreshold, legend.EquallySpacedItems, legend.InterlacedRowsColor, legend.InterlacedRows, legend.AutoFitTextDisabled, legend.Layout)))), ReportBuilder.MapOrDefault<MapViewport, IEnumerable<ExpressionInfo>>(item as MapViewport, (Func<MapViewport, IEnumerable<ExpressionInfo>>)((MapViewport viewport) => ReportBuilder.Concat<ExpressionInfo>(GridLinesFields(viewport.MapParallels), GridLinesFields(viewport.MapMeridians), ViewFields(viewport.MapView), ReportBuilder.MapOrDefault<MapLimits, IEnumerable<ExpressionInfo>>(viewport.MapLimits, (Func<MapLimits, IEnumerable<ExpressionInfo>>)((MapLimits limits) => ReportBuilder.Fields(limits.MinimumX, limits.MinimumY, limits.MaximumX, limits.MaximumY))), ReportBuilder.Fields(viewport.GridUnderContent, viewport.ContentMargin, viewport.SimplificationResolution, viewport.MinimumZoom, viewport.MaximumZoom, viewport.ProjectionCenterY, viewport.ProjectionCenterX, viewport.MapProjection, viewport.MapCoordinateSystem)))));
			}

			/// <summary>
			/// Used for both parallels and meridians; null grid lines contribute nothing.
			/// </summary>
			private static IEnumerable<ExpressionInfo> GridLinesFields(MapGridLines gridLines)
			{
				if (gridLines == null)
				{
					return Enumerable.Empty<ExpressionInfo>();
				}
				return ReportBuilder.Concat<ExpressionInfo>(ReportBuilder.Fields(gridLines.Style), ReportBuilder.Fields(gridLines.LabelPosition, gridLines.ShowLabels, gridLines.Interval, gridLines.Hidden));
			}

			/// <summary>
			/// Zoom is read for every view. A custom view adds its center; an element view adds its
			/// layer name plus each binding pair's field name and binding expression.
			/// </summary>
			private static IEnumerable<ExpressionInfo> ViewFields(MapView view)
			{
				if (view == null)
				{
					return Enumerable.Empty<ExpressionInfo>();
				}
				return ReportBuilder.Concat<ExpressionInfo>(ReportBuilder.Fields(view.Zoom), ReportBuilder.MapOrDefault<MapCustomView, IEnumerable<ExpressionInfo>>(view as MapCustomView, (Func<MapCustomView, IEnumerable<ExpressionInfo>>)((MapCustomView customView) => ReportBuilder.Fields(customView.CenterX, customView.CenterY))), ReportBuilder.MapOrDefault<MapElementView, IEnumerable<ExpressionInfo>>(view as MapElementView, (Func<MapElementView, IEnumerable<ExpressionInfo>>)((MapElementView elementView) => ReportBuilder.Concat<ExpressionInfo>(ReportBuilder.Fields(elementView.LayerName), elementView.MapBindingFieldPairs.SelectMany<MapBindingFieldPair, ExpressionInfo>((Func<MapBindingFieldPair, IEnumerable<ExpressionInfo>>)((MapBindingFieldPair pair) => ReportBuilder.Fields(pair.FieldName, pair.BindingExpression)))))));
			}
		}
	}
}
