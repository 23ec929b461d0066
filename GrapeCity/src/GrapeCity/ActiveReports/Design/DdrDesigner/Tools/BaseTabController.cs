/*
 * Drives a Windows Forms tab control for the page report designer. On construction it attaches
 * handlers to the tab control, the undo service and the designer, and Dispose detaches them again.
 * It keeps an optional trailing tab that creates a new page when clicked, numbers the tab
 * captions, and lets the user reorder tabs by dragging. A drag starts once the left button leaves
 * a small box around the press point, and pages are reordered live while the pointer passes over
 * other tabs. The drop then hands the start and end indices to the derived class. Selection,
 * new-tab clicks, context menus, drops and undo reach derived controllers through virtual hooks,
 * while IsDragEnabled and the escape flag keep selection changes during a drag from reaching those
 * hooks.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// Provides tab control with predefined functionality like tab rearranging, IReportTab implementation and others,
    /// which is necessary for designing page reports.
    /// </summary>
    internal abstract class BaseTabController : IDisposable, ITabPagesService, IColorableControl
    {
        /// <summary>
        /// Set to null by Dispose; most members dereference it without a null check, so they cannot
        /// run after disposal.
        /// </summary>
        protected CustomTabControl _customTabControl;
        protected readonly Designer _designerControl;
        protected BehaviorService _behaviorService;
        private UndoService _undoService;
        #region Private Fields
        protected ReportDefinitionDesigner _reportDefinitionDesigner;
        #endregion Private Fields
        #region Constructor

        public BaseTabController(CustomTabControl customTabControl, BehaviorService behaviorService, UndoService undoService, ReportDefinitionDesigner reportDefinitionDesigner, Designer designerControl)
        {
            _customTabControl = customTabControl;
            _designerControl = designerControl;
            _behaviorService = behaviorService;
            _undoService = undoService;
            _reportDefinitionDesigner = reportDefinitionDesigner;
            // NewPageTabAccessible is an override evaluated here, before any derived constructor
            // body runs, so overrides may depend only on the fields assigned above. The tab is
            // added before handlers are attached, so ControlAddedHandler does not see it;
            // AddNewPageTab renames the tabs itself.
            if (NewPageTabAccessible)
            {
                AddNewPageTab();
            }
            SubscribeToEvents();
        }
        #endregion Constructor
        #region IColorable Members

        /// <summary>
        /// Contributes no colorable elements of its own; theming reaches the tab control through
        /// GetChildControls.
        /// </summary>
        public IEnumerable<ColorableElement> GetElements()
        {
            return Enumerable.Empty<ColorableElement>();
        }

        public IEnumerable<IColorableControl> GetChildControls()
        {
            return new[] { (IColorableControl)_customTabControl };
        }

        public Action<IColorableControl> ReApplyColors { get; set; }

        #endregion IColorable Members
        #region Private Methods

        /// <summary>
        /// Must attach exactly the set of handlers that UnSubscribeFromEvents detaches. A null undo
        /// service, designer or tab control just skips its own part.
        /// </summary>
        private void SubscribeToEvents()
        {
            if (_undoService != null)
            {
                _undoService.Undone += UndoService_Undone;
            }
            if (_designerControl != null)
            {
                _designerControl.PageReportDesignerAllowedActionsChanged += OnPageReportDesignerAllowedActionsChanged;
            }

            // The early return skips only the tab control handlers; the undo and designer handlers
            // above are already attached.
            if (_customTabControl == null) { return; }
            _customTabControl.ControlAdded += ControlAddedHandler;
            _customTabControl.SelectedIndexChanged += OnSelectedIndexChanged;
            _customTabControl.QueryContinueDrag += OnQueryContinueDrag;
            _customTabControl.DragEnter += OnDragEnter;
            _customTabControl.DragDrop += OnDragDrop;
            _customTabControl.DragOver += OnDragOver;
            _customTabControl.MouseClick += OnMouseClick;
            _customTabControl.MouseUp += OnMouseUp;
            _customTabControl.MouseDown += OnMouseDown;
            _customTabControl.MouseMove += OnMouseMove;
            _customTabControl.GiveFeedback += OnGiveFeedback;
            _customTabControl.KeyDown += OnKeyDown;
        }
        private void UnSubscribeFromEvents()
        {
            if (_undoService != null)
            {
                _undoService.Undone -= UndoService_Undone;
            }
            if (_designerControl != null)
            {
                _designerControl.PageReportDesignerAllowedActionsChanged -= OnPageReportDesignerAllowedActionsChanged;
            }
            if (_customTabControl == null) { return; }
            _customTabControl.ControlAdded -= ControlAddedHandler;
            _customTabControl.SelectedIndexChanged -= OnSelectedIndexChanged;
            _customTabControl.QueryContinueDrag -= OnQueryContinueDrag;
            _customTabControl.DragEnter -= OnDragEnter;
            _customTabControl.DragDrop -= OnDragDrop;
            _customTabControl.DragOver -= OnDragOver;
            _customTabControl.MouseClick -= OnMouseClick;
            _customTabControl.MouseUp -= OnMouseUp;
            _customTabControl.MouseDown -= OnMouseDown;
            _customTabControl.MouseMove -= OnMouseMove;
            _customTabControl.GiveFeedback -= OnGiveFeedback;
            _customTabControl.KeyDown -= OnKeyDown;
        }

        /// <summary>
        /// The flag makes repeated calls harmless. The tab is appended last, which IsNewPage,
        /// NewPageTabIndex and UpdateTabNames all rely on.
        /// </summary>
        private void AddNewPageTab()
        {
            if (!_newPageTabIsVisible)
            {
                _customTabControl.TabPages.Add(new TabPage());
                _newPageTabIsVisible = true;
                UpdateTabNames();
            }
        }

        /// <summary>
        /// Removes the last tab, where the new-page tab sits while the flag is set; nothing happens
        /// when it is already hidden.
        /// </summary>
        private void RemoveNewPageTab()
        {
            if (_newPageTabIsVisible)
            {
                _customTabControl.TabPages.RemoveAt(NewPageTabIndex);
                _newPageTabIsVisible = false;
            }
        }

        /// <summary>
        /// Identifies the new-page tab by position (the last page) rather than by a stored
        /// reference.
        /// </summary>
        private bool IsNewPage(TabPage page)
        {
            if (!_newPageTabIsVisible)
            {
                return false;
            }
            return _customTabControl.TabPages.Count > 0 && page == _customTabControl.TabPages[_customTabControl.TabPages.Count - 1];
        }

        /// <summary>
        /// Returns -1 when the new-page tab is hidden, otherwise the last index; e.g. three page
        /// tabs plus the new-page tab give 3.
        /// </summary>
        internal int NewPageTabIndex
        {
            get
            {
                if (!_newPageTabIsVisible)
                {
                    return -1;
                }
                return _customTabControl.TabCount - 1;
            }
        }

        /// <summary>
        /// Searches by reference; returns -1 when the page is not in the collection.
        /// </summary>
        private int FindIndex(TabPage page)
        {
            for (var i = 0; i < _customTabControl.TabPages.Count; i++)
            {
                if (_customTabControl.TabPages[i] == page)
                    return i;
            }

            return -1;
        }

        private TabPage GetTabPageByLocation(Point location)
        {
            var index = GetTabIndexByLocation(location);
            if (index >= 0 && index < _customTabControl.TabPages.Count)
            {
                return _customTabControl.TabPages[index];
            }
            return null;
        }

        /// <summary>
        /// Hit-tests each tab header rectangle. The point must be in tab control client
        /// coordinates, so drag handlers convert the screen position from DragEventArgs first,
        /// while mouse handlers pass e.X and e.Y directly.
        /// </summary>
        private int GetTabIndexByLocation(Point location)
        {
            for (int i = 0; i < _customTabControl.TabPages.Count; i++)
            {
                if (_customTabControl.GetTabRect(i).Contains(location)) return i;
            }
            return -1;
        }
        private void OnDragEnter(object sender, DragEventArgs e)
        {
            var mousePoint = _customTabControl.PointToClient(new Point(e.X, e.Y));
            var tabPage = GetTabPageByLocation(mousePoint);
            // Refuses the drop when entering over empty space, over the new-page tab, or while
            // rearranging is not allowed; otherwise e.Effect is left as the system set it.
            if (tabPage == null || !RearrangePagesAllowed || IsNewPage(tabPage))
            {
                e.Effect = DragDropEffects.None;
            }
        }
        private void OnPageReportDesignerAllowedActionsChanged(object sender, EventArgs e)
        {
            // Both calls are guarded by _newPageTabIsVisible, so the event may fire repeatedly
            // without adding or removing the tab twice.
            if (NewPageTabAccessible)
            {
                AddNewPageTab();
            }
            else
            {
                RemoveNewPageTab();
            }
        }
        protected void OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // Records the effect for OnQueryContinueDrag; a drag while the new-page tab is
            // selected counts as refused. Clearing the drag box stops OnMouseMove from starting
            // another drag until the next mouse down sets it again.
            CurrentEffect = SelectedTabIndex == NewPageTabIndex ? DragDropEffects.None : e.Effect;
            _dragBoxFromMouseDown = Rectangle.Empty;
        }
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Swallows left and right arrow keys, so the keyboard cannot move the selection
            // between tabs, including onto the new-page tab.
            if(e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
            {
                e.SuppressKeyPress = true;
            }
        }
        
        protected void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // Changes caused by live reordering during a drag, or by restoring the selection after
            // Escape, are not passed on; after a drag the hook gets the final index from
            // OnDragDrop. The finally block makes SelectedTabIndexChanged follow
            // SelectedTabIndexChanging even if the hook throws.
            if (IsDragEnabled || _escapePressed)
            {
                return;
            }
            SelectedTabIndexChanging?.Invoke(this, EventArgs.Empty);
            try
            {
                SelectedIndexChanged(_customTabControl.SelectedIndex);
            }
            finally
            {
                SelectedTabIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        protected void OnMouseUp(object sender, MouseEventArgs e)
        {
            // Ends the suppression set by Escape in OnQueryContinueDrag and discards any pending
            // drag start.
            _dragBoxFromMouseDown = Rectangle.Empty;
            _escapePressed = false;
        }
        protected void OnMouseDown(object sender, MouseEventArgs e)
        {
            var tabPage = GetTabPageByLocation(new Point(e.X, e.Y));
            if (tabPage != null && RearrangePagesAllowed && !IsNewPage(tabPage))
            {
                var dragSize = SystemInformation.DragSize;
                // Centres a box of SystemInformation.DragSize on the press point; e.g. with a 4x4
                // size and a press at (50, 10) it spans (48, 8) to (52, 12). OnMouseMove starts
                // the drag only once the pointer leaves it.
                _dragBoxFromMouseDown = new Rectangle(new Point(e.X - dragSize.Width / 2, e.Y - dragSize.Height / 2), dragSize);
            }
            else
            {
                _dragBoxFromMouseDown = Rectangle.Empty;
            }
            // Right click selects the tab at ActiveIndex ahead of the menu in OnMouseClick. When
            // that tab is already selected, setting SelectedIndex would raise no change, so the
            // hook is called directly to still run.
            if (e.Button == MouseButtons.Right)
            {
                var index = _customTabControl.ActiveIndex;
                if (index != NewPageTabIndex)
                {
                    if (_customTabControl.SelectedIndex == index)
                    {
                        SelectedIndexChanged(_customTabControl.SelectedIndex);
                    }
                    else
                    {
                        _customTabControl.SelectedIndex = index;
                    }
                }
            }
        }
        protected void OnMouseClick(object sender, MouseEventArgs e)
        {
            // Raised for every click, before any index checks.
            TabClicked?.Invoke(this, EventArgs.Empty);

            var index = _customTabControl.ActiveIndex;
            if (index < 0)
            {
                return;
            }

            // Only a left click on the new-page tab asks the derived class to create a page; other
            // buttons on it do nothing.
            if (NewPageTabIndex == index)
            {
                if (e.Button == MouseButtons.Left)
                {
                    AddNewTabPage();
                }

                return;
            }

            if (e.Button != MouseButtons.Right)
            {
                return;
            }

            // Selects and repaints the clicked tab before the menu opens; the menu position is
            // converted to screen coordinates.
            _customTabControl.SelectedIndex = index;
            _customTabControl.Update();
            ShowContextMenu(_customTabControl.PointToScreen(e.Location));
        }

        protected void OnMouseMove(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                // The box is empty unless the press landed on a draggable tab; OnGiveFeedback and
                // OnMouseUp clear it.
                if (_dragBoxFromMouseDown != Rectangle.Empty)
                {
                    if (!_dragBoxFromMouseDown.Contains(e.X, e.Y))
                    {
                        var tabPage = GetTabPageByLocation(new Point(e.X, e.Y));
                        if (tabPage != null && RearrangePagesAllowed && !IsNewPage(tabPage))
                        {
                            // ItemDragIndex keeps the start position for OnDragDrop and for
                            // restoring the selection on Escape, and IsDragEnabled suppresses
                            // selection hooks and renaming. DoDragDrop blocks until the drop or
                            // cancel, and the drag handlers below run meanwhile.
                            ItemDragIndex = FindIndex(tabPage);
                            IsDragEnabled = true;
                            // Proceed with the drag and drop, passing in the tab page.
                            _customTabControl.DoDragDrop(tabPage, DragDropEffects.All);
                        }
                    }
                }
            }
        }
        protected void OnDragOver(object sender, DragEventArgs e)
        {
            Point mousePoint = _customTabControl.PointToClient(new Point(e.X, e.Y));
            var tabPage = GetTabPageByLocation(mousePoint);
            if (tabPage != null)
            {
                if (RearrangePagesAllowed && !IsNewPage(tabPage))
                {
                    if (e.Data.GetDataPresent(typeof(TabPage)))
                    {
                        e.Effect = DragDropEffects.Move;

                        TabPage draggedTab = (TabPage)e.Data.GetData(typeof(TabPage));
                        if (_customTabControl.TabPages.Contains(draggedTab))
                        {
                            var draggedTabIndex = FindIndex(draggedTab);
                            var tabUnderMouseIndex = FindIndex(tabPage);
                            // The dragged page is taken out and reinserted at the index of the tab
                            // under the mouse, so it takes that tab's slot. E.g. pages A,B,C,D
                            // with A dragged over C: without A the list is B,C,D, and inserting at
                            // 2 gives B,C,A,D. Dragging D over B gives A,D,B,C.
                            if (draggedTabIndex != tabUnderMouseIndex)
                            {
                                var newTabList = new List<TabPage>(_customTabControl.TabPages.Count);
                                for (int i = 0; i < _customTabControl.TabPages.Count; i++)
                                {
                                    if (i != draggedTabIndex)
                                    {
                                        newTabList.Add(_customTabControl.TabPages[i]);
                                    }
                                }
                                newTabList.Insert(tabUnderMouseIndex, draggedTab);

                                // Rebuilds the collection and reselects the dragged tab. The
                                // selection event is ignored while IsDragEnabled is set, and
                                // UpdateTabNames returns early, so captions travel with their
                                // pages until the drop.
                                _customTabControl.TabPages.Clear();
                                _customTabControl.TabPages.AddRange(newTabList.ToArray());
                                _customTabControl.SelectedTab = draggedTab;
                            }
                        }
                    }
                    return;
                }
            }
            // Reached over empty space, over the new-page tab, or when rearranging is not allowed.
            e.Effect = DragDropEffects.None;
        }
        protected void OnDragDrop(object sender, DragEventArgs e)
        {
            if (IsDragEnabled)
            {
                IsDragEnabled = false;
            }
            var draggedTabPage = (TabPage)e.Data.GetData(typeof(TabPage));
            // The page already sits at its destination after OnDragOver, so its current index is
            // the drop index; e.g. a drag from 0 that ended at 2 calls DragDrop(0, 2) and then the
            // selection hook with 2. A drop back at the start index only refuses the effect.
            var index2 = FindIndex(draggedTabPage);
            if (ItemDragIndex != index2 && index2 >= 0 && index2 < _customTabControl.TabPages.Count)
            {
                DragDrop(ItemDragIndex, index2);
                SelectedIndexChanged(index2);
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }
        private void OnQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // Escape leaves drag mode, restores the captions, reselects the start index, and sets
            // _escapePressed. That flag makes OnSelectedIndexChanged ignore changes until the next
            // mouse up.
            if (e.EscapePressed)
            {
                IsDragEnabled = false;
                UpdateTabNames();
                _customTabControl.SelectedIndex = ItemDragIndex;
                _escapePressed = true;
            }
            else if (SelectedTabIndex == NewPageTabIndex)
            {
                // A drag is cancelled while the new-page tab is selected.
                e.Action = DragAction.Cancel;
            }
            else if (e.Action == DragAction.Drop)
            {
                IsDragEnabled = false;
                UpdateTabNames();
                // On a normal drop the captions are renumbered; if OnGiveFeedback recorded no
                // effect, the selection returns to the start index.
                if (CurrentEffect == DragDropEffects.None)
                {
                    _customTabControl.SelectedIndex = ItemDragIndex;
                }
            }
        }
        #endregion Private Methods

        #region Controller-specific methods that should be implemented in the derived class
        /// <summary>
        /// The hooks below do nothing here; derived controllers supply the behaviour for new pages,
        /// selection, context menus, drops and undo.
        /// </summary>
        protected virtual void AddNewTabPage()
        {
        }

        protected virtual void SelectedIndexChanged(int index, bool ensureVisible = true)
        {
        }

        protected virtual void ShowContextMenu(Point point)
        {
        }

        protected virtual void DragDrop(int dragIndex, int dropIndex)
        {
        }

        protected virtual void Undone(object sender, EventArgs e)
        {
        }

        #endregion Controller-specific methods that should be implemented in the derived class

        #region Events Handlers
        /// <summary>
        /// Forwards every undo service notification to the virtual Undone.
        /// </summary>
        private void UndoService_Undone(object sender, EventArgs e)
        {
            Undone(sender, e);
        }

        private void ControlAddedHandler(object sender, ControlEventArgs e) { UpdateTabNames(); }
        /// <summary>
        /// Numbers tabs from 1 with CommonResources.PageNameFormat, then relabels the last tab when
        /// the new-page tab is shown; e.g. two pages plus the new-page tab become page 1, page 2
        /// and the new-page caption. Skipped on an empty control and during a drag.
        /// </summary>
        protected virtual void UpdateTabNames()
        {
            if (_customTabControl.TabPages.Count == 0 || IsDragEnabled) return;
            for (var pageIndex = 0; pageIndex < _customTabControl.TabPages.Count; pageIndex++)
            {
                var tab = _customTabControl.TabPages[pageIndex];
                if (tab != null)
                {
                    tab.Text = string.Format(CommonResources.PageNameFormat, pageIndex + 1);
                }
            }
            if (_newPageTabIsVisible)
            {
                _customTabControl.TabPages[_customTabControl.TabPages.Count - 1].Text = CommonResources.NewPage;
            }
        }
        #endregion Events Handlers

        public void Dispose()
        {
            // Handlers are detached before the references are dropped; the handler methods need
            // the tab control. The readonly designer reference stays set.
            UnSubscribeFromEvents();
            _undoService = null;
            _customTabControl = null;
            _behaviorService = null;
            _reportDefinitionDesigner = null;
        }

        #region ITabPagesService implementation
        public void AddNewTab()
        {
            // Appends a blank zero-height page at the end of the collection; captions are not
            // updated here.
            _customTabControl.TabPages.Add(new TabPage { Height = 0 });
        }

        /// <summary>
        /// Set by AddNewPageTab and cleared by RemoveNewPageTab; it decides whether the last tab is
        /// treated as the new-page tab.
        /// </summary>
        protected bool _newPageTabIsVisible;

        /// <summary>
        /// Read on each mouse down, mouse move, drag enter and drag over, so a change applies to
        /// the next gesture.
        /// </summary>
        protected abstract bool RearrangePagesAllowed { get; }

        /// <summary>
        /// Read in the constructor and whenever the designer's allowed actions change.
        /// </summary>
        protected abstract bool NewPageTabAccessible { get; }

        /// <summary>
        /// True from the start of a drag until the drop or Escape in OnQueryContinueDrag or
        /// OnDragDrop.
        /// </summary>
        protected bool IsDragEnabled { get; set; }

        private int ItemDragIndex { get; set; }

        private DragDropEffects CurrentEffect { get; set; }




        /// <summary>
        /// Rectangle.Empty means no drag may start from the current press.
        /// </summary>
        Rectangle _dragBoxFromMouseDown;
        bool _escapePressed;

        public int SelectedTabIndex
        {
            get { return _customTabControl.SelectedIndex; }
        }

        public void SelectTab(int index)
        {
            // The upper bound excludes the new-page tab: Math.Min(NewPageTabIndex, 0) is -1 when
            // it is hidden and 0 when shown. E.g. four tabs with the new-page tab shown give a
            // bound of 3, so only 0 to 2 are selectable; three tabs without it give 3.
            if (index >= 0 && index < _customTabControl.TabPages.Count - 1 - Math.Min(NewPageTabIndex, 0))
            {
                _customTabControl.SelectedIndex = index;
            }
        }

        public event EventHandler SelectedTabIndexChanging;

        public event EventHandler SelectedTabIndexChanged;

        public event EventHandler TabClicked;

        public void Update()
        {
            UpdateTabNames();
        }

        public void RemoveTab(int pageIndex)
        {
            // Removes by position from Controls with no bounds check, then renumbers the remaining
            // tabs.
            _customTabControl.Controls.RemoveAt(pageIndex);
            UpdateTabNames();
        }
        #endregion ITabPagesService implementation
    }
}
