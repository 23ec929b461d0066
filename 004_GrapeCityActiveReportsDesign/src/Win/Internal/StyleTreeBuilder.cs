/*
 * Builds a tree of style nodes from named styles and uses it to style tables, tablixes and charts.
 * Each name is dot-separated: the item kind, an optional cell group, then optional settings, as in
 * "Table.GroupingHeaderCell.Level2" or "Chart.CustomPalette.Color3". Build sends every style
 * through CreateNode, which creates or reuses a kind node under Root and then adds a group node
 * whose Level, Color or AlternationIndex comes from the trailing settings. TryFindNode resolves a
 * name back to a node, scoring the settings to pick the closest candidate. Each node maps itself
 * to report items through GetComponents, and ApplyStyle, ResetStyle and SaveOriginalStyles walk a
 * subtree against one root component.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class StyleTreeBuilder
    {
        /// <summary>
        /// Passed to every node that Build creates, so all nodes evaluate their styles the same
        /// way.
        /// </summary>
        private readonly IStyleEvaluator _evaluator;

        /// <summary>
        /// Holds the base style; kind nodes (Table, Tablix, Chart) hang directly below it.
        /// </summary>
        public IStyleNode Root { get; }

        public StyleTreeBuilder(Style baseStyle, IStyleEvaluator evaluator)
        {
            Root = new RootNode(baseStyle, evaluator);
            _evaluator = evaluator;
        }

        /// <summary>
        /// Rebuilds from scratch. Styles are processed in sequence order, so a style can merge into
        /// a node created by an earlier one, for example an alternation index merging into an
        /// existing details cell.
        /// </summary>
        public void Build(IEnumerable<Style> styles)
        {
            Root.Children.Clear();
            foreach (var style in styles)
            {
                CreateNode(style, Root, _evaluator);
            }
        }

        /// <summary>
        /// Returns Root for a null, empty or root-named lookup. Otherwise the first segment selects
        /// the kind node and the second selects the group. Any further segments are settings that
        /// only narrow the match, so "Table.GroupingHeaderCell.Level3" can resolve to a Level2 node
        /// when no Level3 node exists.
        /// </summary>
        public bool TryFindNode(string styleName, out IStyleNode node)
        {
            node = Root;
            if (string.IsNullOrEmpty(styleName) || styleName.Equals(Root.Name, StringComparison.InvariantCultureIgnoreCase))
                return true;
            var names = styleName.Split('.');
            // Segments after the group are setting tokens such as "Level2"; ElementAtOrDefault
            // yields null when there is no group segment, and that null returns the kind node
            // itself.
            var settings = names.Skip(2);
            var groupName = names.ElementAtOrDefault(1);
            var rootName = names[0];
            // Kind names match case-insensitively. No match leaves node null, which the overload
            // below reports as false.
            node = Root.Children.FirstOrDefault(n => n.Name.Equals(rootName, StringComparison.InvariantCultureIgnoreCase));
            return TryFindNode(groupName, node, settings, out node);
        }

        /// <summary>
        /// Picks the group enum from the parent's name prefix and searches non-exactly. A parent
        /// whose name starts with none of the three prefixes has no findable groups.
        /// </summary>
        private static bool TryFindNode(string groupName, IStyleNode parent, IEnumerable<string> settings, out IStyleNode node)
        {
            node = parent;
            if (parent == null)
                return false;
            if (string.IsNullOrEmpty(groupName))
                return node != null;
            if (parent.Name.StartsWith("Tablix", StringComparison.InvariantCultureIgnoreCase))
                return TryFindNode<TablixStyleGroup>(groupName, parent, settings, out node);
            if (parent.Name.StartsWith("Table", StringComparison.InvariantCultureIgnoreCase))
                return TryFindNode<TableStyleGroup>(groupName, parent, settings, out node);
            if (parent.Name.StartsWith("Chart", StringComparison.InvariantCultureIgnoreCase))
                return TryFindNode<ChartStyleGroup>(groupName, parent, settings, out node);
            return false;
        }

        /// <summary>
        /// Enum.TryParse ignores case here, so "headercell" finds HeaderCell. A group name that is
        /// not in the enum fails with a null node.
        /// </summary>
        private static bool TryFindNode<T>(string name, IStyleNode parent, IEnumerable<string> settings, out IStyleNode node) where T : struct, Enum
        {
            if (Enum.TryParse(name, true, out T group))
                return TryFindGroupNode(parent, group, settings, out node, false);
            node = null;
            return false;
        }

        /// <summary>
        /// Maps each tablix group to its node class and searches the parent's children of that
        /// class. An enum value with no case yields false.
        /// </summary>
        private static bool TryFindTablixGroupNode(IStyleNode parent, TablixStyleGroup group, IEnumerable<string> settings, out IStyleNode node, bool exact)
        {
            switch (group)
            {
                case TablixStyleGroup.HeaderCell:
                    return TryFindNode<TablixHeaderCellNode>(parent, settings, out node, exact);
                case TablixStyleGroup.BodyCell:
                    return TryFindNode<TablixBodyCellNode>(parent, settings, out node, exact);
                case TablixStyleGroup.RowGroupingCell:
                    return TryFindNode<RowGroupingCellNode>(parent, settings, out node, exact);
                case TablixStyleGroup.RowGroupingStaticCell:
                    return TryFindNode<RowGroupingStaticCellNode>(parent, settings, out node, exact);
                case TablixStyleGroup.ColumnGroupingCell:
                    return TryFindNode<ColumnGroupingCellNode>(parent, settings, out node, exact);
                case TablixStyleGroup.ColumnGroupingStaticCell:
                    return TryFindNode<ColumnGroupingStaticCellNode>(parent, settings, out node, exact);
                default:
                    node = null;
                    return false;
            }
        }

        private static bool TryFindTableGroupNode(IStyleNode parent, TableStyleGroup group, IEnumerable<string> settings, out IStyleNode node, bool exact)
        {
            switch (group)
            {
                case TableStyleGroup.HeaderCell:
                    return TryFindNode<TableHeaderCellNode>(parent, settings, out node, exact);
                case TableStyleGroup.FooterCell:
                    return TryFindNode<TableFooterCellNode>(parent, settings, out node, exact);
                case TableStyleGroup.DetailsCell:
                    return TryFindNode<DetailsCellNode>(parent, settings, out node, exact);
                case TableStyleGroup.GroupingHeaderCell:
                    return TryFindNode<GroupingHeaderCellNode>(parent, settings, out node, exact);
                case TableStyleGroup.GroupingFooterCell:
                    return TryFindNode<GroupingFooterCellNode>(parent, settings, out node, exact);
                default:
                    node = null;
                    return false;
            }
        }

        /// <summary>
        /// Charts have only the palette group, so any other value fails.
        /// </summary>
        private static bool TryFindChartGroupNode(IStyleNode parent, ChartStyleGroup group, IEnumerable<string> settings, out IStyleNode node, bool exact)
        {
            if (group == ChartStyleGroup.CustomPalette)
                return TryFindNode<ChartPaletteNode>(parent, settings, out node, exact);
            node = null;
            return false;
        }

        /// <summary>
        /// Among the children of type T that pass CheckSettings, keeps the one with the smallest
        /// distance. For a requested Level3 with siblings at Level1, Level2 and Level4, the
        /// non-exact distances are 2, 1 and failure, so Level2 wins.
        /// </summary>
        private static bool TryFindNode<T>(IStyleNode parent, IEnumerable<string> settings, out IStyleNode node, bool exact) where T : IStyleNode
        {
            node = null;
            int distance = int.MaxValue;
            foreach (var child in parent.Children)
            {
                // The strict comparison keeps the earliest child when two candidates have equal
                // distance.
                if (child is T && CheckSettings(child, settings, out var newDistance, exact) && distance > newDistance)
                {
                    distance = newDistance;
                    node = child;
                }
            }
            return node != null;
        }

        /// <summary>
        /// A style without a name, or one named like the root, adds nothing. Names with no known
        /// kind prefix are ignored.
        /// </summary>
        private static void CreateNode(Style style, IStyleNode root, IStyleEvaluator evaluator)
        {
            if (string.IsNullOrEmpty(style.Name) || string.Equals(style.Name, root.Name))
                return;
            if (style.Name.StartsWith("Tablix", StringComparison.InvariantCultureIgnoreCase))
            {
                CreateNode<TablixStyleGroup>(
                    style,
                    root,
                    n => n is TablixRootNode,
                    s => new TablixRootNode(s, evaluator, root),
                    evaluator);
                return;
            }
            if (style.Name.StartsWith("Table", StringComparison.InvariantCultureIgnoreCase))
            {
                CreateNode<TableStyleGroup>(
                    style,
                    root,
                    n => n is TableRootNode,
                    s => new TableRootNode(s, evaluator, root),
                    evaluator);
                return;
            }
            if (style.Name.StartsWith("Chart", StringComparison.InvariantCultureIgnoreCase))
            {
                CreateNode<ChartStyleGroup>(
                    style,
                    root,
                    n => n is ChartRootNode,
                    s => new ChartRootNode(s, evaluator, root),
                    evaluator);
                return;
            }
        }

        /// <summary>
        /// Ensures a kind node exists, then adds at most one group node for this style. For
        /// example, "Table.DetailsCell.AlternationIndex2" arriving after "Table.DetailsCell" finds
        /// no exact match, creates a temporary node and merges its style into the existing details
        /// node as index 2, so nothing new is added.
        /// </summary>
        private static void CreateNode<T>(Style style, IStyleNode root, Func<IStyleNode, bool> selector, Func<Style, IStyleNode> generator, IStyleEvaluator evaluator) where T : struct, Enum
        {
            var node = root.Children.FirstOrDefault(selector);
            if (node == null)
            {
                // When the first style seen for a kind is a group style, the kind node takes the
                // base style instead of the group's style, so the group's settings do not leak
                // onto the whole item.
                var itemStyle = style.Name.Contains('.') ? root.Value : style;
                node = generator(itemStyle);
                root.Children.Add(node);
            }
            // A style that names only the kind stops here because it has no group part.
            if (style.Name.Equals(node.Name, StringComparison.InvariantCultureIgnoreCase))
                return;
            var names = style.Name.Split('.').ToList();
            if (!Enum.TryParse<T>(names.ElementAtOrDefault(1), true, out var group))
                return;
            // Leaves only the setting tokens. Math.Min keeps RemoveRange in range for short names.
            names.RemoveRange(0, Math.Min(names.Count, 2));
            // The exact search requires every setting to match, which stops a duplicate name from
            // creating a second node.
            if (TryFindGroupNode(node, group, names, out var _, true))
                return;
            var groupNode = CreateGroupNode(style, node, group, evaluator);
            // ApplySettings may return an existing sibling instead of the new node, when it merged
            // an alternation into that sibling.
            groupNode = ApplySettings(groupNode, names);
            if (node.Children.Any(i => i == groupNode))
                return;
            // Group nodes are kept in enum declaration order. ApplyStyle visits children in list
            // order, so a later group overrides an earlier one on any item they both reach.
            if (Enum.TryParse<T>(groupNode.Name, true, out var nodeGroup))
            {
                AddByOrder(groupNode, node.Children, nodeGroup);
                return;
            }
            node.Children.Add(groupNode);
        }

        /// <summary>
        /// Inserts before the first child whose group value is strictly greater. A new node of the
        /// same group lands after its existing same-group siblings. Adding ColumnGroupingCell (2)
        /// to [HeaderCell (0), RowGroupingCell (4)] inserts it at index 1. Children whose names do
        /// not parse are skipped over.
        /// </summary>
        private static void AddByOrder<T>(IStyleNode node, IList<IStyleNode> children, T group) where T : struct, Enum
        {
            for (int i = 0; i < children.Count; i++)
            {
                if (Enum.TryParse<T>(children[i].Name, true, out var temp) && Convert.ToInt32(temp) > Convert.ToInt32(group))
                {
                    children.Insert(i, node);
                    return;
                }
            }
            children.Add(node);
        }

        /// <summary>
        /// Returns null for an enum value with no matching node class. The table and chart variants
        /// below do the same.
        /// </summary>
        private static IStyleNode CreateTablixGroupNode(Style style, IStyleNode parent, TablixStyleGroup group, IStyleEvaluator evaluator)
        {
            switch (group)
            {
                case TablixStyleGroup.HeaderCell:
                    return new TablixHeaderCellNode(style, evaluator, parent);
                case TablixStyleGroup.BodyCell:
                    return new TablixBodyCellNode(style, evaluator, parent);
                case TablixStyleGroup.RowGroupingCell:
                    return new RowGroupingCellNode(style, evaluator, parent);
                case TablixStyleGroup.RowGroupingStaticCell:
                    return new RowGroupingStaticCellNode(style, evaluator, parent);
                case TablixStyleGroup.ColumnGroupingCell:
                    return new ColumnGroupingCellNode(style, evaluator, parent);
                case TablixStyleGroup.ColumnGroupingStaticCell:
                    return new ColumnGroupingStaticCellNode(style, evaluator, parent);
                default:
                    return null;
            }
        }

        private static IStyleNode CreateTableGroupNode(Style style, IStyleNode parent, TableStyleGroup group, IStyleEvaluator evaluator)
        {
            switch (group)
            {
                case TableStyleGroup.HeaderCell:
                    return new TableHeaderCellNode(style, evaluator, parent);
                case TableStyleGroup.FooterCell:
                    return new TableFooterCellNode(style, evaluator, parent);
                case TableStyleGroup.DetailsCell:
                    return new DetailsCellNode(style, evaluator, parent);
                case TableStyleGroup.GroupingHeaderCell:
                    return new GroupingHeaderCellNode(style, evaluator, parent);
                case TableStyleGroup.GroupingFooterCell:
                    return new GroupingFooterCellNode(style, evaluator, parent);
                default:
                    return null;
            }
        }

        private static IStyleNode CreateChartGroupNode(Style style, IStyleNode parent, ChartStyleGroup group, IStyleEvaluator evaluator)
        {
            if (group == ChartStyleGroup.CustomPalette)
                return new ChartPaletteNode(style, evaluator, parent);
            return null;
        }

        /// <summary>
        /// Scores how far a node is from the requested settings. A negative result from any token
        /// rejects the node; otherwise the distances add up. Tokens that name another setting score
        /// 0 and are ignored. With no tokens, only alternating nodes are checked, by probing their
        /// own setting name.
        /// </summary>
        private static bool CheckSettings(IStyleNode node, IEnumerable<string> settings, out int distance, bool exact)
        {
            distance = 0;
            if (node is IAlternatingStyleSettings && !settings.Any())
            {
                // A bare "AlternationIndex" token parses to 0. In exact mode it passes only while
                // GetAlternatingValues(0) finds a style, which needs a non-null Value or a stored
                // index 0.
                distance = CheckSetting(node, ((IAlternatingStyleSettings)node).SettingName, exact);
                return distance >= 0;
            }
            foreach (var setting in settings)
            {
                int delta = CheckSetting(node, setting, exact);
                if (delta < 0)
                    return false;
                distance += delta;
            }
            return true;
        }

        /// <summary>
        /// The switch tests the interfaces in order, so a node that has a level is always scored by
        /// level. Non-exact alternating nodes always match. Nodes with no known interface never
        /// match.
        /// </summary>
        private static int CheckSetting(IStyleNode node, string settingValue, bool exact)
        {
            return node switch
            {
                IIndentLevel levelNode => CheckValue(settingValue, "Level", v => exact && v != levelNode.Level ? -1 : v - levelNode.Level),
                IAlternatingStyleSettings alternationNode when exact => CheckValue(settingValue, alternationNode.SettingName, v => alternationNode.GetAlternatingValues(v) == null ? -1 : 0),
                IAlternatingStyleSettings _ => 0,
                IColorPalette colorNode => CheckValue(settingValue, "Color", v => colorNode.Color == v ? 0 : -1),
                _ => -1,
            };
        }

        /// <summary>
        /// Returns 0 when the token does not start with this setting's name. A number that fails to
        /// parse reads as 0, so "Level" alone acts as level 0.
        /// </summary>
        private static int CheckValue(string settingValue, string settingName, Func<int, int> condition)
        {
            if (!settingValue.StartsWith(settingName, StringComparison.InvariantCultureIgnoreCase))
                return 0;
            int.TryParse(settingValue.Substring(settingName.Length), out int level);
            return condition?.Invoke(level) ?? -1;
        }

        /// <summary>
        /// A node with no settings and alternating support is treated as alternation index 1. This
        /// stores a plain "Table.DetailsCell" style as the first alternation.
        /// </summary>
        private static IStyleNode ApplySettings(IStyleNode node, IEnumerable<string> settings)
        {
            if (node == null)
                return null;
            if (!settings.Any() && node is IAlternatingStyleSettings aNode)
            {
                node = ApplySetting(node, aNode.SettingName + 1);
            }
            foreach (var setting in settings)
            {
                node = ApplySetting(node, setting);
            }
            return node;
        }

        /// <summary>
        /// For an alternating node, first looks for an existing same-named sibling under the parent
        /// and, when one is found, records this node's style there as another alternation index.
        /// The sibling is then returned in place of the new node. Level and Color values below 1
        /// are raised to 1.
        /// </summary>
        private static IStyleNode ApplySetting(IStyleNode node, string settingValue)
        {
            if (node is IAlternatingStyleSettings aNode)
            {
                // The empty settings list combined with the non-exact search makes any same-named
                // alternating sibling match.
                if (TryFindNode(node.Name, node.Parent, Array.Empty<string>(), out var sibling) && sibling is IAlternatingStyleSettings aSibling)
                    aNode = aSibling;
                ApplyValue(settingValue, aNode.SettingName, i => aNode.SetAlternation(Math.Max(1, i), node.Value));
                node = (IStyleNode)aNode;
            }
            if (node is IIndentLevel levelNode)
                ApplyValue(settingValue, "Level", i => levelNode.Level = Math.Max(1, i));
            if (node is IColorPalette colorNode)
                ApplyValue(settingValue, "Color", i => colorNode.Color = Math.Max(1, i));
            return node;
        }

        /// <summary>
        /// Unlike CheckValue, a value that does not parse leaves the node unchanged.
        /// </summary>
        private static void ApplyValue(string settingValue, string settingName, Action<int> setValue)
        {
            if (!settingValue.StartsWith(settingName, StringComparison.InvariantCultureIgnoreCase))
                return;
            if (int.TryParse(settingValue.Substring(settingName.Length), out int value))
                setValue(value);
        }

        /// <summary>
        /// Uses a throwaway tree with one node per group at default level to collect every styled
        /// item under the component. Component kinds other than table, tablix and chart give an
        /// empty dictionary.
        /// </summary>
        internal static Dictionary<ReportItem, Style> SaveStyles(IComponent rootComponent)
        {
            var result = new Dictionary<ReportItem, Style>();
            CreateResetRootNode(rootComponent)?.SaveOriginalStyles(rootComponent, result);
            return result;
        }

        /// <summary>
        /// Each item gets a clone of the saved style, so later edits to the restored style leave
        /// the dictionary's value unchanged.
        /// </summary>
        internal static void RestoreStyles(Dictionary<ReportItem, Style> savedStyles)
        {
            foreach (var style in savedStyles)
            {
                style.Key.Style = StyleHelper.CloneStyle(style.Value);
            }
        }

        private static IStyleNode CreateResetRootNode(IComponent rootComponent)
        {
            return rootComponent switch
            {
                Table _ => CreateTableResetNode(),
                Tablix _ => CreateTablixResetNode(),
                Chart _ => CreateChartResetNode(),
                _ => null,
            };
        }

        /// <summary>
        /// These nodes have no style and no evaluator. They are only walked for SaveOriginalStyles
        /// and ResetStyle, which set IncludeSublevels and so make the level-1 grouping nodes cover
        /// every level.
        /// </summary>
        private static TableRootNode CreateTableResetNode()
        {
            var rootNode = new TableRootNode(null, null);
            rootNode.Children.Add(new TableHeaderCellNode(null, null, rootNode));
            rootNode.Children.Add(new DetailsCellNode(null, null, rootNode));
            rootNode.Children.Add(new TableFooterCellNode(null, null, rootNode));
            rootNode.Children.Add(new GroupingHeaderCellNode(null, null, rootNode));
            rootNode.Children.Add(new GroupingFooterCellNode(null, null, rootNode));
            return rootNode;
        }

        private static TablixRootNode CreateTablixResetNode()
        {
            var rootNode = new TablixRootNode(null, null);
            rootNode.Children.Add(new TablixHeaderCellNode(null, null, rootNode));
            rootNode.Children.Add(new TablixBodyCellNode(null, null, rootNode));
            rootNode.Children.Add(new RowGroupingCellNode(null, null, rootNode));
            rootNode.Children.Add(new RowGroupingStaticCellNode(null, null, rootNode));
            rootNode.Children.Add(new ColumnGroupingCellNode(null, null, rootNode));
            rootNode.Children.Add(new ColumnGroupingStaticCellNode(null, null, rootNode));
            return rootNode;
        }

        private static ChartRootNode CreateChartResetNode()
        {
            var rootNode = new ChartRootNode(null, null);
            rootNode.Children.Add(new ChartPaletteNode(null, null, rootNode));
            return rootNode;
        }

        /// <summary>
        /// Keeps only format, alignment and padding from the source, dropping the visual
        /// properties. A null source gives an empty style.
        /// </summary>
        private static Style PreserveFunctionalStyle(Style source)
        {
            var result = new Style();
            if (source == null)
                return result;
            result.Format = source.Format;
            result.TextAlign = source.TextAlign;
            result.PaddingLeft = source.PaddingLeft;
            result.PaddingRight = source.PaddingRight;
            result.PaddingTop = source.PaddingTop;
            result.PaddingBottom = source.PaddingBottom;
            return result;
        }

        /// <summary>
        /// Common node: a style value, a parent link and an ordered child list. Subclasses decide
        /// which report items the node styles by overriding GetComponents.
        /// </summary>
        private abstract class StyleNodeBase : IStyleNode
        {
            public const char Separator = '.';

            private readonly IStyleEvaluator _evaluator;

            public virtual string Name { get; }

            public Style Value { get; protected set; }

            public IStyleNode Parent { get; }

            public IList<IStyleNode> Children { get; } = new List<IStyleNode>();

            public StyleNodeBase(Style style, IStyleEvaluator evaluator, IStyleNode parent = null)
            {
                Value = style;
                Parent = parent;
                _evaluator = evaluator;
            }

            public EvaluatedStyle GetEvaluatedValue()
            {
                return EvaluateStyle(Value);
            }

            /// <summary>
            /// The default matches nothing. ApplyStyle then stops at once and never reaches the
            /// node's children, so applying starts from a kind node rather than Root.
            /// </summary>
            public virtual ReportItem[] GetComponents(IComponent rootComponent)
            {
                return Array.Empty<ReportItem>();
            }

            /// <summary>
            /// Styles the matched items first, then recurses into the children, so group styles are
            /// laid over the kind node's style. When this node matches no items, its children are
            /// skipped too.
            /// </summary>
            public virtual void ApplyStyle(IComponent rootComponent)
            {
                var components = GetComponents(rootComponent);
                if (components == null || components.Length == 0)
                    return;
                foreach (var item in components)
                {
                    StyleHelper.ApplyStyleTo(this, item.Style);
                }

                foreach (var child in Children)
                {
                    child.ApplyStyle(rootComponent);
                }
            }

            /// <summary>
            /// Unlike ApplyStyle, this visits children even when this node matches nothing, and it
            /// tolerates a null item array.
            /// </summary>
            public virtual void ResetStyle(IComponent rootComponent)
            {
                foreach (var item in GetComponents(rootComponent) ?? Array.Empty<ReportItem>())
                {
                    item.Style = new Style();
                }
                foreach (var child in Children)
                {
                    child.ResetStyle(rootComponent);
                }
            }

            /// <summary>
            /// The indexer assignment means an item reached by more than one node is recorded once.
            /// </summary>
            public virtual void SaveOriginalStyles(IComponent rootComponent, Dictionary<ReportItem, Style> savedStyles)
            {
                var items = GetComponents(rootComponent);
                if (items != null)
                    foreach (var item in items)
                        savedStyles[item] = item.Style;

                foreach (var child in Children)
                {
                    child.SaveOriginalStyles(rootComponent, savedStyles);
                }
            }

            /// <summary>
            /// Joins ancestor names with the separator. Root has no name, so a cell node yields
            /// "Table.HeaderCell". Level, Color and alternation settings are not part of the
            /// result.
            /// </summary>
            public string GetFullName()
            {
                var parentName = Parent?.GetFullName();
                if (string.IsNullOrEmpty(parentName))
                    return Name;
                return parentName + Separator + Name;
            }

            protected virtual EvaluatedStyle EvaluateStyle(Style style)
            {
                return _evaluator.EvaluateStyle(style);
            }
        }

        private class RootNode : StyleNodeBase
        {
            public RootNode(Style value, IStyleEvaluator evaluator)
                : base(value, evaluator)
            {
            }
        }

        /// <summary>
        /// Details cell node that can hold a different style per alternation index and turns them
        /// into row-number conditional expressions.
        /// </summary>
        private class DetailsCellNode : StyleNodeBase, IAlternatingStyleSettings
        {
            public static readonly string StyleName = TableStyleGroup.DetailsCell.ToString();

            private const string SettingName = "AlternationIndex";

            // Expression format string: {0} is RowNumber divider, {1} is source expression, {2} is index specific value
            private const string ExpressionTemplate = "IIF(RowNumber(Nothing) Mod {0}, {1}, \"{2}\")";

            string IAlternatingStyleSettings.SettingName => SettingName;

            /// <summary>
            /// Styles keyed by alternation index. Index 1 is the style for rows that no higher
            /// index claims.
            /// </summary>
            private readonly Dictionary<int, Style> _styles = new Dictionary<int, Style>();
            /// <summary>
            /// Cache of evaluated styles, filled lazily by EvaluateStyles and cleared on every
            /// SetAlternation.
            /// </summary>
            private readonly Dictionary<int, EvaluatedStyle> _styleValues = new Dictionary<int, EvaluatedStyle>();

            public override string Name { get; } = StyleName;

            public int MaxIndex { get; private set; } = 1;

            public DetailsCellNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null) : base(value, evaluator, parent)
            {
            }

            /// <summary>
            /// With alternation, builds one expression per property. The smallest index gives the
            /// fallback value and the higher indices are nested around it from highest to lowest. A
            /// result that differs from the fallback is marked as an expression with a leading "=".
            /// </summary>
            public IList<PropertyValuePair> GetStyleExpressions()
            {
                // no alternating styles
                if (_styles.Count == 0 || (_styles.Count == 1 && _styles.ContainsKey(1)))
                    return GetEvaluatedValue().ToList();
                var evaluated = GetEvaluatedValues();
                var styles = new List<PropertyValuePair>();
                foreach (var property in evaluated)
                {
                    var initialValue = property.Value[property.Value.Keys.Min()];
                    var indexEnumerator = property.Value.Keys.OrderByDescending(i => i).GetEnumerator();
                    var style = CombineValues(property.Value, indexEnumerator, initialValue);
                    if (!string.Equals(style, initialValue))
                        style = "=" + style;
                    var value = new PropertyValuePair(property.Key, style);
                    styles.Add(value);
                }
                return styles;
            }

            /// <summary>
            /// Indices 0 and 1 fall back to Value when no style is stored for them. Other indices
            /// return null unless stored, and that null makes an exact lookup fail.
            /// </summary>
            public EvaluatedStyle GetAlternatingValues(int index)
            {
                if (index <= 1 && !_styles.TryGetValue(index, out var style) && Value != null)
                    return EvaluateStyle(Value);
                return _styles.TryGetValue(index, out var existingStyle) ? EvaluateStyle(existingStyle) : null;
            }

            /// <summary>
            /// When the first index stored is above 1, Value is cleared, so a node created from an
            /// index-2 style does not also treat that style as its base. A later index-1 style then
            /// becomes Value.
            /// </summary>
            public void SetAlternation(int index, Style alternatingStyle)
            {
                if (_styles.Count == 0 && index > 1)
                    Value = null;
                if (Value == null && index == 1)
                    Value = alternatingStyle;
                if (_styles.ContainsKey(index))
                    _styles[index] = alternatingStyle;
                else
                    _styles.Add(index, alternatingStyle);
                if (index > MaxIndex)
                    MaxIndex = index;
                _styleValues.Clear();
            }

            /// <summary>
            /// Gives null, not an empty array, when the table has no details section. The
            /// base-class walkers accept null.
            /// </summary>
            public override ReportItem[] GetComponents(IComponent rootComponent)
            {
                if (!(rootComponent is Table table))
                    return Array.Empty<ReportItem>();
                var details = table.Details;
                return details?.TableRows.SelectMany(r => r.TableCells.SelectMany(c => c.ReportItems)).ToArray();
            }

            /// <summary>
            /// Builds a map from property to index to expression. Indices are read in ascending
            /// order. An index above 1 is recorded only when its expression differs from index 1's,
            /// and index 1 is seeded from the default when no index-1 style exists. At the end, a
            /// property keeps its entry only when it has more than one index or its single value
            /// differs from the default.
            /// </summary>
            private Dictionary<string, Dictionary<int, string>> GetEvaluatedValues()
            {
                EvaluateStyles();
                var evaluated = new Dictionary<string, Dictionary<int, string>>();
                foreach (var indexStylePair in _styleValues.OrderBy(i => i.Key))
                {
                    var index = indexStylePair.Key;
                    var style = indexStylePair.Value;
                    foreach (var defaultValue in EvaluatedStyle.Defaults)
                    {
                        var property = defaultValue.Key;
                        if (!evaluated.TryGetValue(property, out var values))
                        {
                            values = new Dictionary<int, string>();
                            evaluated.Add(property, values);
                        }
                        // Seeds index 1 from the default so CombineValues always has a fallback
                        // value for rows that no alternation claims.
                        if (index > 1 && !values.ContainsKey(1) && StyleHelper.TryCreateExpression(defaultValue.Value, out var primitiveExpression))
                            values.Add(1, primitiveExpression.Expression);
                        if (StyleHelper.TryCreateExpression(style.IsModified(property) ? style[property].Value : defaultValue.Value, out var expression))
                        {
                            if (!values.TryGetValue(1, out var firstExpression) || !string.Equals(firstExpression, expression.Expression))
                                values.Add(index, expression.Expression);
                        }
                    }
                }
                // filter-out values that don't differ from defaults
                var defaults = EvaluatedStyle.Defaults.ToDictionary(x => x.Key, x => StyleHelper.TryCreateExpression(x.Value, out var expression) ? expression.Expression : null);
                return evaluated
                    .Where(v => v.Value.Count > 1 || !string.Equals(v.Value.Values.FirstOrDefault(), defaults[v.Key]))
                    .ToDictionary(v => v.Key, v => v.Value);
            }

            /// <summary>
            /// Runs only while the cache is empty, so repeated calls reuse the first evaluation
            /// until SetAlternation clears it.
            /// </summary>
            private void EvaluateStyles()
            {
                if (_styleValues.Count > 0)
                    return;
                foreach (var indexStylePair in _styles)
                {
                    int index = indexStylePair.Key;
                    EvaluatedStyle styleValue = EvaluateStyle(indexStylePair.Value);
                    _styleValues[index] = styleValue;
                }
            }
            /// <summary>
            /// Consumes indices from highest to lowest and nests each one around the result for the
            /// lower indices. For values {1:"A", 2:"B", 3:"C"} the result is IIF(RowNumber(Nothing)
            /// Mod 3, IIF(RowNumber(Nothing) Mod 2, "A", "B"), "C"): every third row gets C, other
            /// even rows get B, and the rest get A.
            /// </summary>
            private static string CombineValues(Dictionary<int, string> values, IEnumerator<int> indexEnumerator, string baseValue)
            {
                if (!indexEnumerator.MoveNext())
                    return baseValue;
                var index = indexEnumerator.Current;
                if (index <= 1)
                    return CombineValues(values, indexEnumerator, baseValue);
                // The fallback is re-quoted once it sits inside an expression, and Trim avoids
                // doubling quotes that are already there.
                var currentSource = CombineValues(values, indexEnumerator, $"\"{baseValue.Trim('"')}\"");
                var currentValue = values[index];
                // When the value equals the incoming base, the index adds no condition and the
                // value is used directly.
                if (string.Equals(baseValue, currentValue))
                    return currentValue;
                return string.Format(ExpressionTemplate, index, currentSource, currentValue);
            }
        }

        private class TableFooterCellNode : StyleNodeBase
        {
            public static readonly string StyleName = TableStyleGroup.FooterCell.ToString();

            public override string Name { get; } = StyleName;

            public TableFooterCellNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null) : base(value, evaluator, parent)
            {
            }
            /// <summary>
            /// Collects every report item in the table footer's rows. A table without a footer
            /// yields an empty array.
            /// </summary>
            public override ReportItem[] GetComponents(IComponent rootComponent)
            {
                if (!(rootComponent is Table table))
                    return Array.Empty<ReportItem>();
                var footer = table.Footer;
                return footer?.TableRows.SelectMany(r => r.TableCells.SelectMany(c => c.ReportItems)).ToArray() ?? Array.Empty<ReportItem>();
            }
        }

        private class GroupingFooterCellNode : LevelNodeBase
        {
            public static readonly string StyleName = TableStyleGroup.GroupingFooterCell.ToString();

            public override string Name { get; } = StyleName;

            public GroupingFooterCellNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null, int level = 1) : base(value, evaluator, parent, level)
            {
            }

            /// <summary>
            /// Group indices are zero-based and levels one-based. Level 2 selects group index 1
            /// only, or indices 1 and deeper when IncludeSublevels is set. Groups without a footer
            /// contribute nothing.
            /// </summary>
            public override ReportItem[] GetComponents(IComponent rootComponent)
            {
                if (!(rootComponent is Table table))
                    return Array.Empty<ReportItem>();
                var groups = table.TableGroups
                    .Where((g, i) => IncludeSublevels ? i >= Level - 1 : i == Level - 1)
                    .SelectMany(g => g.Footer?.TableRows.SelectMany(r => r.TableCells.SelectMany(c => c.ReportItems)) ?? Enumerable.Empty<ReportItem>())
                    .Where(i => i != null);
                return groups?.ToArray() ?? Array.Empty<ReportItem>();
            }
        }

        private class GroupingHeaderCellNode : LevelNodeBase
        {
            public static readonly string StyleName = TableStyleGroup.GroupingHeaderCell.ToString();

            public override string Name { get; } = StyleName;

            public GroupingHeaderCellNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null, int level = 1) : base(value, evaluator, parent, level)
            {
            }

            /// <summary>
            /// Same level selection as the footer node, applied to each group's header rows.
            /// </summary>
            public override ReportItem[] GetComponents(IComponent rootComponent)
            {
                if (!(rootComponent is Table table))
                    return Array.Empty<ReportItem>();
                var groups = table.TableGroups
                    .Where((g, i) => IncludeSublevels ? i >= Level - 1 : i == Level - 1)
                    .SelectMany(g => g.Header?.TableRows.SelectMany(r => r.TableCells.SelectMany(c => c.ReportItems)) ?? Enumerable.Empty<ReportItem>())
                    .Where(i => i != null);
                return groups?.ToArray() ?? Array.Empty<ReportItem>();
            }
        }

        private class TableHeaderCellNode : StyleNodeBase
        {
            public static readonly string StyleName = TableStyleGroup.HeaderCell.ToString();

            public override string Name { get; } = StyleName;

            public TableHeaderCellNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null) : base(value, evaluator, parent)
            {
            }
            /// <summary>
            /// Collects every report item in the table header's rows. A table without a header
            /// yields an empty array.
            /// </summary>
            public override ReportItem[] GetComponents(IComponent rootComponent)
            {
                if (!(rootComponent is Table table))
                    return Array.Empty<ReportItem>();
                var header = table.Header;
                return header?.TableRows.SelectMany(r => r.TableCells.SelectMany(c => c.ReportItems)).ToArray() ?? Array.Empty<ReportItem>();
            }
        }

        private class TableRootNode : StyleNodeBase
        {
            public const string StyleName = "Table";

            public override string Name { get; } = StyleName;

            public TableRootNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null) : base(value, evaluator, parent)
            {
            }

            /// <summary>
            /// Matches the table itself, so the kind-level style goes on the table item.
            /// </summary>
            public override ReportItem[] GetComponents(IComponent rootComponent) => rootComponent is Table table ? new Table[] { table } : Array.Empty<Table>();
        }

        private class TablixBodyCellNode : StyleNodeBase
        {
            public static readonly string StyleName = TablixStyleGroup.BodyCell.ToString();

            public override string Name { get; } = StyleName;

            public TablixBodyCellNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null) : base(value, evaluator, parent)
            {
            }
            /// <summary>
            /// Collects the report item of every tablix body cell that has contents.
            /// </summary>
            public override ReportItem[] GetComponents(IComponent rootComponent)
            {
                if (!(rootComponent is Tablix tablix))
                    return Array.Empty<ReportItem>();
                return tablix.TablixBody.TablixRows.SelectMany(r => r.TablixCells.Where(c => c.CellContents != null).Select(c => c.CellContents.ReportItem)).ToArray();
            }
        }

        private class ColumnGroupingCellNode : LevelNodeBase
        {
            public static readonly string StyleName = TablixStyleGroup.ColumnGroupingCell.ToString();

            public override string Name { get; } = StyleName;

            public ColumnGroupingCellNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null, int level = 1) : base(value, evaluator, parent, level)
            {
            }
            /// <summary>
            /// Takes the header report items of the column members that GetGroupingHeaders selects
            /// for this level and sublevel flag, dropping members whose header has no contents.
            /// </summary>
            public override ReportItem[] GetComponents(IComponent rootComponent)
            {
                if (!(rootComponent is Tablix tablix))
                    return Array.Empty<ReportItem>();
                return tablix.TablixColumnHierarchy.TablixMembers
                    .GetGroupingHeaders(Level, IncludeSublevels)
                    .Select(m => m.TablixHeader.CellContents?.ReportItem)
                    .Where(i => i != null)
                    .ToArray();
            }
        }

        private class ColumnGroupingStaticCellNode : LevelNodeBase
        {
            public static readonly string StyleName = TablixStyleGroup.ColumnGroupingStaticCell.ToString();

            public override string Name { get; } = StyleName;

            public ColumnGroupingStaticCellNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null, int level = 1) : base(value, evaluator, parent, level)
            {
            }
            /// <summary>
            /// Total headers come from the column hierarchy. The matching body cells are requested
            /// with true as the final argument.
            /// </summary>
            public override ReportItem[] GetComponents(IComponent rootComponent)
            {
                if (!(rootComponent is Tablix tablix))
                    return Array.Empty<ReportItem>();
                var totals = tablix.TablixColumnHierarchy.TablixMembers
                    .GetGroupingTotals(Level, IncludeSublevels)
                    .Select(m => m.TablixHeader.CellContents?.ReportItem)
                    .Where(i => i != null)
                    .ToList();
                // Body cells are added only when there are totals at this level. Outside of saving,
                // calling GetComponents changes the model: those cells get a style that keeps only
                // format, alignment and padding.
                if (totals.Count > 0)
                {
                    var bodyCells = tablix.TablixBody.TablixRows.GetBodyCells(tablix.TablixColumnHierarchy.TablixMembers, Level, IncludeSublevels, true).ToList();
                    if (!SavingStyles)
                    foreach (var cell in bodyCells)
                    {
                        cell.Style = PreserveFunctionalStyle(cell.Style);
                    }
                    totals.AddRange(bodyCells);
                }
                return totals.ToArray();
            }
        }

        private class TablixHeaderCellNode : StyleNodeBase
        {
            public static readonly string StyleName = TablixStyleGroup.HeaderCell.ToString();

            public override string Name { get; } = StyleName;

            public TablixHeaderCellNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null) : base(value, evaluator, parent)
            {
            }
            /// <summary>
            /// The corner cells count as the tablix header. A tablix without a corner yields an
            /// empty array.
            /// </summary>
            public override ReportItem[] GetComponents(IComponent rootComponent)
            {
                if (!(rootComponent is Tablix tablix))
                    return Array.Empty<ReportItem>();
                var corner = tablix.TablixCorner;
                return corner?.TablixCornerRows.SelectMany(r => r.TablixCornerCell.Where(c => c.CellContents != null).Select(c => c.CellContents.ReportItem)).ToArray() ?? Array.Empty<ReportItem>();
            }
        }

        private class RowGroupingCellNode : LevelNodeBase
        {
            public static readonly string StyleName = TablixStyleGroup.RowGroupingCell.ToString();

            public override string Name { get; } = StyleName;

            public RowGroupingCellNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null, int level = 1) : base(value, evaluator, parent, level)
            {
            }
            /// <summary>
            /// Row-hierarchy counterpart of the column grouping node, selecting header items by
            /// level and sublevel flag.
            /// </summary>
            public override ReportItem[] GetComponents(IComponent rootComponent)
            {
                if (!(rootComponent is Tablix tablix))
                    return Array.Empty<ReportItem>();
                return tablix.TablixRowHierarchy.TablixMembers
                    .GetGroupingHeaders(Level, IncludeSublevels)
                    .Select(m => m.TablixHeader.CellContents?.ReportItem)
                    .Where(i => i != null)
                    .ToArray();
            }
        }

        private class RowGroupingStaticCellNode : LevelNodeBase
        {
            public static readonly string StyleName = TablixStyleGroup.RowGroupingStaticCell.ToString();

            public override string Name { get; } = StyleName;

            public RowGroupingStaticCellNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null, int level = 1) : base(value, evaluator, parent, level)
            {
            }
            /// <summary>
            /// Mirrors the column static node on the row hierarchy, passing false to GetBodyCells.
            /// Body cells are stripped to their functional style here as well, except while saving.
            /// </summary>
            public override ReportItem[] GetComponents(IComponent rootComponent)
            {
                if (!(rootComponent is Tablix tablix))
                    return Array.Empty<ReportItem>();
                var totals = tablix.TablixRowHierarchy.TablixMembers
                    .GetGroupingTotals(Level, IncludeSublevels)
                    .Select(m => m.TablixHeader.CellContents?.ReportItem)
                    .Where(i => i != null)
                    .ToList();
                if (totals.Count > 0)
                {
                    var bodyCells = tablix.TablixBody.TablixRows.GetBodyCells(tablix.TablixRowHierarchy.TablixMembers, Level, IncludeSublevels, false).ToList();
                    if (!SavingStyles)
                    foreach (var cell in bodyCells)
                    {
                        cell.Style = PreserveFunctionalStyle(cell.Style);
                    }
                    totals.AddRange(bodyCells);
                }
                return totals.ToArray();
            }
        }

        private class TablixRootNode : StyleNodeBase
        {
            public const string StyleName = "Tablix";

            public override string Name { get; } = StyleName;

            public TablixRootNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null) : base(value, evaluator, parent)
            {
            }

            /// <summary>
            /// Matches the tablix itself, so the kind-level style goes on the tablix item.
            /// </summary>
            public override ReportItem[] GetComponents(IComponent rootComponent) => rootComponent is Tablix tablix ? new Tablix[] { tablix } : Array.Empty<Tablix>();
        }

        /// <summary>
        /// Declaration order sets the order AddByOrder keeps among a tablix node's children, and so
        /// the order in which their styles are applied.
        /// </summary>
        internal enum TablixStyleGroup
        {
            HeaderCell,
            BodyCell,
            ColumnGroupingCell,
            ColumnGroupingStaticCell,
            RowGroupingCell,
            RowGroupingStaticCell,
        }

        internal enum TableStyleGroup
        {
            HeaderCell,
            FooterCell,
            DetailsCell,
            GroupingHeaderCell,
            GroupingFooterCell,
        }

        internal enum ChartStyleGroup
        {
            CustomPalette,
        }

        /// <summary>
        /// Base for nodes tied to a grouping level (1-based), whose matched items depend on Level
        /// and IncludeSublevels.
        /// </summary>
        private abstract class LevelNodeBase : StyleNodeBase, IIndentLevel
        {
            /// <summary>
            /// Set by each walker just before GetComponents is called, so it reflects the operation
            /// in progress.
            /// </summary>
            protected bool IncludeSublevels { get; set; }

            /// <summary>
            /// True only during SaveOriginalStyles; the static-cell nodes read it to avoid
            /// stripping body-cell styles while saving.
            /// </summary>
            protected bool SavingStyles { get; set; }

            public int Level { get; set; }

            protected LevelNodeBase(Style style, IStyleEvaluator evaluator, IStyleNode parent, int level)
                : base(style, evaluator, parent)
            {
                Level = level;
            }

            /// <summary>
            /// Only the deepest of the same-named siblings widens its match to deeper levels. With
            /// nodes at Level1 and Level3, Level1 styles only level 1 and Level3 styles level 3 and
            /// below.
            /// </summary>
            public override void ApplyStyle(IComponent rootComponent)
            {
                var indexGroup = Parent?.Children.Where(i => i is IIndentLevel && i.Name == Name).OfType<IIndentLevel>().OrderByDescending(n => n.Level).FirstOrDefault();
                IncludeSublevels = this == indexGroup;
                base.ApplyStyle(rootComponent);
            }

            /// <summary>
            /// A reset clears every level below this one as well.
            /// </summary>
            public override void ResetStyle(IComponent rootComponent)
            {
                IncludeSublevels = true;
                base.ResetStyle(rootComponent);
            }

            /// <summary>
            /// Saves every level and suppresses the body-cell style change that the static-cell
            /// nodes make during GetComponents.
            /// </summary>
            public override void SaveOriginalStyles(IComponent rootComponent, Dictionary<ReportItem, Style> savedStyles)
            {
                IncludeSublevels = true;
                SavingStyles = true;
                base.SaveOriginalStyles(rootComponent, savedStyles);
                SavingStyles = false;
            }
        }

        /// <summary>
        /// Node for one entry of the chart's custom palette, with Color as its 1-based position.
        /// </summary>
        private class ChartPaletteNode : StyleNodeBase, IColorPalette
        {
            public const string DefaultColor = "#000000";

            string IColorPalette.DefaultColor => DefaultColor;

            string[] IColorPalette.DefaultPalette => DefaultPalette;

            /// <summary>
            /// Fills palette slots below the target position. It has 12 entries; positions beyond
            /// that are padded with DefaultColor.
            /// </summary>
            public static readonly string[] DefaultPalette = new string[]
                {
                    DefaultColor, "#434342", "#FFFFFF", "#CDD7D9", "#797B7E", "#F96A1B", "#08A1D9", "#7C984A", "#C2AD8D", "#506E94", "#5F5F5F", "#969696",
                };

            public const string StyleName = nameof(ChartStyleGroup.CustomPalette);

            public int Color { get; set; }

            public override string Name { get; } = StyleName;

            public ChartPaletteNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null, int colorIndex = 1) : base(value, evaluator, parent)
            {
                Color = colorIndex;
            }

            /// <summary>
            /// Overrides the whole walk, so no items or children are visited. Switching a chart to
            /// the custom palette first clears the colors it had. The palette is then padded to
            /// Color entries and the entry at Color - 1 is replaced. For Color 3 on an empty
            /// palette, default entries 0 to 2 are added and entry 2 is then overwritten.
            /// </summary>
            public override void ApplyStyle(IComponent rootComponent)
            {
                if (!(rootComponent is Chart chart))
                    return;
                if (chart.Palette != Core.ReportItems.Chart.Definition.ChartPalette.CustomPalette)
                {
                    chart.Palette = Core.ReportItems.Chart.Definition.ChartPalette.CustomPalette;
                    chart.CustomPalette.Clear();
                }
                while (chart.CustomPalette.Count < Color)
                {
                    chart.CustomPalette.Add(DefaultPalette.ElementAtOrDefault(chart.CustomPalette.Count) ?? DefaultColor);
                }
                var colors = GetEvaluatedValue();
                chart.CustomPalette[Color - 1] = colors.Color;
            }

            /// <summary>
            /// Clears all custom colors, not only this node's entry, and does not visit children.
            /// </summary>
            public override void ResetStyle(IComponent rootComponent)
            {
                if (rootComponent is Chart chart)
                    chart.CustomPalette.Clear();
            }
        }

        private class ChartRootNode : StyleNodeBase
        {
            public const string StyleName = nameof(Chart);

            public override string Name { get; } = StyleName;

            public ChartRootNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null) : base(value, evaluator, parent)
            {
            }

            /// <summary>
            /// Matches the chart itself. Any other component matches nothing, so applying through
            /// this node stops immediately.
            /// </summary>
            public override ReportItem[] GetComponents(IComponent rootComponent)
            {
                if (!(rootComponent is Chart chart))
                    return Array.Empty<ReportItem>();
                return new Chart[] { chart };
            }
        }
    }
}
