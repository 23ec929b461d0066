/*
 * Gathers the expressions that map spatial elements, templates, markers and appearance rules refer
 * to, and turns a page-report matrix into a data-engine Tablix region. The map helpers join the
 * expressions of shared properties with those of whichever subtype the object's `as`-casts match,
 * and return an empty array for null input. `Matrix.Build` fills two dictionaries with row and
 * column member contexts through `Members`, and `CreateCellsContexts` then reads them. So
 * `Members` must run before any cell is paired with its contexts.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using Content = GrapeCity.Enterprise.Data.DataEngine.Definitions.Content;
using Filter = GrapeCity.ActiveReports.PageReportModel.Filter;
using List = GrapeCity.Enterprise.Data.DataEngine.Definitions.List;
using Region = GrapeCity.Enterprise.Data.DataEngine.Definitions.Region;
using Tablix = GrapeCity.Enterprise.Data.DataEngine.Definitions.Tablix;
using TablixRow = GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixRow;
using static GrapeCity.ActiveReports.Core.Rendering.Internal.EnumerableExtensions2;

namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
	public static partial class ReportBuilder
	{
		private static partial class Map
		{
			/// <summary>
			/// Each `as`-cast only applies for the matching runtime type. A polygon adds both its
			/// polygon and center-point template expressions.
			/// </summary>
			private static IEnumerable<ExpressionInfo> ElementFields(MapSpatialElement element)
			{
				return Concat(
					element.MapFields.SelectMany(t => Fields(t.Name, t.Value)),
					MapOrDefault(element as MapPoint, t => Concat(Fields(t.UseCustomPointTemplate), TemplateFields(t.MapPointTemplate))),
					MapOrDefault(element as MapLine, t => Concat(Fields(t.UseCustomLineTemplate), TemplateFields(t.MapLineTemplate))),
					MapOrDefault(element as MapPolygon, t => Concat(Fields(t.UseCustomPolygonTemplate, t.UseCustomCenterPointTemplate), TemplateFields(t.MapPolygonTemplate), TemplateFields(t.MapCenterPointTemplate)))
				);
			}

			private static IEnumerable<ExpressionInfo> MarkerFields(MapMarker marker)
			{
				// An empty array for a null marker lets `TemplateFields` and the rule's
				// `SelectMany` concatenate without their own checks.
				if (marker == null)
					return new ExpressionInfo[0];
				return Concat(Fields(marker.MapMarkerStyle),
					MapOrDefault(marker.MapMarkerImage,
						t => Fields(t.Source, t.Value, t.MIMEType, t.TransparentColor, t.ResizeMode)));
			}

			private static IEnumerable<ExpressionInfo> TemplateFields(MapSpatialElementTemplate template)
			{
				if (template == null)
					return new ExpressionInfo[0];
				// Style, action, and the offset and label expressions are shared by all templates.
				// A marker template recurses into `MarkerFields` for its marker.
				return Concat(Fields(template.Style),
					Fields(template.ActionInfo),
					Fields(template.Hidden, template.OffsetX, template.OffsetY, template.Label, template.ToolTip, template.DataElementLabel),
					MapOrDefault(template as MapPointTemplate, t => Fields(t.Size, t.LabelPlacement)),
					MapOrDefault(template as MapLineTemplate, t => Fields(t.Width, t.LabelPlacement)),
					MapOrDefault(template as MapPolygonTemplate, t => Fields(t.ScaleFactor, t.CenterPointOffsetX, t.CenterPointOffsetY, t.ShowLabel, t.LabelPlacement)),
					MapOrDefault(template as MapMarkerTemplate, t => MarkerFields(t.MapMarker)));
			}

			private static IEnumerable<ExpressionInfo> AppearanceRuleFields(MapAppearanceRule rule)
			{
				if (rule == null)
					return new ExpressionInfo[0];
				// The bucket expressions shared by every rule come first. A marker rule then
				// flattens the fields of every marker in its list.
				return Concat(Fields(rule.DataValue, rule.DistributionType, rule.BucketCount, rule.StartValue, rule.EndValue),
					MapOrDefault(rule as MapColorRule, t => Fields(t.ShowInColorScale)),
					MapOrDefault(rule as MapColorPaletteRule, t => Fields(t.Palette)),
					MapOrDefault(rule as MapColorRangeRule, t => Fields(t.StartColor, t.MiddleColor, t.EndColor)),
					MapOrDefault(rule as MapCustomColorRule, t => Fields(t.MapCustomColors)),
					MapOrDefault(rule as MapSizeRule, t => Fields(t.StartSize, t.EndSize)),
					MapOrDefault(rule as MapMarkerRule, t => t.MapMarkers.SelectMany(MarkerFields)));
			}

			private static IEnumerable<Region> BuildMemberRecord(MapMember member, ExpressionInfo[] fields, IList<Filter> regionFilters)
			{
				// An iterator, so a null member yields no region, which ends the recursion over
				// child members.
				if (member == null)
					yield break;
				// The region filters go only into this member's group, while `null` is passed for
				// the child level. The detail content recurses into the child member with the same
				// fields.
				yield return new List(string.Empty,
					new Content(fields, Enumerable.Empty<Region>()),
					null,
					Group(member.Group, Filters(regionFilters)),
					null,
					new Content(fields, BuildMember(member.ChildMember, fields, null)),
					false);
			}
		}

		private static partial class Matrix
		{
			public static Region Build(Context ctx, global::GrapeCity.ActiveReports.PageReportModel.Matrix matrix)
			{
				var def = MatrixMember.GetMatrixDef(matrix, ctx.Report);

				// Materialized once because the items feed the field list, toggle registration and
				// the corner regions.
				var cornerItems = GetItems(ctx, matrix.Corner).ToArray();
				// `Uniq` drops repeated expressions collected from the matrix, its `NoRows`
				// settings and the corner items.
				var withoutDataFields = (from f in
											 Concat(Fields(matrix, ctx),
												 Fields(matrix.NoRows),
												 Fields(cornerItems, ctx))
										 select f).Uniq();

				var cornerCtx = ctx.MakeChildContext(string.Empty, null);
				cornerCtx.RegisterToggleAndSort(cornerItems);
				// With no corner and no data-free expressions, the corner gets `Content.Empty`
				// rather than an empty `Content`.
				var cornerContent = (matrix.Corner != null || withoutDataFields.Length > 0)
					? new Content(withoutDataFields,
						Regions(cornerCtx, cornerItems, false, true))
					: Content.Empty;

				// Keyed with `MatrixMember.EqualityComparer` so leaves found later by flattening
				// the hierarchies find the contexts stored here.
				var rowCtxs = new Dictionary<MatrixMember, Context>(MatrixMember.EqualityComparer);
				var colCtxs = new Dictionary<MatrixMember, Context>(MatrixMember.EqualityComparer);
				// Both hierarchies start from the corner context and fill their dictionaries as
				// they are enumerated.
				var colMembers = Members(cornerCtx, def.ColumnHierarchy, colCtxs).ToArray();
				var rowMembers = Members(cornerCtx, def.RowHierarchy, rowCtxs).ToArray();

				var cellCtxs = CreateCellsContexts(rowCtxs, colCtxs, def);

				var rows = (from row in def.Body.Rows
							select new TablixRow(
								from cell in row.MatrixCells
								select Cell(cellCtxs[cell], cell))).ToArray();

				return new Tablix(matrix.Name,
					Filters(matrix.Filters),
					colMembers,
					rowMembers,
					cornerContent,
					rows,
					null);
			}

			/// <summary>
			/// Body row i pairs with row leaf i, and cell j in it with column leaf j. For example,
			/// 2 rows and 3 column leaves give 6 cell contexts. Each is a child of its row leaf's
			/// context, with the column leaf's context passed in as well.
			/// </summary>
			private static IDictionary<ReportComponentContainer, Context> CreateCellsContexts(IDictionary<MatrixMember, Context> rowCtxs, IDictionary<MatrixMember, Context> colCtxs, MatrixDefinition matrixDef)
			{
				var rowLeafs = matrixDef.RowHierarchy.Flatten(x => x.Children).Where(x => x.IsLeaf).ToArray();
				var colLeafs = matrixDef.ColumnHierarchy.Flatten(x => x.Children).Where(x => x.IsLeaf).ToArray();
				var cells = matrixDef.Body.Rows.ZipEx(rowLeafs, (rw, leaf) => rw.MatrixCells.ZipEx(colLeafs, (cell, colLeaf) =>
					new KeyValuePair<ReportComponentContainer, Context>(
						cell,
						rowCtxs[leaf].MakeChildContext(string.Empty, colCtxs[colLeaf]))));
				// `ToDictionary` throws if the same cell object appears twice.
				return cells.SelectMany(x => x.ToArray()).ToDictionary(x => x.Key, x => x.Value);
			}
		}
	}
}
