/*
 * Gathers the data-bound expressions that a report's items, styles, actions, pages and groupings
 * use, and converts report groupings, sorts and filters into data engine definitions.
 * Type-specific Fields and Exprs overloads first pull the raw expressions off each model object.
 * Every expression then passes through Fields(ExpressionInfo), which drops the empty, constant and
 * non-data ones and adds each sub-expression. GetScopeItems walks the items that share one data
 * scope. MakeSubreportRegion builds a nested data definition from the subreport's own report, in a
 * child context one level deeper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using static GrapeCity.ActiveReports.Rdl.Tools.ExpressionInfoExtensions;
using static GrapeCity.Enterprise.Data.Expressions.ExpressionExtensions;
using Action = GrapeCity.ActiveReports.PageReportModel.Action;
using Filter = GrapeCity.Enterprise.Data.DataEngine.Definitions.Filter;
using FilterOperator = GrapeCity.Enterprise.Data.DataEngine.Definitions.FilterOperator;
using List = GrapeCity.ActiveReports.PageReportModel.List;
using Report = GrapeCity.ActiveReports.PageReportModel.Report;
using Subreport = GrapeCity.ActiveReports.PageReportModel.Subreport;

namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
	public static partial class ReportBuilder
	{
		/// <summary>
		/// Being an iterator, nothing is resolved until the result is enumerated, and it yields at
		/// most one region.
		/// </summary>
		private static IEnumerable<Region> MakeSubreportRegion(Context ctx, Subreport sr, bool topLevel)
		{
			// A subreport's data is the query of its own report (resolved through the subreport
			// service), run by the data engine for each parent scope with the subreport's
			// parameters; nesting stops at MaxSubreportsDeep (a subreport that holds itself).
			var report = ctx.SubreportService?.ResolveSubreport(sr, ctx.ResourceLocator);
			if (report == null || ctx.SubreportsDeep >= Context.MaxSubreportsDeep)
				yield break;
			// The child context shares the parent's resource locator, report store and subreport
			// service, and only the depth changes: a subreport at depth 0 builds its report at
			// depth 1.
			var subreportContext = new Context(report, ctx.ResourceLocator, ctx.ReportStore, ctx.SubreportService) { SubreportsDeep = ctx.SubreportsDeep + 1 };
			// Cast throws InvalidCastException if an entry of sr.Parameters is not a
			// PageReportModel.Parameter.
			var parameters = sr.Parameters.Cast<PageReportModel.Parameter>()
				.Select(p => new GrapeCity.Enterprise.Data.DataEngine.Definitions.Parameter(p.Name, p.Value));
			// Fields(sr) goes through the ReportItem dispatch, so the region also carries the data
			// expressions used on the subreport item itself.
			yield return new GrapeCity.Enterprise.Data.DataEngine.Definitions.Subreport(sr.Name, Build(subreportContext, report), parameters, Fields(sr).ToArray());
		}

		/// <summary>
		/// A null grouping gives null and a null name becomes an empty string, while Parent is
		/// passed on unchanged.
		/// </summary>
		private static Group Group(Grouping g)
		{
			if (g == null) return null;
			return new Group(g.Name ?? string.Empty, g.GroupExpressions.ToArray(),
				Filters(g.Filters), g.Parent);
		}

		/// <summary>
		/// A null collection gives an empty array, and entries whose sort expression is null or
		/// empty are dropped rather than passed to the engine.
		/// </summary>
		private static Sort[] Sort(IEnumerable<SortBy> s)
		{
			return (s ?? Enumerable.Empty<SortBy>())
				.Where(by => !by.SortExpression.IsNullOrEmpty())
				.Select(cb => new Sort(cb.SortExpression, MapDirection(cb.Direction)))
				.ToArray();
		}

		/// <summary>
		/// A null collection gives an empty array, and each filter's values are copied into an
		/// array before the operator is mapped.
		/// </summary>
		private static Filter[] Filters(IEnumerable<PageReportModel.Filter> fs)
		{
			return (fs ?? Enumerable.Empty<PageReportModel.Filter>())
				.Select(by => new { f = by, vals = by.FilterValues.ToArray() })
				.Select(cb => new Filter(cb.f.FilterExpression, MapOp(cb.f.Operator), cb.vals))
				.ToArray();
		}

		/// <summary>
		/// Only the two directions are mapped, and any other value throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private static SortDirection MapDirection(SortByDirection dir)
		{
			switch (dir)
			{
				case SortByDirection.Ascending:
					return SortDirection.Ascending;
				case SortByDirection.Descending:
					return SortDirection.Descending;
				default:
					throw new ArgumentOutOfRangeException("dir");
			}
		}

		/// <summary>
		/// Each operator maps to the engine operator of the same name, and any other value throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private static FilterOperator MapOp(PageReportModel.FilterOperator op)
		{
			switch (op)
			{
				case PageReportModel.FilterOperator.Equal:
					return FilterOperator.Equal;
				case PageReportModel.FilterOperator.Like:
					return FilterOperator.Like;
				case PageReportModel.FilterOperator.NotEqual:
					return FilterOperator.NotEqual;
				case PageReportModel.FilterOperator.GreaterThan:
					return FilterOperator.GreaterThan;
				case PageReportModel.FilterOperator.GreaterThanOrEqual:
					return FilterOperator.GreaterThanOrEqual;
				case PageReportModel.FilterOperator.LessThan:
					return FilterOperator.LessThan;
				case PageReportModel.FilterOperator.LessThanOrEqual:
					return FilterOperator.LessThanOrEqual;
				case PageReportModel.FilterOperator.TopN:
					return FilterOperator.TopN;
				case PageReportModel.FilterOperator.BottomN:
					return FilterOperator.BottomN;
				case PageReportModel.FilterOperator.TopPercent:
					return FilterOperator.TopPercent;
				case PageReportModel.FilterOperator.BottomPercent:
					return FilterOperator.BottomPercent;
				case PageReportModel.FilterOperator.In:
					return FilterOperator.In;
				case PageReportModel.FilterOperator.Between:
					return FilterOperator.Between;
				default:
					throw new ArgumentOutOfRangeException("op");
			}
		}

		/// <summary>
		/// A grouping with no group expressions is a detail grouping, and a null grouping counts as
		/// not detail.
		/// </summary>
		private static bool IsDetail(this Grouping g)
		{
			return g != null && g.GroupExpressions.Count == 0;
		}

		private static IEnumerable<ReportItem> GetScopeItems(Context ctx, IEnumerable<ReportItem> its)
		{
			return its.SelectMany(item => GetScopeItems(ctx, item));
		}

		private static IEnumerable<ReportItem> GetScopeItems(Context ctx, ReportItem item)
		{
			// The selector decides which children Flatten descends into, and data regions are
			// never opened here.
			return item.Flatten(by =>
			{
				var cb = by as PageReportModel.CustomReportItem;
				// A custom item without CustomData contributes its own items plus its
				// AltReportItem, if set.
				if (cb != null && cb.CustomData == null)
				{
					return GetScopeItems(ctx, cb.ReportItems)
						.Concat(cb.AltReportItem != null
							? new[] { cb.AltReportItem }
							: Enumerable.Empty<ReportItem>());
				}

				IRdlContainer cc;
				// The cb == null test keeps custom items that have CustomData from being walked as
				// plain containers.
				if ((cc = by as IRdlContainer) != null && !(cc is DataRegion) && cb == null)
					return GetScopeItems(ctx, cc.ReportItems);
				PartItem cd;
				// Part items contribute the items that GetReportItems returns for them.
				if ((cd = by as PartItem) != null) return GetReportItems(ctx, cd);
				return Enumerable.Empty<ReportItem>();
			});
		}

		private static IEnumerable<IRdlContainer> Containers(params IRdlContainer[] rcs)
		{
			// Null containers are dropped, so callers can pass optional containers directly.
			return rcs.Where(by => by != null);
		}

		private static IEnumerable<ExpressionInfo> GroupFields(Grouping g)
		{
			// A null grouping gives nothing, and LevelExpr is added only when the grouping has a
			// Parent.
			return g == null
				? Enumerable.Empty<ExpressionInfo>()
				: Concat(Fields(g.Label), g.Parent.IsNullOrEmpty()
					? Enumerable.Empty<ExpressionInfo>()
					: Fields(LevelExpr));
		}

		private static IEnumerable<ExpressionInfo> Fields(Style s)
		{
			return Fields(Exprs(s));
		}

		private static IEnumerable<ExpressionInfo> Fields(Action a)
		{
			return Fields(Exprs(a));
		}

		private static IEnumerable<ExpressionInfo> Fields(Visibility v)
		{
			return Fields(Exprs(v));
		}

		private static IEnumerable<ExpressionInfo> CustomPropsFields(IEnumerable<CustomPropertyDefinition> cp)
		{
			// A null collection gives nothing, and each custom property value is filtered through
			// Fields.
			return (cp ?? Enumerable.Empty<CustomPropertyDefinition>())
				.SelectMany(by => Fields(by.Value), (cb, b) => b);
		}

		private static IEnumerable<ExpressionInfo> Fields(ActionInfo ai)
		{
			// A null ActionInfo gives nothing, and otherwise each action's fields are concatenated
			// in order.
			return ai == null
				? Enumerable.Empty<ExpressionInfo>()
				: ai.Actions.SelectMany(by => Fields(by), (cb, b) => b);
		}

		private static IEnumerable<ExpressionInfo> Fields(PageBreak pb)
		{
			// A null page break gives nothing, and Disabled and ResetPageNumber are filtered
			// through Fields.
			if (pb == null) return Enumerable.Empty<ExpressionInfo>();
			return Fields(pb.Disabled).Concat(Fields(pb.ResetPageNumber));
		}

		private static IEnumerable<ExpressionInfo> Fields(Report r)
		{
			var res = Fields(Exprs(r));
			// Language is added as it is, without the data check or sub-expression flattening of
			// Fields, and only when it is neither empty nor constant.
			if (!r.Language.IsEmptyString)
			{
				if (!r.Language.IsConstant)
				{
					res = Concat(res, new[] { r.Language });
				}
			}
			return res;
		}

		private static IEnumerable<ExpressionInfo> Fields(ReportItem ri)
		{
			// List, Shape and Line are matched first and return without the container handling
			// below.
			var l = ri as List;
			if (l != null) return Fields(l);
			var s = ri as Shape;
			if (s != null) return Fields(Exprs(s));
			var l2 = ri as Line;
			if (l2 != null) return Fields(Exprs(l2));

			var res = Fields(Exprs(ri));
			switch (ri)
			{
				// A custom item without CustomData adds its custom property fields and the fields
				// of its child items.
				case PageReportModel.CustomReportItem cri when cri.CustomData == null:
					res = Concat(res, CustomPropsFields(cri.CustomProperties), Fields(cri.ReportItems));
					break;
				case Container cont:
					res = Concat(res, Fields(cont.ReportItems));
					break;
				case PageReportModel.FixedPage fp:
					// Fixed pages add the fields of each page's hidden expression before the fields
					// of their items.
					res = res.Concat(Fields(PageFields(fp.Pages))).Concat(Fields(fp.ReportItems));
					break;
			}

			return res;
		}

		private static IEnumerable<ExpressionInfo> PartProperties(MappedPropertiesCollection props)
		{
			// A null collection gives nothing, and each mapped property value is filtered through
			// Fields.
			return (props as IEnumerable<MappedProperty> ?? Enumerable.Empty<MappedProperty>())
				.SelectMany(cb => Fields(cb.Value), (cc, b) => b);
		}

		private static IEnumerable<ExpressionInfo> Fields(List l)
		{
			return Fields(Exprs(l));
		}

		private static IEnumerable<ExpressionInfo> PageFields(PageCollection pc)
		{
			// Pages without Visibility are skipped, and the Hidden expressions are filtered later
			// by Fields.
			return pc.Where(by => by.Visibility != null).Select(cb => cb.Visibility.Hidden);
		}

		private static IEnumerable<ExpressionInfo> Fields(IEnumerable<ReportItem> its)
		{
			return its.SelectMany(by => Fields(by), (cb, b) => b);
		}

		private static IEnumerable<ExpressionInfo> Fields(IEnumerable<ExpressionInfo> exps)
		{
			return exps.SelectMany(Fields);
		}

		private static IEnumerable<ExpressionInfo> Fields(params ExpressionInfo[] exps)
		{
			// An explicit null array is treated as empty.
			return (exps as IEnumerable<ExpressionInfo> ?? Enumerable.Empty<ExpressionInfo>()).SelectMany(Fields);
		}

		private static IEnumerable<ExpressionInfo> Fields(ExpressionInfo exp)
		{
			// An expression is kept only if it is non-empty, not constant and data-dependent, and
			// anything else contributes nothing.
			if (exp.IsNullOrEmpty() || exp.IsConstant || !exp.IsDataTime())
			{
				return Enumerable.Empty<ExpressionInfo>();
			}
			// Distinct removes repeats only within one expression's sub-expressions, so the same
			// expression can still appear more than once across separate calls.
			var vs = GrapeCity.ActiveReports.Core.Rendering.Internal.ExpressionTreeExtensions.Flatten(exp).Distinct();
			return Exprs(exp).Concat(vs);
		}

		private static IEnumerable<ExpressionInfo> Exprs(Report r)
		{
			if (r == null) return Enumerable.Empty<ExpressionInfo>();
			// For each section this collects the body style, page footer and header styles, the
			// display name and the hidden expression.
			return GetSections(r).SelectMany(
				by =>
					Concat(
						Exprs(by.Body), Exprs(by.Page.PageFooter), Exprs(by.Page.PageHeader), new[] { by.DisplayName, by.Visibility.Hidden }));
		}

		private static IEnumerable<ExpressionInfo> Exprs(PageHeaderFooter f)
		{
			// A missing header or footer, or one without a style, gives nothing.
			if (f == null || f.Style == null) return Enumerable.Empty<ExpressionInfo>();
			return Exprs(f.Style);
		}

		private static IEnumerable<ExpressionInfo> Exprs(Body b)
		{
			// A missing body, or one without a style, gives nothing.
			if (b == null || b.Style == null) return Enumerable.Empty<ExpressionInfo>();
			return Exprs(b.Style);
		}

		private static IEnumerable<ExpressionInfo> Exprs(List l)
		{
			if (l == null) return Enumerable.Empty<ExpressionInfo>();
			// The list's style expressions come first, followed by its ToolTip, Label and
			// Bookmark.
			return Exprs(l.Style).Concat(new[] { l.ToolTip, l.Label, l.Bookmark });
		}

		private static IEnumerable<ExpressionInfo> Exprs(Line l)
		{
			// Only the default border color, style and width are read for a line, not the per-side
			// values.
			return new[] { l.AccessibleDescription, l.Visibility.Hidden, l.Style.BorderColor.Default, l.Style.BorderStyle.Default, l.Style.BorderWidth.Default };
		}

		private static IEnumerable<ExpressionInfo> Exprs(Shape s)
		{
			var st = s.Style;
			// A shape's background color is read along with the default and every side value of
			// its border style, color and width.
			return new[] { s.AccessibleDescription, s.Visibility.Hidden, st.BackgroundColor, st.BorderStyle.Default, st.BorderStyle.Left, st.BorderStyle.Right,
				st.BorderStyle.Top, st.BorderStyle.Bottom, st.BorderColor.Default, st.BorderColor.Left, st.BorderColor.Right, st.BorderColor.Top, st.BorderColor.Bottom,
				st.BorderWidth.Default, st.BorderWidth.Left, st.BorderWidth.Right, st.BorderWidth.Top, st.BorderWidth.Bottom,
			};
		}
	}
}
