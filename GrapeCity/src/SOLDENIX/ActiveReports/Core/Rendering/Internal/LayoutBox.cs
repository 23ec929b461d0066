/*
 * Tracks layout progress through an HTML block. Each node holds a status, start and end child
 * indices and a child count, plus nodes for nested page-break boxes.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.FormattedText;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
	internal class LayoutBox : System.ICloneable {
		private List<LayoutBox> _children;

		private readonly int _childCount;

		private int _endIndex;

		private int _startIndex;

		private BoxLayoutStatus _status;

		internal int ChildCount => _childCount;

		internal int EndIndex {
			get {
				return _endIndex;
			}
			set {
				_endIndex = value;
			}
		}

		internal int StartIndex {
			get {
				return _startIndex;
			}
			set {
				_startIndex = value;
			}
		}

		internal BoxLayoutStatus Status {
			get {
				return _status;
			}
			set {
				_status = value;
			}
		}

		/// <summary>
		/// The list is created on the first read; HasChildren checks for children without creating
		/// it.
		/// </summary>
		internal List<LayoutBox> Children => _children ?? (_children = new List<LayoutBox>());

		internal bool HasChildren => _children != null && _children.Count > 0;

		/// <summary>
		/// The first parameter sets StartIndex and the second sets EndIndex.
		/// </summary>
		internal LayoutBox(int containingBoxStatus, int containingBoxIndex, int childCount, BoxLayoutStatus boxStatus) {
			_childCount = childCount;
			EndIndex = containingBoxIndex;
			StartIndex = containingBoxStatus;
			Status = boxStatus;
		}

		/// <summary>
		/// Makes a deep copy, so changes to the copy leave the original tree unchanged.
		/// </summary>
		public object Clone() {
			LayoutBox newBoxStatus = new LayoutBox(StartIndex, EndIndex, ChildCount, Status);
			if (HasChildren) {
				foreach (LayoutBox childBoxStatus in _children) {
					newBoxStatus.Children.Add((LayoutBox)childBoxStatus.Clone());
				}
			}

			return newBoxStatus;
		}
	}
}
