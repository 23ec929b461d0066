/*
 * Builds and queries a tree of report styles for table, tablix and chart items, keyed by dotted
 * style names such as Table.DetailsCell.AlternationIndex2, and copies each node's evaluated style
 * onto the report items it matches. Build splits each style name at the separator. The first
 * segment selects or creates a top-level Table, Tablix or Chart node under the root, the second is
 * parsed as a group enum that picks a group-node class, and any further segments are numeric
 * settings (Level, Color or the alternation index). TryFindNode walks the same path and, when
 * several nodes of one group exist, keeps the lowest-weighted match from CheckSettings. All nodes
 * share one IStyleEvaluator, and the details-cell alternation styles are merged into a single node
 * that emits nested row-number IIF expressions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class StyleTree
    {
        #region fields

        /// <summary>
        /// Evaluator handed to the root and to every node that Build creates, so all nodes evaluate
        /// styles the same way.
        /// </summary>
        private readonly IStyleEvaluator _evaluator;

        #endregion

        #region ctor
        /// <summary>
        /// The given style becomes the root's Value; top-level nodes created from sub-style names
        /// such as Table.HeaderCell inherit it when no plain Table style has been seen yet.
        /// </summary>
        public StyleTree(Style value, IStyleEvaluator evaluator)
        {
            Root = new RootNode(value, evaluator);
            _evaluator = evaluator;
        }

        #endregion

        #region properties

        /// <summary>
        /// The root's Name is never set, so it stays null and contributes nothing to GetFullName.
        /// </summary>
        public IStyleNode Root { get; }

        #endregion

        #region public methods

        /// <summary>
        /// Styles are processed in the order given, and the first style for a given node and
        /// setting combination wins, because later exact duplicates are skipped in
        /// CreateNode&lt;T&gt;.
        /// </summary>
        public void Build(IEnumerable<Style> values)
        {
            // Clearing first makes Build repeatable; without it a second call would leave stale
            // group nodes that would block the new styles as duplicates.
            Root.Children.Clear();

            foreach (Style value in values)
                CreateNode(value, Root, _evaluator);
        }


        /// <summary>
        /// Resolves a dotted name to a node using a non-exact match, so a missing exact level falls
        /// back to the nearest lower one. Returns true with the root for a null or empty name.
        /// </summary>
        public bool TryFindNode(String name, out IStyleNode node)
        {
            node = Root;
            if (String.IsNullOrEmpty(name) || name.Equals(Root.Name, StringComparison.InvariantCultureIgnoreCase))
                return true;

            // For example, Tablix.RowGroupingCell.Level2 splits into the top-level name Tablix,
            // the group RowGroupingCell and the remaining settings [Level2].
            string[] names = name.Split(new[] { StyleNode.Separator });
            IEnumerable<String> names2 = names.Skip(2);
            String names1 = names.ElementAtOrDefault(1);

            string rootName = names[0];
            // The top-level match ignores case; if no child has that name, node is null and the
            // helper below returns false.
            node = Root.Children
                    .FirstOrDefault(c => c.Name.Equals(rootName, StringComparison.InvariantCultureIgnoreCase));
            return TryFindNode(names1, node, names2, out node);
        }
        #endregion

        #region help methods

        /// <summary>
        /// Dispatches on the top-level node's name prefix to the enum that names its groups. A null
        /// node fails, and a missing group name returns the top-level node itself.
        /// </summary>
        private static bool TryFindNode(String name1, IStyleNode node, IEnumerable<String> names2, out IStyleNode node2)
        {
            node2 = node;
            if (node == null)
                return false;

            if (String.IsNullOrEmpty(name1))
                return node2 != null;

            if (node.Name.StartsWith(TablixNode.StyleName, StringComparison.InvariantCultureIgnoreCase))
                return TryFindNode<TablixStyleGroup>(name1, node, names2, out node2);

            if (node.Name.StartsWith(TableNode.StyleName, StringComparison.InvariantCultureIgnoreCase))
                return TryFindNode<TableStyleGroup>(name1, node, names2, out node2);

            // For a node that is neither Tablix, Table nor Chart, this returns false while node2
            // still holds that node from the assignment above.
            return node.Name.StartsWith(ChartNode.StyleName, StringComparison.InvariantCultureIgnoreCase) &&
                   TryFindNode<ChartStyleGroup>(name1, node, names2, out node2);
        }

        /// <summary>
        /// Group names are parsed ignoring case; Enum.TryParse also accepts numeric strings, so "2"
        /// parses as the member with that value.
        /// </summary>
        private static bool TryFindNode<T>(String name1, IStyleNode node, IEnumerable<String> names2, out IStyleNode node2)
            where T : struct, Enum
        {
            // Lookups from TryFindNode are non-exact, so setting weights pick the closest node
            // instead of demanding an exact match.
            if (Enum.TryParse(name1, true, out T see))
                return TryFindGroupNode(node, see, names2, out node2, false);

            node2 = null;
            return false;
        }

        /// <summary>
        /// Finds the node of a tablix, table or chart style group under the given node; any other group finds none.
        /// </summary>
        private static bool TryFindGroupNode<T>(IStyleNode node, T group, IEnumerable<String> names, out IStyleNode node2, bool exact)
            where T : struct, Enum
        {
            // Pattern matching on the boxed generic value lets one method serve all three group
            // enums; T decides which family-specific finder runs.
            switch (group)
            {
                case TablixStyleGroup tablixGroup:
                    return TryFindTablixGroupNode(node, tablixGroup, names, out node2, exact);
                case TableStyleGroup tableGroup:
                    return TryFindTableGroupNode(node, tableGroup, names, out node2, exact);
                case ChartStyleGroup chartGroup:
                    return TryFindChartGroupNode(node, chartGroup, names, out node2, exact);
                default:
                    node2 = null;
                    return false;
            }
        }

        /// <summary>
        /// Creates the node of a tablix, table or chart style group; any other group gets none.
        /// </summary>
        private static IStyleNode CreateGroupNode<T>(Style style, IStyleNode node, T group, IStyleEvaluator evaluator)
            where T : struct, Enum
        {
            switch (group)
            {
                case TablixStyleGroup tablixGroup:
                    return CreateTablixGroupNode(style, node, tablixGroup, evaluator);
                case TableStyleGroup tableGroup:
                    return CreateTableGroupNode(style, node, tableGroup, evaluator);
                case ChartStyleGroup chartGroup:
                    return CreateChartGroupNode(style, node, chartGroup, evaluator);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Maps each tablix group to its node class; lookup is by runtime type among the parent's
        /// children, not by name.
        /// </summary>
        private static bool TryFindTablixGroupNode
            (IStyleNode node, TablixStyleGroup group, IEnumerable<String> names, out IStyleNode node2, bool exact)
        {
            switch (group)
            {
                case TablixStyleGroup.HeaderCell:
                    return TryFindNode<TablixHeaderCellNode>(node, names, out node2, exact);
                case TablixStyleGroup.BodyCell:
                    return TryFindNode<TablixBodyCellNode>(node, names, out node2, exact);
                case TablixStyleGroup.RowGroupingCell:
                    return TryFindNode<TablixRowGroupingNode>(node, names, out node2, exact);
                case TablixStyleGroup.RowGroupingStaticCell:
                    return TryFindNode<TablixRowGroupingStaticNode>(node, names, out node2, exact);
                case TablixStyleGroup.ColumnGroupingCell:
                    return TryFindNode<TablixColumnGroupingNode>(node, names, out node2, exact);
                case TablixStyleGroup.ColumnGroupingStaticCell:
                    return TryFindNode<TablixColumnGroupingStaticNode>(node, names, out node2, exact);
                default:
                    node2 = null;
                    return false;
            }
        }

        private static bool TryFindTableGroupNode
            (IStyleNode node, TableStyleGroup group, IEnumerable<String> names, out IStyleNode node2, bool exact)
        {
            switch (group)
            {
                case TableStyleGroup.HeaderCell:
                    return TryFindNode<HeaderCellNode>(node, names, out node2, exact);
                case TableStyleGroup.FooterCell:
                    return TryFindNode<FooterCellNode>(node, names, out node2, exact);
                case TableStyleGroup.DetailsCell:
                    return TryFindNode<DetailsCellNode>(node, names, out node2, exact);
                case TableStyleGroup.GroupingHeaderCell:
                    return TryFindNode<GroupingHeaderCellNode>(node, names, out node2, exact);
                case TableStyleGroup.GroupingFooterCell:
                    return TryFindNode<GroupingFooterCellNode>(node, names, out node2, exact);
                default:
                    node2 = null;
                    return false;
            }
        }

        private static bool TryFindChartGroupNode
            (IStyleNode node, ChartStyleGroup group, IEnumerable<String> names, out IStyleNode node2, bool exact)
        {
            switch (group)
            {
                case ChartStyleGroup.CustomPalette:
                    return TryFindNode<CustomPaletteNode>(node, names, out node2, exact);
                default:
                    node2 = null;
                    return false;
            }
        }

        /// <summary>
        /// Returns the child of type T whose settings give the smallest non-negative weight; on a
        /// tie the earlier child wins. Example: non-exact search for Level3 among level nodes 1, 2
        /// and 4 gives weights 2, 1 and failure, so level 2 is chosen.
        /// </summary>
        private static bool TryFindNode<T>(IStyleNode node, IEnumerable<String> names, out IStyleNode node2, bool exact)
            where T : IStyleNode
        {
            node2 = null;
            int weight = Int32.MaxValue;
            foreach (IStyleNode child in node.Children)
            {
                // A weight of exactly Int32.MaxValue could never be chosen, which in practice
                // cannot arise from the small level differences computed here.
                if (!(child is T tnode) || !CheckSettings(child, names, out int weight2, exact) || weight <= weight2)
                    continue;

                weight = weight2;
                node2 = child;
            }

            return node2 != null;
        }

        /// <summary>
        /// Routes a style by its name prefix to the matching top-level family; names with none of
        /// the three prefixes, empty names and names equal to this node's own name are ignored.
        /// </summary>
        private static void CreateNode(Style value, IStyleNode node, IStyleEvaluator evaluator)
        {
            if (String.IsNullOrEmpty(value.Name) || String.Equals(value.Name, node.Name))
                return;

            if (value.Name.StartsWith(TablixNode.StyleName, StringComparison.InvariantCultureIgnoreCase))
                CreateNode<TablixStyleGroup>(value, node, (c) => c is TablixNode, (v) => new TablixNode(v, evaluator, node), evaluator);
            else if (value.Name.StartsWith(TableNode.StyleName, StringComparison.InvariantCultureIgnoreCase))
                CreateNode<TableStyleGroup>(value, node, (c) => c is TableNode, (v) => new TableNode(v, evaluator, node), evaluator);
            else if (value.Name.StartsWith(ChartNode.StyleName, StringComparison.InvariantCultureIgnoreCase))
                CreateNode<ChartStyleGroup>(value, node, (c) => c is ChartNode, (v) => new ChartNode(v, evaluator, node), evaluator);
        }

        /// <summary>
        /// Ensures the top-level node exists, then parses the second name segment as a group of
        /// type T and, unless an exact match already exists, creates the group node, applies its
        /// settings and inserts it in enum order.
        /// </summary>
        private static void CreateNode<T>(Style value, IStyleNode node, Func<IStyleNode, bool> isValueFunc,
            Func<Style, IStyleNode> getNodeFunc, IStyleEvaluator evaluator) where T : struct, Enum
        {
            // At most one top-level node of each family is kept, found through the type test the
            // caller passes.
            var node2 = node.Children.FirstOrDefault(isValueFunc);
            if (node2 == null)
            {
                // A plain Table style becomes the node's own Value; a sub-style such as
                // Table.HeaderCell creates the Table node from the parent's style instead, and a
                // later plain Table style then hits the early return below and does not replace
                // it.
                Style nodeStyle = value.Name.Contains(StyleNode.Separator) ? node.Value : value;
                node2 = getNodeFunc(nodeStyle);
                node?.Children.Add(node2);
            }

            // A name equal to the top-level name carries no group, so nothing more is created.
            if (value.Name.Equals(node2.Name, StringComparison.InvariantCultureIgnoreCase))
                return;

            List<string> names = value.Name.Split(new[] { StyleNode.Separator }).ToList();
            // An unparseable or missing group segment ends processing; the top-level node created
            // above remains.
            if (!Enum.TryParse(names.ElementAtOrDefault(1), true, out T group))
                return;

            // Leaves only the setting segments, e.g. [Level2] for Tablix.RowGroupingCell.Level2;
            // Math.Min keeps this from throwing on shorter lists.
            names.RemoveRange(0, Math.Min(names.Count, 2));

            var node3 = default(IStyleNode);
            // An exact match means this style duplicates an existing node and settings, so it is
            // dropped and the first one kept.
            if (TryFindGroupNode(node2, group, names, out node3, true))
                return;

            var node1 = CreateGroupNode(value, node2, group, evaluator);
            // ApplySettings can return an already existing node (details-cell alternations merge
            // into one), which is why the membership check below is needed before adding.
            node1 = ApplySettings(node1, names);
            if (node2.Children.All(n => n != node1))
            {
                // Ordering uses the node's Name parsed as T, which matches the enum member names
                // that the group nodes use as their names.
                if (Enum.TryParse(node1.Name, true, out T newGroup))
                    AddByOrder(node1, node2.Children, newGroup);
                else
                    node2.Children.Add(node1);
            }
        }

        /// <summary>
        /// Inserts the item before the first child whose name parses to a larger enum value, so
        /// siblings follow the enum order. Example: tablix children HeaderCell(0) and
        /// RowGroupingCell(4) with ColumnGroupingCell(2) added gives insertion at index 1.
        /// </summary>
        private static void AddByOrder<T>(IStyleNode item, IList<IStyleNode> list, T order) where T : struct, Enum
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (Enum.TryParse(list[i].Name, true, out T otherOrder))
                {
                    // Equal values are passed over, so several level nodes of one group keep their
                    // insertion order; children whose names do not parse are skipped.
                    if (Convert.ToInt32(otherOrder) <= Convert.ToInt32(order))
                        continue;

                    list.Insert(i, item);
                    return;
                }
            }

            // Reached when no child sorts after the item, including an empty list.
            list.Add(item);
        }

        /// <summary>
        /// Builds the node class for a tablix group, each parented to the Tablix node and created
        /// with level or colour 1 until ApplySettings changes it.
        /// </summary>
        private static IStyleNode CreateTablixGroupNode(Style style, IStyleNode node, TablixStyleGroup group, IStyleEvaluator evaluator)
        {
            switch (group)
            {
                case TablixStyleGroup.HeaderCell:
                    return new TablixHeaderCellNode(style, evaluator, node);
                case TablixStyleGroup.BodyCell:
                    return new TablixBodyCellNode(style, evaluator, node);
                case TablixStyleGroup.RowGroupingCell:
                    return new TablixRowGroupingNode(style, evaluator, node);
                case TablixStyleGroup.RowGroupingStaticCell:
                    return new TablixRowGroupingStaticNode(style, evaluator, node);
                case TablixStyleGroup.ColumnGroupingCell:
                    return new TablixColumnGroupingNode(style, evaluator, node);
                case TablixStyleGroup.ColumnGroupingStaticCell:
                    return new TablixColumnGroupingStaticNode(style, evaluator, node);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds the node class for a table group under the Table node; DetailsCell gets the
        /// alternation-aware node.
        /// </summary>
        private static IStyleNode CreateTableGroupNode(Style style, IStyleNode node, TableStyleGroup group, IStyleEvaluator evaluator)
        {
            switch (group)
            {
                case TableStyleGroup.HeaderCell:
                    return new HeaderCellNode(style, evaluator, node);
                case TableStyleGroup.FooterCell:
                    return new FooterCellNode(style, evaluator, node);
                case TableStyleGroup.DetailsCell:
                    return new DetailsCellNode(style, evaluator, node);
                case TableStyleGroup.GroupingHeaderCell:
                    return new GroupingHeaderCellNode(style, evaluator, node);
                case TableStyleGroup.GroupingFooterCell:
                    return new GroupingFooterCellNode(style, evaluator, node);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only the custom palette group has a node class for charts.
        /// </summary>
        private static IStyleNode CreateChartGroupNode(Style style, IStyleNode node, ChartStyleGroup group, IStyleEvaluator evaluator)
        {
            switch (group)
            {
                case ChartStyleGroup.CustomPalette:
                    return new CustomPaletteNode(style, evaluator, node);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Scores a node against the setting names: the result is false if any setting rejects the
        /// node (negative), otherwise weight is the sum of the per-setting weights. An empty list
        /// passes with weight 0, except that an alternation node is then checked against its bare
        /// setting name.
        /// </summary>
        private static bool CheckSettings(IStyleNode node, IEnumerable<String> names, out int weight, bool exact)
        {
            weight = 0;
            if (node is IAlternationNode anode)
            {
                // The bare setting name has no number, so it parses as index 0, which
                // GetAlternatingValues maps to the node's base Value; an exact lookup therefore
                // fails only when that Value is null.
                if (!names.Any())
                {
                    weight = CheckSetting(node, anode.SettingName, exact);
                    return weight >= 0;
                }
            }

            // A node that is neither level, alternation nor colour rejects every setting, so such
            // groups match only when no settings are given.
            foreach (string name in names)
            {
                int weight2 = CheckSetting(node, name, exact);
                if (weight2 < 0)
                    return false;

                weight += weight2;
            }

            return true;
        }

        /// <summary>
        /// Gives one setting's weight: negative rejects, zero is neutral, positive ranks. Level is
        /// tested first, so a node that is both level and alternation is judged only by its level.
        /// </summary>
        private static int CheckSetting(IStyleNode node, string name, bool exact)
        {
            switch (node)
            {
                case ILevelNode lnode:
                    // Exact mode needs the same level. Non-exact mode returns requested minus node
                    // level, so a node above the requested level is rejected, and closer lower
                    // levels score lower.
                    return CheckValue(name, "Level", (v) => exact && v != lnode.Level ? -1 : v - lnode.Level);
                case IAlternationNode anode:
                    // Non-exact lookups accept any alternation node; exact ones need a style
                    // already stored at that index, which makes a repeated index count as a
                    // duplicate.
                    return exact ? CheckValue(name, anode.SettingName, (v) => anode.GetAlternatingValues(v) == null ? -1 : 0) : 0;
                case IColorNode cnode:
                    // Colour slots must match exactly in both modes.
                    return CheckValue(name, "Color", (v) => cnode.Color == v ? 0 : -1);
                default:
                    return -1;
            }
        }

        /// <summary>
        /// A setting that does not start with the prefix is neutral (0), so unrelated settings such
        /// as Color on a level node do not reject it.
        /// </summary>
        private static int CheckValue(string name, string prefix, Func<int, int> calc)
        {
            if (!name.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))
                return 0;

            // A missing or non-numeric suffix leaves v at 0, e.g. Level alone is scored as level
            // 0.
            int.TryParse(name.Substring(prefix.Length), out int v);
            return calc == null ? -1 : calc(v);
        }

        /// <summary>
        /// Writes the setting values into a newly created group node. A null node passes through,
        /// and an alternation node given no settings is treated as index 1.
        /// </summary>
        private static IStyleNode ApplySettings(IStyleNode node, IEnumerable<String> names)
        {
            if (node == null)
                return null;

            if (!names.Any())
            {
                if (node is IAlternationNode anode)
                    node = ApplySetting(node, anode.SettingName + "1");
            }

            foreach (string name in names)
                node = ApplySetting(node, name);

            return node;
        }

        /// <summary>
        /// Applies one setting to the node. For alternation nodes it may return a different,
        /// already existing node into which the new style was merged.
        /// </summary>
        private static IStyleNode ApplySetting(IStyleNode node, string name)
        {
            if (node is IAlternationNode anode)
            {
                // A non-exact search under the parent finds any existing details-cell node, so
                // every alternation index ends up stored on that single node.
                if (TryFindNode(node.Name, node.Parent, Array.Empty<string>(), out IStyleNode fnode) && fnode is IAlternationNode fanode)
                    anode = fanode;

                // Indices below 1 are clamped to 1; the new node's own Value is the style stored
                // at that index.
                ApplyValue(name, anode.SettingName, (v) => anode.SetAlternation(Math.Max(1, v), node.Value));
                node = (IStyleNode)anode;
            }

            // Levels and colour slots are clamped to at least 1, so Level0 becomes level 1.
            if (node is ILevelNode lnode)
                ApplyValue(name, "Level", (v) => lnode.Level = Math.Max(1, v));

            if (node is IColorNode cnode)
                ApplyValue(name, "Color", (v) => cnode.Color = Math.Max(1, v));

            return node;
        }

        /// <summary>
        /// Only a matching prefix with a numeric suffix applies a value; otherwise the node keeps
        /// its constructor default.
        /// </summary>
        private static void ApplyValue(string name, string prefix, Action<int> apply)
        {
            if (name.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))
            {
                if (int.TryParse(name.Substring(prefix.Length), out int v))
                    apply(v);
            }
        }

        #endregion

        #region nested types

        /// <summary>
        /// Base for all nodes: holds the style, parent and children, and walks report items for
        /// reset, save and apply. Subclasses choose their items by overriding GetComponents.
        /// </summary>
        private abstract class StyleNode : IStyleNode
        {
            #region fields

            /// <summary>
            /// Splits style names into top-level, group and setting segments and joins full names.
            /// </summary>
            public const char Separator = '.';
            private readonly IStyleEvaluator _evaluator;

            #endregion

            #region propeties

            /// <summary>
            /// Not set here, so it is null unless a subclass overrides it; only RootNode relies on
            /// this.
            /// </summary>
            public virtual string Name { get; }

            /// <summary>
            /// Can be replaced by subclasses; DetailsCellNode sets it to null or to its index-1
            /// style.
            /// </summary>
            public Style Value { get; protected set; }

            public IStyleNode Parent { get; }

            public IList<IStyleNode> Children { get; } = new List<IStyleNode>();

            #endregion

            #region ctor
            public StyleNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null)
            {
                Value = value;
                Parent = parent;
                _evaluator = evaluator;
            }

            #endregion

            #region public methods
            /// <summary>
            /// Evaluates Value through the shared evaluator, or through a subclass override of
            /// EvaluateStyle.
            /// </summary>
            public StyleValueSet GetEvaluatedValue()
            {
                return EvaluateStyle(Value);
            }

            /// <summary>Clears the styles of this node's items and of its children's.</summary>
            public virtual void ResetStyle(IComponent rootComponent)
            {
                // A subclass may return null from GetComponents, which the null-coalescing
                // fallback absorbs.
                foreach (var item in GetComponents(rootComponent) ?? new ReportItem[0])
                    item.Style = new Style();
                foreach (var child in Children)
                    child.ResetStyle(rootComponent);
            }

            /// <summary>Records the current styles of this node's items and of its children's.</summary>
            public virtual void SaveOriginalStyles(IComponent rootComponent, Dictionary<ReportItem, Style> savedStyles)
            {
                foreach (var item in GetComponents(rootComponent) ?? new ReportItem[0])
                    savedStyles[item] = item.Style;
                foreach (var child in Children)
                    child.SaveOriginalStyles(rootComponent, savedStyles);
            }

            /// <summary>
            /// The default matches no items, so ApplyStyle on such a node (the root, for one) stops
            /// before reaching its children.
            /// </summary>
            public virtual ReportItem[] GetComponents(IComponent value)
            {
                return Array.Empty<ReportItem>();
            }

            /// <summary>
            /// Copies this node's style onto each matched item and then recurses into children with
            /// the same original component, not with the matched items.
            /// </summary>
            public virtual void ApplyStyle(IComponent value)
            {
                var components = GetComponents(value);
                // With no matched items the children are not visited either, so a Table node under
                // a chart component styles nothing.
                if (components == null || components.Length == 0)
                    return;

                foreach (var component in components)
                    StyleApplier.ApplyStyleTo(this, component.Style);

                foreach (var node in Children)
                    node.ApplyStyle(value);
            }
            /// <summary>
            /// Joins ancestor names with the separator, skipping the root's null name; e.g. a
            /// DetailsCell node under Table yields Table.DetailsCell.
            /// </summary>
            public string GetFullName()
            {
                string parentFullName = Parent?.GetFullName();
                if (String.IsNullOrEmpty(parentFullName))
                    return Name;

                return parentFullName + Separator + Name;
            }
            #endregion

            #region help methods

            /// <summary>
            /// Overridable hook through which every evaluation of this node passes.
            /// </summary>
            protected virtual StyleValueSet EvaluateStyle(Style style)
            {
                return _evaluator.EvaluateStyle(style);
            }
            #endregion
        }

        /// <summary>
        /// Top of the tree; it has no parent, no name and no matched items.
        /// </summary>
        private class RootNode : StyleNode
        {
            #region ctor
            public RootNode(Style value, IStyleEvaluator evaluator) : base(value, evaluator, null)
            {
            }

            #endregion
        }

        /// <summary>
        /// Base for groups that exist once per nesting level; Level starts from the constructor and
        /// is changed by ApplySettings.
        /// </summary>
        private abstract class LevelStyleNode : StyleNode, ILevelNode
        {
            #region propeties

            /// <summary>
            /// Set by ApplyStyle just before GetComponents runs; subclasses use it to include the
            /// levels below their own.
            /// </summary>
            protected bool IncludeSublevels { get; set; }

            public int Level { get; set; }

            #endregion

            #region ctor
            protected LevelStyleNode(Style value, IStyleEvaluator evaluator, IStyleNode parent, int level) : base(value, evaluator, parent)
            {
                Level = level;
            }

            #endregion

            #region help methods

            /// <summary>
            /// Finds among same-named siblings the one with the highest Level; only that node also
            /// styles deeper levels. With levels 1 and 2 present, level 2 styles levels 2 and
            /// deeper, and level 1 only its own.
            /// </summary>
            public override void ApplyStyle(IComponent value)
            {
                var node = Parent?.Children
                    .Where(child => child is ILevelNode dchild && child.Name == Name)
                    .OfType<ILevelNode>().OrderByDescending(cn => cn.Level).FirstOrDefault();

                // Must run before base.ApplyStyle, since GetComponents reads IncludeSublevels.
                IncludeSublevels = this == node;

                base.ApplyStyle(value);
            }
            #endregion
        }

        /// <summary>
        /// Sets one slot of a chart's custom palette; Color is the 1-based slot number.
        /// </summary>
        private class CustomPaletteNode : StyleNode, IColorNode
        {
            #region fields

            public static readonly string StyleName = ChartStyleGroup.CustomPalette.ToString();

            /// <summary>
            /// Default colours used by position when the palette is padded; slots past its end fall
            /// back to DefaultColor.
            /// </summary>
            public static readonly String[] DefaultPalette = new String[]
            {
                "#000000", "#434342", "#FFFFFF", "#CDD7D9", "#797B7E", "#F96A1B", "#08A1D9", "#7C984A", "#C2AD8D", "#506E94", "#5F5F5F", "#969696"
            };

            public const string DefaultColor = "#000000";

            #endregion

            #region propeties
            string IColorNode.DefaultColor => DefaultColor;

            String[] IColorNode.DefaultPalette => DefaultPalette;

            /// <summary>
            /// 1-based slot index; ApplySetting clamps it to at least 1, so Color - 1 below is
            /// never negative from that path.
            /// </summary>
            public int Color { get; set; }

            public override string Name { get; } = StyleName;
            #endregion

            #region ctor
            public CustomPaletteNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null, int color = 1) : base(value, evaluator, parent)
            {
                Color = color;
            }

            #endregion

            #region public methods

            /// <summary>
            /// Receives the same component passed to the chart node, so it acts only when that is a
            /// chart and does not recurse into children.
            /// </summary>
            public override void ApplyStyle(IComponent value)
            {
                if (!(value is GrapeCity.ActiveReports.PageReportModel.DV.Chart chart))
                    return;

                // Switching to the custom palette discards any existing custom entries, so the
                // padding below starts from an empty list.
                if (chart.Palette != ChartPalette.Custom)
                {
                    chart.Palette = ChartPalette.Custom;
                    chart.CustomPalette.Clear();
                }

                // Pads the palette up to this slot, filling each new entry with the default colour
                // for its position (or black past the table's end); the slot itself is then
                // overwritten.
                while (chart.CustomPalette.Count < Color)
                    chart.CustomPalette.Add((ExpressionInfo)(DefaultPalette.ElementAtOrDefault(chart.CustomPalette.Count) ?? DefaultColor));

                // The evaluated Color of this node's style replaces the entry at Color - 1, for
                // example slot 3 writes index 2.
                var value2 = GetEvaluatedValue();
                chart.CustomPalette[Color - 1] = (ExpressionInfo)value2.Color;
            }
            #endregion
        }

        /// <summary>
        /// Top-level node for chart styles; its only item is the chart itself.
        /// </summary>
        private class ChartNode : StyleNode
        {
            #region fields

            public const string StyleName = "Chart";
            #endregion

            #region propeties

            public override string Name { get; } = StyleName;
            #endregion

            #region ctor
            public ChartNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null) : base(value, evaluator, parent)
            {
            }

            #endregion

            #region public methods

            public override ReportItem[] GetComponents(IComponent value)
            {
                return value is GrapeCity.ActiveReports.PageReportModel.DV.Chart chart ? new ReportItem[] { chart } : new ReportItem[0];
            }
            #endregion
        }

        /// <summary>
        /// Top-level node for table styles; its only item is the table.
        /// </summary>
        private class TableNode : StyleNode
        {
            #region fields

            public const string StyleName = "Table";
            #endregion

            #region propeties

            public override string Name { get; } = StyleName;
            #endregion

            #region ctor
            public TableNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null) : base(value, evaluator, parent)
            {
            }

            #endregion

            #region public methods

            public override ReportItem[] GetComponents(IComponent value)
            {
                // A Table[] is returned through array covariance as ReportItem[] when the
                // component is not a table.
                return value is Table tv ? new ReportItem[] { tv } : Array.Empty<Table>();
            }
            #endregion
        }

        /// <summary>
        /// Top-level node for tablix styles; its only item is the tablix.
        /// </summary>
        private class TablixNode : StyleNode
        {
            #region fields

            public const string StyleName = "Tablix";
            #endregion

            #region propeties

            public override string Name { get; } = StyleName;
            #endregion

            #region ctor
            public TablixNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null) : base(value, evaluator, parent)
            {
            }

            #endregion

            #region public methods

            public override ReportItem[] GetComponents(IComponent value)
            {
                return value is Tablix tv ? new ReportItem[] { tv } : Array.Empty<Tablix>();
            }
            #endregion
        }

        /// <summary>
        /// Styles the report item inside every tablix body cell that has contents.
        /// </summary>
        private class TablixBodyCellNode : StyleNode
        {
            #region fields

            public static readonly string StyleName = TablixStyleGroup.BodyCell.ToString();
            #endregion

            #region propeties

            public override string Name { get; } = StyleName;

            #endregion

            #region ctor
            public TablixBodyCellNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null) : base(value, evaluator, parent)
            {
            }

            #endregion

            #region public methods

            public override ReportItem[] GetComponents(IComponent value)
            {
                if (!(value is Tablix tv))
                    return new ReportItem[0];

                return tv.TablixBody.TablixRows.SelectMany(ttr => ttr.TablixCells.Where(ttc => ttc.CellContents != null)
                    .Select(ttc => ttc.CellContents.ReportItem)).ToArray();
            }
            #endregion

        }

        /// <summary>
        /// Styles column grouping header cells at its Level, and also deeper levels when
        /// IncludeSublevels is set.
        /// </summary>
        private class TablixColumnGroupingNode : LevelStyleNode
        {
            #region fields

            public static readonly string StyleName = TablixStyleGroup.ColumnGroupingCell.ToString();
            #endregion

            #region propeties

            public override string Name { get; } = StyleName;

            #endregion

            #region ctor

            public TablixColumnGroupingNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null, int level = 1) : base(value, evaluator, parent, level)
            {
            }

            #endregion

            #region public methods

            public override ReportItem[] GetComponents(IComponent value)
            {
                if (!(value is Tablix tv))
                    return new ReportItem[0];

                // Headers without cell contents or with no report item are dropped.
                return TablixHelpers.GetGroupingHeaders(tv.TablixColumnHierarchy.TablixMembers, Level, IncludeSublevels)
                    .Select(ctm => ctm.TablixHeader.CellContents?.ReportItem)
                    .Where(t => t != null).ToArray();
            }
            #endregion
        }

        /// <summary>
        /// Styles static total cells in the column hierarchy at its level, plus the body cells
        /// under them.
        /// </summary>
        private class TablixColumnGroupingStaticNode : LevelStyleNode
        {
            #region fields

            public static readonly string StyleName = TablixStyleGroup.ColumnGroupingStaticCell.ToString();
            #endregion

            #region propeties

            public override string Name { get; } = StyleName;

            #endregion

            #region ctor
            public TablixColumnGroupingStaticNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null, int level = 1) : base(value, evaluator, parent, level)
            {
            }

            #endregion

            #region public methods

            public override ReportItem[] GetComponents(IComponent value)
            {
                if (!(value is Tablix tv))
                    return Array.Empty<ReportItem>();

                var totals = TablixHelpers.GetGroupingTotals(tv.TablixColumnHierarchy.TablixMembers, Level, IncludeSublevels)
                    .Select(t => t.TablixHeader.CellContents?.ReportItem)
                    .Where(t => t != null).ToList();

                // Body cells are added only when some total header exists for this level.
                if (totals.Count > 0)
                {
                    var cels = TablixHelpers.GetBodyCells(tv.TablixBody.TablixRows, tv.TablixColumnHierarchy.TablixMembers, Level, IncludeSublevels, true).ToList();
                    // Fetching components also replaces each of these body cells' style with a new
                    // empty Style, so every caller of this method changes them.
                    foreach (var cel in cels)
                         cel.Style = new Style();

                    totals.AddRange(cels);                     
                }  
                
                return totals.ToArray();
            }
            #endregion
        }

        /// <summary>
        /// Styles the report items inside the tablix corner cells; a tablix without a corner yields
        /// none.
        /// </summary>
        private class TablixHeaderCellNode : StyleNode
        {
            #region fields

            public static readonly string StyleName = TablixStyleGroup.HeaderCell.ToString();
            #endregion

            #region propeties

            public override string Name { get; } = StyleName;

            #endregion

            #region ctor
            public TablixHeaderCellNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null) : base(value, evaluator, parent)
            {
            }

            #endregion

            #region public methods

            public override ReportItem[] GetComponents(IComponent value)
            {
                if (!(value is Tablix tv))
                    return new ReportItem[0];

                return tv.TablixCorner?.TablixCornerRows.SelectMany(ttr => ttr.TablixCornerCell
                        .Where(ttc => ttc.CellContents != null).Select(ttc => ttc.CellContents.ReportItem))
                    .ToArray() ?? new ReportItem[0];
            }

            #endregion
        }

        /// <summary>
        /// Row-hierarchy counterpart of the column grouping node.
        /// </summary>
        private class TablixRowGroupingNode : LevelStyleNode
        {
            #region fields
            public static readonly string StyleName = TablixStyleGroup.RowGroupingCell.ToString();
            #endregion

            #region propeties

            public override string Name { get; } = StyleName;

            #endregion

            #region ctor
            public TablixRowGroupingNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null, int level = 1) : base(value, evaluator, parent, level)
            {
            }

            #endregion

            #region public methods

            public override ReportItem[] GetComponents(IComponent value)
            {
                if (!(value is Tablix tv))
                    return new ReportItem[0];

                return TablixHelpers.GetGroupingHeaders(tv.TablixRowHierarchy.TablixMembers, Level, IncludeSublevels)
                    .Select(ctm => ctm.TablixHeader.CellContents?.ReportItem)
                    .Where(t => t != null).ToArray();
            }

            #endregion
        }

        /// <summary>
        /// Row-hierarchy counterpart of the static column node; it too clears the styles of the
        /// body cells it returns.
        /// </summary>
        private class TablixRowGroupingStaticNode : LevelStyleNode
        {
            #region fields

            public static readonly string StyleName = TablixStyleGroup.RowGroupingStaticCell.ToString();
            #endregion

            #region propeties

            public override string Name { get; } = StyleName;

            #endregion

            #region ctor
            public TablixRowGroupingStaticNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null, int level = 1) : base(value, evaluator, parent, level)
            {
            }

            #endregion

            #region public methods

            public override ReportItem[] GetComponents(IComponent value)
            {
                if (!(value is Tablix tv))
                    return Array.Empty<ReportItem>();

                var totals = TablixHelpers.GetGroupingTotals(tv.TablixRowHierarchy.TablixMembers, Level, IncludeSublevels)
                    .Select(t => t.TablixHeader.CellContents?.ReportItem)
                    .Where(t => t != null).ToList();

                if (totals.Count > 0)
                {
                    // The final false selects the row orientation of TablixHelpers.GetBodyCells,
                    // where the column node passes true.
                    var cels = TablixHelpers.GetBodyCells(tv.TablixBody.TablixRows, tv.TablixRowHierarchy.TablixMembers, Level, IncludeSublevels, false).ToList();
                    foreach (var cel in cels)
                        cel.Style = new Style();

                    totals.AddRange(cels);
                }

                return totals.ToArray();
            }
            #endregion
        }

        /// <summary>
        /// Styles every report item in the table header rows; no header yields none.
        /// </summary>
        private class HeaderCellNode : StyleNode
        {
            #region fields

            public static readonly string StyleName = TableStyleGroup.HeaderCell.ToString();
            #endregion

            #region propeties

            public override string Name { get; } = StyleName;
            #endregion

            #region ctor
            public HeaderCellNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null) : base(value, evaluator, parent)
            {
            }

            #endregion

            #region public methods

            public override ReportItem[] GetComponents(IComponent value)
            {
                if (!(value is Table tv))
                    return new ReportItem[0];

                return tv.Header?.TableRows.SelectMany(tr => tr.TableCells.SelectMany(ttc => ttc.ReportItems)).ToArray() ?? new ReportItem[0];
            }
            #endregion
        }

        /// <summary>
        /// Styles every report item in the table footer rows; no footer yields none.
        /// </summary>
        private class FooterCellNode : StyleNode
        {
            #region fields

            public static readonly string StyleName = TableStyleGroup.FooterCell.ToString();
            #endregion

            #region propeties

            public override string Name { get; } = StyleName;
            #endregion

            #region ctor
            public FooterCellNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null) : base(value, evaluator, parent)
            {
            }

            #endregion

            #region public methods

            public override ReportItem[] GetComponents(IComponent value)
            {
                if (!(value is Table tv))
                    return new ReportItem[0];

                return tv.Footer?.TableRows.SelectMany(tr => tr.TableCells.SelectMany(ttc => ttc.ReportItems)).ToArray() ?? new ReportItem[0];
            }
            #endregion

        }

        /// <summary>
        /// Details-cell node that stores one style per alternation index and turns them into
        /// row-number based expressions. Index 1 is the base style, and index k styles rows whose
        /// number is a multiple of k.
        /// </summary>
        private class DetailsCellNode : StyleNode, IAlternationNode
        {
            #region fields

            public static readonly string StyleName = TableStyleGroup.DetailsCell.ToString();
            private const string SettingName = "AlternationIndex";
            private readonly String _styleName = SettingName;
            /// <summary>
            /// Exposes the setting prefix that CheckSettings and ApplySettings use for the
            /// alternation index.
            /// </summary>
            String IAlternationNode.SettingName => _styleName;

            /// <summary>
            /// Filled with the index, the expression for the other rows and the value for rows
            /// where RowNumber Mod index is 0.
            /// </summary>
            private const String ExpressionTemplate = "IIF(RowNumber(Nothing) Mod {0}, {1}, \"{2}\")";

            /// <summary>
            /// Alternation index to style; indices are at least 1 because SetAlternation callers
            /// clamp them.
            /// </summary>
            private readonly Dictionary<int, Style> _styles = new Dictionary<int, Style>();
            /// <summary>
            /// Cache of evaluated styles by index, filled lazily by EvaluateStyles and emptied on
            /// every change.
            /// </summary>
            private readonly Dictionary<int, StyleValueSet> _styleValues = new Dictionary<int, StyleValueSet>();
            #endregion

            #region propeties

            public override string Name { get; } = StyleName;
            /// <summary>
            /// Highest alternation index stored so far; starts at 1.
            /// </summary>
            public int MaxIndex { get; private set; } = 1;
            #endregion

            #region ctor
            public DetailsCellNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null) : base(value, evaluator, parent)
            {
            }

            #endregion

            #region public methods

            /// <summary>
            /// Returns per-property bindings. Without alternations beyond index 1 these are the
            /// plain evaluated values; otherwise each property that varies gets a nested IIF
            /// expression prefixed with an equals sign.
            /// </summary>
            public IList<StyleBinding> GetStyleExpressions()
            {
                // The && binds tighter: no stored styles, or exactly one stored style at index 1.
                if (_styles.Count == 0 || _styles.Count == 1 && _styles.ContainsKey(1))
                    return GetEvaluatedValue().ToList();

                var values = GetEvaluatedValues();
                var result = new List<StyleBinding>();
                foreach (var value in values)
                {
                    // The value at the smallest index, normally index 1, is the fallback for rows
                    // that no higher index claims.
                    var mine = value.Value[value.Value.Keys.Min()];
                    // Highest index first, so the highest index becomes the outermost IIF and wins
                    // for rows divisible by several indices.
                    var items = value.Value.OrderByDescending(a => a.Key).GetEnumerator();
                    string newValue = CombineValues(value.Value, items, mine);
                    // A result that differs from the base value is an expression, so it is marked
                    // with a leading equals sign; an unchanged value stays a literal.
                    if (!String.Equals(newValue, mine))
                        newValue = "=" + newValue;

                    var style = new StyleBinding(value.Key, newValue);
                    result.Add(style);
                }

                return result;
            }
            /// <summary>
            /// Index 1 or below with no stored style falls back to the base Value. An index with no
            /// stored style returns null, which makes exact lookups treat it as absent.
            /// </summary>
            public StyleValueSet GetAlternatingValues(int index)
            {
                if (index <= 1 && !_styles.TryGetValue(index, out _) && Value != null)
                    return EvaluateStyle(Value);

                if (!_styles.TryGetValue(index, out var style))
                    return null;

                return EvaluateStyle(style);
            }

            public void SetAlternation(int index, Style style)
            {
                // The first stored alternation being above 1 means the constructor's Value came
                // from that index's style, so the base is cleared.
                if (_styles.Count == 0 && index > 1)
                    Value = null;

                // The index-1 style becomes the base when there is none; a second index-1 style
                // only replaces the stored entry, not Value.
                if (Value == null && index == 1)
                    Value = style;

                if (_styles.ContainsKey(index))
                    _styles[index] = style;
                else
                    _styles.Add(index, style);

                if (index > MaxIndex)
                    MaxIndex = index;

                // Invalidates the cached evaluations so the next expression build sees the new
                // style.
                _styleValues.Clear();
            }

            public override ReportItem[] GetComponents(IComponent value)
            {
                if (!(value is Table table))
                    return new ReportItem[0];

                // Returns null when the table has no details section; ResetStyle and
                // SaveOriginalStyles coalesce it, and ApplyStyle checks for it.
                return table.Details?.TableRows
                    .SelectMany(tr => tr.TableCells.SelectMany(ttc => ttc.ReportItems))
                    .ToArray();
            }
            #endregion

            #region help methods

            /// <summary>
            /// Builds property name to index to expression strings for every default property.
            /// Index 1 is seeded from the default when absent, and an index is recorded only when
            /// it differs from index 1.
            /// </summary>
            private Dictionary<String, Dictionary<int, String>> GetEvaluatedValues()
            {
                EvaluateStyles();
                var result = new Dictionary<String, Dictionary<int, String>>();

                foreach (var value in _styleValues.OrderBy(a => a.Key))
                {
                    int index = value.Key;
                    var vstyle = value.Value;
                    foreach (var field in StyleValueSet.Defaults)
                    {
                        String name = field.Key;
                        if (!result.TryGetValue(name, out var values))
                        {
                            values = new Dictionary<int, string>();
                            result.Add(name, values);
                        }

                        // Guarantees an index-1 entry, so CombineValues always has a base to fall
                        // back on.
                        if (index > 1 && !values.ContainsKey(1))
                        {
                            if (StyleApplier.TryCreateExpression(field.Value, out var expression))
                                values.Add(1, expression.Expression);
                        }

                        // Unmodified properties take the default value, so equal entries are then
                        // dropped by the check below.
                        if (StyleApplier.TryCreateExpression(vstyle.IsModified(name) ? vstyle[name].Value : field.Value, out var vexpression))
                        {
                            // Storing only differences keeps the IIF chain short; e.g. index 2
                            // matching index 1 adds no entry.
                            if (!values.TryGetValue(1, out var vexpression1) || !String.Equals(vexpression1, vexpression.Expression))
                                values.Add(index, vexpression.Expression);
                        }
                    }
                }

                // Default expressions per property, used to drop properties that never leave their
                // default.
                var defaults = StyleValueSet.Defaults
                    .ToDictionary(a => a.Key, a =>
                    {
                        return StyleApplier.TryCreateExpression(a.Value, out var expression) ? expression.Expression : null;
                    });

                // Keeps a property when it has alternations or its single value differs from the
                // default.
                return result.Where(a => a.Value.Count > 1 || !String.Equals(a.Value.Values.FirstOrDefault(), defaults[a.Key]))
                    .ToDictionary(a => a.Key, a => a.Value);
            }

            private void EvaluateStyles()
            {
                // A non-empty cache is reused; SetAlternation empties it on every change.
                if (_styleValues.Count > 0)
                    return;

                foreach (var style in _styles)
                {
                    int index = style.Key;
                    StyleValueSet values = EvaluateStyle(style.Value);
                    _styleValues[index] = values;
                }
            }

            /// <summary>
            /// Folds entries from highest index down into nested IIFs. Example: {1:A, 2:B, 3:C}
            /// gives IIF(RowNumber(Nothing) Mod 3, IIF(RowNumber(Nothing) Mod 2, "A", "B"), "C").
            /// </summary>
            private static string CombineValues(Dictionary<int, string> values, IEnumerator<KeyValuePair<int, string>> enumerator, string name)
            {
                if (!enumerator.MoveNext())
                    return name;

                var item = enumerator.Current;
                // Index 1 is the fallback already carried in name, so it adds no IIF layer.
                if (item.Key <= 1)
                    return CombineValues(values, enumerator, name);

                // The fallback passed inward is requoted after stripping existing quotes, so the
                // base literal is wrapped exactly once.
                string value = CombineValues(values, enumerator, "\"" + name.Trim(new[] { '"' }) + "\"");
                string entry = item.Value;
                // An entry equal to the fallback needs no condition and is returned as is.
                if (String.Equals(name, entry))
                    return entry;

                return String.Format(ExpressionTemplate, item.Key, value, entry);
            }

            #endregion
        }

        /// <summary>
        /// Styles report items in the footer rows of table groups; group position is 0-based while
        /// Level is 1-based, so Level 2 selects the second group.
        /// </summary>
        private class GroupingFooterCellNode : LevelStyleNode
        {
            #region fields

            public static readonly string StyleName = TableStyleGroup.GroupingFooterCell.ToString();
            #endregion

            #region propeties

            public override string Name { get; } = StyleName;

            #endregion

            #region ctor
            public GroupingFooterCellNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null, int level = 1) : base(value, evaluator, parent, level)
            {
            }

            #endregion

            #region public methods

            public override ReportItem[] GetComponents(IComponent value)
            {
                if (!(value is Table tv))
                    return new ReportItem[0];

                // IncludeSublevels selects this group and every deeper one; otherwise only the
                // group at Level - 1.
                return tv.TableGroups
                    .Where((tg, l) => IncludeSublevels ? l >= Level - 1 : l == Level - 1)
                    .SelectMany(tg => tg.Footer?.TableRows.SelectMany(tr => tr.TableCells.SelectMany(tc => tc.ReportItems)) ?? Enumerable.Empty<ReportItem>())
                    .Where(ctm => ctm != null).ToArray() ?? new ReportItem[0];
            }
            #endregion
        }

        /// <summary>
        /// Header-row counterpart of the grouping footer node, using the same level selection.
        /// </summary>
        private class GroupingHeaderCellNode : LevelStyleNode
        {
            #region fields

            public static readonly string StyleName = TableStyleGroup.GroupingHeaderCell.ToString();
            #endregion

            #region propeties

            public override string Name { get; } = StyleName;

            #endregion

            #region ctor
            public GroupingHeaderCellNode(Style value, IStyleEvaluator evaluator, IStyleNode parent = null, int level = 1) : base(value, evaluator, parent, level)
            {
            }

            #endregion

            #region public methods

            public override ReportItem[] GetComponents(IComponent value)
            {
                if (!(value is Table tv))
                    return new ReportItem[0];

                return tv.TableGroups
                        .Where((tg, l) => IncludeSublevels ? l >= Level - 1 : l == Level - 1)
                        .SelectMany(tg => tg.Header?.TableRows.SelectMany(tr => tr.TableCells.SelectMany(tc => tc.ReportItems)) ?? Enumerable.Empty<ReportItem>())
                        .Where(ctm => ctm != null).ToArray() ?? new ReportItem[0];
            }
            #endregion
        }

        /// <summary>
        /// Chart group names accepted as the second name segment.
        /// </summary>
        internal enum ChartStyleGroup
        {
            CustomPalette = 0,
        }

        /// <summary>
        /// Table group names; the numbers set the order of children under the Table node.
        /// </summary>
        internal enum TableStyleGroup
        {
            HeaderCell = 0,
            FooterCell = 1,
            DetailsCell = 2,
            GroupingHeaderCell = 3,
            GroupingFooterCell = 4,
        }

        /// <summary>
        /// Tablix group names; the numbers order the children, placing column groups before row
        /// groups.
        /// </summary>
        internal enum TablixStyleGroup
        {
            HeaderCell = 0,
            BodyCell = 1,
            ColumnGroupingCell = 2,
            ColumnGroupingStaticCell = 3,
            RowGroupingCell = 4,
            RowGroupingStaticCell = 5,
        }
        #endregion
    }
}
