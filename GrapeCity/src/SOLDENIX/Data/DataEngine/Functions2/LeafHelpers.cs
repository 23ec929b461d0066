/*
 * Builds lazily cached functions over the leaves of a tree. One returns the leaf sequence, which
 * is computed on first use and then reused. The other gives each leaf its zero-based position in
 * that sequence, matching members by reference.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.Extensions;

namespace GrapeCity.Data.DataEngine.Functions2
{
    internal static class LeafHelpers
    {
        public static Func<IEnumerable<T>> GetLeafsFn<T>(
            Func<IEnumerable<T>> getRoots,
            Func<T, bool> isLeaf,
            Func<T, IEnumerable<T>> getChildren,
            bool leavesFirst = false)
        {
            // The captured variable is shared by every call of the returned function. The first
            // call runs getRoots and the walk, and later calls return the stored sequence.
            IEnumerable<T> leafs = null;

            return () => leafs ?? (leafs = getRoots().CollectLeafNodes(isLeaf, getChildren, leavesFirst).Memoize());
        }

        public delegate int MemberIdFn<T>(T member);

        /// <summary>
        /// Equal but distinct objects get separate ids. The hash comes from the object's own
        /// GetHashCode, which is always the same for the same reference.
        /// </summary>
        sealed class ReferenceEqualityComparer<T> : IEqualityComparer<T>
            where T : class
        {
            public static readonly IEqualityComparer<T> Instance = new ReferenceEqualityComparer<T>();

            public bool Equals(T x, T y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(T obj)
            {
                return obj.GetHashCode();
            }
        }

        public static MemberIdFn<T> MakeIdFn<T>(Func<IEnumerable<T>> getLeafMembers)
            where T : class
        {
            // The iterator, map and counter persist across calls, so the leaf sequence is
            // enumerated at most once and only as far as requests need.
            var iterator = (IEnumerator<T>) null;
            var map = new Dictionary<T, int>(ReferenceEqualityComparer<T>.Instance);
            var index = 0;
            return member =>
            {
                // getLeafMembers is called on the first request, not when the function is built.
                if (iterator == null) iterator = getLeafMembers().GetEnumerator();
                if (map.TryGetValue(member, out var id))
                    return id;
                // Example: with leaves A, B, C, asking for C first maps A=0, B=1, C=2 and returns
                // 2; a later request for A returns 0 from the map.
                while (iterator.MoveNext())
                {
                    T current = iterator.Current;
                    // The matched member is added to the map as well, so a second request for it
                    // finds it there.
                    if (ReferenceEquals(current, member))
                        return map[current] = index++;
                    map[current] = index++;
                }
                // Reached when the member is not in the leaf sequence; once the iterator is
                // exhausted, every unknown member ends here.
                throw new InvalidOperationException("Bad code path");
            };
        }
    }
}
