/*
 * Draws a tree of group members as indented rows into an off-screen bitmap and copies that bitmap
 * to the screen on paint. LayoutItems walks the member tree depth first and builds one
 * HierarchyItem per member with its row bounds. Then it sizes the control and draws every row into
 * the bitmap. Mouse handlers find the row under the pointer, track the hovered and pressed row and
 * command, and redraw only what changed. A click on a row selects its designer through the
 * editor's selection service, and a press and release on the same command runs that command's
 * action.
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
	internal class HierarchyView : Control, IColorableControl
	{
		/// <summary>
		/// Every row is drawn here first and OnPaint only copies it. OnResize recreates it at each
		/// size change, so it always matches the control's size.
		/// </summary>
		private Bitmap _buffer;
		/// <summary>
		/// Mouse handlers ignore input until LayoutItems has finished. Reset sets it back to false.
		/// </summary>
		private bool _ready;
		private HierarchyItem _activeItem;
		/// <summary>
		/// Deepest nesting level found during layout. Each level adds one ItemPadding of indent to
		/// the minimum width.
		/// </summary>
		private int _maxLevel;
		private IContainer components;

		/// <summary>
		/// The command whose tooltip is showing, so moving within the same command does not show
		/// the tooltip again.
		/// </summary>
		private HierarchyCommand KeepingCommand
		{
			get;
			set;
		}

		private readonly ToolTip CommandToolTip = new ToolTip();

		public GenericGroupEditor Editor
		{
			get;
			set;
		}

		public List<HierarchyItem> HierarchyItems
		{
			get;
			private set;
		}

		public bool IsRowGroups
		{
			get;
			set;
		}

		#region IColorableControl

		internal Color DynamicItemBackColor = TxColors.AccentColor;
		internal Color DynamicItemSelectedBackColor = TxColors.SupAccentColor;

		internal Color StaticItemBackColor = Color.WhiteSmoke;
		internal Color StaticItemSelectedBackColor = Color.Gainsboro;

		internal Color DynamicItemForeColor = Color.White;
		internal Color DynamicItemSelectedForeColor = Color.White;

		internal Color StaticItemForeColor = TxColors.TextColor;
		internal Color StaticItemSelectedForeColor = TxColors.TextColor;

		internal Color ButtonHoverColor = TxColors.SubAccentColor;
		internal Color SelectedItemButtonHoverColor = TxColors.AccentColor;

		internal Color ButtonPressedColor = TxColors.SupAccentColor;

		internal Color SelectedItemButtonPressedColor = Color.FromArgb(33, 70, 131);

		/// <summary>
		/// Returns twelve entries, each pairing a theme control type and element with a setter for
		/// one color field. Applying a color only writes the field and does not redraw anything.
		/// </summary>
		public IEnumerable<ColorableElement> GetElements()
		{
			return new[]
			{
				new ColorableElement
				{
					ControlType = ControlType.TablixGroupDynamic,
					ElementType = ElementType.Background,
					ApplyColor = color => DynamicItemBackColor = color
				},
				new ColorableElement
				{
					ControlType = ControlType.TablixGroupDynamicSelected,
					ElementType = ElementType.Background,
					ApplyColor = color => DynamicItemSelectedBackColor = color
				},
				new ColorableElement
				{
					ControlType = ControlType.TablixGroupStatic,
					ElementType = ElementType.Background,
					ApplyColor = color => StaticItemBackColor = color
				},
				new ColorableElement
				{
					ControlType = ControlType.TablixGroupStaticSelected,
					ElementType = ElementType.Background,
					ApplyColor = color => StaticItemSelectedBackColor = color
				},
				new ColorableElement
				{
					ControlType = ControlType.TablixGroupDynamic,
					ElementType = ElementType.Text,
					ApplyColor = color => DynamicItemForeColor = color
				},
				new ColorableElement
				{
					ControlType = ControlType.TablixGroupDynamicSelected,
					ElementType = ElementType.Text,
					ApplyColor = color => DynamicItemSelectedForeColor = color
				},
				new ColorableElement
				{
					ControlType = ControlType.TablixGroupStatic,
					ElementType = ElementType.Text,
					ApplyColor = color => StaticItemForeColor = color
				},
				new ColorableElement
				{
					ControlType = ControlType.TablixGroupStaticSelected,
					ElementType = ElementType.Text,
					ApplyColor = color => StaticItemSelectedForeColor = color
				},
				new ColorableElement
				{
					ControlType = ControlType.TablixGroupButtonHover,
					ElementType = ElementType.Background,
					ApplyColor = color => ButtonHoverColor = color
				},
				new ColorableElement
				{
					ControlType = ControlType.TablixGroupButtonPressed,
					ElementType = ElementType.Background,
					ApplyColor = color => ButtonPressedColor = color
				},
				new ColorableElement
				{
					ControlType = ControlType.TablixGroupSelectedButtonHover,
					ElementType = ElementType.Background,
					ApplyColor = color => SelectedItemButtonHoverColor = color
				},
				new ColorableElement
				{
					ControlType = ControlType.TablixGroupSelectedButtonPressed,
					ElementType = ElementType.Background,
					ApplyColor = color => SelectedItemButtonPressedColor = color
				}
			};
		}

		public IEnumerable<IColorableControl> GetChildControls()
		{
			return Enumerable.Empty<IColorableControl>();
		}

		public Action<IColorableControl> ReApplyColors
		{
			get;
			set;
		}
		#endregion

		/// <summary>
		/// When the active item changes away from a dynamic item, that old item is redrawn before
		/// the field is replaced.
		/// </summary>
		internal HierarchyItem ActiveItem
		{
			get
			{
				return _activeItem;
			}
			set
			{
				if (_activeItem != value && _activeItem != null && _activeItem.Designer.IsDynamic)
				{
					InvalidateItem(_activeItem);
				}
				_activeItem = value;
			}
		}
		/// <summary>
		/// Command under the pointer at mouse down. MouseUp runs a command only if it matches this
		/// one.
		/// </summary>
		internal HierarchyCommand PressingCommand
		{
			get;
			set;
		}

		/// <summary>
		/// While true, OnMouseLeave leaves the active item and its hover state in place.
		/// </summary>
		internal bool IsShownContextMenu
		{
			get;
			set;
		}

		/// <summary>
		/// Row under the pointer at mouse down. Selection on mouse up requires the release to land
		/// on the same row.
		/// </summary>
		private HierarchyItem PressingItem
		{
			get;
			set;
		}

		/// <summary>
		/// The cast throws if the parent is anything other than a SplitterPanel.
		/// </summary>
		private SplitterPanel Container
		{
			get
			{
				return (SplitterPanel)this.Parent;
			}
		}
		#region Constructors

		public HierarchyView()
		{
			this.InitializeComponent();
			this.HierarchyItems = new List<HierarchyItem>();
			// The size change raises OnResize, which allocates the first _buffer. A 1 by 1 size
			// keeps the bitmap dimensions positive.
			this.Size = new Size(1, 1);
			this.DoubleBuffered = true;
			this.MouseEnter += new EventHandler(this.HierarchyView_MouseEnter);
			this.MouseLeave += new EventHandler(this.HierarchyView_MouseLeave);
			this.MouseDown += new MouseEventHandler(this.HierarchyView_MouseDown);
			this.MouseUp += new MouseEventHandler(this.HierarchyView_MouseUp);
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Clears this view's rows and hover state and scrolls the container back to the origin. It
		/// shrinks to 1 by 1 and blanks the buffer. Items added to Editor.HierarchyItems are left
		/// there.
		/// </summary>
		public void Reset()
		{
			_ready = false;
			HierarchyItems.Clear();
			_activeItem = null;
			_maxLevel = 0;
			Container.AutoScrollPosition = new Point(0, 0);
			Size = new Size(1, 1);
			using (var buffer = Graphics.FromImage(_buffer))
			{
				using (var brush = new SolidBrush(Color.White))
				{
					buffer.FillRectangle(brush, 0, 0, Width, Height);
				}
			}
			Container.Invalidate();
		}

		public void Align()
		{
			if (!HierarchyItems.Any())
			{
				return;
			}
			// Same width rule as LayoutItems, applied after the parent is resized, with the
			// current _maxLevel.
			var clientWidth = Parent.ClientSize.Width 
				- GenericGroupEditor.ItemPadding * _maxLevel 
				- GenericGroupEditor.ItemPadding * 2;
			Width = clientWidth >= GenericGroupEditor.ItemHeight * 6 ? Parent.ClientSize.Width : GenericGroupEditor.ItemPadding * _maxLevel + GenericGroupEditor.ItemPadding * 2 + GenericGroupEditor.ItemHeight * 6;
		}

		/// <summary>
		/// Items are appended to HierarchyItems, so Reset is what empties it between layouts. Width
		/// is set before the rows are built because each row's width derives from it.
		/// </summary>
		public void LayoutItems(List<TxMemberDesigner> items)
		{
			// The maximum over all top-level members of their deepest descendant level. It is zero
			// when there are no members.
			_maxLevel = items.Any() ? items.Max(member => FindMaxLevel(member, 0)) : 0;
			var clientWidth = Parent.ClientSize.Width
					- GenericGroupEditor.ItemPadding * _maxLevel
					- GenericGroupEditor.ItemPadding * 2;

			// With ItemPadding 4, ItemHeight 20 and _maxLevel 2, as an example, the minimum is 4*2
			// + 4*2 + 120 = 136. A narrower parent leaves the control at 136 wide so the container
			// can scroll horizontally.
			Width = clientWidth < GenericGroupEditor.ItemHeight * 6 ?
				GenericGroupEditor.ItemPadding * _maxLevel + GenericGroupEditor.ItemPadding * 2 + GenericGroupEditor.ItemHeight * 6 :
				Parent.ClientSize.Width;
			// The running value is the next free row index. Each top-level call returns the row
			// after its whole subtree.
			items.Aggregate(0, (top, member) => LayoutItem(member, top, 0));
			// One ItemHeight plus ItemPadding per row, plus a final padding. Setting it raises
			// OnResize, which rebuilds the buffer at the final height.
			Height = (GenericGroupEditor.ItemHeight + GenericGroupEditor.ItemPadding) * HierarchyItems.Count + GenericGroupEditor.ItemPadding;
			if (!HierarchyItems.Any())
			{
				Size = new Size(1, 1);
			}
			using (var buffer = Graphics.FromImage(_buffer))
			{
				foreach (var item in HierarchyItems)
				{
					item.DrawItem(buffer);
				}
			}
			Invalidate();
			// Set last so mouse handling never sees a half-built list.
			_ready = true;
		}
		#endregion
		#region Layout

		/// <summary>
		/// Adds the member at row top, then its children in order one level deeper, and returns the
		/// next free row. With padding 4 and height 20, a level-1 item at row 3 gets X = 8 and Y =
		/// 24*3 + 4 = 76.
		/// </summary>
		private int LayoutItem(TxMemberDesigner member, int top, int level)
		{
			if (level > _maxLevel)
			{
				_maxLevel = level;
			}
			var item = new HierarchyItem(this)
			{
				Level = level,
				Bounds = new Rectangle(GenericGroupEditor.ItemPadding * level + GenericGroupEditor.ItemPadding, (GenericGroupEditor.ItemHeight + GenericGroupEditor.ItemPadding) * top + GenericGroupEditor.ItemPadding, Width - GenericGroupEditor.ItemPadding * level - GenericGroupEditor.ItemPadding * 2, GenericGroupEditor.ItemHeight),
				Designer = member
			};
			// The same item goes into both the editor's list and this view's list.
			Editor.HierarchyItems.Add(item);
			HierarchyItems.Add(item);
			top++;
			return member.ChildMembers.Aggregate(top, (childTop, child) => LayoutItem(child, childTop, level + 1));
		}

		/// <summary>
		/// Returns the deepest level below member, given member sits at level. For a root with one
		/// child that has one grandchild, the grandchild has no children and returns 2, and that
		/// value passes up unchanged. A leaf returns its own level.
		/// </summary>
		private static int FindMaxLevel(TxMemberDesigner member, int level)
		{
			var childLevel = member.ChildMembers.Any() ? member.ChildMembers.Max(child => FindMaxLevel(child, level + 1)) : 0;
			return childLevel > level ? childLevel : level;
		}

		#endregion
		#region Paint

		/// <summary>
		/// The Contains checks skip null and items that belong to another view.
		/// </summary>
		public void SelectionChanged(HierarchyItem oldItem, HierarchyItem newItem)
		{
			if (HierarchyItems.Contains(newItem))
			{
				InvalidateItem(newItem);
			}
			if (HierarchyItems.Contains(oldItem))
			{
				InvalidateItem(oldItem);
			}
		}

		/// <summary>
		/// Redraws every row into the buffer and invalidates each row's bounds, instead of
		/// repainting the whole control.
		/// </summary>
		public void Refresh()
		{
			HierarchyItems?.ForEach(InvalidateItem);
		}

		private void InvalidateItem(HierarchyItem item)
		{
			if (item == null)
			{
				return;
			}
			using (var buffer = Graphics.FromImage(_buffer))
			{
				item.DrawItem(buffer);
			}
			Invalidate(item.Bounds);
		}

		/// <summary>
		/// Redraws the whole row into the buffer but invalidates only the command strip at its
		/// right edge.
		/// </summary>
		private void InvalidateControls(HierarchyItem item)
		{
			if (item == null)
			{
				return;
			}
			using (var buffer = Graphics.FromImage(_buffer))
			{
				item.DrawItem(buffer);
			}
			var controlBounds = GetControlBounds(item);
			Invalidate(controlBounds);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.DrawImageUnscaled(_buffer, Point.Empty);
		}

		#endregion

		#region Mouse

		/// <summary>
		/// A dynamic row under the pointer on entry becomes active, and its command hover states
		/// are updated.
		/// </summary>
		private void HierarchyView_MouseEnter(object sender, EventArgs e)
		{
			if (!_ready)
			{
				return;
			}
			var p = PointToClient(Cursor.Position);
			var item = GetItemFromPoint(p);
			if (item != null && item.Designer.IsDynamic)
			{
				ActiveItem = item;
				item.UpdateCommandsStates(p);

				InvalidateControls(item);
			}
		}

		private void HierarchyView_MouseLeave(object sender, EventArgs e)
		{
			OnMouseLeave();
		}

		/// <summary>
		/// Hides the tooltip and clears the hover state of a dynamic active item. It does nothing
		/// to the item while a context menu is shown.
		/// </summary>
		internal void OnMouseLeave()
		{
			KeepingCommand = null;
			CommandToolTip.Hide(this);
			if (ActiveItem != null && !IsShownContextMenu)
			{
				var p = PointToClient(Cursor.Position);
				if (ActiveItem != null && ActiveItem.Designer.IsDynamic)
				{
					var item = ActiveItem;
					// Cleared before UpdateCommandsStates so the row's command states are
					// recomputed as no longer active.
					ActiveItem = null;

					item.UpdateCommandsStates(p);
					InvalidateControls(item);
				}
			}
		}

		/// <summary>
		/// Only dynamic rows react. Moving onto another one first deactivates and redraws the
		/// previous row, then updates the new row's command states.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (!_ready)
			{
				return;
			}
			var item = GetItemFromPoint(e.Location);
			if (item != null && item.Designer.IsDynamic)
			{
				if (item != ActiveItem)
				{
					if (ActiveItem != null && ActiveItem.Designer.IsDynamic)
					{
						var activeItem = ActiveItem;
						ActiveItem = null;

						activeItem.UpdateCommandsStates(e.Location);
						InvalidateControls(activeItem);
					}
					ActiveItem = item;
				}

				var activeCommand = item.UpdateCommandsStates(e.Location);
				InvalidateControls(item);

				// The tooltip opens just below the command's bounds. It is shown once per command
				// and hidden when the pointer leaves every command.
				if (activeCommand != null && activeCommand != KeepingCommand)
				{
					KeepingCommand = activeCommand;
					CommandToolTip.Show(activeCommand.ToolTipText, this, activeCommand.Bounds.Left, activeCommand.Bounds.Bottom);
				}
				if (KeepingCommand != null && activeCommand == null)
				{
					KeepingCommand = null;
					CommandToolTip.Hide(this);
				}
			}
		}

		/// <summary>
		/// Left and right buttons record the pressed row and command, then refresh the row's
		/// command states so the pressed look is drawn.
		/// </summary>
		private void HierarchyView_MouseDown(object sender, MouseEventArgs e)
		{
			if (!_ready || e.Button != MouseButtons.Left && e.Button != MouseButtons.Right)
			{
				return;
			}
			var item = GetItemFromPoint(e.Location);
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
				// Selection happens only when press and release land on the same row. A right
				// button release there opens the context menu for dynamic rows.
				if (item == PressingItem)
				{
					Editor.SelectionService.SetSelectedComponents(new[]
					{
						item.Designer
					});
					if (e.Button == MouseButtons.Right && item.Designer.IsDynamic)
					{
						item.ShowContextMenu(this, e.Location);
					}
				}

				if (item.Designer.IsDynamic)
				{
					var command = item.GetCommandFromPoint(e.Location);
					// A command runs only when the release is over the same command that was
					// pressed, so dragging off a command cancels it.
					if (command != null && command == PressingCommand)
					{
						command.Action();
					}
				}

				item.UpdateCommandsStates(e.Location);
				InvalidateControls(item);
			}
			// Cleared even when the release is outside every row.
			PressingCommand = null;
			PressingItem = null;
		}

		#endregion

		/// <summary>
		/// A new bitmap is allocated at the new size. Each row keeps its X, Y and height, its width
		/// is recomputed from Width and its level, and the row is redrawn.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			_buffer = new Bitmap(Width, Height);
			using (var buffer = Graphics.FromImage(_buffer))
			{
				foreach (var item in HierarchyItems)
				{
					item.Bounds = new Rectangle(item.Bounds.X, item.Bounds.Y, Width - GenericGroupEditor.ItemPadding * item.Level - GenericGroupEditor.ItemPadding * 2, item.Bounds.Height);
					item.DrawItem(buffer);
				}
			}
			Invalidate();
		}

		/// <summary>
		/// The right-hand strip of the row, CommandsWidth wide, where its commands are drawn.
		/// </summary>
		private Rectangle GetControlBounds(HierarchyItem item)
		{
			return new Rectangle(item.Bounds.X + item.Bounds.Width - item.CommandsWidth, item.Bounds.Y, item.CommandsWidth, item.Bounds.Height);
		}

		/// <summary>
		/// The first row whose bounds contain the point. Points in the padding gaps between rows
		/// return null.
		/// </summary>
		private HierarchyItem GetItemFromPoint(Point p)
		{
			return HierarchyItems.FirstOrDefault(item => item.Bounds.Contains(p));
		}

		/// <summary>
		/// One specific message and lParam pair is answered by AutomationProviderHost with the
		/// named provider for this control. All other messages go to the base handler.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == 0x003D && m.LParam.ToInt64() == -25)
			{
				m.Result = AutomationProviderHost.Instance.GetProviderResult(m.WParam, m.LParam, "UIAutomationProviders.HierarchyViewProvider", this);
			}
			else
			{
				base.WndProc(ref m);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
	}
}
