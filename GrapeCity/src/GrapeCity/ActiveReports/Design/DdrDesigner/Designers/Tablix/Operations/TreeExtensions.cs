/*
 * Helpers for walking an INode tree up through Parent or down through Children, finding nodes by a
 * predicate, by position along the tree's size axis, or by structural shape. Every walk ends in
 * TraverseImpl, which can fold a running aggregate from each node onto its children. That
 * aggregate is usually a Length summing node sizes, so the value at a node is its end distance
 * from the start of the root. Results are lazy, so callers that need only side effects, such as
 * GetDistance and IsOutermostDescendant, force enumeration themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Operations
{
	internal static class TreeExtensions
	{
		/// <summary>
		/// Uses forceTraverse false and a stop that never fires, so a matching top-level item is
		/// yielded without walking its children.
		/// </summary>
		public static IEnumerable<TR> Traverse<TR>(this IEnumerable<TR> items, Func<TR, IEnumerable<TR>> getNext, Func<TR, bool> predicate)
		{
			return items.Traverse<TR>(getNext, false, predicate);
		}

		public static IEnumerable<TR> Traverse<TR>(
			this IEnumerable<TR> items,
			Func<TR, IEnumerable<TR>> getNext,
			bool forceTraverse,
			Func<TR, bool> predicate)
		{
			return items.Traverse(getNext, forceTraverse, predicate, _ => false);
		}

		public static IEnumerable<TR> Traverse<TR>(
			this IEnumerable<TR> items,
			Func<TR, IEnumerable<TR>> getNext,
			bool forceTraverse,
			Func<TR, bool> predicate,
			Func<TR, bool> stop)
		{
			// Adapts node-only callbacks to the aggregate form: the int seed 0 and the identity
			// process leave the aggregate unused.
			return items.TraverseImpl(getNext, forceTraverse, (node, aggregate) => predicate(node), (node, aggregate) => stop(node), 0, (aggregate, node) => aggregate);
		}

		public static IEnumerable<TR> Traverse<TR, TAggregate>(
			this IEnumerable<TR> items,
			Func<TR, IEnumerable<TR>> getNext,
			bool forceTraverse,
			Func<TR, TAggregate, bool> predicate,
			Func<TR, TAggregate, bool> stop,
			Func<TAggregate, TR, TAggregate> process)
		{
			TAggregate seed;
			// Length aggregates start at Length.Zero so that cumulative distances start at zero;
			// every other type starts at its default.
			if (typeof(Length) == typeof(TAggregate))
				seed = (TAggregate)Convert.ChangeType(Length.Zero, typeof(TAggregate));
			else
				seed = default(TAggregate);
			return items.TraverseImpl(getNext, forceTraverse, predicate, stop, seed, process);
		}

		public static IEnumerable<TR> Traverse<TR, TAggregate>(
			this IEnumerable<TR> items,
			Func<TR, IEnumerable<TR>> getNext,
			bool forceTraverse,
			Func<TR, TAggregate, bool> predicate,
			Func<TR, TAggregate, bool> stop,
			TAggregate seed,
			Func<TAggregate, TR, TAggregate> process)
		{
			return items.TraverseImpl(getNext, forceTraverse, predicate, stop, seed, process);
		}

		/// <summary>
		/// For each item, yields it when predicate matches, then walks its children unless
		/// forceTraverse is false after a match or stop returns true.
		/// </summary>
		private static IEnumerable<TR> TraverseImpl<TR, TAggregate>(
			this IEnumerable<TR> items,
			Func<TR, IEnumerable<TR>> getNext,
			bool forceTraverse,
			Func<TR, TAggregate, bool> predicate,
			Func<TR, TAggregate, bool> stop,
			TAggregate seed,
			Func<TAggregate, TR, TAggregate> process)
		{
			// Because this is an iterator, these checks and all callbacks run only when the result
			// is first enumerated, not when the method is called.
			if (stop == null)
				throw new ArgumentNullException(nameof(stop));
			if (process == null)
				throw new ArgumentNullException(nameof(process));
			foreach (TR item in items)
			{
				// Folds the item onto its parent's aggregate; with sizes 2 then 3, the child's
				// aggregate is 5.
				TAggregate aggregate = process(seed, item);
				if (predicate(item, aggregate))
				{
					yield return item;
					if (!forceTraverse)
						continue;
				}
				if (stop(item, aggregate))
					continue;
				// Children are always walked with forceTraverse true and this item's aggregate as
				// their seed, so below the first level only stop can end descent.
				foreach (TR child in getNext(item).TraverseImpl(getNext, true, predicate, stop, aggregate, process))
					yield return child;
			}
		}

		/// <summary>
		/// Walks from node up to the root, yielding every node and stopping at the one whose Parent
		/// is null; process runs on the root too.
		/// </summary>
		private static IEnumerable<INode> TraverseUp<TAggregate>(
			INode node,
			Func<TAggregate, INode, TAggregate> process)
		{
			return new INode[1]{ node }.Traverse(current =>
			{
				if (current == null)
					return null;
				return new INode[1]{ current.Parent };
			}, true, (current, aggregate) => true, (current, aggregate) =>
			{
				if (current != null)
					return current.Parent == null;
				return true;
			}, process);
		}

		/// <summary>
		/// Yields at most one node: the first of node and its ancestors that matches. The stop
		/// repeats predicate because levels above the first are walked with forceTraverse true.
		/// </summary>
		public static IEnumerable<INode> FindClosestAncestorOrSelf(this INode node, Func<INode, bool> predicate)
		{
			return new INode[1]{ node }.Traverse(current =>
			{
				if (current == null)
					return null;
				return new INode[1]{ current.Parent };
			}, false, predicate, current =>
			{
				if (current != null)
				{
					if (current.Parent != null)
						return predicate(current);
				}
				return true;
			});
		}

		/// <summary>
		/// True when node is outermost on the first-child side or on the last-child side.
		/// </summary>
		public static bool IsOutermostDescendant(this INode node, INode ancestor)
		{
			if (!IsOutermostDescendant(node, ancestor, true))
				return IsOutermostDescendant(node, ancestor, false);
			return true;
		}

		public static bool IsOutermostDescendant(this INode node, INode ancestor, bool left)
		{
			// Written by process and read after the walk; the traversal yields nothing.
			bool isOutermost = true;

			new INode[1]{ node }.Traverse(current =>
			{
				if (current == null)
					return null;
				return new INode[1]{ current.Parent };
			}, false, (current, aggregate) => false, (current, aggregate) =>
			{
				// The walk stops once any step fails the check, or at the direct child of
				// ancestor.
				if (current != null)
				{
					if (!current.Parent.Equals(ancestor))
						return !aggregate;
				}
				return true;
			}, true, (aggregate, current) =>
			{
				// True while each node so far is the first (left) or last child of its parent, so
				// the result holds only if every node up to the child of ancestor is.
				var isNodeParentLastChild = aggregate
										&& (left
										? (current.Parent.Children.First())
										: (current.Parent.Children.Last())).Equals(current);

				return (isOutermost = isNodeParentLastChild);
			}).ToArray();

			return isOutermost;
		}

		public static IEnumerable<INode> FindNodesInBounds(this INode root, Length startDistance, Length endDistance)
		{
			// Widens the bounds by one twip on each side to absorb rounding.
			var start = startDistance - Length.FromTwips(1f, startDistance.OriginalUnit);
			Length end = endDistance + Length.FromTwips(1f, endDistance.OriginalUnit);

			// A non-root node matches when its span, from its end distance minus its size up to
			// its end distance, lies within the widened bounds. Example: a node from 0 to 2
			// matches bounds 0 to 2.
			return new INode[1]{ root }.Traverse<INode, Length>(node => node.Children, false, (node, distance) =>
			{
				if (!node.Equals(root))
				{
					if (distance - node.Size >= start)
						return distance <= end;
				}
				return false;
			}, (node, distance) => !node.Equals(root) && distance > end, (distance, node) => distance + node.Size);
		}

		private static IEnumerable<INode> FindNodesAtDistance(
			this INode root,
			GrapeCity.ActiveReports.PageReportModel.Length distance,
			Func<INode, bool> predicate)
		{
			return new INode[1]{ root }.Traverse<INode, Length>(node => node.Children, true, (node, nodeDistance) =>
			{
				if (!node.Equals(root))
				{
					// A node matches when its start distance is nearly equal to distance and
					// predicate accepts it.
					if (TreeOperations.AlmostEquals(nodeDistance - node.Size, distance))
						return predicate(node);
				}
				return false;
			}, (node, nodeDistance) => !node.Equals(root) && nodeDistance > distance, (nodeDistance, node) => nodeDistance + node.Size);
		}

		public static INode FindRoot(this INode node)
		{
            // Single throws unless the upward walk yields exactly one root node.
            return new INode[1]{ node }.Traverse(current => new INode[1]{ current.Parent }, false, current => Node.IsRootNode(current), current =>
            {
                return Node.IsRootNode(current);
            }).Single();
        }

		public static IEnumerable<INode> FindLeafs(this INode node)
		{
            // Walks down through Children and yields nodes that have no children.
            return new INode[1]{ node }.Traverse(current => current.Children, current => !current.Children.Any());
        }

		public static IEnumerable<Length> LevelsBounds(this INode node)
		{
			// Returns the distinct end distances plus zero in ascending order; index N is where
			// level N starts.
			return node.CollectNodesBounds().OrderBy(bound => bound);
		}

		private static IEnumerable<Length> CollectNodesBounds(this INode node)
		{
			var hashSet = new HashSet<Length>()
			{
				Length.Zero
			};
			CollectNodeEndDistances(node, Length.Zero, hashSet);
			return hashSet;
		}

		private static void CollectNodeEndDistances(
			INode node,
			Length distance,
			HashSet<Length> bounds)
		{
			// Adds the node's end distance; its children start there. Example: root size 0 with
			// children of sizes 1 and 2 gives {0, 1, 2}.
			bounds.Add(node.Size + distance);
			foreach (INode child in node.Children)
				CollectNodeEndDistances(child, node.Size + distance, bounds);
		}

		public static IEnumerable<INode> FindNodesAtLevel(this INode root, int level, Func<INode, bool> predicate)
		{
			// A level outside the bounds list makes the list indexer throw.
			Length levelStartDistance = root.LevelsBounds().ToList()[level];
			return root.FindNodesAtDistance(levelStartDistance, predicate);
		}

		public static Length StartPos(this INode node)
		{
			// A node starts where its parent ends.
			return node.Parent.GetDistance();
		}
		public static Length EndPos(this INode node)
		{
			return node.GetDistance();
		}

		private static Length GetDistance(this INode node)
		{
			Length size = Length.Zero;
			// LastOrDefault forces the lazy walk. Afterwards size holds the sum of every size from
			// node up to and including the root; for sizes 2, 3 and 1 that is 6.
			TraverseUp<Length>(node, (distance, current) =>
			{
				Length endPos = distance + current.Size;
				size = endPos;
				return endPos;
			}).LastOrDefault();
			return size;
		}
	}
}
