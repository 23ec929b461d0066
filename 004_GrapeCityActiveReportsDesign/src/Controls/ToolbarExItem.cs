/*
 * Base type for items drawn by a ToolbarEx; it holds bounds, text, alignment, tag, tab index and
 * the enabled, selected and visible flags. Setters for Text, Enabled, Selected and Visible notify
 * the parent toolbar, and the Parent and Bounds setters call virtual hooks that subclasses
 * override. The toolbar paints an item through PaintInternal, which wraps graphics and bounds in
 * PaintEventArgs for OnPaint. Items needing a real WinForms control return it from Control; the
 * base returns null.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal class ToolbarExItem : Component
	{
		private ToolbarEx _parent;
		private Rectangle _bounds;
		private LeftRightAlignment _alignment;
		private string _text;
		private object _tag;
		private int _tabIndex;
		private bool _enabled;
		private bool _selected;
		private bool _visible;

		public ToolbarExItem()
		{
			_parent = null;
			_bounds = new Rectangle(0, 0, 0, 0);
			_alignment = LeftRightAlignment.Left;
			_text = "";
			_tag = null;
			_enabled = true;
			_selected = false;
			_visible = true;
		}

		public ToolbarEx Parent
		{
			get { return _parent; }
			set
			{
				// Assigning the same parent does nothing; OnParentChanging sees the old and new
				// parents before the switch, OnParentChanged runs after it.
				if (_parent == value)
					return;
				OnParentChanging(_parent, value);
				_parent = value;
				OnParentChanged();
			}
		}

		protected virtual void OnParentChanging(ToolbarEx oldParent, ToolbarEx newParent)
		{
		}

		protected virtual void OnParentChanged()
		{
		}

		/// <summary>
		/// False by default; ToolbarExItemRenderArgs.Focused builds on this value.
		/// </summary>
		public virtual bool Focused
		{
			get { return false; }
		}

		public Rectangle Bounds
		{
			get { return _bounds; }
			set
			{
				// OnBoundsChanged fires only on an actual change.
				if (value != _bounds)
				{
					_bounds = value;
					OnBoundsChanged();
				}
			}
		}

		protected virtual void OnBoundsChanged()
		{
		}

		public LeftRightAlignment Alignment
		{
			get { return _alignment; }
			set
			{
				_alignment = value;
			}
		}

		public string Text
		{
			get { return _text; }
			set
			{
				// Text equal under String.Compare's culture-sensitive, case-sensitive comparison
				// is ignored; otherwise the parent is told through OnItemsTextChanged.
				if (String.Compare(_text, value) == 0)
					return;
				_text = value;
				if (Parent != null)
					Parent.OnItemsTextChanged(this);
			}
		}

		public bool Enabled
		{
			get { return _enabled; }
			set
			{
				// OnEnabledChanged runs before the parent invalidates the item, so subclasses
				// update first.
				if (_enabled != value)
				{
					_enabled = value;
					OnEnabledChanged(_enabled);
					if (this.Parent != null)
						this.Parent.InvalidateItem(this);
				}
			}
		}

		public bool Selected
		{
			get { return _selected; }
			set
			{
				// Unlike Enabled, this invalidates even when the value is unchanged; Visible
				// behaves the same way.
				_selected = value;
				if (Parent != null)
					Parent.InvalidateItem(this);
			}
		}

		public object Tag
		{
			get { return _tag; }
			set { _tag = value; }
		}

		protected virtual void OnPaint(PaintEventArgs e)
		{
		}

		internal void PaintInternal(Graphics graphics, Rectangle bounds)
		{
			OnPaint(new PaintEventArgs(graphics, bounds));
		}

		public virtual int TabIndex
		{
			get { return _tabIndex; }
			set
			{
				_tabIndex = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual bool Visible
		{
			get { return _visible; }
			set
			{
				_visible = value;
				if (Parent != null)
					Parent.InvalidateItem(this);
			}
		}

		internal virtual Control Control
		{
			get { return null; }
		}

		protected virtual void OnEnabledChanged(bool enabled)
		{
		}
	}
}
