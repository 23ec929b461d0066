/*
 * Generic helpers that walk forests of ITreeNode nodes through their children lists. Each helper
 * reports the nesting level, starting at 0 for the given roots.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TreeNodeUtility
    {
        /// <summary>
        /// Pre-order depth-first walk: a node is visited before its children, and the callback
        /// receives its depth.
        /// </summary>
        public static void _traverseDFS<T>(List<T> nodes, _TreeNodeTraverseCallback<T> callback, int level = 0) where T : ITreeNode<T>
        {
            foreach (var node in nodes)
            {
                callback(node, level);

                _TreeNodeUtility._traverseDFS(node.children, callback, level + 1);
            }
        }

        /// <summary>
        /// Breadth-first walk. For roots A and B, where A has child A1, the visits are A at 0, B at
        /// 0, then A1 at 1.
        /// </summary>
        public static void _traverseBFS<T>(List<T> nodes, _TreeNodeTraverseCallback<T> callback) where T : ITreeNode<T>
        {
            List<T> queue = new List<T>();

            int level = 0;

            foreach (var node in nodes)
            {
                queue.push(node);
            }

            while (queue.Count > 0)
            {
                // Taking the queue size before the inner loop limits the pass to one level,
                // because children pushed during the pass belong to the next level.
                int count = queue.Count;

                for (int i = 0; i < count; i++)
                {
                    var node = queue.shift();

                    callback(node, level);

                    foreach (var child in node.children)
                    {
                        queue.push(child);
                    }
                }

                level++;
            }
        }


        /// <summary>
        /// The callback turns each group into a new node, which then becomes the parent argument
        /// for that group's children. Siblings therefore share the same parent node.
        /// </summary>
        public static void _traverseGrouping<N, T>(List<T> groups, N node, int level, _TreeNodeGroupingTraverseCallback<N, T> callback) where T : ITreeNode<T>
        {
            foreach (var group in groups)
            {
                var newNode = callback(node, group, level);

                _TreeNodeUtility._traverseGrouping(group.children, newNode, level + 1, callback);
            }
        }

        /// <summary>
        /// Pre-order depth-first search that returns the first node the predicate accepts. A
        /// matching node is returned before its subtree is searched.
        /// </summary>
        public static T _find<T>(List<T> nodes, _TreeNodePredicateCallback<T> callback, int level = 0) where T : ITreeNode<T>
        {
            foreach (var node in nodes)
            {
                if (callback(node, level))
                {
                    return node;
                }
                else
                {
                    var targetNode = _TreeNodeUtility._find(node.children, callback, level + 1);

                    if (targetNode != null)
                    {
                        return targetNode;
                    }
                }
            }

            // No match returns default(T), which is null when T is a reference type.
            return default;
        }
    }

}
