/*
 * Edits the general settings of the grouping selected in a chart grouping list page: its name
 * through a GeneralGroupsEditor, and its Label only when the owner is a category grouping list. A
 * new name goes to the owner's SetGroupingName only if it is not blank and the owner reports it as
 * unique. Otherwise an error message is shown. On each selection change, UpdateUI rebinds the
 * editors to the owner's current grouping. With no selection, it binds them to placeholder objects
 * and disables them. The _suspendEvents flag makes editor events raised during that rebinding be
 * ignored.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartGroupsGeneralPage : ChartPageBase
    {
        private ChildPanelHeadingLabel _headingLabel;
        private GeneralGroupsEditor _generalGroupsEditor;
        /// <summary>
        /// True only while UpdateUI rebinds the editors, so change events they raise are not
        /// treated as user edits.
        /// </summary>
        private bool _suspendEvents;
        /// <summary>
        /// The last name accepted for processing; an identical value is ignored.
        /// </summary>
        private string _currentName;
        private GroupingWrapper _groupingWrapper;
        private readonly ChartGroupingPageBase _listOwner;
        /// <summary>
        /// Stays null for series grouping owners, so every use checks for null.
        /// </summary>
        private TypedValueEditor _categoryLabel;

        #region Constructor

        public ChartGroupsGeneralPage(DvChartDesigner chart, ChartGroupingPageBase listOwner)
            : base(chart, "General_Panel")
        {
            _listOwner = listOwner;
            InitializeComponent();
        }

        #endregion

        #region Implementation

        /// <summary>
        /// With no selected grouping, the label editor binds to a disabled StubDesigner so it still
        /// has a Label property to show.
        /// </summary>
        private void InitializeComponent()
        {
            _groupingWrapper = _listOwner.GetGroupingWrapper();

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

            if (_listOwner is ChartCategoryGroupingListPage)
            {
                if (_listOwner.SelectedGrouping != null)
                {
                    _categoryLabel = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.Label,
                        _listOwner.SelectedGrouping, nameof(StubDesigner.Label));
                }
                else
                {
                    _categoryLabel = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.Label,
                        new StubDesigner(), nameof(StubDesigner.Label)) { Enabled = false };
                }
            }
            _generalGroupsEditor = new GeneralGroupsEditor(ServiceProvider, _groupingWrapper, false, true, true);

            using (new Controls.SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();

                _headingLabel.TabIndex = 0;
                _headingLabel.Text = CommonSmartPanel.General;

                _generalGroupsEditor.GroupingNameChanged += OnGroupingNameChanged;
                _generalGroupsEditor.GroupingChanged += OnGroupingChanged;

                this.Controls.Add(_headingLabel);
                this.Controls.Add(_generalGroupsEditor);
                if (_categoryLabel != null)
                {
                    this.Controls.Add(_categoryLabel);
                }

                _listOwner.SelectedGroupingChanged += OnSelectedGroupingChanged;
            }
        }

        /// <summary>
        /// The blank check comes before the suspend check, so an empty or whitespace name such as "
        /// " reports an error even during rebinding.
        /// </summary>
        private void OnGroupingNameChanged(object sender, EventArgs e)
        {
            var host = (TypedValueEditor)sender;
            var name = host.Value.ToString();
            if (string.IsNullOrEmpty(name) || string.IsNullOrWhiteSpace(name))
            {
                var message = new UserMessage(MessageKind.Error, Resources.CommonResources.NameCreationService_ValidateName_Name_property_can_t_be_empty, host);
                _listOwner.UserMessageProvider.SetMessage(message);
                return;
            }

            if (_suspendEvents || _currentName == name)
                return;

            // The name is recorded before the uniqueness test, so entering the same value again
            // stops at the earlier check.
            _currentName = name;

            if (!_listOwner.IsUniqueName(_currentName))
            {
                var message = new UserMessage(MessageKind.Error, Resources.Ddr.Resources.NotUniqueGroupingName, host);
                _listOwner.UserMessageProvider.SetMessage(message);
                return;
            }
            // UpdateUI then rebinds the editors to the renamed grouping.
            _listOwner.SetGroupingName(_currentName);
            UpdateUI();
        }

        private void OnGroupingChanged(object sender, EventArgs e)
        {
            if (_suspendEvents)
                return;
        }

        private void OnSelectedGroupingChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// The finally block clears _suspendEvents even on the early return, and that return skips
        /// the Focus call when no grouping is selected.
        /// </summary>
        private void UpdateUI()
        {
            _suspendEvents = true;
            try
            {
                GroupingWrapper grouping = _listOwner.GetGroupingWrapper();
                bool isGroupAvailable = grouping != null;
                if (isGroupAvailable)
                {
                    _groupingWrapper = grouping;
                    _generalGroupsEditor.ResetGrouping(_groupingWrapper);

                    if (_categoryLabel != null)
                    {
                        _categoryLabel.Enabled = true;
                        // Rebinds to the owner's current SelectedGrouping, because the previous
                        // selection is no longer the one being edited.
                        _categoryLabel.ComponentProperty = ComponentProperty.Create(_listOwner.SelectedGrouping, nameof(StubDesigner.Label));
                    }
                    _currentName = _groupingWrapper.Name;
                }
                else
                {
                    // A blank wrapper clears the editor's fields without touching any real
                    // grouping.
                    _generalGroupsEditor.ResetGrouping(new GroupingWrapper());
                    // With the name cleared, the first name entered after a later selection is not
                    // mistaken for a repeat.
                    _currentName = string.Empty;

                    if (_categoryLabel != null)
                    {
                        _categoryLabel.ComponentProperty = ComponentProperty.Create(new StubDesigner(), nameof(StubDesigner.Label));
                        _categoryLabel.Enabled = false;
                    }
                }

                _generalGroupsEditor.Enabled = isGroupAvailable;
                if (!isGroupAvailable)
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
            // The null-conditional call covers validation after Dispose has cleared the editor.
            _generalGroupsEditor?.ValidateEditor(e, true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The editor reference serves as a marker, so a second Dispose call skips the
                // unsubscription and the editor's disposal.
                if (_generalGroupsEditor != null)
                {
                    _listOwner.SelectedGroupingChanged -= OnSelectedGroupingChanged;
                    _generalGroupsEditor.Dispose();
                    _generalGroupsEditor = null;
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Category list owners get the category general context, and all others get the series
        /// one.
        /// </summary>
        public override Guid UserContext
        {
            get { return (_listOwner is ChartCategoryGroupingListPage) ?
                    ChartUserContexts.ChartDataCategoryGroupsSPGeneralContext : ChartUserContexts.ChartDataSeriesGroupsSPGeneralContext; }
        }

        #endregion

        #region StubDesigner

        /// <summary>
        /// Placeholder component whose Label property lets the label editor bind while no grouping
        /// is selected.
        /// </summary>
        class StubDesigner : ItemDesignerBase
        {
            public StubDesigner()
            { }

            public string Label { get; set; }
        }
        #endregion
    }
}
