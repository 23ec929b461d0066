/*
 * Builds a data-engine tablix definition from a banded list custom report item. Build first gets a
 * version of the item with disabled groupings pruned, then registers toggles and sorts and
 * collects the field expressions used by the item, its header, footer, groupings and data cells.
 * Each data row grouping becomes a nested row member, and no column members are produced. Only
 * top-level lists request their data set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;
using Def = GrapeCity.Enterprise.Data.DataEngine.Definitions;
using TablixMember = GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixMember;
using TablixRow = GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixRow;

namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
	public static partial class ReportBuilder
	{
		private static class BandedList
		{
			public static Region Build(Context parent, CustomReportItem originalItem, bool topLevel)
			{
				var item = GetBandedListWithDynamicGroups(parent, originalItem);

				var customData = item.CustomData;
				// Without custom data there is nothing to bind, so no region is built.
				if (customData == null)
					return null;

				var ctx = parent.MakeChildContext(item);
				// Falls back to the data set inherited from the parent context when the item names
				// none.
				ctx.CurrentDataSet = customData.DataSetName ?? ctx.CurrentDataSet;
				var bl = BandedListLoader.FromCustomReportItem(item);
				ctx.RegisterToggleAndSort(item.ReportItems);

				if (bl.Header != null)
				{
					ctx.ResolveToggle(bl.Header);
				}

				if (bl.Footer != null)
				{
					ctx.ResolveToggle(bl.Footer);
				}

				var customFields = Concat(
					Fields(item, ctx),
					CustomPropsFields(item.CustomProperties),
					Fields(item.ReportItems, ctx),
					Fields(bl.Header?.Action),
					Fields(bl.Footer?.Action),
					customData.DataRowGroupings.SelectMany(g => GroupingFields(ctx.MakeChildContext(g.Grouping), g, bl)));

				// The same expression can come from several sources, so duplicates are dropped
				// before the scope is built.
				var fields = customFields.Uniq();

				var members = customData.DataRowGroupings.SelectMany(g => Members(ctx.MakeChildContext(g.Grouping), g, bl), (g, m) => m).ToArray();

				// Interactive filter expressions are added to the region scope so their fields are
				// fetched alongside the item's own fields.
				var scope = new Content(fields.Concat(Fields(from @filter in item.CustomData.InteractiveFilters select @filter.Expression)), Regions(ctx, GetScopeItems(parent, item.ReportItems)));

				var rows = from row in customData.DataRows
						   select new TablixRow(from cell in row.DataCells
												select new Content(
													Concat(
														Fields(cell.ReportItems, ctx),
														from it in cell.DataValues
														from f in Concat(Fields(it.Name), Fields(it.Value))
														select f).Uniq(),
													Regions(ctx, GetScopeItems(ctx, cell.ReportItems))
													)
											   );

				// Row members come from the groupings and the column member list is empty.
				var tablix = new Def.Tablix(item.Name, Filters(customData.Filters), Enumerable.Empty<TablixMember>(), members, scope, rows, null);

				if (topLevel)
					ctx.RequestDataSet(tablix, customData.DataSetName, item);

				return tablix;
			}

			/// <summary>
			/// Returns a cached clone if one exists, and returns the original item when it has no
			/// groupings. Otherwise it prunes groupings on a clone and sets the store's
			/// dynamic-grouping flag. The clone is cached and returned only if something was
			/// removed; when nothing is removed the original item is returned and the clone is
			/// discarded.
			/// </summary>
			private static CustomReportItem GetBandedListWithDynamicGroups(Context context, CustomReportItem item)
			{
				var reportStore = context.ReportStore;
				var evaluator = context.ExpressionEvaluator;

				if (reportStore.CustomReportItemsClones.TryGetValue(item, out var cloned))
				{
					//Item with dynamic groups, which are already handled
					return cloned;
				}

				if (item.CustomData.DataRowGroupings.FirstOrDefault() == null)
				{
					//Item has no groups
					return item;
				}

				//Item with dynamic groups, which are not yet handled
				cloned = (CustomReportItem)ReportComponentCloner.Clone(item, context.Report); //Clone to avoid modifying cached report
				var hasDynamicGroupings = false;
				var disabledGroups = RemoveDisabledGroups(cloned.CustomData.DataRowGroupings, evaluator, out hasDynamicGroupings);
				reportStore.HasDynamicGroupings |= hasDynamicGroupings;

				if (disabledGroups.Count > 0)
				{
					//Remove disabled groups from Xml
					var e = XElement.Parse(item.InnerXml);
					// The parsed model and the InnerXml XML are kept in step by deleting the Group
					// elements whose Name attribute matches a removed grouping. ToList
					// materializes the matches before any are removed.
					e.Descendants(XName.Get("Group", ReportsXmlNamespace.Rd2005_02))
						.Where(g => disabledGroups.Contains((string)g.Attribute("Name")))
						.ToList()
						.ForEach(x => x.Remove());
					cloned.InnerXml = e.ToString();
					reportStore.CustomReportItemsClones.Add(item, cloned);
					return cloned;
				}

				return item;
			}

			/// <summary>
			/// Recursively prunes groupings whose Enabled expression evaluates to false, with true
			/// as the default. A disabled group's name is recorded, and its children, after being
			/// pruned themselves, take its place. For example, with A disabled and B, C as its
			/// children, the list A, D becomes B, C, D. The out flag reports any non-constant
			/// Enabled expression found at any depth.
			/// </summary>
			private static List<string> RemoveDisabledGroups(DataGroupingCollection groupings,
				IExpressionEvaluatorService evaluator, out bool hasDynamicGroupings)
			{
				hasDynamicGroupings = false;
				var removedGroups = new List<string>();
				var groups = new List<DataGrouping>();
				foreach (DataGrouping group in groupings)
				{
					var enabledInfo = group.Grouping.Enabled;
					if (enabledInfo != null && !enabledInfo.IsConstant)
						hasDynamicGroupings = true;
					if (!evaluator.Evaluate(group.Grouping.Enabled, true))
					{
						removedGroups.Add(group.Grouping.Name);
						var subGroupings = group.DataGroupings;
						if (subGroupings != null && subGroupings.Count > 0)
						{
							removedGroups.AddRange(RemoveDisabledGroups(group.DataGroupings, evaluator,
								out var subHasDynamicGroupings));
							hasDynamicGroupings |= subHasDynamicGroupings;
							groups.AddRange(group.DataGroupings);
						}

						continue;
					}

					removedGroups.AddRange(RemoveDisabledGroups(group.DataGroupings, evaluator, out var childHasDynamicGroupings));
					hasDynamicGroupings |= childHasDynamicGroupings;
					groups.Add(group);
				}

				// The collection is rewritten only when a removal occurred, so an untouched list
				// keeps its original instances.
				if (removedGroups.Count > 0)
				{
					groupings.Clear();
					groupings.AddRange(groups);
				}

				return removedGroups;
			}

			/// <summary>
			/// A grouping whose name matches a list group uses that group's header and footer
			/// bands, skipping any that are null. A grouping with no match is treated as the
			/// details band. Fields from nested groupings are collected recursively, each in its
			/// own child context.
			/// </summary>
			private static IEnumerable<ExpressionInfo> GroupingFields(Context ctx, DataGrouping def, PageReportModel.BandedList bl)
			{
				var listgroup = bl.Groups.FirstOrDefault(x => x.Name == def.Grouping.Name);
				var bands = listgroup == null ? new Band[] { bl.Details } : new Band[] { listgroup.Header, listgroup.Footer }.Where(x => x != null).ToArray();

				return Concat(
					GroupFields(def.Grouping),
					Fields(def.Visibility),
					CustomPropsFields(def.CustomProperties),
					Fields(def.ReportItems, ctx),
					from x in bands
					from f in Concat(Fields(x.Visibility), Fields(x.Action))
					select f,
					from g in def.DataGroupings
					from x in GroupingFields(ctx.MakeChildContext(g.Grouping), g, bl)
					select x);
			}

			/// <summary>
			/// Produces a single member per grouping, with its nested groupings' members as
			/// children, mirroring the grouping tree.
			/// </summary>
			private static IEnumerable<TablixMember> Members(Context ctx, DataGrouping def, PageReportModel.BandedList bl)
			{
				var sort = Sort(def.Sorting);

				var listgroup = bl.Groups.FirstOrDefault(x => x.Name == def.Grouping.Name);
				var scopeitems = GetScopeItems(ctx, def.ReportItems).ToList();
				// Toggles and sorts in the group's scope items are registered before the bands
				// resolve their toggles.
				ctx.RegisterToggleAndSort(scopeitems);
				var bands = listgroup == null ? new Band[] { bl.Details } : new Band[] { listgroup.Header, listgroup.Footer }.Where(x => x != null).ToArray();
				foreach (var band in bands)
				{
					ctx.ResolveToggle(band);
				}

				var fields = Concat(
					GroupFields(def.Grouping),
					Fields(def.Visibility),
					CustomPropsFields(def.CustomProperties),
					Fields(def.ReportItems, ctx),
					from x in bands
					from f in Concat(Fields(x.Visibility), Fields(x.Action))
					select f).Uniq();

				var scope = new Content(fields, Regions(ctx, scopeitems).ToArray());

				// Flattens the members built for each nested grouping into one child array.
				var subGroups = new[] { from g in def.DataGroupings
										from m in Members(ctx.MakeChildContext(g.Grouping), g, bl)
										select m }.SelectMany(g => g).ToArray();

				// A static grouping gets no group definition, and a missing Grouping is replaced
				// with an empty one.
				var member = new TablixMember(def.Static ? null : Group(def.Grouping ?? new Grouping()), sort, scope, subGroups);
				return new[] { member };
			}
		}
	}
}
