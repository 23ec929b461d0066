/*
 * Shows a tree of tablix member designers as indented, clickable rows. Every row is painted into
 * an off-screen bitmap, and OnPaint copies that bitmap to the screen. LayoutItems builds one
 * GroupItem2 per member in depth-first order, sizes the control to fit and draws all rows. Reset
 * clears them again, and the _ready flag blocks mouse handling between the two. Mouse handlers
 * track a hovered item (ActiveItem) and a pressed item and command, redrawing only the affected
 * row or its command strip after each change. Only items whose designer is dynamic react to hover
 * and run commands, but any item can be selected by a click.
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
    /// Displays provided grouping hierarchy.
    /// </summary>
    internal partial class HierarchyView : Control, IColorableControl
    {
        /// <summary>
        /// Deepest nesting level in the current layout, with roots at 0; it sets the indent of the
        /// deepest row and the minimum control width.
        /// </summary>
        private int _maxLevel;

        /// <summary>
        /// Items in row order, top to bottom, as appended by LayoutItem; drawing, hit testing and
        /// OnResize all walk this list.
        /// </summary>
        public List<GroupItem2> HierarchyItems { get; private set; }

        /// <inheritdoc />
        public IEnumerable<ColorableElement> GetElements() =>
            new[]
            {
                new ColorableElement
                {
                    // Each entry pairs a theme control type and a background or foreground role
                    // with the property that receives the color. Unbound items map to the Dynamic*
                    // colors and static items to the Static* colors, and the command entries set
                    // hover and pressed colors for plain and selected rows.
                    ControlType = ControlType.MemberUnboundItem, ElementType = ElementType.Background,
                    ApplyColor = a => DynamicItemBackColor = a
                },
                new ColorableElement
                {
                    ControlType = ControlType.MemberUnboundItemSelected, ElementType = ElementType.Background,
                    ApplyColor = a => DynamicItemSelectedBackColor = a
                },
                new ColorableElement
                {
                    ControlType = ControlType.MemberStaticItem, ElementType = ElementType.Background,
                    ApplyColor = a => StaticItemBackColor = a
                },
                new ColorableElement
                {
                    ControlType = ControlType.MemberStaticItemSelected, ElementType = ElementType.Background,
                    ApplyColor = a => StaticItemSelectedBackColor = a
                },
                new ColorableElement
                {
                    ControlType = ControlType.MemberUnboundItem, ElementType = ElementType.Foreground,
                    ApplyColor = a => DynamicItemForeColor = a
                },
                new ColorableElement
                {
                    ControlType = ControlType.MemberUnboundItemSelected, ElementType = ElementType.Foreground,
                    ApplyColor = a => DynamicItemSelectedForeColor = a
                },
                new ColorableElement
                {
                    ControlType = ControlType.MemberStaticItem, ElementType = ElementType.Foreground,
                    ApplyColor = a => StaticItemForeColor = a
                },
                new ColorableElement
                {
                    ControlType = ControlType.MemberStaticItemSelected, ElementType = ElementType.Foreground,
                    ApplyColor = a => StaticItemSelectedForeColor = a
                },
                new ColorableElement
                {
                    ControlType = ControlType.ColumnsCommandHoveringBackground, ElementType = ElementType.Background,
                    ApplyColor = a => ButtonHoverColor = a
                },
                new ColorableElement
                {
                    ControlType = ControlType.ColumnsCommandPressedBackground, ElementType = ElementType.Background,
                    ApplyColor = a => ButtonPressedColor = a
                },
                new ColorableElement
                {
                    ControlType = ControlType.ColumnsCommandHoveringOnSelectionBackground,
                    ElementType = ElementType.Background,
                    ApplyColor = a => SelectedItemButtonHoverColor = a
                },
                new ColorableElement
                {
                    ControlType = ControlType.ColumnsCommandPressedOnSelectionBackground,
                    ElementType = ElementType.Background,
                    ApplyColor = a => SelectedItemButtonPressedColor = a
                }
            };

        /// <inheritdoc />
        public IEnumerable<IColorableControl> GetChildControls() => Enumerable.Empty<IColorableControl>();

        /// <summary>
        /// Set by the mouse handlers only to dynamic items or null; the row it names shows hover
        /// state on its command buttons.
        /// </summary>
        internal GroupItem2 ActiveItem
        {
            get { return _activeItem; }
            set
            {
                if (_activeItem != value)
                {
                    // When the value changes, the previous dynamic item is redrawn before the
                    // field is replaced so its row can drop hover state; static items are not
                    // redrawn.
                    if (_activeItem != null)
                    {
                        if (_activeItem.Designer.IsDynamic)
                            InvalidateItem(_activeItem);
                    }
                    _activeItem = value;
                }
            }
        }

        /// <summary>
        /// Casts Parent, so it throws InvalidCastException when the control is hosted outside a
        /// SplitterPanel.
        /// </summary>
        private SplitterPanel Container => (SplitterPanel)Parent;

        public void Reset()
        {
            // _ready stays false until the next LayoutItems, so the mouse handlers ignore the
            // emptied view.
            _ready = false;
            HierarchyItems.Clear();
            _activeItem = null;
            _maxLevel = 0;
            // Scrolls the hosting panel back to the origin so the next layout starts at the top.
            Container.AutoScrollPosition = new Point(0, 0);
            // When the size actually changes, OnResize replaces the buffer with a 1x1 bitmap,
            // which is then filled white.
            Size = new Size(1, 1);
            using (Graphics g = Graphics.FromImage(_buffer))
            using (var brush = new SolidBrush(Color.White))
                g.FillRectangle(brush, 0, 0, Width, Height);
            Container.Invalidate();
        }

        public void Align()
        {
            // With no items the control keeps its current size, such as the 1x1 left by Reset.
            if (!HierarchyItems.Any())
                return;
            // Width left for the deepest row after its indent and two outer paddings. With
            // ItemPadding 4, ItemHeight 20, _maxLevel 3 and a client width of 100, this is 100 -
            // 12 - 8 = 80, below 20 * 6 = 120. Width then becomes 12 + 8 + 120 = 140 and the panel
            // scrolls; otherwise the control fills the parent's width.
            var width = Parent.ClientSize.Width - GenericGroupEditor.ItemPadding * _maxLevel - GenericGroupEditor.ItemPadding * 2;
            Width = width >= GenericGroupEditor.ItemHeight * 6 ? Parent.ClientSize.Width :
                GenericGroupEditor.ItemPadding * _maxLevel + GenericGroupEditor.ItemPadding * 2 + GenericGroupEditor.ItemHeight * 6;
        }

        public void LayoutItems(List<TxMemberDesigner> list)
        {
            // Depth must be known before any row is placed because it sets the minimum Width,
            // which every row's width is derived from.
            _maxLevel = list.Any() ? list.Max(g => FindMaxLevel(g, 0)) : 0;
            var width = Parent.ClientSize.Width - GenericGroupEditor.ItemPadding * _maxLevel - GenericGroupEditor.ItemPadding * 2;
            // Same rule as Align: the parent's width, or a minimum that leaves the deepest row six
            // item heights of content.
            Width = width < GenericGroupEditor.ItemHeight * 6 ? GenericGroupEditor.ItemPadding * _maxLevel + GenericGroupEditor.ItemPadding * 2 + GenericGroupEditor.ItemHeight * 6 :
                Parent.ClientSize.Width;
            // The accumulator named level carries the next free row index, and each root's
            // LayoutItem returns the row after its whole subtree. Roots A (children B, C) and D
            // give rows A 0, B 1, C 2, D 3. Items are appended, so Reset must run before a new
            // layout or earlier rows stay in the list.
            list.Aggregate(0, (level, item) => LayoutItem(item, level, 0));
            // One row pitch per item plus a top padding; three items with padding 4 and height 20
            // give 3 * 24 + 4 = 76.
            Height = (GenericGroupEditor.ItemHeight + GenericGroupEditor.ItemPadding) * HierarchyItems.Count + GenericGroupEditor.ItemPadding;
            if (!HierarchyItems.Any())
                Size = new Size(1, 1);
            // Size changes above have already gone through OnResize, so this draws onto the bitmap
            // at its final size.
            using (Graphics g = Graphics.FromImage(_buffer))
            {
                foreach (GroupItem2 item in HierarchyItems)
                    item.DrawItem(g);
            }
            Invalidate();
            // Mouse handlers react only once the rows exist and are drawn.
            _ready = true;
        }

        private int LayoutItem(TxMemberDesigner member, int position, int currentLevel)
        {
            int level = currentLevel;
            // Keeps _maxLevel at least as deep as this member, matching what FindMaxLevel found.
            if (level > _maxLevel)
                _maxLevel = level;
            // X indents one padding per level plus an outer padding, and Y is the row index times
            // the row pitch plus the top padding. The width shrinks by the indent, so every row
            // ends one padding short of the right edge.
            var item = new GroupItem2(this)
            {
                Level = level,
                Bounds = new Rectangle(GenericGroupEditor.ItemPadding * level + GenericGroupEditor.ItemPadding,
                    (GenericGroupEditor.ItemHeight + GenericGroupEditor.ItemPadding) * position + GenericGroupEditor.ItemPadding,
                    Width - GenericGroupEditor.ItemPadding * level - GenericGroupEditor.ItemPadding * 2,
                    GenericGroupEditor.ItemHeight),
                Designer = member
            };
            // Both lists receive the same items in the same order.
            Editor.HierarchyItems.Add(item);
            HierarchyItems.Add(item);
            position++;
            // Children start at the row after this one, one level deeper; the result is the row
            // after this member's last descendant.
            return member.ChildMembers.Aggregate(position, (pos, child) => LayoutItem(child, pos, level + 1));
        }

        private static int FindMaxLevel(TxMemberDesigner member, int currentLevel)
        {
            int level = currentLevel;
            // A leaf returns its own level; otherwise the deepest child result wins. A root whose
            // child has a child gives 2.
            var innerMax = member.ChildMembers.Any() ? member.ChildMembers.Max(m => FindMaxLevel(m, level + 1)) : 0;
            return innerMax > level ? innerMax : level;
        }

        public void SelectionChanged(GroupItem2 firstItem, GroupItem2 secondItem)
        {
            // Both the newly and the previously selected items are redrawn, and items not in
            // HierarchyItems are ignored.
            if (HierarchyItems.Contains(secondItem))
                InvalidateItem(secondItem);
            if (HierarchyItems.Contains(firstItem))
                InvalidateItem(firstItem);
        }

        /// <summary>
        /// Declared without override, so it hides Control.Refresh only when called through a
        /// HierarchyView reference; the null-conditional skips the call when the list is null.
        /// </summary>
        public void Refresh()
        {
            HierarchyItems?.ForEach(InvalidateItem);
        }

        private void InvalidateItem(GroupItem2 item)
        {
            if (item == null)
                return;
            // Redraws the item into the buffer first, then invalidates its whole row so OnPaint
            // copies the new pixels.
            using (Graphics c = Graphics.FromImage(_buffer))
                item.DrawItem(c);
            Invalidate(item.Bounds);
        }

        private void InvalidateControls(GroupItem2 item)
        {
            if (item == null)
                return;
            using (Graphics c = Graphics.FromImage(_buffer))
                item.DrawItem(c);
            // Same redraw as InvalidateItem, but only the command strip at the row's right end is
            // repainted.
            Invalidate(GetControlBounds(item));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The whole buffer is copied at the origin, and painting is clipped to the invalidated
            // region.
            e.Graphics.DrawImageUnscaled(_buffer, Point.Empty);
        }

        private void HierarchyView_MouseEnter(object sender, EventArgs e)
        {
            if (!_ready)
                return;
            // The event carries no location, so the screen cursor position is converted to client
            // coordinates.
            var location = PointToClient(Cursor.Position);
            var item = GetItemFromPoint(location);
            if (item != null)
            {
                if (item.Designer.IsDynamic)
                {
                    // Entering over a dynamic row activates it at once, so its commands show hover
                    // state before any move.
                    ActiveItem = item;
                    item.UpdateCommandsStates(location);
                    InvalidateControls(item);
                }
            }
        }

        private void HierarchyView_MouseLeave(object sender, EventArgs e) => OnMouseLeave();

        internal void OnMouseLeave()
        {
            // Any command tooltip is dropped regardless of hover state.
            KeepingCommand = null;
            CommandToolTip.Hide(this);
            // While a context menu is open, the active item keeps its hover state even though the
            // pointer has left.
            if (ActiveItem == null || IsShownContextMenu)
                return;
            var location = PointToClient(Cursor.Position);
            if (ActiveItem != null)
            {
                if (ActiveItem.Designer.IsDynamic)
                {
                    // ActiveItem is cleared before the commands are recomputed, and the setter
                    // also redraws the old row.
                    var item = ActiveItem;
                    ActiveItem = null;
                    item.UpdateCommandsStates(location);
                    InvalidateControls(item);
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!_ready)
                return;
            var item = GetItemFromPoint(e.Location);
            if (item != null)
            {
                if (item.Designer.IsDynamic)
                {
                    // Moving to another dynamic row first strips hover from the old one, then
                    // activates the new one.
                    if (item != ActiveItem)
                    {
                        if (ActiveItem != null)
                        {
                            if (ActiveItem.Designer.IsDynamic)
                            {
                                var oldItem = ActiveItem;
                                ActiveItem = null;
                                oldItem.UpdateCommandsStates(e.Location);
                                InvalidateControls(oldItem);
                            }
                        }
                        ActiveItem = item;
                    }
                    var command = item.UpdateCommandsStates(e.Location);
                    InvalidateControls(item);
                    // The tooltip opens below the command's bounds once per command;
                    // KeepingCommand stops it from reopening on every move within that command.
                    if (command != null && command != KeepingCommand)
                    {
                        KeepingCommand = command;
                        CommandToolTip.Show(command.ToolTipText, this, command.Bounds.Left, command.Bounds.Bottom);
                    }
                    // Moving off every command of the row hides the tooltip.
                    if (KeepingCommand != null && command == null)
                    {
                        KeepingCommand = null;
                        CommandToolTip.Hide(this);
                    }
                }
            }
        }

        private void HierarchyView_MouseDown(object sender, MouseEventArgs e)
        {
            // && binds tighter than ||, so the handler exits when not ready or when the button is
            // neither left nor right.
            if (!_ready || (e.Button != MouseButtons.Left) && (e.Button != MouseButtons.Right))
                return;
            var item = GetItemFromPoint(e.Location);
            if (item != null)
            {
                // The pressed item and command are remembered so MouseUp can treat a press and
                // release on the same target as a click.
                PressingItem = item;
                PressingCommand = item.GetCommandFromPoint(e.Location);
                item.CheckOperations();
                item.UpdateCommandsStates(e.Location);
                InvalidateControls(item);
            }
        }

        private void HierarchyView_MouseUp(object sender, MouseEventArgs e)
        {
            if (!_ready || (e.Button != MouseButtons.Left) && (e.Button != MouseButtons.Right))
                return;
            GroupItem2 item = GetItemFromPoint(e.Location);
            if (item != null)
            {
                // Selection happens only when the release lands on the pressed item, and a right
                // click on a dynamic row also opens its context menu there.
                if (item == PressingItem)
                {
                    Editor.SelectionService.SetSelectedComponents(new[] { item.Designer });
                    if ((e.Button == MouseButtons.Right) && item.Designer.IsDynamic)
                        item.ShowContextMenu(this, e.Location);
                }
                if (item.Designer.IsDynamic)
                {
                    var command = item.GetCommandFromPoint(e.Location);
                    // A command runs only when released over the same command that was pressed, so
                    // dragging off a button cancels it.
                    if (command != null && command == PressingCommand)
                        command.Action.Invoke();
                }
                item.UpdateCommandsStates(e.Location);
                InvalidateControls(item);
            }
            // Press state is cleared even when the release is outside every row.
            PressingCommand = null;
            PressingItem = null;
        }

        protected override void OnResize(EventArgs e)
        {
            // Reset, Align and LayoutItems resize through here. The bitmap is recreated at the new
            // size, and every row is stretched to the new Width while keeping its X, Y and height.
            _buffer = new Bitmap(Width, Height);
            using (Graphics g = Graphics.FromImage(_buffer))
            {
                foreach (var item in HierarchyItems)
                {
                    item.Bounds = new Rectangle(item.Bounds.X, item.Bounds.Y, Width - GenericGroupEditor.ItemPadding * item.Level - GenericGroupEditor.ItemPadding * 2,
                        item.Bounds.Height);
                    item.DrawItem(g);
                }
            }
            Invalidate();
        }

        /// <summary>
        /// A right-aligned strip CommandsWidth wide and as tall as the row; a row at X 8 and width
        /// 200 with CommandsWidth 60 starts at X 148.
        /// </summary>
        private Rectangle GetControlBounds(GroupItem2 item) => new Rectangle(item.Bounds.X + item.Bounds.Width - item.CommandsWidth, item.Bounds.Y, item.CommandsWidth, item.Bounds.Height);

        /// <summary>
        /// Rows are separated by padding, so points in the gaps or in an indent return null.
        /// </summary>
        private GroupItem2 GetItemFromPoint(Point point) => HierarchyItems.FirstOrDefault(b => b.Bounds.Contains(point));

        #region UIA Provider
        /// <inheritdoc />
        protected override void WndProc(ref Message m)
        {
            // A WM_GETOBJECT request for the UI Automation root object is answered with a provider
            // from AccessibilityProviderHost, and every other message goes to the default handler.
            const int WM_GETOBJECT = 0x003D;
            const long UiaRootObjectId = -25;
            if (m.Msg == WM_GETOBJECT && (long)m.LParam == UiaRootObjectId)
            {
                const string className = "UIAutomationProviders.HierarchyViewProvider";
                m.Result = AccessibilityProviderHost.Instance.GetProviderResult(m.WParam, m.LParam, className, this);
                return;
            }
            base.WndProc(ref m);
        }
        #endregion

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
