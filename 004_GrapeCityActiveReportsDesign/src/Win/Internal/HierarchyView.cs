/*
 * Draws group items for a tablix member tree as an indented list into an off-screen bitmap, and
 * paints that bitmap in OnPaint. LayoutItems walks the member designers depth-first and creates
 * one HierarchyItem per member, adding it to both this view's list and the editor's list. It then
 * sizes the control and draws every item into the buffer. Mouse handlers hit-test the items, track
 * the hovered dynamic item and the pressed item and command, and repaint only the affected item or
 * its command strip. OnResize recreates the buffer and recomputes item widths, and Reset clears
 * all of this state before the next layout.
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
    /// <summary>
    /// Represents a control that replaces the TreeView control for groups.
    /// </summary>
    internal class HierarchyView : Control, IColorableControl
    {
        /// <summary>
        /// Off-screen image that every item is drawn into; OnResize replaces it, and OnPaint copies
        /// it to the screen, so nothing appears until an item has been drawn here.
        /// </summary>
        private Bitmap _buffer;
        /// <summary>
        /// False from Reset until LayoutItems finishes; the mouse handlers return early while it is
        /// false, so hit testing never runs on a half-built list.
        /// </summary>
        private bool _ready;
        /// <summary>
        /// Backing field for ActiveItem, the dynamic item currently treated as hovered.
        /// </summary>
        private HierarchyItem _activeItem;
        /// <summary>
        /// Deepest nesting level among the laid-out members, with roots at level 0; the width rules
        /// in Align and LayoutItems reserve one ItemPadding per level.
        /// </summary>
        private int _maxLevel;
        /// <summary>
        /// One tooltip is shared by all command buttons; KeepingCommand records which command it is
        /// showing for.
        /// </summary>
        private ToolTip CommandToolTip = new ToolTip();

        /// <summary>
        /// Command whose tooltip is visible; OnMouseMove compares against it so the tooltip is
        /// shown once on entering a command, not on every move.
        /// </summary>
        private ToolbarCommand KeepingCommand { get; set; }

        /// <summary>
        /// Gets or sets the editor which the hierarchy corresponds to.
        /// </summary>
        public GenericGroupEditor Editor { get; set; }

        /// <summary>
        /// Gets a list of the hierarchy items.
        /// </summary>
        public List<HierarchyItem> HierarchyItems { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this hierarchy view belongs to a row group editor.
        /// </summary>
        public bool IsRowGroups { get; set; }

        #region Theming

        /// <summary>
        /// Theme colors used when items are drawn; the defaults are replaced through the ApplyColor
        /// delegates returned by GetElements.
        /// </summary>
        internal Color DynamicItemBackColor = TxColors.AccentColor;
        internal Color DynamicItemSelectedBackColor = TxColors.SupAccentColor;
        internal Color StaticItemBackColor = Color.WhiteSmoke;
        internal Color StaticItemSelectedBackColor = Color.Gainsboro;
        internal Color DynamicItemForeColor = Color.White;
        internal Color DynamicItemSelectedForeColor = Color.White;
        internal Color StaticItemForeColor = TxColors.TextColor;
        internal Color StaticItemSelectedForeColor = TxColors.TextColor;

        /// <summary>
        /// Hover and pressed colors for command buttons, with separate values for buttons on the
        /// selected item.
        /// </summary>
        internal Color ButtonHoverColor = TxColors.SubAccentColor;
        internal Color SelectedItemButtonHoverColor = TxColors.AccentColor;
        internal Color ButtonPressedColor = TxColors.SupAccentColor;
        internal Color SelectedItemButtonPressedColor = Color.FromArgb(33, 70, 131);

        /// <summary>
        /// Pairs each themable part (control type plus back or fore color) with a setter for the
        /// matching field, so a theme can overwrite the twelve color fields.
        /// </summary>
        public IEnumerable<ColorableElement> GetElements()
        {
            var elements = new[]
            {
                new ColorableElement { ControlType = ControlType.HierarchyViewDynamicItem, ElementType = ElementType.BackColor, ApplyColor = (c) => DynamicItemBackColor = c },
                new ColorableElement { ControlType = ControlType.HierarchyViewDynamicSelectedItem, ElementType = ElementType.BackColor, ApplyColor = (c) => DynamicItemSelectedBackColor = c },
                new ColorableElement { ControlType = ControlType.HierarchyViewStaticItem, ElementType = ElementType.BackColor, ApplyColor = (c) => StaticItemBackColor = c },
                new ColorableElement { ControlType = ControlType.HierarchyViewStaticSelectedItem, ElementType = ElementType.BackColor, ApplyColor = (c) => StaticItemSelectedBackColor = c },

                new ColorableElement { ControlType = ControlType.HierarchyViewDynamicItem, ElementType = ElementType.ForeColor, ApplyColor = (c) => DynamicItemForeColor = c },
                new ColorableElement { ControlType = ControlType.HierarchyViewDynamicSelectedItem, ElementType = ElementType.ForeColor, ApplyColor = (c) => DynamicItemSelectedForeColor = c },
                new ColorableElement { ControlType = ControlType.HierarchyViewStaticItem, ElementType = ElementType.ForeColor, ApplyColor = (c) => StaticItemForeColor = c },
                new ColorableElement { ControlType = ControlType.HierarchyViewStaticSelectedItem, ElementType = ElementType.ForeColor, ApplyColor = (c) => StaticItemSelectedForeColor = c },

                new ColorableElement { ControlType = ControlType.HierarchyViewDynamicItemButton, ElementType = ElementType.BackColor, ApplyColor = (c) => ButtonHoverColor = c },
                new ColorableElement { ControlType = ControlType.HierarchyViewDynamicItemPressedButton, ElementType = ElementType.BackColor, ApplyColor = (c) => ButtonPressedColor = c },
                new ColorableElement { ControlType = ControlType.HierarchyViewDynamicSelectedItemButton, ElementType = ElementType.BackColor, ApplyColor = (c) => SelectedItemButtonHoverColor = c },
                new ColorableElement { ControlType = ControlType.HierarchyViewDynamicSelectedItemPressedButton, ElementType = ElementType.BackColor, ApplyColor = (c) => SelectedItemButtonPressedColor = c }
            };
            return elements;
        }

        /// <summary>
        /// Items are drawn rather than hosted as child controls, so there are no child colorable
        /// controls to theme.
        /// </summary>
        public IEnumerable<IColorableControl> GetChildControls()
        {
            return Enumerable.Empty<IColorableControl>();
        }

        public Action<IColorableControl> ReApplyColors { get; set; }
        #endregion //Theming


        /// <summary>
        /// Initializes a new instance of the <see cref="HierarchyView"/> class.
        /// </summary>
        public HierarchyView()
        {
            InitializeComponent();

            Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
            HierarchyItems = new List<HierarchyItem>();
            // Changing the size from the empty default raises OnResize, which creates the first
            // buffer before anything draws into it.
            Size = new Size(1, 1);
            DoubleBuffered = true;
            MouseEnter += HierarchyView_MouseEnter;
            MouseLeave += HierarchyView_MouseLeave;
            MouseDown += HierarchyView_MouseDown;
            MouseUp += HierarchyView_MouseUp;
        }

        /// <summary>
        /// Resets the hierarchy view.
        /// </summary>
        public void Reset()
        {
            _ready = false;
            HierarchyItems.Clear();
            _activeItem = null;
            _maxLevel = 0;
            ((SplitterPanel)Parent).AutoScrollPosition = new Point(0, 0);
            // Shrinking to 1x1 raises OnResize with the now empty item list, which replaces the
            // buffer with a 1x1 one.
            Size = new Size(1, 1);
            // Blanks the current buffer; Width and Height are already 1x1 at this point.
            using (var graphics = Graphics.FromImage(_buffer))
            {
                using (var brush = new SolidBrush(Color.White))
                {
                    graphics.FillRectangle(brush, 0, 0, Width, Height);
                }
            }

            // The parent is invalidated so that the area the larger control used to cover gets
            // repainted.
            Parent.Invalidate();
        }

        /// <summary>
        /// Aligns hierarchy items.
        /// </summary>
        public void Align()
        {
            // With no items there is nothing to size.
            if (!HierarchyItems.Any())
                return;

            // Space left for the deepest item. For example, with ItemPadding 10, ItemHeight 20,
            // _maxLevel 2 and a parent width of 140, itemWidth is 140 - 20 - 20 = 100, which is
            // below 120, so Width becomes 20 + 20 + 120 = 160, wider than the parent.
            var itemWidth = Parent.ClientSize.Width - GenericGroupEditor.ItemPadding * _maxLevel - GenericGroupEditor.ItemPadding * 2;
            Width = itemWidth < GenericGroupEditor.ItemHeight * 6
                ? GenericGroupEditor.ItemPadding * _maxLevel + GenericGroupEditor.ItemPadding * 2 + GenericGroupEditor.ItemHeight * 6
                : Parent.ClientSize.Width;
        }

        /// <summary>
        /// Fills and lays out items according to data represented with tablix members.
        /// </summary>
        public void LayoutItems(List<TxMemberDesigner> designers)
        {
            // The depth is needed before any item exists, because item widths derive from Width,
            // and Width depends on the depth. The guard avoids calling Max on an empty sequence,
            // which throws.
            _maxLevel = designers.Any() ? designers.Max(member => FindMaxLevel(member, 0)) : 0;

            var itemWidth = Parent.ClientSize.Width - GenericGroupEditor.ItemPadding * _maxLevel - GenericGroupEditor.ItemPadding * 2;
            Width = itemWidth < GenericGroupEditor.ItemHeight * 6
                ? GenericGroupEditor.ItemPadding * _maxLevel + GenericGroupEditor.ItemPadding * 2 + GenericGroupEditor.ItemHeight * 6
                : Parent.ClientSize.Width;

            // Threads the next free row index through each root's depth-first layout; every
            // LayoutItem call returns the row after its subtree, so siblings continue where the
            // previous subtree ended.
            designers.Aggregate(0, (current, designer) => LayoutItem(designer, current, 0));
            // Each row takes ItemHeight plus ItemPadding, with one extra padding at the bottom.
            // For example, 3 items with height 20 and padding 4 give 3 * 24 + 4 = 76.
            Height = (GenericGroupEditor.ItemHeight + GenericGroupEditor.ItemPadding) * HierarchyItems.Count + GenericGroupEditor.ItemPadding;

            // An empty list would leave the height at a single padding, so the control is
            // collapsed to 1x1 instead.
            if (!HierarchyItems.Any())
            {
                Size = new Size(1, 1);
            }

            // Draws all items again here because OnResize runs only when the size actually
            // changed.
            using (var g = Graphics.FromImage(_buffer))
            {
                foreach (var item in HierarchyItems)
                {
                    item.DrawItem(g);
                }
            }

            Invalidate();
            // Mouse handling is enabled only after every item is in place and drawn.
            _ready = true;
        }

        private int LayoutItem(TxMemberDesigner designer, int index, int level)
        {
            // Keeps _maxLevel at least as deep as any level actually laid out.
            if (level > _maxLevel)
            {
                _maxLevel = level;
            }

            // X indents by one padding per level plus a base padding, Y steps by row, and the
            // width shrinks by the indent so all right edges line up. For example, with padding 4,
            // height 20 and Width 200, level 1 at row 2 gives X 8, Y 52, width 188.
            var item = new HierarchyItem(this)
            {
                Level = level,
                Bounds = new Rectangle(GenericGroupEditor.ItemPadding * level + GenericGroupEditor.ItemPadding,
                    (GenericGroupEditor.ItemHeight + GenericGroupEditor.ItemPadding) * index + GenericGroupEditor.ItemPadding,
                    Width - GenericGroupEditor.ItemPadding * level - GenericGroupEditor.ItemPadding * 2, GenericGroupEditor.ItemHeight),
                Designer = designer,
            };
            // The same instance goes into the editor's list and this view's list.
            Editor.HierarchyItems.Add(item);
            HierarchyItems.Add(item);
            // Advancing the index puts the first child on the row right after its parent.
            index++;

            // Lays out the children one level deeper, in order, and returns the first row after
            // the whole subtree.
            return designer.ChildMembers.Aggregate(index,
                (current, childMember) => LayoutItem(childMember, current, level + 1));
        }

        /// <summary>
        /// Returns the deepest level in the subtree, and a leaf returns its own level. For example,
        /// a root with a child that has a grandchild: FindMaxLevel(root, 0) gets 2 from the child's
        /// branch, and max(2, 0) is 2.
        /// </summary>
        private static int FindMaxLevel(TxMemberDesigner designer, int level)
        {
            var maxLevel = designer.ChildMembers.Any() ? designer.ChildMembers.Max(member => FindMaxLevel(member, level + 1)) : 0;
            return maxLevel > level ? maxLevel : level;
        }

        /// <summary>
        /// Selection changed event handler.
        /// </summary>
        /// <param name="current">Current selected item.</param>
        /// <param name="deselected">Item that is being deselected now.</param>
        public void SelectionChanged(HierarchyItem current, HierarchyItem deselected)
        {
            // Null items and items not in this view's list are skipped, so only items this view
            // owns are redrawn.
            if (HierarchyItems.Contains(deselected))
            {
                InvalidateItem(deselected);
            }

            if (HierarchyItems.Contains(current))
            {
                InvalidateItem(current);
            }
        }

        /// <summary>
        /// Update the view.
        /// </summary>
        public override void Refresh()
        {
            // Redraws each item into the buffer and invalidates its bounds instead of forcing a
            // full repaint. The null check covers calls made before the constructor assigns the
            // list.
            HierarchyItems?.ForEach(InvalidateItem);
        }

        /// <summary>
        /// Invalidates the hierarchy item.
        /// </summary>
        /// <param name="item">Hierarchy item to invalidate.</param>
        private void InvalidateItem(HierarchyItem item)
        {
            if (item == null)
            {
                return;
            }

            // The item is drawn into the bitmap first, so that the invalidated region copies fresh
            // pixels in OnPaint.
            using (var graphics = Graphics.FromImage(_buffer))
            {
                item.DrawItem(graphics);
            }

            Invalidate(item.Bounds);
        }

        /// <summary>
        /// Invalidates only command area of the given item.
        /// </summary>
        private void InvalidateControls(HierarchyItem item)
        {
            if (item == null)
            {
                return;
            }

            // The whole item is drawn into the bitmap, but only its command strip is invalidated,
            // which keeps hover updates to a small screen area.
            using (var graphics = Graphics.FromImage(_buffer))
            {
                item.DrawItem(graphics);
            }

            Invalidate(GetControlBounds(item));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Copies the entire buffer unscaled at the origin; the invalidated clip limits what
            // actually reaches the screen.
            e.Graphics.DrawImageUnscaled(_buffer, Point.Empty);
        }

        private void HierarchyView_MouseEnter(object sender, EventArgs e)
        {
            if (!_ready)
            {
                return;
            }

            // MouseEnter carries no location, so the screen cursor position is converted to client
            // coordinates.
            var location = PointToClient(Cursor.Position);
            var item = GetItemFromPoint(location);
            if (item != null)
            {
                // Only dynamic items have commands and a hover state; static items are ignored.
                if (item.Designer.IsDynamic)
                {
                    ActiveItem = item;
                    item.UpdateCommandsStates(location);
                    InvalidateControls(item);
                }
            }
        }

        private void HierarchyView_MouseLeave(object sender, EventArgs e)
        {
            OnMouseLeave();
        }

        internal void OnMouseLeave()
        {
            // Clearing KeepingCommand lets the tooltip show again the next time the pointer enters
            // a command.
            KeepingCommand = null;
            CommandToolTip.Hide(this);

            // While a context menu is open, the active item keeps its hover state.
            if (ActiveItem == null || IsShownContextMenu)
            {
                return;
            }

            var location = PointToClient(Cursor.Position);
            if (ActiveItem != null && ActiveItem.Designer.IsDynamic)
            {
                // Setting ActiveItem to null first makes the setter redraw the old item; its
                // command states are then recomputed and its command strip redrawn.
                var tmp = ActiveItem;
                ActiveItem = null;
                tmp.UpdateCommandsStates(location);
                InvalidateControls(tmp);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!_ready)
            {
                return;
            }

            // Over a static item or a gap between rows, the current ActiveItem is left unchanged.
            var item = GetItemFromPoint(e.Location);
            if (item != null)
            {
                if (item.Designer.IsDynamic)
                {
                    // Moving onto a different dynamic item clears the previous one the same way
                    // OnMouseLeave does, before the new item becomes active.
                    if (item != ActiveItem)
                    {
                        if (ActiveItem != null && ActiveItem.Designer.IsDynamic)
                        {
                            var tmp = ActiveItem;
                            ActiveItem = null;
                            tmp.UpdateCommandsStates(e.Location);
                            InvalidateControls(tmp);
                        }

                        ActiveItem = item;
                    }

                    // Returns the command under the pointer, or null, and this result drives the
                    // tooltip logic below.
                    var command = item.UpdateCommandsStates(e.Location);
                    InvalidateControls(item);

                    // Shows the tooltip once when the pointer enters a new command, placed just
                    // below the command's bounds.
                    if (command != null && command != KeepingCommand)
                    {
                        KeepingCommand = command;
                        CommandToolTip.Show(command.ToolTipText, this, command.Bounds.Left, command.Bounds.Bottom);
                    }

                    if (KeepingCommand != null && command == null)
                    {
                        KeepingCommand = null;
                        CommandToolTip.Hide(this);
                    }
                }
            }
        }

        internal HierarchyItem ActiveItem
        {
            get { return _activeItem; }
            set
            {
                // Only the outgoing item is redrawn, and only if it is dynamic; callers redraw the
                // incoming item themselves through InvalidateControls.
                if (_activeItem != value)
                {
                    if (_activeItem != null)
                    {
                        if (_activeItem.Designer.IsDynamic)
                            InvalidateItem(_activeItem);
                    }
                }
                _activeItem = value;
            }
        }

        /// <summary>
        /// Item under the pointer at mouse down; a release counts as a click only on this same
        /// item.
        /// </summary>
        private HierarchyItem PressingItem { get; set; }

        /// <summary>
        /// Command under the pointer at mouse down; a command runs only if the release lands on
        /// this same command.
        /// </summary>
        internal ToolbarCommand PressingCommand { get; set; }

        /// <summary>
        /// While true, OnMouseLeave keeps the active item instead of clearing it.
        /// </summary>
        internal bool IsShownContextMenu { get; set; }

        private void HierarchyView_MouseDown(object sender, MouseEventArgs e)
        {
            // Because && binds tighter than ||, this returns when the view is not ready or when
            // the button is neither left nor right.
            if (!_ready || (e.Button != MouseButtons.Left) && (e.Button != MouseButtons.Right))
            {
                return;
            }

            var item = GetItemFromPoint(e.Location);
            if (item != null)
            {
                PressingItem = item;
                // Stores the command pressed, so MouseUp can require the release to land on the
                // same command.
                PressingCommand = item.GetCommandFromPoint(e.Location);
                item.CheckOperations();
                item.UpdateCommandsStates(e.Location);
                InvalidateControls(item);
            }
        }

        private void HierarchyView_MouseUp(object sender, MouseEventArgs e)
        {
            if (!_ready || (e.Button != MouseButtons.Left) && (e.Button != MouseButtons.Right))
            {
                return;
            }

            var item = GetItemFromPoint(e.Location);
            if (item != null)
            {
                // Selection changes only when press and release hit the same item. A right click
                // on a dynamic item then opens its context menu with that item already selected.
                if (item == PressingItem)
                {
                    Editor.SelectionService.SetSelectedComponents(new[] { item.Designer });

                    if (e.Button == MouseButtons.Right && item.Designer.IsDynamic)
                    {
                        item.ShowContextMenu(this, e.Location);
                    }
                }

                if (item.Designer.IsDynamic)
                {
                    var command = item.GetCommandFromPoint(e.Location);

                    // Dragging off the pressed command before releasing cancels it; the action
                    // runs only when both ends of the click match.
                    if (command != null && command == PressingCommand)
                    {
                        command.Action();
                    }
                }

                item.UpdateCommandsStates(e.Location);
                InvalidateControls(item);
            }

            // Cleared on every left or right release, even outside any item, so a stale press
            // never carries over to the next click.
            PressingCommand = null;
            PressingItem = null;
        }

        protected override void OnResize(EventArgs e)
        {
            // The buffer always matches the current Width and Height, and every item is redrawn
            // into it.
            _buffer = new Bitmap(Width, Height);
            using (var g = Graphics.FromImage(_buffer))
            {
                foreach (var item in HierarchyItems)
                {
                    // Only the width changes on resize; X, Y and height stay as they were laid
                    // out, so the indentation and row positions are kept.
                    item.Bounds = new Rectangle(item.Bounds.X, item.Bounds.Y, Width - GenericGroupEditor.ItemPadding * item.Level - GenericGroupEditor.ItemPadding * 2, item.Bounds.Height);
                    item.DrawItem(g);
                }
            }

            Invalidate();
        }

        private Rectangle GetControlBounds(HierarchyItem item)
        {
            // The command strip is the rightmost CommandsWidth pixels of the item's bounds, across
            // its full height.
            return new Rectangle(item.Bounds.X + item.Bounds.Width - item.CommandsWidth, item.Bounds.Y, item.CommandsWidth, item.Bounds.Height);
        }

        private HierarchyItem GetItemFromPoint(Point point)
        {
            // Items occupy separate rows, so at most one item contains a point; a point in the
            // padding between rows returns null.
            return HierarchyItems.FirstOrDefault(i => i.Bounds.Contains(point));
        }

        protected override void WndProc(ref Message m)
        {
            // WM_GETOBJECT is how accessibility clients request an object for the window;
            // UiaRootObjectID identifies a UI Automation root request.
            const int WM_GETOBJECT = 0x003D;
            const int UiaRootObjectID = -25;

            if (m.Msg == WM_GETOBJECT)
            {
                // LParam is cut to 32 bits so that -25 compares correctly on both 32-bit and
                // 64-bit processes.
                var lRParam = unchecked((int)m.LParam.ToInt64());
                if (lRParam == UiaRootObjectID)
                {
                    // UI Automation root requests are answered by a provider from the plugin
                    // loader, and the message is not passed on.
                    m.Result = GrapeCity.ActiveReports.Viewer.Win.UIAutomationPluginLoader.Instance.GetProviderResult(
                        m.WParam,
                        m.LParam,
                        "UIAutomationProviders.HierarchyViewProvider",
                        this);
                    return;
                }
            }

            // All other messages, including other WM_GETOBJECT requests, get default handling.
            base.WndProc(ref m);
        }

        #region Designer code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        #endregion
    }
}
