/*
 * Shows a chart's category groupings in a list box, with a collection toolbar above it and a child
 * smart panel below it that edits the selected grouping. The groupings come from the designer's
 * CategoryGroupings shadow property and are the list's data source. Add, delete and move change
 * that collection and then reselect the affected row. These operations run between BeginUpdate and
 * EndUpdate, so the selected-grouping notification is held back and fires once when the outermost
 * EndUpdate runs. Layout puts the child panel under the list group and caches the resulting size
 * until the next layout pass.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    /// <summary>
    /// Also serves as the collection toolbar's editor through ISortableCollectionWithAddEditor. The
    /// toolbar calls the Can* properties and the AddItem, Delete, MoveUp and MoveDown methods
    /// below.
    /// </summary>
    internal class ChartCategoryGroupingListPage : ChartGroupingPageBase, ILayoutElement, ISortableCollectionWithAddEditor
    {
        private CollectionToolbar _collectionToolbar;
        private ListBoxEx _listGroupings;
        private AssociatedControlGroup _controlGroup;
        /// <summary>
        /// Holds the wizard group built for the selected grouping. It stays disabled while the
        /// collection is empty.
        /// </summary>
        private SmartPanelControl _childPanel;
        /// <summary>
        /// Size.Empty means the layout must be recomputed on the next DoLayout call.
        /// </summary>
        private Size _cachedSize = Size.Empty;
        /// <summary>
        /// Keeps DoLayout from running while InitializeComponent is still creating and adding the
        /// child controls.
        /// </summary>
        private bool _isInitialized;
        private DesignCategoryGroupings? _groupings;

        public ChartCategoryGroupingListPage(ChartDesigner designer)
            : base(designer, nameof(GrapeCity.ActiveReports.Design.Resources.ChartGroupingSmartPanel.CategoryGroups_Panel))
        {
            _supressSelectedGroupingChanged = 0;
            _isSelectedGroupingChangePending = false;
            // The list box does not exist yet, so the BindListBox call inside SetInitialValues
            // returns early. The explicit BindListBox after InitializeComponent is the one that
            // binds the data.
            SetInitialValues();
            InitializeComponent();
            BindListBox();
        }

        private void InitializeComponent()
        {
            _isInitialized = false;

            _listGroupings = new ListBoxEx(ServiceProvider, null);
            _collectionToolbar = new CollectionToolbar(this, ServiceProvider);
            _childPanel = new SmartPanelControl(ServiceProvider);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();

                _listGroupings.BorderStyle = System.Windows.Forms.BorderStyle.None;
                _listGroupings.IntegralHeight = false;
                _listGroupings.TabIndex = 0;
                _listGroupings.SelectedIndexChanged += OnSelectedIndexChanged;

                _controlGroup = new AssociatedControlGroup(_collectionToolbar, _listGroupings, ServiceProvider);
                _controlGroup.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                _childPanel.WizardGroup = ChartSmartPanelBuilder.BuildCategoryGroupingChildSmartPanel(this, ChartDesigner);
                _childPanel.Style = Services.UI.DesignerActionUI.SmartPanelStyle.DocumentView;
                _childPanel.Enabled = false;

                Controls.Add(_controlGroup);
                Controls.Add(_childPanel);
            }
            _isInitialized = true;
        }

        /// <summary>
        /// Disposes the wizard group that InitializeComponent built for the child panel, then lets
        /// the base dispose the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_childPanel.WizardGroup != null)
            {
                _childPanel.WizardGroup.Dispose();
            }
            base.Dispose(disposing);
        }

        private void OnSelectedIndexChanged(object? sender, EventArgs e)
        {
            OnSelectedGroupingChanged();
        }

        /// <summary>
        /// Reloads the groupings from the designer's shadow property and rebinds the list. Delete
        /// calls it again so the list reflects the collection after a removal. If the property is
        /// not a DesignCategoryGroupings, the previous collection is kept.
        /// </summary>
        public void SetInitialValues()
        {
            if (ChartDesigner.ShadowProperties["CategoryGroupings"].GetValue(ChartDesigner) is DesignCategoryGroupings categoryGroupings)
                _groupings = categoryGroupings;

            BindListBox();
        }

        /// <summary>
        /// Writes to the chart model at the list box's selected index, so a grouping must be
        /// selected when this is called.
        /// </summary>
        public void UpdateChart(Grouping newGrouping)
        {
            Chart.CategoryGroupings[_listGroupings.SelectedIndex].DynamicCategories.Grouping = newGrouping;
        }

        /// <summary>
        /// A single match is allowed, because the grouping being named is normally already in the
        /// collection. For example, with names A, B, A and grpName "A", the count reaches 2 at the
        /// third item and the method returns false.
        /// </summary>
        public bool CheckForUniqueGroupingName(string grpName)
        {
            var count = 0;

            foreach (DesignCategoryGrouping categoryGroup in _groupings!)
            {
                if (categoryGroup.Name == grpName)
                    count++;

                if (count > 1)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Raises a change notification for the current grouping so the bound list box shows its
        /// new name.
        /// </summary>
        public void RefreshGroupingName()
        {
            _groupings!.NotifyListItemChanged(CategoryGrouping);
        }

        /// <summary>
        /// Index -1 with a non-empty collection falls back to the first grouping. An index past the
        /// end returns null. For example, with 3 groupings, index -1 gives item 0 and index 3 gives
        /// null.
        /// </summary>
        public DesignCategoryGrouping? CategoryGrouping
        {
            get
            {
                var index = _listGroupings.SelectedIndex;

                if (CategoryGroupings == null || CategoryGroupings.Count == 0 || index >= CategoryGroupings.Count)
                    return null;

                if (index == -1 && CategoryGroupings.Count > 0)
                    return CategoryGroupings[0];

                return CategoryGroupings[index];
            }
        }

        public override void ValidatePage(System.ComponentModel.CancelEventArgs e)
        {
            if (_childPanel.WizardGroup != null)
            {
                _childPanel.Validate(e);
            }
        }

        /// <summary>
        /// Nesting depth of BeginUpdate calls. While it is above zero, selection notifications are
        /// only recorded in the pending flag below.
        /// </summary>
        private int _supressSelectedGroupingChanged;
        private bool _isSelectedGroupingChangePending;

        private void BeginUpdate()
        {
            _supressSelectedGroupingChanged++;
        }

        /// <summary>
        /// Only the outermost EndUpdate, where the depth returns to 0, replays a recorded
        /// notification, so nested updates produce one notification.
        /// </summary>
        private void EndUpdate()
        {
            _supressSelectedGroupingChanged--;

            if (_supressSelectedGroupingChanged == 0)
            {
                if (_isSelectedGroupingChangePending)
                {
                    OnSelectedGroupingChanged();
                }
            }
        }

        protected override void OnSelectedGroupingChanged()
        {
            // The child panel's enabled state is updated even while notifications are held back,
            // so it matches the collection right away.
            SetChildPanelEnabledState();
            if (_supressSelectedGroupingChanged > 0)
            {
                _isSelectedGroupingChangePending = true;
                return;
            }

            // ItemChanged is raised before the base notification, and the pending flag is cleared
            // only after both have run.
            OnItemChanged();
            base.OnSelectedGroupingChanged();
            _isSelectedGroupingChangePending = false;
        }

        private void BindListBox()
        {
            if (_listGroupings == null)
                return;

            // Clearing the data source first lets DisplayMember and ValueMember be set before the
            // new collection is bound.
            _listGroupings.DataSource = null;
            _listGroupings.DisplayMember = "Name";
            _listGroupings.ValueMember = "Name";

            _listGroupings.DataSource = CategoryGroupings;
            // A handler is added on every call.
            _listGroupings.BindingContextChanged += _listGroupings_BindingContextChanged;
            SetChildPanelEnabledState();
        }

        /// <summary>
        /// Selects the first row once the list has a binding context and items, so the child panel
        /// starts on a grouping.
        /// </summary>
        private void _listGroupings_BindingContextChanged(object? sender, EventArgs e)
        {
            if (_listGroupings != null && _listGroupings.Items != null && _listGroupings.Items.Count > 0)
                _listGroupings.SelectedIndex = 0;
        }

        private void SetChildPanelEnabledState()
        {
            _childPanel.Enabled = CategoryGroupings.Count > 0;
        }

        public bool CanDelete => _listGroupings.SelectedIndex >= 0;

        public ICollection GetEntries()
        {
            return CategoryGroupings!;
        }

        public event EventHandler? ItemChanged;

        private void OnItemChanged()
        {
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool CanMoveDown => _listGroupings.SelectedIndex < _listGroupings.Items.Count - 1;

        /// <summary>
        /// The toolbar may call this directly, so the CanMoveUp guard protects the first row.
        /// </summary>
        public void MoveUp()
        {
            if (!CanMoveUp)
            {
                return;
            }

            var previousIndex = _listGroupings.SelectedIndex;
            BeginUpdate();
            _listGroupings.BeginUpdate();
            try
            {
                // The prefix decrement moves the item one slot up. For example, selected index 2
                // gives Move(2, 1).
                CategoryGroupings.Move(previousIndex, --previousIndex);
                // Moves the selection with the item so the same grouping stays selected.
                _listGroupings.SelectedIndex = _listGroupings.SelectedIndex - 1;
                // Only records a pending notification, because BeginUpdate is active. EndUpdate
                // delivers it.
                OnSelectedGroupingChanged();
            }
            finally
            {
                // The list box resumes drawing before EndUpdate fires the deferred notification.
                _listGroupings.EndUpdate();
                EndUpdate();
            }
        }

        public void MoveDown()
        {
            if (!CanMoveDown)
            {
                return;
            }

            var previousIndex = _listGroupings.SelectedIndex;
            BeginUpdate();
            _listGroupings.BeginUpdate();
            try
            {
                // The prefix increment moves the item one slot down. For example, selected index 1
                // gives Move(1, 2).
                CategoryGroupings.Move(previousIndex, ++previousIndex);
                _listGroupings.SelectedIndex = _listGroupings.SelectedIndex + 1;
                OnSelectedGroupingChanged();
            }
            finally
            {
                _listGroupings.EndUpdate();
                EndUpdate();
            }
        }

        public void AddItem()
        {
            // Starts the child wizard on its first step for the new grouping.
            _childPanel.WizardGroup.CurrentStepIndex = 0;
            BeginUpdate();
            _listGroupings.BeginUpdate();
            try
            {
                ((System.ComponentModel.IBindingList)CategoryGroupings).AddNew();
                // The new grouping is appended, so it becomes the last row and is selected.
                _listGroupings.SelectedIndex = _listGroupings.Items.Count - 1;
                OnSelectedGroupingChanged();
                // An empty name is replaced with one generated by the designer. This happens while
                // notifications are still held back.
                if (CategoryGrouping != null && CategoryGrouping.Name.Length == 0)
                {
                    CategoryGrouping.Name = ChartDesigner!.GetNewCategoriesGroupingName();
                }
            }
            finally
            {
                _listGroupings.EndUpdate();
                EndUpdate();
            }
        }

        public void Delete()
        {
            if (!CanDelete)
            {
                return;
            }

            int selectedIndex = _listGroupings.SelectedIndex;
            BeginUpdate();
            _listGroupings.BeginUpdate();
            try
            {
                CategoryGroupings.RemoveAt(selectedIndex);
                // Rereads and rebinds the collection so the list box items match the collection
                // after the removal.
                SetInitialValues();
                // After deleting the last row, the new last row is selected. Otherwise the same
                // index is kept, which now holds the next grouping. For example, deleting index 2
                // of 3 selects 1, deleting index 0 of 3 selects 0, and deleting the only item
                // gives -1.
                if (_listGroupings.Items.Count > 0 && (selectedIndex >= _listGroupings.Items.Count))
                {
                    _listGroupings.SelectedIndex = _listGroupings.Items.Count - 1;
                }
                else
                {
                    _listGroupings.SelectedIndex = (_listGroupings.Items.Count == 0) ? -1 : selectedIndex;
                }
                OnSelectedGroupingChanged();
            }
            finally
            {
                _listGroupings.EndUpdate();
                EndUpdate();
            }
        }

        public bool CanMoveUp => _listGroupings.SelectedIndex > 0;

        public DesignCategoryGroupings? CategoryGroupings => _groupings;

        /// <summary>
        /// Each layout pass throws away the cached size so DoLayout measures again with the current
        /// client size.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            if (_listGroupings == null)
            {
                return;
            }

            _cachedSize = Size.Empty; // invalidate size
            DoLayout();
        }

        /// <summary>
        /// Laying out the child controls.
        /// </summary>
        private Size DoLayout()
        {
            // Before initialization this returns the cached size unchanged, which starts as
            // Size.Empty.
            if (_isInitialized)
            {
                if (_cachedSize == Size.Empty)
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        int gap = LayoutUtils.GetGap(ControlRendering, _controlGroup, _childPanel);
                        // The child panel starts the computed gap plus 6 pixels below the list
                        // group and fills the remaining client area.
                        int top = _controlGroup.Bottom + gap + 6;

                        int indention = LayoutUtils.GetIndention(ControlRendering, _childPanel);
                        _childPanel.SetBounds(indention, top, ClientSize.Width - indention, ClientSize.Height - top);

                        top = _childPanel.Bottom;
                        // The desired height is the child panel's bottom edge, and the desired
                        // width is the current client width.
                        _cachedSize = new Size(ClientSize.Width, top);
                    }
                }
            }
            return _cachedSize;
        }

        /// <summary>
        /// Ignores the proposed size and returns the layout computed for the current client size.
        /// </summary>
        Size ILayoutElement.GetDesiredSize(Size proposedSize)
        {
            return DoLayout();
        }

        /// <summary>
        /// Uses the context of the child wizard's current step, so it changes as the user moves
        /// between steps.
        /// </summary>
        public override Guid UserContext => _childPanel.WizardGroup.CurrentStep.Page.UserContext;
    }
}
