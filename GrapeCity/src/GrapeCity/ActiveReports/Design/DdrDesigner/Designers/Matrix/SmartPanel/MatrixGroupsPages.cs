/*
 * Four smart panel pages for the row or column group selected in an owner MatrixGroupsPageBase:
 * data output, filters, group name and layout check boxes. Each page subscribes to the owner's
 * SelectedGroupingChanged when it is built. When the owner reports an active grouping, the page
 * fetches a GroupingWrapper from it and rebinds its editor; otherwise the editor keeps its old
 * binding and is disabled, or, for filters, left alone. The owner is the shared state: it supplies
 * the wrapper, the table, name checks, the message provider and the name setter.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    /// <summary>
    /// Data output settings of the row or column group selected in the owner list page.
    /// </summary>
    internal sealed class MatrixGroupsDataOutputPage : MatrixPageBase
    {
        private ChildPanelHeadingLabel _headingLabel;
        private GroupingDataOutputEditor _dataOutputEditor;
        private readonly MatrixGroupsPageBase _owner;
        private GroupingWrapper _groupingWrapper;

        public MatrixGroupsDataOutputPage(MatrixDesigner designer, MatrixGroupsPageBase owner) : base(designer, "DataOutput_Panel")
        {
            // Must be assigned before InitializeComponent, because that method subscribes to the
            // owner's event.
            _owner = owner;
            InitializeComponent();
        }

        /// <summary>
        /// The editor starts bound to a new empty GroupingWrapper, and the constructor does not
        /// call UpdateUI. A real group is bound only after the owner first raises
        /// SelectedGroupingChanged.
        /// </summary>
        private void InitializeComponent()
        {
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            _dataOutputEditor = new GroupingDataOutputEditor(ServiceProvider, new GroupingWrapper());

            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();
                _headingLabel.TabIndex = 0;
                _headingLabel.Text = ChartDataSmartPanel.DataOutput;

                Controls.Add(_headingLabel);
                Controls.Add(_dataOutputEditor);
                _owner.SelectedGroupingChanged += OnSelectedMatrixGroupChanged;
            }
        }

        private void OnSelectedMatrixGroupChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void UpdateUI()
        {
            var hasActiveGrouping = _owner.HasActiveGrouping();
            // With no selected group the editor keeps its last binding but is disabled.
            if (hasActiveGrouping)
            {
                // A fresh wrapper is taken from the owner on each selection change, and the editor
                // is rebound to that object.
                _groupingWrapper = _owner.GetGroupingWrapper();
                _dataOutputEditor.RebindComponent(_groupingWrapper);
            }

            _dataOutputEditor.Enabled = hasActiveGrouping;
        }

        public override Guid UserContext
        {
            // The owner's type decides whether this page serves column groups or row groups.
            get { return _owner is MatrixColumnGroupsListPage ? SmartPanelContexts.MatrixColumnGroupsSPDataOutputContext : SmartPanelContexts.MatrixRowGroupsSPDataOutputContext; }
        }


    }

    /// <summary>
    /// Filters of the selected row or column group, edited through the table's Filters property
    /// descriptor.
    /// </summary>
    internal sealed class MatrixGroupsFiltersPage : FiltersPageBase
    {
        private readonly MatrixGroupsPageBase _owner;

        /// <summary>
        /// The base page starts with an empty filter list tied to the report item's Filters
        /// descriptor. A group's filters replace it only after a selection change with an active
        /// grouping.
        /// </summary>
        public MatrixGroupsFiltersPage(MatrixDesigner designer, MatrixGroupsPageBase owner) : base(designer.ReportItem.Site, 
            new FiltersPropertyProvider
            {
                Owner = designer.ReportItem,
                Filters = new System.Collections.Generic.List<PageReportModel.Filter>(),
                PropertyDescriptor = TypeDescriptor.GetProperties(designer.ReportItem.GetType())["Filters"]
            })
        {
            _owner = owner;
            _owner.SelectedGroupingChanged += OnSelectedGroupingChanged;
        }

        /// <summary>
        /// The new provider pairs the table as owner and its Filters descriptor with the selected
        /// group's own filter list.
        /// </summary>
        private void OnSelectedGroupingChanged(object sender, EventArgs e)
        {
            // With no selected group the previous filter provider stays in place.
            if(_owner.HasActiveGrouping())
                SetFiltersPropertyProvider(new FiltersPropertyProvider
                {
                    Owner =  _owner.Matrix, 
                    Filters = _owner.GetGroupingWrapper().Filters,
                    PropertyDescriptor =TypeDescriptor.GetProperties(_owner.Matrix.GetType())["Filters"]
                });
        }

        /// <summary>
        /// As on the other pages, a column groups owner selects the column context and any other
        /// owner selects the row context.
        /// </summary>
        public override Guid UserContext
        {
            get { return _owner is MatrixColumnGroupsListPage ? SmartPanelContexts.MatrixColumnGroupsSPFiltersContext : SmartPanelContexts.MatrixRowGroupsSPFiltersContext; }
        }

    }

    /// <summary>
    /// Group name page for the selected row or column group, with a check that the name is unique.
    /// </summary>
    internal sealed class MatrixGroupsGeneralPage : MatrixPageBase
    {
        private ChildPanelHeadingLabel _headingLabel;
        private GeneralGroupsEditor2 _generalGroupsEditor;
        private readonly MatrixGroupsPageBase _owner;
        private bool _suspendEvents;
        private string _currentName;
        private GroupingWrapper _groupingWrapper;

        public MatrixGroupsGeneralPage(MatrixDesigner designer, MatrixGroupsPageBase owner) : base(designer, false, "General_Panel")
        {
            _owner = owner;
            InitializeComponent();
            // Loads the owner's current selection at once, unlike the data output page, which
            // waits for the first selection change.
            UpdateUI();
        }

        private void InitializeComponent()
        {
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            _generalGroupsEditor = new GeneralGroupsEditor2(ServiceProvider, CommonSmartPanel.Label);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _headingLabel.TabIndex = 0;
                _headingLabel.Text = CommonSmartPanel.General;
                _headingLabel.Dock = DockStyle.Top;

                _generalGroupsEditor.GroupingNameChanging += OnGroupingNameChanging;
                _generalGroupsEditor.Dock = DockStyle.Top;
                _generalGroupsEditor.AutoSize = true;

                Controls.Add(_generalGroupsEditor);
                Controls.Add(_headingLabel);
                _owner.SelectedGroupingChanged += OnSelectedGroupingChanged;
            }
        }

        /// <summary>
        /// Checks a typed group name against the owner before applying it. For example, typing a
        /// name another group already uses shows InvalidTableGroupName and cancels the change.
        /// Typing a free name then sets a None message and passes that name to SetGroupingName.
        /// </summary>
        private void OnGroupingNameChanging(object sender, CancelEventArgs e)
        {
            var isError = false;
            var typedEditor = (TypedValueEditor)sender;
            var text = typedEditor.Value.ToString();
            // Changes raised while UpdateUI loads a group, and repeats of the same text, are
            // ignored.
            if (_suspendEvents || _currentName == text)
                return;

            _currentName = text;
            var userMessage = new UserMessage(MessageKind.None, string.Empty, typedEditor);
            if (!_owner.IsUniqueName(_currentName))
            {
                userMessage = new UserMessage(MessageKind.Error,
                    CommonSmartPanel.InvalidTableGroupName, typedEditor);
                isError = true;
            }

            // A message is set on every checked change, so a valid name replaces an earlier error
            // with an empty None message. Nothing is shown when the owner has no provider.
            _owner.UserMessageProvider?.SetMessage(userMessage);

            // A duplicate name cancels the edit and does not go to the owner; the error message
            // stays shown.
            e.Cancel = isError;
            if (!isError)
                _owner.SetGroupingName(_currentName);
        }

        private void OnSelectedGroupingChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void UpdateUI()
        {
            // Stops the name change handler from treating the loaded name as a user edit.
            _suspendEvents = true;
            try
            {
                var hasActiveGrouping = _owner.HasActiveGrouping();
                if (hasActiveGrouping)
                {
                    _groupingWrapper = _owner.GetGroupingWrapper();
                    _generalGroupsEditor.ResetGrouping(_groupingWrapper);
                    // Remembers the loaded name so an unchanged value is not checked again.
                    _currentName =_groupingWrapper.Name;
                }
                _generalGroupsEditor.Enabled = hasActiveGrouping;
            }
            finally
            {
                _suspendEvents = false;
            }
            // Focus is set even when no group is selected and the editor is disabled.
            _generalGroupsEditor.SetFocus();
        }


        /// <summary>
        /// The editor is disposed here and the field is cleared, so a second Dispose call skips it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_generalGroupsEditor != null)
                {
                    _generalGroupsEditor.Dispose();
                    _generalGroupsEditor = null;
                }
            }

            base.Dispose(disposing);
        }

        public override Guid UserContext
        {
            get { return _owner is MatrixColumnGroupsListPage ? SmartPanelContexts.MatrixColumnGroupsSPGeneralContext : SmartPanelContexts.MatrixRowGroupsSPGeneralContext; }
        }
    }


    /// <summary>
    /// Layout check boxes of the selected row or column group; they are disabled while no group is
    /// selected.
    /// </summary>
    internal class MatrixGroupsLayoutPage : MatrixPageBase
    {
        private readonly MatrixGroupsPageBase _owner;
        private LayoutCheckBoxGroup _layoutCheckBoxGroup;
        private GroupingWrapper _groupingWrapper;

        public MatrixGroupsLayoutPage(MatrixDesigner designer, MatrixGroupsPageBase owner) : base(designer, "Layout_Panel")
        {
            _owner = owner;
            InitializeComponent();
            UpdateUi();
        }

        /// <summary>
        /// The check box group also starts bound to a new empty GroupingWrapper, until UpdateUi
        /// hands it the owner's selected grouping.
        /// </summary>
        private void InitializeComponent()
        {
            _layoutCheckBoxGroup = new LayoutCheckBoxGroup(ServiceProvider, new GroupingWrapper(), true, true);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(_layoutCheckBoxGroup);
                _owner.SelectedGroupingChanged += OnSelectedGroupingChanged;
            }
        }

        private void OnSelectedGroupingChanged(object sender, EventArgs e)
        {
            UpdateUi();
        }


        /// <summary>
        /// With no active grouping, the check boxes keep the last grouping they were given; only
        /// Enabled changes.
        /// </summary>
        private void UpdateUi()
        {
            var hasActiveGrouping = _owner.HasActiveGrouping();
            if (hasActiveGrouping)
            {
                _groupingWrapper = _owner.GetGroupingWrapper();
                _layoutCheckBoxGroup.ResetGrouping(_groupingWrapper);
            }

            _layoutCheckBoxGroup.Enabled = hasActiveGrouping;

        }
    }

}
