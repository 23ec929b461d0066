/*
 * Supplies a leaf test for tablix members and a general lazy walk that yields only the leaves of
 * any tree. The walk needs a leaf test and a child accessor. It yields leaves either in
 * depth-first order or, with leavesFirst, each level's leaves before descending into that level's
 * non-leaf members.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataEngine.DataProcessing
{
    public static class TablixExtensions
    {
        /// <summary>
        /// A collection member is never a leaf, even when it has no children.
        /// </summary>
        public static bool IsLeaf<T>(this DataTree<T>.TablixMember member)
        {
            if (member.IsCollection)
                return false;
            // A null Members makes the negation null, so the null-coalescing operator returns
            // true; an empty list gives !false, also true.
            return !member.Members?.Any() ?? true;
        }

        public static IEnumerable<T> CollectLeafNodes<T>(
            this IEnumerable<T> members,
            Func<T, bool> isLeaf,
            Func<T, IEnumerable<T>> getChildren,
            bool leavesFirst = false
        )
        {
            // A null sequence yields nothing, so a getChildren that returns null simply ends that
            // branch.
            if (members != null)
            {
                // Example: members [A leaf, B with child b1, C leaf] yield A, C, b1 here and A,
                // b1, C in the other branch.
                if (leavesFirst)
                {
                    foreach (var m in members.Where(m => isLeaf(m)))
                    {
                        yield return m;
                    }
                    foreach (var m in members.Where(m => !isLeaf(m)))
                    {
                        foreach (var mm in CollectLeafNodes(getChildren(m), isLeaf, getChildren, true))
                        {
                            yield return mm;
                        }
                    }
                }
                else
                {
                    foreach (var m in members)
                    {
                        if (isLeaf(m))
                        {
                            yield return m;
                        }
                        else
                        {
                            foreach (var mm in CollectLeafNodes(getChildren(m), isLeaf, getChildren, false))
                            {
                                yield return mm;
                            }
                        }
                    }
                }
            }
        }
    }
}
