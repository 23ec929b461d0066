/*
 * Represents one node in a tree of aggregate scopes, built from a Region, a Group or just a name,
 * and linked to a parent and optionally a column node. Each node collects distinct AggregateInfo
 * entries and turns them into expression fields whose order matches the indices handed out. To
 * resolve an aggregate function by field name, the node looks for a provider factory, _adp, on its
 * ancestors and itself. Nodes built from a Group copy their parent's factory at construction,
 * while name-only nodes get none of their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.Data.DataEngine.Functions2
{
	using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
    internal sealed class AggregateRegion : IAggregateDataProvider
    {
        public readonly List<AggregateRegion> Regions = new List<AggregateRegion>();
        public readonly Region Region;

        public readonly string Name;
        public readonly int Index;
        public readonly AggregateRegion Parent;
        public readonly AggregateRegion Column;
        public readonly Group Group;
        public readonly TablixPosition TablixPosition;
        public readonly int MemberIndex;
        public readonly CrossJoinScope CrossScope;
        public readonly bool SkipInResult;

        readonly List<AggregateInfo> _aggregates = new List<AggregateInfo>();

        public bool IsDetail => Group.IsDetail();

        private readonly Func<IAggregateDataProvider> _adp;

        public AggregateRegion(Region region, AggregateRegion parent = null, int index = 0, Func<IAggregateDataProvider> adp = null)
        {
            if (region == null) throw new ArgumentNullException(nameof(region));

            Region = region;
            Name = region.Name;
            Parent = parent;
            Index = index;
            // -1 marks a node with no tablix member position.
            MemberIndex = -1;
            _adp = adp;
        }

        /// <summary>
        /// This constructor leaves Region, Group and _adp unset, so such a node can reach a
        /// provider only through its ancestors.
        /// </summary>
        public AggregateRegion(string name, AggregateRegion parent = null, AggregateRegion column = null, TablixPosition position = TablixPosition.None, int memberIndex = -1)
        {
            Name = name;
            Parent = parent;
            Column = column;
            TablixPosition = position;
            MemberIndex = memberIndex;
        }

        public AggregateRegion(Group grp, AggregateRegion parent = null, CrossJoinScope crossScope = null, bool skipInResult = false, TablixPosition position = TablixPosition.None, int memberIndex = -1)
            : this(grp?.Name ?? String.Empty, parent, null, position, memberIndex)
        {
            Group = grp;
            // The parent's factory is copied, so a group node and its parent resolve functions
            // through the same provider.
            if (parent != null) _adp = parent._adp;
            CrossScope = crossScope;
            SkipInResult = skipInResult;
        }

        /// <summary>
        /// Duplicates are found with IndexOf, which uses AggregateInfo equality; inserting A, B, A
        /// returns 0, 1, 0 and stores two entries.
        /// </summary>
        public int InsertAggregate(AggregateInfo agg)
        {
            var index = _aggregates.IndexOf(agg);
            if (index >= 0) return index;
            index = _aggregates.Count;
            _aggregates.Add(agg);
            return index;
        }

        public IEnumerable<ExpressionInfo> MakeFields()
        {
            // Fields keep insertion order, so a field's position equals the index InsertAggregate
            // returned for it.
            return _aggregates.Select(agg => (ExpressionInfo) agg.ToString());
        }

        public AggregateFunction GetAggregateFunction(string fieldName)
        {
            // A root node uses its own factory. Any other node starts with no provider and walks
            // up its ancestors.
            IAggregateDataProvider provider = Parent == null ? _adp?.Invoke() : null;
            // The nearest ancestor with a factory wins over this node's own factory. For example,
            // if the parent has none but this node has one, the first pass falls back to this
            // node's factory and stops.
            for (var region = Parent; region != null; region = region.Parent)
            {
                if (region._adp != null) provider = region._adp();
                if (provider == null && _adp != null) provider = _adp();
                if (provider != null) break;
            }
            // When no provider is found, NoAggregate is returned instead of throwing.
            if (provider == null) return AggregateDataProviderExtension.NoAggregate;
            return provider.GetAggregateFunction(fieldName);
        }
    }
}
