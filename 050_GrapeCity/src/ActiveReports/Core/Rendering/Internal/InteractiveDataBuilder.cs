/*
 * Builds a tree of interactive nodes, each with a label, a scope key and filter data, by walking a
 * data snapshot's scope tree alongside a list of node definitions. The constructor hands the root
 * scope to BuildScopeNodes, which matches definitions to regions by name and then recurses: lists
 * go through their group scopes and nested regions, and tablixes go through nested regions, row
 * members and column members. Each node's ScopeKey is a comma-separated chain of scope ids from
 * the root, and column member ids are negated on the way. Filters carry the distinct non-null
 * values of their expression over the relevant records, plus a value type inferred from those
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Exposes the built node tree as its Children; all tree construction happens in the static
    /// helpers below.
    /// </summary>
    internal class InteractiveDataBuilder : InteractiveData
    {
        /// <summary>
        /// Holds the lazy iterator returned by BuildScopeNodes rather than a materialized list, so
        /// every enumeration of Children re-runs the whole walk, including label and filter
        /// evaluation.
        /// </summary>
        private readonly IEnumerable<InteractiveDataNode> _filters;
        
        /// <summary>
        /// The root path is just the scope's own id, for example "0", and every nested path is
        /// built by appending ids to it.
        /// </summary>
        internal static IEnumerable<InteractiveDataNode> BuildScopeNodes(List<InteractiveNodeDefinition> definitions, DataTree<RecordNode>.Scope scope)
        {
            return CreateRegionNodes(definitions, scope.Regions, scope.Id.ToString());
        }

        private static InteractiveDataNode CreateRegionNode(InteractiveNodeDefinition definition, DataTree<RecordNode>.DataRegion region, string parentPath)
        {
            // The region's own scope id is appended, so children and filters of this region are
            // keyed one level deeper than parentPath. Its filters are evaluated over every record
            // in the region's scope, and no group path is passed.
            string path = AppendScopePath(parentPath, region.Scope.Id);
            return new ScopedDataNode(
                GetLabel(definition, region.Scope),
                new ScopeKey(path),
                CreateRegionChildren(definition, region, path),
                CreateFilters(definition.Filters, region.Scope)
                    .ToList(),
                definition.RegionType
            );
        }

        private static IEnumerable<InteractiveDataNode> CreateRegionNodes(IReadOnlyList<InteractiveNodeDefinition> definitions, DataTree<RecordNode>.DataRegion[] regions, string scopePath)
        {
            foreach (var definition in definitions)
            {
                // Takes the first region whose name, after the first "$" if any, equals the
                // definition name. For example, a region named "x$Table1" matches a definition
                // named "Table1", and a region named "Table1" matches it too.
                var region = regions.FirstOrDefault(r =>
                {
                    var index = r.Name.IndexOf("$", StringComparison.Ordinal);
                    return (index < 0 ? r.Name : r.Name.Substring(index + 1)) == definition.Name;
                });
                // A definition with no matching region contributes nothing, and the loop moves on
                // to the next definition.
                if (region == null)
                    continue;

                var node = CreateRegionNode(definition, region, scopePath);
                // The region node is always built, including its label and filters. When
                // CreateNode is false it is discarded and its children are yielded directly at
                // this level instead.
                if (definition.CreateNode)
                {
                    yield return node;
                }
                else
                {
                    foreach (var child in node.Children)
                        yield return child;
                }
            }
        }

        /// <summary>
        /// Yields child nodes by region kind. Lists give group nodes followed by nested region
        /// nodes. Tablixes are handled only when paired with a tablix definition, and any other
        /// region kind gives an empty list.
        /// </summary>
        private static List<InteractiveDataNode> CreateRegionChildren(
            InteractiveNodeDefinition definition,
            DataTree<RecordNode>.DataRegion region,
            string scopePath)
        {
            var nodes = new List<InteractiveDataNode>();
            switch (region)
            {
                case DataTree<RecordNode>.List list:
                    nodes.AddRange(CreateGroupNodes(definition.Group, scopePath, list.Groups));
                    // Nested regions reuse the list's path unchanged, so they sit at the same
                    // depth as the list's groups rather than under any one group.
                    nodes.AddRange(CreateRegionNodes(definition.Children, ((DataTree<RecordNode>.DataRegion)list).Scope.Regions, scopePath));
                    break;
                case DataTree<RecordNode>.Tablix tablix:
                    if (definition is InteractiveTablixNodeDefinition tablixDefinition)
                    {
                        AddTablixNodes(tablixDefinition, tablix, scopePath, nodes);
                    }
                    break;
            }
            return nodes;
        }

        private static IEnumerable<InteractiveDataNode> CreateGroupNodes(InteractiveNodeDefinition definition, string parentPath, IReadOnlyList<DataTree<RecordNode>.Scope> scopes)
        {
            // With no group definition the list has no group nodes, but its nested regions are
            // still added by the caller.
            if (definition == null)
                yield break;

            var hasFilters = definition.Filters?.Count > 0;
            // When the group has filters and a group expression, the records of all sibling group
            // scopes are pooled. A filter on the group expression can then list every group's
            // value, not just the current instance's.
            var groupRecords = hasFilters && definition.GroupExpression != null
                ? scopes.SelectMany(s => s.Values).ToArray()
                : null;

            foreach (var scope in scopes)
            {
                var path = AppendScopePath(parentPath, scope.Id);
                // Children are built before the skip test because the test depends on their count.
                var children = CreateRegionNodes(definition.Children, scope.Regions, path).ToList();
                // Because && binds tighter than ||, a group is skipped when it has neither filters
                // nor children, or whenever it is statically hidden, even if it has filters.
                if (!hasFilters && children.Count == 0 || definition.IsStaticallyHidden)
                    continue;

                if (definition.CreateNode)
                {
                    yield return new ScopedDataNode(
                                GetLabel(definition, scope),
                                new ScopeKey(path),
                                children,
                                CreateFilters(definition.Filters, scope, definition.GroupExpression, parentPath, groupRecords).ToList(),
                                definition.RegionType
                            );
                }
                else
                {
                    foreach (var child in children)
                        yield return child;
                }
            }
        }

        private static string AppendScopePath(string path, int id)
        {
            // A null or empty path starts a new chain. For example, ("", 5) gives "5" and ("3", 5)
            // gives "3,5".
            return string.IsNullOrEmpty(path)
                        ? id.ToString()
                        : $"{path},{id}";
        }

        // Get label from label expression, else from group expression, else from name.
        private static string GetLabel(InteractiveNodeDefinition definition, DataTree<RecordNode>.Scope scope)
        {
            // The label and group expressions are evaluated against the scope's first record, or
            // against Record.Empty when the scope has none. A null result or a failed evaluation
            // falls back to the definition name.
            var firstRecord = GetFirstRecord(scope);
            if (definition.LabelExpression != null && !definition.LabelExpression.IsEmptyString)
                return EvaluateToString(definition.LabelExpression, firstRecord?.Record ?? Record.Empty)
                    ?? definition.Name;

            if (definition.GroupExpression != null && !definition.GroupExpression.IsEmptyString)
                return EvaluateToString(definition.GroupExpression, firstRecord?.Record ?? Record.Empty)
                    ?? definition.Name;

            return definition.Name;
        }

        private static RecordNode? GetFirstRecord(DataTree<RecordNode>.Scope scope)
        {
            return scope.Values.Length > 0
                ? scope.Values[0]
                : (RecordNode?)null;
        }

        /// <summary>
        /// Compiles the expression on every call and swallows any exception, returning null so that
        /// GetLabel can fall back to the name.
        /// </summary>
        private static string EvaluateToString(ExpressionInfo expression, Record record)
        {
            try
            {
                var context = Eval.CreateContext(record, null);
                object value = Eval.Compile(expression, null)(context).ToObject();
                if (value != null)
                {
                    return value.ToString();
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        private static IEnumerable<InteractiveFilterData> CreateFilters(IList<InteractiveFilter> filters, DataTree<RecordNode>.Scope scope, ExpressionInfo groupExpression = null, string groupPath = null, RecordNode[] groupRecords = null)
        {
            // A null filter list gives no filters. Filters with a null or empty expression are
            // skipped individually.
            if (filters == null)
                yield break;
            foreach (var filter in filters)
            {
                if (filter.Expression == null || filter.Expression.IsEmptyString)
                    continue;

                // A filter counts as a group filter only when its expression equals the group's
                // expression. This is only possible from CreateGroupNodes, since the other callers
                // pass no group expression.
                var isGroupFilter = groupExpression != null
                        && filter.Expression.Equals(groupExpression);

                // Group filters draw their values from the pooled groupRecords, and all others use
                // only this scope's records.
                var values = CollectDistinctValues(filter.Expression, isGroupFilter ? groupRecords : scope.Values);

                // Only group filters carry a scope key. It is the list path received as groupPath,
                // and others get null.
                ScopeKey? scopeKey = isGroupFilter ? new ScopeKey(groupPath) : (ScopeKey?)null;

                yield return new FilterDataItem(
                    filter.DisplayName,
                    values,
                    ToUiType(filter.Controls),
                    filter.Expression.ToString(),
                    DetectValueType(values),
                    scopeKey
                );
            }
        }

        /// <summary>
        /// Sets one flag per type seen and returns String as soon as the mix cannot agree: any
        /// string, or a date or bool mixed with anything numeric or with each other. Types outside
        /// the six checked set no flag, and an empty sequence ends as String.
        /// </summary>
        private static InteractiveFilterValueType DetectValueType(IEnumerable<object> values)
        {
            bool hasBool = false, hasString = false, hasDate = false, hasFloat = false, hasInt = false, hasDecimal = false;
            foreach (var value in values)
            {
                if (value is string)
                    hasString = true;
                if (value is int)
                    hasInt = true;
                if (value is DateTime)
                    hasDate = true;
                if (value is bool)
                    hasBool = true;
                if (value is double || value is float)
                    hasFloat = true;
                if (value is decimal)
                    hasDecimal = true;

                if (hasString)
                    return InteractiveFilterValueType.String;

                if (hasDate && (hasFloat || hasInt || hasDecimal || hasBool))
                    return InteractiveFilterValueType.String;

                if (hasBool && (hasFloat || hasInt || hasDecimal || hasDate))
                    return InteractiveFilterValueType.String;
            }

            // Only plain ints give Integer. For example, {1, 2} gives Integer.
            if (hasInt && !hasDecimal && !hasFloat && !hasDate && !hasBool)
                return InteractiveFilterValueType.Integer;

            // {true, false} gives Boolean. Mixes with bool never reach here because the loop has
            // already returned String.
            if (hasBool && !hasDecimal && !hasFloat && !hasInt && !hasDate)
                return InteractiveFilterValueType.Boolean;

            // Ints may mix with decimals. For example, {1, 2.5m} gives Decimal.
            if (hasDecimal && !hasFloat && !hasDate && !hasBool)
                return InteractiveFilterValueType.Decimal;

            // Floats absorb ints and decimals. For example, {1, 2.5} and {2.5m, 1.0} both give
            // FloatingPoint.
            if (hasFloat && !hasDate && !hasBool)
                return InteractiveFilterValueType.FloatingPoint;

            // Reached only for pure dates, since every other date mix returned String earlier. A
            // sequence with only unflagged types, such as longs, falls through to String.
            if (hasDate && !hasFloat && !hasBool && !hasInt && !hasDecimal)
                return InteractiveFilterValueType.DateTime;

            return InteractiveFilterValueType.String;
        }

        private static IEnumerable<object> CollectDistinctValues(ExpressionInfo expression, IReadOnlyList<RecordNode> records)
        {
            // With no records the expression is not compiled at all.
            if (records.Count == 0)
                return Array.Empty<object>();

            // Uses default object equality, so a boxed 1 and a boxed 1.0 count as two different
            // values. The resulting order is whatever the HashSet yields.
            var values = new HashSet<object>();
            // Compiled once and reused for every record.
            var evaluate = Eval.Compile(expression, null);
            foreach (var record in records)
            {
                try
                {
                    var context = Eval.CreateContext(record.Record, null);
                    GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant result = evaluate(context);
                    var value = result.ToObject();
                    if (value != null)
                    {
                        // Null results are dropped. A record whose evaluation throws is skipped
                        // without affecting the others.
                        values.Add(value);
                    }
                }
                catch
                {
                    // ignored
                }
            }

            return values;
        }

        private static InteractiveFilterUiType ToUiType(FilterControls controls)
        {
            switch (controls)
            {
                case FilterControls.Value:
                    return InteractiveFilterUiType.ByValue;
                case FilterControls.Condition:
                    return InteractiveFilterUiType.ByCondition;
                case FilterControls.ValueAndCondition:
                    return InteractiveFilterUiType.ByValueAndCondition;
                // Any unlisted control value falls back to showing both value and condition
                // controls.
                default:
                    return InteractiveFilterUiType.ByValueAndCondition;
            }
        }

        /// <summary>
        /// Appends nested cell regions first, then row member nodes, then column member nodes, all
        /// into the same list. Rows and columns each get their own leaf counter.
        /// </summary>
        private static void AddTablixNodes(InteractiveTablixNodeDefinition definition, DataTree<RecordNode>.Tablix tablix, string scopePath, List<InteractiveDataNode> nodes)
        {
            // Nested regions in tablix cells
            nodes.AddRange(CreateRegionNodes(definition.Children, ((DataTree<RecordNode>.DataRegion)tablix).Scope.Regions, scopePath));

            var rowCounter = new MemberCounter();
            AddRowMemberNodes(
                definition.RowMembers,
                tablix.RowMembers,
                scopePath,
                rowCounter,
                nodes
            );

            var columnCounter = new MemberCounter();
            AddColumnMemberNodes(
                definition.ColumnMembers,
                tablix.ColumnMembers,
                scopePath,
                columnCounter,
                nodes
            );
        }

        // Row path and scope
        private static void AddRowMemberNodes(IReadOnlyList<InteractiveNodeDefinition> definitions, DataTree<RecordNode>.TablixMember[] members, string scopePath, MemberCounter counter, List<InteractiveDataNode> nodes)
        {
            // Either list being empty means nothing to pair, so no nodes are added.
            if (definitions.Count == 0 || members.Length == 0)
                return;

            foreach (var definition in definitions)
            {
                // A missing MemberIndex means member 0. Indexes at or past the end of the member
                // array are skipped.
                var index = definition.MemberIndex.GetValueOrDefault();
                if (index < members.Length)
                {
                    var member = members[index];
                    AddRowMemberNode(definition, member, scopePath, counter, nodes);
                }
            }
        }

        /// <summary>
        /// Wraps the row-specific child building in a local callback and lets AddMemberNodes decide
        /// how member instances become nodes.
        /// </summary>
        private static void AddRowMemberNode(InteractiveNodeDefinition rowDefinition, DataTree<RecordNode>.TablixMember tablixMember, string parentPath, MemberCounter counter, List<InteractiveDataNode> nodes)
        {
            void addChildren(
                DataTree<RecordNode>.TablixMember member,
                int currentDefLeafIndex,
                string scopePath,
                List<InteractiveDataNode> children,
                bool isLeaf)
            {
                // Only non-leaf definitions recurse into child members, each level with a fresh
                // counter. Group-region nodes from the member's header scope are then added for
                // leaves and non-leaves alike.
                if (!isLeaf)
                {
                    var leafCounter = new MemberCounter();
                    AddRowMemberNodes(rowDefinition.Children, member.Members.ToArray(), scopePath, leafCounter, children);
                }

                children.AddRange(CreateGroupRegionNodes(rowDefinition.Group, member.Header, scopePath));
            }

            AddMemberNodes(rowDefinition, tablixMember, parentPath, counter, addChildren, nodes);
        }

        /// <summary>
        /// Signature shared by the row and column local functions so that AddMemberNodes can serve
        /// both axes.
        /// </summary>
        private delegate void TablixMemberCallback(DataTree<RecordNode>.TablixMember member, int currentDefLeafIndex, string scopePath, List<InteractiveDataNode> children, bool isLeaf);

        private static void AddMemberNodes(
            InteractiveNodeDefinition definition,
            DataTree<RecordNode>.TablixMember tablixMember,
            string parentPath,
            MemberCounter counter,
            TablixMemberCallback callback,
            List<InteractiveDataNode> nodes,
            bool isColumn = false)
        {
            var hasFilters = definition.Filters?.Count > 0;
            // A definition with no child definitions is a leaf. Only leaves advance the shared
            // counter, and leafIndex is read before that increment.
            var isLeaf = definition.Children.Count == 0;
            var leafIndex = counter.Current;
            if (isLeaf)
            {
                counter.Increment();
            }

            // A collection member stands for repeated instances, such as one per group value, and
            // each child instance gets its own node and path.
            if (tablixMember.IsCollection)
            {
                foreach (var childMember in tablixMember.Members)
                {
                    var path = GetMemberScopePath(parentPath, childMember.Header.Id, isColumn);
                    var children = new List<InteractiveDataNode>();
                    callback(
                        childMember,
                        leafIndex,
                        path,
                        children,
                        isLeaf
                    );

                    // An instance node is kept only if it has filters or children. When it has no
                    // filters it gets an empty filter list instead of evaluated ones.
                    if (hasFilters || children.Count > 0)
                    {
                        nodes.Add(
                            new ScopedDataNode(
                                GetLabel(definition, childMember.Header),
                                new ScopeKey(path),
                                children,
                                hasFilters ? CreateFilters(definition.Filters, childMember.Header).ToList()
                                    : new List<InteractiveFilterData>(),
                                definition.RegionType
                            )
                        );
                    }
                }
            }
            else
            {
                var path = GetMemberScopePath(parentPath, tablixMember.Header.Id, isColumn);
                var children = new List<InteractiveDataNode>();
                callback(
                    tablixMember,
                    leafIndex,
                    path,
                    children,
                    isLeaf
                );

                // A single member with filters gets its own node. Without filters its children are
                // lifted straight into the parent list, so no empty wrapper node appears.
                if (hasFilters)
                {
                    nodes.Add(
                        new ScopedDataNode(
                            GetLabel(definition, tablixMember.Header),
                            new ScopeKey(path),
                            children,
                            CreateFilters(definition.Filters, tablixMember.Header).ToList(),
                            definition.RegionType
                        )
                    );
                }
                else if (children.Count > 0)
                {
                    nodes.AddRange(children);
                }
            }
        }

        /// <summary>
        /// Mutable counter object passed by reference across sibling calls so that leaf definitions
        /// share one running index.
        /// </summary>
        private sealed class MemberCounter
        {
            public int Current { get; private set; }
            public void Increment()
            {
                Current++;
            }
        }

        private static string GetMemberScopePath(string parentPath, int id, bool negate)
        {
            // Column member ids are negated on the column side so that their paths stay distinct
            // from row paths. For example, parent "2" with column id 4 gives "2,-4". Ids of 0 or
            // less pass through unchanged.
            var scopeId = negate && id > 0 ? -id : id;
            return AppendScopePath(parentPath, scopeId);
        }

        // Column path and scope
        private static void AddColumnMemberNodes(IReadOnlyList<InteractiveNodeDefinition> definitions, DataTree<RecordNode>.TablixMember[] members, string scopePath, MemberCounter counter, List<InteractiveDataNode> nodes)
        {
            if (definitions.Count == 0 || members.Length == 0)
                return;

            foreach (var definition in definitions)
            {
                var index = definition.MemberIndex.GetValueOrDefault();
                if (index < members.Length)
                {
                    var member = members[index];
                    AddColumnMemberNode(definition, member, scopePath, counter, nodes);
                }
            }
        }

        private static void AddColumnMemberNode(InteractiveNodeDefinition columnDefinition, DataTree<RecordNode>.TablixMember tablixMember, string parentPath, MemberCounter counter, List<InteractiveDataNode> nodes)
        {
            void addChildren(
                DataTree<RecordNode>.TablixMember member,
                int currentDefLeafIndex,
                string scopePath,
                List<InteractiveDataNode> children,
                bool isLeaf)
            {
                if (!isLeaf)
                {
                    var leafCounter = new MemberCounter();
                    AddColumnMemberNodes(columnDefinition.Children, member.Members.ToArray(), scopePath, leafCounter, children);
                }

                children.AddRange(CreateGroupRegionNodes(columnDefinition.Group, member.Header, scopePath));
            }

            AddMemberNodes(columnDefinition, tablixMember, parentPath, counter, addChildren, nodes, true);
        }

        private static IReadOnlyCollection<InteractiveDataNode> CreateGroupRegionNodes(
            InteractiveNodeDefinition groupDefinition,
            DataTree<RecordNode>.Scope scope,
            string scopePath)
        {
            // A missing group definition, or one with no child definitions, yields no region
            // nodes.
            if (groupDefinition == null || groupDefinition.Children.Count == 0)
                return Array.Empty<InteractiveDataNode>();

            var nodes = new List<InteractiveDataNode>();
            foreach (var regionDefinition in groupDefinition.Children)
            {
                // Matches the region name exactly. Unlike CreateRegionNodes, no "$" prefix is
                // stripped here, and CreateNode is not consulted, so a matched region always gets
                // its own node.
                var region = scope.Regions
                    .FirstOrDefault(r => r.Name == regionDefinition.Name);
                if (region != null)
                {
                    nodes.Add(CreateRegionNode(regionDefinition, region, scopePath));
                }
            }
            return nodes;
        }

        public InteractiveDataBuilder(List<InteractiveNodeDefinition> filterDefinitions, DataTree<RecordNode>.Snapshot recordsTree)
        {
            // A null snapshot gives no nodes. Otherwise the snapshot's Data scope is the root of
            // the walk.
            _filters = recordsTree == null
                ? Array.Empty<InteractiveDataNode>()
                : BuildScopeNodes(filterDefinitions, recordsTree.Data);
        }

        /// <summary>
        /// Returns the stored lazy sequence, so callers that enumerate it more than once rebuild
        /// the tree each time.
        /// </summary>
        public override IEnumerable<InteractiveDataNode> Children => _filters;
    }
}
