/*
 * Edits the general settings, including the name, of the grouping selected in the owning grouping
 * list page. On the owner's SelectedGroupingChanged, UpdateUI resets the editor to the owner's
 * grouping wrapper, records its name and focuses the editor. If no grouping is active, it shows an
 * empty wrapper and disables the editor instead. Name edits are checked for uniqueness through the
 * owner, reported through its UserMessageProvider and then applied with SetGroupingName. Other
 * edits send the stored wrapper to UpdateGrouping. A _suspendEvents flag mutes both handlers while
 * UpdateUI rebinds.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal partial class ChartGroupsGeneralPage : ChartPageBase
    {
        #region [Initialization]

        public ChartGroupsGeneralPage(ChartDesigner designer, ChartGroupingPageBase owner)
            : base(designer, "General_Panel")
        {
            _listOwner = owner;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            _generalGroupsEditor = new GeneralGroupsEditor(ServiceProvider, new GroupingWrapper(Chart));

            using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                // _headingLabel
                _headingLabel.TabIndex = 0;
                _headingLabel.Text = Resources.CommonSmartPanel.General;

                // GeneralGroupsEditor
                _generalGroupsEditor.GroupingNameChanged += OnGroupingNameChanged;
                _generalGroupsEditor.GroupingChanged += OnGroupingChanged;
                Controls.Add(_headingLabel);
                Controls.Add(_generalGroupsEditor);
                _listOwner.SelectedGroupingChanged += OnSelectedGroupingChanged;
            }
        }

#endregion [/Initialization]

#region [Event Handling]

        private void OnGroupingNameChanged(object? sender, EventArgs e)
        {
            // The sender must be a TypedValueEditor; any other sender makes this cast throw.
            var valueEditor = (TypedValueEditor)sender!;
            var newValue = valueEditor.Value.ToString();
            // Repeated events for an unchanged name are ignored, so each distinct value is
            // validated and applied once.
            if (_suspendEvents || _currentName == newValue)
                return;

            _currentName = newValue!;
            // A None message for the same editor is sent when the name is unique, in place of an
            // error.
            var msg = new UserMessage(MessageKind.None, string.Empty, valueEditor!);
            if (!_listOwner.IsUniqueName(_currentName))
            {
                // For a duplicate such as a second group named Group1, the error text is built
                // from the resource format with that name.
                msg = new UserMessage(MessageKind.Error, string.Format(Resources.CommonSmartPanel.InvalidGeneralGroupName, _currentName), valueEditor!);
            }
            _listOwner.UserMessageProvider.SetMessage(msg!);
            // The name is passed to the owner even when it is not unique; only the message marks
            // it as invalid.
            _listOwner.SetGroupingName(_currentName);
        }

        private void OnGroupingChanged(object? sender, EventArgs e)
        {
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

#endregion Event Handling

#region [UI]

        private void UpdateUI()
        {
            // Muted so handlers fired by ResetGrouping do not write the new selection back to the
            // owner.
            _suspendEvents = true;
            try
            {
                var groupingActive = _listOwner.HasActiveGrouping();
                if (groupingActive)
                {
                    _groupingWrapper = _listOwner.GetGroupingWrapper();
                    _generalGroupsEditor.ResetGrouping(_groupingWrapper);
                    // Recording the name lets OnGroupingNameChanged tell a real edit from the
                    // value already shown.
                    _currentName = _groupingWrapper.Name;
                }
                else
                {
                    _generalGroupsEditor.ResetGrouping(new GroupingWrapper());
                    _currentName = string.Empty;
                }
                _generalGroupsEditor.Enabled = groupingActive;
                // Returning here still runs the finally block, so events are unmuted, but focus is
                // not moved to the disabled editor.
                if (!groupingActive)
                    return;
            }
            finally
            {
                _suspendEvents = false;
            }
            _generalGroupsEditor.Focus();
        }

        public override void ValidatePage(CancelEventArgs e)
        {
            // The null check covers a call after Dispose has cleared the field.
            _generalGroupsEditor?.ValidateEditor(e, true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Setting the field to null after disposing makes a second Dispose and a later
                // ValidatePage skip the editor.
                if (_generalGroupsEditor != null)
                {
                    _generalGroupsEditor.Dispose();
                    _generalGroupsEditor = null;
                }
            }
            base.Dispose(disposing);
        }
#endregion UI

        public override Guid UserContext
        {
            get
            {
                // The owner's type picks the category-groups or series-groups general context.
                return _listOwner is ChartCategoryGroupingListPage
                    ? Design.Win.Internal.SmartPanelContexts.ChartDataCategoryGroupsSPGeneralContext
                    : Design.Win.Internal.SmartPanelContexts.ChartDataSeriesGroupsSPGeneralContext;
            }
        }
    }
}
