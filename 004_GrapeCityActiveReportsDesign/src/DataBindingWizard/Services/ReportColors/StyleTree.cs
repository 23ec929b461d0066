/*
 * Builds a tree of style nodes from dotted style names such as "Table.GroupingHeaderCell.Level2"
 * and uses it to apply, reset, save and restore the styles of a table, tablix or chart. Build
 * passes each style to CreateNode, which makes one kind node per name prefix under Root and then
 * group nodes below it, merging alternation indexes into a single details node and keeping
 * siblings in enum order. TryFindNode walks the same name segments and picks the closest node,
 * scoring level, alternation and color settings through CheckSettings. Each node finds its report
 * items with GetComponents, writes its evaluated style into them and recurses into its children.
 * SaveStyles walks a tree that holds no styles to record the current Style of each affected item,
 * and RestoreStyles writes clones of those back.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using StyleValues = GrapeCity.ActiveReports.Design.Win.Internal.StyleValueSet;
using StyleValue = GrapeCity.ActiveReports.Design.Win.Internal.StyleBinding;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors
{
	using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;

	internal partial class StyleTree
	{
		/// <summary>
		/// Passed to every node that Build creates, so all nodes evaluate styles the same way.
		/// </summary>
		private readonly IReportColorsEvaluator _evaluator;

		/// <summary>
		/// Holds the base style. Its children are the kind nodes (Table, Tablix, Chart) made by
		/// Build. RootStyleNode does not override Name, so the root's name is null and a kind
		/// node's GetFullName is just its own name.
		/// </summary>
		public IStyleNode Root { get; }

		public StyleTree(Style baseStyle, IReportColorsEvaluator evaluator)
		{
			Root = new RootStyleNode(baseStyle, evaluator);
			_evaluator = evaluator;
		}

		public void Build(IEnumerable<Style> styles)
		{
			// Build replaces the whole tree. Styles are then handled in the given order, and the
			// first style with a given prefix decides what the kind node holds (see
			// CreateNode<T>).
			Root.Children.Clear();
			foreach (var style in styles)
			{
				CreateNode(style, Root, _evaluator);
			}
		}

		public bool TryFindNode(string styleName, out IStyleNode node)
		{
			node = Root;
			// A null or empty name resolves to the root itself and counts as found.
			if (string.IsNullOrEmpty(styleName) || styleName.Equals(Root.Name, StringComparison.InvariantCultureIgnoreCase))
			{
				return true;
			}

			// Example: "Table.GroupingHeaderCell.Level2" gives rootName "Table", part
			// "GroupingHeaderCell" and settings ["Level2"]. A single segment such as "Table" gives
			// a null part, and the kind node itself is returned.
			var parts = styleName.Split('.');
			var settings = parts.Skip(2);
			var part = parts.ElementAtOrDefault(1);
			var rootName = parts[0];
			// Case-insensitive match on the first segment. If no kind node matches, node is null
			// and the overload below returns false.
			node = Root.Children.FirstOrDefault(n => n.Name.Equals(rootName, StringComparison.InvariantCultureIgnoreCase));
			return TryFindNode(part, node, settings, out node);
		}

		private static bool TryFindNode(string groupName, IStyleNode parent, IEnumerable<string> settings, out IStyleNode node)
		{
			node = parent;
			if (parent is null)
			{
				return false;
			}
			if (string.IsNullOrEmpty(groupName))
			{
				return node != null;
			}
			// The parent's name prefix decides which group enum the segment is parsed into. Tablix
			// is tested before Table.
			if (parent.Name.StartsWith(TablixStyleNode.StyleName, StringComparison.InvariantCultureIgnoreCase))
			{
				return TryFindNode<TablixStyleGroup>(groupName, parent, settings, out node);
			}
			if (parent.Name.StartsWith(TableStyleNode.StyleName, StringComparison.InvariantCultureIgnoreCase))
			{
				return TryFindNode<TableStyleGroup>(groupName, parent, settings, out node);
			}
			if (parent.Name.StartsWith(ChartStyleNode.StyleName, StringComparison.InvariantCultureIgnoreCase))
			{
				return TryFindNode<ChartStyleGroup>(groupName, parent, settings, out node);
			}
			return false;
		}

		private static bool TryFindNode<T>(string name, IStyleNode parent, IEnumerable<string> settings, out IStyleNode node)
			where T : struct, Enum
		{
			// Parsing ignores case, so "bodycell" resolves like "BodyCell". A segment that names
			// no group fails the lookup with a null node.
			if (Enum.TryParse(name, true, out T group))
			{
				// Lookups by name are not exact: the nearest matching level or alternation is
				// accepted, unlike the exact check CreateNode<T> uses to find duplicates.
				return TryFindGroupNode(parent, group, settings, out node, false);
			}
			node = null;
			return false;
		}

		/// <summary>
		/// Hands the lookup to the finder of the group's item type.
		/// </summary>
		private static bool TryFindGroupNode<T>(IStyleNode parent, T group, IEnumerable<string> settings, out IStyleNode node, bool exact)
			where T : struct, Enum
		{
			switch (group)
			{
				case TablixStyleGroup tablixGroup:
					return TryFindTablixGroupNode(parent, tablixGroup, settings, out node, exact);
				case TableStyleGroup tableGroup:
					return TryFindTableGroupNode(parent, tableGroup, settings, out node, exact);
				case ChartStyleGroup chartGroup:
					return TryFindChartGroupNode(parent, chartGroup, settings, out node, exact);
			}
			node = null;
			return false;
		}

		/// <summary>
		/// Hands the creation to the node factory of the group's item type.
		/// </summary>
		private static IStyleNode CreateGroupNode<T>(Style style, IStyleNode parent, T group, IReportColorsEvaluator evaluator)
			where T : struct, Enum
		{
			switch (group)
			{
				case TablixStyleGroup tablixGroup:
					return CreateTablixGroupNode(style, parent, tablixGroup, evaluator);
				case TableStyleGroup tableGroup:
					return CreateTableGroupNode(style, parent, tableGroup, evaluator);
				case ChartStyleGroup chartGroup:
					return CreateChartGroupNode(style, parent, chartGroup, evaluator);
			}
			return null;
		}

		/// <summary>
		/// Maps each tablix group to its node type. A group value not listed here fails with a null
		/// node.
		/// </summary>
		private static bool TryFindTablixGroupNode(IStyleNode parent, TablixStyleGroup group, IEnumerable<string> settings, out IStyleNode node, bool exact)
		{
			switch (group)
			{
				case TablixStyleGroup.HeaderCell:
					return TryFindNode<TablixHeaderCellStyleNode>(parent, settings, out node, exact);
				case TablixStyleGroup.BodyCell:
					return TryFindNode<TablixBodyCellStyleNode>(parent, settings, out node, exact);
				case TablixStyleGroup.RowGroupingCell:
					return TryFindNode<TablixRowGroupingHeaderCellStyleNode>(parent, settings, out node, exact);
				case TablixStyleGroup.RowGroupingStaticCell:
					return TryFindNode<TablixRowGroupingStaticCellStyleNode>(parent, settings, out node, exact);
				case TablixStyleGroup.ColumnGroupingCell:
					return TryFindNode<TablixColumnGroupingHeaderCellStyleNode>(parent, settings, out node, exact);
				case TablixStyleGroup.ColumnGroupingStaticCell:
					return TryFindNode<TablixColumnGroupingStaticCellStyleNode>(parent, settings, out node, exact);
			}
			node = null;
			return false;
		}

		private static bool TryFindTableGroupNode(IStyleNode parent, TableStyleGroup group, IEnumerable<string> settings, out IStyleNode node, bool exact)
		{
			switch (group)
			{
				case TableStyleGroup.HeaderCell:
					return TryFindNode<TableHeaderCellStyleNode>(parent, settings, out node, exact);
				case TableStyleGroup.FooterCell:
					return TryFindNode<TableFooterCellStyleNode>(parent, settings, out node, exact);
				case TableStyleGroup.DetailsCell:
					return TryFindNode<TableDetailsCellStyleNode>(parent, settings, out node, exact);
				case TableStyleGroup.GroupingHeaderCell:
					return TryFindNode<TableGroupingHeaderCellStyleNode>(parent, settings, out node, exact);
				case TableStyleGroup.GroupingFooterCell:
					return TryFindNode<TableGroupingFooterCellStyleNode>(parent, settings, out node, exact);
			}
			node = null;
			return false;
		}

		private static bool TryFindChartGroupNode(IStyleNode parent, ChartStyleGroup group, IEnumerable<string> settings, out IStyleNode node, bool exact)
		{
			switch (group)
			{
				case ChartStyleGroup.CustomPalette:
					return TryFindNode<ChartCustomPaletteStyleNode>(parent, settings, out node, exact);
			}
			node = null;
			return false;
		}

		/// <summary>
		/// Scans only the direct children of parent and keeps the child of type T with the smallest
		/// distance from CheckSettings. The strict comparison keeps the first child among equal
		/// distances. Example, not exact, settings ["Level3"]: children at Level 1, 2 and 4 score
		/// 2, 1 and -1. Level 4 is rejected, so Level 2 wins.
		/// </summary>
		private static bool TryFindNode<T>(IStyleNode parent, IEnumerable<string> settings, out IStyleNode node, bool exact)
			where T : IStyleNode
		{
			node = null;
			var distance = Int32.MaxValue;
			foreach (var child in parent.Children)
			{
				if (child is T && CheckSettings(child, settings, out var currentDistance, exact) && distance > currentDistance)
				{
					distance = currentDistance;
					node = child;
				}
			}
			return node != null;
		}

		private static void CreateNode(Style style, IStyleNode root, IReportColorsEvaluator evaluator)
		{
			// A style with no name, or one named exactly like the root (case-sensitive here), adds
			// nothing.
			if (string.IsNullOrEmpty(style.Name) || string.Equals(style.Name, root.Name))
			{
				return;
			}
			if (style.Name.StartsWith(TablixStyleNode.StyleName, StringComparison.InvariantCultureIgnoreCase))
			{
				CreateNode<TablixStyleGroup>(
					style,
					root,
					n => n is TablixStyleNode,
					s => new TablixStyleNode(s, evaluator, root),
					evaluator);
				return;
			}
			if (style.Name.StartsWith(TableStyleNode.StyleName, StringComparison.InvariantCultureIgnoreCase))
			{
				CreateNode<TableStyleGroup>(
					style,
					root,
					n => n is TableStyleNode,
					s => new TableStyleNode(s, evaluator, root),
					evaluator);
				return;
			}
			if (style.Name.StartsWith(ChartStyleNode.StyleName, StringComparison.InvariantCultureIgnoreCase))
			{
				CreateNode<ChartStyleGroup>(
					style,
					root,
					n => n is ChartStyleNode,
					s => new ChartStyleNode(s, evaluator, root),
					evaluator);
				return;
			}
		}

		/// <summary>
		/// selector finds the existing kind node and generator makes it when it is missing. T is
		/// the group enum that the second name segment must parse into.
		/// </summary>
		private static void CreateNode<T>(Style style, IStyleNode root, Func<IStyleNode, bool> selector, Func<Style, IStyleNode> generator, IReportColorsEvaluator evaluator)
			where T : struct, Enum
		{
			var rootNode = root.Children.FirstOrDefault(selector);
			if (rootNode == null)
			{
				// A dotted name such as "Table.HeaderCell" seen first gives the kind node the
				// root's base style, while a plain "Table" gives it its own style. A later plain
				// "Table" finds the existing node and returns at the name check below without
				// changing its value.
				var rootStyle = (style.Name.Contains('.') ? root.Value : style);
				rootNode = generator(rootStyle);
				if (root != null)
				{
					root.Children.Add(rootNode);
				}
			}
			// A style that names only the item kind stops here, with no group node.
			if (style.Name.Equals(rootNode.Name, StringComparison.InvariantCultureIgnoreCase))
			{
				return;
			}
			var names = style.Name.Split('.').ToList();
			var part = names.ElementAtOrDefault(1);
			// A second segment that is missing or names no group of T is ignored.
			if (!Enum.TryParse(part, true, out T group))
			{
				return;
			}
			// Leaves only the setting segments. "Table.DetailsCell.AlternationIndex2" leaves
			// ["AlternationIndex2"], and "Table.HeaderCell" leaves an empty list.
			names.RemoveRange(0, Math.Min(names.Count, 2));
			// The exact lookup keeps the same style from making a second node. A Level2 node is
			// matched only by Level2, a color only by the same color, and an alternation only when
			// that index is already stored.
			if (TryFindGroupNode(rootNode, group, names, out var lastNode, true))
			{
				return;
			}
			var node = CreateGroupNode(style, rootNode, group, evaluator);
			// For a details node, ApplySettings can return an existing sibling that absorbed this
			// style as another alternation index. In that case the node is already a child and is
			// not added again.
			node = ApplySettings(node, names);

			if (!rootNode.Children.Any(i => i == node))
			{
				if (Enum.TryParse(node.Name, true, out T gChild))
				{
					// Sorted insertion keeps groups in enum order whatever order the styles arrive
					// in.
					AddByOrder(node, rootNode.Children, gChild);
				}
				else
				{
					rootNode.Children.Add(node);
				}
			}
		}

		/// <summary>
		/// Inserts before the first child whose group value is greater, else appends. Children of
		/// the same group stay in arrival order. Example with tablix values HeaderCell 0, BodyCell
		/// 1, RowGroupingCell 4: adding BodyCell to [HeaderCell, RowGroupingCell] places it at
		/// index 1.
		/// </summary>
		private static void AddByOrder<T>(IStyleNode node, IList<IStyleNode> children, T group)
		where T : struct, Enum
		{
			for (int i = 0; i < children.Count; i++)
			{
				if (Enum.TryParse(children[i].Name, true, out T n))
				{
					// Convert.ToInt32 reads the underlying value of the boxed enum, which is its
					// declaration position for these enums.
					if (Convert.ToInt32(n) > Convert.ToInt32(group))
					{
						children.Insert(i, node);
						return;
					}
				}

			}
			children.Add(node);
		}

		/// <summary>
		/// Each new node is made with the style that named it and linked to parent, but not added
		/// to parent's children; CreateNode&lt;T&gt; does that after applying settings.
		/// </summary>
		private static IStyleNode CreateTablixGroupNode(Style style, IStyleNode parent, TablixStyleGroup group, IReportColorsEvaluator evaluator)
		{
			switch (group)
			{
				case TablixStyleGroup.HeaderCell:
					return new TablixHeaderCellStyleNode(style, evaluator, parent);
				case TablixStyleGroup.BodyCell:
					return new TablixBodyCellStyleNode(style, evaluator, parent);
				case TablixStyleGroup.RowGroupingCell:
					return new TablixRowGroupingHeaderCellStyleNode(style, evaluator, parent);
				case TablixStyleGroup.RowGroupingStaticCell:
					return new TablixRowGroupingStaticCellStyleNode(style, evaluator, parent);
				case TablixStyleGroup.ColumnGroupingCell:
					return new TablixColumnGroupingHeaderCellStyleNode(style, evaluator, parent);
				case TablixStyleGroup.ColumnGroupingStaticCell:
					return new TablixColumnGroupingStaticCellStyleNode(style, evaluator, parent);
			}
			return null;
		}

		private static IStyleNode CreateTableGroupNode(Style style, IStyleNode parent, TableStyleGroup group, IReportColorsEvaluator evaluator)
		{
			switch (group)
			{
				case TableStyleGroup.HeaderCell:
					return new TableHeaderCellStyleNode(style, evaluator, parent);
				case TableStyleGroup.FooterCell:
					return new TableFooterCellStyleNode(style, evaluator, parent);
				case TableStyleGroup.DetailsCell:
					return new TableDetailsCellStyleNode(style, evaluator, parent);
				case TableStyleGroup.GroupingHeaderCell:
					return new TableGroupingHeaderCellStyleNode(style, evaluator, parent);
				case TableStyleGroup.GroupingFooterCell:
					return new TableGroupingFooterCellStyleNode(style, evaluator, parent);
			}
			return null;
		}

		private static IStyleNode CreateChartGroupNode(Style style, IStyleNode parent, ChartStyleGroup group, IReportColorsEvaluator evaluator)
		{
			switch (group)
			{
				case ChartStyleGroup.CustomPalette:
					return new ChartCustomPaletteStyleNode(style, evaluator, parent);
			}
			return null;
		}

		/// <summary>
		/// Sums the distances of all settings. Any setting that scores negative rejects the node.
		/// With an empty list, a node that is not an alternating node matches with distance 0.
		/// </summary>
		private static bool CheckSettings(IStyleNode node, IEnumerable<string> settings, out int distance, bool exact)
		{
			distance = 0;
			// With no settings, an alternating node is checked against its bare setting name. That
			// name parses to index 0, which GetAlternatingValues treats as the node's own value.
			if (node is IAlternatingNode aNode && !settings.Any())
			{
				distance = CheckSetting(node, aNode.SettingName, exact);
				return distance >= 0;
			}
			foreach (var settingValue in settings)
			{
				var dist = CheckSetting(node, settingValue, exact);
				if (dist < 0)
				{
					return false;
				}
				distance += dist;
			}

			return true;
		}

		private static int CheckSetting(IStyleNode node, string settingValue, bool exact)
		{
			switch (node)
			{
				case ILevelNode levelNode:
					// Level distance is requested minus actual, so only nodes at or below the
					// requested level pass. Exact mode also rejects any other level. Example:
					// "Level3" against Level 1 gives 2, not exact.
					return CheckValue(settingValue, "Level", v => exact && v != levelNode.Level ? -1 : v - levelNode.Level);
				case IAlternatingNode aNode:
					// Outside exact mode any alternating node matches. In exact mode it matches
					// only if that index already has a stored style (or is index 1 or lower with a
					// node value).
					return exact ? CheckValue(settingValue, aNode.SettingName, v => aNode.GetAlternatingValues(v) != null
						? 0
						: -1
					) : 0;
				case IColorNode colorNode:
					// Colors must match in both modes. "Color3" matches only Color == 3.
					return CheckValue(settingValue, "Color", v => colorNode.Color == v ? 0 : -1);
			}
			// Node types with no settings reject every setting, so a HeaderCell node is never
			// found by a name that carries settings.
			return -1;
		}

		private static int CheckValue(string settingValue, string settingName, Func<int, int> condition)
		{
			// A setting with a different prefix scores 0 and is ignored rather than rejected, so
			// "Color2" does not disqualify a level node.
			if (!settingValue.StartsWith(settingName, StringComparison.InvariantCultureIgnoreCase))
			{
				return 0;
			}

			// A suffix that is not a number reads as 0. A bare "Level" then scores negative
			// against any level node of 1 or more and is rejected.
			int.TryParse(settingValue.Substring(settingName.Length), out var value);
			if (condition == null)
			{
				return -1;
			}

			return condition(value);
		}

		private static IStyleNode ApplySettings(IStyleNode node, IEnumerable<string> settings)
		{
			if (node == null)
			{
				return null;
			}

			// A details node named without settings is stored as alternation index 1.
			if (!settings.Any() && node is IAlternatingNode aNode)
			{
				node = ApplySetting(node, $"{aNode.SettingName}{1}");
			}

			foreach (var settingValue in settings)
			{
				node = ApplySetting(node, settingValue);
			}

			return node;
		}

		/// <summary>
		/// Settings are applied in name order, and each may set alternation, level or color,
		/// according to the interfaces the node implements.
		/// </summary>
		private static IStyleNode ApplySetting(IStyleNode node, string settingValue)
		{
			if (node is IAlternatingNode aNode)
			{
				// The new node is not yet in its parent's children, so this finds an earlier node
				// of the same group. The alternation is then stored on that node, and the node is
				// returned in place of the new one.
				if (TryFindNode(node.Name, node.Parent, Array.Empty<string>(), out var parentNode))
				{
					if (parentNode is IAlternatingNode pNode)
					{
						aNode = pNode;
					}
				}
				// Index 0 or below is stored as 1. The style stored is the one that named the new
				// node.
				ApplyValue(settingValue, aNode.SettingName, i => aNode.SetAlternation(Math.Max(1, i), node.Value));
				node = aNode;
			}

			if (node is ILevelNode levelNode)
			{
				// Levels start at 1, so "Level0" becomes Level 1.
				ApplyValue(settingValue, "Level", i => levelNode.Level = Math.Max(1, i));
			}

			if (node is IColorNode colorNode)
			{
				ApplyValue(settingValue, "Color", i => colorNode.Color = Math.Max(1, i));
			}

			return node;
		}

		private static void ApplyValue(string settingValue, string settingName, Action<int> setValue)
		{
			// Unlike CheckValue, a suffix that is not a number leaves the value unchanged here.
			if (settingValue.StartsWith(settingName, StringComparison.InvariantCultureIgnoreCase)
				&& int.TryParse(settingValue.Substring(settingName.Length), out var value))
			{
				setValue(value);
			}
		}

		internal static Dictionary<ReportItem, Style> SaveStyles(IComponent rootComponent)
		{
			// Keys are report items and values are the Style objects they held when walked.
			var resetItems = new Dictionary<ReportItem, Style>();
			// Only tables, tablixes and charts get a tree. Any other component returns an empty
			// dictionary.
			var rootNode = CreateResetRootNode(rootComponent);
			// Walking the static-cell nodes can already replace body cell styles with reduced
			// copies. The entries recorded first keep the styles in place before that.
			rootNode?.SaveOriginalStyles(rootComponent, resetItems);
			return resetItems;
		}

		internal static void RestoreStyles(Dictionary<ReportItem, Style> savedStyles)
		{
			foreach (var item in savedStyles)
			{
				// Each item gets a clone, so restored items do not share the saved Style instance,
				// and the same saved set can be restored more than once.
				item.Key.Style = StyleHelper.CloneStyle(item.Value);
			}
		}

		private static IStyleNode CreateResetRootNode(IComponent rootComponent)
		{
			switch (rootComponent)
			{
				case Table table:
					return CreateTableResetNode();
				case Tablix tablix:
					return CreateTablixResetNode();
				case Chart chart:
					return CreateChartResetNode();
			}
			return null;
		}

		private static TableStyleNode CreateTableResetNode()
		{
			// These nodes carry no style and no evaluator. SaveStyles uses them only to walk
			// components. Level nodes keep their default Level 1, which with sublevels included
			// covers every group.
			var tableStyle = new TableStyleNode(null, null, null);
			tableStyle.Children.Add(new TableHeaderCellStyleNode(null, null, tableStyle));
			tableStyle.Children.Add(new TableDetailsCellStyleNode(null, null, tableStyle));
			tableStyle.Children.Add(new TableFooterCellStyleNode(null, null, tableStyle));
			tableStyle.Children.Add(new TableGroupingHeaderCellStyleNode(null, null, tableStyle));
			tableStyle.Children.Add(new TableGroupingFooterCellStyleNode(null, null, tableStyle));
			return tableStyle;
		}

		private static TablixStyleNode CreateTablixResetNode()
		{
			var tablixStyle = new TablixStyleNode(null, null, null);
			tablixStyle.Children.Add(new TablixHeaderCellStyleNode(null, null, tablixStyle));
			tablixStyle.Children.Add(new TablixBodyCellStyleNode(null, null, tablixStyle));
			tablixStyle.Children.Add(new TablixRowGroupingHeaderCellStyleNode(null, null, tablixStyle));
			tablixStyle.Children.Add(new TablixRowGroupingStaticCellStyleNode(null, null, tablixStyle));
			tablixStyle.Children.Add(new TablixColumnGroupingHeaderCellStyleNode(null, null, tablixStyle));
			tablixStyle.Children.Add(new TablixColumnGroupingStaticCellStyleNode(null, null, tablixStyle));
			return tablixStyle;
		}

		private static ChartStyleNode CreateChartResetNode()
		{
			var chartStyle = new ChartStyleNode(null, null, null);
			chartStyle.Children.Add(new ChartCustomPaletteStyleNode(null, null, chartStyle));
			return chartStyle;
		}

		// Not all style properties can be reset.
		// Format properties remove display format selection
		// Padding properties transfer zero value to the structure
		// properties on the client set to different from zero size.
		private static Style PreserveFunctionalStyle(Style source)
		{
			Style target = new Style();
			// A null source gives an empty Style.
			if (source == null)
				return target;

			target.Format = source.Format;
			target.TextAlign = source.TextAlign;
			target.PaddingLeft = source.PaddingLeft;
			target.PaddingRight = source.PaddingRight;
			target.PaddingTop = source.PaddingTop;
			target.PaddingBottom = source.PaddingBottom;
			return target;
		}

		/// <summary>
		/// Member names must match the second segment of chart style names. StyleName of the
		/// palette node is taken from ToString.
		/// </summary>
		internal enum ChartStyleGroup
		{
			CustomPalette
		}

		/// <summary>
		/// Declaration order sets the order of group nodes under a table node through AddByOrder.
		/// Names must match style name segments, ignoring case.
		/// </summary>
		internal enum TableStyleGroup
		{
			HeaderCell,
			FooterCell,
			DetailsCell,
			GroupingHeaderCell,
			GroupingFooterCell
		}

		/// <summary>
		/// Declaration order sets the order of children under a tablix node, so reordering members
		/// changes the order in which ApplyStyle visits them.
		/// </summary>
		internal enum TablixStyleGroup
		{
			HeaderCell,
			BodyCell,
			ColumnGroupingCell,
			ColumnGroupingStaticCell,
			RowGroupingCell,
			RowGroupingStaticCell
		}

		private class ChartCustomPaletteStyleNode : StyleNode, IColorNode
		{
			public override string Name { get; } = StyleName;
			/// <summary>
			/// One-based slot in the chart's custom palette that this node writes.
			/// </summary>
			public int Color { get; set; }
			public const string DefaultColor = "#000000";
			string IColorNode.DefaultColor => DefaultColor;
			string[] IColorNode.DefaultPalette => DefaultPalette;

			public ChartCustomPaletteStyleNode(Style value, IReportColorsEvaluator evaluator, IStyleNode parent = null, int colorIndex = 1) : base(value, evaluator, parent)
			{
				Color = colorIndex;
			}

			/// <summary>
			/// Overrides the base walk completely. It writes one palette entry instead of item
			/// styles, and has no children to visit.
			/// </summary>
			public override void ApplyStyle(IComponent rootComponent)
			{
				var chart = rootComponent as Chart;
				if (chart is null)
				{
					return;
				}

				// Switching an existing chart palette to Custom also drops any entries left over
				// from an earlier custom palette.
				if (chart.Palette != ChartPalette.Custom)
				{
					chart.Palette = ChartPalette.Custom;
					chart.CustomPalette.Clear();
				}

				// Pads the palette up to Color entries, taking defaults by position and
				// DefaultColor past the end of DefaultPalette. Example: Color 3 on an empty
				// palette adds three entries, and slot 2 is then overwritten.
				while (chart.CustomPalette.Count < Color)
				{
					chart.CustomPalette.Add(DefaultPalette.ElementAtOrDefault(chart.CustomPalette.Count) ?? DefaultColor);
				}

				var values = GetEvaluatedValue();
				chart.CustomPalette[Color - 1] = values.Color;
			}

			/// <summary>
			/// Empties the whole custom palette, so resetting any palette node clears every slot.
			/// </summary>
			public override void ResetStyle(IComponent rootComponent)
			{
				if (rootComponent is Chart chart)
					chart.CustomPalette.Clear();
			}

			/// <summary>
			/// Fill values for slots below the requested index. Entry i is used when the palette
			/// has i entries.
			/// </summary>
			public static readonly string[] DefaultPalette = new[]
			{
				"#000000",
				"#434342",
				"#FFFFFF",
				"#CDD7D9",
				"#797B7E",
				"#F96A1B",
				"#08A1D9",
				"#7C984A",
				"#C2AD8D",
				"#506E94",
				"#5F5F5F",
				"#969696"
			};
			public static readonly string StyleName = ChartStyleGroup.CustomPalette.ToString();
		}

		private class ChartStyleNode : StyleNode
		{
			/// <summary>
			/// Prefix matched against style names such as "Chart.CustomPalette.Color2".
			/// </summary>
			public new const string StyleName = "Chart";
			public override string Name { get; } = StyleName;
			public ChartStyleNode(Style value, IReportColorsEvaluator evaluator, IStyleNode parent = null) : base(value, evaluator, parent)
			{

			}

			public override ReportItem[] GetComponents(IComponent rootComponent)
			{
				var chart = rootComponent as Chart;
				if (chart is null)
				{
					return Array.Empty<ReportItem>();
				}

				return new ReportItem[] { chart };
			}
		}

		/// <summary>
		/// Base node. Subclasses choose their report items through GetComponents, and the apply,
		/// reset and save walks recurse from a node into its children.
		/// </summary>
		private abstract class StyleNode : IStyleNode
		{
			private readonly IReportColorsEvaluator _evaluator;
			public const char Separator = '.';
			public virtual string Name { get; }
			public Style Value { get; protected set; }
			public IStyleNode Parent { get; }
			public IList<IStyleNode> Children { get; } = new List<IStyleNode>();

			public StyleNode(Style style, IReportColorsEvaluator evaluator, IStyleNode parent = null)
			{
				Value = style;
				Parent = parent;
				_evaluator = evaluator;
			}

			public StyleValues GetEvaluatedValue()
			{
				return EvaluateStyle(Value);
			}

			public virtual ReportItem[] GetComponents(IComponent rootComponent)
			{
				return Array.Empty<ReportItem>();
			}

			/// <summary>
			/// Children are visited only after this node found at least one item. A node with no
			/// items ends the descent at that point.
			/// </summary>
			public virtual void ApplyStyle(IComponent rootComponent)
			{
				var components = GetComponents(rootComponent);
				if (components == null || components.Length == 0)
				{
					return;
				}

				foreach (var component in components)
				{
					// The node's style is written into the item's existing Style object.
					StyleHelper.ApplyStyleTo(this, component.Style);
				}

				foreach (var child in Children)
				{
					child.ApplyStyle(rootComponent);
				}
			}

			public virtual void ResetStyle(IComponent rootComponent)
			{
				// Each item gets a new empty Style. Children are reset even when this node has no
				// items, and a null result counts as empty.
				foreach (var component in GetComponents(rootComponent) ?? Array.Empty<ReportItem>())
				{
					component.Style = new Style();
				}
				foreach (var child in Children)
				{
					child.ResetStyle(rootComponent);
				}
			}

			/// <summary>
			/// The first node to reach an item records its style reference. Later nodes keep that
			/// entry, so a style replaced while collecting components does not overwrite it.
			/// </summary>
			public virtual void SaveOriginalStyles(IComponent rootComponent, Dictionary<ReportItem, Style> savedStyles)
			{
				var components = GetComponents(rootComponent);
				if (components != null)
				{
					foreach (var component in components)
					{
						if (!savedStyles.ContainsKey(component))
						{
							savedStyles[component] = component.Style;
						}
					}
				}

				foreach (var child in Children)
				{
					child.SaveOriginalStyles(rootComponent, savedStyles);
				}
			}

			public string GetFullName()
			{
				// Example: a details node under a "Table" kind node gives "Table.DetailsCell". The
				// root's null name is left out.
				var n = Parent?.GetFullName();
				return string.IsNullOrEmpty(n) ? Name : $"{n}{Separator}{Name}";
			}

			/// <summary>
			/// Virtual so that a node can change how its style values are produced.
			/// TableDetailsCellStyleNode uses it for each alternation style.
			/// </summary>
			protected virtual StyleValues EvaluateStyle(Style style)
			{
				return _evaluator.EvaluateStyle(style);
			}
		}

		private class RootStyleNode : StyleNode
		{
			public RootStyleNode(Style value, IReportColorsEvaluator evaluator) : base(value, evaluator, null)
			{
			}
		}

		private partial class TableDetailsCellStyleNode : StyleNode, IAlternatingNode
		{
			/// <summary>
			/// Settings look like "AlternationIndex2". The number is the row period that the stored
			/// style applies to.
			/// </summary>
			const string SettingName = "AlternationIndex";
			/// <summary>
			/// {0} is the period, {1} the value used otherwise and {2} the value used on rows whose
			/// number is a multiple of the period, because a zero Mod result is false.
			/// </summary>
			const string ExpressionTemplate = "IIF(RowNumber(Nothing) Mod {0}, {1}, \"{2}\")";

			string IAlternatingNode.SettingName => SettingName;
			public override string Name { get; }
			public int MaxIndex { get; private set; }

			/// <summary>
			/// Style and evaluated values per alternation index. _styleValues is a cache that
			/// SetAlternation empties.
			/// </summary>
			private readonly Dictionary<int, Style> _styles;
			private readonly Dictionary<int, StyleValues> _styleValues;
			public static readonly string StyleName = TableStyleGroup.DetailsCell.ToString();

			public TableDetailsCellStyleNode(Style value, IReportColorsEvaluator evaluator, IStyleNode parent = null) : base(value, evaluator, parent)
			{
				Name = StyleName;
				_styles = new Dictionary<int, Style>();
				_styleValues = new Dictionary<int, StyleValues>();
			}

			public IList<StyleValue> GetStyleExpressions()
			{
				// With no alternations, or only index 1, the plain evaluated value is returned
				// with no expressions.
				if (_styles.Count == 0 || (_styles.Count == 1 && _styles.ContainsKey(1)))
				{
					return GetEvaluatedValue().ToList();
				}

				var values = GetEvaluatedValues();
				var output = new List<StyleValue>();
				foreach (var value in values)
				{
					// The value at the lowest index is the fallback for all rows.
					var all = value.Value[value.Value.Keys.Min()];
					// Indexes are combined from highest to lowest, so the highest period forms the
					// outermost IIF.
					var enumerator = value.Value.Keys.OrderByDescending(i => i).GetEnumerator();
					var combined = CombineValues(value.Value, enumerator, all);
					// Only a combined IIF gets the '=' prefix that marks it as an expression. An
					// unchanged value stays plain.
					if (!string.Equals(combined, all))
					{
						combined = $"={combined}";
					}
					var item = new StyleValue(value.Key, combined);
					output.Add(item);
				}

				return output;
			}

			public StyleValues GetAlternatingValues(int index)
			{
				// Index 1 or lower falls back to the node's own value when no index-1 style is
				// stored. A missing higher index gives null, which CheckSetting treats as no
				// match.
				if (index <= 1 && !_styles.TryGetValue(index, out _) && Value != null)
				{
					return EvaluateStyle(Value);
				}

				if (!_styles.TryGetValue(index, out var style))
				{
					return null;
				}
				return EvaluateStyle(style);
			}

			public void SetAlternation(int index, Style alternatingStyle)
			{
				// A first alternation above 1 clears Value, so the node's own value does not stand
				// for that index. Index 1 later fills Value again.
				if (_styles.Count == 0 && index > 1)
				{
					Value = null;
				}

				// Value takes the index-1 style only if it is empty, so a value the node already
				// had is kept.
				if (Value is null && index == 1)
				{
					Value = alternatingStyle;
				}

				if (_styles.ContainsKey(index))
				{
					_styles[index] = alternatingStyle;
				}
				else
				{
					_styles.Add(index, alternatingStyle);
				}

				if (index > MaxIndex)
				{
					MaxIndex = index;
				}

				// Any change invalidates the cached evaluations used by GetEvaluatedValues.
				_styleValues.Clear();
			}

			public override ReportItem[] GetComponents(IComponent rootComponent)
			{
				var table = rootComponent as Table;
				if (table is null)
				{
					return Array.Empty<ReportItem>();
				}

				var details = table.Details;
				if (details is null)
				{
					// A table with no details section returns null. ApplyStyle, ResetStyle and
					// SaveOriginalStyles all treat null as no items.
					return null;
				}

				return details.TableRows
					.SelectMany(r => r.TableCells.SelectMany(c => c.ReportItems))
					.ToArray();
			}

			/// <summary>
			/// Builds, for each style property, a map from alternation index to expression text.
			/// Properties that do not vary from the defaults are dropped.
			/// </summary>
			private Dictionary<string, Dictionary<int, string>> GetEvaluatedValues()
			{
				EvaluateStyles();
				var output = new Dictionary<string, Dictionary<int, string>>();
				// Ascending order makes index 1, when present, fill each chain's base entry before
				// any higher index compares against it.
				foreach (var stylePair in _styleValues.OrderBy(i => i.Key))
				{
					var index = stylePair.Key;
					var styleValues = stylePair.Value;
					foreach (var item in StyleValues.Defaults)
					{
						var name = item.Key;
						if (!output.TryGetValue(name, out var chain))
						{
							chain = new Dictionary<int, string>();
							output.Add(name, chain);
						}
						// Without an index-1 style, the default value becomes the base of the
						// chain.
						if (index > 1 && !chain.ContainsKey(1) && StyleHelper.TryCreateExpression(item.Value, out var expression))
						{
							chain.Add(1, expression.Expression);
						}
						// A higher index is recorded only when it differs from the base.
						// Unmodified properties use their default value.
						if (StyleHelper.TryCreateExpression(styleValues.IsModified(name) ? styleValues[name].Value : item.Value, out expression)
							&& (!chain.TryGetValue(1, out var rootSetting)
								|| !string.Equals(rootSetting, expression.Expression)))
						{
							chain.Add(index, expression.Expression);
						}
					}
				}

				var defaults = StyleValues.Defaults.ToDictionary(x => x.Key, x =>
				{
					if (!StyleHelper.TryCreateExpression(x.Value, out var expression))
					{
						return null;
					}
					return expression.Expression;
				});
				// A property is kept if it alternates or its single value differs from the
				// default. Example: a chain {1: A, 2: B} is kept, and {1: default} is dropped.
				return output
					.Where(v =>
						v.Value.Count > 1
						|| !string.Equals(v.Value.Values.FirstOrDefault(), defaults[v.Key])
					).ToDictionary(v => v.Key, v => v.Value);
			}

			private void EvaluateStyles()
			{
				// Evaluates each stored style once until SetAlternation clears the cache.
				if (_styleValues.Count > 0)
				{
					return;
				}

				foreach (var style in _styles)
				{
					var index = style.Key;
					var values = EvaluateStyle(style.Value);
					_styleValues[index] = values;
				}
			}

			/// <summary>
			/// Example, values {1: A, 2: B}, keys descending [2, 1], base A: index 2 recurses with
			/// base "A" in quotes. Index 1 is skipped, so the quoted A comes back, and the result
			/// is IIF(RowNumber(Nothing) Mod 2, "A", "B").
			/// </summary>
			private static string CombineValues(Dictionary<int, string> values, IEnumerator<int> indexEnumerator, string baseValue)
			{
				if (!indexEnumerator.MoveNext())
				{
					return baseValue;
				}
				var index = indexEnumerator.Current;
				if (index <= 1)
				{
					return CombineValues(values, indexEnumerator, baseValue);
				}

				// Quotes are trimmed and added again, so the base appears once as a string literal
				// in every nested IIF.
				var childValue = CombineValues(values, indexEnumerator, $"\"{baseValue.Trim('"')}\"");
				var value = values[index];
				// An index whose value equals the incoming base adds no IIF of its own.
				if (string.Equals(baseValue, value))
				{
					return value;
				}
				return string.Format(ExpressionTemplate, index, childValue, value);
			}
		}

		private class TableFooterCellStyleNode : StyleNode
		{
			public override string Name { get; } = StyleName;
			public TableFooterCellStyleNode(Style value, IReportColorsEvaluator evaluator, IStyleNode parent = null) : base(value, evaluator, parent)
			{
			}

			public override ReportItem[] GetComponents(IComponent rootComponent)
			{
				var table = rootComponent as Table;
				if (table is null)
				{
					return Array.Empty<ReportItem>();
				}

				return table.Footer?.TableRows.SelectMany(r => r.TableCells.SelectMany(c => c.ReportItems)).ToArray()
					?? Array.Empty<ReportItem>();
			}

			public static readonly string StyleName = TableStyleGroup.FooterCell.ToString();
		}

		private class TableGroupingFooterCellStyleNode : BaseLevelNode
		{
			public override string Name { get; } = StyleName;
			public TableGroupingFooterCellStyleNode(Style value, IReportColorsEvaluator evaluator, IStyleNode parent = null, int level = 1) : base(value, evaluator, parent, level)
			{
			}

			public override ReportItem[] GetComponents(IComponent rootComponent)
			{
				var table = rootComponent as Table;
				if (table is null)
				{
					return Array.Empty<ReportItem>();
				}

				// Table groups are chosen by position, with Level one-based. Example with four
				// groups: Level 2 takes index 1 only, or indexes 1 to 3 when sublevels are
				// included.
				var components = table.TableGroups
					.Where((g, i) => IncludeSublevels ? i >= Level - 1 : i == Level - 1)
					.SelectMany(g => g.Footer?.TableRows.SelectMany(r => r.TableCells.SelectMany(c => c.ReportItems)) ?? Enumerable.Empty<ReportItem>())
					.Where(i => i != null)
					.ToArray();
				return components ?? Array.Empty<ReportItem>();
			}

			public static readonly string StyleName = TableStyleGroup.GroupingFooterCell.ToString();
		}

		private class TableGroupingHeaderCellStyleNode : BaseLevelNode
		{
			public override string Name { get; } = StyleName;
			public TableGroupingHeaderCellStyleNode(Style value, IReportColorsEvaluator evaluator, IStyleNode parent = null, int level = 1) : base(value, evaluator, parent, level)
			{
			}

			public override ReportItem[] GetComponents(IComponent rootComponent)
			{
				var table = rootComponent as Table;
				if (table is null)
				{
					return Array.Empty<ReportItem>();
				}

				var components = table.TableGroups
					.Where((g, i) => IncludeSublevels ? i >= Level - 1 : i == Level - 1)
					.SelectMany(g => g.Header?.TableRows.SelectMany(r => r.TableCells.SelectMany(c => c.ReportItems)) ?? Enumerable.Empty<ReportItem>())
					.Where(i => i != null)
					.ToArray();
				return components ?? Array.Empty<ReportItem>();
			}

			public static readonly string StyleName = TableStyleGroup.GroupingHeaderCell.ToString();
		}

		private class TableHeaderCellStyleNode : StyleNode
		{
			public override string Name { get; } = StyleName;
			public TableHeaderCellStyleNode(Style value, IReportColorsEvaluator evaluator, IStyleNode parent = null) : base(value, evaluator, parent)
			{
			}

			public override ReportItem[] GetComponents(IComponent rootComponent)
			{
				var table = rootComponent as Table;
				if (table is null)
				{
					return Array.Empty<ReportItem>();
				}

				return table.Header?.TableRows.SelectMany(r => r.TableCells.SelectMany(c => c.ReportItems)).ToArray()
					?? Array.Empty<ReportItem>();
			}

			public static readonly string StyleName = TableStyleGroup.HeaderCell.ToString();
		}

		private class TableStyleNode : StyleNode
		{
			public new const string StyleName = "Table";
			public override string Name { get; } = StyleName;
			public TableStyleNode(Style value, IReportColorsEvaluator evaluator, IStyleNode parent = null) : base(value, evaluator, parent)
			{
			}

			public override ReportItem[] GetComponents(IComponent rootComponent)
			{
				// Only the table itself is styled by this node. Its cell groups are styled by its
				// children.
				if (!(rootComponent is Table table))
				{
					return Array.Empty<Table>();
				}
				return new ReportItem[] { table };
			}
		}

		private class TablixBodyCellStyleNode : StyleNode
		{
			public override string Name { get; } = StyleName;
			public TablixBodyCellStyleNode(Style value, IReportColorsEvaluator evaluator, IStyleNode parent = null) : base(value, evaluator, parent)
			{
			}

			public override ReportItem[] GetComponents(IComponent rootComponent)
			{
				var tablix = rootComponent as Tablix;
				if (tablix is null)
				{
					return Array.Empty<ReportItem>();
				}

				// Body cells with no contents are skipped.
				return tablix.TablixBody.TablixRows
						.SelectMany(r => r.TablixCells.Where(c => c.CellContents != null).Select(c => c.CellContents.ReportItem)).ToArray();
			}

			public static readonly string StyleName = TablixStyleGroup.BodyCell.ToString();
		}

		private class TablixColumnGroupingHeaderCellStyleNode : BaseLevelNode
		{
			public override string Name { get; } = StyleName;
			public TablixColumnGroupingHeaderCellStyleNode(Style value, IReportColorsEvaluator evaluator, IStyleNode parent = null, int level = 1) : base(value, evaluator, parent, level)
			{
			}

			public override ReportItem[] GetComponents(IComponent rootComponent)
			{
				var tablix = rootComponent as Tablix;
				if (tablix is null)
				{
					return Array.Empty<ReportItem>();
				}

				// Header items of the members that TablixHelper returns for this level. Members
				// whose header has no item are skipped.
				var Members = TablixHelper.GetGroupingHeaders(tablix.TablixColumnHierarchy.TablixMembers, Level, IncludeSublevels);
				return Members
					.Select(m => m.TablixHeader.CellContents?.ReportItem)
					.Where(i => i != null)
					.ToArray();
			}

			public static readonly string StyleName = TablixStyleGroup.ColumnGroupingCell.ToString();
		}
		private class TablixColumnGroupingStaticCellStyleNode : BaseLevelNode
		{
			public override string Name { get; } = StyleName;
			public TablixColumnGroupingStaticCellStyleNode(Style value, IReportColorsEvaluator evaluator, IStyleNode parent = null, int level = 1) : base(value, evaluator, parent, level)
			{
			}

			public override ReportItem[] GetComponents(IComponent rootComponent)
			{
				var tablix = rootComponent as Tablix;
				if (tablix is null)
				{
					return Array.Empty<ReportItem>();
				}

				var Totals = TablixHelper.GetGroupingTotals(tablix.TablixColumnHierarchy.TablixMembers, Level, IncludeSublevels);

				var items = new List<ReportItem>();
				items.AddRange(Totals
					.Select(m => m.TablixHeader.CellContents?.ReportItem)
					.Where(i => i != null)
				);
				// Body cells are added only when at least one total header item was found. Their
				// styles are replaced before this node's style is written over them.
				if (items.Count > 0)
				{
					var Cells = TablixHelper.GetBodyCells(tablix.TablixBody.TablixRows, tablix.TablixColumnHierarchy.TablixMembers, Level, IncludeSublevels, takeColumns: true).ToList();
					foreach (var cell in Cells)
					{
						// Don't apply properties historically applied to column group total cells. Preserve them for other cells.
						cell.Style = PreserveFunctionalStyle(cell.Style);
					}
					items.AddRange(Cells);
				}
				return items.ToArray();
			}

			public static readonly string StyleName = TablixStyleGroup.ColumnGroupingStaticCell.ToString();
		}

		private class TablixHeaderCellStyleNode : StyleNode
		{
			public override string Name { get; } = StyleName;
			public TablixHeaderCellStyleNode(Style value, IReportColorsEvaluator evaluator, IStyleNode parent = null) : base(value, evaluator, parent)
			{
			}

			public override ReportItem[] GetComponents(IComponent rootComponent)
			{
				var tablix = rootComponent as Tablix;
				if (tablix is null)
				{
					return Array.Empty<ReportItem>();
				}

				// A tablix with no corner gives no items. Cells with no contents are skipped.
				return tablix.TablixCorner?.TablixCornerRows
					.SelectMany(r => r.TablixCornerCell.Where(c => c.CellContents != null).Select(c => c.CellContents.ReportItem)).ToArray()
					?? Array.Empty<ReportItem>();
			}

			public static readonly string StyleName = TablixStyleGroup.HeaderCell.ToString();
		}
		private class TablixRowGroupingHeaderCellStyleNode : BaseLevelNode
		{
			public override string Name { get; } = StyleName;
			public TablixRowGroupingHeaderCellStyleNode(Style value, IReportColorsEvaluator evaluator, IStyleNode parent = null, int level = 1) : base(value, evaluator, parent, level)
			{
			}

			public override ReportItem[] GetComponents(IComponent rootComponent)
			{
				var tablix = rootComponent as Tablix;
				if (tablix is null)
				{
					return Array.Empty<ReportItem>();
				}

				var Members = TablixHelper.GetGroupingHeaders(tablix.TablixRowHierarchy.TablixMembers, Level, IncludeSublevels);
				return Members
					.Select(m => m.TablixHeader.CellContents?.ReportItem)
					.Where(i => i != null)
					.ToArray();
			}

			public static readonly string StyleName = TablixStyleGroup.RowGroupingCell.ToString();
		}
		private class TablixRowGroupingStaticCellStyleNode : BaseLevelNode
		{
			public override string Name { get; } = StyleName;
			public TablixRowGroupingStaticCellStyleNode(Style value, IReportColorsEvaluator evaluator, IStyleNode parent = null, int level = 1) : base(value, evaluator, parent, level)
			{
			}

			public override ReportItem[] GetComponents(IComponent rootComponent)
			{
				var tablix = rootComponent as Tablix;
				if (tablix is null)
				{
					return Array.Empty<ReportItem>();
				}
				var Totals = TablixHelper.GetGroupingTotals(tablix.TablixRowHierarchy.TablixMembers, Level, IncludeSublevels);

				var items = new List<ReportItem>();
				items.AddRange(Totals
					.Select(m => m.TablixHeader.CellContents?.ReportItem)
					.Where(i => i != null)
				);
				if (items.Count > 0)
				{
					// takeColumns is false here, where the column variant passes true. The row
					// hierarchy then decides which body cells belong to the totals.
					var Cells = TablixHelper.GetBodyCells(tablix.TablixBody.TablixRows, tablix.TablixRowHierarchy.TablixMembers, Level, IncludeSublevels, takeColumns: false).ToList();
					foreach (var cell in Cells)
					{
						// Don't apply properties historically applied to row group total cells. Preserve them for other cells.
						cell.Style = PreserveFunctionalStyle(cell.Style);
					}
					items.AddRange(Cells);
				}
				return items.ToArray();
			}

			public static readonly string StyleName = TablixStyleGroup.RowGroupingStaticCell.ToString();
		}

		private class TablixStyleNode : StyleNode
		{
			public new const string StyleName = "Tablix";
			public override string Name { get; } = StyleName;
			public TablixStyleNode(Style value, IReportColorsEvaluator evaluator, IStyleNode parent = null) : base(value, evaluator, parent)
			{
			}

			/// <summary>
			/// Only the tablix itself is styled by this node.
			/// </summary>
			public override ReportItem[] GetComponents(IComponent rootComponent)
				=> rootComponent is Tablix tablix ? new ReportItem[] { tablix } : Array.Empty<Tablix>();
		}

		private abstract class BaseLevelNode : StyleNode, ILevelNode
		{
			/// <summary>
			/// Set just before each walk and read by GetComponents, which then also covers deeper
			/// levels.
			/// </summary>
			protected bool IncludeSublevels { get; set; }
			public int Level { get; set; }

			protected BaseLevelNode(Style style, IReportColorsEvaluator evaluator, IStyleNode parent, int level) : base(style, evaluator, parent)
			{
				Level = level;
			}

			public override void ApplyStyle(IComponent rootComponent)
			{
				// Among siblings with the same name, only the one with the highest level also
				// styles the levels below it. Example: GroupingHeaderCell at Level 1 and Level 2
				// with four groups. Level 1 styles group 0, and Level 2 styles groups 1 to 3.
				var lastLevelNode = Parent?.Children.Where(i => i is ILevelNode && i.Name == Name)
					.OfType<ILevelNode>().OrderByDescending(n => n.Level).FirstOrDefault();
				IncludeSublevels = this == lastLevelNode;
				base.ApplyStyle(rootComponent);
			}

			public override void ResetStyle(IComponent rootComponent)
			{
				// Reset and save cover every level, so a node at Level 1 reaches all groups.
				IncludeSublevels = true;
				base.ResetStyle(rootComponent);
			}

			public override void SaveOriginalStyles(IComponent rootComponent, Dictionary<ReportItem, Style> savedStyles)
			{
				IncludeSublevels = true;
				base.SaveOriginalStyles(rootComponent, savedStyles);
			}
		}
	}
}
