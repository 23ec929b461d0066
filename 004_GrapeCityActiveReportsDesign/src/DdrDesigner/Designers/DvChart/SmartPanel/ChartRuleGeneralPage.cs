/*
 * Shows editors for the name and condition of the rule selected in the owning rules list page. It
 * listens to that page's SelectedRuleChanged event. With each change it builds the two editors,
 * rebinds them to the new rule, or clears them when no rule is selected. _isInitialized records
 * whether the editors exist, and it decides which of these three actions runs.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal partial class ChartRuleGeneralPage : ChartPageBase
    {
        public ChartRuleGeneralPage(DvChartDesigner designer, ChartPlotRulesListPage ownerList) :
            base(designer, "RuleGeneral_Panel")
        {
            _ownerList = ownerList;
            // The subscription is made before the current rule is read, so later selection changes
            // reach this page.
            _ownerList.SelectedRuleChanged += new EventHandler(OnSelectedRuleChanged);
            _currentRule = ownerList.SelectedRule;

            // With no rule at construction, no editors are built until a rule is selected.
            if (_currentRule!= null)
                this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            _ruleCondition = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove,
                DvChartSmartPanel.ConditionLabel, _currentRule, _conditionPropertyName);

            _ruleName = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove,
                DvChartSmartPanel.DataFieldValueNameLabel, _currentRule, _namePropertyName);

            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();
                Controls.Add(this._ruleName);
                Controls.Add(this._ruleCondition);
            }
            _isInitialized = true;
        }

        /// <summary>
        /// Removes every control and clears _isInitialized, so the next selected rule rebuilds the
        /// editors from scratch.
        /// </summary>
        private void DiscardComponent()
        {
            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();
            }
            _isInitialized = false;
        }

        private void OnSelectedRuleChanged(object sender, EventArgs e)
        {
            _currentRule = _ownerList.SelectedRule;

            if (_currentRule != null && !_isInitialized)
            {

                this.InitializeComponent();
            }
            else if (_currentRule != null && _isInitialized)
            {
                // The existing editors are kept and pointed at the new rule's condition and name
                // through new ComponentProperty objects.
                this._ruleCondition.ComponentProperty = ComponentProperty.Create(_currentRule,
                    ChartRuleGeneralPage._conditionPropertyName);
                this._ruleName.ComponentProperty = ComponentProperty.Create(_currentRule,
                    ChartRuleGeneralPage._namePropertyName);
            }
            else if (_currentRule == null && _isInitialized)
                this.DiscardComponent();
        }

        public override Guid UserContext
        {
            get { return SmartPanelContexts.DvChartPlotRuleGeneralContext; }
        }
    }
}
