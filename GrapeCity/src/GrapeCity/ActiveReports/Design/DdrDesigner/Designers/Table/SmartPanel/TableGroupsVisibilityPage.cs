/*
 * Edits the visibility settings of the table group currently selected on an owning groups page.
 * The owner is fixed at construction. In detail grouping mode, the editor is bound once to the
 * table details' visibility, and later selection changes are ignored. Otherwise, the editor starts
 * on a detached blank Visibility. Each time the owner raises SelectedTableGroupChanged, it is
 * rebound to the chosen group's Visibility, or, when no group is selected, to an empty wrapper
 * with the editor disabled.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    /// <summary>
    /// Provides basic layout of the group 'Visibility' smart panel page
    /// </summary>
    internal class TableGroupsVisibilityPage : TablePageBase
    {
        private ChildPanelHeadingLabel _headingLabel;
        private DesignTableGroup _activeTableGroup;
        private VisibilityEditor _visibilityEditor;
        private TableGroupsPageBase _owner;

        /// <summary>
        /// Constructs the page for the specified designer
        /// </summary>
        /// <param name="designer">The designer</param>
        public TableGroupsVisibilityPage(TableDesigner designer, TableGroupsPageBase owner)
            : base(designer, "GroupVisibility_Panel")
        {
            // Assigned before InitializeComponent, because that method reads the owner's grouping
            // mode and subscribes to the owner's selection event.
            _owner = owner;
            InitializeComponent();
        }

        /// <summary>
        /// Creates the default layout
        /// </summary>
        private void InitializeComponent()
        {
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

            if (_owner.IsDetailGrouping)
            {
                _visibilityEditor = new VisibilityEditor(ServiceProvider, new VisibilityWrapper(Table.Details.Visibility, Table));
            }
            else
            {
                _visibilityEditor = new VisibilityEditor(ServiceProvider, new VisibilityWrapper(new PageReportModel.Visibility(), Table));
            }

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _headingLabel.TabIndex = 0;
                _headingLabel.Text = CommonSmartPanel.Visibility;

                Controls.Add(_headingLabel);
                Controls.Add(_visibilityEditor);
                _owner.SelectedTableGroupChanged += OnSelectedTableGroupChanged;
            }
        }

        /// <summary>
        /// Called when the active group changes
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event arguments</param>
        private void OnSelectedTableGroupChanged(object sender, EventArgs e)
        {
            // Detail grouping keeps the details visibility that was bound at construction, so
            // group selection changes never rebind the editor.
            if (_owner.IsDetailGrouping)
            {
                return;
            }

            _activeTableGroup = _owner.SelectedTableGroup;

            var isValidGroup = _activeTableGroup != null;
            if (isValidGroup)
            {
                _visibilityEditor.ResetComponent(new VisibilityWrapper(_activeTableGroup.Visibility, Table));
            }
            else
            {
                _visibilityEditor.ResetComponent(new VisibilityWrapper());
            }
            // With no selected group, the editor stays disabled until a later selection supplies
            // one.
            _visibilityEditor.Enabled = isValidGroup;
        }

        /// <summary>
        /// Gets the user context of the page
        /// </summary>
        public override Guid UserContext
        {
            get
            {
                // The user context depends only on the owner's type, not on the currently selected
                // group.
                if(_owner is TableDetailGroupsPage)
                {
                    return SmartPanelContexts.TableDetailGroupingSPVisibilityContext;
                }
                else
                {
                    return SmartPanelContexts.TableGroupsSPVisibilityContext;
                }
            }
        }
    }
}
