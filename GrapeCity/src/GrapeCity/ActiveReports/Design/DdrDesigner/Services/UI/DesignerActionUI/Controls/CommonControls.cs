/*
 * Provides two styled heading labels for Smart Panel layouts and a toolbar that drives a
 * collection editor. The toolbar builds its buttons from the editor interfaces that the grid
 * implements: Remove always, Add for add-capable editors, and Up/Down for sortable ones. A button
 * click is forwarded to the matching editor operation. Button enabled states are then re-read from
 * the editor's Can* properties after every performed command, every ItemChanged event and every
 * re-enable of the toolbar itself.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Toolbox;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    /// <summary>
    /// Provides a styled label at TopLevelControl to use
    /// as heading for Smart Panel's child panels.
    /// </summary>
    internal sealed class ChildPanelHeadingLabel : LabelEx
    {
        public ChildPanelHeadingLabel(IServiceProvider serviceProvider)
            : base(serviceProvider, null)
        {
            var c = new ControlRendering(serviceProvider);
            BackColor = c.Colors.Highlight;
            ForeColor = c.Colors.HighlightText;
            TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            TextFormat = TextFormatFlags.TextBoxControl;
            // Builds a bold copy of the shared ControlInfo font at the same family and size, so
            // the heading matches the body text apart from its weight.
            Font = new System.Drawing.Font(ControlInfo.Font.FontFamily, ControlInfo.Font.Size, System.Drawing.FontStyle.Bold);
        }
    }

    /// <summary>
    /// Provides a styled label at TopLevelControl to use
    /// as heading for Smart Panel's control groups.
    /// </summary>
    internal sealed class ControlGroupHeadingLabel : LabelEx
    {
        public ControlGroupHeadingLabel(IServiceProvider serviceProvider)
            : base(serviceProvider, null)
        {
            var c = new ControlRendering(serviceProvider);
            ForeColor = c.Colors.ControlText;
            TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            Font = new System.Drawing.Font(ControlInfo.Font.FontFamily, ControlInfo.Font.Size, System.Drawing.FontStyle.Bold);
            BorderEdgeStyle = EdgeStyle.Default;
            // Only the bottom edge is drawn, which gives the group heading an underline that
            // separates it from the controls below it.
            BorderEdges = Edges.Bottom;
        }
    }

    /// <summary>
    /// A toolbar to handle a non-sortable collection via the host ControlDesigner.
    /// </summary>
    internal sealed class CollectionToolbar : Design.Controls.ToolbarEx
    {
        private readonly INonSortableCollectionEditor _grid;
        private Design.Controls.ToolbarButton _btnAdd;
        private Design.Controls.ToolbarButton _btnUp;
        private Design.Controls.ToolbarButton _btnDown;
        private Design.Controls.ToolbarButton _btnRemove;
        /// <summary>
        /// Design height in unscaled units; InitializeComponent converts it with ScaleToCurrentDpiY
        /// before assigning Height.
        /// </summary>
        private const int DefaultHeight = 26;
        private readonly string _titleText;

        /// <summary>
        /// Passes an empty title, so OnPaint skips drawing any caption text.
        /// </summary>
        public CollectionToolbar(INonSortableCollectionEditor grid, IServiceProvider serviceProvider)
            : this(grid, string.Empty, serviceProvider)
        {
        }

        public CollectionToolbar(INonSortableCollectionEditor grid, string titleText, IServiceProvider serviceProvider)
            : base(serviceProvider, null)
        {
            _titleText = titleText;
            _grid = grid;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            _grid.ItemChanged += OnItemChanged;
            if (_grid is ICollectionWithAddEditor)
            {
                _btnAdd = new Design.Controls.ToolbarButton(ServiceProvider);
                _btnAdd.Image = CommonSmartPanel.Add;
                _btnAdd.Text = CommonSmartPanel.AddButtonText;
                _btnAdd.Alignment = LeftRightAlignment.Right;
                _btnAdd.Control.AccessibleName = _grid is ISortableCollectionWithAddEditor ? CommonSmartPanel.ReportParameterAddBtnAccessibleName : CommonSmartPanel.AddButtonText;
            }

            _btnRemove = new Design.Controls.ToolbarButton(ServiceProvider);
            _btnRemove.Alignment = LeftRightAlignment.Right;
            _btnRemove.Image = CommonSmartPanel.Remove;
            _btnRemove.Text = CommonSmartPanel.RemoveButtonText;
            _btnRemove.CausesValidation = false;
            _btnRemove.ForceFocus = false;
            _btnRemove.Enabled = false;
            _btnRemove.Control.AccessibleName = _grid is ISortableCollectionWithAddEditor ? CommonSmartPanel.ReportParameterRemoveBtnAccessibleName : CommonSmartPanel.RemoveButtonText;

            if (_grid is ISortableCollectionEditor)
            {
                _btnUp = new Design.Controls.ToolbarButton(ServiceProvider);
                _btnUp.Alignment = LeftRightAlignment.Right;
                _btnUp.Text = CommonSmartPanel.UpButtonText;
                _btnUp.Image = CommonSmartPanel.Up;
                _btnUp.Control.AccessibleName = CommonSmartPanel.UpButtonText;

                _btnDown = new Design.Controls.ToolbarButton(ServiceProvider);
                _btnDown.Alignment = LeftRightAlignment.Right;
                _btnDown.Text = CommonSmartPanel.DownButtonText;
                _btnDown.Image = CommonSmartPanel.Down;
                _btnDown.Control.AccessibleName = CommonSmartPanel.DownButtonText;
            }

            var sx = new Design.Controls.ToolbarSeparator();
            sx.Alignment = LeftRightAlignment.Right;
            Items.Add(sx);
            if (_btnAdd != null)
            {
                Items.Add(_btnAdd);
            }
            Items.Add(_btnRemove);
            if (_btnUp != null && _btnDown != null)
            {
                var sx2 = new Design.Controls.ToolbarSeparator();
                sx2.Alignment = LeftRightAlignment.Right;
                Items.Add(sx2);
                Items.Add(_btnUp);
                Items.Add(_btnDown);
            }
            ItemCommand += OnToolbarItemCommand;
            UpdateButtonState();

            Height = new ControlRendering(ServiceProvider).ScaleToCurrentDpiY(DefaultHeight);
            this.EnabledChanged += OnEnabledChanged;
        }

        /// <summary>
        /// Disabling the toolbar forces every existing button off. Re-enabling first turns Add back
        /// on, then UpdateButtonState recomputes Remove, Up, Down and (for controllable editors)
        /// Add from the editor's current state.
        /// </summary>
        private void OnEnabledChanged(object sender, EventArgs e)
        {
            if (Enabled)
            {
                if (_btnAdd != null)
                {
                    _btnAdd.Enabled = true;
                }
                UpdateButtonState();
            }
            else
            {
                if (_btnAdd != null)
                {
                    _btnAdd.Enabled = false;
                }
                _btnRemove.Enabled = false;
                // Up and Down exist only for sortable editors, so this check keeps the two fields
                // from being touched when they were never created.
                if (_grid is ISortableCollectionEditor)
                {
                    _btnDown.Enabled = false;
                    _btnUp.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Each branch re-checks the editor's Can* flag before acting, because the click can come
        /// after the state changed. A blocked action or an unknown item returns without refreshing;
        /// a performed action falls through to UpdateButtonState.
        /// </summary>
        private void OnToolbarItemCommand(Design.Controls.ToolbarEx sender, ItemCommandArgs e)
        {
            if (e.Item == _btnRemove)
            {
                if (!_grid.CanDelete)
                {
                    return;
                }
                _grid.Delete();
            }
            else if (e.Item == _btnDown && _grid is ISortableCollectionEditor)
            {
                var sortableGrid = (ISortableCollectionEditor)_grid;
                if (!sortableGrid.CanMoveDown)
                {
                    return;
                }
                sortableGrid.MoveDown();
            }
            else if (e.Item == _btnUp && _grid is ISortableCollectionEditor)
            {
                var sortableGrid = (ISortableCollectionEditor)_grid;
                if (!sortableGrid.CanMoveUp)
                {
                    return;
                }
                sortableGrid.MoveUp();
            }
            else if (_btnAdd != null && e.Item == _btnAdd)
            {
                var grid = _grid as ICollectionWithAddEditor;
                if (grid != null)
                {
                    grid.AddItem();
                }
                else
                {
                    return;
                }
            }
            else
            {
                // Reached by items no branch claims, such as the separators, and by Up/Down if the
                // editor is not sortable.
                return;
            }
            UpdateButtonState();
        }

        private void OnItemChanged(object sender, EventArgs e)
        {
            UpdateButtonState();
        }

        /// <summary>
        /// Internal so owners can resync the buttons after changing the collection in ways that
        /// raise no ItemChanged event.
        /// </summary>
        internal void UpdateButtonState()
        {
            _btnRemove.Enabled = _grid.CanDelete;
            if (_grid is ISortableCollectionEditor)
            {
                var grid = (ISortableCollectionEditor)_grid;
                _btnDown.Enabled = grid.CanMoveDown;
                _btnUp.Enabled = grid.CanMoveUp;
            }
            var notSortableGrid = _grid as IControllableAddEditor;
            if (notSortableGrid != null)
            {
                _btnAdd.Enabled = notSortableGrid.CanAdd();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if(!string.IsNullOrEmpty(_titleText))
            {
                System.Drawing.Point location = this.ClientRectangle.Location;
                // Centers the caption vertically: with a client height of 26 and a font height of
                // 14, the text starts 6 pixels down.
                location.Y += (this.ClientSize.Height - this.Font.Height)/2;
                e.Graphics.DrawString(_titleText, this.Font, System.Drawing.SystemBrushes.ControlText, location);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_grid != null)
                {
                    // Unsubscribing stops the editor's event from holding a reference to this
                    // disposed toolbar and calling back into it.
                    _grid.ItemChanged -= OnItemChanged;
                }
            }
            base.Dispose(disposing);
        }
    }
}
