/*
 * Rebuilds parent-child links between recursive group instances from their evaluated Level()
 * values. GetLevelMap walks scope.Members in order and, for each member after the first, asks
 * TryGetParentId where it sits relative to the previous member, using links already recorded.
 * Members without a resolvable parent, including the first, get no entry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class LevelExtensions
    {
        /// <summary>
        /// Parsed once and shared by every EvaluateLevel call.
        /// </summary>
        private static readonly ExpressionInfo LevelExpression = ExpressionInfo.FromString("=Level()");

        internal static int EvaluateLevel(this TablixMemberScope scope)
        {
            return scope.Evaluate<int>(LevelExpression);
        }

        /// <summary>
        /// Retrieve the parents of each grouping instance.
        /// The key of the dictionary is the grouping id, the item is the parent grouping id.
        /// </summary>
        internal static IDictionary<int, int> GetLevelMap(this TablixMemberScope scope)
        {
            var parents = new Dictionary<int, int>();
            // The -1 start values make the first member skip the parent lookup.
            var previousLevel = -1;
            var previousId = -1;
            foreach (var member in scope.Members)
            {
                int level = EvaluateLevel(member);
                if (previousId >= 0 && TryGetParentId(previousId, level, previousLevel, parents, out int parentId))
                {
                    parents[member.Id] = parentId;
                }
                previousLevel = level;
                previousId = member.Id;
            }
            return parents;
        }

        private static bool TryGetParentId(int previousId, int level, int previousLevel, IDictionary<int, int> parents, out int parentId)
        {
            parentId = -1;
            // A deeper level makes the previous member the parent, e.g. levels A=0, B=1 give B the
            // parent A.
            if (level > previousLevel)
            {
                parentId = previousId;
                return true;
            }
            if (level == previousLevel)
            {
                // A sibling of a root-level member has no parent either.
                if (!parents.ContainsKey(previousId))
                {
                    return false;
                }
                parentId = parents[previousId];
                return true;
            }
            if (level < previousLevel)
            {
                // A shallower level starts at the previous member's grandparent. With levels A=0,
                // B=1, C=2, D=1, D's parent is parents[parents[C]] = A.
                if (!parents.ContainsKey(previousId) || !parents.ContainsKey(parents[previousId]))
                {
                    return false;
                }
                parentId = parents[parents[previousId]];
                // Each extra level dropped climbs one more ancestor; with D=0 instead, A has no
                // entry, so D gets none.
                for (; previousLevel - level > 1; previousLevel--)
                {
                    if (!parents.ContainsKey(parentId))
                    {
                        return false;
                    }
                    parentId = parents[parentId];
                }
                return true;
            }
            // Not reached, since the three comparisons cover every pair of ints.
            return false;
        }
    }

}
