/*
 * Pairs a tablix definition with its data tree to form a data scope. From these it builds row and
 * column member trees, a corner scope and per-cell scopes. Top-level members on each axis come
 * from zipping definition members with data members. Deeper members are produced by an expansion
 * callback that each member receives, and it calls back into CreateChildMembers. Each axis has its
 * own leaf indexer, which gives leaf definitions their position. That position is the DefIndex
 * used to find body cell definitions, while the data member's Id finds the body cell data.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IDataScopeInternal = GrapeCity.ActiveReports.Rendering.IDataScopeInternal;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class TablixScope : DataScopeBase, IDataScopeState, IDataScopeInternal, IDataScope, IExpressionEvaluatorService
    {
        public Tablix Definition
        {
            get;
            private set;
        }

        public DataTree<object>.Tablix Data
        {
            get;
            private set;
        }

        public IItemCollection<TablixMemberScope> RowMembers
        {
            get;
            private set;
        }

        public IItemCollection<TablixMemberScope> ColumnMembers
        {
            get;
            private set;
        }

        public IDataScopeInternal Corner
        {
            get;
            private set;
        }

        public string Name => Definition.Name;

        /// <summary>
        /// True only when neither axis has member data, every corner value is null, and no body row
        /// has a cell holding a non-null value. A single non-null cell anywhere in the body
        /// therefore makes this false.
        /// </summary>
        public bool NoRows
        {
            get
            {
                if (!HasMemberData(RowMembers) && !HasMemberData(ColumnMembers) && !Enumerable.Any(Corner.Scope.Values, TablixCallbacks.IsNotNullObject))
                    return !Enumerable.Any(Data.Body, TablixCallbacks.RowHasCells);
                
                return false;
            }
        }

        /// <summary>
        /// Inspects only the first member on each level. It recurses into that member's children
        /// first. If the member's header has no values at all, it checks whether any tablix nested
        /// in the header regions has a body cell with a non-null value.
        /// </summary>
        private bool HasMemberData(IItemCollection<TablixMemberScope> members)
        {
            if (members.Count == 0)
                return false;
            
            TablixMemberScope first = Enumerable.First(members);
            if (Enumerable.Any(first.Members) && HasMemberData(first.Members))
                return true;
            
            // Any without a predicate counts null entries, so a header holding only nulls still
            // returns true below.
            if (!Enumerable.Any(first.Header.Scope.Values))
                return Enumerable.Any(Enumerable.OfType<DataTree<object>.Tablix>(first.Data.Header.Regions), TablixCallbacks.TablixHasRows);
            
            return true;
        }

        /// <summary>
        /// The corner scope reuses the tablix content and data scope, and its single parent is this
        /// scope.
        /// </summary>
        public TablixScope(Tablix def, DataTree<object>.Tablix tablix, IEvaluationContext evaluationContext, IDataScope parentDataScope)
            : base(def.Content, tablix.Scope, evaluationContext, new IDataScope[1] { parentDataScope })
        {
            Definition = def;
            Data = tablix;
            RowMembers = CreateMembers(Definition.RowMembers, Data.RowMembers, CreateLeafIndexer(Definition.RowMembers)).ToLazyItemCollection();
            ColumnMembers = CreateMembers(Definition.ColumnMembers, Data.ColumnMembers, CreateLeafIndexer(Definition.ColumnMembers)).ToLazyItemCollection();
            Corner = new TablixHeaderScope(Definition.Content, tablix.Scope, evaluationContext, new IDataScope[1] { this });
        }

        /// <summary>
        /// The cell definition is found by the members' leaf DefIndex and the cell data by their
        /// data Id. The cell scope gets both members as parents, row first, and uses the row's
        /// evaluation context.
        /// </summary>
        public IDataScopeInternal GetCell(TablixMemberScope row, TablixMemberScope column)
        {
            Content def = Definition.Body[row.DefIndex].Cells[column.DefIndex];
            DataTree<object>.Scope data = Data.Body[row.Data.Id].Cells[column.Data.Id];
            return new TablixHeaderScope(def, data, row.EvaluationContext, new IDataScope[2] { row, column });
        }

        /// <summary>
        /// Used for the top-level members of both axes. Each member's DefIndex comes from
        /// leafIndex, and this tablix is its parent.
        /// </summary>
        private IEnumerable<TablixMemberScope> CreateMembers(IEnumerable<TablixMember> defMembers, IEnumerable<DataTree<object>.TablixMember> dataMembers, MemberIndexer leafIndex)
        {
            RowMemberFactory factory = new RowMemberFactory();
            factory.idx = leafIndex;
            factory.owner = this;
            return defMembers.ZipEx(dataMembers, factory.CreateItem);
        }

        /// <summary>
        /// Each child gets the given member as its parent and uses the same leaf indexer as its
        /// axis.
        /// </summary>
        private IEnumerable<TablixMemberScope> CreateChildMembers(TablixMemberScope member, MemberIndexer leafIndex)
        {
            ColumnMemberFactory factory = new ColumnMemberFactory();
            factory.parent = member;
            factory.owner = this;
            factory.leafIdx = leafIndex;
            factory.memberDef = factory.parent.Definition;
            // Every data child of a collection member reuses the parent's definition and DefIndex.
            // Otherwise the definition's child members are zipped with the data children, and each
            // child is indexed by its own definition.
            if (factory.parent.IsCollection)
                return Enumerable.Select(factory.parent.Data.Members, factory.CreateChildItem);
            
            return factory.memberDef.Members.ZipEx(factory.parent.Data.Members, factory.CreateZippedItem);
        }

        /// <summary>
        /// Numbers the leaf definitions in the order CollectLeafNodes yields them. For example,
        /// rows A{A1, A2} and B give A1 0, A2 1 and B 2. The lookup returns -1 for a non-leaf
        /// member.
        /// </summary>
        private static MemberIndexer CreateLeafIndexer(TablixMember[] defMembers)
        {
            LeafIndexMap leafMap = new LeafIndexMap();
            // Keys compare by reference, so equal-looking definitions stay distinct. ToDictionary
            // throws if the same instance appears twice among the leaves.
            leafMap.map = Enumerable.ToDictionary(TablixExtensions.CollectLeafNodes(defMembers, TablixCallbacks.IsLeaf, TablixCallbacks.GetMembers, false).Select(TablixCallbacks.CreatePair), TablixCallbacks.GetPairMember, TablixCallbacks.GetPairIndex, new ObjectRefComparer<TablixMember>());
            return new MemberIndexer(leafMap.GetLeafIndex);
        }

        /// <summary>
        /// Named static predicates and selectors, passed as method groups to the LINQ and tree-walk
        /// calls above.
        /// </summary>
        private static class TablixCallbacks
        {
            internal static bool IsNotNullObject(object value)
            {
                return value != null;
            }

            internal static bool RowHasCells(DataTree<object>.TablixRow row)
            {
                return Enumerable.Any(row.Cells, ScopeHasValues);
            }

            internal static bool ScopeHasValues(DataTree<object>.Scope scope)
            {
                return Enumerable.Any(scope.Values, IsNotNullValue);
            }

            internal static bool IsNotNullValue(object value)
            {
                return value != null;
            }

            internal static bool TablixHasRows(DataTree<object>.Tablix tablix)
            {
                return Enumerable.Any(tablix.Body, RowHasCellValues);
            }

            internal static bool RowHasCellValues(DataTree<object>.TablixRow row)
            {
                return Enumerable.Any(row.Cells, ScopeHasCellValues);
            }

            internal static bool ScopeHasCellValues(DataTree<object>.Scope scope)
            {
                return Enumerable.Any(scope.Values, IsNotNullCell);
            }

            internal static bool IsNotNullCell(object value)
            {
                return value != null;
            }

            internal static bool IsLeaf(TablixMember member)
            {
                return DefExtensions.IsLeaf(member);
            }

            internal static IEnumerable<TablixMember> GetMembers(TablixMember member)
            {
                return member.Members;
            }

            internal static (TablixMember member, int i) CreatePair(TablixMember member, int index)
            {
                return (member, index);
            }

            internal static TablixMember GetPairMember((TablixMember member, int i) pair)
            {
                return pair.member;
            }

            internal static int GetPairIndex((TablixMember member, int i) pair)
            {
                return pair.i;
            }
        }

        /// <summary>
        /// Carries the axis leaf indexer and the owning tablix, so every top-level member gets its
        /// DefIndex and an expansion callback bound to that axis.
        /// </summary>
        private sealed class RowMemberFactory
        {
            public MemberIndexer idx;
            public TablixScope owner;

            internal TablixMemberScope CreateItem(TablixMember def, DataTree<object>.TablixMember data)
            {
                return new TablixMemberScope(def, data, idx(def), owner, owner.EvaluationContext, ExpandChildren);
            }

            internal IEnumerable<TablixMemberScope> ExpandChildren(TablixMemberScope member)
            {
                return owner.CreateChildMembers(member, idx);
            }
        }

        /// <summary>
        /// Holds the state of one CreateChildMembers call: the parent member, its definition and
        /// the axis leaf indexer.
        /// </summary>
        private sealed class ColumnMemberFactory
        {
            public TablixMember memberDef;
            public TablixMemberScope parent;
            public TablixScope owner;
            public MemberIndexer leafIdx;

            internal TablixMemberScope CreateChildItem(DataTree<object>.TablixMember data)
            {
                return new TablixMemberScope(memberDef, data, parent.DefIndex, parent, owner.EvaluationContext, ExpandChildren);
            }

            internal IEnumerable<TablixMemberScope> ExpandChildren(TablixMemberScope member)
            {
                return owner.CreateChildMembers(member, leafIdx);
            }

            internal TablixMemberScope CreateZippedItem(TablixMember def, DataTree<object>.TablixMember data)
            {
                return new TablixMemberScope(def, data, leafIdx(def), parent, owner.EvaluationContext, ExpandChildrenSelector);
            }

            internal IEnumerable<TablixMemberScope> ExpandChildrenSelector(TablixMemberScope member)
            {
                return owner.CreateChildMembers(member, leafIdx);
            }
        }

        private sealed class LeafIndexMap
        {
            public Dictionary<TablixMember, int> map;

            /// <summary>
            /// Throws KeyNotFoundException for a leaf that was not collected from this axis.
            /// </summary>
            internal int GetLeafIndex(TablixMember member)
            {
                if (!DefExtensions.IsLeaf(member))
                    return -1;
                
                return map[member];
            }
        }

        /// <summary>
        /// Maps a definition member to its leaf position on one axis, or -1 when it is not a leaf.
        /// </summary>
        private delegate int MemberIndexer(TablixMember member);
    }
}
