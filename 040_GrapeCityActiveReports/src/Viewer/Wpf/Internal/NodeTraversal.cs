/*
 * Lazy breadth-first walk from one node: a queue holds pending nodes, and each dequeued node is
 * yielded only if the predicate accepts it. Only accepted nodes have their children enqueued, so a
 * rejected node prunes its whole subtree.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
	internal static class NodeTraversal
	{
		internal static IEnumerable<T> TraverseBreadthFirst<T>(T initialNode, Func<T, IEnumerable<T>> getChildNodes, Func<T, bool> traversePredicate)
		{
			Queue<T> nodeQueue = new Queue<T>();
			nodeQueue.Enqueue(initialNode);
			while (nodeQueue.Count > 0)
			{
				T currentNode = nodeQueue.Dequeue();
				if (!traversePredicate(currentNode))
				{
					continue;
				}
				yield return currentNode;
				foreach (var childNode in getChildNodes(currentNode))
				{
					nodeQueue.Enqueue(childNode);
				}
			}
		}
	}
}
