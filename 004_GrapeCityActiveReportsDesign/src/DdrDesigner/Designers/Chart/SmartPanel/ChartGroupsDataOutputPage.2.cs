/*
 * Shows the data output settings of the grouping selected in the owning grouping list page and
 * writes edits back to it. The owner's SelectedGroupingChanged event drives UpdateUI. UpdateUI
 * rebinds the editor to the owner's grouping wrapper, or to an empty wrapper with the editor
 * disabled when no grouping is active. The editor's GroupingChanged event sends the stored wrapper
 * back through the owner's UpdateGrouping, except while UpdateUI is rebinding.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal partial class ChartGroupsDataOutputPage : ChartPageBase
    {
        #region [Initialization]

        public ChartGroupsDataOutputPage(ChartDesigner designer, ChartGroupingPageBase owner)
            : base(designer, "DataOutput_Panel")
        {
            _listOwner = owner;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            _dataOutputEditor = new GroupingDataOutputEditor(ServiceProvider, new Grouping());

            using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                // _headingLabel
                _headingLabel.TabIndex = 0;
                _headingLabel.Text = Resources.ChartDataSmartPanel.DataOutput;
                // _dataOutputEditor
                _dataOutputEditor.GroupingChanged += OnGroupingChanged;
                Controls.Add(_headingLabel);
                Controls.Add(_dataOutputEditor);
                _listOwner.SelectedGroupingChanged += OnSelectedGroupingChanged;
            }
        }

#endregion [/Initialization]

#region [Event Handling]

        private void OnGroupingChanged(object? sender, EventArgs e)
        {
            // Set only during UpdateUI, so a change raised by rebinding is not echoed back to the
            // owner.
            if (_suspendEvents)
                return;

            // With no wrapper stored from the owner by UpdateUI, there is nothing to write back.
            if (_groupingWrapper == null)
                return;

            _listOwner.UpdateGrouping(_groupingWrapper);
        }

        private void OnSelectedGroupingChanged(object? sender, EventArgs e)
        {
            UpdateUI();
        }

#endregion [/Event Handling]

#region [UI]

        private void UpdateUI()
        {
            _suspendEvents = true;
            try
            {
                var groupingActive = _listOwner.HasActiveGrouping();
                if (groupingActive)
                {
                    // The wrapper is kept so OnGroupingChanged can hand this same object to
                    // UpdateGrouping.
                    _groupingWrapper = _listOwner.GetGroupingWrapper();
                    _dataOutputEditor.RebindComponent(_groupingWrapper);
                }
                else
                {
                    _dataOutputEditor.RebindComponent(new GroupingWrapper());
                }
                // With no active grouping the editor shows an empty wrapper and is disabled, so it
                // cannot be edited.
                _dataOutputEditor.Enabled = groupingActive;
            }
            finally
            {
                // Cleared in finally so an exception from the owner or the editor does not leave
                // change events muted.
                _suspendEvents = false;
            }
        }
#endregion UI

        public override Guid UserContext
        {
            get
            {
                // The owner's type picks the category-groups or series-groups context; any owner
                // other than ChartCategoryGroupingListPage gets the series one.
                return _listOwner is ChartCategoryGroupingListPage
                    ? Design.Win.Internal.SmartPanelContexts.ChartDataCategoryGroupsSPDataOutputContext
                    : Design.Win.Internal.SmartPanelContexts.ChartDataSeriesGroupsSPDataOutputContext;
            }
        }
    }
}
