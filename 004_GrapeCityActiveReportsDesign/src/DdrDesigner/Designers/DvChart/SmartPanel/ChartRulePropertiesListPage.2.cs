/*
 * Lists the rule properties of the rule selected in an owning rules list page and edits the
 * selected entry. A ListBoxEx bound to the rule's RuleProperties sits in a group with a
 * CollectionToolbar, which is handed this page and its add, delete and move members. Below the
 * list, two editors show the selected entry's TargetProperty and its value; the value editor is
 * rebuilt whenever the target changes. Two flags drive whether each selection change builds,
 * rebinds or discards controls: _isInitialized for the list and _isEditorsInitialized for the
 * editors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using Font = System.Drawing.Font;
using System.Collections;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartRulePropertiesListPage : ChartPageBase, ISortableCollectionWithAddEditor
	{
		#region Fields (12) 

		private ChartPlotRulesListPage _ownerList;

		private RuleDesigner _currentRule;

		private ListBoxEx _ruleProperties;

		private AssociatedControlGroup _rulePropertiesControlGroup;

		private CollectionToolbar _rulePropertiescollectionToolbar;

		private bool _isInitialized;

		private bool _isEditorsInitialized;

		private TypedValueEditor _ruleValue;

		private TypedValueEditor _targetProperty;

		private const string _targetPropertyName = "TargetProperty";

		private const string _targetPropertyValueName = "Value";

		private const string _targetPropertyStringValueName = "StringValue";

		#endregion Fields 

		#region Constructors (1) 

		public ChartRulePropertiesListPage(DvChartDesigner designer, ChartPlotRulesListPage ownerList)
			: base(designer, "RuleProperties_Panel")
		{
			_ownerList = ownerList;
			_ownerList.SelectedRuleChanged += OnSelectedRuleChanged;
			_currentRule = _ownerList.SelectedRule;
			if (_currentRule != null)
			{
				InitializeComponent();
				// Editors are created only when the rule already has entries, since
				// SelectedRuleProperty returns null for an empty list.
				if (_currentRule != null && _currentRule.RuleProperties.Count > 0)
				{
					InitializeEditors();
				}
			}
		}

		#endregion Constructors 

		#region Methods (10) 

		// Private Methods (9) 

		private ComponentProperty CreateRuleValueComponentProperty()
		{
			// X and Y axis targets bind the value editor to StringValue; every other target binds
			// it to Value.
			if (SelectedRuleProperty.Component.TargetProperty == TargetProperty.YAxis || SelectedRuleProperty.Component.TargetProperty == TargetProperty.XAxis)
			{
				return ComponentProperty.Create(SelectedRuleProperty, _targetPropertyStringValueName);
			}
			return ComponentProperty.Create(SelectedRuleProperty, _targetPropertyValueName);
		}

		private void DiscardComponent()
		{
			// The handler is unhooked before the list box is cleared away. Both flags are reset
			// because Controls.Clear also removes the editors, so the next rule rebuilds list and
			// editors.
			_ruleProperties.SelectedIndexChanged -= OnSelectedRulePropertyIndexChanged;
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
			}
			_isInitialized = false;
			_isEditorsInitialized = false;
		}

		private void DiscardEditors()
		{
			// Only the two editors are removed; the list group stays in place.
			_targetProperty.ValueChanged -= OnSelectedRulePropertyTargetChanged;
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Remove(_ruleValue);
				Controls.Remove(_targetProperty);
			}
			_isEditorsInitialized = false;
		}

		private void InitializeComponent()
		{
			_ruleProperties = new ListBoxEx(ServiceProvider, null);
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
			_isInitialized = true;
		}

		private void InitializeEditors()
		{
			_ruleValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TargetPropertyValueLabel, CreateRuleValueComponentProperty());
			_targetProperty = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TargetPropertyLabel, SelectedRuleProperty, _targetPropertyName);
			// The value editor's bound property depends on the target, so target changes are
			// watched in order to rebuild it.
			_targetProperty.ValueChanged += OnSelectedRulePropertyTargetChanged;
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Add(_targetProperty);
				Controls.Add(_ruleValue);
			}
			_isEditorsInitialized = true;
		}

		private void OnSelectedRuleChanged(object sender, EventArgs e)
		{
			_currentRule = _ownerList.SelectedRule;
			if (_currentRule != null && _isInitialized)
			{
				// The selection is cleared and the list rebound to the new rule's entries. The
				// editors are then rebuilt, rebound or discarded for whatever entry
				// SelectedRuleProperty now yields.
				_ruleProperties.ClearSelected();
				_ruleProperties.DataSource = _currentRule.RuleProperties;
				OnSelectedRulePropertyChanged();
			}
			else if (_currentRule != null && !_isInitialized)
			{
				// Unlike the constructor, this path builds only the list; the editors follow from
				// the next call to OnSelectedRulePropertyChanged.
				InitializeComponent();
			}
			else if (_currentRule == null && _isInitialized)
			{
				DiscardComponent();
			}
		}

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
			// ItemChanged is raised after every call, including the case where there is neither an
			// entry nor editors.
			OnItemChanged();
		}

		private void OnSelectedRulePropertyIndexChanged(object sender, EventArgs e)
		{
			OnSelectedRulePropertyChanged();
		}

		private void OnSelectedRulePropertyTargetChanged(object sender, EventArgs e)
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Remove(_ruleValue);
				// A new editor is created because CreateRuleValueComponentProperty may now pick a
				// different property, StringValue or Value, for the new target.
				_ruleValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TargetPropertyValueLabel, CreateRuleValueComponentProperty());
				Controls.Add(_ruleValue);
			}
		}

		// Public Properties (1) 

		public RulePropertyDesigner SelectedRuleProperty
		{
			get
			{
				// An index of -1 with a non-empty list falls back to the first entry. For example,
				// with 3 entries index -1 gives entry 0 and index 2 gives entry 2, while a null or
				// empty list gives null.
				var index = _ruleProperties.SelectedIndex;
				var sourceList = _currentRule.RuleProperties;
				if (sourceList == null || sourceList.Count == 0 || index > sourceList.Count)
				{
					return null;
				}
				if (index == -1 && sourceList.Count > 0)
				{
					return sourceList[0];
				}
				return sourceList[index];
			}
		}

		#endregion Methods 
		public override Guid UserContext
		{
			get { return DesignerActionPageUserContext.Resources.DvChartPlotRulePropertiesContext; }
		}

		#region ISortableCollectionWithAddEditor 

		public void MoveUp()
		{
			if (!CanMoveUp)
			{
				return;
			}
			int index = _ruleProperties.SelectedIndex;
			// BeginUpdate holds list box repainting during the move; the finally block ends it
			// even if the move throws.
			_ruleProperties.BeginUpdate();
			try
			{
				var entry = _currentRule.RuleProperties[index];
				_currentRule.RuleProperties.MoveUpWithNotify(entry, index);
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
			{
				return;
			}
			int index = _ruleProperties.SelectedIndex;
			_ruleProperties.BeginUpdate();
			try
			{
				var entry = _currentRule.RuleProperties[index];
				_currentRule.RuleProperties.MoveDownWithNotify(entry, index);
				OnSelectedRulePropertyChanged();
			}
			finally
			{
				_ruleProperties.EndUpdate();
			}
		}

		public bool CanMoveUp
		{
			get
			{
				return _ruleProperties.SelectedIndex > 0;
			}
		}

		public bool CanMoveDown
		{
			get
			{
				// For example, with 3 items an entry at index 2 cannot move down.
				return _ruleProperties.SelectedIndex < _ruleProperties.Items.Count - 1;
			}
		}

		#endregion ISortableCollectionEditor 

		#region ICollectionWithAddEditor 

		public void AddItem()
		{
			_ruleProperties.BeginUpdate();
			try
			{
				_currentRule.RuleProperties.AddWithNotify();
				// The last row is selected so the editors bind to the entry in the final position.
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
			if (!CanDelete)
			{
				return;
			}
			int index = _ruleProperties.SelectedIndex;
			_ruleProperties.BeginUpdate();
			try
			{
				var entry = _currentRule.RuleProperties[index];
				_currentRule.RuleProperties.RemoveWithNotify(entry);
				// After removal the selection stays at the same index if one is still there,
				// otherwise moves to the new last row, or becomes -1 when the list is empty.
				// Deleting index 2 of 3 leaves 2 items, so the selection moves to 1. Deleting
				// index 0 of 3 keeps index 0, now the former second entry.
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

		public bool CanDelete
		{
			get
			{
				return _ruleProperties.SelectedIndex >= 0;
			}
		}

		#endregion ICollectionEditor 
		/// <summary>
		/// Reads the current rule, so a rule must be selected.
		/// </summary>
		public ICollection GetEntries()
		{
			return _currentRule.RuleProperties;
		}

		public event EventHandler ItemChanged;

		void OnItemChanged()
		{
			if (ItemChanged != null)
				ItemChanged(this, EventArgs.Empty);
		}

		#region Dispose 

		protected override void Dispose(bool disposing)
		{
			// Guarded because the list box exists only once a rule has been selected.
			if (_ruleProperties != null)
			{
				_ruleProperties.SelectedIndexChanged -= OnSelectedRulePropertyIndexChanged;
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
