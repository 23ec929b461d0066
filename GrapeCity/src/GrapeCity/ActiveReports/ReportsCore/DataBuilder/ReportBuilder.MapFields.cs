/*
 * Gathers the expressions used by a map's vector layers into one array. The collection overload of
 * LayerFields expands each layer through the single-layer overload. That overload draws on the
 * helpers for spatial data, templates, appearance rules, markers and spatial elements, combining
 * their results with Concat. Subclass-specific properties are reached through `as` casts wrapped
 * in MapOrDefault. The helpers keep no state, so they can be called in any order.
 */
namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
	using System.Linq;
	using System.ComponentModel;
	using System.Collections.Generic;

	using GrapeCity.ActiveReports.PageReportModel;

	using GrapeCity.Enterprise.Data.Expressions;

	using LinqExtensions = GrapeCity.ActiveReports.Core.Rendering.Internal.EnumerableExtensions2;

	public static partial class ReportBuilder
	{
		private static partial class Map
		{
			private static ExpressionInfo[] LayerFields(IEnumerable<MapVectorLayer> a)
			{
				// Each layer's sequence is passed through Fields, and the flattened result goes
				// through Uniq. This way an expression shared by several layers, such as one
				// binding field name, is listed once in the returned array.
				return LinqExtensions.Uniq(a.SelectMany(by => Fields(LayerFields(by))));
			}

			/// <summary>
			/// Common vector-layer properties are always listed. The point, line and polygon
			/// branches each depend on an `as` cast, which gives null unless the layer is that
			/// exact subclass. That null is what MapOrDefault receives for the other two branches.
			/// </summary>
			private static IEnumerable<ExpressionInfo> LayerFields(MapVectorLayer a)
			{
				return Concat(
					Fields(
						a.VisibilityMode,
						a.MinimumZoom,
						a.MaximumZoom,
						a.Transparency),
					SpatialDataFields(a.MapSpatialData),
					a.MapBindingFieldPairs.SelectMany(
						cb => Fields(
							cb.FieldName,
							cb.BindingExpression)),
					MapOrDefault(
						a as MapPointLayer,
						cc => Concat(
							TemplateFields(cc.MapPointTemplate),
							PointRulesFields(cc.MapPointRules),
							cc.MapPoints.SelectMany(ElementFields))),
					MapOrDefault(
						a as MapLineLayer,
						cd => Concat(
							TemplateFields(cd.MapLineTemplate),
							MapOrDefault(
								cd.MapLineRules,
								by => Concat(
									AppearanceRuleFields(@by.MapSizeRule),
									AppearanceRuleFields(@by.MapColorRule))),
							Fields(cd.MapLines.SelectMany(ElementFields)))),
					MapOrDefault(
						a as MapPolygonLayer,
						ce => Concat(
							MapOrDefault(
								ce.MapPolygonRules,
								by => AppearanceRuleFields(@by.MapColorRule)),
							TemplateFields(ce.MapPolygonTemplate),
							TemplateFields(ce.MapCenterPointTemplate),
							PointRulesFields(ce.MapCenterPointRules),
							ce.MapPolygons.SelectMany(ElementFields))));
			}

			/// <summary>
			/// The Context is optional. LayerFields calls this without one, so the dataset's field
			/// list is never added on that path.
			/// </summary>
			private static IEnumerable<ExpressionInfo> SpatialDataFields(MapSpatialData a, Context b = null)
			{
				var ctx = b;
				// A null spatial data object yields an empty sequence rather than null, so callers
				// can concatenate it directly.
				return a == null ? Enumerable.Empty<ExpressionInfo>() : Concat(
					MapOrDefault(
						a as MapShapefile,
						by => Fields(by.MapFieldNames)),
					MapOrDefault(
						a as MapSpatialDataRegion,
						cb => Fields(cb.VectorData)),
					MapOrDefault(
						a as MapSpatialDataSet,
						cc => {
							// A SpatialField that is not already an expression is turned into a
							// field reference. For example, a plain name Geo becomes
							// "=Fields!Geo.Value". A null or expression-valued SpatialField is
							// kept as it is.
							var spatialField = cc.SpatialField == null || cc.SpatialField.IsExpression ? cc.SpatialField : ExpressionInfo.FromString(string.Format("=Fields!{0}.Value", cc.SpatialField.Expression));
							// Uniq removes the spatial field if it also appears among the dataset
							// fields taken from the context.
							return LinqExtensions.Uniq(Concat(
								ctx == null ? null : ctx.GetDataSetFields(cc.DataSetName),
								new[] { spatialField }));
						}
					));
			}

			/// <summary>
			/// Point rules carry three optional appearance rules. AppearanceRuleFields maps each
			/// null rule to an empty sequence.
			/// </summary>
			private static IEnumerable<ExpressionInfo> PointRulesFields(MapPointRules a)
			{
				return a == null? Enumerable.Empty<ExpressionInfo>() : Concat(
					AppearanceRuleFields(a.MapSizeRule),
					AppearanceRuleFields(a.MapColorRule),
					AppearanceRuleFields(a.MapMarkerRule));
			}

			/// <summary>
			/// Name and value expressions from the element's own MapFields are always included. The
			/// flags that switch on a custom template are listed alongside the templates they
			/// control.
			/// </summary>
			private static IEnumerable<ExpressionInfo> ElementFields(MapSpatialElement a)
			{
				return Concat(
					a.MapFields.SelectMany(
						by => Fields(
							by.Name,
							by.Value)),
					MapOrDefault(
						a as MapPoint,
						cb => Concat(
							Fields(cb.UseCustomPointTemplate),
							TemplateFields(cb.MapPointTemplate))),
					MapOrDefault(
						a as MapLine,
						cc => Concat(
							Fields(cc.UseCustomLineTemplate),
							TemplateFields(cc.MapLineTemplate))),
					MapOrDefault(
						a as MapPolygon,
						cd => Concat(
							Fields(
								cd.UseCustomPolygonTemplate,
								cd.UseCustomCenterPointTemplate),
							TemplateFields(cd.MapPolygonTemplate),
							TemplateFields(cd.MapCenterPointTemplate))));
			}

			/// <summary>
			/// A marker contributes its style expression, plus the image properties when
			/// MapMarkerImage is set.
			/// </summary>
			private static IEnumerable<ExpressionInfo> MarkerFields(MapMarker a)
			{
				return a == null? Enumerable.Empty<ExpressionInfo>() : Concat(
					Fields(
						a.MapMarkerStyle),
					MapOrDefault(
						a.MapMarkerImage,
						by => Fields(
							by.Source,
							by.Value,
							by.MIMEType,
							by.TransparentColor,
							by.ResizeMode)));
			}

			/// <summary>
			/// Style, action and label expressions shared by every template come first. They are
			/// followed by the extra sizing and placement properties of the matching template
			/// subclass.
			/// </summary>
			private static IEnumerable<ExpressionInfo> TemplateFields(MapSpatialElementTemplate a)
			{
				return a == null? Enumerable.Empty<ExpressionInfo>() : Concat(
					Fields(a.Style),
					Fields(a.ActionInfo),
					Fields(
						a.Hidden,
						a.OffsetX,
						a.OffsetY,
						a.Label,
						a.ToolTip,
						a.DataElementLabel),
					MapOrDefault(
						a as MapPointTemplate,
						by => Fields(
							by.Size,
							by.LabelPlacement)),
					MapOrDefault(
						a as MapLineTemplate,
						cb => Fields(
							cb.Width,
							cb.LabelPlacement)),
					MapOrDefault(
						a as MapPolygonTemplate,
						cc => Fields(
							cc.ScaleFactor,
							cc.CenterPointOffsetX,
							cc.CenterPointOffsetY,
							cc.ShowLabel,
							cc.LabelPlacement)),
					MapOrDefault(
						a as MapMarkerTemplate,
						cd => MarkerFields(cd.MapMarker)));
			}

			/// <summary>
			/// The data and bucketing properties shared by all rules are always collected. Color,
			/// size and marker rules then add their own properties. A marker rule expands each of
			/// its markers through MarkerFields.
			/// </summary>
			private static IEnumerable<ExpressionInfo> AppearanceRuleFields(MapAppearanceRule a)
			{
				return a == null? Enumerable.Empty<ExpressionInfo>() : Concat(
					Fields(
						a.DataValue,
						a.DistributionType,
						a.BucketCount,
						a.StartValue,
						a.EndValue),
					MapOrDefault(
						a as MapColorRule,
						by => Fields(
							by.ShowInColorScale)),
					MapOrDefault(
						a as MapColorPaletteRule,
						cb => Fields(
							cb.Palette)),
					MapOrDefault(
						a as MapColorRangeRule,
						cc => Fields(
							cc.StartColor,
							cc.MiddleColor,
							cc.EndColor)),
					MapOrDefault(
						a as MapCustomColorRule,
						cd => Fields(cd.MapCustomColors)),
					MapOrDefault(
						a as MapSizeRule,
						ce => Fields(
							ce.StartSize,
							ce.EndSize)),
					MapOrDefault(
						a as MapMarkerRule,
						cg => cg.MapMarkers.SelectMany(MarkerFields)));
			}
		}

	}
}
