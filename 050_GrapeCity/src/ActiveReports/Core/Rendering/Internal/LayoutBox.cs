/*
 * Node of the tree that tracks, for each formatted-text container, which child boxes have been
 * laid out across breaks. Each node stores a fixed child count, a StartIndex and EndIndex pair and
 * a BoxLayoutStatus, and its child-node list is created on first access. Clone copies the whole
 * subtree, so each continuation can advance its own copy.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.FormattedText;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	class LayoutBox : ICloneable
	{
		private List<LayoutBox> _children;
		private readonly int _childCount;
		private int _endIndex;
		private int _startIndex;
		private BoxLayoutStatus _status;

		#region Ctor

		internal LayoutBox(int start, int end, int count, BoxLayoutStatus status)
		{
			_childCount = count;
			EndIndex = end;
			StartIndex = start;
			Status = status;
			
		}
		#endregion

        internal int ChildCount
        {
            get { return _childCount; }
        }

        internal int EndIndex
        {
            get { return _endIndex; }
            set { _endIndex = value; }
        }

        internal int StartIndex
        {
            get { return _startIndex; }
            set { _startIndex = value; }
        }

        internal BoxLayoutStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

        internal List<LayoutBox> Children
        {
            // Reading Children allocates the list; use HasChildren to test for children without
            // allocating.
            get { return _children ?? (_children = new List<LayoutBox>()); }
        }

        internal bool HasChildren
        {
            get { return _children != null && _children.Count > 0; }
        }

        public object Clone()
        {
            // Deep copy: each child is cloned recursively, so changes to the copy never reach the
            // original tree.
            LayoutBox res = new LayoutBox(StartIndex, EndIndex, ChildCount, Status);
            if (HasChildren)
            {
                foreach (LayoutBox child in _children)
                {
                    res.Children.Add((LayoutBox)child.Clone());
                }
            }
            
            return res;
        }
	}
}
