using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
    /// <summary>
    /// Serves as the base class for providing pages that interact with the groups of a banded list.
    /// </summary>
    class BandedListGroupsPageBase : BandedListPageBase
    {
        /// <summary>
        /// Holds the handlers of SelectedBandedListGroupChanged. Child pages subscribe here with
        /// strong references, so each must unsubscribe in its own Dispose or it stays reachable
        /// from this page.
        /// </summary>
        private EventHandler _selectedBandedListGroupChanged;

        /// <summary>
        /// Initializes a new instance of <see cref="BandedListGroupsPageBase"/> given a <see cref="BandedListDesigner"/>.
        /// </summary>
        /// <param name="designer">The <see cref="BandedListDesigner"/>associated with the pages.</param>
        public BandedListGroupsPageBase(BandedListDesigner designer)
            : base(designer, "Groups_Panel")
        {
        }

        /// <summary>
        /// Notifies that the selection of the BandedList group changed.
        /// </summary>
        public event EventHandler SelectedBandedListGroupChanged
        {
            add { _selectedBandedListGroupChanged += value; }
            remove { _selectedBandedListGroupChanged -= value; }
        }

        /// <summary>
        /// Gets the <see cref="IContainer"/> for this DesignerActionPage. 
        /// </summary>
        /// <returns>The container.</returns>
        public System.ComponentModel.Container GetComponentsToDispose()
        {
            // Child pages register the objects they create here so they are disposed together with
            // this page.
            return this.ComponentsToDispose;
        }

        /// <summary>
        /// Determines whether a group name is unique.
        /// </summary>
        /// <param name="argName">The group name argument.</param>
        /// <returns>true if the argument name is unique; otherwise, false</returns>
        public bool IsUniqueName(string argName)
        {
            // With no list control the name counts as unique, so pages that do not list groups
            // never reject a name.
            return GetBandedListGroupListControl() == null || GetBandedListGroupListControl().CheckForUniqueGroupName(argName);
        }

        /// <summary>
        /// Notifies the group name has changed.
        /// This method refreshes the display item for the banded list group identified by this.SelectedBandedListGroup.
        /// </summary>
        public void UpdateGroupName()
        {
            // Only the list page has a listbox to refresh; on any other page this call does
            // nothing.
            if (GetBandedListGroupListControl() != null)
            {
                GetBandedListGroupListControl().RefreshGroupName();
            }
        }

        /// <summary>
        /// Notifies the page the selected banded list group changed.
        /// </summary>
        protected virtual void OnSelectedBandedListGroupChanged()
        {
            // Handlers are invoked synchronously, in the order they subscribed, with this page as
            // sender.
            if (_selectedBandedListGroupChanged != null)
            {
                _selectedBandedListGroupChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the currently selected banded list group. 
        /// </summary>
        public DesignBandedListGroup SelectedBandedListGroup
        {
            get
            {
                // Returns null on pages that do not list groups. The list control itself also
                // returns null when there are no groups.
                if (GetBandedListGroupListControl() != null)
                {
                    return GetBandedListGroupListControl().BandedListGroup;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the index of the currently selected banded list group.
        /// Returns 0 if this page does not list the groups.
        /// </summary>
        public int SelectedBandedListGroupIndex
        {
            get
            {
                if (GetBandedListGroupListControl() != null)
                {
                    // This is the listbox selection, which can be -1 when nothing is selected,
                    // even though this property returns 0 on pages without a list.
                    return GetBandedListGroupListControl().GroupIndex;
                }

                return 0;
            }
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            // Each time the page becomes active, the selection event is raised again, so the child
            // pages reload the selected group even if the selection has not changed.
            if (this.IsActive)
            {
                this.OnSelectedBandedListGroupChanged();
            }
        }

        /// <summary>
        /// Returns an instance of the control that lists the banded list groups.
        /// </summary>
        /// <returns>The control listing the banded list groups</returns>
        public BandedListGroupsListPage GetBandedListGroupListControl()
        {
            BandedListGroupsListPage listControl = null;

            // Only a BandedListGroupsListPage can list groups, so every other subclass gets null
            // here and all group lookups on it fall back.
            if (this is BandedListGroupsListPage)
            {
                listControl = (BandedListGroupsListPage)this;
            }

            return listControl;
        }
    }

    //Banded list group sorting page
    sealed class BandedListGroupsSortingPage : BandedListPageBase
    {
        /// <summary>
        /// Sorting page for the selected group. It follows the owner's selection and rebuilds its
        /// sorting provider every time the selection changes.
        /// </summary>
        private ChildPanelHeadingLabel _headingLabel;
        //Represents active banded list group - interaction point with designer
        private DesignBandedListGroup _activeGroup;
        private SortingEditor _sortingEditor;
        private readonly BandedListGroupsPageBase _owner;

        public BandedListGroupsSortingPage(BandedListDesigner designer, BandedListGroupsPageBase argOwner)
            : base(designer, "GroupSorting_Panel")
        {
            // The owner must be assigned before InitializeComponent, because that method
            // subscribes to the owner's event.
            _owner = argOwner;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            _sortingEditor = new SortingEditor(ServiceProvider, CreateSortingPropertyProvider());

            using (new SuspendLayoutTransaction(this))
            {
                // Do the initial docking and stacking layouts
                Controls.Clear();

                _headingLabel.Dock = DockStyle.Top;
                _headingLabel.TabIndex = 0;
                _headingLabel.Text = CommonSmartPanel.Sorting;
                Controls.Add(_headingLabel);

                Controls.Add(_sortingEditor);

                _owner.SelectedBandedListGroupChanged += OnSelectedGroupChanged;
                _sortingEditor.BringToFront();
            }
        }

        private void OnSelectedGroupChanged(object sender, EventArgs e)
        {
            // The selected group may be null when there are no groups. In that case the editor is
            // disabled and edits an empty collection.
            _activeGroup = _owner.SelectedBandedListGroup;
            var enable = _activeGroup != null;
            _sortingEditor.Enabled = enable; 
            var sortingPropertyProvider = CreateSortingPropertyProvider();
            // The provider captures the current group's Sorting collection, so it has to be
            // replaced whenever the group changes. Keeping the old provider would edit the
            // previous group.
            _sortingEditor.SetSortingPropertyProvider(sortingPropertyProvider);
            // Writes the change back to the report item and notifies the designer, even when only
            // the selection moved.
            this.BandedListComponent.UpdateCustomReportItemAndNotify();
        }

        private SortingPropertyProvider CreateSortingPropertyProvider()
        {
            // A provider is still built when no group is selected, using a new empty
            // SortByCollection that is not attached to any group.
            var enable = _activeGroup != null;
            return new SortingPropertyProvider
            {
                Owner = this.BandedListDesigner.Component,
                Sorting = enable ? _activeGroup.Sorting : new SortByCollection(),
                PropertyDescriptor = TypeDescriptor.GetProperties(this.BandedListDesigner.Component.GetType())["CustomData"],
                UpdateAction = () => { BandedListDesigner.BandedListComponent.UpdateCustomReportItemAndNotify(); }
            };
        }

        protected override void Dispose(bool disposing)
        {
            // The owner outlives this page and holds a strong reference through the event, so the
            // handler must be removed here or this page leaks.
            if (disposing)
            {
                // BEWARE of listeners that don't use weak refs, this one doesn't.
                _owner.SelectedBandedListGroupChanged -= OnSelectedGroupChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns the User Context.
        /// </summary>
        public override Guid UserContext
        {
            get
            {
                return SmartPanelContexts.BandedListGroupsSPSortingContext;
            }
        }
    }

    /// <summary>
    /// Panel used to configure visibility for banded list groups.
    /// </summary>
    sealed class BandedListGroupsVisibilityPage : BandedListPageBase
    {
        private ChildPanelHeadingLabel _headingLabel;
        /// <summary>
        /// Visibility page for the selected group. It rebuilds the editor's wrapper every time the
        /// owner's selection changes.
        /// </summary>
        private DesignBandedListGroup _activeBandedListGroup;
        private VisibilityEditor _visibilityEditor;
        private BandedListGroupsPageBase _owner;

        private void OnSelectedBandedListGroupChanged(object sender, EventArgs e)
        {
            // When no group is selected, the editor gets an empty VisibilityWrapper and is
            // disabled, so edits cannot reach any group.
            _activeBandedListGroup = _owner.SelectedBandedListGroup;
            var enable = _activeBandedListGroup != null;
            if (enable)
            {
                _visibilityEditor.ResetComponent(new VisibilityWrapper(_activeBandedListGroup.Visibility, ReportItem));
            }
            else
            {
                _visibilityEditor.ResetComponent(new VisibilityWrapper());
            }
            _visibilityEditor.Enabled = enable;
            this.BandedListComponent.UpdateCustomReportItemAndNotify();
        }

        protected override void Dispose(bool disposing)
        {
            // Removes the strong event subscription on the owner so this page can be collected
            // after it is disposed.
            if (disposing)
            {
                // BEWARE of listeners that don't use weak refs, this one doesn't.
                _owner.SelectedBandedListGroupChanged -= OnSelectedBandedListGroupChanged;
            }
            base.Dispose(disposing);
        }

        public BandedListGroupsVisibilityPage(BandedListDesigner designer, BandedListGroupsPageBase argOwner)
            : base(designer, "GroupVisibility_Panel")
        {
            // Assigned before InitializeComponent, which subscribes to this owner.
            _owner = argOwner;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            _visibilityEditor = new VisibilityEditor(ServiceProvider, new VisibilityWrapper(new GrapeCity.ActiveReports.PageReportModel.Visibility(), ReportItem));
            using (new SuspendLayoutTransaction(this, true))
            {
                // Do the initial docking and stacking layouts
                Controls.Clear();

                _headingLabel.Dock = DockStyle.Top;
                _headingLabel.TabIndex = 0;
                _headingLabel.Text = CommonSmartPanel.Visibility;
                Controls.Add(_headingLabel);

                Controls.Add(_visibilityEditor);


                _owner.SelectedBandedListGroupChanged += OnSelectedBandedListGroupChanged;
            }
        }

        /// <summary>
        /// Returns the User Context.
        /// </summary>
        public override Guid UserContext
        {
            get
            {
                return SmartPanelContexts.BandedListGroupsSPVisibilityContext;
            }
        }
    }
}
