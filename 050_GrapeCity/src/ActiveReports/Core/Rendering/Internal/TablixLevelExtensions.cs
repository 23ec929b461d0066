/*
 * Builds parent links among a tablix member's children from each child's evaluated Level(),
 * walking the children in order. BuildLinkMap compares each child's level with the level of the
 * child before it. TryResolveParent then finds the parent id using links already recorded for
 * earlier children. Children at the top level, and children whose parent cannot be resolved, get
 * no entry.
 */
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.Enterprise.Data.Expressions;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class TablixLevelExtensions
    {
        private static readonly ExpressionInfo LevelExpression = ExpressionInfo.FromString("=Level()");

        internal static int EvaluateLevel(this TablixDataMember member)
        {
            return member.Evaluate<int>(LevelExpression);
        }

        internal static IDictionary<int, int> BuildLinkMap(this TablixDataMember member)
        {
            var links = new Dictionary<int, int>();
            int previousLevel = -1;
            int previousId = -1;
            foreach (TablixDataMember child in member.Members)
            {
                int level = EvaluateLevel(child);
                int parentId;
                // The first child has no predecessor, so it never gets a link.
                if (previousId >= 0 && TryResolveParent(previousId, level, previousLevel, links, out parentId))
                {
                    links[child.Id] = parentId;
                }

                previousLevel = level;
                previousId = child.Id;
            }
            return links;
        }

        private static bool TryResolveParent(int previousId, int level, int previousLevel, IDictionary<int, int> links, out int parentId)
        {
            parentId = -1;
            if (level > previousLevel)
            {
                // A deeper level makes the previous child the parent.
                parentId = previousId;
                return true;
            }
            if (level == previousLevel)
            {
                // A sibling shares the previous child's parent. If the previous child had no link,
                // this child has none either.
                if (!links.ContainsKey(previousId))
                {
                    return false;
                }

                parentId = links[previousId];
                return true;
            }
            if (level < previousLevel)
            {
                if (!links.ContainsKey(previousId) || !links.ContainsKey(links[previousId]))
                {
                    return false;
                }

                // A shallower child climbs from the previous child's grandparent, one more step
                // for each extra level dropped. For example, with levels A=0, B=1, C=2, D=1, D
                // gets links[links[C]] = A. If D were at level 0, the loop finds no parent for A
                // and returns false.
                parentId = links[links[previousId]];
                for (; previousLevel - level > 1; previousLevel--)
                {
                    if (!links.ContainsKey(parentId))
                    {
                        return false;
                    }

                    parentId = links[parentId];
                }
                return true;
            }
            return false;
        }
    }
}
