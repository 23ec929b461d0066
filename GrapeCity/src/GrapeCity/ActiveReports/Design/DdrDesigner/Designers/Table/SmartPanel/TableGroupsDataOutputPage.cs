/*
 * Shows a data output editor for table group grouping. On a detail grouping page the editor starts
 * bound to a wrapper over the table details' grouping; on other pages it starts with an empty
 * GroupingWrapper. On either kind of page it rebinds whenever the owner raises
 * SelectedTableGroupChanged.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    using System.Windows.Forms;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

    /// <summary>
    /// Represents the data output page of the table group.
    /// </summary>
    internal class TableGroupsDataOutputPage : TablePageBase
    {
        #region Fields
        private ChildPanelHeadingLabel _headingLabel;
        private DesignTableGroup _activeTableGroup;
        private GroupingDataOutputEditor _dataOutputEditor;
        private TableGroupsPageBase _owner;
        #endregion

        public TableGroupsDataOutputPage(TableDesigner designer, TableGroupsPageBase owner) : base(designer, "GroupDataOutput_Panel", true)
        {
            _owner = owner;
            InitializeComponent();
        }

        /// <summary>
        /// The handler is subscribed here but not called. Until the owner first raises the event,
        /// the editor keeps the wrapper chosen above.
        /// </summary>
        private void InitializeComponent()
        {
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            if (_owner.IsDetailGrouping)
            {
                _dataOutputEditor = new GroupingDataOutputEditor(ServiceProvider, new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.GroupingWrapper(Table.Details.Grouping, Table));
            }
            else
            {
                _dataOutputEditor = new GroupingDataOutputEditor(ServiceProvider,
                    new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.GroupingWrapper());
            }
            using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this, true))
            {
                this.Controls.Clear();
                _headingLabel.TabIndex = 0;
                _headingLabel.Text = GrapeCity.ActiveReports.Design.Resources.ChartDataSmartPanel.DataOutput;
                this.Controls.Add(_headingLabel);
                this.Controls.Add(_dataOutputEditor);
                _owner.SelectedTableGroupChanged += OnSelectedTableGroupChanged;
            }
        }

        /// <summary>
        /// A null selection disables the editor and binds a fresh empty wrapper, so no previous
        /// group's grouping stays on screen.
        /// </summary>
        private void OnSelectedTableGroupChanged(object sender, System.EventArgs e)
        {
            _activeTableGroup = _owner.SelectedTableGroup;
            var hasActiveTableGroup = _activeTableGroup != null;
            _dataOutputEditor.Enabled = hasActiveTableGroup;
            if (hasActiveTableGroup)
                _dataOutputEditor.RebindComponent(_activeTableGroup.Grouping);
            else
                _dataOutputEditor.RebindComponent(new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.GroupingWrapper());

        }
        /// <summary>
        /// Detail grouping owners get their own context id.
        /// </summary>
        public override System.Guid UserContext
        {
            get
            {
                if (_owner is TableDetailGroupsPage)
                {
                    return GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.TableDetailGroupingSPDataOutputContext;
                }
                else
                {
                    return GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.TableGroupsSPDataOutputContext;
                }
            }
        }
    }
}
