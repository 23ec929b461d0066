using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    /// <summary>
    /// Provides basic layout of List of Group
    /// </summary>
    internal class TableGroupsListPage : 
        TableGroupsPageBase,
        ISortableCollectionWithAddEditor,
        INonSortableCollectionEditor
    {
        /// <summary>
        /// Toolbar, list box and child panel are created in InitializeComponent, which the
        /// constructor runs after SetInitialValues; until then they are null.
        /// </summary>
        private CollectionToolbar _collectionToolbar;
        private ListBoxEx _listGroups;
        private DesignTableGroupCollection _tableGroups;
        private SmartPanelControl _childPanel;
        private AssociatedControlGroup _controlGroup;
        private bool _isInitialized;
        /// <summary>
        /// Index to select once the list is bound; int.MinValue means none was requested and is
        /// reset to it after being applied.
        /// </summary>
        private int _selectedGroupIndex;

        /// <summary>
        /// Nesting depth of BeginUpdate calls; while above zero, selection-change work is deferred
        /// rather than run.
        /// </summary>
        private int _supressSelectedTableGroupChanged;
        /// <summary>
        /// Set when a selection change arrives during a suppressed update, so EndUpdate can replay
        /// it once.
        /// </summary>
        private bool _isSelectedTableGroupChangePending;

        /// <summary>
        /// Constructs the page for the specified dataset
        /// </summary>
        /// <param name="designer">The designer</param>
        public TableGroupsListPage(TableDesigner designer)
            : this(designer, int.MinValue)
        {
        }

        /// <summary>
        /// Constructs the page for the specified dataset, selects the specified group
        /// </summary>
        /// <param name="designer">The designer</param>
        /// <param name="selectedGroupIndex">The index of the group that will be initially selected</param>
        public TableGroupsListPage(TableDesigner designer, int selectedGroupIndex)
            : base(designer, false)
        {
            _selectedGroupIndex = selectedGroupIndex;
            _supressSelectedTableGroupChanged = 0;
            _isSelectedTableGroupChangePending = false;

            // Must run before InitializeComponent because the child panel builder and list binding
            // read TableGroups; BindListBox returns early here since the list box does not exist
            // yet.
            SetInitialValues();
            InitializeComponent();
            // Second bind, now that the list box exists, so it shows the collection loaded by
            // SetInitialValues.
            BindListBox();
        }

        /// <summary>
        /// Validate the smartpanel page.
        /// </summary>
        /// <param name="e">Arguments for page validation like if cancel the tab change event</param>
        public override void ValidatePage(CancelEventArgs e)
        {
            // The child panel holds the per-group wizard pages; validation is delegated only when
            // those pages were built.
            if (_childPanel.WizardGroup != null)
            {
                _childPanel.Validate(e);
            }
        }

        /// <summary>
        /// Initializes the object
        /// </summary>
        private void InitializeComponent()
        {
            _isInitialized = false;

            _listGroups = new ListBoxEx(ServiceProvider) { BorderStyle = BorderStyle.None, IntegralHeight = false, TabIndex = 0 };
            _listGroups.SelectedIndexChanged += OnListGroups_SelectedIndexChanged;

            _collectionToolbar = new CollectionToolbar((INonSortableCollectionEditor)this, ServiceProvider);

            _controlGroup = new AssociatedControlGroup(_collectionToolbar, _listGroups, ServiceProvider)
            {
                BorderStyle = BorderStyle.FixedSingle,
                Dock = DockStyle.Top
            };

            _childPanel = new SmartPanelControl(ServiceProvider);
            _childPanel.WizardGroup = TableSmartPanelBuilder.BuildTableGroupsChildSmartPanel(TableDesigner, this);
            _childPanel.Style = SmartPanelStyle.DocumentView;
            _childPanel.Enabled = false;
            _childPanel.Dock = DockStyle.Fill;

            var panel = new Panel { Height = 6, Dock = DockStyle.Top };

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.AddRange(new Control[] { _childPanel, panel, _controlGroup });
            }

            _isInitialized = true;
        }

        /// <summary>
        /// Updates the text of the list item that corresponds to the group
        /// </summary>
        public void RefreshTableGroupName()
        {
            _tableGroups.NotifyListItemChanged(TableGroup);
        }

        /// <summary>
        /// Checks that the group name is not equal to another group in the same scope
        /// </summary>
        /// <param name="value">The group name to check</param>
        /// <returns>True if the specified <paramref name="value"/> is valid</returns>
        public bool CheckForUniqueTableGroupName(string value)
        {
            // A name is rejected only when it occurs twice or more, because the group being edited
            // already carries the value being checked. For names A, B, B the loop returns false on
            // the second B.
            var countNameEqualReportItems = 0;
            foreach (DesignTableGroup tableGroup in _tableGroups)
            {
                if (tableGroup.Name == value)
                {
                    countNameEqualReportItems++;
                }

                if (countNameEqualReportItems > 1)
                {
                    return false;
                }
            }

            return true;
        }

        private void OnListGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnSelectedTableGroupChanged();
        }

        /// <summary>
        /// Sets the intitial values for the UI
        /// </summary>
        public void SetInitialValues()
        {
            // _tableGroups is replaced only when both the value and its descriptor exist;
            // otherwise the previous collection stays bound.
            object tableGroups = Properties["TableGroups"];
            PropertyDescriptor tableGroupsPD = Properties.GetPropertyDescriptor("TableGroups");
            if (tableGroups != null)
            {
                if (tableGroupsPD != null)
                {
                    // Rebinding below shows the newly wrapped collection, which is why add and
                    // delete call this method after changing the model.
                    _tableGroups = new DesignTableGroupCollection((PageReportModel.TableGroupCollection)tableGroups);
                }
            }

            BindListBox();
        }

        /// <summary>
        /// Gets the TableGroup value.
        /// </summary>
        public int TableGroupIndex => _listGroups.SelectedIndex;

        /// <summary>
        /// Gets the TableGroup value.
        /// </summary>
        public DesignTableGroup TableGroup
        {
            get
            {
                var listGroupSelectedIndex = _listGroups.SelectedIndex;
                // An empty or missing collection yields null, which the sorting and visibility
                // pages treat as no group and disable their editors.
                if (TableGroups == null || TableGroups.Count == 0 || listGroupSelectedIndex > TableGroups.Count)
                {
                    return null;
                }

                // Before the list has a selection, falls back to the index requested at
                // construction, or else to the first group.
                if (listGroupSelectedIndex == -1 && TableGroups.Count > 0)
                {
                    if (_selectedGroupIndex != int.MinValue)
                    {
                        return TableGroups[_selectedGroupIndex];
                    }

                    return TableGroups[0];
                }

                return TableGroups[listGroupSelectedIndex];
            }
        }

        /// <summary>
        /// Calls must be paired with EndUpdate in a finally block; a missed call leaves selection
        /// changes suppressed for good.
        /// </summary>
        private void BeginUpdate()
        {
            _supressSelectedTableGroupChanged++;
        }

        private void EndUpdate()
        {
            _supressSelectedTableGroupChanged--;

            // Only the outermost EndUpdate replays a pending change, so nested updates raise it at
            // most once.
            if (_supressSelectedTableGroupChanged == 0)
            {
                if (_isSelectedTableGroupChangePending)
                {
                    OnSelectedTableGroupChanged();
                }
            }
        }

        /// <summary>
        /// Called when the selected group changes
        /// </summary>
        protected override void OnSelectedTableGroupChanged()
        {
            // Runs even while suppressed so the child panel's enabled state follows the group
            // count immediately.
            SetChildPanelEnabledState();

            if (_supressSelectedTableGroupChanged > 0)
            {
                _isSelectedTableGroupChangePending = true;
                return;
            }

            // Order matters: listeners of ItemChanged and SelectedTableGroupChanged are notified
            // before tab states are refreshed.
            OnItemChanged();

            base.OnSelectedTableGroupChanged();
            _isSelectedTableGroupChangePending = false;

            CheckStateOfTabs();
        }

        /// <summary>
        /// Sets the state of tabs
        /// </summary>
        public void CheckStateOfTabs()
        {
            if (SelectedTableGroup == null)
            {
                return;
            }
            
            // Tabs other than the active one are enabled according to whether the selected group
            // has a non-empty group expression.
            _childPanel.SetStateOfNonactiveTabs(SelectedTableGroup.HasNotEmptyGroupExpression);
        }

        /// <summary>
        /// Releases the resources used by the TableGroupsPage.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The wizard group built for the child panel is disposed here along with the page.
            if (_childPanel.WizardGroup != null)
            {
                _childPanel.WizardGroup.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Binds the list box.
        /// </summary>
        private void BindListBox()
        {
            if (_listGroups == null) return;

            _listGroups.DisplayMember = "Name";
            _listGroups.ValueMember = "Name";
            _listGroups.DataSource = TableGroups;
            // Selecting the requested index has to wait until the list has a binding context and
            // items, which this handler checks.
            _listGroups.BindingContextChanged += _listGroups_BindingContextChanged;

            SetChildPanelEnabledState();
        }


        /// <summary>
        /// Disables the child panel when no any group is available
        /// </summary>
        private void SetChildPanelEnabledState()
        {
            _childPanel.Enabled = TableGroups.Count > 0;
        }

        /// <summary>
        /// Gets the group collection
        /// </summary>
        /// <returns>The DesignerGroupCollection</returns>
        public ICollection GetEntries()
        {
            return TableGroups;
        }

        /// <summary>
        /// Moves the group up in the collection
        /// </summary>
        public void MoveUp()
        {
            if (!CanMoveUp) return;

            ICollection result = null;
            var index = _listGroups.SelectedIndex;

            BeginUpdate();
            _listGroups.BeginUpdate();
            try
            {
                // Reordering the groups and the table update run inside one ComponentUpdate scope
                // on the table.
                using (new ComponentUpdate(Table))
                {
                    TableGroups.MoveUp(index);

                    Properties.ExecuteCommand(ReportDesignerCommands.UpdateTable, new int[] { 0 }, out result);
                    // Raised inside the suppressed scope, so it only marks a pending change;
                    // EndUpdate raises it once the list is refreshed.
                    OnSelectedTableGroupChanged();
                }
            }
            finally
            {
                _listGroups.EndUpdate();
                EndUpdate();
            }
        }

        /// <summary>
        /// Moves the group down in the collection
        /// </summary>
        public void MoveDown()
        {
            if (!CanMoveDown) return;

            ICollection result = null;
            var index = _listGroups.SelectedIndex;

            BeginUpdate();
            _listGroups.BeginUpdate();
            try
            {
                using (new ComponentUpdate(Table))
                {
                    TableGroups.MoveDown(index);

                    Properties.ExecuteCommand(ReportDesignerCommands.UpdateTable, new int[] { 0 }, out result);
                    OnSelectedTableGroupChanged();
                }
            }
            finally
            {
                _listGroups.EndUpdate();
                EndUpdate();
            }
        }

        /// <summary>
        /// Adds a group to the collection
        /// </summary>
        public void AddItem()
        {
            var cancelEventArgs = new CancelEventArgs();
            // A new group is not added while the current group's pages fail validation.
            _childPanel.Validate(cancelEventArgs);
            if (cancelEventArgs.Cancel)
            {
                return;
            }

            // Starts the new group's editing on the first wizard step.
            _childPanel.WizardGroup.CurrentStepIndex = 0;
            
            ICollection result;

            BeginUpdate();
            _listGroups.BeginUpdate();
            try
            {
                using (new ComponentUpdate(Table))
                {
                    // Inserts at index Count, so the new group goes at the end and is selected
                    // through the last list item below.
                    Properties.ExecuteCommand(ReportDesignerCommands.InsertGroup, new int[] { TableGroups.Count }, out result);
                    SetInitialValues();
                    _listGroups.SelectedIndex = _listGroups.Items.Count - 1;
                    OnSelectedTableGroupChanged();
                    _childPanel.ShowFirstTab();
                }
            }
            finally
            {
                _listGroups.EndUpdate();
                EndUpdate();
            }
        }

        /// <summary>
        /// Deletes the selected group
        /// </summary>
        public void Delete()
        {
            if (!CanDelete) return;

            // The last group is about to go; switch back to the first tab before the panel is
            // disabled.
            if(TableGroups.Count == 1)
            {
                _childPanel.ShowFirstTab();
            }

            var selectedIndex = _listGroups.SelectedIndex;
            BeginUpdate();
            _listGroups.BeginUpdate();
            try
            {
                using (new ComponentUpdate(Table))
                {
                    TableDesigner.DeleteGroups(new[] { selectedIndex });
                    SetInitialValues();
                    // After a delete the selection stays at the same position, moves to the new
                    // last item when the old index is now past the end, or clears to -1 when the
                    // list is empty. With 3 groups and index 2 deleted, index 1 is selected.
                    if (_listGroups.Items.Count > 0 && selectedIndex >= _listGroups.Items.Count)
                    {
                        _listGroups.SelectedIndex = _listGroups.Items.Count - 1;
                    }
                    else
                    {
                        _listGroups.SelectedIndex = _listGroups.Items.Count == 0 ? -1 : selectedIndex;
                    }

                    OnSelectedTableGroupChanged();
                }
            }
            finally
            {
                _listGroups.EndUpdate();
                EndUpdate();
            }
        }

        /// <summary>
        /// Raises when the associated item is changed
        /// </summary>
        public event EventHandler ItemChanged;

        /// <summary>
        /// Raises the ItemChanged
        /// </summary>
        private void OnItemChanged()
        {
            if (ItemChanged != null)
            {
                ItemChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets a value indicating if the current group can be moved down.
        /// </summary>
        public bool CanMoveDown => _listGroups.SelectedIndex < _listGroups.Items.Count - 1;

        /// <summary>.
        /// Gets a value indicating if the current group can be moved up.
        /// </summary>
        public bool CanMoveUp => _listGroups.SelectedIndex > 0;

        /// <summary>
        /// Gets the TableGroupCollection
        /// </summary>
        public DesignTableGroupCollection TableGroups => _tableGroups;

        /// <summary>
        /// Gets a value indicating if the current group can be deleted.
        /// </summary>
        public bool CanDelete => _listGroups.SelectedIndex >= 0;

        /// <summary>
        /// Gets the user context of the page
        /// </summary>
        public override Guid UserContext => _childPanel.WizardGroup.CurrentStep.Page.UserContext;

        private void _listGroups_BindingContextChanged(object sender, EventArgs e)
        {
            if (_selectedGroupIndex != int.MinValue)
            {
                if (_listGroups.Items.Count > 0)
                {
                    // Applied only once; the index is then cleared so later rebinds keep the
                    // user's selection.
                    _listGroups.SelectedIndex = _selectedGroupIndex;
                    _selectedGroupIndex = int.MinValue;
                }
            }
        }
    }
}
