/*
 * Shows a tree of TxMemberDesigner objects as indented rows, drawn into an off-screen bitmap that
 * OnPaint copies to the screen. LayoutItems builds one HierarchyItem per designer, depth first,
 * and adds each one to both this view and the Editor; Reset clears the view for the next layout.
 * The mouse handlers track the hovered item (ActiveItem) and the pressed item and command. They
 * update each item's command states, repaint only the command strip, show tooltips, and on release
 * select the designer or run the command. Only dynamic designers get hover tracking, commands and
 * a context menu, and the _ready flag blocks mouse handling until layout has finished.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.GroupEditor;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class HierarchyView : Control, IColorableControl
	{
		public List<HierarchyItem> HierarchyItems { get; private set; }

		/// <summary>
		/// Maps twelve theme entries to this view's color properties. The ForeColor entries reuse
		/// the BackColor control types and are told apart only by ElementType.
		/// </summary>
		public IEnumerable<ColorableElement> GetElements()
		{
			return new[]
			{
				new ColorableElement { ControlType = ControlType.DynamicItemBackColor, ElementType = ElementType.BackColor, ApplyColor = a => this.DynamicItemBackColor = a },
				new ColorableElement { ControlType = ControlType.DynamicItemSelectedBackColor, ElementType = ElementType.BackColor, ApplyColor = a => this.DynamicItemSelectedBackColor = a },
				new ColorableElement { ControlType = ControlType.StaticItemBackColor, ElementType = ElementType.BackColor, ApplyColor = a => this.StaticItemBackColor = a },
				new ColorableElement { ControlType = ControlType.StaticItemSelectedBackColor, ElementType = ElementType.BackColor, ApplyColor = a => this.StaticItemSelectedBackColor = a },
				new ColorableElement { ControlType = ControlType.DynamicItemBackColor, ElementType = ElementType.ForeColor, ApplyColor = a => this.DynamicItemForeColor = a },
				new ColorableElement { ControlType = ControlType.DynamicItemSelectedBackColor, ElementType = ElementType.ForeColor, ApplyColor = a => this.DynamicItemSelectedForeColor = a },
				new ColorableElement { ControlType = ControlType.StaticItemBackColor, ElementType = ElementType.ForeColor, ApplyColor = a => this.StaticItemForeColor = a },
				new ColorableElement { ControlType = ControlType.StaticItemSelectedBackColor, ElementType = ElementType.ForeColor, ApplyColor = a => this.StaticItemSelectedForeColor = a },
				new ColorableElement { ControlType = ControlType.CommandHoverColor, ElementType = ElementType.BackColor, ApplyColor = a => this.ButtonHoverColor = a },
				new ColorableElement { ControlType = ControlType.CommandClickedColor, ElementType = ElementType.BackColor, ApplyColor = a => this.ButtonPressedColor = a },
				new ColorableElement { ControlType = ControlType.CommandSelectedHoverColor, ElementType = ElementType.BackColor, ApplyColor = a => this.SelectedItemButtonHoverColor = a },
				new ColorableElement { ControlType = ControlType.CommandSelectedClickedColor, ElementType = ElementType.BackColor, ApplyColor = a => this.SelectedItemButtonPressedColor = a },
			};
		}

		public IEnumerable<IColorableControl> GetChildControls()
		{
			return Enumerable.Empty<IColorableControl>();
		}

		/// <summary>
		/// When the active item changes, the previous item is redrawn only if its designer is
		/// dynamic, so its hover look is cleared; the new item is not redrawn here.
		/// </summary>
		internal HierarchyItem ActiveItem
		{
			get { return _activeItem; }
			set
			{
				if (_activeItem != value)
				{
					if (_activeItem != null)
					{
						if (_activeItem.Designer.IsDynamic)
						{
							InvalidateItem(_activeItem);
						}
					}
				}

				_activeItem = value;
			}
		}

		/// <summary>
		/// Throws InvalidCastException if the parent is not a SplitterPanel; Reset relies on this
		/// to scroll and repaint the panel.
		/// </summary>
		private SplitterPanel Container => (SplitterPanel)this.Parent;

		/// <summary>
		/// Setting _ready to false first makes the mouse handlers ignore input until LayoutItems
		/// runs again. Shrinking to 1x1 raises OnResize, which reallocates the buffer before it is
		/// filled white.
		/// </summary>
		public void Reset()
		{
			_ready = false;
			this.HierarchyItems.Clear();
			_activeItem = null;
			_maxLevel = 0;
			Container.AutoScrollPosition = new Point(0, 0);
			Size = new Size(1, 1);
			using (Graphics g = Graphics.FromImage(_buffer))
			using (var bg = new SolidBrush(Color.White))
			{
				g.FillRectangle(bg, 0, 0, this.Width, this.Height);
			}
			Container.Invalidate();
		}

		public void Align()
		{
			if (!HierarchyItems.Any())
			{
				return;
			}

			// The free width is the parent's client width minus the deepest indentation and both
			// side paddings. At least six item heights of free space keep the view as wide as the
			// parent; with less, it takes exactly the indentation plus six item heights.
			var emptyWidth = this.Parent.ClientSize.Width - GenericGroupEditor.ItemPadding * _maxLevel - GenericGroupEditor.ItemPadding * 2;
			this.Width = emptyWidth >= GenericGroupEditor.ItemHeight * 6 ? this.Parent.ClientSize.Width : GenericGroupEditor.ItemPadding * _maxLevel + GenericGroupEditor.ItemPadding * 2 + GenericGroupEditor.ItemHeight * 6;
		}

		public void LayoutItems(List<TxMemberDesigner> collection)
		{
			// _maxLevel has to be known before any item exists, because the width chosen from it
			// sets every row's width in LayoutItem.
			_maxLevel = collection.Any() ? collection.Max(g => FindMaxLevel(g, 0)) : 0;

			var emptyWidth = this.Parent.ClientSize.Width - GenericGroupEditor.ItemPadding * _maxLevel - GenericGroupEditor.ItemPadding * 2;
			this.Width = emptyWidth < GenericGroupEditor.ItemHeight * 6 ? GenericGroupEditor.ItemPadding * _maxLevel + GenericGroupEditor.ItemPadding * 2 + GenericGroupEditor.ItemHeight * 6 : this.Parent.ClientSize.Width;

			// Each top-level designer starts on the row after the last one used by the previous
			// tree; the seed 0 is the first row.
			collection.Aggregate(0, (h, b) => LayoutItem(b, h, 0));
			// Each row takes ItemHeight plus one padding, with one extra padding at the bottom.
			this.Height = (GenericGroupEditor.ItemHeight + GenericGroupEditor.ItemPadding) * this.HierarchyItems.Count + GenericGroupEditor.ItemPadding;

			if (!this.HierarchyItems.Any())
			{
				Size = new Size(1, 1);
			}

			// Every row is drawn into the buffer once, and then the whole control is invalidated;
			// only after that are mouse events handled.
			using (var g = Graphics.FromImage(_buffer))
			{
				foreach (var item in this.HierarchyItems)
				{
					item.DrawItem(g);
				}
			}
			this.Invalidate();
			_ready = true;
		}

		/// <summary>
		/// Adds the designer, then its children in order, and returns the next free row index. For
		/// a root with two leaf children starting at row 0: the root takes row 0, the children take
		/// rows 1 and 2, and 3 is returned.
		/// </summary>
		private int LayoutItem(TxMemberDesigner designer, int height, int level)
		{
			if (level > _maxLevel)
			{
				_maxLevel = level;
			}

			// X indents by one padding per level plus a left margin. Y is the row index times row
			// pitch plus a top padding. The width runs to the right edge minus the same padding on
			// that side.
			var item = new HierarchyItem(this)
			{
				Level = level,
				Bounds = new Rectangle(
					0 + GenericGroupEditor.ItemPadding * level + GenericGroupEditor.ItemPadding,
					(GenericGroupEditor.ItemHeight + GenericGroupEditor.ItemPadding) * height + GenericGroupEditor.ItemPadding,
					Width - GenericGroupEditor.ItemPadding * level - GenericGroupEditor.ItemPadding * 2,
					GenericGroupEditor.ItemHeight),
				Designer = designer
			};

			Editor.HierarchyItems.Add(item);
			this.HierarchyItems.Add(item);
			height++;

			return designer.ChildMembers.Aggregate(height, (d, f) => LayoutItem(f, d, level + 1));
		}

		/// <summary>
		/// Returns the deepest level under the designer, or its own level for a leaf. For a root
		/// whose child has one child: the grandchild returns 2, the child keeps 2, and the root
		/// returns 2.
		/// </summary>
		private static int FindMaxLevel(TxMemberDesigner designer, int level)
		{
			var maxlevels = designer.ChildMembers.Any() ? designer.ChildMembers.Max(c => FindMaxLevel(c, level + 1)) : 0;

			return maxlevels <= level ? level : maxlevels;
		}

		/// <summary>
		/// The selection can belong to another view, so only items held here are redrawn.
		/// </summary>
		public void SelectionChanged(HierarchyItem prevItem, HierarchyItem currentItem)
		{
			if (HierarchyItems.Contains(currentItem))
			{
				this.InvalidateItem(currentItem);
			}
			if (HierarchyItems.Contains(prevItem))
			{
				this.InvalidateItem(prevItem);
			}
		}

		public void Refresh()
		{
			HierarchyItems?.ForEach(InvalidateItem);
		}

		/// <summary>
		/// The whole item is redrawn into the buffer, but only its bounds are invalidated for
		/// repaint.
		/// </summary>
		private void InvalidateItem(HierarchyItem item)
		{
			if (item == null)
			{
				return;
			}

			using (var g = Graphics.FromImage(_buffer))
			{
				item.DrawItem(g);
			}
			this.Invalidate(item.Bounds);
		}

		/// <summary>
		/// Same as InvalidateItem, except the repaint is limited to the command strip at the row's
		/// right end.
		/// </summary>
		private void InvalidateControls(HierarchyItem item)
		{
			if (item == null)
			{
				return;
			}

			using (var g = Graphics.FromImage(_buffer))
			{
				item.DrawItem(g);
			}
			this.Invalidate(GetControlBounds(item));
		}

		/// <summary>
		/// Only the buffer is copied; all drawing happens ahead of time in the methods that write
		/// to _buffer.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.DrawImageUnscaled(_buffer, Point.Empty);
		}

		private void HierarchyView_MouseEnter(object sender, EventArgs e)
		{
			if (!_ready) return;
			Point mousePos = this.PointToClient(Cursor.Position);
			var item = this.GetItemFromPoint(mousePos);
			if (item != null && item.Designer.IsDynamic)
			{
				ActiveItem = item;
				item.UpdateCommandsStates(mousePos);
				InvalidateControls(item);
			}
		}

		private void HierarchyView_MouseLeave(object sender, EventArgs e)
		{
			OnMouseLeave();
		}

		/// <summary>
		/// Internal so that callers outside the mouse events can clear the hover state. While a
		/// context menu is shown, ActiveItem and its command states are left as they are.
		/// </summary>
		internal void OnMouseLeave()
		{
			KeepingCommand = null;
			CommandToolTip.Hide(this);
			if (ActiveItem == null || IsShownContextMenu)
				return;
			Point pos = this.PointToClient(Cursor.Position);
			if (this.ActiveItem != null && this.ActiveItem.Designer.IsDynamic)
			{
				var item = this.ActiveItem;
				ActiveItem = null;
				item.UpdateCommandsStates(pos);
				InvalidateControls(item);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (!_ready) return;

			var item = this.GetItemFromPoint(e.Location);
			if (item == null || !item.Designer.IsDynamic) return;

			// The old item is taken out of ActiveItem before its command states are updated, and
			// only then does the new item become active.
			if (!ReferenceEquals(item, this.ActiveItem))
			{
				if (ActiveItem != null && ActiveItem.Designer.IsDynamic)
				{
					var el = this.ActiveItem;
					ActiveItem = null;
					el.UpdateCommandsStates(e.Location);
					InvalidateControls(el);
				}
				this.ActiveItem = item;
			}
			var commandInfo = item.UpdateCommandsStates(e.Location);
			InvalidateControls(item);

			// KeepingCommand records which command the tooltip belongs to. Moving within the same
			// command doesn't show it again, and moving off every command hides it.
			if (commandInfo != null && !ReferenceEquals(commandInfo, KeepingCommand))
			{
				this.KeepingCommand = commandInfo;
				this.CommandToolTip.Show(commandInfo.ToolTipText, this, commandInfo.Bounds.Left, commandInfo.Bounds.Bottom);
			}
			if (KeepingCommand != null && commandInfo == null)
			{
				KeepingCommand = null;
				this.CommandToolTip.Hide(this);
			}
		}

		private void HierarchyView_MouseDown(object sender, MouseEventArgs e)
		{
			// && binds tighter than ||, so this returns if the view isn't ready or the button is
			// neither left nor right.
			if (!this._ready || e.Button != MouseButtons.Left && e.Button != MouseButtons.Right)
				return;
			var item = this.GetItemFromPoint(e.Location);
			if (item != null)
			{
				PressingItem = item;
				PressingCommand = item.GetCommandFromPoint(e.Location);
				item.CheckOperations();
				item.UpdateCommandsStates(e.Location);
				InvalidateControls(item);
			}
		}

		private void HierarchyView_MouseUp(object sender, MouseEventArgs e)
		{
			if (!_ready || e.Button != MouseButtons.Left && e.Button != MouseButtons.Right)
			{
				return;
			}

			var item = GetItemFromPoint(e.Location);
			if (item != null)
			{
				// A press and release count as a click only on the same item; releasing over
				// another item just refreshes that item's commands.
				if (ReferenceEquals(item, this.PressingItem))
				{
					this.Editor.SelectionService.SetSelectedComponents(new[] { item.Designer });
					if (e.Button == MouseButtons.Right && item.Designer.IsDynamic)
						item.ShowContextMenu(this, e.Location);
				}
				if (item.Designer.IsDynamic)
				{
					var command = item.GetCommandFromPoint(e.Location);
					// A command runs only when the release lands on the same command that was
					// pressed, so dragging off a command cancels it.
					if (command != null && ReferenceEquals(command, PressingCommand))
					{
						command.Action();
					}
				}
				item.UpdateCommandsStates(e.Location);
				InvalidateControls(item);
			}
			// The press state is cleared on every handled release, even one outside every item.
			PressingCommand = null;
			PressingItem = null;
		}

		protected override void OnResize(EventArgs e)
		{
			// The buffer is recreated at the new size, and each row's width is recomputed from its
			// level, because rows stretch to the right edge while X and Y stay the same.
			_buffer = new Bitmap(Width, Height);
			using (var g = Graphics.FromImage(_buffer))
			{
				foreach (var item in HierarchyItems)
				{
					item.Bounds = new Rectangle(item.Bounds.X, item.Bounds.Y, Width - GenericGroupEditor.ItemPadding * item.Level - GenericGroupEditor.ItemPadding * 2, item.Bounds.Height);
					item.DrawItem(g);
				}
			}
			Invalidate();
		}

		private Rectangle GetControlBounds(HierarchyItem item)
		{
			// The command strip is CommandsWidth wide and sits flush with the item's right edge.
			return new Rectangle(item.Bounds.X + item.Bounds.Width - item.CommandsWidth, item.Bounds.Y, item.CommandsWidth, item.Bounds.Height);
		}

		private HierarchyItem GetItemFromPoint(Point point)
		{
			// Rows are separated by padding, so a point in a gap or in the indent margin gives
			// null.
			return HierarchyItems.FirstOrDefault(b => b.Bounds.Contains(point));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				components?.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
	}
}
