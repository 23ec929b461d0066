/*
 * A tree node for the report explorer: each item holds a label, an image, children and a tag, and
 * links its children back to itself through Parent. It calls one of three callbacks, given at
 * construction, when its label, image or child set actually changes. The model creates items with
 * these callbacks wired to its own events, so a setter that changes a value is what notifies the
 * view. The constructor and the Children setter keep the Parent links, and GetPath walks them
 * upward.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
	internal class ExplorerItemBase : IExplorerItem
	{
		private readonly Action<ExplorerItemBase> _labelChangedHandler;
		private readonly Action<ExplorerItemBase> _imageChangedHandler;
		private readonly Action<ExplorerItemBase> _childrenChangedHandler;
		/// <summary>
		/// A shared no-op callback, used by the parameterless constructor for items that need no
		/// change notifications.
		/// </summary>
		public static Action<ExplorerItemBase> Ignore = _ => { };

		public ExplorerItemBase()
			: this(Ignore, Ignore, Ignore, string.Empty, new ExplorerItemBase[0], null, true)
		{
		}

		private string _label = string.Empty;
		private Image _image;
		private IEnumerable<IExplorerItem> _children = new IExplorerItem[0];
		private bool _animate = false;
		private bool _isValid;

		public ExplorerItemBase(Action<ExplorerItemBase> labelChangeHandler,
			Action<ExplorerItemBase> imageChangeHandler, Action<ExplorerItemBase> childrenImageHandler,
			string label, IEnumerable<IExplorerItem> children, Image image, bool isValid)
		{
			if (labelChangeHandler == null)
			{
				throw new ArgumentNullException("labelChangeHandler");
			}

			if (imageChangeHandler == null)
			{
				throw new ArgumentNullException("imageChangeHandler");
			}

			if (childrenImageHandler == null)
			{
				throw new ArgumentNullException("childrenImageHandler");
			}

			if (children == null)
			{
				throw new ArgumentNullException("children");
			}

			if (label == null)
			{
				throw new ArgumentNullException("label");
			}

			_labelChangedHandler = labelChangeHandler;
			_imageChangedHandler = imageChangeHandler;
			_childrenChangedHandler = childrenImageHandler;

			_label = label;
			_image = image;
			_children = children;

			_isValid = isValid;

			// Every child must be an ExplorerItemBase, because this cast throws
			// InvalidCastException for any other IExplorerItem.
			_children.ForEach(child => ((ExplorerItemBase)child).Parent = this);
		}

		public bool Valid
		{
			get { return _isValid; }
		}

		public bool Draggable { get; set; }

		public string Label
		{
			get { return _label; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}

				if (value == _label)
				{
					return;
				}

				_label = value;
				_labelChangedHandler(this);
			}
		}

		public IEnumerable<IExplorerItem> Children
		{
			get { return _children; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}

				// Only a different collection instance counts as a change, so mutating the same
				// collection and assigning it again raises nothing.
				if (ReferenceEquals(value, _children))
				{
					return;
				}

				// Old children are detached first, so an item that is in both the old and the new
				// collection still ends up with this item as its parent.
				_children.ForEach(item => ((ExplorerItemBase)item).Parent = null);
				_children = value;

				_children.ForEach(child => ((ExplorerItemBase)child).Parent = this);

				_childrenChangedHandler(this);
			}
		}

		public IExplorerItem Parent { get; set; }

		public object Tag { get; set; }

		public Image Image
		{
			get { return _image; }
			set
			{
				if (ReferenceEquals(value, _image))
				{
					return;
				}

				_image = value;
				_imageChangedHandler(this);
			}
		}

		public bool ShowBusyIndicator
		{
			get { return _animate; }
			set
			{
				if (value == _animate)
				{
					return;
				}

				// Unlike the other setters, this one invokes no change callback.
				_animate = value;
			}
		}

		public bool AutoExpand { get; set; }

		/// <summary>
		/// Joins labels from the root down with "/". For example, a child labelled "DataSet1" under
		/// "DataSources" under a root "Report" gives "Report/DataSources/DataSet1".
		/// </summary>
		public string GetPath()
		{
			if (Parent != null)
			{
				return ((ExplorerItemBase)Parent).GetPath() + "/" + Label;
			}

			return Label;
		}

		public override string ToString()
		{
			// The hash code lets items with equal labels be told apart in this output.
			var thisStr = Label + "(" + GetHashCode() + ")";
			if (Parent != null)
			{
				return Parent + "/" + thisStr;
			}

			return thisStr;
		}
	}
}
