using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Node in the tree of command placements; Name is the search key and Value holds the placed
	/// item.
	/// </summary>
	internal sealed class PlacementNode : System.IComparable
	{
		internal PlacementNode(string name) : this(name, null, null)
		{
		}
		internal PlacementNode(string name, PlacementNode parentNode, object value)
		{
			Name = name;
			Nodes = new List<PlacementNode>();
			Parent = parentNode;
			Value = value;
		}
		internal IList<PlacementNode> Nodes { get; private set; }
		internal string Name { get; private set; }
		internal PlacementNode Parent { get; private set; }
		internal object Value { get; private set; }

		public int CompareTo(object obj)
		{
			// Any non-node, null included, sorts before this node.
			if (!(obj is PlacementNode))
			{
				return 1;
			}
			return Name.CompareTo(((PlacementNode)obj).Name);
		}
		/// <summary>
		/// Depth-first, pre-order search that checks this node first; the first match wins if names
		/// repeat.
		/// </summary>
		internal PlacementNode Search(string name)
		{
			return Name == name ? this : Search(name, this);
		}
		private static PlacementNode Search(string name, PlacementNode node)
		{
			if (node == null)
			{
				return null;
			}
			foreach (var childNode in node.Nodes)
			{
				if (childNode.Name == name)
				{
					return childNode;
				}
				else
				{
					var searchNode = Search(name, childNode);
					if (searchNode != null)
						return searchNode;
				}
			}

			return null;
		}
	}
}
