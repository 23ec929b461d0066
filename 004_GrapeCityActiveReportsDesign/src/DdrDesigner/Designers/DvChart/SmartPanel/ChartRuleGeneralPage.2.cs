/*
 * Shows a smart-panel page with two label-above editors bound to the "Name" and "Condition"
 * properties of the rule selected in an owning rules list page. It follows that list through its
 * SelectedRuleChanged event: the editors are built on the first non-null selection, rebound to
 * each later rule, and the controls are cleared when the selection becomes null.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using Font = System.Drawing.Font;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartRuleGeneralPage : ChartPageBase
	{
		#region Fields (7) 

		private const string _conditionPropertyName = "Condition";

		private const string _namePropertyName = "Name";

		private ChartPlotRulesListPage _ownerList;

		private TypedValueEditor _ruleCondition;

		private TypedValueEditor _ruleName;

		private RuleDesigner _currentRule;

		/// <summary>
		/// True while the two editors are in Controls; OnSelectedRuleChanged reads it to choose
		/// between building, rebinding and discarding.
		/// </summary>
		private bool _isInitialized;

		#endregion Fields 

		#region Constructors (1) 

		public ChartRuleGeneralPage(DvChartDesigner designer, ChartPlotRulesListPage ownerList)
			: base(designer, "RuleGeneral_Panel")
		{
			_ownerList = ownerList;
			_ownerList.SelectedRuleChanged += OnSelectedRuleChanged;
			_currentRule = ownerList.SelectedRule;
			if (_currentRule != null)
			{
				InitializeComponent();
			}
		}

		#endregion Constructors 

		#region Methods (4) 

		// Private Methods (4) 

		private void DiscardComponent()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
			}
			_isInitialized = false;
		}

		private void InitializeComponent()
		{
			_ruleCondition = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ConditionLabel, _currentRule, _conditionPropertyName);
			_ruleName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.DataFieldValueNameLabel, _currentRule, _namePropertyName);
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				Controls.Add(_ruleName);
				Controls.Add(_ruleCondition);
			}
			_isInitialized = true;
		}

		private void OnSelectedRuleChanged(object sender, EventArgs e)
		{
			_currentRule = _ownerList.SelectedRule;
			// A rule with no editors builds them, and a rule with editors only swaps each editor's
			// ComponentProperty so the controls are reused. No rule while editors exist clears
			// them. No rule and no editors does nothing.
			if (_currentRule != null && !_isInitialized)
			{
				InitializeComponent();
			}
			else if (_currentRule != null && _isInitialized)
			{
				_ruleCondition.ComponentProperty = ComponentProperty.Create(_currentRule, _conditionPropertyName);
				_ruleName.ComponentProperty = ComponentProperty.Create(_currentRule, _namePropertyName);
			}
			else if (_currentRule == null && _isInitialized)
			{
				DiscardComponent();
			}
		}

		#endregion Methods 
		public override Guid UserContext
		{
			get { return DesignerActionPageUserContext.Resources.DvChartPlotRuleGeneralContext; }
		}
	}
}
