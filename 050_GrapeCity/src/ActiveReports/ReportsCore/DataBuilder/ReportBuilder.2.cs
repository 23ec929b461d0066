/*
 * Converts page report model items into data engine definitions. BuildRegion sends each data
 * region to a builder for its type. BuildList assembles a list region from its expressions,
 * grouping, sorting, filters and nested regions. The Fields overloads walk report items through
 * Exprs and return ExpressionInfo sequences, which callers combine and pass to Uniq. GetScopeItems
 * chooses which child items belong to the current scope, and BuildList needs those items for both
 * field collection and nested region building.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Core.Rendering.Extensibility;
using AR = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
	/// <summary>
	/// Builds a report data definition
	/// </summary>
	public static partial class ReportBuilder
	{
		#region Data Regions

		/// <summary>
		/// The switch tests the item type in order. Any data region that matches no case is built
		/// by ReportItemsFactories.BuildQuery. Only the FixedPage builder receives
		/// handleEmptyGroups.
		/// </summary>
		private static Region BuildRegion(AR.DataRegion item, bool handleEmptyGroups, Context ctx)
		{
			switch (item)
			{
				case AR.List list: return BuildList(list, ctx);
				case AR.Table table: return Table.Build(ctx, table);
				case AR.Tablix tablix: return Tablix.Build(ctx, tablix);
				case AR.Matrix matrix: return Matrix.Build(ctx, matrix);
				case AR.Chart chart: return Chart.Build(ctx, chart);
				case AR.FixedPage fixedPage: return FixedPage.Build(ctx, fixedPage, handleEmptyGroups);
			}
			return ReportItemsFactories.BuildQuery(ctx, item);
		}

		#endregion

		#region List/Fields

		private static List BuildList(AR.List list, Context ctx)
		{
			// These are the list's own expressions plus its interactive filter expressions, passed
			// through Uniq. They form the outer Content, which has no nested regions.
			var expressions = Fields(list, ctx).Concat(Fields(list.InteractiveFilters.Select(x => x.Expression))).Uniq();
			// A child context is made for the list grouping, so that scope items, toggles and sort
			// fields are resolved in the list's scope rather than the parent's.
			var listCtx = ctx.MakeChildContext(list.Grouping);
			// The result is made an array because scopeItems is read three times below: for
			// registering toggles, for field collection and for region filtering.
			var scopeItems = GetScopeItems(listCtx, list.ReportItems).ToArray();
			listCtx.RegisterToggleAndSort(scopeItems);
			var fieldSortList = listCtx.GetSortFields(list.Grouping);
			List<ExpressionInfo> hiddenParameters = new List<ExpressionInfo>();
			// Hidden is added only when it is an expression. A constant visibility adds no field.
			if (list.Visibility != null && list.Visibility.Hidden.IsExpression)
				hiddenParameters.Add(list.Visibility.Hidden);
			// The inner content is built from the group label (and the level expression when the
			// grouping has a parent), the scope item fields, the sort fields from the child
			// context, the hidden expression and the list action.
			var fieldsOnly = Concat(GroupFields(list.Grouping), Fields(scopeItems, ctx), fieldSortList, hiddenParameters, Fields(list.Action)).Uniq();
			// Data regions among the scope items become nested regions of the list. Empty groups
			// are not handled for them.
			var fieldsAndRegions = Regions(listCtx, scopeItems.Where(IsRegion), handleEmptyGroups: false, concatenate: true);
			// The outer content carries no regions (null). The inner content carries fieldsOnly
			// plus the nested regions.
			return new List(
				list.Name,
				new Content(expressions, null),
				Filters(((AR.DataRegion)list).Filters),
				Group(list.Grouping),
				Sort(list.Sorting),
				new Content(fieldsOnly, fieldsAndRegions.ToArray()),
				false);
		}

		#endregion

		#region Helpers

		/// <summary> Build a group definition.
		/// Can be null.
		/// </summary>
		public static Group Group(AR.Grouping g)
		{
			// A null grouping gives a null Group, and BuildList passes that straight to the List
			// constructor.
			if (g == null)
				return null;

			var expressions = g.GroupExpressions.ToArray();
			// A grouping with no name gets an empty string instead of null.
			return new Group(g.Name ?? string.Empty, expressions, Filters(g.Filters), g.Parent);
		}

		/// <summary> Build list of sorts.
		/// </summary>
		public static Sort[] Sort(IEnumerable<AR.SortBy> sorting) =>
			(sorting ?? Enumerable.Empty<AR.SortBy>())
				.Where(s => !s.SortExpression.IsNullOrEmpty())
				.Select(s => new Sort(s.SortExpression, MapDirection(s.Direction))).ToArray();

		/// <summary> Build filters.
		/// </summary>
		public static Filter[] Filters(IEnumerable<AR.Filter> filters) =>
			(filters ?? Enumerable.Empty<AR.Filter>()).Select(f => new {f, vals = f.FilterValues.ToArray()})
				.Select(a => new Filter(a.f.FilterExpression, MapOp(a.f.Operator), a.vals)).ToArray();

		/// <summary>
		/// Any direction other than Ascending or Descending throws ArgumentOutOfRangeException.
		/// </summary>
		private static SortDirection MapDirection(AR.SortByDirection dir)
		{
			switch (dir)
			{
				case AR.SortByDirection.Ascending: return SortDirection.Ascending;
				case AR.SortByDirection.Descending: return SortDirection.Descending;
				default: throw new ArgumentOutOfRangeException("dir");
			}
		}

		/// <summary>
		/// Each model operator maps to the data engine operator of the same name. An operator with
		/// no case throws ArgumentOutOfRangeException.
		/// </summary>
		private static FilterOperator MapOp(AR.FilterOperator op)
		{
			switch (op)
			{
				case AR.FilterOperator.Equal: return GrapeCity.Enterprise.Data.DataEngine.Definitions.FilterOperator.Equal;
				case AR.FilterOperator.Like: return GrapeCity.Enterprise.Data.DataEngine.Definitions.FilterOperator.Like;
				case AR.FilterOperator.NotEqual: return GrapeCity.Enterprise.Data.DataEngine.Definitions.FilterOperator.NotEqual;
				case AR.FilterOperator.GreaterThan: return GrapeCity.Enterprise.Data.DataEngine.Definitions.FilterOperator.GreaterThan;
				case AR.FilterOperator.GreaterThanOrEqual:
					return GrapeCity.Enterprise.Data.DataEngine.Definitions.FilterOperator.GreaterThanOrEqual;
				case AR.FilterOperator.LessThan: return GrapeCity.Enterprise.Data.DataEngine.Definitions.FilterOperator.LessThan;
				case AR.FilterOperator.LessThanOrEqual: return GrapeCity.Enterprise.Data.DataEngine.Definitions.FilterOperator.LessThanOrEqual;
				case AR.FilterOperator.TopN: return GrapeCity.Enterprise.Data.DataEngine.Definitions.FilterOperator.TopN;
				case AR.FilterOperator.BottomN: return GrapeCity.Enterprise.Data.DataEngine.Definitions.FilterOperator.BottomN;
				case AR.FilterOperator.TopPercent: return GrapeCity.Enterprise.Data.DataEngine.Definitions.FilterOperator.TopPercent;
				case AR.FilterOperator.BottomPercent: return GrapeCity.Enterprise.Data.DataEngine.Definitions.FilterOperator.BottomPercent;
				case AR.FilterOperator.In: return GrapeCity.Enterprise.Data.DataEngine.Definitions.FilterOperator.In;
				case AR.FilterOperator.Between: return GrapeCity.Enterprise.Data.DataEngine.Definitions.FilterOperator.Between;
				default: throw new ArgumentOutOfRangeException("op");
			}
		}

		/// <summary>
		/// A grouping counts as detail only when it exists and has zero group expressions. A null
		/// grouping is not detail.
		/// </summary>
		private static bool IsDetail(this AR.Grouping g)
		{
			return g != null && g.GroupExpressions.Count == 0;
		}

		private static IEnumerable<AR.ReportItem> GetScopeItems(Context ctx, IEnumerable<AR.ReportItem> items) =>
			items.SelectMany(item => GetScopeItems(ctx, item));

		private static IEnumerable<AR.ReportItem> GetScopeItems(Context ctx, AR.ReportItem item)
		{
			// The lambda returns the children that Flatten should descend into for each item t.
			return item.Flatten(t =>
			{
				var custRep = t as AR.CustomReportItem;
				// A custom report item without CustomData acts as a container. Its ReportItems are
				// scanned, and its AltReportItem is appended when it is present.
				if (custRep != null && custRep.CustomData == null)
				{
					var altItems = custRep.AltReportItem == null
						? Enumerable.Empty<AR.ReportItem>()
						: new[] { custRep.AltReportItem };
					return GetScopeItems(ctx, custRep.ReportItems).Concat(altItems);
				}
				var container = t as AR.IRdlContainer;
				// Don't consider children of inner atomic items (that means datasets).
				// Consider children of CustomReportItems that don't have CustomData because they should be treated as containers.
				if (container != null && !(container is AR.DataRegion) && custRep == null)
					return GetScopeItems(ctx, container.ReportItems);
				// A part item contributes the items returned by GetReportItems for that part.
				if (t is AR.PartItem part)
					return GetReportItems(ctx, part);
				// Any other item, including a nested data region or a custom item with CustomData,
				// has no children in this scope.
				return Enumerable.Empty<AR.ReportItem>();
			});
		}

		/// <summary>
		/// Null containers are dropped, so callers can pass optional containers directly.
		/// </summary>
		private static IEnumerable<AR.IRdlContainer> Containers(params AR.IRdlContainer[] containers) =>
			containers.Where(t => t != null);

		private static IEnumerable<ExpressionInfo> GroupFields(AR.Grouping grouping)
		{
			if (grouping == null)
				return Enumerable.Empty<ExpressionInfo>();
			// The label fields are always included. LevelExpr fields are added only when
			// grouping.Parent is not empty.
			return Fields(grouping.Label).Concat(!grouping.Parent.IsNullOrEmpty()
				? Fields(ReportBuilder.LevelExpr)
				: Enumerable.Empty<ExpressionInfo>());
		}


		/// <summary> Retrieve all <see cref="ExpressionInfo"/> out of the supplied style.</summary>
		public static IEnumerable<ExpressionInfo> Fields(AR.Style style) => Fields(Exprs(style));

		/// <summary> Retrieve <see cref="ExpressionInfo"/> out of the supplied item.</summary>
		public static IEnumerable<ExpressionInfo> Fields(AR.Action action) => Fields(Exprs(action));

		/// <summary> Retrieve all <see cref="ExpressionInfo"/> out of the supplied properties.</summary>
		public static IEnumerable<ExpressionInfo> Fields(AR.Visibility v) => Fields(Exprs(v));

		/// <summary> Retrieve all <see cref="ExpressionInfo"/> out of the supplied properties.</summary>
		private static IEnumerable<ExpressionInfo> CustomPropsFields(IEnumerable<AR.CustomPropertyDefinition> properties)
		{
			// A null property collection gives no fields. Otherwise each property's value
			// expressions are flattened into one sequence.
			return (properties ?? Enumerable.Empty<AR.CustomPropertyDefinition>()).SelectMany(p => Fields(p.Value), (p, f) => f);
		}

		private static IEnumerable<ExpressionInfo> Fields(AR.ActionInfo action)
		{
			if (action == null)
				return Enumerable.Empty<ExpressionInfo>();
			// A null ActionInfo gives no fields. Otherwise the fields of every contained action
			// are concatenated.
			return ((IEnumerable<AR.Action>)action.Actions).SelectMany(a => Fields(a), (a, f) => f);
		}

		private static IEnumerable<ExpressionInfo> Fields(AR.PageBreak pbr)
		{
			if (pbr == null)
				return Enumerable.Empty<ExpressionInfo>();
			// Only the Disabled and ResetPageNumber expressions of a page break are collected.
			return Fields(pbr.Disabled)
				.Concat(Fields(pbr.ResetPageNumber));
		}

		private static IEnumerable<ExpressionInfo> Fields(AR.Report report)
		{
			var expr = Fields(Exprs(report));

			// Language is added only when it is non-empty and not constant. For example,
			// =Parameters!Lang.Value is collected, while a literal language value is skipped.
			if (!report.Language.IsEmptyString)
			{
				if (!report.Language.IsConstant)
					expr = expr.Concat(new[] { report.Language });
			}
			return expr;
		}


		/// <summary>
		/// Traverses the <paramref name="item"/> and returns the computed
		/// fields and parameters. Based on the type of <paramref name="item"/> a
		/// different method is used.
		/// </summary>
		public static IEnumerable<ExpressionInfo> Fields(AR.ReportItem item, Context ctx)
		{
			// List, Shape and Line items use the context-free Exprs overloads and never recurse
			// into children.
			switch (item)
			{
				case AR.List list:
					return Fields(list);
				case AR.Shape shape:
					return Fields(Exprs(shape));
				case AR.Line line:
					return Fields(Exprs(line));
			}
			// All other items collect their own expressions through the context-aware Exprs first.
			// The second switch then decides whether to recurse into children.
			IEnumerable<ExpressionInfo> expr = Fields(Exprs(item, ctx));
			switch (item)
			{
				case AR.CustomReportItem custom:
					// When CustomData is present, break leads to returning only the item's own
					// expressions. Its children and custom properties are not visited.
					if (custom.CustomData != null)
						break;
					// A custom item without CustomData adds its custom property values and the
					// fields of its child items.
					return Concat(expr, CustomPropsFields(custom.CustomProperties), Fields(custom.ReportItems, ctx));
				case AR.Container container:
					// A container adds the fields of all its child items, found recursively.
					return expr.Concat(Fields(container.ReportItems, ctx));
				case AR.FixedPage page:
					// For a fixed page, the hidden expressions of its visible-controlled pages
					// come before the fields of its child items.
					return expr.Concat(PageFields(page.Pages)).Concat(Fields(page.ReportItems, ctx));
			}
			return expr;
		}

		private static IEnumerable<ExpressionInfo> PartProperties(AR.MappedPropertiesCollection properties)
		{
			// If the collection cannot be enumerated as MappedProperty, an empty sequence is used.
			// A null collection gives no fields.
			var mappedProperties = properties as IEnumerable<AR.MappedProperty>;
			return (mappedProperties ?? Enumerable.Empty<AR.MappedProperty>())
				.SelectMany(p => Fields(p.Value), (p, f) => f);
		}

		private static IEnumerable<ExpressionInfo> Fields(AR.List item) => Fields(Exprs(item));

		/// <summary> Collects the hidden expressions of the pages that have a visibility.
		/// </summary>
		private static IEnumerable<ExpressionInfo> PageFields(AR.PageCollection pages) =>
			pages.Where(p => p.Visibility != null).Select(p => p.Visibility.Hidden);

		#endregion
	}
}
