/*
 * Shows the general settings of the group selected in the owning groups page, chiefly its name. A
 * name edit is checked with the owner's IsUniqueName, reported through IUserMessageProvider, then
 * applied with the owner's UpdateTableGroupName. Grouping changes make a TableGroupsListPage owner
 * recheck its tabs. UpdateUI reloads the editor on construction and on each
 * SelectedTableGroupChanged event. It sets _suspendEvents while doing so, so a reload is not
 * treated as a user edit.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Support;

using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Extensibility.Shared;
using GrapeCity.ActiveReports.Design.DdrDesigner.UI.Converters;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel;

internal class TableGroupsGeneralPage : TablePageBase
{
    private ChildPanelHeadingLabel _headingLabel;
    private GeneralGroupsEditor _groupsGeneralEditor;
    private IUserMessageProvider _userMessageProvider;
    private DesignTableGroup _activeTableGroup;
    /// <summary>
    /// Holds the last name seen. An edit event carrying the same text returns early, so an
    /// unchanged name is not validated again.
    /// </summary>
    private string _currentName = string.Empty;
    private bool _suspendEvents;
    private TableGroupsPageBase _owner;

    public TableGroupsGeneralPage(TableDesigner tableDesigner, TableGroupsPageBase owner, bool isDetail)
        : base(tableDesigner, "GroupGeneral_Panel", false)
    {
        _owner = owner;
        _userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
        InitializeComponent(isDetail);
    }

    private void InitializeComponent(bool isDetail)
    {
        _headingLabel = new ChildPanelHeadingLabel(ServiceProvider)
        {
            Dock = DockStyle.Top,
            TabIndex = 0,
            Text = Resources.SmartPanels.Common.General
        };

        _groupsGeneralEditor = (isDetail) ? new GeneralGroupsEditor(ServiceProvider, new GroupingWrapper(Table.Details.Grouping, Table), isDetail) :
                                             new GeneralGroupsEditor(ServiceProvider, new GroupingWrapper(Table));

        _groupsGeneralEditor.Dock = DockStyle.Top;
        _groupsGeneralEditor.GroupingNameChanged += OnGroupinNameChanged;
        _groupsGeneralEditor.GroupingChanged += OnGroupingChanged;

        using(new SuspendLayoutTransaction(this))
        {
            Controls.Clear();
            Controls.Add(Stack(true, _headingLabel, _groupsGeneralEditor));
            AutoScroll = true;
            UpdateUI();
        }

        _owner.SelectedTableGroupChanged += OnSelectedTableGroupChanged;
    }

    private void OnGroupinNameChanged(object sender, EventArgs e)
    {
        UserMessage message;
        TypedValueEditor nameEditor = (TypedValueEditor)sender;
        string newName = nameEditor.Value.ToString();
        if (_suspendEvents || _currentName == newName)
            return;

        _currentName = newName;
        message = new UserMessage(Services.UI.DesignerActionUI.Controls.MessageKind.None, string.Empty, nameEditor);
        // A disabled editor is never flagged. Otherwise a name the owner reports as taken, such as
        // a second "Group1", yields an error message with that name formatted in.
        if (nameEditor.Enabled && !_owner.IsUniqueName(_currentName))
        {
            message = new UserMessage(Services.UI.DesignerActionUI.Controls.MessageKind.Error,
                                      string.Format(Resources.SmartPanels.Common.InvalidGeneralGroupName, _currentName), nameEditor);
        }

        // The message is set even when it carries MessageKind.None, so every accepted edit gives
        // the provider this editor's current state.
        _userMessageProvider.SetMessage(message);
        _owner.UpdateTableGroupName();
    }

    /// <summary>
    /// Only a TableGroupsListPage owner reacts. For other owners this handler does nothing.
    /// </summary>
    private void OnGroupingChanged(object sender, EventArgs e)
    {
        var listPage = _owner as TableGroupsListPage;
        listPage?.CheckStateOfTabs();
    }

    private void OnSelectedTableGroupChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    private void UpdateUI()
    {
        _activeTableGroup = _owner.SelectedTableGroup;

        _suspendEvents = true;
        try
        {
            // Detail grouping only seeds a default name built from the table name; for example,
            // table "Table1" gives "Table1_Detail_Group". It returns before enabling, resetting or
            // updating _currentName, and the finally block still clears _suspendEvents.
            if(_owner.IsDetailGrouping)
            {
                _groupsGeneralEditor.SetInitialGroupName(string.Format(CultureInfo.InvariantCulture, "{0}_Detail_Group", Table.Name));
                return;
            }

            // Without a selected group, the editor is disabled and reset to an empty wrapper.
            // Otherwise it loads the group's grouping, and that group's name becomes the new
            // _currentName baseline.
            var isEnd = (_activeTableGroup != null);
            SetEnabledState(isEnd);
            if(!isEnd)
            {
                ClearControls();
                return;
            }

            _groupsGeneralEditor.ResetGrouping(_activeTableGroup.Grouping);
            _currentName = _activeTableGroup.Grouping.Name;
        }
        finally
        {
            _suspendEvents = false;
        }
    }

    private void SetEnabledState(bool enabled)
    {
        _groupsGeneralEditor.Enabled = enabled;
    }

    private void ClearControls()
    {
        _groupsGeneralEditor.ResetGrouping(new GroupingWrapper());
    }

    /// <summary>
    /// Validation is handed to the editor. The null check covers calls made after Dispose has
    /// cleared the field.
    /// </summary>
    public override void ValidatePage(CancelEventArgs e)
    {
        _groupsGeneralEditor?.ValidateEditor(e, true);
    }

    protected override void Dispose(bool disposing)
    {
        if(disposing)
        {
            if(_groupsGeneralEditor != null)
            {
                _groupsGeneralEditor.Dispose();
                _groupsGeneralEditor = null;
            }
        }
        base.Dispose(disposing);
    }

    public override Guid UserContext => (_owner is TableDetailGroupsPage)
        ? SmartPanelContexts.TableDetailGroupingSPGeneralContext
        : SmartPanelContexts.TableGroupsSPGeneralContext;
}
