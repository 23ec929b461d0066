/*
 * Renders one entry in a hierarchy view of a tablix's row or column groups and attaches
 * group-editing commands to it. Setting Bounds places a strip of square command buttons (add,
 * delete) against the item's right edge. Mouse tracking through UpdateCommandsStates picks hover
 * or pressed brushes for those buttons, and DrawItem paints the background, the designer's label
 * and, for the active item only, the buttons. The add button and the item's context menu share one
 * set of group and total menu items. CheckOperations enables those items from TablixOperations,
 * and each click runs an add or remove through the view model's PerformTablixOperation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Operations;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class HierarchyItem
    {
        private Rectangle _bounds;
        private ToolStripMenuItem _deleteToolStrip;
        private ToolStripMenuItem _groupItem;
        private ToolStripMenuItem _groupParentItem;
        private ToolStripMenuItem _groupChildItem;
        private ToolStripMenuItem _groupBeforeItem;
        private ToolStripMenuItem _groupAfterItem;
        private ToolStripMenuItem _totalItem;
        private ToolStripMenuItem _totalBeforeItem;
        private ToolStripMenuItem _totalAfterItem;

        static HierarchyItem()
        {
            // Runs once before any instance is created, so GroupEditorResources strings and images
            // are available to CreateMenu and CreateCommands in the constructor.
            GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(GroupEditorResources));
        }

        internal int Level
        {
            get;
            set;
        }

        internal Rectangle Bounds
        {
            get => _bounds;
            // Setting Bounds is what positions the command buttons; assigning _bounds directly
            // would leave them at stale positions.
            set
            {
                _bounds = value;
                SetCommandsBounds();
            }
        }
        /// <summary>
        /// Must be set before DrawItem, UpdateCommandsStates or the color helpers run, since they
        /// read Designer.IsDynamic, and before a menu error is reported, since the handlers use
        /// Designer.Site.
        /// </summary>
        internal TxMemberDesigner Designer
        {
            get;
            set;
        }

        private HierarchyView HierarchyView
        {
            get;
            set;
        }

        private TxViewModel TablixViewModel => HierarchyView.Editor.ViewModel;

        private bool IsRowGroups => HierarchyView.IsRowGroups;

        public ContextMenuStrip ItemContextMenuStrip
        {
            get;
            private set;
        }

        private ContextMenuStrip AddContextMenuStrip
        {
            get;
            set;
        }

        private List<HierarchyCommand> HierarchyCommands
        {
            get;
            set;
        }

        private HierarchyCommand ActiveCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Each command is a square as tall as the item, so the width is count times height: two
        /// commands at height 20 give 40 pixels.
        /// </summary>
        internal int CommandsWidth => HierarchyCommands.Count * _bounds.Height;

        /// <summary>
        /// Both sides are cast to object so the comparison is by reference even if an equality
        /// operator is defined on the compared types.
        /// </summary>
        private bool IsSelected => (object)this == (object)HierarchyView.Editor.SelectedItem;
        private bool IsActived => (object)this == (object)HierarchyView.ActiveItem;

        /// <summary>
        /// Dynamic and static designers get separate palettes, each with a selected and an
        /// unselected variant.
        /// </summary>
        private Color BackColor()
        {
            if (Designer.IsDynamic)
            {
                return IsSelected ? HierarchyView.DynamicItemSelectedBackColor : HierarchyView.DynamicItemBackColor;
            }
            return IsSelected ? HierarchyView.StaticItemSelectedBackColor : HierarchyView.StaticItemBackColor;
        }

        /// <summary>
        /// Used as the hover color for a command button, and for the pressed button once the
        /// pointer has moved off it.
        /// </summary>
        private Color BackSubColor()
        {
            return IsSelected ? HierarchyView.SelectedItemButtonHoverColor : HierarchyView.ButtonHoverColor;
        }

        /// <summary>
        /// Used only for the pressed button while the pointer is still over it.
        /// </summary>
        private Color BackSupColor()
        {
            return IsSelected ? HierarchyView.SelectedItemButtonPressedColor : HierarchyView.ButtonPressedColor;
        }

        private Color TextColor()
        {
            if (Designer.IsDynamic)
            {
                return IsSelected ? HierarchyView.DynamicItemSelectedForeColor : HierarchyView.DynamicItemForeColor;
            }
            return IsSelected ? HierarchyView.StaticItemSelectedForeColor : HierarchyView.StaticItemForeColor;
        }

        internal HierarchyItem(HierarchyView hierarchyView)
        {
            if (hierarchyView == null)
            {
                throw new ArgumentNullException(nameof(hierarchyView));
            }
            // HierarchyView must be assigned before CreateMenu, because CreateMenu reads
            // IsRowGroups through it to choose row or column labels. HierarchyCommands is created
            // after the menus, so Bounds can only lay out commands once construction is done.
            this.HierarchyView = hierarchyView;
            this.CreateMenu();
            this.HierarchyCommands = this.CreateCommands();
        }

        private void SetCommandsBounds()
        {
            // Buttons run left to right, ending at the item's right edge. With X=0, Width=200 and
            // Height=20, left starts at 160: add covers 160..180 and delete covers 180..200.
            int left = ((_bounds.X + _bounds.Width) - CommandsWidth);
            foreach (var ha in HierarchyCommands)
            {
                ha.Bounds = new Rectangle(left, this.Bounds.Y, _bounds.Height, _bounds.Height);
                left += _bounds.Height;
            }
        }

        /// <summary>
        /// Recomputes every command's brush from the pointer position and returns the command under
        /// the pointer, or null when the pointer is not over any button.
        /// </summary>
        internal HierarchyCommand UpdateCommandsStates(Point p)
        {
            this.ActiveCommand = this.GetCommandFromPoint(p);
            foreach (var ha in this.HierarchyCommands)
            {
                // With no button held down, the hovered button gets the hover color and the others
                // get the item background.
                if (this.HierarchyView.PressingCommand == null)
                {
                    ha.SolidBrush = ReferenceEquals(ha, this.ActiveCommand) ? new SolidBrush(BackSubColor()) : new SolidBrush(BackColor());
                }
                else if (ReferenceEquals(ha, this.HierarchyView.PressingCommand))
                {
                    ha.SolidBrush = ReferenceEquals(ha, this.ActiveCommand) ? new SolidBrush(BackSupColor()) : new SolidBrush(BackSubColor());
                }
                else
                {
                    // While another button is held, buttons other than the held one are drawn as
                    // plain background even if hovered.
                    ha.SolidBrush = new SolidBrush(BackColor());
                }
            }
            return this.ActiveCommand;
        }

        /// <summary>
        /// Fills the whole item, then draws the label; command buttons appear only on the view's
        /// active item.
        /// </summary>
        internal void DrawItem(Graphics graphics)
        {
            using (var backgroundBrush = new SolidBrush(BackColor()))
            using (var foregroundBrush = new SolidBrush(TextColor()))
            using (var stringFormat = (StringFormat)StringFormat.GenericTypographic.Clone())
            {
                graphics.FillRectangle(backgroundBrush, _bounds);

                stringFormat.Alignment = StringAlignment.Near;
                stringFormat.LineAlignment = StringAlignment.Center;

                // Keeps the full item size but shifts the text 5 pixels right and 1 pixel up, so
                // it is vertically centered, with a small left margin.
                var bounds = new Rectangle(new Point(_bounds.Left + 5, _bounds.Top - 1), _bounds.Size);
                graphics.DrawString(Designer.Label, HierarchyView.Font, foregroundBrush, bounds, stringFormat);
            }

            if (IsActived)
            {
                foreach (var command in HierarchyCommands)
                {
                    command.DrawCommand(graphics);
                }
            }
        }

        /// <summary>
        /// The order here sets the on-screen order of the buttons and therefore their positions in
        /// SetCommandsBounds: add first, then delete.
        /// </summary>
        private List<HierarchyCommand> CreateCommands()
        {
            return new List<HierarchyCommand>
                {
                    new HierarchyCommand(GroupEditorResources.AddGroupLight, Add, GroupEditorResources.AddCommandToolTip),
                    new HierarchyCommand(GroupEditorResources.DeleteGroupLight, Delete, GroupEditorResources.DeleteCommandToolTip),
                };
        }

        /// <summary>
        /// Opens the add menu just below the add button, whose bounds GetCommandFromPoint stored in
        /// ActiveCommand before the click.
        /// </summary>
        private void Add()
        {
            var location = new Point(ActiveCommand.Bounds.X, ActiveCommand.Bounds.Y + _bounds.Height);
            // Flagged before the menu opens; the AddContextMenuStrip.Closed handler clears it
            // again and replays a mouse-leave on the view.
            HierarchyView.IsShownContextMenu = true;
            // Menu item enabled states are refreshed against the current tablix context before the
            // menu is shown.
            CheckOperations();
            // _groupItem and _totalItem are shared with ItemContextMenuStrip. In WinForms an item
            // belongs to one ToolStrip at a time, so they are cleared and re-added on each show to
            // move them into this menu.
            AddContextMenuStrip.Items.Clear();
            AddContextMenuStrip.Items.Add(_groupItem);
            AddContextMenuStrip.Items.Add(_totalItem);
            AddContextMenuStrip.Show(HierarchyView, location);
        }

        /// <summary>
        /// Removes the current row or column group, depending on which hierarchy this view shows,
        /// and then selects the view model's designer component.
        /// </summary>
        private void Delete()
        {
            var viewModel = TablixViewModel;
            if (IsRowGroups)
            {
                viewModel.PerformTablixOperation(() =>
                {
                    TablixOperations.RemoveRowGroup(viewModel.CreateContext());
                }, false);
            }
            else
            {
                viewModel.PerformTablixOperation(() =>
                {
                    TablixOperations.RemoveColumnGroup(viewModel.CreateContext());
                }, false);
            }
            // Selection is reset to the tablix itself, so nothing stays selected that may have
            // been removed with the group. The step is skipped when the selection service or the
            // designer is unavailable.
            var selSvc = HierarchyView.Editor.ReportDesigner.DesignerHost.GetService<ISelectionService>();
            if (selSvc != null && viewModel.Designer != null)
            {
                selSvc.SetSelectedComponents(new[] {viewModel.Designer.Component});
            }
        }

        /// <summary>
        /// Returns the first command whose bounds contain the point, or null. The commands are laid
        /// out side by side without overlap, so at most one can match.
        /// </summary>
        internal HierarchyCommand GetCommandFromPoint(Point point)
        {
            return HierarchyCommands.FirstOrDefault(ha => ha.Bounds.Contains(point));
        }

        private void CreateMenu()
        {
            // Both menus use the themed renderer. The item menu is public so the view can show it,
            // while the add menu is opened only from Add.
            ItemContextMenuStrip = new ContextMenuStrip { Renderer = ColorableToolStrip.Instance };
            AddContextMenuStrip = new ContextMenuStrip { Renderer = ColorableToolStrip.Instance };
            AddContextMenuStrip.Closed += (a, b) =>
            {
                HierarchyView.IsShownContextMenu = false;
                HierarchyView.OnMouseLeave();
            };
            _groupItem = CreateItem(
                GroupEditorResources.AddGroupMenuItem,
                GroupEditorResources.Group);
            _totalItem = CreateItem(
                GroupEditorResources.AddTotalMenuItem,
                GroupEditorResources.Total);
            // Parent and child entries share wording for both orientations. Before and after
            // entries and total entries use row-specific resources for row groups and left/right
            // or column resources otherwise.
            if (IsRowGroups)
            {
                _groupParentItem = CreateItem(
                GroupEditorResources.AddGroupParent,
                GroupEditorResources.GroupRowParent);
                _groupChildItem = CreateItem(
                    GroupEditorResources.AddGroupChild,
                    GroupEditorResources.GroupRowChild);
                _groupBeforeItem = CreateItem(
                    GroupEditorResources.AddGroupBefore,
                    GroupEditorResources.GroupRowBefore);
                _groupAfterItem = CreateItem(
                    GroupEditorResources.AddGroupAfter,
                    GroupEditorResources.GroupRowAfter);
                _totalBeforeItem = CreateItem(
                    GroupEditorResources.AddTotalBefore,
                    GroupEditorResources.TotalRowBefore);
                _totalAfterItem = CreateItem(
                    GroupEditorResources.AddTotalAfter,
                    GroupEditorResources.TotalRowAfter);
            }
            else
            {
                _groupParentItem = CreateItem(
                    GroupEditorResources.AddGroupParent,
                    GroupEditorResources.GroupParent);
                _groupChildItem = CreateItem(
                    GroupEditorResources.AddGroupChild,
                    GroupEditorResources.GroupChild);
                _groupBeforeItem = CreateItem(
                    GroupEditorResources.AddGroupLeft,
                    GroupEditorResources.GroupBefore);
                _groupAfterItem = CreateItem(
                    GroupEditorResources.AddGroupRight,
                    GroupEditorResources.GroupAfter);
                _totalBeforeItem = CreateItem(
                    GroupEditorResources.AddTotalBefore,
                    GroupEditorResources.TotalBefore);
                _totalAfterItem = CreateItem(
                    GroupEditorResources.AddTotalAfter,
                    GroupEditorResources.TotalAfter);
            }
            // Click handlers are attached once here for either orientation. Each handler checks
            // IsRowGroups again when it runs to pick the row or column operation.
            _groupParentItem.Click += GroupParentItemOnClick;
            _groupChildItem.Click += GroupChildItemOnClick;
            _groupBeforeItem.Click += GroupBeforeItemOnClick;
            _groupAfterItem.Click += GroupAfterItemOnClick;
            _groupItem.DropDownItems.Add(_groupParentItem);
            _groupItem.DropDownItems.Add(_groupChildItem);
            _groupItem.DropDownItems.Add(_groupBeforeItem);
            _groupItem.DropDownItems.Add(_groupAfterItem);
            _totalBeforeItem.Click += TotalBeforeItemOnClick;
            _totalAfterItem.Click += TotalAfterItemOnClick;
            _totalItem.DropDownItems.Add(_totalBeforeItem);
            _totalItem.DropDownItems.Add(_totalAfterItem);
            // The delete menu entry reuses the delete button's tooltip text as its caption and
            // calls the same Delete method as the button.
            _deleteToolStrip = CreateItem(
                GroupEditorResources.DeleteCommandToolTip,
                Images.CmdDelete);
            _deleteToolStrip.Click += (a, b) =>
            {
                Delete();
            };
        }

        /// <summary>
        /// Rebuilds the item menu from the shared items each time, taking them back from the add
        /// menu if they were last shown there. Enabled states are those left by the last
        /// CheckOperations call; this method does not refresh them.
        /// </summary>
        internal void ShowContextMenu(Control control, Point p)
        {
            ItemContextMenuStrip.Items.Clear();
            ItemContextMenuStrip.Items.Add(_groupItem);
            ItemContextMenuStrip.Items.Add(_totalItem);
            ItemContextMenuStrip.Items.Add(new ToolStripSeparator());
            ItemContextMenuStrip.Items.Add(_deleteToolStrip);
            ItemContextMenuStrip.Show(control, p);
        }

        /// <summary>
        /// One context is created and used for every check, so all entries reflect the same tablix
        /// state.
        /// </summary>
        internal void CheckOperations()
        {
            var context = TablixViewModel.CreateContext();
            if (IsRowGroups)
            {
                _groupParentItem.Enabled = TablixOperations.CanAddRowGroup(
                    context,
                    TablixAddOperation.ParentGroup);
                _groupChildItem.Enabled = TablixOperations.CanAddRowGroup(
                    context,
                    TablixAddOperation.ChildGroup);
                _groupBeforeItem.Enabled = TablixOperations.CanAddRowGroup(
                    context,
                    TablixAddOperation.AdjacentGroupBefore);
                _groupAfterItem.Enabled = TablixOperations.CanAddRowGroup(
                    context,
                    TablixAddOperation.AdjacentGroupAfter);
            }
            else
            {
                _groupParentItem.Enabled = TablixOperations.CanAddColumnGroup(
                    context,
                    TablixAddOperation.ParentGroup);
                _groupChildItem.Enabled = TablixOperations.CanAddColumnGroup(
                    context,
                    TablixAddOperation.ChildGroup);
                _groupBeforeItem.Enabled = TablixOperations.CanAddColumnGroup(
                    context,
                    TablixAddOperation.AdjacentGroupBefore);
                _groupAfterItem.Enabled = TablixOperations.CanAddColumnGroup(
                    context,
                    TablixAddOperation.AdjacentGroupAfter);
            }
            // A submenu header is enabled when at least one of its entries is; with all four group
            // operations disallowed, the Group entry is greyed out as a whole.
            _groupItem.Enabled = _groupParentItem.Enabled || _groupChildItem.Enabled || _groupBeforeItem.Enabled || _groupAfterItem.Enabled;
            // Before and after totals share a single check, so they are always enabled or disabled
            // together.
            _totalBeforeItem.Enabled = _totalAfterItem.Enabled = TablixOperations.CanAddTotal(context);
            _totalItem.Enabled = _totalBeforeItem.Enabled || _totalAfterItem.Enabled;
        }

        /// <summary>
        /// Adds a total before the current group. The context is created inside the lambda, so it
        /// reflects the state at the moment the operation runs.
        /// </summary>
        private void TotalBeforeItemOnClick(object sender, EventArgs e)
        {
            try
            {
                TablixViewModel.PerformTablixOperation(() =>
                {
                    TablixOperations.AddTotal(TablixViewModel.CreateContext(), TablixAddOperation.Before);
                }, false);
            }
            catch (Exception ex)
            {
                // Failures are reported through the designer host's IUIService when the site
                // provides one; otherwise the exception is dropped and the menu simply closes.
                if ((Designer.Site.GetService(typeof(IUIService)) is IUIService host))
                {
                    host.ShowError(ex);
                }
            }
        }

        private void TotalAfterItemOnClick(object sender, EventArgs e)
        {
            try
            {
                TablixViewModel.PerformTablixOperation(() =>
                {
                    TablixOperations.AddTotal(TablixViewModel.CreateContext(), TablixAddOperation.After);
                }, false);
            }
            catch (Exception ex)
            {
                if ((Designer.Site.GetService(typeof(IUIService)) is IUIService host))
                {
                    host.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// Wraps the current row or column group in a new parent group. The same try/report pattern
        /// as the total handlers applies.
        /// </summary>
        private void GroupParentItemOnClick(object sender, EventArgs e)
        {
            try
            {
                if (IsRowGroups)
                {
                    TablixViewModel.PerformTablixOperation(() =>
                    {
                        TablixOperations.AddRowGroup(TablixViewModel.CreateContext(), TablixAddOperation.ParentGroup);
                    }, false);
                }
                else
                {
                    TablixViewModel.PerformTablixOperation(() =>
                    {
                        TablixOperations.AddColumnGroup(TablixViewModel.CreateContext(), TablixAddOperation.ParentGroup);
                    }, false);
                }
            }
            catch (Exception ex)
            {
                if ((Designer.Site.GetService(typeof(IUIService)) is IUIService host))
                {
                    host.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// Adds a new group nested under the current one.
        /// </summary>
        private void GroupChildItemOnClick(object sender, EventArgs e)
        {
            try
            {
                if (IsRowGroups)
                {
                    TablixViewModel.PerformTablixOperation(() =>
                    {
                        TablixOperations.AddRowGroup(TablixViewModel.CreateContext(), TablixAddOperation.ChildGroup);
                    }, false);
                }
                else
                {
                    TablixViewModel.PerformTablixOperation(() =>
                    {
                        TablixOperations.AddColumnGroup(TablixViewModel.CreateContext(), TablixAddOperation.ChildGroup);
                    }, false);
                }
            }
            catch (Exception ex)
            {
                if ((Designer.Site.GetService(typeof(IUIService)) is IUIService host))
                {
                    host.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// Adds a sibling group ahead of the current one, above it for rows or to the left for
        /// columns, matching the menu labels.
        /// </summary>
        private void GroupBeforeItemOnClick(object sender, EventArgs e)
        {
            try
            {
                if (IsRowGroups)
                {
                    TablixViewModel.PerformTablixOperation(() =>
                    {
                        TablixOperations.AddRowGroup(TablixViewModel.CreateContext(), TablixAddOperation.AdjacentGroupBefore);
                    }, false);
                }
                else
                {
                    TablixViewModel.PerformTablixOperation(() =>
                    {
                        TablixOperations.AddColumnGroup(TablixViewModel.CreateContext(), TablixAddOperation.AdjacentGroupBefore);
                    }, false);
                }
            }
            catch (Exception ex)
            {
                if ((Designer.Site.GetService(typeof(IUIService)) is IUIService host))
                {
                    host.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// Adds a sibling group after the current one, below it for rows or to the right for
        /// columns.
        /// </summary>
        private void GroupAfterItemOnClick(object sender, EventArgs e)
        {
            try
            {
                if (IsRowGroups)
                {
                    TablixViewModel.PerformTablixOperation(() =>
                    {
                        TablixOperations.AddRowGroup(TablixViewModel.CreateContext(), TablixAddOperation.AdjacentGroupAfter);
                    }, false);
                }
                else
                {
                    TablixViewModel.PerformTablixOperation(() =>
                    {
                        TablixOperations.AddColumnGroup(TablixViewModel.CreateContext(), TablixAddOperation.AdjacentGroupAfter);
                    }, false);
                }
            }
            catch (Exception ex)
            {
                if ((Designer.Site.GetService(typeof(IUIService)) is IUIService host))
                {
                    host.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// Lime pixels in the menu image are drawn as transparent.
        /// </summary>
        private static ToolStripMenuItem CreateItem(string text, Bitmap image)
        {
            return new ToolStripMenuItem(text, image) { ImageTransparentColor = Color.Lime };
        }
    }
}
