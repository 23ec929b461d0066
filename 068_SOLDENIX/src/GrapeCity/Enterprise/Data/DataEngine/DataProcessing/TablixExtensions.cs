/*
 * Decides whether a tablix member has no child members, and flattens a tree of any node type into
 * its leaves. Flattening is depth-first in input order by default; with leavesFirst, each level's
 * leaves come out before the code descends into that level's non-leaf nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataEngine.DataProcessing
{
    public static class TablixExtensions
    {
        #region Methods

        public static bool IsLeaf<T>(this DataTree<T>.TablixMember member)
        {
            // A collection member never counts as a leaf, even when it has no children.
            if (member.IsCollection) return false;
            return (member.Members == null || !member.Members.Any());
        }

        public static IEnumerable<T> CollectLeafNodes<T>(
            this IEnumerable<T> members,
            Func<T, bool> isLeaf,
            Func<T, IEnumerable<T>> getChildren,
            bool leavesFirst = false)
        {
            if (leavesFirst)
            {
                // In this mode the members sequence is enumerated twice and isLeaf runs twice per
                // member.
                foreach (var m in members.Where(m => isLeaf(m))) yield return m;

                foreach (var m in members.Where(m => !isLeaf(m)))
                {
                    foreach (var childItem in CollectLeafNodes(getChildren(m), isLeaf, getChildren, true))
                        yield return childItem;
                }

                yield break;
            }

            foreach (var m in members)
            {
                if (isLeaf(m))
                {
                    yield return m;
                    continue;
                }

                foreach (var childItem in CollectLeafNodes(getChildren(m), isLeaf, getChildren, false))
                    yield return childItem;
            }
        }
        #endregion Methods
    }
}
