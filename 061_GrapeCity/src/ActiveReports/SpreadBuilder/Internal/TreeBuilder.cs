/*
 * Converts between a node tree and the flat, indexed list form used for compound-file directory
 * entries. DescendantsAndSelf puts the root at slot 0, then sorts each node's children and appends
 * them as one contiguous group. Each group is arranged as a balanced binary tree whose links are
 * absolute list positions. AddRange follows those links from a node to rebuild Parent and
 * Children, and AddedToTree marks nodes already visited in either direction.
 */
using GrapeCity.CompoundDocument.DorviNix;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
	/// <summary>
	/// Link data for one node. Index is the list position of the root of its children's binary
	/// tree, and LeftSibling and RightSibling are list positions of neighbours, with -1 for none.
	/// </summary>
	internal class TreeNodeInfo
	{
		private RedBlackColor _TreeNodeColor;
		private int _LeftSibling;
		private int _RightSibling;
		private int _Index;
		private bool _AddedToTree;

		public RedBlackColor TreeNodeColor
		{
			get
			{
				return _TreeNodeColor;
			}
			set
			{
				_TreeNodeColor = value;
			}
		}

		public int LeftSibling
		{
			get
			{
				return _LeftSibling;
			}
			set
			{
				_LeftSibling = value;
			}
		}

		public int RightSibling
		{
			get
			{
				return _RightSibling;
			}
			set
			{
				_RightSibling = value;
			}
		}

		public int Index
		{
			get
			{
				return _Index;
			}
			set
			{
				_Index = value;
			}
		}

		public bool AddedToTree
		{
			get
			{
				return _AddedToTree;
			}
			set
			{
				_AddedToTree = value;
			}
		}
	}

	internal class TreeBuilder
	{
		public static List<T> DescendantsAndSelf<T>(T root) where T : TreeNode<T>
		{
			List<T> list = new List<T>();
			ResetTreeData((TreeNodeInfo)root);
			list.Add(root);
			// For a root whose children sort to A, B, C, the list becomes root, A, B, C. B is the
			// middle pivot at slot 2, so root.Index is 2, B links left to 1 and right to 3, and A
			// and C get no links.
			root.Index = FillTreeDataOnNode<T>(root, list);
			return list;
		}

		public static void AddRange<T>(T root, List<T> children) where T : TreeNode<T>
		{
			if (root.AddedToTree)
			{
				return;
			}
			root.AddedToTree = true;
			// Slot 0 always holds the root, so only positive values name a child or sibling.
			if (root.Index > 0)
			{
				T firstChild = children[root.Index];
				firstChild.Parent = root;
				root.Children.Add(firstChild);
				TreeBuilder.AddRange<T>(firstChild, children);
			}
			// Left siblings are inserted just before this node and right siblings just after it,
			// so the rebuilt Children list comes out in sorted order.
			if (root.LeftSibling > 0)
			{
				T leftSibling = children[root.LeftSibling];
				leftSibling.Parent = root.Parent;
				int insertAt = root.Parent.Children.IndexOf(root);
				leftSibling.Parent.Children.Insert(insertAt, leftSibling);
				TreeBuilder.AddRange<T>(leftSibling, children);
			}
			if (root.RightSibling > 0)
			{
				T rightSibling = children[root.RightSibling];
				rightSibling.Parent = root.Parent;
				int insertAt = root.Parent.Children.IndexOf(root) + 1;
				root.Parent.Children.Insert(insertAt, rightSibling);
				TreeBuilder.AddRange<T>(rightSibling, children);
			}
		}

		private static void ResetTreeData(TreeNodeInfo node)
		{
			node.LeftSibling = -1;
			node.RightSibling = -1;
			node.AddedToTree = false;
		}

		private static int FillTreeDataOnNode<T>(T node, List<T> results) where T : TreeNode<T>
		{
			int rootSlot = -1;
			node.TreeNodeColor = RedBlackColor.Black;
			List<T> children = node.Children;
			if (children.Count > 0)
			{
				foreach (T child in children)
				{
					ResetTreeData(child);
				}
				// Children are sorted in place with their CompareTo, which reorders the node's own
				// Children list. Resetting them first clears links left over from an earlier run.
				children.Sort();
				rootSlot = FillTreeDataOnChildren<T>(children, results.Count, -1, 0, children.Count - 1);
				results.AddRange(children);
				foreach (T child in children)
				{
					child.Index = TreeBuilder.FillTreeDataOnNode<T>(child, results);
				}
			}
			return rootSlot;
		}

		private static void GetLeftSibling<T>(List<T> results, T node) where T : TreeNode<T>
		{
			if (node.LeftSibling <= 0)
			{
				return;
			}
			T sibling = results[node.LeftSibling];
			if ((object)sibling.Parent == null)
			{
				return;
			}
			sibling.Parent = node.Parent;
			int insertAt = node.Parent.Children.IndexOf(node);
			sibling.Parent.Children.Insert(insertAt, sibling);
			node.AddedToTree = true;
			TreeBuilder.GetLeftSibling<T>(results, sibling);
		}

		private static void GetRightSibling<T>(List<T> results, T node) where T : TreeNode<T>
		{
			if (node.RightSibling <= 0)
			{
				return;
			}
			T sibling = results[node.RightSibling];
			sibling.Parent = node.Parent;
			int insertAt = node.Parent.Children.IndexOf(node) + 1;
			node.Parent.Children.Insert(insertAt, sibling);
			node.AddedToTree = true;
			TreeBuilder.GetRightSibling<T>(results, sibling);
		}

		private static int FillTreeDataOnChildren<T>(List<T> children, int arrSize, int returnCode, int lower, int upper) where T : TreeNode<T>
		{
			int pivot = CalculatePivotIndex(lower, upper);
			T pivotNode = children[pivot];
			// An empty range such as (0, -1) yields pivot 0, which is already placed, so the
			// caller's returnCode (normally -1) comes back unchanged.
			if (pivotNode.AddedToTree)
			{
				return returnCode;
			}
			pivotNode.AddedToTree = true;
			if (lower == upper)
			{
				return lower + arrSize;
			}
			// halfPivot is derived from pivot, which is an absolute position in the list rather than an
			// offset within the range.
			int halfPivot = pivot / 2;
			if (halfPivot <= 0)
			{
				halfPivot = 1;
			}
			int leftPivot = CalculatePivotIndex(lower, pivot - 1);
			int index = CalculatePivotIndex(pivot + 1, upper);
			if (halfPivot == 1 && children[leftPivot].AddedToTree && children[index].AddedToTree)
			{
				return pivot + arrSize;
			}
			if (leftPivot > -1 && leftPivot >= lower)
			{
				pivotNode.LeftSibling = TreeBuilder.FillTreeDataOnChildren<T>(children, arrSize, pivotNode.LeftSibling, lower, pivot - 1);
			}
			if (index < children.Count && index <= upper)
			{
				pivotNode.RightSibling = TreeBuilder.FillTreeDataOnChildren<T>(children, arrSize, pivotNode.RightSibling, pivot + 1, upper);
			}
			return pivot + arrSize;
		}

		private static int CalculatePivotIndex(int lower, int upper)
		{
			int num = (upper - lower) / 2;
			return lower + num;
		}
	}
}
