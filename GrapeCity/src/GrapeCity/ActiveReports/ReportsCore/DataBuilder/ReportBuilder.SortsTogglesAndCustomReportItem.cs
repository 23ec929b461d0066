/*
 * Extends the report builder's Context with user-sort registration, visibility-toggle lookup,
 * sort-field collection and data set requests, and builds a data engine Tablix definition for
 * custom report items. Contexts are chained through _parent, and also _secondParent for toggles,
 * and sorts and toggles are resolved by walking those chains outward from the current context.
 * RequestDataSet records each region under a data set name in DataSetRefs. CustomReportItem.Build
 * turns a custom item's groupings and data rows into tablix members and rows, then can request the
 * item's data set for the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using Tablix = GrapeCity.Enterprise.Data.DataEngine.Definitions.Tablix;
using TablixMember = GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixMember;
using TablixRow = GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixRow;

namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
	public static partial class ReportBuilder
	{
		public sealed partial class Context
		{
			internal void RegisterSort(IEnumerable<TextBox> textBoxes)
			{
				// Only text boxes that carry a UserSort with a non-empty sort expression take part
				// in sorting.
				var sortable = textBoxes.Where(textBox => textBox.UserSort != null && !textBox.UserSort.SortExpression.IsNullOrEmpty()).ToArray();
				foreach (var sortTextBox in sortable)
					ReportStore.SortItems.Register(ReportInternalName, sortTextBox);
				ResolveUserSorts(sortable.Select(textBox => textBox.UserSort).ToArray());
				// UserSorts may also hold sorts pushed in earlier, including sorts from nested
				// contexts, so the flag can be set even when this call found nothing new.
				if (UserSorts.Any())
					ReportStore.HasUserSorts = true;
			}

			internal void RegisterToggles(IList<ReportItem> items)
			{
				foreach (var item in items.Where(reportItem => !IsRegion(reportItem)))
				{
					ResolveToggle(item, item.Visibility);
				}
			}

			private void ResolveUserSorts(UserSort[] sorts)
			{
				// Each context in the chain receives the sorts still pending before they are
				// filtered. A sort stops once it reaches the context whose name equals its
				// SortTarget, compared case-insensitively. A sort with an empty target stops right
				// after the current context. For example, a sort targeting "Table1" is added to
				// the inner group and to Table1's context, then dropped, so contexts above Table1
				// never see it.
				for (var context = this; context != null && sorts.Length > 0; context = context._parent)
				{
					context.UserSorts.AddRange(sorts);
					sorts = sorts.Where(sort => !string.Equals(sort.SortTarget, context._name, StringComparison.InvariantCultureIgnoreCase)
									  && !string.IsNullOrEmpty(sort.SortTarget)).ToArray();
				}
			}

			internal void ResolveToggle(ReportItem item)
			{
				ResolveToggle(item, item.Visibility);
			}

			internal void ResolveToggle(object item, Visibility visibility)
			{
				if (visibility == null || string.IsNullOrEmpty(visibility.ToggleItem))
					return;
				// The _parent chain is searched first with chain index 0. The _secondParent chain
				// is searched with index 1 only when no matching text box was found on the first
				// chain.
				if (!AddToggleItem(item, visibility, EnumerableExtensions.Flatten(this, context => context._parent).AsIndexed(), 0))
					AddToggleItem(item, visibility, EnumerableExtensions.Flatten(this, context => context._secondParent).AsIndexed(), 1);
			}

			static bool AddToggleItem(object item, Visibility visibility, IEnumerable<OrderedItem<Context>> contexts, int chainIndex)
			{
				foreach (var entry in contexts)
				{
					// Only the first text box whose name matches ToggleItem, ignoring case, is
					// used. The toggle is recorded in the ToggleMap of the context that owns that
					// text box, with that context's position in the chain.
					var toggleTextBox = entry.Item.TextBoxes.FirstOrDefault(textBox =>
															  string.Equals(textBox.Name, visibility.ToggleItem, StringComparison.InvariantCultureIgnoreCase));
					if (toggleTextBox == null)
						continue;
					entry.Item.ReportStore.ToggleMap.AddToggleItem(item, toggleTextBox, entry.Index, chainIndex);
					return true;
				}
				return false;
			}

			internal IEnumerable<ExpressionInfo> GetAllSortFields(Grouping grouping)
			{
				// Detail groupings and a null grouping both map to the empty scope, so they match
				// sorts whose SortExpressionScope is empty.
				var groupName = grouping == null ? "" : IsDetail(grouping) ? "" : grouping.Name;
				var fields = new List<ExpressionInfo>();
				// Sorts registered on outer contexts also count when their scope names this group.
				// Fields are appended in order from the innermost context to the outermost, and
				// duplicates are not removed.
				for (var context = this; context != null; context = context._parent)
				{
					fields.AddRange(context.GetSortFields(groupName));
				}
				return fields;
			}

			internal IEnumerable<ExpressionInfo> GetSortFields(Grouping grouping)
			{
				return GetSortFields(grouping == null ? "" : IsDetail(grouping) ? "" : grouping.Name);
			}

			internal IEnumerable<ExpressionInfo> GetSortFields(string groupName = "")
			{
				return UserSorts.Where(sort => string.Equals(sort.SortExpressionScope, groupName, StringComparison.InvariantCultureIgnoreCase))
					.SelectMany(sort => ReportBuilder.Fields(sort.SortExpression));
			}

			internal void RequestDataSet(Region region, string dataSetName, object owner)
			{
				if (string.IsNullOrEmpty(dataSetName))
				{
					// For a fixed page with no explicit data set, the name comes from the first
					// scope item that is a data region or a custom item with custom data.
					if (owner is PageReportModel.FixedPage)
					{
						dataSetName = ReportBuilder.GetScopeItems(this, ((PageReportModel.FixedPage)owner).ReportItems)
							.Select(GetDataSetName)
							.FirstOrDefault(name => name != null);
						var dataSet = FindDataSet(dataSetName);
						if (dataSet != null && dataSet.IsNested())
							dataSetName = dataSet.GetRootDataSet(name => FindDataSet(name)).Name;
						// A fixed page that has no data set name, in a report with no data sets at
						// all, registers nothing and does not throw.
						if (string.IsNullOrEmpty(dataSetName) && _dataSets.Count == 0)
							return;
					}
				}
				if (string.IsNullOrEmpty(dataSetName))
				{
					if (CurrentSection.Body.ReportItems.FirstOrDefault() is PageReportModel.FixedPage)
						dataSetName = ((PageReportModel.FixedPage)CurrentSection.Body.ReportItems.FirstOrDefault()).DataSetName;
				}
				if (string.IsNullOrEmpty(dataSetName))
				{
					if (_dataSets.Count == 0)
						throw DataBuilderException.NoDataSets();
					// The last fallback is the first data set that is not nested. If every data
					// set is nested, NoDataSets is thrown.
					dataSetName = _dataSets.FirstOrDefault(candidate => !candidate.IsNested())?.Name;
					if (dataSetName == null)
						throw DataBuilderException.NoDataSets();
				}
				// The lookup ignores case, but DataSetRefs is keyed by the name exactly as it was
				// resolved.
				if (FindDataSet(dataSetName) == null)
					throw DataBuilderException.DataSetNotFound(dataSetName);

				IList<Region> regions;
				if (!DataSetRefs.TryGetValue(dataSetName, out regions))
				{
					regions = new List<Region>();
					DataSetRefs.Add(dataSetName, regions);
				}
				regions.Add(region);
			}

			private IDataSet FindDataSet(string dataSetName)
			{
				return _dataSets.FirstOrDefault(dataSet => string.Equals(dataSet.Name, dataSetName, StringComparison.InvariantCultureIgnoreCase));
			}

			static string GetDataSetName(ReportItem item)
			{
				var dataRegion = item as DataRegion;
				if (dataRegion != null)
					return dataRegion.DataSetName;
				var customItem = item as PageReportModel.CustomReportItem;
				if (customItem != null && customItem.CustomData != null)
					return customItem.CustomData.DataSetName;
				return null;
			}

			internal IEnumerable<ExpressionInfo> GetDataSetFields(string dataSetName)
			{
				var dataSet = _dataSets.FirstOrDefault(candidate => string.Equals(candidate.Name, dataSetName, StringComparison.InvariantCultureIgnoreCase));
				// Null, rather than an empty sequence, means no data set has that name.
				if (dataSet == null)
					return null;
				// Each field becomes a value expression; for a field named Amount this is
				// "=Fields!Amount.Value".
				return dataSet.Fields.Select(field => ExpressionInfo.FromString(string.Format("=Fields!{0}.Value", field.Name)));
			}

			public Context Fork(ResourceLocator resourceLocator)
			{
				return new Context(this, resourceLocator);
			}
		}

		private static class CustomReportItem
		{
			public static Region Build(Context context, PageReportModel.CustomReportItem item, bool requestDataSet)
			{
				var customData = item.CustomData;
				// Without custom data the item produces no region, and no data set is requested.
				if (customData == null)
					return null;
				// Member, content and cell regions are all built in the item's child context, so
				// their scopes, sorts and toggles resolve beneath the item.
				var ctx = context.MakeChildContext(item);
				// Fields from the item, its custom properties, its accessible description and its
				// nested items are merged, and Uniq removes repeats.
				var fields = EnumerableExtensions2.Uniq(ReportBuilder.Concat(new IEnumerable<ExpressionInfo>[]
				{
					ReportBuilder.Fields(item),
					ReportBuilder.CustomPropsFields(item.CustomProperties),
					ReportBuilder.Fields(item.AccessibleDescription),
					ReportBuilder.Fields(item.ReportItems)
				}));
				var columnMembers = customData.DataColumnGroupings.SelectMany(grouping => Members(ctx, grouping), (grouping, member) => member);
				var rowMembers = customData.DataRowGroupings.SelectMany(grouping => Members(ctx, grouping), (grouping, member) => member);
				var content = new Content(fields,
									 ReportBuilder.Regions(ctx, ReportBuilder.GetScopeItems(ctx, item.ReportItems), false, true));
				// Each data row becomes one TablixRow with one Content per cell. A cell's fields
				// come from its report items and from both the Name and Value expressions of every
				// data value.
				var rows = customData.DataRows.Select(row => new TablixRow(row.DataCells.Select(cell => new Content(EnumerableExtensions2.Uniq(ReportBuilder.Concat(new IEnumerable<ExpressionInfo>[]
												  {
													  ReportBuilder.Fields(cell.ReportItems),
													  cell.DataValues.SelectMany(value => ReportBuilder.Concat(new IEnumerable<ExpressionInfo>[]
																					   {
																						   ReportBuilder.Fields(value.Name),
																						   ReportBuilder.Fields(value.Value)
																					   }), (value, expression) => expression)
												  })), ReportBuilder.Regions(ctx, ReportBuilder.GetScopeItems(ctx, cell.ReportItems), false, true)))));
				var tablix = new GrapeCity.Enterprise.Data.DataEngine.Definitions.Tablix(item.Name, ReportBuilder.Filters(customData.Filters), columnMembers, rowMembers, content, rows, null);
				// When requestDataSet is false, the tablix is returned without being recorded in
				// DataSetRefs.
				if (requestDataSet)
					ctx.RequestDataSet(tablix, customData.DataSetName, item);
				return tablix;
			}

			private static IEnumerable<TablixMember> Members(Context context, DataGrouping dataGrouping)
			{
				var ctx = context;
				// A static grouping gets no group. A non-static grouping with no Grouping object
				// is grouped by an empty Grouping.
				var group = dataGrouping.Static ? null : Group(dataGrouping.Grouping ?? new Grouping());
				var sorts = Sort(dataGrouping.Sorting);
				var content = new Content(EnumerableExtensions2.Uniq(ReportBuilder.Concat(new IEnumerable<ExpressionInfo>[]
					 {
						 ReportBuilder.GroupFields(dataGrouping.Grouping),
						 ReportBuilder.Fields(dataGrouping.Visibility),
						 ReportBuilder.CustomPropsFields(dataGrouping.CustomProperties),
						 ReportBuilder.Fields(dataGrouping.ReportItems)
					 })),
					ReportBuilder.Regions(ctx, ReportBuilder.GetScopeItems(ctx, dataGrouping.ReportItems), false, true).ToArray());
				// Nested groupings are built recursively, so the member tree mirrors the grouping
				// tree.
				var children = dataGrouping.DataGroupings.SelectMany(child => Members(ctx, child),
						(child, member) => member)
					.ToArray();
				var tablixMember = new TablixMember(group, sorts, content, children);
				// The result always holds exactly one member, which lets callers flatten it with
				// SelectMany.
				return new[] { tablixMember };
			}
		}
	}
}
