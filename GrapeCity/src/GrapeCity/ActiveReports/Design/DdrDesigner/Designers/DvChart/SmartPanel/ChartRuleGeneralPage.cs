/*
 * Shows Name and Condition editors for the rule currently selected in a ChartPlotRulesListPage.
 * The page subscribes to the owner's SelectedRuleChanged event and keeps _currentRule in step with
 * owner.SelectedRule. Editors are created when a rule becomes selected, rebound when another rule
 * is selected, and removed when no rule is selected; _isInitialized records whether they are on
 * the panel.
 */
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using ComponentProperty = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty;
using ReportComponentPropertyEditors = GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using System;
using System.Windows.Forms;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartRuleGeneralPage : ChartPageBase
	{
		/// <summary>
		/// These names are used both when building the editors and when rebinding them in
		/// OnSelectedRuleChanged.
		/// </summary>
		[ReportComponentPropertyNames(
			LocalizedName = "DesigntimePropertyDisplayNames.DvChart.Rule_Condition")]
		const string _conditionPropertyName = "Condition";

		[ReportComponentPropertyNames(
			LocalizedName = "DesigntimePropertyDisplayNames.DvChart.Rule_Name")]
		const string _namePropertyName = "Name";

		// This panel shares the rules list
		private ChartPlotRulesListPage _ownerList;

		// This panel uses different child panel controls
		private TypedValueEditor _ruleCondition;
		private TypedValueEditor _ruleName;

		// The rule designer selected by the list
		private RuleDesigner _currentRule;

		// Used to manage the use of separate control sets
		private bool _isInitialized;

        #region Class Lifecycle

        public ChartRuleGeneralPage(DvChartDesigner chartDesigner, ChartPlotRulesListPage owner)
			: base(chartDesigner, "RuleGeneral_Panel")
		{
			_ownerList = owner;
			// Subscribes before reading the selection so later changes reach this page; editors
			// are built now only if a rule is already selected.
			_ownerList.SelectedRuleChanged += OnSelectedRuleChanged;
			_currentRule = owner.SelectedRule;
			if (_currentRule != null)
				InitializeComponent();
		}
		#endregion

		#region Component Designer generated code

		private void InitializeComponent()
		{
			_ruleCondition = new TypedValueEditor(
				ServiceProvider,
				LayoutStyle.LabelAbove,
				DvChartSmartPanel.ConditionLabel,
				_currentRule,
				_conditionPropertyName);

			_ruleName = new TypedValueEditor(
				ServiceProvider,
				LayoutStyle.LabelAbove,
				DvChartSmartPanel.DataFieldValueNameLabel,
				_currentRule,
				_namePropertyName);

			using (new SuspendLayoutTransaction(this, true))
			{
				this.Controls.Clear();
				this.Controls.Add(_ruleName);
				this.Controls.Add(_ruleCondition);
			}

			_isInitialized = true;
		}

		/// <summary>
		/// Removes the editors from the panel but keeps the field references; the next
		/// InitializeComponent creates fresh editors bound to the new rule.
		/// </summary>
		private void DiscardComponent()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				this.Controls.Clear();
			}

			_isInitialized = false;
		}

		private void OnSelectedRuleChanged(object sender, EventArgs e)
		{
			// No rule with no editors needs no action, so that case falls through every branch.
			_currentRule = _ownerList.SelectedRule;
			if (_currentRule != null && !_isInitialized)
				InitializeComponent();
			else if (_currentRule != null && _isInitialized)
			{
				// reset editors to the component that has been selected, this way multi-selection
				// update processing is handled
				_ruleCondition.ComponentProperty = ComponentProperty.Create(_currentRule, _conditionPropertyName);
				_ruleName.ComponentProperty = ComponentProperty.Create(_currentRule, _namePropertyName);
			}
			else if (_currentRule == null && _isInitialized)
				DiscardComponent();
		} // OnSelectedRuleChanged


		#endregion //Component Designer generated code

		#region Chart Helpers

		public override Guid UserContext
		{
			get { return SmartPanelContexts.DvChartPlotRuleGeneralContext; }
		}

		#endregion
	}
}
