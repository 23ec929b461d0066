using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
    /// <summary>
    /// Provides the page that lists the groups of a banded list and hosts the editors of the selected group.
    /// </summary>
    sealed class BandedListGroupsListPage : BandedListGroupsPageBase, ILayoutElement, ISortableCollectionWithAddEditor
    {
        /// <summary>
        /// Lists the groups and hosts the child wizard (sorting, visibility and others) for the
        /// selected group. It also acts as the collection editor behind the toolbar's add, delete
        /// and move buttons.
        /// </summary>
        private CollectionToolbar _collectionToolbar;
        /// <summary>
        /// A ListBoxEx control for displaying and selecting items of _bandedListGroups.
        /// </summary>
        private ListBoxEx _listGroups;
        /// <summary>
        /// An associated control group for _collectionToolbar and _listGroups.
        /// </summary>
        private AssociatedControlGroup _controlGroup;
        /// <summary>
        /// A collection of BandedListGroups is the underlying collection on which all operations 
        /// are performed. This collection can be modified directly by calls to SetInitialValues().
        /// </summary>
        private DesignBandedListGroupCollection _bandedListGroups;
        /// <summary>
        /// Since this class is also a DesignerActionPage the _childPanel control is the manifestation of the 
        /// WizardGroup within the DesignerActionDialog
        /// </summary>
        private SmartPanelControl _childPanel;
        /// <summary>
        ///  flag used to determine whether to control size or not. 
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// the selected group index.
        /// </summary>
        private int _selectedGroupIndex;
        /// <summary>
        /// prevents any changes being made to the banded list when adding banded lists.
        /// </summary>
        private int _supressSelectedBandedListGroupChanged;
        /// <summary>
        /// banded list group change pending
        /// </summary>
        private bool _isSelectedBandedListGroupChangePending;
        /// <summary>
        /// The chache ItemChanged eventhandler
        /// </summary>
        private EventHandler _itemChanged;
        /// <summary>
        /// The cached size of the laid out page.
        /// </summary>
        private Size _cachedSize = Size.Empty;

        #region Constructors

        /// <summary>
        /// Initializes a new page for editing properties of banded list groups given a designer and the initially selected group.
        /// </summary>
        /// <param name="designer">The corresponding designer</param>
        /// <param name="argSelectedGroupIndex">The index of the group initially selected for editing.</param>
        public BandedListGroupsListPage(BandedListDesigner designer, int argSelectedGroupIndex)
            : base(designer)
        {
            // The requested index is applied only later, from the BindingContextChanged handler,
            // once the listbox has items.
            _selectedGroupIndex = argSelectedGroupIndex;
            _supressSelectedBandedListGroupChanged = 0;
            _isSelectedBandedListGroupChangePending = false;

            // SetInitialValues must run before InitializeComponent so the group collection exists
            // when the child panel is built. Its own BindListBox call returns early because the
            // listbox does not exist yet, so BindListBox is called again below.
            SetInitialValues();
            InitializeComponent();

            BindListBox();
        }

        /// <summary>
        /// Initializes a new page for editing properties of banded list groups given a designer, with the first group selected.
        /// </summary>
        /// <param name="designer"> The corresponding designer</param>
        public BandedListGroupsListPage(BandedListDesigner designer)
            : this(designer, 0)
        {
        }

        #endregion

        /// <summary>
        /// This is called ValidatePage even though it doesn't validate anything in the page itself.
        /// 
        /// It just validates any child wizard pages, in the childPanel's wizardGroup.
        /// </summary>
        /// <param name="e">pass it on to the wizardGroup.</param>
        public override void ValidatePage(System.ComponentModel.CancelEventArgs e)
        {
            // Validation errors in the current child step reach the caller through e.Cancel.
            if (_childPanel.WizardGroup != null)
            {
                _childPanel.Validate(e);
            }
        }


        #region Initialization

        /// <summary>
        /// _isInitialized stays false until the controls exist, so DoLayout does nothing while this
        /// method is still running.
        /// </summary>
        private void InitializeComponent()
        {
            _isInitialized = false;
            this.Controls.Clear();

            _listGroups = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.ListBoxEx(this.ServiceProvider, null);
            _collectionToolbar = new CollectionToolbar((INonSortableCollectionEditor)this, this.ServiceProvider);
            _childPanel = new SmartPanelControl(this.ServiceProvider);

            this.SuspendLayout();

            _listGroups.BorderStyle = BorderStyle.None;
            _listGroups.IntegralHeight = false;
            _listGroups.TabIndex = 0;
            _listGroups.SelectedIndexChanged += new EventHandler(OnListGroups_SelectedIndexChanged);

            _controlGroup = new AssociatedControlGroup(_collectionToolbar, _listGroups, this.ServiceProvider);
            _controlGroup.BorderStyle = BorderStyle.FixedSingle;

            // Build the wizard chain for the child panel
            _childPanel.WizardGroup = BandedListSmartPanelBuilder.BuildBandedListGroupsChildSmartPanel(this.BandedListDesigner, this);
            _childPanel.Style = SmartPanelStyle.DocumentView;
            _childPanel.Enabled = false;

            this.Controls.Add(_controlGroup);
            this.Controls.Add(_childPanel);
            this.ResumeLayout(false);
            _isInitialized = true;
        }

        /// <summary>
        /// Override Dispose to dispose the wizard group accordingly.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The wizard group is not a child control, so it has to be disposed explicitly. This
            // happens whatever the value of disposing.
            if (_childPanel.WizardGroup != null)
            {
                _childPanel.WizardGroup.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Forces the group listbox to refresh the item at the current group index, so that we see any changesmade to the group name.
        /// </summary>
        public void RefreshGroupName()
        {
            // Raises a list-item change for the selected group so the bound listbox redraws its
            // Name.
            _bandedListGroups.NotifyListItemChanged(this.BandedListGroup);
        }

        /// <summary>
        /// Determines whether a specified group name is unique within the collection of groups.
        /// </summary>
        /// <param name="groupName">The string representation of the new name to check.</param>
        /// <returns>true if the name is unique or if it exists at the current group; otherwise, false.</returns>
        public bool CheckForUniqueGroupName(string groupName)
        {
            // A name is rejected only when it occurs at least twice. The edited group already
            // carries the name being checked, so one match is that group itself. If the collection
            // is empty the method returns true.
            int nameCount = 0;
            // Going to have to count the occurrences of the works
            foreach (DesignBandedListGroup group in _bandedListGroups)
            {
                if (group.Name == groupName)
                {
                    nameCount++;
                }

                if (nameCount > 1)
                {
                    return false;
                }
            }

            return true;
        }

        #region Events

        private void OnListGroups_SelectedIndexChanged(Object sender, EventArgs e)
        {
            OnSelectedBandedListGroupChanged();
        }

        #endregion

        /// <summary>
        /// Associates control with PropertyItemProvider.
        /// </summary>
        public void SetInitialValues()
        {
            // _bandedListGroups is replaced only when both the value and the descriptor exist.
            // Otherwise the previous collection, or null, is kept.
            object propValue = this.Properties["Groups"];
            System.ComponentModel.PropertyDescriptor groupsPropDescriptor = this.Properties.GetPropertyDescriptor("Groups");
            if (propValue != null && groupsPropDescriptor != null)
            {
                _bandedListGroups = new DesignBandedListGroupCollection((GroupCollection)propValue);
            }

            // Make sure the listbox is synced with the list
            BindListBox();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the index of the currently selected group, or -1 if no group is selected.
        /// </summary>
        public int GroupIndex
        {
            get
            {
                // -1 when nothing is selected.
                return _listGroups.SelectedIndex;
            }
        }

        /// <summary>
        /// Gets the DesignBandedListGroup associated with the current selected group.
        /// </summary>
        public DesignBandedListGroup BandedListGroup
        {
            get
            {
                // DO NOT USE SelectedItem to cast cur (it does dynamic type checking).
                int selIndex = _listGroups.SelectedIndex;
                // The index equal to Count is not caught by this check and would reach the indexer
                // below.
                if (this.BandedListGroups == null || this.BandedListGroups.Count == 0 || selIndex > this.BandedListGroups.Count)
                {
                    return null;
                }

                // With no selection, the first group is reported, so child pages edit group 0
                // instead of nothing.
                if (selIndex == -1 && this.BandedListGroups.Count > 0)
                {
                    return this.BandedListGroups[0];
                }

                return this.BandedListGroups[selIndex];
            }
        }
        #endregion

        #region BeginUpdate and EndUpdate

        private void BeginUpdate()
        {
            // Calls nest. Each BeginUpdate must be paired with an EndUpdate, which the callers do
            // in finally blocks.
            _supressSelectedBandedListGroupChanged++;
        }

        private void EndUpdate()
        {
            _supressSelectedBandedListGroupChanged--;
            // Only the outermost EndUpdate fires the deferred notification, and only one is fired
            // however many were deferred.
            if (_supressSelectedBandedListGroupChanged == 0)
            {
                if (_isSelectedBandedListGroupChangePending)
                {
                    this.OnSelectedBandedListGroupChanged();
                }
            }
        }
        #endregion

        #region Banded list control notifiers

        /// <summary>
        /// Notifies child pages the selected banded list group changed.
        /// </summary>
        protected override void OnSelectedBandedListGroupChanged()
        {
            // The child panel's enabled state is refreshed even when the notification is deferred,
            // so it always matches the group count.
            SetChildPanelEnabledState();
            if (_supressSelectedBandedListGroupChanged > 0)
            {
                _isSelectedBandedListGroupChangePending = true;
                return;
            }
            // ItemChanged is raised before the child pages are notified, so toolbar listeners see
            // the new state first.
            OnItemChanged();
            base.OnSelectedBandedListGroupChanged();
            // The pending flag is cleared only after a notification has actually been delivered.
            _isSelectedBandedListGroupChangePending = false;
        }
        #endregion

        /// <summary>
        /// make sure the listbox is synced with our internal list
        /// </summary>
        private void BindListBox()
        {
            if (_listGroups == null)
            {
                return;
            }
            // Binding by Name means a rename shows up only after RefreshGroupName raises the item
            // change.
            _listGroups.DisplayMember = "Name";
            _listGroups.ValueMember = "Name";
            _listGroups.DataSource = this.BandedListGroups;
            // Each call adds another subscription, so after repeated calls the handler runs
            // several times per binding change.
            _listGroups.BindingContextChanged += _listGroups_BindingContextChanged;
            SetChildPanelEnabledState();
        }

        private void SetChildPanelEnabledState()
        {
            // Assumes the group collection is set. A null collection throws here.
            _childPanel.Enabled = this.BandedListGroups.Count > 0;
        }

        #region TaskGroupAndDdrDataCollectionPage Methods

        /// <summary>
        /// Returns the collection of groups currently contained within this instance.
        /// </summary>
        /// <returns>An ICollection containing the collection of groups currently contained within this instance.</returns>
        public System.Collections.ICollection GetEntries()
        {
            return this.BandedListGroups;
        }

        /// <summary>
        /// Moves the selected banded list group up in order.
        /// </summary>
        public void MoveUp()
        {
            if (!this.CanMoveUp)
            {
                return;
            }
            // The command's output is not used.
            System.Collections.ICollection args = null;
            int selIndex = _listGroups.SelectedIndex;

            // Suppressing notifications makes the OnSelectedBandedListGroupChanged call inside the
            // update defer to a single notification in EndUpdate, after the listbox has finished
            // updating.
            BeginUpdate();
            _listGroups.BeginUpdate();
            try
            {
                // ComponentUpdate wraps the reorder and the band rebuild into one change of the
                // report item.
                using (new ComponentUpdate(ReportItem))
                {
                    this.BandedListGroups.MoveUp(selIndex);

                    // Update the property grid & band structure here
                    this.Properties.ExecuteCommand(ReportDesignerCommands.UpdateBandedList, new int[] { 0 }, out args);

                    // Also update the selected group index 
                    this.OnSelectedBandedListGroupChanged();
                }
            }
            finally
            {
                _listGroups.EndUpdate();
                EndUpdate();
            }
        }
        /// <summary>
        /// Moves the selected banded list group down in order.
        /// </summary>
        public void MoveDown()
        {
            if (!this.CanMoveDown)
            {
                return;
            }
            System.Collections.ICollection args = null;
            int selIndex = _listGroups.SelectedIndex;

            BeginUpdate();
            _listGroups.BeginUpdate();
            try
            {
                using (new ComponentUpdate(ReportItem))
                {
                    this.BandedListGroups.MoveDown(selIndex);

                    // Update the property grid & band structure here
                    this.Properties.ExecuteCommand(ReportDesignerCommands.UpdateBandedList, new int[] { 0 }, out args);

                    // Also update the selected group index 
                    this.OnSelectedBandedListGroupChanged();
                }
            }
            finally
            {
                _listGroups.EndUpdate();
                EndUpdate();
            }
        }

        /// <summary>
        /// Adds a new group at the end of the list and selects it.
        /// </summary>
        public void AddItem()
        {
            CancelEventArgs ce = new CancelEventArgs();
            // A new group is not added while the current child step fails validation.
            _childPanel.Validate(ce);
            if (ce.Cancel)
            {
                return;
            }
            // Return the wizard group to its initial state
            _childPanel.WizardGroup.CurrentStepIndex = 0;

            // insert an item into the property list as well
            System.Collections.ICollection args = null;
            BeginUpdate();
            _listGroups.BeginUpdate();
            try
            {
                using (new ComponentUpdate(ReportItem))
                {
                    // Inserting at index Count appends the new group. SetInitialValues then
                    // rebuilds the collection wrapper from the report item so the listbox shows
                    // it.
                    this.Properties.ExecuteCommand(ReportDesignerCommands.InsertBandedListGroup, new int[] { this.BandedListGroups.Count }, out args);

                    SetInitialValues();
                    // Selects the group just appended, which is the last item.
                    _listGroups.SelectedIndex = _listGroups.Items.Count - 1;
                    this.OnSelectedBandedListGroupChanged();
                }
            }
            finally
            {
                _listGroups.EndUpdate();
                EndUpdate();
            }
        }
        /// <summary>
        /// Deletes the selected group from the list.
        /// </summary>
        public void Delete()
        {
            if (!this.CanDelete)
            {
                return;
            }

            // Get a copy of the selected index before deleting everything
            int selGroupIndex = _listGroups.SelectedIndex;
            // If the initially selected group is deleted, reset to the first group
            if (_selectedGroupIndex == selGroupIndex)
            {
                _selectedGroupIndex = 0;
            }
            BeginUpdate();
            _listGroups.BeginUpdate();
            try
            {
                using (new ComponentUpdate(ReportItem))
                {
                    this.BandedListDesigner.DeleteGroups(new int[] { selGroupIndex });

                    // Update the list items
                    SetInitialValues();

                    // Set the selected index to the last group if it is beyond the range, 
                    //	to the new group at the same position, or -1 if no groups remain
                    if (_listGroups.Items.Count > 0 && selGroupIndex >= _listGroups.Items.Count)
                    {
                        _listGroups.SelectedIndex = _listGroups.Items.Count - 1;
                    }
                    else
                    {
                        _listGroups.SelectedIndex = _listGroups.Items.Count == 0 ? -1 : selGroupIndex;
                    }
                    this.OnSelectedBandedListGroupChanged();
                }
                // if the Count decrease and less than the selected group index
                if (_selectedGroupIndex >= _listGroups.Items.Count)
                {
                    _selectedGroupIndex = _listGroups.Items.Count - 1;
                }
            }
            finally
            {
                _listGroups.EndUpdate();
                EndUpdate();
            }
        }
        public event EventHandler ItemChanged
        {
            // Combine and Remove make adding and removing handlers null-safe.
            add { _itemChanged = (EventHandler)System.Delegate.Combine(_itemChanged, value); }
            remove { _itemChanged = (EventHandler)System.Delegate.Remove(_itemChanged, value); }
        }

        private void OnItemChanged()
        {
            // A local copy makes the null check and the call use the same delegate, even if a
            // handler unsubscribes in between.
            var itemChanged = _itemChanged;
            if (itemChanged != null)
            {
                itemChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Gets a value indicating whether one group item in the current collection can be moved down in order.
        /// </summary>
        public bool CanMoveDown
        {
            get
            {
                // False for the last item and when nothing is selected.
                return _listGroups.SelectedIndex >= 0 && _listGroups.SelectedIndex < _listGroups.Items.Count - 1;
            }
        }
        /// <summary>
        ///  Gets a value indicating whether one group item in the current collection can be moved up in order.
        /// </summary>
        public bool CanMoveUp
        {
            get
            {
                return _listGroups.SelectedIndex > 0;
            }
        }
        /// <summary>
        /// Gets the collection of designable banded list groups currently contained within this instance.
        /// </summary>
        public DesignBandedListGroupCollection BandedListGroups
        {
            get
            {
                return _bandedListGroups;
            }
        }
        /// <summary>
        /// Gets a value indicating whether a group is selected and can be deleted.
        /// </summary>
        public bool CanDelete
        {
            get
            {
                return _listGroups.SelectedIndex >= 0;
            }
        }

        #endregion

        #region Sizing

        // We want the control group to have the full available width we're given.
        // The width comes to us in the LayoutEventArgs.
        /// <summary>
        /// Handles resizing
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // Clear the cached size
            if (_listGroups == null)
            {
                return;
            }
            // Every layout pass drops the cached size, so DoLayout measures the page again.
            _cachedSize = Size.Empty;
            DoLayout();
        }

        /// <summary>
        /// Lays out the child panel below the control group and returns the resulting size. Until
        /// initialization is complete, and while a size is cached, the cached value is returned
        /// unchanged.
        /// </summary>
        private Size DoLayout()
        {
            if (_isInitialized)
            {
                // do the desired size layout of _controlGroup and _childPanel if we don't already have the cached size
                if (_cachedSize == Size.Empty)
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        // _controlGroup (listbox) is already bounded, leave it alone. Get the desired vertical gap
                        // between it and the next thing (ChildPanel).
                        int vertGap = LayoutUtils.GetGap(this.ControlRendering, _controlGroup, _childPanel);

                        // set vertLoc below the bottom of the last thing (_controlGroup).
                        int vertLoc = _controlGroup.Bottom + vertGap + 6; //Additional 6-points padding for Smart-Panel to be in sync with Tasks UI

                        // Indent the child panel.
                        int horzIndg = LayoutUtils.GetIndention(this.ControlRendering, _childPanel);

                        // Let the childPanel handle it's own desired sizing
                        _childPanel.SetBounds(
                            horzIndg, vertLoc, ClientSize.Width - horzIndg, ClientSize.Height - vertLoc);
                        vertLoc = _childPanel.Bottom;

                        // The height ends at the child panel's bottom. The width is the client
                        // width.
                        _cachedSize = new Size(ClientSize.Width, vertLoc);
                    }
                }
            }

            return _cachedSize;
        }

        /// <summary>
        /// Gets the size of the element.
        /// </summary>
        /// <param name="proposedSize">The height and width that the parent element can accommodate</param>
        /// <returns>The height and width that the element requires or -1 in either dimension</returns> 
        Size ILayoutElement.GetDesiredSize(Size proposedSize)
        {
            // Not really sure about the size as suggested, but this method supports generic sizing of each SmartList page.
            return DoLayout();
        }

        #endregion

        /// <summary>
        /// Override to expose the Context from the <see cref="_childPanel"/>'s
        /// current step's child.
        /// </summary>
        public override Guid UserContext
        {
            get
            {
                // Shows the context of the current child step, so it changes as the user moves
                // through the wizard. A null wizard group or step would throw here.
                return _childPanel.WizardGroup.CurrentStep.Page.UserContext;
            }
        }

        // Make sure we have a selected index when making our list.
        private void _listGroups_BindingContextChanged(object sender, EventArgs e)
        {
            // Applies the remembered index once the binding has filled the list. Setting an index
            // of -1 or one out of range would clear the selection or throw.
            if (_listGroups.Items.Count > 0)
            {
                _listGroups.SelectedIndex = _selectedGroupIndex;
            }
        }
    }
}
