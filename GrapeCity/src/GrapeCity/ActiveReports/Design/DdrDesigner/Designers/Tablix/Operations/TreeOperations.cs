/*
 * Edits a layout tree of INode objects in which each node's Size extends a position axis, so a
 * node's end position is the sum of the Sizes on its path, as the Traverse accumulators here
 * compute it. The crosswise operations insert or merge a whole level at one position: they wrap
 * the nodes found there in generated nodes and enlarge the nodes that span past that position. The
 * adjacent operations add, remove, split or merge siblings and chains. Positions are compared with
 * AlmostEquals, which allows a one-twip difference. Each edit assigns a new sequence to Children,
 * and new nodes come from the caller's factory delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Operations
{
    internal static class TreeOperations
    {
        /// <summary>
        /// Inserts a level at target's start position across the whole tree. main becomes the new
        /// parent of target, and every other branch crossing that boundary gets a satellite from
        /// generateSatellite in the same place. Throws for the root, which has no parent to insert
        /// under.
        /// </summary>
        public static void AddOutsideCrosswise(INode target, INode main, Func<INode> generateSatellite)
        {
            if (target.Parent == null)
            {
                throw new InvalidOperationException("Cannot insert parent node for root node.");
            }

            var root = target.FindRoot();
            var distance = target.StartPos();

            // Collects the nodes whose accumulated end position (each node's Size added to its
            // parent's position) is within a twip of distance. These nodes end exactly on the
            // boundary where the new level goes, so their children are what gets wrapped.
            var closestNonZeroAncestorsOfLevelNodes = new[] { root }.Traverse<INode, Length>(
                node => node.Children,
                false,
                (node, pos) => TreeOperations.AlmostEquals(pos, distance),
                (node, pos) => pos >= distance,
                (pos, node) => node.Size + pos).ToList();

            var previous = target;
            // Sizes are widened only when a boundary node exists and target is a TablixMember.
            if (closestNonZeroAncestorsOfLevelNodes.Any() && target.Item is TablixMember)
            {
                // if target grouping is null, then it is a static member,
                // and grouping should also apply when the distance is zero
                if (((TablixMember)target.Item).Grouping == null || distance> Length.Zero)
                {
                    // Every node other than root and target that ends past distance spans the new
                    // level and grows by main.Size. For example, with distance 1in and main.Size
                    // 0.25in, a node ending at 1.5in gains 0.25in of Size.
                    foreach (var nonZeroAncestorNode in new[] { root }.Traverse<INode, Length>(node => node.Children,
                        false,
                        (node, pos) => !node.Equals(root) && !node.Equals(target) && pos > distance,
                        (node, pos) => pos >= distance, (pos, node) => node.Size + pos).ToList())
                    {
                        nonZeroAncestorNode.Size += main.Size;
                    }
                }
               
            }

            // Walks up from target.Parent, and the accumulator lambda rewrites each ancestor the
            // traversal hands it. On the first rewrite, while previous is still target, target is
            // wrapped in main and each other child in a new satellite. On later rewrites the child
            // on the path from target, already rewritten, is kept as it is. The first result
            // becomes mainNode, or root when none is returned.
            var mainNode = new[] { target.Parent }.Traverse<INode, Length>(node => node == null ? null : new[] { node.Parent },
                         true,
                                   (node, pos) => closestNonZeroAncestorsOfLevelNodes.Contains(node),
                                   (node, pos) => closestNonZeroAncestorsOfLevelNodes.Contains(node),
                                   (pos, node) =>
                                   {
                                       bool isPreviousTarget = previous.Equals(target);
                                       var list = new List<INode>();
                                       foreach (var child in node.Children)
                                       {
                                           bool isSameReference = child.Equals(previous);
                                           var parentNode = (isPreviousTarget && isSameReference) ? main : generateSatellite();
                                           if (!isPreviousTarget && isSameReference)
                                           {
                                               list.Add(child);
                                               continue;
                                           }

                                           parentNode.Children = new List<INode>() { child };
                                           list.Add(parentNode);
                                       }

                                       node.Children = list;
                                       // previous marks the child that the next ancestor up must
                                       // keep unwrapped.
                                       previous = node;
                                       return node.Size;
                                   }).FirstOrDefault() ?? root;

            // Boundary nodes off target's path get the same level: each of their children moves
            // under its own new satellite, so every branch crossing distance gains one node.
            foreach (var node in closestNonZeroAncestorsOfLevelNodes.Except(new[] {mainNode}))
            {
                var nodes = new List<INode>();

                foreach (var child in node.Children)
                {
                    var newChild = generateSatellite();
                    newChild.Children = new List<INode> { child };
                    nodes.Add(newChild);
                }

                node.Children = nodes;
            }
        }

        /// <summary>
        /// Inserts child directly under target, giving it target's former children, and adds a
        /// matching level at target's end position throughout the tree.
        /// </summary>
        public static void AddChildCrosswise(INode target, INode child, Func<INode> generateSatellite)
        {
            var root = target.FindRoot();

            var distance = target.EndPos();

            // Boundary nodes here exclude the root and end within a twip of target's end. Because
            // && binds tighter than ||, the clause distance.IsZero && pos.IsZero is tested for
            // every node, root included.
            var closestNonZeroAncestorsOfLevelNodes = new[] { root }.Traverse<INode, Length>(
                node => node.Children,
                false,
                (node, pos) => !node.Equals(root) && TreeOperations.AlmostEquals(pos, distance) || distance.IsZero && pos.IsZero,
                (node, pos) => !node.Equals(root) && pos >= distance,
                (pos, node) => node.Size + pos).ToList();

            // child takes target's children before target's list is replaced, so no subtree is
            // dropped. previous starts at child so the walk up leaves it unwrapped.
            child.Children = target.Children.ToList();
            target.Children = new List<INode>() { child };

            var previous = child;
            if (closestNonZeroAncestorsOfLevelNodes.Any() && target.Item is TablixMember)
            {
                // if target grouping is null, then it is a static member,
                // and grouping should also apply when the distance is zero
                if (((TablixMember)target.Item).Grouping == null || distance> Length.Zero)
                {
                    foreach (var nonZeroAncestorNode in new[] { root }.Traverse<INode, Length>(node => node.Children,
                        false,
                        (node, pos) => !node.Equals(root) && !node.Equals(target) && pos > distance,
                        (node, pos) => !node.Equals(root) && pos >= distance, (pos, node) => node.Size + pos).ToList())
                    {
                        nonZeroAncestorNode.Size += child.Size;
                    }
                }
               
            }

            // Walks up from target itself. Each ancestor it rewrites keeps the child on the path
            // from child unchanged, moves every other child under its own satellite, and then
            // becomes previous for the next level up.
            var mainNode = new[] { target }.Traverse<INode, Length>(node => node == null ? null : new[] { node.Parent },
                               true,
                                         (node, pos) => closestNonZeroAncestorsOfLevelNodes.Contains(node),
                                         (node, pos) => closestNonZeroAncestorsOfLevelNodes.Contains(node),
                                         (pos, node) =>
                                         {
                                             var nodes = new List<INode>();
                                             foreach (var item in node.Children)
                                             {
                                                 if (item.Equals(previous))
                                                 {
                                                     nodes.Add(item);
                                                     continue;
                                                 }

                                                 var newNode = generateSatellite();
                                                 newNode.Children = new List<INode>() { item };
                                                 nodes.Add(newNode);
                                             }

                                             node.Children = nodes;
                                             previous = node;
                                             return node.Size;
                                         }).FirstOrDefault() ?? root;

            // Unlike AddOutsideCrosswise, each remaining boundary node gets one satellite that
            // takes over all its children as a group.
            foreach (var node in closestNonZeroAncestorsOfLevelNodes.Except(new[] { mainNode }))
            {
                var newNode = generateSatellite();
                newNode.Children = node.Children.ToList();
                node.Children = new List<INode>() { newNode };
            }
        }

        /// <summary>
        /// Inserts a new sibling of target, before it when startPos is true and after it otherwise.
        /// The node made by generateNode from target receives a single chain of clones of the sized
        /// nodes met by following first children down from target; nodes without size on that path
        /// are skipped. For example, target at index 2 with startPos false gives insertion index 3.
        /// </summary>
        public static void AddAdjacent(INode target, Func<INode, INode> generateNode, Func<INode, INode> cloneForNode, bool startPos)
        {
            var parent = target.Parent;
            if (parent == null)
            {
                throw new InvalidOperationException("Cannot insert adjacent node for root node.");
            }

            var targetIndex = parent.Children.IndexOf(target) + (!startPos ? 1 : 0);
            var newNode = generateNode(target);
            var last = newNode;
            var sibling = target;
            while (sibling.Children.Any())
            {
                sibling = sibling.Children.First();
                if (Node.HasSize(sibling))
                {
                    var node = cloneForNode(sibling);
                    last.Children = new[] { node };
                    last = node;
                }
            }

            // The new list is built from a snapshot of the old children. Take and Skip around
            // targetIndex place newNode there, and an index equal to the count appends it.
            var oldChildren = parent.Children.ToArray();
            parent.Children = oldChildren.Take(targetIndex).Concat(new [] { newNode }).Concat(oldChildren.Skip(targetIndex));
        }

        /// <summary>
        /// Adds a level inside target's span, at its end position when startPos is false and at its
        /// start when startPos is true, using generateNode for every new node.
        /// </summary>
        public static void AddInsideCrosswise(INode target, Func<INode> generateNode, bool startPos)
        {
            var root = target.FindRoot();

            if (!startPos)
            {
                var distance = target.EndPos();
                // Finds the non-root nodes ending within a twip of target's end. Each one receives
                // one generated node between itself and its children.
                var list = new[] { root }.Traverse<INode, Length>(node => node.Children,
                                   false,
                                   (node, pos) => !node.Equals(root) && TreeOperations.AlmostEquals(pos, distance),
                                   (node, pos) => !node.Equals(root) && pos >= distance,
                                   (pos, node) => node.Size + pos)
                                    .ToList();
                bool isFirst = true;
                foreach (var node in list)
                {
                    var grandChild = node.Children.ToArray();
                    var cloneNode = generateNode();
                    cloneNode.Children = grandChild;
                    node.Children = new[] { cloneNode };

                    // Widening runs once, right after the first boundary node is wrapped. It adds
                    // that first generated node's Size to every non-root node ending past
                    // distance.
                    if (isFirst)
                    {
                        var cloneForFirst = new[] { root }.Traverse<INode, Length>(item => item.Children,
                                false,
                                (item, pos) => !item.Equals(root) && pos > distance,
                                (item, pos) => !item.Equals(root) && pos >= distance,
                                (pos, node1) => node1.Size + pos).ToList();
                        isFirst = false;
                        foreach (INode nodess in cloneForFirst)
                        {
                            var nsize = nodess.Size;
                            nodess.Size = nsize + cloneNode.Size;
                        }
                    }
                }
            }
            else
            {
                var distance = target.StartPos();
                // In this search the accumulator adds each node's parent Size (its own Size when
                // it has no parent) rather than its own Size, unlike the other searches in this
                // class.
                var list = new[] { root }.Traverse<INode, Length>(node => node.Children,
                                   false,
                                   (node, pos) => !node.Equals(root) && TreeOperations.AlmostEquals(pos, distance),
                                   (node, pos) => !node.Equals(root) && pos >= distance,
                                   (pos, node) => (node.Parent != null ? node.Parent.Size : node.Size) + pos).ToList();

                if (list.Any() && target.Item is TablixMember)
                {
                    // if target grouping is null, then it is a static member,
                    // and grouping should also apply when the distance is zero
                    if (((TablixMember)target.Item).Grouping == null || distance> Length.Zero)
                    {
                        // Each non-root node ending past distance grows by the Size of a node from
                        // generateNode. That node is only measured and is not placed in the tree.
                        foreach (var nodess in new[] { root }.Traverse<INode, Length>(node => node.Children,
                              false,
                                        (node, pos) => !node.Equals(root) && pos > distance,
                                        (node, pos) => pos >= distance, (pos, node) => node.Size + pos).ToList())
                        {
                            var newNode = generateNode();
                            var nsize = nodess.Size;
                            nodess.Size=
                                nsize +
                                newNode.Size;
                        }
                    }
                }

                // Each boundary node is wrapped in a new node that takes over its Color, leaving
                // the wrapped node uncolored. ProcessWithParentUpdate collects the wrappers per
                // original parent and assigns them at the end.
                list.ProcessWithParentUpdate(node =>
                {
                    var newNode = generateNode();
                    newNode.Color = node.Color;
                    node.Color = null;
                    newNode.Children = new[] { node };
                    return newNode;
                });
            }
        }

        /// <summary>
        /// Two lengths count as equal when their twip values differ by at most one: 1440 and 1441
        /// match, while 1440 and 1442 do not.
        /// </summary>
        public static bool AlmostEquals(this Length a, Length b)
        {
            return Math.Abs(a.ToTwips() - b.ToTwips()) <= 1;
        }

        /// <summary>
        /// Removes target and puts its children in its place, keeping their order. For example, [A,
        /// T, B] with T's children [x, y] becomes [A, x, y, B]. Inserting after index before
        /// RemoveAt keeps index pointing at target. Throws for the root.
        /// </summary>
        public static void RemoveNode(INode target)
        {
            var parent = target.Parent;
            if (parent == null)
            {
                throw new InvalidOperationException("Cannot remove root node.");
            }

            var list = parent.Children.ToList();
            var index = list.IndexOf(target);
            list.InsertRange(index + 1, target.Children.ToList());
            list.RemoveAt(index);
            parent.Children = list;
        }

        /// <summary>
        /// Walks up from target to the first node whose parent is the root or has more than one
        /// child, and detaches that node from its parent. Returns that node and all its
        /// descendants; the subtree stays linked below the detached node.
        /// </summary>
        public static IEnumerable<INode> RemoveAdjacent(INode target)
        {
            if (target.Parent == null)
            {
                throw new InvalidOperationException("Cannot remove root node.");
            }

            var node = new[] { target }.Traverse(
                                             (child) => new[] { child.Parent },
                                             (child) => child.Parent.Parent == null || child.Parent.Children.Count() > 1
                                            ).First();

            var parent = node.Parent;
            var list = parent.Children.ToList();
            list.Remove(node);
            parent.Children = list;

            List<INode> deletedNodes = new List<INode>();
            deletedNodes.AddRange(new[] { node }.Traverse(
                                                        (child) => child.Children.ToArray(),
                                                                true,
                                                                (child) => true));
            return deletedNodes;
        }

        private static Length Min(Length a, Length b)
        {
            return a < b ? a : b;
        }

        private static Length Max(Length a, Length b)
        {
            return a > b ? a : b;
        }

        /// <summary>
        /// Removes the range from startPos to endPos from every branch by shrinking each
        /// overlapping node by the overlap. A node left without size gives up its Value, which is
        /// added to the returned list, and loses its Color when removeColor is set. If it is then
        /// uncolored and has children, RemoveNode moves those children up. Throws on a null root or
        /// on an empty or reversed range.
        /// </summary>
        public static IEnumerable<object> CutOutCrosswise(INode treeRoot, Length startPos, Length endPos, bool removeColor)
        {
            if (treeRoot == null)
            {
                throw new ArgumentException("treeRoot");
            }

            if (endPos <= startPos)
            {
                throw new InvalidOperationException("The end position must be greater than the start position.");
            }

            //Select nodes which will be cut out. Closest from end position nodes should be cut firstly.
            var cutNodes1 = new[] { treeRoot }.Traverse<INode, Length>(by => by.Children, false,
                                              (node, pos) => !node.Equals(treeRoot) && (pos > startPos && pos - node.Size < endPos || (!Node.HasSize(node) && TreeOperations.AlmostEquals(pos, startPos))),
                                                                (node, pos) => !node.Equals(treeRoot) && pos - node.Size >= endPos,
                                                                (pos, node) => node.Size + pos)
                                                   .ToList();
            // The selected nodes are non-root nodes whose span, from pos - Size to pos, overlaps
            // the range, plus sizeless nodes ending at startPos. OrderByDescending buffers its
            // whole input on first enumeration, so every StartPos and EndPos is taken before the
            // loop changes any Size or link.
            var cutNodes = cutNodes1
                                    .Select(node => new { Node = node, StartPos = node.StartPos(), EndPos = node.EndPos() })
                                    .OrderByDescending(@do => @do.EndPos);
            var valuesList = new List<object>();
            foreach (var container in cutNodes)
            {
                var node = container.Node;
                var nodeStartPos = container.StartPos;
                var nodeEndPos = container.EndPos;

                // Computes the overlap length. With range 1in–2in and a node spanning 0.5in–1.5in,
                // min(2,1.5) - max(1,0.5) = 0.5in, so a 1in node shrinks to 0.5in. A node spanning
                // 1.2in–1.8in loses all 0.6in and is left with no size.
                var cutOutSize = TreeOperations.Min(endPos, nodeEndPos) - TreeOperations.Max(startPos, nodeStartPos);
                if (Node.HasSize(node))
                {
                    node.Size -= cutOutSize;

                    if (!Node.HasSize(node))
                    {
                        // Only nodes that lose their size in this call contribute a Value; nodes
                        // that were already sizeless keep theirs.
                        valuesList.Add(node.Value);
                        node.Value = null;
                    }
                }

                if (node.Size < Length.Zero)
                {
                    throw new Exception("The node size is negative");
                }

                if (!Node.HasSize(node))
                {
                    if (node.Color != null && removeColor)
                    {
                        node.Color = null;
                    }

                    // A sizeless node that keeps a Color, or that has no children, stays in the
                    // tree.
                    if (node.Color == null && node.Children.Any())
                    {
                        TreeOperations.RemoveNode(node);
                    }
                }
            }

            return valuesList;
        }

        /// <summary>
        /// Collapses a parent-to-child chain of nodes into the first element of source. Exactly one
        /// member may have a parent outside the set, exactly one may lack a single child in the
        /// set, and at most one may be colored; otherwise it throws. source must not be empty,
        /// since its first item is read directly.
        /// </summary>
        public static IEnumerable<INode> MergeAdjacent(IEnumerable<INode> source, Length step)
        {
            var mergingList = source.ToList();
            var targetNode = mergingList[0];

            var parentNodes = mergingList.Where(by => !mergingList.Contains(by.Parent)).ToList();
            var childNodes = mergingList.Where(by => by.Children.Count() != 1 || !mergingList.Contains(by.Children.First())).ToList();

            if (parentNodes.Count != 1 || childNodes.Count != 1
                || mergingList.Count(by => by.Color != null) > 1)
            {
                throw new InvalidOperationException("Incorrect merging nodes!");
            }

            var parentNode = parentNodes[0];
            var childNode = childNodes[0];

            // The target takes the chain bottom's children and then replaces the chain top at the
            // same index in that node's parent.
            if (!targetNode.Equals(childNode))
            {
                targetNode.Children = childNode.Children;
            }

            if (!targetNode.Equals(parentNode))
            {
                var parentParentNode = parentNode.Parent;
                var list = parentParentNode.Children.ToList();
                var index = list.IndexOf(parentNode);
                list.Insert(index + 1, targetNode);
                list.RemoveAt(index);
                parentParentNode.Children = list;
            }

            // The new Size is step plus the Size of every chain member, target included. For
            // example, sizes 0.5in and 0.25in with step 0 give 0.75in.
            targetNode.Size = mergingList.Aggregate(step, (x, y) => y.Size + x);

            // Returns the other chain members, which the tree no longer reaches through Children.
            mergingList.Remove(targetNode);
            return mergingList;
        }

        /// <summary>
        /// Merges siblings into the first node of source. In the parent's order, target gets the
        /// children of each merged node, or a fresh generateNode() node for a merged leaf, and the
        /// other merged nodes leave the parent. For example, parent [A, B, C, D] merging [B, D]
        /// becomes [A, B, C], with B holding B's and D's children. Throws if any node has a
        /// different parent.
        /// </summary>
        public static IEnumerable<INode> MergeCrosswise(IEnumerable<INode> source, Func<INode> generateNode)
        {
            var mergingList = source.ToList();
            var targetNode = mergingList[0];
            if (mergingList.Any(by => !by.Parent.Equals(targetNode.Parent)))
            {
                throw new InvalidOperationException("Incorrect method arguments!");
            }

            var parent = targetNode.Parent;
            var parentChildren = parent.Children;
            var rejectedNodes = new List<INode>();
            var combinedNodes = new List<INode>();
            foreach (var node in parentChildren)
            {
                if (mergingList.Contains(node))
                {
                    if (node.Children.Any())
                    {
                        combinedNodes.AddRange(node.Children);
                    }
                    else
                    {
                        combinedNodes.Add(generateNode());
                    }
                }

                if (!mergingList.Contains(node) || node.Equals(targetNode))
                {
                    rejectedNodes.Add(node);
                }
            }

            targetNode.Children = combinedNodes;
            parent.Children = rejectedNodes;

            mergingList.Remove(targetNode);
            return mergingList;
        }

        /// <summary>
        /// Splits target so that each of its children gets its own parent. target keeps its first
        /// child, and each further child goes under a new node from generateNode, inserted right
        /// after target in order. Returns target followed by those new nodes; with zero or one
        /// child no new nodes are made.
        /// </summary>
        public static IEnumerable<INode> SplitCrosswise(INode target, Func<INode> generateColorNode, Func<INode> generateNode)
        {
            var parent = target.Parent;
            if (parent == null)
            {
                throw new InvalidOperationException("Cannot split the root node.");
            }

            var splittingList = new List<INode>() { target };

            // A colored target first gets a new parent from generateColorNode carrying its Color.
            // The new siblings are then inserted under that color node instead of the old parent.
            if (Node.IsColored(target))
            {
                var colorNode = generateColorNode();
                colorNode.Color = target.Color;
                colorNode.Children = new[] { target };
                target.Color = null;

                var siblings = parent.Children.ToArray();
                siblings[siblings.IndexOf(target)] = colorNode;
                parent.Children = siblings;
                parent = colorNode;
            }

            var direct = target.Children.ToArray();
            for (var i = 1; i < direct.Length; i++)
            {
                splittingList.Add(generateNode());
            }

            for (var i = 0; i < direct.Length; i++)
            {
                splittingList[i].Children = new[] { direct[i] };
            }

            var list = parent.Children.ToList();
            var index = list.IndexOf(target);
            list.InsertRange(index + 1, splittingList.Where(by=>!(by==target)));
            parent.Children = list;

            return splittingList;
        }

        /// <summary>
        /// Cuts target along the position axis at the tree's level bounds inside its span, turning
        /// it into a chain. target keeps the first piece, and new nodes from generateNode, one per
        /// further piece, hang below it, with target's former children under the last one.
        /// </summary>
        public static void SplitAdjacent(INode target, Func<Length, INode> generateNode)
        {
            if (target.Parent == null)
            {
                throw new InvalidOperationException("Cannot split the root node.");
            }

            var root = target.FindRoot();
            var startDistance = target.StartPos();
            var endDistance = target.EndPos();

            // Takes the level bounds after start, up to and including end, as offsets from start.
            // For example, start 1in, end 2in and bounds 1.5in and 2in give offsets 0.5in and 1in,
            // so splitList is [0.5in, 0.5in]. At least one bound must fall in the range, because
            // levelBounds[0] is read directly.
            var levelBounds = root.LevelsBounds().Where(by => by > startDistance && by <= endDistance)
                                    .Select(cg => cg - startDistance).ToArray();

            var splitList = new List<Length>() { levelBounds[0] };
            for (var i = 1; i < levelBounds.Length; i++)
            {
                splitList.Add(levelBounds[i] - levelBounds[i - 1]);
            }

            // target takes the first piece, and GetMainNodeChildren consumes the rest from front
            // to back.
            target.Size = splitList[0];
            splitList.RemoveAt(0);

            target.Children = new[]
                {
                    TreeOperations.GetMainNodeChildren(splitList, generateNode, target.Children.ToArray())
                };
        }

        /// <summary>
        /// Walks up from target to the nearest node that is colored and sized, or whose parent is
        /// colored and sizeless. It clones that whole path plus target's subtree and inserts the
        /// clone before or after the group, as addToTop says. Returns the top of the clone, and
        /// throws if the walk yields no nodes.
        /// </summary>
        public static INode AddTotal(INode target, bool addToTop, Func<INode, INode> cloneNode)
        {
            var colorNodes = new[] { target }.Traverse(cs => cs == null ? null : new[] { cs.Parent }, true,
                                            cx => true,
                                            //Проверяем что текущая (cy) или родительская цветная нода не заполнена
                                            cy => (cy.Color != null && Node.HasSize(cy)) || (cy.Parent != null && cy.Parent.Color != null && !Node.HasSize(cy.Parent))).ToList();

            if (colorNodes.Count == 0)
            {
                throw new InvalidOperationException("Color node not found");
            }

            //Color node
            var last = colorNodes.Last();
            var newNode = cloneNode(last);
            var newParent = newNode;

            // colorNodes[0] is the walk's start, so cloning from the second-to-last item back to
            // index 0 builds the copy top-down and leaves newParent as the clone of that start.
            for (var i = colorNodes.Count - 2; i >= 0; i--)
            {
                var cloned = cloneNode(colorNodes[i]);
                newParent.Children = new[] { cloned };
                newParent = cloned;
            }

            foreach (var child in colorNodes.First().Children)
            {
                TreeOperations.CloneTree(child, newParent, cloneNode);
            }

            // When last's parent is colored and sizeless, the copy is inserted beside that parent
            // in the grandparent's list; otherwise it is inserted beside last.
            var hasColorParent = last.Parent.Color != null && !Node.HasSize(last.Parent);
            var listParent = hasColorParent ? last.Parent.Parent : last.Parent;
            var insertIndex = listParent.Children.IndexOf(hasColorParent ? last.Parent : last);
            var list = listParent.Children.ToList();
            if (addToTop)
            {
                list.Insert(insertIndex, newNode);
            }
            else
            {
                list.Insert(insertIndex + 1, newNode);
            }

            listParent.Children = list;

            return newNode;
        }

        /// <summary>
        /// Applies process to each node and groups the results by the node's parent as read before
        /// process runs. Then each such parent's Children is set to its results in source order,
        /// and that parent's children not in source are not carried over.
        /// </summary>
        private static void ProcessWithParentUpdate(this IEnumerable<INode> source, Func<INode, INode> process)
        {
            var changes = new Dictionary<INode, List<INode>>();
            foreach (var node in source)
            {
                var parent = node.Parent;
                var changed = process(node);
                List<INode> parentChanges;
                if (!changes.TryGetValue(parent, out parentChanges))
                {
                    parentChanges = new List<INode>();
                    changes.Add(parent, parentChanges);
                }

                parentChanges.Add(changed);
            }

            foreach (var change in changes)
            {
                change.Key.Children = change.Value;
            }
        }

        /// <summary>
        /// Appends a clone of source under parent and recurses into its children. A colored node
        /// without size is not cloned; its children are cloned straight under parent, which removes
        /// that color wrapper from the copy.
        /// </summary>
        private static void CloneTree(INode source, INode parent, Func<INode, INode> cloneNode)
        {
            if (source.Color == null || (source.Color != null && Node.HasSize(source)))
            {
                var list = parent.Children.ToList();
                var newNode = cloneNode(source);
                list.Add(newNode);
                parent.Children = list;
                foreach (var node in source.Children)
                {
                    TreeOperations.CloneTree(node, newNode, cloneNode);
                }
            }
            else
            {
                foreach (var node in source.Children)
                {
                    TreeOperations.CloneTree(node, parent, cloneNode);
                }
            }
        }

        /// <summary>
        /// Builds a chain of generated nodes, one per remaining size, consuming sizes from the
        /// front of the list it is given. The deepest node gets nodes as its children when there
        /// are any. Returns the top of the chain, or null when sizes is empty or its first item
        /// equals the Length converted from a null string.
        /// </summary>
        private static INode GetMainNodeChildren(IList<Length> sizes, Func<Length, INode> generateNode, INode[] nodes)
        {
            if (!sizes.Any() || sizes[0] == (Length)(string)null)
            {
                return null;
            }

            var size = sizes[0];
            var main = generateNode(size);
            var returnResult = main;
            sizes.RemoveAt(0);
            var result = GetMainNodeChildren(sizes, generateNode, nodes);
            if (result != null)
            {
                //Если нашли подлинейчатые элементы, то задаем их в качестве детей
                main.Children = new[] { result };
            }
            else if (nodes.Length != 0)
            {
                //Если подлинейчатых элементов нет, то задаем нововставляемым элементам исходные дочерние ноды
                main.Children = nodes;
            }

            return returnResult;
        }
    }
}
