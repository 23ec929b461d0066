/*
 * Implements a custom-painted toolbar panel whose items are components placed and drawn by the
 * toolbar itself. Items live in a collection that reports inserts, removals and clears back to the
 * toolbar, which sets each item's Parent, keeps its tooltip text and marks the layout stale.
 * Before painting and on each layout pass, visible items are sorted so left-aligned ones come
 * first and are placed left to right with the renderer's spacing. The spare width is added once
 * the right-aligned items begin, and each item is centered vertically. Painting fills the
 * background through an IToolbarExRenderer, then lets each visible item paint itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls.Toolbar;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal class ToolbarExItemRenderArgs : ToolbarExRenderArgs
	{
		private readonly ToolbarExItem _item;

		public ToolbarExItemRenderArgs(ToolbarEx toolbar, Rectangle bounds, Graphics graphics, ToolbarExItem item)
			: base(toolbar, bounds, graphics)
		{
			_item = item;
		}

		public ToolbarExItem Item
		{
			get
			{
				return _item;
			}
		}

		/// <summary>
		/// Evaluated at render time from the live cursor position, converted to toolbar client
		/// coordinates; it stays current through the repaint that OnMouseMove requests.
		/// </summary>
		public bool IsMouseOver
		{
			get
			{
				return Item.Bounds.Contains(Toolbar.PointToClient(Cursor.Position));
			}
		}

		/// <summary>
		/// Focus is drawn only when the item reports focus and the toolbar's ShowFocusCues is on.
		/// </summary>
		public bool Focused
		{
			get
			{
				return Item.Focused && Toolbar.ShowFocusCues;
			}
		}
	}

	internal class ToolbarButton : ToolbarItemBase
	{
		private readonly ToolbarButtonControl _buttonControl;
		private readonly IControlRendering _controlRendering;

		public ToolbarButton(IServiceProvider serviceProvider)
		{
			_buttonControl = new ToolbarButtonControl(this);
			_controlRendering = new ControlRendering(serviceProvider, null);
			Bounds = new Rectangle(0, 0, _controlRendering.ScaleToCurrentDpiX(20), _controlRendering.ScaleToCurrentDpiY(20));
		}

		public string Name
		{
			get
			{
				return _buttonControl.Name;
			}
			set
			{
				_buttonControl.Name = value;
			}
		}

		protected override void OnEnabledChanged(bool enabled)
		{
			_buttonControl.Enabled = enabled;
		}

		internal override Control Control
		{
			get
			{
				return _buttonControl;
			}
		}

		private sealed class ToolbarButtonControl : Control
		{
			private readonly ToolbarItemBase _owner;

			public ToolbarButtonControl(ToolbarItemBase owner)
			{
				_owner = owner;
				SetStyle(
					ControlStyles.UserPaint |
					ControlStyles.Selectable |
					ControlStyles.SupportsTransparentBackColor |
					ControlStyles.AllPaintingInWmPaint |
					ControlStyles.DoubleBuffer, true);
				SetStyle(ControlStyles.Opaque, false);
				BackColor = Color.Transparent;
				AccessibleRole = AccessibleRole.PushButton;
			}

			protected override void OnClick(EventArgs e)
			{
				try
				{
					// ForceFocus takes focus even when validation is off, so the previously
					// focused control still loses focus.
					if (CausesValidation || _owner.ForceFocus)
					{
						// Without this, changing the focus in validation fails when clicked.
						Focus();
					}
				}
				catch (NullReferenceException)
				{
				}
				// If validation kept focus elsewhere, the button is not focused, so the click is
				// dropped and the owner never sees it.
				if (!Focused && CausesValidation)
				{
					return;
				}
				base.OnClick(e);
				// An exception from the owner's click handling is shown as a warning box over the
				// button instead of escaping the event handler.
				try
				{
					_owner.OnClick();
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, Resources.CommonResources.WarningCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}

			protected override void OnGotFocus(EventArgs e)
			{
				base.OnGotFocus(e);
				Invalidate();
			}

			protected override void OnLostFocus(EventArgs e)
			{
				base.OnLostFocus(e);
				Invalidate();
			}

			protected override void OnMouseEnter(EventArgs e)
			{
				base.OnMouseEnter(e);
				Invalidate();
			}

			protected override void OnMouseLeave(EventArgs e)
			{
				base.OnMouseLeave(e);
				Invalidate();
			}

			protected override bool ProcessCmdKey(ref Message m, Keys keyData)
			{
				if (keyData == Keys.Return || keyData == Keys.Space)
				{
					OnClick(EventArgs.Empty);
					return true;
				}
				return base.ProcessCmdKey(ref m, keyData);
			}
		}
	}

	internal class ToolbarEx : Panel, ILayoutElement
	{
		/// <summary>
		/// Toolbar height defaults to 26 pixels scaled for the current DPI; EnsureLayoutItems
		/// centers items vertically within it.
		/// </summary>
		private readonly int _defaultToolbarHeight = DpiScaler.ScaleToCurrentDpiY(26);
		public static Size DefaultItemSize { get; } = DpiScaler.ScaleToCurrentDpi(new Size(20, 20));

		public sealed class ItemCommandArgs
		{
			private readonly ToolbarExItem _item;

			public ItemCommandArgs(ToolbarExItem item)
			{
				_item = item;
			}

			public ToolbarExItem Item
			{
				get
				{
					return _item;
				}
			}
		}

		public delegate void ItemCommandHandler(ToolbarEx sender, ItemCommandArgs e);

		private readonly ToolbarExItemCollection _items;
		private IToolbarExRenderer _renderer;
		/// <summary>
		/// False whenever items, visibility, enabled state or size have changed since the last
		/// placement; EnsureLayoutItems sets it after recomputing every visible item's Bounds.
		/// </summary>
		private bool _isLayoutValid;
		private ToolTip _toolTip;
		protected readonly IServiceProvider ServiceProvider;

		public ToolbarEx(IServiceProvider serviceProvider, GrapeCity.ActiveReports.Viewer.Win.Theming.IThemeManager theme = null)
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			AccessibleRole = AccessibleRole.ToolBar;
			_items = new ToolbarExItemCollection(this);
			_renderer = new ToolbarExDefaultRenderer(serviceProvider);
			ServiceProvider = serviceProvider;
			ControlRendering = new ControlRendering(serviceProvider, theme);
			_isLayoutValid = true;
			_toolTip = new ToolTip();
			CausesValidation = false;
			TabStop = false;
			Height = _defaultToolbarHeight;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			EnsureLayoutItems();

			ToolbarExRenderArgs a = new ToolbarExRenderArgs(this, new Rectangle(0, 0, Width, Height), e.Graphics);
			Renderer.RenderToolbarBackground(a);

			// Items paint in collection order, not in the alignment-sorted order, each with its
			// own Bounds as the clip rectangle.
			foreach (ToolbarExItem item in Items)
			{
				if (item.Visible)
				{
					Rectangle bounds = item.Bounds;
					item.PaintInternal(e.Graphics, bounds);
				}
			}
		}

		internal void OnItemsInsertItem(int index, ToolbarExItem item)
		{
			// Runs after the collection stored the item. The toolbar takes it as parent, the
			// item's control gets its Text as tooltip, and placement is redone.
			item.Parent = this;
			if (item.Control != null)
			{
				_toolTip.SetToolTip(item.Control, item.Text);
			}
			InvalidateLayout();
		}

		internal void OnItemsRemoveItem(int index, ToolbarExItem item)
		{
			item.Parent = null;
			if (item.Control != null)
			{
				_toolTip.SetToolTip(item.Control, string.Empty);
			}
			InvalidateLayout();
		}

		internal void OnItemsTextChanged(ToolbarExItem item)
		{
			if (item.Control != null)
			{
				_toolTip.SetToolTip(item.Control, item.Text);
			}
		}

		/// <summary>
		/// Called before CollectionBase empties the list, so Items still holds every item here and
		/// each one is detached.
		/// </summary>
		internal void OnItemsClearItems()
		{
			foreach (ToolbarExItem item in Items)
			{
				item.Parent = null;
			}
			InvalidateLayout();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			// Repainting the toolbar and its children on every move keeps the IsMouseOver hover
			// highlight in step with the cursor.
			Invalidate(true);
		}

		#region Properties
		public ToolbarExItemCollection Items
		{
			get
			{
				return _items;
			}
		}

		public IToolbarExRenderer Renderer
		{
			get
			{
				return _renderer;
			}

			set
			{
				_renderer = value;
				Invalidate(true);
			}
		}
		#endregion

		#region Events
		public event ItemCommandHandler ItemCommand;
		#endregion

		public new bool ShowFocusCues
		{
			get
			{
				return base.ShowFocusCues;
			}
		}

		internal void OnItemCommand(ToolbarExItem item)
		{
			if (ItemCommand != null)
			{
				ItemCommand(this, new ItemCommandArgs(item));
			}
		}

		internal ControlRendering ControlRendering { get; set; }

		/// <summary>
		/// The item argument is not used. Any item change marks the whole layout stale, because
		/// each item's x depends on the items before it.
		/// </summary>
		internal void InvalidateItem(ToolbarExItem item)
		{
			_isLayoutValid = false;
			InvalidateSafely();
		}

		private void InvalidateSafely()
		{
			// Callable from any thread. Off the UI thread it blocks on Invoke and re-enters itself
			// on the UI thread, where Invalidate(true) runs.
			if (InvokeRequired)
			{
				MethodInvoker invalidateMethod = new MethodInvoker(InvalidateSafely);
				Invoke(invalidateMethod);
				return;
			}
			Invalidate(true);
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			// Each layout pass, such as a resize, forces a full re-placement so the right-aligned
			// offset follows the new ClientSize.
			InvalidateLayout();
			EnsureLayoutItems();
			base.OnLayout(levent);
		}

		private void InvalidateLayout()
		{
			_isLayoutValid = false;
			Invalidate();
		}

		private void EnsureLayoutItems()
		{
			if (_isLayoutValid)
			{
				return;
			}

			ToolbarExItem[] layoutItems = Items.ToArray();

			// first happen to be sorted by alignment
			for (int i = 0; i < layoutItems.Length; ++i)
			{
				ToolbarExItem current = layoutItems[i];
				if (current.Visible)
				{
					// Insertion sort on Alignment using strict less-than, so it is stable: Left
					// (0) items precede Right (1) items and keep their order within each group.
					// Only visible items are moved; hidden ones can be shifted but are skipped
					// below.
					int j = i;
					while (j > 0 && current.Alignment < layoutItems[j - 1].Alignment)
					{
						layoutItems[j] = layoutItems[j - 1];
						--j;
					}
					layoutItems[j] = current;
				}
			}

			for (int i = 0; i < layoutItems.Length; ++i)
			{
				if (layoutItems[i].Visible)
				{
					int x = GetItemPlacement(layoutItems, i);

					ToolbarExItem item = layoutItems[i];
					// TabIndex is the position in the sorted snapshot, with hidden items counted
					// too.
					item.TabIndex = i;
					// For example, height 26 and item height 20 give y = 3; an item taller than
					// the toolbar is pinned to the top.
					int y = Math.Max(0, (Height - item.Bounds.Height) / 2);
					item.Bounds = new Rectangle(x, y, item.Bounds.Width, item.Bounds.Height);
				}
			}
			_isLayoutValid = true;
		}

		/// <summary>
		/// Starts one spacing from the left and adds width plus spacing for each preceding visible
		/// item. The free width (ClientSize.Width minus GetTotalItemWidth, if positive) is added
		/// once, on reaching the first Right item among those preceding. With spacing 2, client
		/// width 200, and A(Left), B(Right), C(Right) each 20 wide: total 68, gap 132, so A sits at
		/// 2, B at 24 and C at 178.
		/// </summary>
		private int GetItemPlacement(ToolbarExItem[] layoutItems, int itemIndex)
		{
			int x = Renderer.ItemSpacing;

			// we must not account for the separator at the beginning of a right aligned group
			bool startsRight = false;
			for (int i = 0; i < itemIndex; ++i)
			{
				ToolbarExItem item = layoutItems[i];
				if (item.Visible)
				{
					if (item.Alignment == LeftRightAlignment.Right && !startsRight)
					{
						int gap = (ClientSize.Width - GetTotalItemWidth());
						if (gap > 0)
						{
							x += gap;
						}
						startsRight = true;
					}

					x += item.Bounds.Width + Renderer.ItemSpacing;
				}
			}
			return x;
		}

		private int GetTotalItemWidth()
		{
			// With n visible items of width w and spacing s this is s + n(w + s); for example, 2 +
			// 3·22 = 68. Order does not matter, so the unsorted collection is summed.
			int result = Renderer.ItemSpacing;

			foreach (ToolbarExItem item in Items)
			{
				if (item.Visible)
				{
					result += item.Bounds.Width + Renderer.ItemSpacing;
				}
			}
			return result;
		}

		public Size GetDesiredSize(Size availableSize)
		{
			return new Size(availableSize.Width, Height);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_toolTip != null)
				{
					_toolTip.Dispose();
					_toolTip = null;
				}
			}
			base.Dispose(disposing);
		}
	}

	internal class ToolbarExDefaultRenderer : IToolbarExRenderer
	{
		private readonly IControlRendering _controlRendering;

		public ToolbarExDefaultRenderer(IServiceProvider serviceProvider)
		{
			_controlRendering = new ControlRendering(serviceProvider, null);
		}

		public void RenderToolbarBackground(ToolbarExRenderArgs e)
		{
			// A 90-degree gradient runs from ToolbarBackgroundStart at the top to
			// ToolbarBackgroundEnd at the bottom.
			using (LinearGradientBrush brush = new LinearGradientBrush(e.Bounds, e.ControlRendering.Colors.ToolbarBackgroundStart, e.ControlRendering.Colors.ToolbarBackgroundEnd, 90f))
			{
				e.Graphics.FillRectangle(brush, e.Bounds);
			}
		}

		public void RenderToolbarButton(ToolbarExItemRenderArgs e)
		{
			if (!e.Item.Visible)
			{
				return;
			}
			if (e.Item.Enabled)
			{
				// highlight button area
				Color color = e.ControlRendering.Colors.Selected;
				// Hover fills with Selected, or with SelectedHighlight when the item is also
				// selected. A selected item without hover gets Selected, and a disabled item gets
				// no fill or border.
				if (e.IsMouseOver)
				{
					if (e.Item.Selected)
					{
						color = e.ControlRendering.Colors.SelectedHighlight;
					}
					using (SolidBrush brush = new SolidBrush(color))
					{
						e.Graphics.FillRectangle(brush, e.Bounds);
					}
				}
				else if (e.Item.Selected)
				{
					using (SolidBrush brush = new SolidBrush(color))
					{
						e.Graphics.FillRectangle(brush, e.Bounds);
					}
				}
			}

			if (e.Item.Enabled)
			{
				// draw button border
				if (e.IsMouseOver || e.Item.Selected)
				{
					using (Pen p = new Pen(e.ControlRendering.Colors.ActiveCaptionStart, 1f))
					{
						// Uses the item's own Bounds, shrunk by one pixel, because DrawRectangle
						// with a 1-pixel pen also covers the right and bottom edge coordinates.
						Rectangle rect = e.Item.Bounds;
						rect.Width -= 1;
						rect.Height -= 1;
						e.Graphics.DrawRectangle(p, rect);
					}
				}
			}

			Image image = ((ToolbarItemBase)e.Item).Image;

			if (image != null)
			{
				int imageWidth = _controlRendering.ScaleToCurrentDpiX(image.Width);
				int imageHeight = _controlRendering.ScaleToCurrentDpiX(image.Height);

				// draw button image
				int x = e.Bounds.Left + Math.Max(0, (e.Bounds.Width - imageWidth) / 2);
				int y = e.Bounds.Top + Math.Max(0, (e.Bounds.Height - imageHeight) / 2);

				Rectangle r = new Rectangle(x, y, imageWidth, imageHeight);
				if (e.Item.Enabled)
				{
					e.ControlRendering.DrawImage(e.Graphics, image, r);
				}
				else
				{
					e.ControlRendering.DrawImageDisabled(e.Graphics, image, r);
				}
			}

			if (e.Focused)
			{
				// render focus rectangle
				Rectangle bounds = e.Bounds;
				bounds.Inflate(-1, -1);
				ControlPaint.DrawFocusRectangle(e.Graphics, bounds);
			}
		}

		/// <summary>
		/// Draws nothing, so with this renderer a separator is only an empty gap of its own width.
		/// </summary>
		public void RenderSeparator(ToolbarExItemRenderArgs e)
		{
		}

		public int ItemSpacing
		{
			get
			{
				// A fixed 2-pixel gap, not DPI-scaled, used before the first item, after every
				// item and in the total width.
				return 2;
			}
		}
	}

	internal class ToolbarExItem : Component
	{
		private ToolbarEx _parent;
		private Rectangle _bounds;
		private LeftRightAlignment _alignment;
		private string _text;
		private object _tag;
		private int _tabIndex;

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

		#region Parent handling

		public ToolbarEx Parent
		{
			get
			{
				return _parent;
			}

			set
			{
				// Assigning the same parent does nothing. Otherwise subclasses see the old and new
				// parent before the change and are notified after it.
				if (_parent == value)
				{
					return;
				}
				OnParentChanging(_parent, value);
				_parent = value;
				OnParentChanged();
			}
		}

		#region Virtual methods

		protected virtual void OnParentChanging(ToolbarEx oldParent, ToolbarEx newParent)
		{
		}

		protected virtual void OnParentChanged()
		{
		}
		#endregion

		#endregion
		public virtual bool Focused
		{
			get
			{
				return false;
			}
		}

		public Rectangle Bounds
		{
			get
			{
				return _bounds;
			}
			set
			{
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
			get
			{
				return _alignment;
			}

			set
			{
				_alignment = value;
			}
		}

		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				// An equal value, including null against null, is ignored; a changed text is
				// passed to the parent so the tooltip follows it.
				if (string.Compare(_text, value) == 0)
				{
					return;
				}

				_text = value;
				if (_parent != null)
				{
					_parent.OnItemsTextChanged(this);
				}
			}
		}

		private bool _enabled;
		public bool Enabled
		{
			get
			{
				return _enabled;
			}

			set
			{
				// Only a real change reaches OnEnabledChanged and triggers a relayout and repaint.
				if (_enabled != value)
				{
					_enabled = value;
					OnEnabledChanged(_enabled);
					if (Parent != null)
					{
						Parent.InvalidateItem(this);
					}
				}
			}
		}

		private bool _selected;
		public bool Selected
		{
			get
			{
				return _selected;
			}

			set
			{
				_selected = value;
				if (Parent != null)
				{
					Parent.InvalidateItem(this);
				}
			}
		}

		public object Tag
		{
			get
			{
				return _tag;
			}

			set
			{
				_tag = value;
			}
		}

		#region Draw
		protected virtual void OnPaint(PaintEventArgs e)
		{
		}

		internal void PaintInternal(Graphics g, Rectangle clipRectangle)
		{
			OnPaint(new PaintEventArgs(g, clipRectangle));
		}
		#endregion

		public virtual int TabIndex
		{
			get
			{
				return _tabIndex;
			}
			set
			{
				_tabIndex = value;
			}
		}

		private bool _visible;
		public virtual bool Visible
		{
			get
			{
				return _visible;
			}
			set
			{
				// Unlike Enabled, every assignment, changed or not, makes the parent re-place all
				// items, so hiding an item closes its gap.
				_visible = value;
				if (Parent != null)
				{
					Parent.InvalidateItem(this);
				}
			}
		}

		internal virtual Control Control
		{
			get
			{
				return null;
			}
		}

		protected virtual void OnEnabledChanged(bool enabled)
		{
		}
	}

	internal sealed class ToolbarExItemCollection : System.Collections.CollectionBase
	{
		private ToolbarEx _owner;

		internal ToolbarExItemCollection(ToolbarEx owner)
		{
			if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}

			_owner = owner;
		}

		public void Insert(int index, ToolbarExItem item)
		{
			List.Insert(index, item);
		}

		public int Add(ToolbarExItem item)
		{
			return List.Add(item);
		}

		public ToolbarExItem this[int index]
		{
			get
			{
				return (ToolbarExItem)List[index];
			}
		}

		public bool Contains(ToolbarExItem value)
		{
			return List.Contains(value);
		}

		#region List implementation

		/// <summary>
		/// Rejects anything that is not a ToolbarExItem, including null, before it enters the list.
		/// </summary>
		protected override void OnValidate(object value)
		{
			if (value is ToolbarExItem)
			{
				return;
			}
			throw new ArgumentException("Value must be if type '" + typeof(ToolbarExItem).Name + "'.");
		}

		/// <summary>
		/// Runs after the item is in the list, so the toolbar relayouts with the new item included.
		/// </summary>
		protected override void OnInsertComplete(int index, object value)
		{
			_owner.OnItemsInsertItem(index, (ToolbarExItem)value);
			base.OnInsertComplete(index, value);
		}

		protected override void OnClear()
		{
			_owner.OnItemsClearItems();
			base.OnClear();
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			_owner.OnItemsRemoveItem(index, (ToolbarExItem)value);
			base.OnRemoveComplete(index, value);
		}
		#endregion

		public ToolbarExItem[] ToArray()
		{
			return (ToolbarExItem[])InnerList.ToArray(typeof(ToolbarExItem));
		}
	}

	internal class ToolbarSeparator : ToolbarExItem
	{
		public ToolbarSeparator()
		{
			// Takes the DPI-scaled default item size, so it reserves a full slot in layout.
			Bounds = new Rectangle(0, 0, ToolbarEx.DefaultItemSize.Width, ToolbarEx.DefaultItemSize.Height);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (Parent != null)
			{
				Parent.Renderer.RenderSeparator(new ToolbarExItemRenderArgs(Parent, e.ClipRectangle, e.Graphics, this));
			}
		}
	}
}
