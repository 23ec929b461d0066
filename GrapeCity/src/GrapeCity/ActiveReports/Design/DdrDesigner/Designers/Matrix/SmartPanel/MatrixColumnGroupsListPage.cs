/*
 * Shows the matrix's column groupings in a bound list box, with a collection toolbar for add,
 * delete and reorder, above a smart panel built for editing column groups. Each edit runs a report
 * designer command and then rebuilds the grouping wrapper and rebinds the list so it shows the new
 * state. During an edit, selection-change handling is held back by a nesting counter. One deferred
 * notification is then raised when the outermost update ends. That notification raises ItemChanged
 * and then the base class handling.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    using GrapeCity.ActiveReports.Design.Controls;
    using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
    using GrapeCity.ActiveReports.Design.Resources;
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Windows.Forms;
    using GrapeCity.ActiveReports.Design.Win.Internal;

    internal sealed class MatrixColumnGroupsListPage :
        MatrixGroupsPageBase,
        ISortableCollectionWithAddEditor
    {
        private SmartPanelControl _childPanel;
        private bool _isInitialized;

        private CollectionToolbar _collectionToolbar;
        private AssociatedControlGroup _controlGroup;
        private ListBoxEx _listGroups;
        private DesignColumnGroupingCollection _groupings;
        private Size _cachedSize = Size.Empty;
        /// <summary>
        /// Index to select once the list has items; it is applied when the list's binding context
        /// changes, not when the page is built.
        /// </summary>
        private int _selectedGroupIndex;
        /// <summary>
        /// Nesting depth of BeginUpdate calls; while above zero, OnSelectedGroupingChanged only
        /// records a pending change instead of raising it.
        /// </summary>
        private int _supressSelectedGroupingChanged;
        private bool _isSelectedGroupingChangePending;

        public MatrixColumnGroupsListPage(MatrixDesigner designer, int selectedGroupIndex)
            : base(designer, "ColumnGroups_Panel")
        {
            _selectedGroupIndex = selectedGroupIndex;
            _supressSelectedGroupingChanged = 0;
            _isSelectedGroupingChangePending = false;
            // SetInitialValues runs before the list box exists, so its BindListBox call returns
            // early; the explicit BindListBox after InitializeComponent is the one that actually
            // binds.
            SetInitialValues();
            InitializeComponent();
            BindListBox();
        }

        public MatrixColumnGroupsListPage(MatrixDesigner designer)
            : this(designer, 0)
        {
        }

        private void InitializeComponent()
        {
            _isInitialized = false;
            _childPanel = new SmartPanelControl(ServiceProvider);
            _listGroups = new ListBoxEx(ServiceProvider, null);
            _collectionToolbar = new CollectionToolbar(this, ServiceProvider);
            _childPanel = new SmartPanelControl(ServiceProvider);
            this.SuspendLayout();
            this.Controls.Clear();

            _listGroups.BorderStyle = BorderStyle.None;
            _listGroups.IntegralHeight = false;
            _listGroups.TabIndex = 0;
            _listGroups.SelectedIndexChanged += OnSelectedIndexChanged;
            _controlGroup = new AssociatedControlGroup(_collectionToolbar, _listGroups, ServiceProvider);
            _controlGroup.BorderStyle = BorderStyle.FixedSingle;

            _childPanel.WizardGroup = MatrixSmartPanelBuilder.BuildColumnGroupsSmartPanel(MatrixDesigner, this);
            _childPanel.Style = SmartPanelStyle.DocumentView;
            
            this.Controls.Add(_controlGroup);
            this.Controls.Add(_childPanel);
            this.ResumeLayout(false);
            _isInitialized = true;
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            OnSelectedGroupingChanged();
        }

        public void SetInitialValues()
        {
            // A fresh wrapper is built over the matrix's current groupings each time, so calling
            // this after a command makes the list reflect added or removed groupings.
            _groupings = new DesignColumnGroupingCollection(Matrix.ColumnGroupings, Matrix);
            BindListBox();
        }

        public void RefreshGroupingName()
        {
            _groupings.NotifyListItemChanged(ColumnGrouping);
        }

        public bool CheckForUniqueGroupingName(string groupName)
        {
            // One match is allowed, since the grouping being renamed normally already holds the
            // name; a second match returns false, e.g. names A, B, A checked for "A" fail at the
            // third item.
            int cnt = 0;
            foreach (DesignColumnGrouping _grouping in _groupings)
            {
                if (_grouping.Name == groupName)
                {
                    cnt += 1;
                }
                if (cnt > 1)
                {
                    return false;
                }
            }
            return true;
        }

        public int ColumnGroupingIndex
        {
            get { return _listGroups.SelectedIndex; }
        }

        public DesignColumnGrouping ColumnGrouping
        {
            get
            {
                int index = _listGroups.SelectedIndex;
                // Null when the index is past the end, as can happen just after a rebind.
                if (ColumnGroupings == null || ColumnGroupings.Count == 0 || index >= ColumnGroupings.Count)
                {
                    return null;
                }
                // With no selection but items present, the first grouping is treated as the
                // current one.
                if (index == -1 && ColumnGroupings.Count > 0)
                {
                    return ColumnGroupings[0];
                }
                return ColumnGroupings[index];
            }
        }

        private void BeginUpdate()
        {
            _supressSelectedGroupingChanged += 1;
        }

        private void EndUpdate()
        {
            // Only the outermost EndUpdate replays a pending change, so nested edits produce a
            // single notification.
            _supressSelectedGroupingChanged -= 1;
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
            // Deferred calls collapse into one; the flag is cleared only after a notification
            // actually runs.
            if (_supressSelectedGroupingChanged > 0)
            {
                _isSelectedGroupingChangePending = true;
                return;
            }
            OnItemChanged();
            base.OnSelectedGroupingChanged();
            _isSelectedGroupingChangePending = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (_childPanel.WizardGroup != null)
            {
                _childPanel.WizardGroup.Dispose();
            }
            base.Dispose(disposing);
        }

        private void BindListBox()
        {
            if (_listGroups == null)
            {
                return;
            }
            _listGroups.DisplayMember = "Name";
            _listGroups.ValueMember = "Name";
            _listGroups.DataSource = ColumnGroupings;
            _listGroups.BindingContextChanged += _listGroups_BindingContextChanged;
        }

        #region ISortableCollectionWithAddEditor members
        public bool CanDelete
        {
            // Requires at least two items, so the last remaining grouping can never be deleted.
            get { return _listGroups.SelectedIndex >= 0 && _listGroups.Items.Count > 1; }
        }

        public ICollection GetEntries()
        {
            return ColumnGroupings;
        }

        public event EventHandler ItemChanged;

        private void OnItemChanged()
        {
            var itemChanged = ItemChanged;
            if (itemChanged != null)
            {
                itemChanged(this, EventArgs.Empty);
            }
        }

        public bool CanMoveDown
        {
            // True for any index below the last one.
            get { return _listGroups.SelectedIndex < _listGroups.Items.Count - 1; }
        }

        public bool CanMoveUp
        {
            get { return _listGroups.SelectedIndex > 0; }
        }

        public void MoveUp()
        {
            if (!CanMoveUp)
                return;

            ICollection createdObjects = null;
            int currentIndex = _listGroups.SelectedIndex;
            // The page counter is raised before the list's own update and released after it in
            // finally, so the deferred OnSelectedGroupingChanged inside the try fires only after
            // the list redraws, even if the command throws.
            BeginUpdate();
            _listGroups.BeginUpdate();
            try
            {
                ColumnGroupings.MoveUp(currentIndex);
                Properties.ExecuteCommand(ReportDesignerCommands.UpdateMatrix, new[] { new int() }, out createdObjects);
                OnSelectedGroupingChanged();
            }
            finally
            {
                _listGroups.EndUpdate();
                EndUpdate();
            }
        }

        public void MoveDown()
        {
            if (!CanMoveDown)
                return;
            ICollection createdObjects = null;
            int currentIndex = _listGroups.SelectedIndex;
            BeginUpdate();
            _listGroups.BeginUpdate();
            try
            {
                ColumnGroupings.MoveDown(currentIndex);
                Properties.ExecuteCommand(ReportDesignerCommands.UpdateMatrix, new[] { new int() }, out createdObjects);
                OnSelectedGroupingChanged();
            }
            finally
            {
                _listGroups.EndUpdate();
                EndUpdate();
            }
        }

        public void AddItem()
        {
            // The child wizard returns to its first step before the new grouping is added.
            _childPanel.WizardGroup.CurrentStepIndex = 0;
            ICollection createdObjects = null;
            BeginUpdate();
            _listGroups.BeginUpdate();
            try
            {
                Properties.ExecuteCommand(ReportDesignerCommands.AddColumnGroup, new[] { new int() }, out createdObjects);
                // Rebinding is needed before selecting, otherwise Items.Count would not yet
                // include the added grouping.
                SetInitialValues();
                _listGroups.SelectedIndex = _listGroups.Items.Count - 1;
                OnSelectedGroupingChanged();
            }
            finally
            {
                _listGroups.EndUpdate();
                EndUpdate();
            }
        }

        public void Delete()
        {
            if (!CanDelete)
                return;
            ICollection createdObjects = null;
            int currentIndex = _listGroups.SelectedIndex;
            BeginUpdate();
            _listGroups.BeginUpdate();
            try
            {
                Properties.ExecuteCommand(ReportDesignerCommands.DeleteDynamicColumnGroup, new[] { currentIndex }, out createdObjects);
                SetInitialValues();
                // The selection stays at the same position or clamps to the new last item, e.g.
                // with 3 items deleting index 2 selects 1, while deleting index 0 selects the item
                // that moved into position 0.
                if (_listGroups.Items.Count > 0 && currentIndex >= _listGroups.Items.Count)
                {
                    _listGroups.SelectedIndex = _listGroups.Items.Count - 1;
                }
                else
                {
                    _listGroups.SelectedIndex = _listGroups.Items.Count == 0 ? -1 : currentIndex;
                }
                OnSelectedGroupingChanged();
            }
            finally
            {
                _listGroups.EndUpdate();
                EndUpdate();
            }
        }

        #endregion

        public DesignColumnGroupingCollection ColumnGroupings
        {
            get { return _groupings; }
        }

        #region sizing
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // Any layout pass discards the cached size so DoLayout recomputes positions for the
            // current client size.
            _cachedSize = Size.Empty;
            DoLayout();
        }

        private Size DoLayout()
        {
            // Before InitializeComponent finishes, no layout is done and Size.Empty is returned.
            if (_isInitialized)
            {
                if (_cachedSize == Size.Empty)
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        int gap = LayoutUtils.GetGap(ControlRendering, _controlGroup, _childPanel);
                        // The child panel starts below the toolbar-and-list group, separated by
                        // the rendering gap plus 6 pixels. It is indented and fills the remaining
                        // width and height.
                        int y = _controlGroup.Bottom + gap + 6;
                        int indention = LayoutUtils.GetIndention(ControlRendering, _childPanel);
                        _childPanel.SetBounds(indention, y, ClientSize.Width - indention, ClientSize.Height - y);
                        y = _childPanel.Bottom;
                        // The cached height ends at the child panel's bottom, which equals the
                        // client height after SetBounds.
                        _cachedSize = new Size(ClientSize.Width, y);
                    }
                }
            }
            return _cachedSize;
        }

        public Size GetDesiredSize(Size constrainingSize)
        {
            // The constraining size is ignored; the result is the cached layout size.
            return DoLayout();
        }
        #endregion

        /// <summary>
        /// Follows the page of whichever wizard step is current, so the context changes as the user
        /// moves between steps.
        /// </summary>
        public override Guid UserContext => _childPanel.WizardGroup.CurrentStep.Page.UserContext;

        private void _listGroups_BindingContextChanged(object sender, EventArgs e)
        {
            if (_listGroups.Items.Count > 0)
            {
                // The stored index is reapplied each time the binding context changes while the
                // list has items.
                _listGroups.SelectedIndex = _selectedGroupIndex;
            }
        }
    }
}
