/*
 * Shows a heading and a sorting editor for one table group, and rebinds that editor whenever the
 * owner page raises SelectedTableGroupChanged. At construction the editor holds a new empty sort
 * collection. On each change, the owner's selected group's Sorting is bound, with the table as
 * owner. If no group is selected, the editor is disabled and gets an empty collection again.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    /// <summary>
    /// Provides the basic layout of a group 'Sorting' wizard page
    /// </summary>
    internal class TableGroupsSortingPage : 
        TablePageBase
    {
        private ChildPanelHeadingLabel _headingLabel;
        private DesignTableGroup _activeTableGroup;
        private SortingEditor _sortingEditor;
        /// <summary>
        /// Supplies SelectedTableGroup and the SelectedTableGroupChanged event that this page
        /// subscribes to.
        /// </summary>
        private readonly TableGroupsPageBase _owner;

        /// <summary>
        /// Constructs the page for the specified designer
        /// </summary>
        /// <param name="designer">The designer</param>
        public TableGroupsSortingPage(TableDesigner designer, TableGroupsPageBase owner)
            : base(designer, "GroupSorting_Panel", false)
        {
            _owner = owner;

            // InitializeComponent subscribes through _owner, so _owner has to be assigned before
            // this call.
            InitializeComponent();
        }

        /// <summary>
        /// Creates the default layout
        /// </summary>
        private void InitializeComponent()
        {
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider)
            {
                TabIndex = 0,
                Text = CommonSmartPanel.Sorting,
                Margin = new Padding(0, 0, 0, 6)
            };

            TableGroupsSortingPage tableGroupsSortingPage = this;
            var sortingEditor = new SortingEditor(
                ServiceProvider, 
                new SortingPropertyProvider
                {
                    Sorting = new PageReportModel.SortByCollection(),
                    PropertyDescriptor = TypeDescriptor.GetProperties(Table.GetType())["TableGroups"]
                })

            {
                Margin = Padding.Empty
            };
            tableGroupsSortingPage._sortingEditor = sortingEditor;

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(Stack(_headingLabel, _sortingEditor));
                AutoScroll = true;
            }

            _owner.SelectedTableGroupChanged += OnSelectedTableGroupChanged;
        }

        /// <summary>
        /// Called when the active table group changes
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event arguments</param>
        private void OnSelectedTableGroupChanged(object sender, EventArgs e)
        {
            // A null group means no group is selected; the editor is then disabled below.
            _activeTableGroup = _owner.SelectedTableGroup;

            bool isValidGroup = _activeTableGroup != null;
            _sortingEditor.Enabled = isValidGroup;

            if (isValidGroup)
            {
                // Only this provider sets Owner to the table, so edits apply to the active group's
                // Sorting collection.
                _sortingEditor.SetSortingPropertyProvider(
                    new SortingPropertyProvider
                    {
                        Owner = Table,
                        Sorting = _activeTableGroup.Sorting,
                        PropertyDescriptor = TypeDescriptor.GetProperties(Table.GetType())["TableGroups"]
                    });
            }
            else
            {
                // Replaces the previous group's provider with a new empty collection, so the
                // disabled editor no longer refers to that group.
                _sortingEditor.SetSortingPropertyProvider(
                    new SortingPropertyProvider
                    {
                        Sorting = new PageReportModel.SortByCollection(),
                        PropertyDescriptor = TypeDescriptor.GetProperties(Table.GetType())["TableGroups"]
                    });
            }
        }

        /// <summary>
        /// Gets the user context of the page
        /// </summary>
        public override Guid UserContext => SmartPanelContexts.TableGroupsSPSortingContext;
    }
}
