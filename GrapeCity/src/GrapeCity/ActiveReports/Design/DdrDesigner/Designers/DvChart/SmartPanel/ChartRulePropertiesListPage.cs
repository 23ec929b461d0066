/*
 * Shows the rule properties of the rule selected in the owning rules list page, with a
 * target-property editor and a value editor for the selected property. The page follows the
 * owner's SelectedRuleChanged event: it builds the list when a rule first appears, rebinds it to
 * the new rule's properties, or tears everything down when no rule is selected. The list is built
 * before the editors, and the editors exist only while a property can be selected; the two flags
 * track both stages. The toolbar drives add, delete and reorder through the
 * ISortableCollectionWithAddEditor members, and each edit path ends in
 * OnSelectedRulePropertyChanged, which syncs the editors and raises ItemChanged.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartRulePropertiesListPage
        : ChartPageBase, ISortableCollectionWithAddEditor
    {
        /// <summary>
        /// _ownerList supplies the selected rule; _currentRule is the rule whose RuleProperties the
        /// list is bound to.
        /// </summary>
        private ChartPlotRulesListPage _ownerList = null; private RuleDesigner _currentRule = null; private ListBoxEx _ruleProperties = null; private AssociatedControlGroup _rulePropertiesControlGroup = null; private CollectionToolbar _rulePropertiescollectionToolbar = null; // UI Controls
        /// <summary>
        /// _isInitialized is true while the list and toolbar are in Controls; _isEditorsInitialized
        /// is true while both editors are in Controls.
        /// </summary>
        private bool _isInitialized = false; private bool _isEditorsInitialized = false; private TypedValueEditor _ruleValue = null; private TypedValueEditor _targetProperty = null;
        /// <summary>
        /// Member names handed to ComponentProperty.Create; a value editor binds to StringValue or
        /// Value depending on the selected property's target.
        /// </summary>
        private const string _targetPropertyName = "TargetProperty"; private const string _targetPropertyValueName = "Value"; private const string _targetPropertyStringValueName = "StringValue";
        // Constructor
        public ChartRulePropertiesListPage(DvChartDesigner chartDesigner, ChartPlotRulesListPage ownerList)
            : base(chartDesigner, "RuleProperties_Panel")
        {
            // The page subscribes before reading SelectedRule, so later selection changes reach
            // OnSelectedRuleChanged even if no rule is selected yet.
            _ownerList = ownerList;
            _ownerList.SelectedRuleChanged += OnSelectedRuleChanged;
            _currentRule = _ownerList.SelectedRule;
            if (_currentRule != null)
            {
                InitializeComponent();
                // Editors need a property to bind to, so a rule with no properties gets only the
                // list; OnSelectedRulePropertyChanged adds them later.
                if (_currentRule != null && _currentRule.RuleProperties.Count > 0)
                {
                    InitializeEditors();
                }
            }
        }

        /// <summary>
        /// Binds the list straight to the rule's property collection and clears Controls first, so
        /// the list group is the only control after this runs.
        /// </summary>
        private void InitializeComponent()
        {
            #region Properties Page: RuleProperties_Page

            _ruleProperties = new ListBoxEx(ServiceProvider);
            _ruleProperties.BorderStyle = BorderStyle.None;
            _ruleProperties.IntegralHeight = false;
            _ruleProperties.TabIndex = 0;
            _ruleProperties.DataSource = _currentRule.RuleProperties;
            _ruleProperties.SelectedIndexChanged += OnSelectedRulePropertyIndexChanged;

            _rulePropertiescollectionToolbar = new CollectionToolbar(this, ServiceProvider);
            _rulePropertiesControlGroup = new AssociatedControlGroup(_rulePropertiescollectionToolbar, _ruleProperties, ServiceProvider);
            _rulePropertiesControlGroup.BorderStyle = BorderStyle.FixedSingle;
            _rulePropertiesControlGroup.Enabled = true;
            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();
                Controls.Add(_rulePropertiesControlGroup);
            }

            #endregion
            _isInitialized = true;
        }

        /// <summary>
        /// Controls.Clear also removes both editors, which is why the editor flag is reset here
        /// along with the list flag.
        /// </summary>
        private void DiscardComponent()
        {
            _ruleProperties.SelectedIndexChanged -= OnSelectedRulePropertyIndexChanged;
            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();
            }
            _isInitialized = false;
            _isEditorsInitialized = false;
        }

        /// <summary>
        /// Requires a non-null SelectedRuleProperty. The target editor is bound to the property's
        /// TargetProperty member; its changes rebuild the value editor.
        /// </summary>
        private void InitializeEditors()
        {
            _ruleValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TargetPropertyValueLabel, CreateRuleValueComponentProperty());
            _targetProperty = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TargetPropertyLabel, SelectedRuleProperty, _targetPropertyName); _targetProperty.ValueChanged += OnSelectedRulePropertyTargetChanged;
            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Add(_targetProperty);
                Controls.Add(_ruleValue);
            }
            _isEditorsInitialized = true;
        }
        /// <summary>
        /// Removes the editors from Controls and unhooks the target editor's handler.
        /// </summary>
        private void DiscardEditors()
        {
            _targetProperty.ValueChanged -= OnSelectedRulePropertyTargetChanged;
            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Remove(_ruleValue);
                Controls.Remove(_targetProperty);
            }
            _isEditorsInitialized = false;
        }

        #region Properties

        /// <summary>
        /// LabelTemplate and TooltipTemplate targets bind the value editor to StringValue; every
        /// other target binds it to Value. Throws if no property is selected.
        /// </summary>
        private ComponentProperty CreateRuleValueComponentProperty()
        {
            return SelectedRuleProperty.Component.TargetProperty == TargetProperty.LabelTemplate || SelectedRuleProperty.Component.TargetProperty == TargetProperty.TooltipTemplate ?
                ComponentProperty.Create(SelectedRuleProperty, _targetPropertyStringValueName) :
                ComponentProperty.Create(SelectedRuleProperty, _targetPropertyValueName);
        }

        /// <summary>
        /// Maps the list selection to a property, falling back to the first one when nothing is
        /// selected. With 3 properties, index -1 gives item 0, index 1 gives item 1, and index 3
        /// gives null; an empty or null collection gives null.
        /// </summary>
        public RulePropertyDesigner SelectedRuleProperty
        {
            get
            {
                int index = _ruleProperties.SelectedIndex;
                RulePropertyCollection ruleProperties = _currentRule.RuleProperties;
                if (ruleProperties == null || ruleProperties.Count == 0 || index >= ruleProperties.Count)
                    return null;

                if (index == -1 && ruleProperties.Count > 0)
                    return ruleProperties[0];

                return ruleProperties[index];
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// A new target can need the other value member, so the value editor is rebuilt rather than
        /// rebound; the replacement is added at the end of Controls.
        /// </summary>
        private void OnSelectedRulePropertyTargetChanged(object sender, EventArgs e)
        {
            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Remove(_ruleValue);
                _ruleValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TargetPropertyValueLabel, CreateRuleValueComponentProperty());
                Controls.Add(_ruleValue);
            }
        }

        private void OnSelectedRulePropertyIndexChanged(object sender, EventArgs e)
        {
            OnSelectedRulePropertyChanged();
        }

        #endregion

        #region Event Helpers

        /// <summary>
        /// Three cases: a property appears while the editors are missing (create them), a property
        /// is selected with editors present (rebind both), or none remains (remove them).
        /// ItemChanged is raised in every case.
        /// </summary>
        private void OnSelectedRulePropertyChanged()
        {
            //When rule has RulePropety set it and initialize editors
            if (SelectedRuleProperty != null && !_isEditorsInitialized)
            {
                InitializeEditors();
            }
            //set properties in editor for selected RuleProperty
            else if (SelectedRuleProperty != null)
            {
                if (_isEditorsInitialized)
                {
                    _ruleValue.ComponentProperty = CreateRuleValueComponentProperty();
                    _targetProperty.ComponentProperty = ComponentProperty.Create(SelectedRuleProperty, _targetPropertyName);
                }
            }
            //No RuleProperties in the rule discard editor UI controls
            else if (SelectedRuleProperty == null && _isEditorsInitialized)
            {
                DiscardEditors();
            }
            OnItemChanged();
        }

        private void OnSelectedRuleChanged(object sender, EventArgs e)
        {
            // With a rule already shown the list is rebound; with none shown it is built first;
            // with no rule at all the list is torn down.
            _currentRule = _ownerList.SelectedRule;
            //It is safe to assume initialization is because of selected rule being null previously
            if (_currentRule != null && _isInitialized)
            {
                // Clearing the selection before rebinding lets SelectedRuleProperty fall back to
                // the new rule's first property rather than keep the old index.
                _ruleProperties.ClearSelected();
                _ruleProperties.DataSource = _currentRule.RuleProperties;
                OnSelectedRulePropertyChanged();
            }
            else if (_currentRule != null && !_isInitialized)
            {
                InitializeComponent();
                OnSelectedRulePropertyChanged();
            }
            else if (_currentRule == null && _isInitialized)
            {
                // Clears the editors too, so the next rule's overrides get new ones.
                DiscardComponent();
            }
        }

        #endregion

        #region ISortableCollectionWithAddEditor

        public override Guid UserContext => GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.DvChartPlotRulePropertiesContext;

        #region ISortableCollectionEditor

        /// <summary>
        /// The selected index is read before the move; BeginUpdate and EndUpdate in finally keep
        /// list redraw paired even if the move throws.
        /// </summary>
        public void MoveUp()
        {
            if (!CanMoveUp)
                return;

            var index = _ruleProperties.SelectedIndex;

            _ruleProperties.BeginUpdate();
            try
            {
                var selectedItem = _currentRule.RuleProperties[index];
                // After the move the editors are rebound to whatever SelectedRuleProperty now
                // returns.
                _currentRule.RuleProperties.MoveUpWithNotify(selectedItem, index);
                OnSelectedRulePropertyChanged();
            }
            finally
            {
                _ruleProperties.EndUpdate();
            }
        }

        public void MoveDown()
        {
            if (!CanMoveDown)
                return;

            var index = _ruleProperties.SelectedIndex;

            _ruleProperties.BeginUpdate();
            try
            {
                var selectedItem = _currentRule.RuleProperties[index];
                _currentRule.RuleProperties.MoveDownWithNotify(selectedItem, index);
                OnSelectedRulePropertyChanged();
            }
            finally
            {
                _ruleProperties.EndUpdate();
            }
        }

        /// <summary>
        /// Both bounds depend on SelectedIndex; -1 fails CanMoveUp and CanMoveDown.
        /// </summary>
        public bool CanMoveUp => _ruleProperties.SelectedIndex > 0;

        /// <summary>
        /// With 3 items, index 1 can move down and index 2 cannot; index -1 is rejected by the
        /// first check.
        /// </summary>
        public bool CanMoveDown => _ruleProperties.SelectedIndex >= 0 && _ruleProperties.SelectedIndex < _ruleProperties.Items.Count - 1;

        #endregion

        #region ICollectionWithAddEditor

        /// <summary>
        /// Adds through the collection, then selects the last row and rebinds or creates the
        /// editors for it.
        /// </summary>
        public void AddItem()
        {
            _ruleProperties.BeginUpdate();
            try
            {
                _currentRule.RuleProperties.AddWithNotify();
                _ruleProperties.SelectedIndex = _ruleProperties.Items.Count - 1;
                OnSelectedRulePropertyChanged();
            }
            finally
            {
                _ruleProperties.EndUpdate();
            }
        }

        /// <summary>
        /// Selection after removal, with 3 items: deleting index 2 leaves 2 items, so the new last
        /// row, index 1, is selected; deleting index 0 keeps index 0, now the former second item;
        /// deleting the only item sets -1, which leads to the editors being removed.
        /// </summary>
        public void Delete()
        {
            if (!CanDelete)
                return;

            var index = _ruleProperties.SelectedIndex;

            _ruleProperties.BeginUpdate();
            try
            {
                var selectedItem = _currentRule.RuleProperties[index];
                _currentRule.RuleProperties.RemoveWithNotify(selectedItem);
                if (_ruleProperties.Items.Count > 0 && index >= _ruleProperties.Items.Count)
                {
                    _ruleProperties.SelectedIndex = _ruleProperties.Items.Count - 1;
                }
                else
                {
                    _ruleProperties.SelectedIndex = _ruleProperties.Items.Count == 0 ? -1 : index;
                }

                OnSelectedRulePropertyChanged();
            }
            finally
            {
                _ruleProperties.EndUpdate();
            }
        }

        public bool CanDelete => _ruleProperties.SelectedIndex >= 0;

        #endregion

        #region INonSortableCollectionEditor

        /// <summary>
        /// Returns the bound rule's live property collection, not a copy.
        /// </summary>
        public ICollection GetEntries()
        {
            return _currentRule.RuleProperties;
        }

        #endregion

        #region IChartDesignerChanger

        public event EventHandler ItemChanged;

        /// <summary>
        /// Notifies listeners that the selected property or its editors changed.
        /// </summary>
        private void OnItemChanged()
        {
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #endregion

        /// <summary>
        /// Detaches the list handler before base disposal; the list may be null if no rule was ever
        /// selected.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_ruleProperties != null)
            {
                _ruleProperties.SelectedIndexChanged -= OnSelectedRulePropertyIndexChanged;
            }
            base.Dispose(disposing);
        }
    }
}
