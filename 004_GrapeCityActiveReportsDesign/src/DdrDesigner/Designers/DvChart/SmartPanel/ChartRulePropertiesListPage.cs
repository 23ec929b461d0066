/*
 * Edits the rule properties of the rule that is selected on an owning plot-rules page, using a
 * list of properties plus two typed editors for the selected property. The owner's
 * SelectedRuleChanged event drives the page: it rebinds the list, creates the page's contents or
 * discards them. Whenever the selected property changes, OnSelectedRulePropertyChanged creates,
 * rebinds or removes the editors. Every path through it raises ItemChanged. Changing the target
 * property replaces the value editor, because the value must be edited through a different member.
 * The list operations reorder, add and delete entries through the rule's own collection while list
 * drawing is suspended.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Properties;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal partial class ChartRulePropertiesListPage : ChartPageBase, ISortableCollectionWithAddEditor

    {
        /// <summary>
        /// The page subscribes to the owner's selection changes before it reads the current rule,
        /// so later selections are handled even when no rule is selected yet. If no rule is
        /// selected, no components are created.
        /// </summary>
        public ChartRulePropertiesListPage(DvChartDesigner designer, ChartPlotRulesListPage rulesListPage)
            : base(designer, "RuleProperties_Panel")
        {
            _ownerList = rulesListPage;
            _ownerList.SelectedRuleChanged += OnSelectedRuleChanged;


            _currentRule = _ownerList.SelectedRule;
            if (_currentRule != null)
            {
                InitializeComponent();

                // Editors are built only when the rule already has at least one property; an empty
                // rule gets its editors later, through OnSelectedRulePropertyChanged.
                if(_currentRule != null && _currentRule.RuleProperties.Count > 0)
                    InitializeEditors();
            }
        }

        /// <summary>
        /// Builds the target-property editor and the value editor for SelectedRuleProperty. Both
        /// are added inside one layout suspension, so the page lays out once for the pair. The flag
        /// it sets decides between building and rebinding in OnSelectedRulePropertyChanged.
        /// </summary>
        private void InitializeEditors()
        {
            _ruleValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TargetPropertyValueLabel, CreateRuleValueComponentProperty());
            _targetProperty = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TargetPropertyLabel, SelectedRuleProperty, _targetPropertyName);
            _targetProperty.ValueChanged += OnSelectedRulePropertyTargetChanged;

            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Add(_targetProperty);
                Controls.Add(_ruleValue);
            }

            _isEditorsInitialized = true;
        }

        private void DiscardEditors()
        {
            // The handler is detached before the editors are removed, so a removed target editor
            // can no longer rebuild the value editor.
            _targetProperty.ValueChanged -= OnSelectedRulePropertyTargetChanged;

            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Remove(_ruleValue);
                Controls.Remove(_targetProperty);
            }

            _isEditorsInitialized = false;
        }

        /// <summary>
        /// Picks which member of the rule property the value editor binds to. A Category or Value
        /// target uses the string-valued member; every other target uses the general value member.
        /// </summary>
        private ComponentProperty CreateRuleValueComponentProperty()
        {
            if (SelectedRuleProperty.Component.TargetProperty == TargetProperty.Category ||
                SelectedRuleProperty.Component.TargetProperty == TargetProperty.Value)
            {
                return ComponentProperty.Create(SelectedRuleProperty, _targetPropertyStringValueName);
            }

            return ComponentProperty.Create(SelectedRuleProperty, _targetPropertyValueName);
        }

        /// <summary>
        /// Changing the target can switch the value member chosen by
        /// CreateRuleValueComponentProperty. The value editor is therefore replaced with a new one
        /// bound to the current choice, instead of keeping its old binding.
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

        /// <summary>
        /// Handles four states. It builds the editors on the first selection, rebinds both existing
        /// editors to a new selection, and discards them when nothing is selected. It does nothing
        /// when there is no selection and no editors. ItemChanged is raised in every case.
        /// </summary>
        private void OnSelectedRulePropertyChanged()
        {
            if (SelectedRuleProperty != null && !_isEditorsInitialized)
            {
                InitializeEditors();
            }
            else if (SelectedRuleProperty != null && _isEditorsInitialized)
            {
                _ruleValue.ComponentProperty = CreateRuleValueComponentProperty();
                _targetProperty.ComponentProperty = ComponentProperty.Create(SelectedRuleProperty, _targetPropertyName);
            }
            else if (SelectedRuleProperty == null && _isEditorsInitialized)
            {
                DiscardEditors();
            }

            OnItemChanged();
        }

        private void OnSelectedRuleChanged(object sender, EventArgs e)
        {
            _currentRule = _ownerList.SelectedRule;

            // Selection is cleared before DataSource is swapped, so no index from the previous
            // rule's list stays applied to the new rule's properties.
            if (_currentRule != null && _isInitialized)
            {
                _ruleProperties.ClearSelected();
                _ruleProperties.DataSource = _currentRule.RuleProperties;
                OnSelectedRulePropertyChanged();
            }
            else if (_currentRule != null && !_isInitialized)
            {
                InitializeComponent();
            }
            else if (_currentRule == null && _isInitialized)
            {
                DiscardComponent();
            }
        }

        public RulePropertyDesigner SelectedRuleProperty
        {
            get
            {
                // A selected index of -1 on a non-empty collection returns the first property. For
                // example, with 3 properties and no selection, properties[0] is returned. An empty
                // or null collection returns null.
                int index = _ruleProperties.SelectedIndex;
                RulePropertyCollection properties = _currentRule.RuleProperties;

                if (properties == null ||
                    properties.Count == 0 ||
                    index > properties.Count)
                {
                    return null;
                }

                if (index == -1 &&
                    properties.Count > 0)
                {
                    return properties[0];
                }

                return properties[index];
            }
        }

        public override Guid UserContext => SmartPanelContexts.DvChartPlotRulePropertiesContext;

        #region IUDCollectionEditor

        public void MoveUp()
        {
            if (CanMoveUp == false)
                return;

            int index = _ruleProperties.SelectedIndex;

            // BeginUpdate and EndUpdate are paired in try/finally, so list drawing resumes even if
            // the move throws.
            _ruleProperties.BeginUpdate();
            try
            {
                RulePropertyDesigner rule = _currentRule.RuleProperties[index];
                _currentRule.RuleProperties.MoveUpWithNotify(rule, index);

                // Rebinds the editors to whatever the list selects after the move.
                OnSelectedRulePropertyChanged();
            }
            finally
            {
                _ruleProperties.EndUpdate();
            }

        }

        public void MoveDown()
        {
            if (CanMoveDown == false)
                return;

            int index = _ruleProperties.SelectedIndex;

            _ruleProperties.BeginUpdate();
            try
            {
                RulePropertyDesigner rule = _currentRule.RuleProperties[index];
                _currentRule.RuleProperties.MoveDownWithNotify(rule, index);

                OnSelectedRulePropertyChanged();
            }
            finally
            {
                _ruleProperties.EndUpdate();
            }
        }

        public bool CanMoveUp => _ruleProperties.SelectedIndex > 0;
        /// <summary>
        /// For example, with 3 items, CanMoveDown is true at index 0 and index 1 and false at index
        /// 2.
        /// </summary>
        public bool CanMoveDown => _ruleProperties.SelectedIndex < _ruleProperties.Items.Count - 1;

        public void AddItem()
        {
            _ruleProperties.BeginUpdate();
            try
            {
                _currentRule.RuleProperties.AddWithNotify();
                // The last list entry is selected and the editors are rebound to it.
                _ruleProperties.SelectedIndex = _ruleProperties.Items.Count - 1;

                OnSelectedRulePropertyChanged();
            }
            finally
            {
                _ruleProperties.EndUpdate();
            }

        }

        public void Delete()
        {
            if (CanDelete == false)
                return;

            int index = _ruleProperties.SelectedIndex;

            _ruleProperties.BeginUpdate();
            try
            {
                var rule = _currentRule.RuleProperties[index];
                _currentRule.RuleProperties.RemoveWithNotify(rule);

                // Keeps a valid selection after removal. Deleting index 2 of 3 leaves 2 items, and
                // index 2 >= 2, so index 1 is selected. Deleting index 0 of 3 keeps index 0, which
                // now holds the next item. Deleting the only item selects -1; SelectedRuleProperty
                // then returns null, which discards the editors.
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

        /// <summary>
        /// Returns the rule's live property collection, not a copy.
        /// </summary>
        public ICollection GetEntries()
        {
            return _currentRule.RuleProperties;
        }

        #endregion

        #region SortableCollection Events

        /// <summary>
        /// Occurs when item is changed.
        /// </summary>
        public event EventHandler ItemChanged;

        /// <summary>
        /// Called when item is changed to raise <see cref="ItemChanged"/> event.
        /// </summary>
        private void OnItemChanged()
        {
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
