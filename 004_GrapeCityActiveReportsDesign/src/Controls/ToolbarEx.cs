/*
 * Hosts a row of toolbar items on a double-buffered panel, lays them out horizontally and paints
 * them through a renderer that can be replaced. The item collection calls the OnItems methods on
 * insert, remove and clear. Those set each item's Parent, keep tooltips in step for items that
 * host a control, and mark the layout stale. Layout is lazy: changes clear _isLayoutValid, and the
 * next paint or layout pass rebuilds the positions in EnsureLayoutItems. Items raise commands
 * through OnItemCommand, which publishes the ItemCommand event.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Threading;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal class ToolbarEx : Panel, ILayoutElement
	{
		/// <summary>
		/// Shared by every toolbar and separator; OnHandleCreated overwrites it with the DPI-scaled
		/// size, so items built later pick up the new value.
		/// </summary>
		public static Size DefaultItemSize { get; set; } = new Size(20, 20);

		private readonly ToolbarExItemCollection _items;
		private IToolbarExRenderer _renderer;
		/// <summary>
		/// False after any item or layout change; EnsureLayoutItems recomputes positions only while
		/// this is false.
		/// </summary>
		private bool _isLayoutValid;
		private ToolTip _toolTip;
		/// <summary>
		/// Handle seen by the last OnHandleCreated, so DPI scaling runs once per native handle
		/// rather than on every call.
		/// </summary>
		private nint _lastHandle = IntPtr.Zero;
		protected readonly IServiceProvider ServiceProvider;

		public sealed class ItemCommandArgs
		{
			private readonly ToolbarExItem _item;

			public ItemCommandArgs(ToolbarExItem item)
			{
				_item = item;
			}

			public ToolbarExItem Item
			{
				get { return _item; }
			}
		}

		public ToolbarEx(IServiceProvider serviceProvider, IThemeManager themeManager = null)
		{
			SetStyle(ControlStyles.Selectable
				| ControlStyles.UserPaint
				| ControlStyles.DoubleBuffer
				| ControlStyles.ResizeRedraw
				| ControlStyles.AllPaintingInWmPaint, true);

			AccessibleRole = AccessibleRole.ToolBar;
			_items = new ToolbarExItemCollection(this);
			_renderer = new ToolbarExDefaultRenderer(serviceProvider);
			ServiceProvider = serviceProvider;
			ControlRendering = new ControlRendering(serviceProvider, themeManager);
			_isLayoutValid = true;
			_toolTip = new ToolTip();
			CausesValidation = false;
			TabStop = false;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			EnsureLayoutItems();

			// render background
			var renderArgs = new ToolbarExRenderArgs(this, new Rectangle(0, 0, Width, Height), e.Graphics);
			Renderer.RenderToolbarBackground(renderArgs);

			// render items
			foreach (ToolbarExItem item in Items)
			{
				if (item.Visible)
				{
					var bounds = item.Bounds;
					item.PaintInternal(e.Graphics, bounds);
				}
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			if (Handle == _lastHandle)
				return;
			_lastHandle = Handle;
			if (!DesignMode)
			{
				DefaultItemSize = DpiScaling.Scale(this, new Size(20, 20));
				Height = DpiScaling.Scale(this, 20);
			}
		}

		internal void OnItemsInsertItem(int index, ToolbarExItem item)
		{
			// Parent gives the item access to this toolbar's renderer, as ToolbarSeparator uses
			// when painting.
			item.Parent = this;
			if (item.Control != null)
				_toolTip.SetToolTip(item.Control, item.Text);
			InvalidateLayout();
		}

		internal void OnItemsRemoveItem(int index, ToolbarExItem item)
		{
			item.Parent = null;
			if (item.Control != null)
				_toolTip.SetToolTip(item.Control, string.Empty);
			InvalidateLayout();
		}

		internal void OnItemsTextChanged(ToolbarExItem item)
		{
			if (item.Control != null)
				_toolTip.SetToolTip(item.Control, item.Text);
		}

		internal void OnItemsClearItems()
		{
			// Runs from the collection's OnClear, before the list is emptied, so the items can
			// still be enumerated here.
			foreach (ToolbarExItem item in Items)
			{
				item.Parent = null;
			}
			InvalidateLayout();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// Repaints the toolbar and its child controls on every move so that item drawing that
			// depends on the pointer stays current.
			Invalidate(true);
		}

		public ToolbarExItemCollection Items
		{
			get { return _items; }
		}

		public IToolbarExRenderer Renderer
		{
			get { return _renderer; }
			set
			{
				_renderer = value;
				Invalidate(true);
			}
		}

		public delegate void ItemCommandHandler(ToolbarEx sender, ItemCommandArgs e);
		private ItemCommandHandler _itemCommand;
		public event ItemCommandHandler ItemCommand
		{
			add
			{
				ItemCommandHandler itemCommandHandler;
				// Lock-free subscribe: the compare-exchange is retried until no other thread
				// changed the delegate between the read and the write; the remove accessor below
				// works the same way.
				for (itemCommandHandler = _itemCommand;
					itemCommandHandler != Interlocked.CompareExchange(ref _itemCommand, (ItemCommandHandler)Delegate.Combine(itemCommandHandler, value), itemCommandHandler);
					itemCommandHandler = _itemCommand)
				{
				}
			}
			remove
			{
				ItemCommandHandler itemCommandHandler;
				for (itemCommandHandler = _itemCommand;
					itemCommandHandler != Interlocked.CompareExchange(ref _itemCommand, (ItemCommandHandler)Delegate.Remove(itemCommandHandler, value), itemCommandHandler);
					itemCommandHandler = _itemCommand)
				{
				}
			}
		}

		public new bool ShowFocusCues
		{
			get { return base.ShowFocusCues; }
		}

		internal void OnItemCommand(ToolbarExItem item)
		{
			if (_itemCommand != null)
				_itemCommand(this, new ItemCommandArgs(item));
		}

		internal ControlRendering ControlRendering { get; set; }

		internal void InvalidateItem(ToolbarExItem item)
		{
			_isLayoutValid = false;
			InvalidateSafely();
		}

		private void InvalidateSafely()
		{
			// Called from another thread, this re-enters itself on the control's thread through
			// Invoke, which blocks the caller until the repaint has been requested.
			if (InvokeRequired)
			{
				var invalidateAction = new MethodInvoker(InvalidateSafely);
				Invoke(invalidateAction);
				return;
			}
			Invalidate(true);
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			// Forces a full relayout on every layout pass, such as after a resize, because the
			// positions of right-aligned items depend on the client width.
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
				return;

			// Works on a copy, so sorting never reorders the collection itself.
			var items = Items.ToArray();
			for (int i = 0; i < items.Length; ++i)
			{
				var item = items[i];
				if (item.Visible)
				{
					int j = i;
					// Stable insertion sort by alignment: the strict comparison keeps collection
					// order within a group, and Left sorts before Right by enum value.
					while ((j > 0) && (item.Alignment < items[j - 1].Alignment))
					{
						items[j] = items[j - 1];
						--j;
					}
					items[j] = item;
				}
			}

			for (int i = 0; i < items.Length; ++i)
			{
				if (items[i].Visible)
				{
					int x = GetItemPlacement(items, i);
					ToolbarExItem item = items[i];
					// TabIndex follows the sorted position, not the collection index.
					item.TabIndex = i;
					// Centers the item vertically, clamped to 0; for example, height 24 and item
					// height 20 give y = 2.
					int y = Math.Max(0, (Height - item.Bounds.Height) / 2);
					item.Bounds = new Rectangle(x, y, item.Bounds.Width, item.Bounds.Height);
				}
			}

			_isLayoutValid = true;
		}

		/// <summary>
		/// Returns the x of the item at itemIndex as the leading spacing plus the width and spacing
		/// of each earlier visible item; with spacing 2 and two earlier 20-wide items that is 2 +
		/// 22 + 22 = 46.
		/// </summary>
		private int GetItemPlacement(ToolbarExItem[] items, int itemIndex)
		{
			int result = Renderer.ItemSpacing;
			bool itemPositionAdjustmentPerformed = false;
			for (int i = 0; i <= itemIndex; ++i)
			{
				var item = items[i];
				if (item.Visible)
				{
					// The first visible right-aligned item up to this one adds all free width
					// once, which pushes the right group to the right edge. Example: client width
					// 200 and total width 90 give 110 added.
					if ((item.Alignment == LeftRightAlignment.Right) && !itemPositionAdjustmentPerformed)
					{
						// There is no gain when the items overflow the width, so right-aligned
						// items then follow the left group directly.
						int leftoverWidth = ClientSize.Width - GetTotalItemWidth();
						if (leftoverWidth > 0)
							result += leftoverWidth;
						itemPositionAdjustmentPerformed = true;
					}
					if (i < itemIndex)
						result += item.Bounds.Width + Renderer.ItemSpacing;
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the same spacing model as GetItemPlacement: three visible 20-wide items with
		/// spacing 2 give 2 + 3 × 22 = 68.
		/// </summary>
		private int GetTotalItemWidth()
		{
			int result = Renderer.ItemSpacing;
			foreach (ToolbarExItem item in Items)
			{
				if (item.Visible)
					result += item.Bounds.Width + Renderer.ItemSpacing;
			}
			return result;
		}

		public Size GetDesiredSize(Size availableSize)
		{
			// Claims the whole offered width and keeps the current height.
			return new Size(availableSize.Width, Height);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_toolTip != null)
				{
					_toolTip.Dispose();
					// Set to null so that a second dispose call skips it.
					_toolTip = null;
				}
			}
			base.Dispose(disposing);
		}
	}
}
