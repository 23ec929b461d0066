/*
 * Shows the data output settings of the group that is selected in the owning groups page. The
 * editor starts bound to the table's detail grouping when the owner is in detail-grouping mode,
 * and to an empty GroupingWrapper otherwise. After that, each SelectedTableGroupChanged event from
 * the owner rebinds it.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Extensibility.Shared;
using GrapeCity.ActiveReports.Design.DdrDesigner.UI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel;

internal class TableGroupsDataOutputPage : TablePageBase
{
    private ChildPanelHeadingLabel _headingLabel;
    private DesignTableGroup _activeTableGroup;
    private GroupingDataOutputEditor _dataOutputEditor;
    private TableGroupsPageBase _owner;

    public TableGroupsDataOutputPage(TableDesigner tableDesigner, TableGroupsPageBase owner)
        : base(tableDesigner, "GroupDataOutput_Panel", true)
    {
        _owner = owner;
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

        if (_owner.IsDetailGrouping)
        {
            _dataOutputEditor = new GroupingDataOutputEditor(ServiceProvider, new GroupingWrapper(Table.Details.Grouping, Table));
        }
        else
        {
            _dataOutputEditor = new GroupingDataOutputEditor(ServiceProvider, new GroupingWrapper());
        }

        using(new SuspendLayoutTransaction(this,true))
        {
            Controls.Clear();

            _headingLabel.TabIndex = 0;
            _headingLabel.Text = Resources.SmartPanels.ChartData.DataOutput;
            Controls.Add(_headingLabel);
            Controls.Add(_dataOutputEditor);

            _owner.SelectedTableGroupChanged += OnSelectedTableGroupChanged;
        }
    }

    /// <summary>
    /// With no group selected, the editor is disabled and rebound to an empty wrapper, so it stops
    /// editing the previous group's grouping.
    /// </summary>
    private void OnSelectedTableGroupChanged(object sender, EventArgs e)
    {
        _activeTableGroup = _owner.SelectedTableGroup;
        var isEnabled = (_activeTableGroup != null);
        _dataOutputEditor.Enabled = isEnabled;

        if (isEnabled)
        {
            _dataOutputEditor.RebindComponent(_activeTableGroup.Grouping);
        }
        else
        {
            _dataOutputEditor.RebindComponent(new GroupingWrapper());
        }
    }

    /// <summary>
    /// The help context depends on the owner's type: a TableDetailGroupsPage gets the
    /// detail-grouping context, and any other owner gets the table-groups one.
    /// </summary>
    public override Guid UserContext
    {
        get
        {
            return (_owner is TableDetailGroupsPage)
                ? SmartPanelContexts.TableDetailGroupingSPDataOutputContext
                : SmartPanelContexts.TableGroupsSPDataOutputContext;
        }
    }
}
