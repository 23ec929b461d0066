/*
 * Decides, for a node in a tablix header tree and a requested AddOperation, whether the operation
 * can be offered and which node it should act on. IsOperationAvailable decides this from whether
 * the node and its parent are colored or sized, and from where the node sits under its closest
 * colored ancestor. Targetify then maps the clicked node to the node the operation works on,
 * sometimes by walking up its ancestors. Several Targetify branches call Single, which throws when
 * no node matches the predicate.
 */
using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Operations
{
	/// <summary>
	/// Represents a targeter.
	/// </summary>
	internal static class Targeter
	{
		/// <summary>
		/// Indicates whether the operation is available.
		/// </summary>
		/// <param name="node">The node to add.</param>
		/// <param name="operation">The operation.</param>
		/// <returns>True if available, otherwise false.</returns>
		public static bool IsOperationAvailable(INode node, AddOperation operation)
		{
			// Root nodes never accept an operation, and this guard also ensures node.Parent is
			// non-null in every case below.
			if (node.IsRootNode())
				return false;

			switch (operation)
			{
				case AddOperation.ColoredParent:
				case AddOperation.ColoredAdjacentBefore:
				case AddOperation.ColoredAdjacentAfter:
				{
					return true;
				}
				case AddOperation.ColoredChild:
				{
					// A colored child needs a colored node at or above this one, and that colored
					// node must not be the root.
					var ancestor = node.FindClosestAncestorOrSelf(x => x.IsColored()).SingleOrDefault();
					return ancestor != null && !ancestor.IsRootNode();
				}
				case AddOperation.InsideCrosswiseBefore:
				case AddOperation.InsideCrosswiseAfter:
				{
					if (node.IsColored())
						return true;
					// Also allowed on an uncolored node whose parent is colored but has no size,
					// meaning a size not greater than Length.Zero.
					return node.Parent.IsColored() && !node.Parent.HasSize();
				}
				case AddOperation.InsideAdjacentBefore:
				case AddOperation.InsideAdjacentAfter:
				{
					if (node.IsColored())
						return true;
					var ancestor = node.FindClosestAncestorOrSelf(x => x.IsColored()).SingleOrDefault();
					return ancestor != null && node.IsOutermostDescendant(ancestor);
				}
				case AddOperation.OutsideCrosswiseBefore:
				{
					// Same test as the inside crosswise case, written as one expression.
					return node.IsColored() || node.Parent.IsColored() && !node.Parent.HasSize();
				}
				case AddOperation.OutsideAdjacentBefore:
				{
					if (node.IsColored())
						return true;
					var ancestor = node.FindClosestAncestorOrSelf(x => x.IsColored()).SingleOrDefault();
					return ancestor != null && node.IsOutermostDescendant(ancestor, true);
				}
				case AddOperation.OutsideAdjacentAfter:
				{
					if (node.IsColored())
						return true;
					var ancestor = node.FindClosestAncestorOrSelf(x => x.IsColored()).SingleOrDefault();
					return ancestor != null && node.IsOutermostDescendant(ancestor, false);
				}
				case AddOperation.CrosswiseBefore:
				case AddOperation.CrosswiseAfter:
				{
					// This is the exact negation of the inside crosswise test. For an uncolored
					// node under a colored, zero-size parent, InsideCrosswise is true and
					// Crosswise is false.
					return !node.IsColored() && (!node.Parent.IsColored() || node.Parent.HasSize());
				}
				case AddOperation.AdjacentBefore:
				case AddOperation.AdjacentAfter:
				{
					if (node.IsColored())
						return false;
					var ancestor = node.FindClosestAncestorOrSelf(x => x.IsColored()).SingleOrDefault();
					// This is the exact negation of the inside adjacent test, so each node offers
					// one of the two.
					return ancestor == null || !node.IsOutermostDescendant(ancestor);
				}
			}
			// Operations not handled above are reported as unavailable.
			return false;
		}
		/// <summary>
		/// Makes the node a target.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <param name="operation">The operation.</param>
		/// <returns>The target node.</returns>
		public static INode Targetify(INode node, AddOperation operation)
		{
			INode targetNode = null;
			switch (operation)
			{
				case AddOperation.ColoredParent:
				case AddOperation.ColoredChild:
				case AddOperation.ColoredAdjacentBefore:
				case AddOperation.ColoredAdjacentAfter:
				{
					// Prefers the node itself, then its closest colored ancestor, and falls back
					// to the node when no colored node is found.
					targetNode = node.IsColored()
						? node
						: node.FindClosestAncestorOrSelf(x => x.IsColored()).SingleOrDefault() ?? node;
					break;
				}
				case AddOperation.InsideCrosswiseBefore:
				case AddOperation.InsideCrosswiseAfter:
				{
					targetNode = node;
					break;
				}
				case AddOperation.InsideAdjacentBefore:
				case AddOperation.InsideAdjacentAfter:
				{
					bool before = operation == AddOperation.InsideAdjacentBefore;
					// A colored node targets its first or last child, and a childless one throws.
					// Otherwise the search climbs to the first node whose parent is colored or
					// which is not its parent's edge child on the chosen side.
					targetNode = node.IsColored()
						? !node.Children.Any() ? throw new Exception("Invalid Tablix structure for this operation") : before ? node.Children.First() : node.Children.Last()
						: node.FindClosestAncestorOrSelf(x => x.Parent.IsColored() || !(before ? x.Parent.Children.First() : x.Parent.Children.Last()).Equals(x)).Single();
					break;
				}
				case AddOperation.OutsideCrosswiseBefore:
				{
					targetNode = node.IsColored() ? node : node.Parent;
					break;
				}
				case AddOperation.OutsideAdjacentBefore:
				case AddOperation.OutsideAdjacentAfter:
				{
					bool before = operation == AddOperation.OutsideAdjacentBefore;
					// Finds the colored node first, then climbs from it to a node whose parent is
					// the root or colored, or which is not its parent's edge child on the chosen
					// side.
					targetNode = node.FindClosestAncestorOrSelf(x => x.IsColored()).Single().FindClosestAncestorOrSelf(x => x.Parent.IsRootNode() || x.Parent.IsColored() || !(before ? x.Parent.Children.First() : x.Parent.Children.Last()).Equals(x)).Single();
					break;
				}
				case AddOperation.CrosswiseBefore:
				case AddOperation.CrosswiseAfter:
				{
					targetNode = node;
					break;
				}
				case AddOperation.AdjacentBefore:
				case AddOperation.AdjacentAfter:
				{
					bool before = operation == AddOperation.AdjacentBefore;
					// Same edge-child climb, stopping below the root, without requiring a colored
					// node.
					targetNode = node.FindClosestAncestorOrSelf(x => x.Parent.IsRootNode() || !(before ? x.Parent.Children.First() : x.Parent.Children.Last()).Equals(x)).Single();
					break;
				}
			}
			return targetNode;
		}
	}
}
