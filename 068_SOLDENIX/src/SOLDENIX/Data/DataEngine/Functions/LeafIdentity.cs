/*
 * Assigns lazy integer ids to leaf members, based on their position in a leaf sequence. GetLeafsFn
 * turns a tree's roots into a function that collects and memoizes the leaves on its first call.
 * MakeIdFn turns such a sequence into an id function that walks the sequence only as far as each
 * lookup needs, caching every member it passes by reference identity.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.Extensions;

namespace GrapeCity.Data.DataEngine.Functions
{
    static class LeafIdentity
    {
        #region Methods

        public static Func<IEnumerable<T>> GetLeafsFn<T>(
            Func<IEnumerable<T>> getRoots,
            Func<T, bool> isLeaf,
            Func<T, IEnumerable<T>> getChildren,
            bool leavesFirst = false)
        {
            IEnumerable<T> leafs = null;
            IEnumerable<T> Fn()
            {
                // Roots are read on the first call only; every later call reuses the same
                // sequence, even if the tree changes.
                return leafs ?? (leafs = getRoots().CollectLeafNodes(isLeaf, getChildren, leavesFirst).Memoize());
            }
            return Fn;
        }

        public static IdFn<T> MakeIdFn<T>(Func<IEnumerable<T>> getLeafMembers) where T : class
        {
            IEnumerator<T> iterator = null;
            var map = new Dictionary<T, int>(ReferenceEqualityComparer<T>.Instance);
            var index = 0;
            int Id(T member)
            {
                // One enumerator is created on the first lookup and shared across calls, so ids
                // follow leaf order. Asking for the third leaf first assigns 0, 1 and 2 to the
                // first three leaves and returns 2.
                if (iterator == null) iterator = getLeafMembers().GetEnumerator();
                int id;
                if (map.TryGetValue(member, out id)) return id;
                while (iterator.MoveNext())
                {
                    var current = iterator.Current;
                    // The requested member is cached as well, so a second lookup of it finds it
                    // in the map.
                    if (ReferenceEquals(current, member))
                    {
                        return map[current] = index++;
                    }
                    map[current] = index++;
                }

                // Reached when the member is not among the leaves left to enumerate, for example a
                // non-leaf or a member of another tree.
                throw new InvalidOperationException("Bad code path");
            }

            return Id;
        }
        #endregion Methods

        public delegate int IdFn<T>(T member);
        #region Nested classes

        sealed class ReferenceEqualityComparer<T> : IEqualityComparer<T> where T : class
        {
            #region Methods

            public bool Equals(T x, T y) => ReferenceEquals(x, y);

            public int GetHashCode(T obj) => obj.GetHashCode();
            #endregion Methods

            public static readonly IEqualityComparer<T> Instance = new ReferenceEqualityComparer<T>();
        }
        #endregion Nested classes
    }
}
