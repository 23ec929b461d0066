using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal class ChartSeriesGroupingListPage : ChartGroupingPageBase, ILayoutElement, ISortableCollectionWithAddEditor
    {
        #region Private Member Variables
        private CollectionToolbar _collectionToolbar;
        private ListBoxEx _listGroupings;
        private AssociatedControlGroup _controlGroup;
        private SmartPanelControl _childPanel;

        private bool _isInitialized = false;
        private DesignSeriesGroupings _allGroupings;
        private DesignSeriesGroupings _nonStaticGroupings;

        /// <summary>
        /// A nesting counter rather than a flag, so nested BeginUpdate/EndUpdate pairs only release
        /// notifications at the outermost EndUpdate.
        /// </summary>
        private int _supressSelectedGroupingChanged;
        /// <summary>
        /// Records that a selection change was suppressed, so EndUpdate raises it exactly once
        /// afterwards.
        /// </summary>
        private bool _isSelectedGroupingChangePending;

        private Size _cachedSize = Size.Empty;
        #endregion

        #region Ctors
        public ChartSeriesGroupingListPage(ChartDesigner designer)
            : base(designer, "SeriesGroups_Panel")
        {
            _supressSelectedGroupingChanged = 0;
            _isSelectedGroupingChangePending = false;
            SetInitialValues();
            InitializeComponent();
            BindListBox();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Initializes page controls.
        /// </summary>
        private void InitializeComponent()
        {
            _isInitialized = false;

            _listGroupings = new ListBoxEx(ServiceProvider);
            _collectionToolbar = new CollectionToolbar(this, ServiceProvider);
            _childPanel = new SmartPanelControl(ServiceProvider);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _listGroupings.BorderStyle = System.Windows.Forms.BorderStyle.None;
                _listGroupings.IntegralHeight = false;
                _listGroupings.TabIndex = 0;
                _listGroupings.SelectedIndexChanged += OnSelectedIndexChanged;

                _childPanel.WizardGroup = ChartSmartPanelBuilder.BuildSeriesGroupingChildSmartPanel(this, ChartDesigner);
                _childPanel.Style = SmartPanelStyle.DocumentView;
                _childPanel.Enabled = false; //disabled until a grouping is added

                _controlGroup = new AssociatedControlGroup(_collectionToolbar, _listGroupings, ServiceProvider);
                _controlGroup.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;

                Controls.Add(_controlGroup);
                Controls.Add(_childPanel);
            }

            _isInitialized = true;
        }


        protected override void Dispose(bool disposing)
        {
            if (_childPanel.WizardGroup != null)
            {
                _childPanel.WizardGroup.Dispose();
            }

            base.Dispose(disposing);
        }


        // --------------
        // EVENT HANDLERS
        // --------------

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            OnSelectedGroupingChanged();
        }


        // --------------
        // HELPER METHODS
        // --------------

        /// <summary>
        /// Updates the Dynamic Series Grouping for the current grouping with the specified value.
        /// </summary>
        /// <param name="grouping">New Grouping value for the current grouping.</param>
        public void UpdateChart(PageReportModel.Grouping grouping)
        {
            // Maps the list selection to its index among all groupings, which may include static ones.
            var index = GetIndexOfGroupingByName(((DesignSeriesGrouping)_listGroupings.SelectedItem).Name);
            Chart.SeriesGroupings[index].DynamicSeries.Grouping = grouping;
        }

        public void SetInitialValues()
        {
            // store all the groupings
            _allGroupings = ChartDesigner.ShadowProperties["SeriesGroupings"].GetValue(ChartDesigner) as DesignSeriesGroupings;
            // The list shows only groupings without static series, while _allGroupings holds every
            // grouping; list indexes and chart indexes therefore differ.
            _nonStaticGroupings = new DesignSeriesGroupings(ChartDesigner, true); // filtered to remove static groupings
            BindListBox();
        }

        /// <summary> 
        /// Returns a value indicating whether the specified name is unique 
        /// within the collection of series groupings.
        /// </summary>
        public bool CheckForUniqueGroupingName(string name)
        {
            int count = 0;
            // Counts matches across all groupings, including the one being renamed, so a single
            // match still counts as unique; a second match returns false.
            foreach (DesignSeriesGrouping grouping in _allGroupings)
            {
                if (grouping.Name == name)
                {
                    count++;
                }

                if (count > 1)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary> 
        /// Refreshes the list of names after SeriesGrouping changes.
        /// </summary>
        public void RefreshGroupingName()
        {
            _allGroupings.NotifyListItemChanged(SeriesGrouping);
        }

        #endregion    // Helper Methods

        #region Protected Properties
        /// <summary>
        /// Gets the currently selected Grouping.
        /// </summary>
        public DesignSeriesGrouping SeriesGrouping
        {
            get
            {
                var selectedIndex = _listGroupings.SelectedIndex;

                // no non-static groupings or no grouping are selected
                if (_nonStaticGroupings == null || _nonStaticGroupings.Count == 0 ||
                    (SeriesGroupings == null || SeriesGroupings.Count == 0 || selectedIndex >= _nonStaticGroupings.Count))
                {
                    return null;
                }

                // With nothing selected, falls back to the first grouping that has no static
                // series.
                if (selectedIndex == -1 && SeriesGroupings.Count > 0)
                {
                    foreach (DesignSeriesGrouping ssGrouping in SeriesGroupings)
                    {
                        if (ssGrouping.StaticSeries == null || ssGrouping.StaticSeries.Count == 0)
                        {
                            return ssGrouping;
                        }
                    }
                }

                if (selectedIndex == -1)
                {
                    return null;
                }

                var selectedGrouping = (DesignSeriesGrouping)_listGroupings.SelectedItem;

                if (selectedGrouping == null)
                {
                    return null;
                }

                // The list item is resolved by name back into the full collection, because list
                // positions skip static groupings.
                var seriesGroupingIndex = GetIndexOfGroupingByName(selectedGrouping.Name);

                if (seriesGroupingIndex < 0)
                {
                    return null;
                }

                return SeriesGroupings[seriesGroupingIndex];
            }
        }


        // -------------------
        // PUBLIC METHODS
        // -------------------

        /// <summary>
        /// Validates and updates the ShadowProperty.
        /// </summary>
        /// <param name="e"></param>
        public override void ValidatePage(CancelEventArgs e)
        {
            if (_childPanel.WizardGroup != null)
            {
                _childPanel.Validate(e);
            }
        }
        #endregion    // Public Methods

        #region Protected Methods
        private void BeginUpdate()
        {
            _supressSelectedGroupingChanged++;
        }

        private void EndUpdate()
        {
            // Must pair with BeginUpdate; once the count returns to zero, a change suppressed in
            // between is replayed.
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
            // Runs even while suppressed so the child panel's enabled state never lags the list
            // contents.
            SetChildPanelEnabledState(); //current grouping selection has changed

            if (_supressSelectedGroupingChanged > 0)
            {
                _isSelectedGroupingChangePending = true;
                return;
            }

            OnItemChanged();

            base.OnSelectedGroupingChanged();
            _isSelectedGroupingChangePending = false;
        }
        #endregion    // Protected Methods

        #region Private Methods
        /// <summary>
        /// Binds the listbox control to the grouping list
        /// </summary>
        private void BindListBox()
        {
            if (_listGroupings == null)
            {
                return;
            }

            // Clearing DataSource first makes the list rebind to the newly created filtered
            // collection instead of ignoring an assignment it sees as unchanged.
            _listGroupings.DataSource = null;
            _listGroupings.DisplayMember = "Name";
            _listGroupings.ValueMember = "Name";
            _listGroupings.DataSource = _nonStaticGroupings;
            // Subscribed on every rebind, so each call to BindListBox adds one more handler.
            _listGroupings.BindingContextChanged += _listGroupings_BindingContextChanged;
            SetChildPanelEnabledState();
        }

        /// <summary>
        /// Sets the listbox's selected index
        /// Necessary to force the list selection to show the first item
        /// Will not commit a selection, even if previously set.
        /// </summary>
        private void _listGroupings_BindingContextChanged(object sender, EventArgs e)
        {
            if (_listGroupings != null)
            {
                if (_listGroupings.Items != null)
                {
                    if (_listGroupings.Items.Count > 0)
                    {
                        // Forces the first grouping to be shown selected once a binding context
                        // exists.
                        _listGroupings.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Enables the child panel if non-static groupings exist
        /// </summary>
        private void SetChildPanelEnabledState()
        {
            _childPanel.Enabled = _nonStaticGroupings.Count > 0;
        }
        #endregion    // Private Methods

        #region IGroupingCollectionEditor Members
        /// <summary>
        /// Gets a value indicating whether an entry can be deleted.
        /// </summary>
        /// <value>
        /// true if selected grouping can be deleted and false if not.
        /// </value>
        public bool CanDelete => _listGroupings.SelectedIndex >= 0;

        /// <summary>
        /// See <see cref="ISortableCollectionEditor.GetEntries()"/>.
        /// </summary>
        public ICollection GetEntries()
        {
            return SeriesGroupings;
        }

        public event EventHandler ItemChanged;

        private void OnItemChanged()
        {
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets a value indicating whether the selected grouping can be moved down.
        /// </summary>
        /// <value>
        /// true if selected grouping can be moved down and false if not.
        /// </value>
        public bool CanMoveDown => _listGroupings.SelectedIndex < _listGroupings.Items.Count - 1;


        /// <summary>
        /// Moves the selected grouping up in the list.
        /// </summary>
        public void MoveUp()
        {
            if (!CanMoveUp)
                return;

            BeginUpdate();
            _listGroupings.BeginUpdate();
            try
            {
                var selected = (DesignSeriesGrouping)_listGroupings.SelectedItem;
                var index = GetIndexOfGroupingByName(selected.Name);
                if (index < 0)
                {
                    return;
                }
                // Moves in the full collection to the place of the previous listed grouping.
                var listIndex = _listGroupings.SelectedIndex - 1;
                SeriesGroupings.Move(index, GetIndexOfGroupingByName(((DesignSeriesGrouping)_listGroupings.Items[listIndex]).Name));
                // Rebuilds both collections and rebinds the list, which resets the selection, so
                // it is set again right after.
                SetInitialValues();

                // The moved grouping stays selected, one row higher in the rebuilt list.
                _listGroupings.SelectedIndex = listIndex;
                OnSelectedGroupingChanged();
            }
            finally
            {
                _listGroupings.EndUpdate();
                EndUpdate();
            }
        }


        /// <summary>
        /// Moves the selected grouping down in the list.
        /// </summary>
        public void MoveDown()
        {
            if (!CanMoveDown)
                return;

            BeginUpdate();
            _listGroupings.BeginUpdate();
            try
            {
                var selected = (DesignSeriesGrouping)_listGroupings.SelectedItem;
                var index = GetIndexOfGroupingByName(selected.Name);
                if (index < 0)
                {
                    return;
                }
                // Same as MoveUp but toward the end, to the place of the next listed grouping.
                var listIndex = _listGroupings.SelectedIndex + 1;
                SeriesGroupings.Move(index, GetIndexOfGroupingByName(((DesignSeriesGrouping)_listGroupings.Items[listIndex]).Name));
                SetInitialValues();

                _listGroupings.SelectedIndex = listIndex;
                OnSelectedGroupingChanged();
            }
            finally
            {
                _listGroupings.EndUpdate();
                EndUpdate();
            }
        }

        private int GetIndexOfGroupingByName(string name)
        {
            for (int i = 0; i < SeriesGroupings.Count; i++)
            {
                DesignSeriesGrouping grouping = (DesignSeriesGrouping)SeriesGroupings[i];
                if (grouping.Name == name)
                {
                    if (grouping.StaticSeries == null || grouping.StaticSeries.Count == 0)
                        return i;
                }
            }

            return -1;
        }
        /// <summary>
        /// Adds a new entry.
        /// </summary>
        /// <exception cref="InvalidOperationException">The items cannot be added.</exception>
        public void AddItem()
        {
            // Returns the child wizard to its first step so a new grouping opens on its first
            // page.
            _childPanel.WizardGroup.CurrentStepIndex = 0;
            BeginUpdate();
            _listGroupings.BeginUpdate();
            try
            {
                ((IBindingList)SeriesGroupings).AddNew();
                SetInitialValues();

                // The new grouping is taken to be the last list entry after rebinding.
                _listGroupings.SelectedIndex = _listGroupings.Items.Count - 1;
                OnSelectedGroupingChanged();

                // AddNew through IBindingList does not assign a default name, so one is generated
                // and written to both the chart grouping and the list item.
                if (SeriesGrouping.Name.Length == 0)
                {
                    // Since we can't add new items to the SeriesGroupings list, we don't get default the Name via new,
                    // so we have to set it manually.
                    SeriesGrouping.Name = ((DesignSeriesGrouping)_listGroupings.SelectedItem).Name = ChartDesigner.GetNewSeriesGroupingName();
                }
            }
            finally
            {
                _listGroupings.EndUpdate();
                EndUpdate();
            }
        }


        /// <summary>
        /// Deletes the selected grouping.
        /// </summary>
        public void Delete()
        {
            if (!CanDelete)
            {
                return;
            }
            // Kept in list coordinates so the selection can stay at the same visual position after
            // removal.
            var oldIndex = _listGroupings.SelectedIndex;

            BeginUpdate();
            _listGroupings.BeginUpdate();
            try
            {
                var selected = (DesignSeriesGrouping)_listGroupings.SelectedItem;
                var index = GetIndexOfGroupingByName(selected.Name);

                if (index < 0)
                {
                    return;
                }
                SeriesGroupings.RemoveAt(index);
                SetInitialValues();

                // after delete, preserve old list index if possible 
                // else select last in list or none
                if (_listGroupings.Items.Count > 0
                  && oldIndex >= _listGroupings.Items.Count)
                {
                    _listGroupings.SelectedIndex = _listGroupings.Items.Count - 1;
                }
                else
                {
                    _listGroupings.SelectedIndex =
                      (_listGroupings.Items.Count == 0) ? -1 : oldIndex;
                }
                OnSelectedGroupingChanged();
            }
            finally
            {
                _listGroupings.EndUpdate();
                EndUpdate();
            }
        }
        #endregion

        #region IGroupingListEditor Members
        /// <summary>
        /// Gets a value indicating whether the selected grouping can be moved up.
        /// </summary>
        /// <value>
        /// true if selected grouping can be moved up and false if not.
        /// </value>
        public bool CanMoveUp => _listGroupings.SelectedIndex > 0;


        /// <summary>
        /// Gets the entries of this editor.
        /// </summary>
        /// <value>The entries.</value>
        public DesignSeriesGroupings SeriesGroupings => _allGroupings;
        #endregion

        #region ILayoutElement Members
        /// <summary>
        /// Handles the layout event of the parent control by updating
        /// the size of known control pairs.
        /// </summary>
        /// <param name="levent">event args</param>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            if (_listGroupings == null)
            {
                return;
            }

            // Any parent layout pass invalidates the cache so DoLayout recomputes bounds for the
            // new client size.
            _cachedSize = Size.Empty;

            DoLayout();
        }

        private Size DoLayout()
        {
            if (_isInitialized)
            {
                if (_cachedSize == Size.Empty)
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        int gap = LayoutUtils.GetGap(ControlRendering, _controlGroup, _childPanel);
                        // Places the child panel below the toolbar and list group, with a fixed 6
                        // pixels added to the rendering gap.
                        int y = _controlGroup.Bottom + gap + 6;
                        int indention = LayoutUtils.GetIndention(ControlRendering, _childPanel);
                        _childPanel.SetBounds(indention, y, ClientSize.Width - indention, ClientSize.Height - y);
                        y = _childPanel.Bottom;
                        // The desired height is the bottom of the child panel, which already fills
                        // the remaining client height.
                        _cachedSize = new Size(ClientSize.Width, y);
                    }
                }
            }

            return _cachedSize;
        }


        /// <summary>
        /// Returns the cached size; before initialization this is Size.Empty.
        /// </summary>
        Size ILayoutElement.GetDesiredSize(Size availableSize)
        {
            return DoLayout();
        }
        #endregion

        #region Public Properties
        public override Guid UserContext => _childPanel.WizardGroup.CurrentStep.Page.UserContext;
        #endregion    // Public Properties
    }
}
