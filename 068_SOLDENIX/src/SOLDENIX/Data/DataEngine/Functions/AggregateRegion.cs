/*
 * Models one node in a tree of aggregation scopes built over regions and groups. Each node keeps a
 * deduplicated list of aggregates, and an aggregate's position in that list is its id; MakeFields
 * emits one field per aggregate in the same order. Region nodes take an optional factory for an
 * aggregate data provider, and group nodes copy their parent's factory when they are built.
 * GetAggregateFunction searches up the parent chain for a provider and falls back to NoAggregate
 * when none is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing.Preprocessing;
using GrapeCity.Enterprise.Data.DataEngine.Def;
using GrapeCity.Enterprise.Data.Expressions;
using Def = GrapeCity.Enterprise.Data.DataEngine.Def;

namespace GrapeCity.Data.DataEngine.Functions
{
    sealed class AggregateRegion : IAggregateDataProvider
    {
        #region Fields

        /// <summary>
        /// Entries are only ever appended, so an id returned by InsertAggregate stays valid and
        /// matches the field order of MakeFields.
        /// </summary>
        readonly List<AggregateInfo> _aggregates = new List<AggregateInfo>();
        readonly Func<IAggregateDataProvider> _adp;
        #endregion Fields

        #region Constructors

        public AggregateRegion(Def.Region region, AggregateRegion parent = null, int index = 0, Func<IAggregateDataProvider> adp = null)
        {
            if (region == null) throw new ArgumentNullException(nameof(region));
            Region = region;
            Name = region.Name;
            Parent = parent;
            Index = index;
            MemberIndex = -1;
            _adp = adp;
        }

        public AggregateRegion(string name, AggregateRegion parent = null, AggregateRegion column = null,
            TablixPosition position = TablixPosition.None, int memberIndex = -1)
        {
            Name = name;
            Parent = parent;
            Column = column;
            TablixPosition = position;
            MemberIndex = memberIndex;
        }

        public AggregateRegion(
            Group grp,
            AggregateRegion parent = null,
            CrossJoinScope crossScope = null,
            bool skipInResult = false,
            TablixPosition position = TablixPosition.None,
            int memberIndex = -1
            ) : this(grp != null ? grp.Name : string.Empty, parent, null, position, memberIndex)
        {
            Group = grp;

            // The parent's factory is copied only once, at construction; a parent without a
            // factory leaves this node's factory null.
            if (parent != null) _adp = parent._adp;

            CrossScope = crossScope;
            SkipInResult = skipInResult;
        }
        #endregion Constructors

        #region Properties

        public bool IsDetail => Group.IsDetail();
        #endregion Properties

        #region Methods

        public int InsertAggregate(AggregateInfo agg)
        {
            // IndexOf relies on AggregateInfo equality, so inserting A, B, then an equal A returns
            // 0, 1, 0 and the list holds two entries.
            var id = _aggregates.IndexOf(agg);
            if (id >= 0) return id;

            id = _aggregates.Count;
            _aggregates.Add(agg);
            return id;
        }

        public IEnumerable<ExpressionInfo> MakeFields()
        {
            return _aggregates.Select(a => (ExpressionInfo)a.ToString());
        }

        public AggregateFunction GetAggregateFunction(string fieldName)
        {
            // A root uses only its own factory. A child first tries the nearest ancestor's factory
            // and falls back to its own factory only if that gives nothing. If that is also null,
            // the search moves further up. For example, if the parent has no factory and this node
            // has one, this node's factory is used on the first pass.
            var dataProvider = Parent == null ? _adp?.Invoke() : null;
            for (var r = Parent; r != null; r = r.Parent)
            {
                if (r._adp != null) dataProvider = r._adp();
                if (dataProvider == null && _adp != null) dataProvider = _adp();
                if (dataProvider != null) break;
            }

            // NoAggregate is the result when no factory is found or every factory consulted
            // returns null.
            return dataProvider == null
                ? AggregateDataProviderExtension.NoAggregate
                : dataProvider.GetAggregateFunction(fieldName);
        }
        #endregion Methods

        #region Fields

        public readonly Def.Region Region;
        public readonly string Name;
        public readonly int Index;
        public readonly AggregateRegion Parent;
        public readonly AggregateRegion Column;
        /// <summary>
        /// Only the list reference is readonly; callers add child regions to it.
        /// </summary>
        public readonly List<AggregateRegion> Regions = new List<AggregateRegion>();
        public readonly Group Group;
        public readonly TablixPosition TablixPosition;
        public readonly int MemberIndex;
        public readonly CrossJoinScope CrossScope;
        public readonly bool SkipInResult;
        #endregion Fields
    }
}
