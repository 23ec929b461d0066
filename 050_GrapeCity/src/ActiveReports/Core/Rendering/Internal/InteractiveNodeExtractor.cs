/*
 * Builds a tree of InteractiveNodeDefinition nodes that shows where interactive filters sit in a
 * report's data regions, and ExtractFilters returns that tree. Report items are walked recursively
 * by type. Lists, tables, tablixes, data-region custom items and fixed pages become nodes,
 * containers are flattened, subreports are resolved and extracted separately, and any other item
 * goes to an optional caller callback. The top-level nodes are then regrouped so that regions
 * bound to a dataset other than the ambient one sit under a DataSet node. After that,
 * dataset-level filters are appended and nodes without filters are pruned. An ExtractionContext
 * carries the dataset lookup and the two callbacks through every step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Class to extract interactive filters from main report.
	/// </summary>
	internal static class InteractiveNodeExtractor
	{
		/// <summary>
		/// Per-report state shared by one extraction pass: the dataset lookup and the caller's
		/// callbacks. A resolved subreport gets its own context, built from its own report.
		/// </summary>
		private sealed class ExtractionContext
		{
			private readonly Dictionary<string, IDataSet> _dataSetMap;
			private readonly IDataSet _defaultDataSet;

			public ExtractionContext(Report report,
				Func<Subreport, Report> subreportResolver,
				Func<ReportItem, InteractiveNodeDefinition> reportItemExtractorFn)
			{
				// The first dataset is the fallback whenever a region names no dataset; it is null
				// when the report has none.
				_defaultDataSet = report.DataSets.FirstOrDefault();
				// Lookup ignores case, so two dataset names that differ only in case collide and
				// make ToDictionary throw.
				_dataSetMap = report.DataSets.ToDictionary(a => a.Name, StringComparer.OrdinalIgnoreCase);
				SubreportResolver = subreportResolver;
				ReportItemExtractorFn = reportItemExtractorFn;
			}

			public Func<Subreport, Report>? SubreportResolver { get; }

			public Func<ReportItem, InteractiveNodeDefinition?>? ReportItemExtractorFn { get; }

			/// <summary>
			/// A null or empty name resolves to the default dataset. An unknown name, or an
			/// IDataSet that is not a DataSet, yields null, and callers then leave dataSetName
			/// null.
			/// </summary>
			public DataSet? FindDataSet(string? name) => string.IsNullOrEmpty(name) ? _defaultDataSet as DataSet :
				(_dataSetMap.TryGetValue(name ?? string.Empty, out var ds) ? ds as DataSet : null);

			/// <summary>
			/// Unlike FindDataSet, a non-empty name is returned as given without checking that it
			/// exists; only a missing name falls back to the default dataset's name.
			/// </summary>
			public string? GetActualDataSetName(string? dataSetName)
				=> !string.IsNullOrEmpty(dataSetName) ? dataSetName : _defaultDataSet?.Name;
		}

		/// <summary>
		/// Turns a data-region custom item into a tablix-shaped node: its row and column data
		/// groupings become members and its nested report items become children. Constantly hidden
		/// items and items without CustomData yield null.
		/// </summary>
		private static InteractiveNodeDefinition? ExtractCustomData(ExtractionContext ctx, CustomReportItem customReportItem)
		{
			if (IsHidden(customReportItem.Visibility))
			{
				return null;
			}
			var customData = customReportItem.CustomData;
			if (customData == null)
			{
				return null;
			}
			var children = ExtractReportItems(ctx, customReportItem.ReportItems);
			var regionType = GetRegionType(customReportItem.Type);
			return new InteractiveTablixNodeDefinition(
				customReportItem.Name,
				customReportItem.Label,
				customData.InteractiveFilters,
				IsHidden(customReportItem.Visibility),
				ExtractDataGroupings(ctx, customData.DataRowGroupings, false),
				ExtractDataGroupings(ctx, customData.DataColumnGroupings, true),
				children.ToList(),
				ctx.GetActualDataSetName(customData.DataSetName),
				regionType);
		}

		/// <summary>
		/// The type comparison ignores case; any type other than BandedList or Sparkline is classed
		/// as a generic custom report item.
		/// </summary>
		private static InteractiveNodeRegionType GetRegionType(string? type)
		{
			if (string.Equals(type, "BandedList", StringComparison.OrdinalIgnoreCase))
			{
				return InteractiveNodeRegionType.BandedList;
			}
			if (string.Equals(type, "Sparkline", StringComparison.OrdinalIgnoreCase))
			{
				return InteractiveNodeRegionType.Sparkline;
			}
			return InteractiveNodeRegionType.CustomReportItem;
		}

		/// <summary>
		/// Walks the data grouping tree depth-first. Groupings that are constantly hidden or have
		/// no Grouping are dropped together with their whole subtree, and nested groupings keep the
		/// row/column flag of their parent.
		/// </summary>
		private static IReadOnlyList<InteractiveNodeDefinition> ExtractDataGroupings(
			ExtractionContext ctx,
			ItemCollection<DataGrouping> groupings,
			bool isColumn)
		{
			var result = new List<InteractiveNodeDefinition>();
			foreach (var dataGrouping in groupings)
			{
				if (!IsHidden(dataGrouping.Visibility) && dataGrouping.Grouping != null)
				{
					result.Add(CreateDataGroupingNode(
						IsHidden(dataGrouping.Visibility),
						isColumn,
						dataGrouping.Grouping,
						ExtractReportItems(ctx, dataGrouping.ReportItems).ToList(),
						ExtractDataGroupings(ctx, dataGrouping.DataGroupings, isColumn)));
				}
			}
			return result;
		}

		/// <summary>
		/// Builds the member node for one grouping. Nested groupings become its children, while the
		/// grouping's own report items sit in a separate Group node, named after the grouping with
		/// a _Group suffix and attached as the member's group.
		/// </summary>
		private static InteractiveNodeDefinition CreateDataGroupingNode(
			bool hidden,
			bool isColumn,
			Grouping grouping,
			List<InteractiveNodeDefinition> items,
			IReadOnlyList<InteractiveNodeDefinition> subGroups)
		{
			var itemsGroup = new InteractiveNodeDefinition(
				grouping.Name + "_Group",
				null,
				null,
				new List<InteractiveFilter>(),
				false,
				isColumn,
				items,
				null,
				null,
#pragma warning disable 618
				null,
#pragma warning restore 618
				true,
				InteractiveNodeRegionType.Group);

			return new InteractiveNodeDefinition(
				grouping.Name,
				Label(grouping, grouping.Name + "_Group"),
				grouping.GroupExpressions?.FirstOrDefault(),
				grouping.InteractiveFilters,
				hidden,
				isColumn,
				subGroups,
				itemsGroup,
				null,
#pragma warning disable 618
				null,
#pragma warning restore 618
				true,
				isColumn ? InteractiveNodeRegionType.TablixColumnMember : InteractiveNodeRegionType.TablixRowMember);
		}

		/// <summary>
		/// A list becomes a List node with no direct children; its contents and its grouping's
		/// filters live in the attached details Group node. A list without grouping gets an empty
		/// Grouping, so the details node still exists and is named after the list with a _Group
		/// suffix.
		/// </summary>
		private static InteractiveNodeDefinition? ExtractList(ExtractionContext ctx, List listNode)
		{
			if (IsHidden(listNode.Visibility))
			{
				return null;
			}
			var group = listNode.Grouping ?? new Grouping();
			var detailsGroup = new InteractiveNodeDefinition(
				name: group.Name ?? listNode.Name + "_Group",
				label: Label(group, listNode.Name + "_Group"),
				groupName: group.GroupExpressions.FirstOrDefault(),
				filters: group.InteractiveFilters,
				hidden: false,
				isThisScopeGroup: false,
				children: Enumerable.ToList(ExtractReportItems(ctx, listNode.ReportItems)),
				group: null,
				dataSetName: null,
#pragma warning disable 618
				groupIndex: null,
#pragma warning restore 618
				ignoreFilterSubscriptions: true,
				type: InteractiveNodeRegionType.Group);

			return new InteractiveNodeDefinition(
				name: listNode.Name,
				label: listNode.Label,
				groupName: null,
				filters: listNode.InteractiveFilters,
				hidden: false,
				isThisScopeGroup: false,
				children: Array.Empty<InteractiveNodeDefinition>(),
				group: detailsGroup,
				dataSetName: ctx.FindDataSet(listNode.DataSetName)?.Name,
#pragma warning disable 618
				groupIndex: null,
#pragma warning restore 618
				ignoreFilterSubscriptions: true,
				type: InteractiveNodeRegionType.List);
		}

		/// <summary>
		/// Header and footer rows of the table become direct children, while details and table
		/// groups form the nested chain returned by ExtractTableGroup. Only a constantly hidden
		/// table is skipped.
		/// </summary>
		private static InteractiveNodeDefinition? ExtractTable(ExtractionContext ctx, Table table)
		{
			if (IsHidden(table.Visibility))
			{
				return null;
			}
			return new InteractiveNodeDefinition(
				name: table.Name,
				label: table.Label,
				groupName: null,
				filters: table.InteractiveFilters,
				hidden: false,
				isThisScopeGroup: false,
				children: Enumerable.Concat(
					ExtractReportItems(ctx, table.Header?.TableRows),
					ExtractReportItems(ctx, table.Footer?.TableRows)).ToList(),
				group: ExtractTableGroup(ctx, table),
				dataSetName: ctx.FindDataSet(table.DataSetName)?.Name,
#pragma warning disable 618
				groupIndex: null,
#pragma warning restore 618
				ignoreFilterSubscriptions: true,
				type: InteractiveNodeRegionType.Table);
		}

		/// <summary>
		/// Nests table groups from innermost to outermost by iterating them in reverse, and each
		/// TableGroup node takes the current inner node as its only child. For groups [A, B], B
		/// yields groupNode B over the details node, plus a Group wrapper that holds B's header and
		/// footer items with groupNode B as its group. A then yields groupNode A over that wrapper,
		/// and because A is the first group, groupNode A itself is returned.
		/// </summary>
		private static InteractiveNodeDefinition ExtractTableGroup(ExtractionContext ctx, Table table)
		{
			var detailsGroup = ExtractDetailsGroup(ctx, table);
			if (table.TableGroups?.Count > 0)
			{
				foreach (var group in table.TableGroups.Reverse())
				{
					// A table group without a Grouping adds no level, and the inner chain passes
					// through unchanged.
					if (group.Grouping != null)
					{
						var grouping = group.Grouping;
						var children = new List<InteractiveNodeDefinition>();
						children.AddRange(ExtractReportItems(ctx, group.Header?.TableRows));
						children.AddRange(ExtractReportItems(ctx, group.Footer?.TableRows));
						var groupNode = new InteractiveNodeDefinition(
							grouping.Name,
							Label(grouping, grouping.Name + "_Group"),
							grouping.GroupExpressions.Count > 0 ? grouping.GroupExpressions[0] : null,
							grouping.InteractiveFilters,
							IsHidden(group.Visibility),
							false,
							new SingleItemList<InteractiveNodeDefinition>(detailsGroup),
							null,
							null,
							null,
							true,
							InteractiveNodeRegionType.TableGroup);

						var result = new InteractiveNodeDefinition(
							grouping.Name,
							null,
							null,
							new List<InteractiveFilter>(),
							false,
							false,
							children,
							groupNode,
							null,
							null,
							false,
							InteractiveNodeRegionType.Group);
						// The comparison picks out the first group of the collection, which ends
						// the chain with the bare groupNode; every other level uses the wrapper
						// node.
						detailsGroup = group == (table.TableGroups)[0] ? groupNode : result;
					}
				}
			}

			return detailsGroup;
		}

		/// <summary>
		/// Details rows become the innermost node of a table. With no details grouping, the node is
		/// named Details, is labelled after the table with a _Group suffix, and carries no filters.
		/// </summary>
		private static InteractiveNodeDefinition ExtractDetailsGroup(ExtractionContext ctx, Table table)
		{
			var detailsItems = ExtractReportItems(ctx, table.Details?.TableRows);
			var detailsGrouping = table.Details?.Grouping;
			return new InteractiveNodeDefinition(
				detailsGrouping?.Name ?? "Details",
				Label(detailsGrouping, table.Name + "_Group"),
				detailsGrouping?.GroupExpressions.Count > 0 ? detailsGrouping.GroupExpressions[0] : null,
				detailsGrouping?.InteractiveFilters ?? new List<InteractiveFilter>(),
				hidden: false,
				isThisScopeGroup: false,
				children: detailsItems.ToList(),
				group: null,
				dataSetName: null,
#pragma warning disable 618
				groupIndex: null,
#pragma warning restore 618
				ignoreFilterSubscriptions: true,
				type: InteractiveNodeRegionType.Group);
		}

		/// <summary>
		/// Flattens every report item of every cell into one sequence, in row then cell order, and
		/// extracts them together; null rows, cells or item lists contribute nothing.
		/// </summary>
		private static IEnumerable<InteractiveNodeDefinition> ExtractReportItems(ExtractionContext ctx, TableRowCollection? rows)
		{
			if (rows == null || rows.Count == 0)
			{
				return Array.Empty<InteractiveNodeDefinition>();
			}

			var items = new List<ReportItem>();
			foreach (var row in rows)
			{
				if (row.TableCells != null)
				{
					foreach (var cell in row.TableCells)
					{
						if (cell.ReportItems != null)
						{
							items.AddRange(cell.ReportItems);
						}
					}
				}
			}

			return ExtractReportItems(ctx, items);
		}

		/// <summary>
		/// Corner cell items become the tablix children, and the row and column hierarchies become
		/// member lists. The dataset name falls back to the default dataset's name when none is
		/// set.
		/// </summary>
		private static InteractiveNodeDefinition? ExtractTablix(ExtractionContext ctx, Tablix tablix)
		{
			if (IsHidden(tablix.Visibility))
			{
				return null;
			}

			// Corner cells with no contents or no report item are skipped, and a tablix without a
			// corner yields an empty sequence.
			var reportItems = tablix.TablixCorner?.TablixCornerRows
				.SelectMany(a => a.TablixCornerCell)
				.Select(a => a.CellContents?.ReportItem)
				.Where(a => a != null)
				.OfType<ReportItem>() ?? Enumerable.Empty<ReportItem>();

			var cornerItems = ExtractReportItems(ctx, reportItems);
			var rows = ExtractTablixMembers(ctx, tablix.TablixRowHierarchy?.TablixMembers ?? Array.Empty<TablixMember>());
			var columns = ExtractTablixMembers(ctx, tablix.TablixColumnHierarchy?.TablixMembers ?? Array.Empty<TablixMember>(), true);
			return new InteractiveTablixNodeDefinition(
				tablix.Name,
				tablix.Label,
				tablix.InteractiveFilters,
				false,
				rows,
				columns,
				cornerItems,
				ctx.GetActualDataSetName(tablix.DataSetName),
				InteractiveNodeRegionType.Tablix);
		}

		/// <summary>
		/// The flag selects column handling: it sets the fallback name prefix, the region type and
		/// the isThisScopeGroup argument of each node. Sibling members are numbered from 0 at each
		/// level, so an ungrouped second row member is named RowGroup1 and labelled 1.
		/// </summary>
		private static List<InteractiveNodeDefinition> ExtractTablixMembers(
			ExtractionContext ctx,
			IReadOnlyList<TablixMember> members,
			bool ignoreFilterSubscriptions = false)
		{
			var result = new List<InteractiveNodeDefinition>();
			var idx = 0;
			foreach (var member in members)
			{
				var groupName = member.Grouping?.Name ??
								(ignoreFilterSubscriptions ? $"ColGroup{idx}" : $"RowGroup{idx}");
				// Children are extracted first so that the member node can be built with its
				// finished subtree.
				var children = ExtractTablixMembers(ctx, member.TablixMembers ?? Array.Empty<TablixMember>(),
					ignoreFilterSubscriptions);
				InteractiveNodeDefinition? headerGroup = null;
				var headerContent = member.TablixHeader?.CellContents?.ReportItem;
				if (headerContent != null)
				{
					var headerItems = ExtractReportItems(ctx, new[] {headerContent});
					// A header creates a _Header Group node only when its report item yields at
					// least one node, such as a nested data region; otherwise the member has no
					// group.
					if (headerItems.Count > 0)
					{
						headerGroup = new InteractiveNodeDefinition(
							groupName + "_Header",
							null,
							null,
							null,
							false,
							ignoreFilterSubscriptions,
							headerItems,
							null,
							null,
							null,
							true,
							InteractiveNodeRegionType.Group);
					}
				}

				// Member nodes are the only nodes given a group index, which is their position
				// among their siblings.
				var memberNode = new InteractiveNodeDefinition(groupName,
					Label(member.Grouping, idx.ToString()),
					member.Grouping?.GroupExpressions.FirstOrDefault(),
					member.Grouping?.InteractiveFilters, IsHidden(member.Visibility),
					ignoreFilterSubscriptions,
					children,
					headerGroup,
					null,
					idx,
					true,
					ignoreFilterSubscriptions
						? InteractiveNodeRegionType.TablixColumnMember
						: InteractiveNodeRegionType.TablixRowMember);
				result.Add(memberNode);
				idx++;
			}

			return result;
		}

		/// <summary>
		/// Without a subreport resolver, subreports are left out; without an item extractor, other
		/// item types are ignored.
		/// </summary>
		public static List<InteractiveNodeDefinition> ExtractFilters(Report report,
			Func<Subreport, Report>? subreportResolver = null, Func<ReportItem, InteractiveNodeDefinition?>? reportItemExtractor = null)
			=> ExtractReportItems(report, subreportResolver, reportItemExtractor).ToList();

		/// <summary>
		/// Groups nodes by dataset name, ignoring case, and expands each group. ambientDataSetName
		/// is the dataset already in scope from an enclosing node, and it is null at the top level.
		/// </summary>
		private static IEnumerable<InteractiveNodeDefinition> DuplicateForEveryDataSet(ExtractionContext ctx,
			IEnumerable<InteractiveNodeDefinition> nodes, string? ambientDataSetName = null)
			=> nodes
				.GroupBy(a => a.DataSetName, StringComparer.OrdinalIgnoreCase)
				.SelectMany(group => ExpandDataSetGroup(ctx, group, ambientDataSetName));

		private static IEnumerable<InteractiveNodeDefinition> ExpandDataSetGroup(ExtractionContext ctx,
			IGrouping<string?, InteractiveNodeDefinition> group, string? ambientDataSetName)
		{
			// Nodes with no dataset, or with the ambient one, stay in place. Those that matched
			// the ambient name have their dataset name cleared, since the enclosing scope already
			// supplies it.
			if (group.Key == null || string.Equals(group.Key, ambientDataSetName, StringComparison.OrdinalIgnoreCase))
			{
				return group.Select(a => CloneForDataSet(ctx, a, ambientDataSetName, group.Key != null));
			}

			// Nodes bound to another dataset are gathered under one DataSet node that carries that
			// dataset's label and filters. If the name resolves to no DataSet, the whole group is
			// dropped.
			var dataSet = ctx.FindDataSet(group.Key);
			if (dataSet == null)
			{
				return Array.Empty<InteractiveNodeDefinition>();
			}

			return new SingleItemList<InteractiveNodeDefinition>(new InteractiveNodeDefinition(
				dataSet.Name,
				string.IsNullOrEmpty(dataSet.Label) ? null : ExpressionInfo.FromString(dataSet.Label),
				null,
				dataSet.InteractiveFilters,
				false,
				false,
				group.Select(a => CloneForDataSet(ctx, a, group.Key, true)).ToList(),
				null,
				null,
#pragma warning disable 618
				null,
#pragma warning restore 618
				true,
				InteractiveNodeRegionType.DataSet));
		}

		/// <summary>
		/// Copies a node with a record with-expression and recurses. Children are regrouped by
		/// dataset under the given ambient name, and the attached group node is cloned without
		/// clearing its dataset name.
		/// </summary>
		private static InteractiveNodeDefinition CloneForDataSet(ExtractionContext ctx, InteractiveNodeDefinition node,
			string? ambientDataSetName, bool clearDataSetName = false)
		{
			// Tablix nodes also need their row and column member trees copied.
			if (node is InteractiveTablixNodeDefinition tablixNode)
			{
				return tablixNode with
				{
					DataSetName = clearDataSetName ? null : tablixNode.DataSetName,
					RowMembers = CloneMembersForDataSet(ctx, tablixNode.RowMembers, ambientDataSetName),
					ColumnMembers = CloneMembersForDataSet(ctx, tablixNode.ColumnMembers, ambientDataSetName),
					Children = DuplicateForEveryDataSet(ctx, tablixNode.Children, ambientDataSetName).ToList()
				};
			}

			return node with
			{
				DataSetName = clearDataSetName ? null : node.DataSetName,
				Children = DuplicateForEveryDataSet(ctx, node.Children, ambientDataSetName).ToList(),
				Group = node.Group != null ? CloneForDataSet(ctx, node.Group, ambientDataSetName) : null
			};
		}

		/// <summary>
		/// Member trees are copied without regrouping by dataset; only each member's attached group
		/// node goes through CloneForDataSet.
		/// </summary>
		private static IReadOnlyList<InteractiveNodeDefinition> CloneMembersForDataSet(ExtractionContext ctx,
			IReadOnlyList<InteractiveNodeDefinition> members, string? ambientDataSetName)
			=> members
				.Select(member => member with
				{
					Children = CloneMembersForDataSet(ctx, member.Children, ambientDataSetName),
					Group = member.Group != null ? CloneForDataSet(ctx, member.Group, ambientDataSetName) : null
				})
				.ToList();

		/// <summary>
		/// Returns null for a node without filters, which drops its whole subtree; otherwise it
		/// keeps the node and prunes its children and group.
		/// </summary>
		private static InteractiveNodeDefinition? PruneFilterlessNodes(InteractiveNodeDefinition? node)
		{
			if (node == null || !node.HasFilters)
			{
				return null;
			}

			if (node is InteractiveTablixNodeDefinition tablixNode)
			{
				// For tablix nodes only the member trees are pruned, and the children are kept as
				// they are.
				return PruneTablixMembers(tablixNode);
			}

			return node with
			{
				Children = node.Children.Select(PruneFilterlessNodes).Where(a => a != null).ToList()!,
				Group = node.Group != null ? PruneFilterlessNodes(node.Group) : null
			};
		}

		private static InteractiveTablixNodeDefinition PruneTablixMembers(InteractiveTablixNodeDefinition node)
			=> node with
			{
				RowMembers = PruneMembers(node.RowMembers),
				ColumnMembers = PruneMembers(node.ColumnMembers)
			};

		/// <summary>
		/// Children are pruned before their parent is tested, and a member is kept only if
		/// HasFilters holds after that; attached group nodes are not pruned here.
		/// </summary>
		private static IReadOnlyList<InteractiveNodeDefinition> PruneMembers(IReadOnlyList<InteractiveNodeDefinition> members)
			=> members
				.Select(member => member with { Children = PruneMembers(member.Children) })
				.Where(member => member.HasFilters)
				.ToList();

		/// <summary>
		/// Runs a full extraction for one report; it is also called recursively for each resolved
		/// subreport.
		/// </summary>
		private static IEnumerable<InteractiveNodeDefinition> ExtractReportItems(Report report,
			Func<Subreport, Report>? subreportResolver, Func<ReportItem, InteractiveNodeDefinition?>? reportItemExtractor)
		{
			var ctx = new ExtractionContext(report, subreportResolver, reportItemExtractor);
			// When the report has sections, the body items of every section are concatenated;
			// otherwise the single body is used, or nothing if it is null.
			var reportItems = (report.ReportSections.Count > 0
					? report.ReportSections.SelectMany(x => x.Body.ReportItems)
					: report.Body?.ReportItems
					?? Enumerable.Empty<ReportItem>())
				.ToList();

			// Top-level nodes are regrouped with no ambient dataset, so any region whose dataset
			// resolved to a name, including the default one, ends up under a DataSet node for it.
			var withDataSetNodes = DuplicateForEveryDataSet(ctx, ExtractReportItems(ctx, reportItems)).ToList();
			// add dataset-level filters
			foreach (var ds in report.DataSets.OfType<DataSet>().Where(ds =>
				(ds.InteractiveFilters?.Count > 0) && withDataSetNodes.All(a => !string.Equals(a.Name, ds.Name, StringComparison.OrdinalIgnoreCase))))
			{
				withDataSetNodes.Add(new InteractiveNodeDefinition(
					ds.Name,
					string.IsNullOrEmpty(ds.Label) ? null : ExpressionInfo.FromString(ds.Label),
					null,
					ds.InteractiveFilters,
					false,
					false,
					Array.Empty<InteractiveNodeDefinition>(),
					null,
					null,
#pragma warning disable 618
					null,
#pragma warning restore 618
					true,
					InteractiveNodeRegionType.DataSet));
			}

			// Pruning runs last, after the dataset-level nodes are added, so those nodes are also
			// kept only if HasFilters holds for them.
			return withDataSetNodes
				.Select(PruneFilterlessNodes)
				.Where(a => a != null)!;
		}

		/// <summary>
		/// Dispatches on the item's runtime type. A C# switch takes the first matching case, so the
		/// specific region cases win over the generic IRdlContainer case for any type that matches
		/// both. A custom item that is not a data region falls through to the later cases.
		/// </summary>
		private static List<InteractiveNodeDefinition> ExtractReportItems(ExtractionContext ctx, IEnumerable<ReportItem> reportItems)
		{
			var result = new List<InteractiveNodeDefinition>();
			foreach (var item in reportItems)
			{
				switch (item)
				{
					case List list:
						if (ExtractList(ctx, list) is {} listNode)
							result.Add(listNode);
						break;

					case Table table:
						if (ExtractTable(ctx, table) is {} tableNode)
							result.Add(tableNode);
						break;

					case CustomReportItem cri when cri.IsDataRegion:
						if (ExtractCustomData(ctx, cri) is {} customDataNode)
							result.Add(customDataNode);
						break;

					case Tablix tablix:
						if (ExtractTablix(ctx, tablix) is { } tablixNode)
							result.Add(tablixNode);
						break;

					case Subreport subreport:
						// The resolved report is extracted with its own context and dataset
						// grouping, and its nodes sit in a _Group node attached to a Subreport
						// node. A missing resolver or a null result adds nothing.
						if (ctx.SubreportResolver?.Invoke(subreport) is { } report)
						{
							var subreportMembers = ExtractReportItems(report, ctx.SubreportResolver, ctx.ReportItemExtractorFn).ToList();
							result.Add(new InteractiveNodeDefinition(subreport.Name, subreport.Label, null,
								new List<InteractiveFilter>(), IsHidden(subreport.Visibility), false, Array.Empty<InteractiveNodeDefinition>(),
								new InteractiveNodeDefinition(subreport.Name + "_Group", null, null,
									new List<InteractiveFilter>(), false, false, subreportMembers, null, null,
#pragma warning disable 618
									null,
#pragma warning restore 618
									false, InteractiveNodeRegionType.Group), null,
#pragma warning disable 618
								null, true,
#pragma warning restore 618
								InteractiveNodeRegionType.Subreport));
						}
						break;

					// Containers add no node of their own; their items' nodes are appended at the
					// container's level.
					case IRdlContainer container:
						var containerMembers = ExtractReportItems(ctx, container.ReportItems);
						result.AddRange(containerMembers);
						break;

					case FixedPage fp:
						if (ExtractFixedPage(ctx, fp) is {} fixedPageNode)
							result.Add(fixedPageNode);
						break;
					
					// Any other item is passed to the caller's extractor, and a null result from
					// it is skipped.
					default:
						if (ctx.ReportItemExtractorFn != null)
						{
							var extracted = ctx.ReportItemExtractorFn(item);
							if (extracted != null)
							{
								result.Add(extracted);
							}
						}
						break;
				}
			}

			return result;
		}

		/// <summary>
		/// Picks a display label. A non-empty grouping label wins, then the first group expression
		/// if it is present and not empty, then the default name. For example, a tablix member at
		/// index 2 whose grouping has an empty label and no expressions gets the label 2.
		/// </summary>
		private static ExpressionInfo? Label(Grouping? grouping, string defaultGroupName)
		{
			if (grouping != null)
			{
				if (grouping.Label.IsEmptyString)
				{
					return grouping.GroupExpressions.FirstOrDefault()?.IsEmptyString != false
						? ExpressionInfo.FromString(defaultGroupName)
						: grouping.GroupExpressions.FirstOrDefault();
				}

				return grouping.Label;
			}

			return ExpressionInfo.FromString(defaultGroupName);
		}

		/// <summary>
		/// Only a constant Hidden expression equal to True, ignoring case, counts as hidden; a
		/// non-constant expression is treated as visible here.
		/// </summary>
		private static bool IsHidden(Visibility? visibility)
		{
			if (visibility?.Hidden is { IsConstant: true } hidden)
				return string.Equals(hidden.Expression, bool.TrueString, StringComparison.OrdinalIgnoreCase);

			return false;
		}

		/// <summary>
		/// Builds a FixedPage node in the same way as a list node: it has no direct children, and
		/// the page's items sit in an attached details Group node whose name falls back to the page
		/// name with a _Group suffix.
		/// </summary>
		private static InteractiveNodeDefinition? ExtractFixedPage(ExtractionContext ctx, FixedPage page)
		{
			if (IsHidden(page.Visibility))
				return null;

			var result = ExtractReportItems(ctx, page.ReportItems);

			var grouping = page.Grouping ?? new Grouping();
			var detailsGroup = new InteractiveNodeDefinition(
				name: grouping.Name ?? page.Name + "_Group",
				label: Label(grouping, page.Name + "_Group"),
				groupName: grouping.GroupExpressions.FirstOrDefault(),
				filters: grouping.InteractiveFilters,
				hidden: false,
				isThisScopeGroup: false,
				children: result.ToList(),
				group: null,
				dataSetName: null,
#pragma warning disable 618
				groupIndex: null,
#pragma warning restore 618
				ignoreFilterSubscriptions: true,
				type: InteractiveNodeRegionType.Group);

			// Unlike list and table nodes, the page node passes false for
			// ignoreFilterSubscriptions.
			return new InteractiveNodeDefinition(
				name: page.Name,
				label: page.Label,
				groupName: null,
				filters: page.InteractiveFilters,
				hidden: false,
				isThisScopeGroup: false,
				children: new InteractiveNodeDefinition[0],
				group: detailsGroup,
				dataSetName: ctx.FindDataSet(page.DataSetName)?.Name,
#pragma warning disable 618
				groupIndex: null,
#pragma warning restore 618
				ignoreFilterSubscriptions: false,
				type: InteractiveNodeRegionType.FixedPage);
		}
	}
}
