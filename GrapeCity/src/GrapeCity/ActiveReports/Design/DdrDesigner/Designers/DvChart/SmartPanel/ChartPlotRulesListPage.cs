using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using ComponentProperty = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty;
using ReportComponentPropertyEditors = GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Collections;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	/// <summary>
	/// Page listing the selected plot's conditional rules. Below the list, a child panel holds the
	/// rule editors and is enabled only while at least one rule exists.
	/// </summary>
	internal class ChartPlotRulesListPage : ChartPageBase, ISortableCollectionWithAddEditor
	{
		#region Local variables

		// This panel uses different child panel controls
		private ListBoxEx _rulesList;
		private CollectionToolbar _rulesCollectionToolbar;
		private AssociatedControlGroup _rulesControlGroup;

		private SmartPanelControl _childPanel;

		// The rules being managed by this list
		private RuleCollection _rules;

        #endregion  //Class variables

		#region ChartPlotRulesListPage

		public ChartPlotRulesListPage(DvChartDesigner chartDesigner)
			: base(chartDesigner, "PlotRules_Panel")
		{
			// The rules come from the plot selected at construction. InitializeComponent binds the
			// list to this collection, so it must be set first.
			_rules = ChartDesigner.SelectedPlot.Config.Rules;

			InitializeComponent();

			if (_rules.Count > 0)
				_childPanel.Enabled = true;

			this.VisibleChanged += OnVisibleChanged;
        }

		private void OnVisibleChanged(object sender, EventArgs e)
		{
			if (_rulesList.Items.Count > 0)
			{
				_rulesList.SelectedIndex = 0;
				OnSelectedRuleChanged();
			}
		}
		#endregion //ChartPlotRulesListPage

		#region Component Designer generated code

		/// <summary>
		///     Create all required controls and components for this page of the smart panel.
		/// </summary>
		/// <remarks>
		///     This page shows a list of chart plot rules and then a child panel with all the controls for the selected rule.
		/// </remarks>
		private void InitializeComponent()
		{
			_childPanel = new SmartPanelControl(ServiceProvider);

			// Create the collection editor child controls
			_rulesList = new ListBoxEx(ServiceProvider, null);
			_rulesList.BorderStyle = System.Windows.Forms.BorderStyle.None;
			_rulesList.IntegralHeight = false;
			_rulesList.TabIndex = 0;
			_rulesList.SelectedIndexChanged += OnSelectedRuleIndexChanged;
			// DataSource is used to ensure MRU sorting
			_rulesList.DataSource = _rules;
			_rulesCollectionToolbar = new CollectionToolbar(this, ServiceProvider);
			_rulesControlGroup = new AssociatedControlGroup(_rulesCollectionToolbar, _rulesList, ServiceProvider);
			_rulesControlGroup.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;

			// Create the property editors for the currently selected rule.
			_childPanel.WizardGroup = DvChartSmartPanelBuilder.BuildRuleChildSmartPanel(this, ChartDesigner);
			_childPanel.Style = SmartPanelStyle.DocumentView;

			_childPanel.Enabled = false;

			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();

				this.Controls.Add(_rulesControlGroup);
				this.Controls.Add(_childPanel);
			}
		}

        /// <summary>
        /// ChartRuleGeneralPage subscribes to this event to follow the selected rule.
        /// </summary>
        public event EventHandler SelectedRuleChanged;

        /// <summary>
        ///     Handle the selection change event on the list.
        /// </summary>
        private void OnSelectedRuleIndexChanged(object sender, EventArgs e)
		{
			OnSelectedRuleChanged();
		}

		private void OnSelectedRuleChanged()
		{
			if (SelectedRuleChanged != null)
				SelectedRuleChanged(this, EventArgs.Empty);

			OnItemChanged();
		}

        private EventHandler _itemChanged;

        private void OnItemChanged()
        {
            if (_itemChanged != null)
            {
                _itemChanged(this, EventArgs.Empty);
            }
        }

        private Size _cachedSize = Size.Empty;

        #endregion

        #region Public Implementation

        /// <summary>
        /// Perform standard layout.  The child panel is expanded to fill the remaining space.
        /// </summary>
        /// <param name="levent">Layout event details.</param>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            // This is a surprise, but the layout on this panel is done in designer as well as in
            // high dpi normalization. If, in designer, it returns a size that is invalid (e.g. Control.DefaultMinimumSize
            // is returned from a singular layout), then that value gets assigned to the control's MinimumSize and will
            // affect layout on everything.  This short circuit returns but leaves the size unchanged if it is called prior to the
            // control being loaded, avoiding the corruption of MinimumSize.
            if (_rulesList == null)
                return;

            // Clearing the cache forces DoLayout to recompute positions on every layout pass.
            _cachedSize = Size.Empty;

            DoLayout();
        }

        private Size DoLayout()
        {
            if (_cachedSize == Size.Empty)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    int gap = LayoutUtils.GetGap(ControlRendering, _rulesControlGroup, _childPanel);
                    // The extra 6 pixels widen the gap between the list group and the child panel.
                    // For example, with the list bottom at 120 and a gap of 4, the panel starts at
                    // y 130.
                    int posY = _rulesControlGroup.Bottom + gap + 6;
                    int indent = LayoutUtils.GetIndention(ControlRendering, _childPanel);
                    // The child panel fills the width after the indent and all the height below
                    // posY.
                    _childPanel.SetBounds(indent, posY, ClientSize.Width - indent, ClientSize.Height - posY);

                    posY = _childPanel.Bottom;

                    // The cached size is the client width by the child panel's bottom edge.
                    _cachedSize = new Size(ClientSize.Width, posY);
                }
            }

            return _cachedSize;
        }

        /// <summary>
        /// Get the rule designer that is currently selected.
        /// </summary>
        public RuleDesigner SelectedRule
		{
			get
			{
				int index = _rulesList.SelectedIndex;
				// Fail safe
				if (_rules == null || _rules.Count == 0 || index >= _rules.Count)
					return null;
				if (index == -1 && _rules.Count > 0)
					return _rules[0];
				return _rules[index];
			}
		}

        #endregion

        #region Chart Helpers

        public override Guid UserContext
        {
            get
            {
                return SmartPanelContexts.DvChartPlotRuleListContext;
            }
        }

        #endregion

        #region IControllableAddEditor Members

        public void MoveUp()
		{
			if (!this.CanMoveUp)
				return;

			int nSelectedIndex = _rulesList.SelectedIndex;

			_rulesList.BeginUpdate();

			try
			{
				RuleDesigner rule = _rules[_rulesList.SelectedIndex];
				_rules.MoveUpWithNotify(rule, nSelectedIndex);
				OnSelectedRuleChanged();
			}
			finally
			{
				_rulesList.EndUpdate();
			}
		}

		public void MoveDown()
		{
			if (!this.CanMoveDown)
				return;

			int nSelectedIndex = _rulesList.SelectedIndex;

			_rulesList.BeginUpdate();

			try
			{
				RuleDesigner rule = _rules[_rulesList.SelectedIndex];
				_rules.MoveDownWithNotify(rule, nSelectedIndex);
				OnSelectedRuleChanged();
			}
			finally
			{
				_rulesList.EndUpdate();
			}
		}

		public bool CanMoveUp
		{
			get
			{
				return _rulesList.SelectedIndex > 0;
			}
		}

		public bool CanMoveDown
		{
			get
			{
				return _rulesList.SelectedIndex >= 0 && _rulesList.SelectedIndex < _rulesList.Items.Count - 1;
			}
		}

		public void AddItem()
		{
			_rulesList.BeginUpdate();

			try
			{
				_rules.AddWithNotify();
				_rulesList.SelectedIndex = _rulesList.Items.Count - 1;
				OnSelectedRuleChanged();
			}
			finally
			{
				_rulesList.EndUpdate();
			}

			// The child panel is enabled once any rule exists, whatever state it was in before.
			if (_rulesList.Items.Count > 0)
				_childPanel.Enabled = true;
		}

		public void Delete()
		{
			if (!this.CanDelete)
				return;

			int nSelectedIndex = _rulesList.SelectedIndex;

			_rulesList.BeginUpdate();

			try
			{
				RuleDesigner rule = _rules[nSelectedIndex];
				_rules.RemoveWithNotify(rule);

				// Deleting the last row selects the new last row. Otherwise the same index is
				// kept, which now holds the following rule.
				if (_rulesList.Items.Count > 0 && nSelectedIndex >= _rulesList.Items.Count)
					_rulesList.SelectedIndex = _rulesList.Items.Count - 1;
				else
					_rulesList.SelectedIndex = _rulesList.Items.Count == 0 ? -1 : nSelectedIndex;

				OnSelectedRuleChanged();
			}
			finally
			{
				_rulesList.EndUpdate();
			}

			// With no rules left the editors have nothing to bind to, so the child panel is
			// disabled.
			if (_rulesList.Items.Count == 0)
				_childPanel.Enabled = false;
		}

		public bool CanDelete
		{
			get { return _rulesList.SelectedIndex >= 0; }
		}

		public ICollection GetEntries()
		{
			return _rules;
		}

		public event EventHandler ItemChanged
		{
			add
			{
				_itemChanged += value;
			}
			remove
			{
				_itemChanged -= value;
			}
		}

        #endregion

        #region Dispose

        /// <summary>
        ///     Perform component clean up.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			// Clearing the event drops subscriber pages such as ChartRuleGeneralPage so they are
			// not called after disposal.
			SelectedRuleChanged = null;
			_rulesList.SelectedIndexChanged -= OnSelectedRuleIndexChanged;
            base.Dispose(disposing);
		}
		#endregion //Dispose
	}
}
