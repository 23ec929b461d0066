/*
 * Adds toggle totals to a tablix and builds data-engine definitions for banded list report items.
 * AddToggleTotals works on a clone of the tablix and walks the column hierarchy and then the row
 * hierarchy. When a grouped member is toggled by the same item, with the same Hidden expression,
 * as all its siblings, its subtree is cloned. The clone's children are inserted after it, and the
 * body cells are extended over the affected index range. GetTablixWithToggleTotals caches each
 * clone in the store per original tablix. BandedList.Build turns a custom report item's CustomData
 * into a data-engine tablix, with members built recursively from its row groupings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using DataEngine = GrapeCity.Enterprise.Data.DataEngine;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using ExpressionInfoCollection = GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollection;
using Enterprise = GrapeCity.Enterprise.Data.Expressions;
using Report = GrapeCity.ActiveReports.PageReportModel.Report;
using ReportSection = GrapeCity.ActiveReports.PageReportModel.ReportSection;
using Subreport = GrapeCity.ActiveReports.PageReportModel.Subreport;
using Page = GrapeCity.ActiveReports.PageReportModel.Page;
using Tablix = GrapeCity.ActiveReports.PageReportModel.Tablix;
using TablixMember = GrapeCity.ActiveReports.PageReportModel.TablixMember;
using TablixHierarchy = GrapeCity.ActiveReports.PageReportModel.TablixHierarchy;
using TablixBody = GrapeCity.ActiveReports.PageReportModel.TablixBody;
using Visibility = GrapeCity.ActiveReports.PageReportModel.Visibility;

namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
#pragma warning disable 618
	public static partial class ReportBuilder
	{
		/// <summary>
		/// CloneSubTree fills range, and a range with only Start set is treated as a single member.
		/// The result holds the positions of both ends in indexedMembers, which the body-cloning
		/// methods use to decide which cells to copy.
		/// </summary>
		private static Range<int> AddToggleTotal(this TablixMember member, IList<TablixMember> siblings, IList<TablixMember> indexedMembers, int level)
		{
			var range = new Range<TablixMember>();
			var clone = new TablixMember();
			CloneSubTree(member, clone, range, level, true);
			// insertIndex is incremented after each insert, so the cloned children keep their
			// order and all sit directly after member.
			var insertIndex = siblings.IndexOf(member) + 1;
			foreach (var child in clone.TablixMembers)
			{
				// The inverted Hidden expression with the same ToggleItem makes the total show
				// exactly when the group is collapsed, and hide it when the group is expanded.
				child.Visibility = new Visibility
				{
					Hidden = ExpressionExtensions.Not(member.Visibility.Hidden),
					ToggleItem = member.Visibility.ToggleItem
				};
				siblings.Insert(insertIndex, child);
				insertIndex++;
			}
			if (range.End == null)
			{
				range.End = range.Start;
			}
			return new Range<int> { Start = indexedMembers.IndexOf(range.Start), End = indexedMembers.IndexOf(range.End) };
		}

		private static void AddToggleTotalForMember(TablixMember member, IList<TablixMember> siblings, IList<TablixMember> indexedMembers, TablixBody body, bool isColumn, int level, Report report)
		{
			if (member.Grouping != null)
			{
				// Totals are added only when every other sibling is toggled identically. If there
				// are no other siblings, All returns true, so a lone toggled group qualifies.
				if (member.Visibility != null
					&& !string.IsNullOrEmpty(member.Visibility.ToggleItem)
					&& siblings.Where(other => !other.Equals(member)).All(other => other.Visibility != null && other.Visibility.ToggleItem == member.Visibility.ToggleItem && other.Visibility.Hidden == member.Visibility.Hidden))
				{
					if (isColumn)
					{
						CloneBodyForColumnTotal(body, AddToggleTotal(member, siblings, indexedMembers, level), report);
					}
					else
					{
						CloneBodyForRowTotal(body, AddToggleTotal(member, siblings, indexedMembers, level));
					}
				}
			}
			// The array is a snapshot because the recursive call inserts clones into
			// member.TablixMembers. Iterating the live list would visit the inserted totals or
			// fail on modification.
			foreach (var child in member.TablixMembers.ToArray())
			{
				AddToggleTotalForMember(child, member.TablixMembers, indexedMembers, body, isColumn, level + 1, report);
			}
		}

		internal static PageReportModel.Tablix AddToggleTotals(PageReportModel.Tablix tablix, Report report)
		{
			// The original tablix is left untouched. Columns are processed before rows, and both
			// passes change the same cloned body.
			var clone = ComponentCloner.Clone(tablix, report);
			AddToggleTotals(clone.TablixColumnHierarchy, clone.TablixBody, true, report);
			AddToggleTotals(clone.TablixRowHierarchy, clone.TablixBody, false, report);
			return clone;
		}

		private static void AddToggleTotals(TablixHierarchy hierarchy, TablixBody body, bool isColumn, Report report)
		{
			// The member index is taken once, before any insertions, so the ranges returned by
			// AddToggleTotal refer to the layout before totals were added.
			var indexedMembers = IndexMembers(hierarchy).ToList();
			foreach (var member in hierarchy.TablixMembers.ToArray())
			{
				AddToggleTotalForMember(member, hierarchy.TablixMembers, indexedMembers, body, isColumn, 0, report);
			}
		}

		internal static PageReportModel.Tablix GetTablixWithToggleTotals(ReportStore store, PageReportModel.Tablix tablix, Report report)
		{
			PageReportModel.Tablix clone;
			// The expensive clone is built once per original tablix, and later calls reuse the
			// cached copy.
			if (!store.TablixClones.TryGetValue(tablix, out clone))
			{
				clone = AddToggleTotals(tablix, report);
				store.TablixClones.Add(tablix, clone);
			}
			// The cached clone may have been made before these properties changed on the original,
			// so they are copied over on every call.
			if (clone.DataElementOutput != tablix.DataElementOutput)
			{
				clone.DataElementOutput = tablix.DataElementOutput;
			}
			if (!string.Equals(clone.DataElementName, tablix.DataElementName))
			{
				clone.DataElementName = tablix.DataElementName;
			}
			return clone;
		}

		/// <summary>
		/// These are shared, preallocated empty definitions, so empty filters, groups and sorts
		/// need no new instances.
		/// </summary>
		private static readonly DataEngine.Definitions.Filter[] NoFilters = new DataEngine.Definitions.Filter[0];
		private static readonly DataEngine.Definitions.Group NoGroup = new DataEngine.Definitions.Group(null, null, null, null);
		private static readonly DataEngine.Definitions.Sort[] NoSort = new DataEngine.Definitions.Sort[0];
		private static readonly ExpressionInfo LevelExpr = (ExpressionInfo)"=Level()";

		private static class BandedList
		{
			/// <summary>
			/// Returns null when the item has no CustomData. Toggles and sorts in the item's report
			/// items are registered before the header and footer resolve their toggles. Only when
			/// importDataSetRequest is true is the dataset requested for the built tablix.
			/// </summary>
			public static DataEngine.Definitions.Region Build(Context ctx, PageReportModel.CustomReportItem this_, bool importDataSetRequest)
			{
				var customData = this_.CustomData;
				if(customData == null)
				{
					return null;
				}
				var childCtx = ctx.MakeChildContext(this_);
				// A DataSetName on CustomData replaces the inherited dataset, and a null name
				// keeps the parent's.
				childCtx.CurrentDataSet = customData.DataSetName ?? childCtx.CurrentDataSet;

				var blist = BandedListLoader.FromCustomReportItem(this_);
				childCtx.RegisterToggleAndSort(this_.ReportItems);
				if (blist.Header != null)
				{
					childCtx.ResolveToggle(blist.Header);
				}
				if (blist.Footer != null)
				{
					childCtx.ResolveToggle(blist.Footer);
				}

				// The field expressions come from the item, its custom properties, its report
				// items and the header and footer actions. They are deduplicated before they form
				// the region's content.
				var expreList = EnumerableExtensions2.Uniq(Concat(
						Fields(this_),
						CustomPropsFields(this_.CustomProperties),
						Fields(this_.ReportItems),
						Fields(blist.Header != null ? blist.Header.Action : null),
						Fields(blist.Footer != null ? blist.Footer.Action : null)));
				var members = (
					from grouping in customData.DataRowGroupings
					from member in Members(childCtx.MakeChildContext(grouping.Grouping), grouping, blist)
					select member
				).ToArray();
				var content = new DataEngine.Definitions.Content(expreList, Regions(childCtx, GetScopeItems(childCtx, this_.ReportItems), false, true));
				var data = customData.DataRows.Select(dataRow => new DataEngine.Definitions.TablixRow(dataRow.DataCells.Select(dataCell => new DataEngine.Definitions.Content(EnumerableExtensions2.Uniq(Concat(
						Fields(dataCell.ReportItems),
						dataCell.DataValues.SelectMany(dataValue => Concat(Fields(dataValue.Name), Fields(dataValue.Value))))),
					Regions(childCtx, GetScopeItems(childCtx, dataCell.ReportItems), false, true)))));

				// A banded list has no column members, so only row members from the groupings are
				// passed.
				var tablix = new DataEngine.Definitions.Tablix(this_.Name, Filters(customData.Filters), Enumerable.Empty<DataEngine.Definitions.TablixMember>(), members, content, data, null);
				if (importDataSetRequest)
				{
					childCtx.RequestDataSet(tablix, customData.DataSetName, this_);
				}
				return tablix;
			}

			/// <summary>
			/// Always yields exactly one member for the grouping x, and its nested DataGroupings
			/// become child members through recursion, each with its own child context.
			/// </summary>
			private static IEnumerable<DataEngine.Definitions.TablixMember> Members(Context ctx, DataGrouping x, ActiveReports.PageReportModel.BandedList bl)
			{
				var sort = Sort(x.Sorting);
				// The band group is matched by grouping name. If x has no grouping, or no group
				// matches, the details band is used.
				var subheader = x.Grouping == null ? null : bl.Groups.FirstOrDefault(by => by.Name == x.Grouping.Name);
				var content = GetScopeItems(ctx, x.ReportItems).ToList();
				ctx.RegisterToggleAndSort(content);
				// For a matched group, only a header or footer that is present is kept, so either
				// may be absent.
				var bands = subheader == null ? new Band[] { bl.Details } : new Band[] { subheader.Header, subheader.Footer }.Where(cx => cx != null).ToArray();
				foreach (var band in bands)
				{
					ctx.ResolveToggle(band);
				}
				var expr = new DataEngine.Definitions.Content(EnumerableExtensions2.Uniq(Concat(
						GroupFields(x.Grouping),
						Fields(x.Visibility),
						CustomPropsFields(x.CustomProperties),
						Fields(x.ReportItems),
						bands.SelectMany(cy => Concat(
							Fields(cy.Visibility),
							Fields(cy.Action))))),
					Regions(ctx, content, false, true).ToArray());
				var dataGroupings = (
					from cz in x.DataGroupings
					from da in Members(ctx.MakeChildContext(cz.Grouping), cz, bl)
					select da
				).ToArray();

				// A static grouping produces a member without a group. A dynamic one without a
				// Grouping gets a new empty Grouping.
				var members = new DataEngine.Definitions.TablixMember(x.Static ? null : Group(x.Grouping ?? new Grouping()), sort, expr, dataGroupings);
				return new [] { members };
			}
		}
	}
#pragma warning restore 618
}
