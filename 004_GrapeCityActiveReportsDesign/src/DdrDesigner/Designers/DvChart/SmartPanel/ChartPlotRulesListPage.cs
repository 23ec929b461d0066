/*
 * Manages the rules list of the chart's selected plot. It shows the rules in a list group, with a
 * child panel below it that is enabled only while rules exist. Each selection change raises
 * SelectedRuleChanged and then ItemChanged; ChartRuleGeneralPage listens for the first to rebind
 * its editors. Move, add and delete go through the rule collection's notifying methods and then
 * set the list selection. Layout places the child panel under the list group, fills the rest of
 * the page with it, and caches the resulting size until the next layout pass.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal partial class ChartPlotRulesListPage : ChartPageBase, ISortableCollectionWithAddEditor
    {
        public ChartPlotRulesListPage(DvChartDesigner designer) :
            base(designer, "PlotRules_Panel")
        {
            _cachedSize = Size.Empty;
            _rules = this.ChartDesigner.SelectedPlot.Config.Rules;
            this.InitializeComponent();

            // The child panel is enabled only when rules exist; AddItem and Delete switch it on
            // and off after that.
            if (_rules.Count > 0)
                _childPanel.Enabled = true;

            this.VisibleChanged += new EventHandler(this.OnVisibleChanged);
        }

        private void OnVisibleChanged(object sender, EventArgs e)
        {
            if (_rulesList.Items.Count > 0)
            {
                // Showing the page selects the first rule, so the detail page bound to
                // SelectedRuleChanged shows it.
                _rulesList.SelectedIndex = 0;
                this.OnSelectedRuleChanged();
            }
        }

        public event EventHandler SelectedRuleChanged;

        private void OnSelectedRuleIndexChanged(object sender, EventArgs e)
        {
             this.OnSelectedRuleChanged();
        }

        private void OnSelectedRuleChanged()
        {
            // Detail listeners are told first, so they rebind before anything reacting to
            // ItemChanged runs.
            if (this.SelectedRuleChanged != null)
                this.SelectedRuleChanged(this, EventArgs.Empty);
            this.OnItemChanged();
        }

        private void OnItemChanged()
        {
            if (ItemChanged != null)
                ItemChanged(this, EventArgs.Empty);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            // Layout can arrive before InitializeComponent has created the list, so it does
            // nothing until then.
            if (_rulesList == null)
                return;

            // The cached size is cleared on every layout pass, so DoLayout always recomputes the
            // bounds.
            _cachedSize = Size.Empty;

            this.DoLayout();
        }

        private Size DoLayout()
        {
            if (_cachedSize == Size.Empty)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // top
                    int gap = LayoutUtils.GetGap(this.ControlRendering, _rulesControlGroup, _childPanel);
                    // For example, if the group's bottom is 40 and the gap is 4, the panel starts
                    // at 50. With an indention of 8 in a 300x200 client area, its bounds are (8,
                    // 50, 292, 150), and the cached size becomes 300x200.
                    int top = _rulesControlGroup.Bottom + gap + 6;

                    // Layout child panel
                    int indention = LayoutUtils.GetIndention(this.ControlRendering, _childPanel);
                    _childPanel.SetBounds(indention, top, this.ClientSize.Width - indention,
                    this.ClientSize.Height - top);

                    top = _childPanel.Bottom;

                    _cachedSize = new Size(this.ClientSize.Width, top);
                }
            }

            return _cachedSize;
        }

        public RuleDesigner SelectedRule
        {
            get
            {
                // With no selection (index -1) and at least one rule, the first rule is returned,
                // so the detail page has a rule to bind to.
                int index = _rulesList.SelectedIndex;
                if (_rules == null || _rules.Count == 0 || index > _rules.Count)
                {
                    return null;
                }
                else
                {
                    if (index == -1 && _rules.Count > 0)
                    {
                        return _rules[0];
                    }
                    else
                    {
                        return _rules[index];
                    }

                }
            }
        }


        public override Guid UserContext
        {
            get { return SmartPanelContexts.DvChartPlotRuleListContext; }
        }

        public void MoveUp()
        {
            // CanMoveUp is false at index 0 or with no selection.
            if (!this.CanMoveUp)
                return;
            int index = _rulesList.SelectedIndex;
            _rulesList.BeginUpdate();

            try
            {
                // The list's redraw is suspended while the collection moves the rule, and the
                // finally block resumes it.
                RuleDesigner selectedItem = _rules[_rulesList.SelectedIndex];
                _rules.MoveUpWithNotify(selectedItem, index);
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
            int index = _rulesList.SelectedIndex;
            _rulesList.BeginUpdate();

            try
            {
                var selectedItem = _rules[_rulesList.SelectedIndex];

                _rules.MoveDownWithNotify(selectedItem, index);
                OnSelectedRuleChanged();
            }
            finally
            {
                _rulesList.EndUpdate();
            }
        }

        public bool CanMoveUp => _rulesList.SelectedIndex > 0;

        /// <summary>
        /// Unlike CanMoveUp, this also excludes -1, so moving down needs a selection and an item
        /// below it.
        /// </summary>
        public bool CanMoveDown => _rulesList.SelectedIndex >= 0 && _rulesList.SelectedIndex < _rulesList.Items.Count - 1;

        public void AddItem()
        {
            // There is no CanAdd check here; adding is always allowed.
            _rulesList.BeginUpdate();

            try
            {
                _rules.AddWithNotify();

                // The new rule is taken to be last, so it is selected and SelectedRuleChanged lets
                // the detail page bind to it.
                _rulesList.SelectedIndex = _rulesList.Items.Count - 1;
                this.OnSelectedRuleChanged();
            }
            finally
            {
                _rulesList.EndUpdate();
            }
            // The child panel is enabled only after the list has updated, because by then it holds
            // at least one rule.
            if (_rulesList.Items.Count > 0)
                _childPanel.Enabled = true;
        }

        public void Delete()
        {
            if (!this.CanDelete)
                return;
            int index = _rulesList.SelectedIndex;
            _rulesList.BeginUpdate();

            try
            {
                RuleDesigner rules = _rules[index];
                _rules.RemoveWithNotify(rules);

                // The selection is chosen as in the pointers page: deleting the last of 3 selects
                // the new last (index 1), a middle delete keeps the same index, and deleting the
                // only rule gives -1.
                if (_rulesList.Items.Count > 0 && index >= _rulesList.Items.Count)
                {
                    _rulesList.SelectedIndex = _rulesList.Items.Count - 1;
                }
                else
                {
                    _rulesList.SelectedIndex = _rulesList.Items.Count == 0 ? -1 : index;
                }
                this.OnSelectedRuleChanged();
            }
            finally
            {
                _rulesList.EndUpdate();
            }
            // Once no rules remain, the child panel is disabled, because there is no rule for it
            // to edit.
            if (_rulesList.Items.Count==0)
                _childPanel.Enabled = false;
        }

        public bool CanDelete => _rulesList.SelectedIndex >= 0;

        public ICollection GetEntries()
        {
            return _rules;
        }

        public event EventHandler ItemChanged;
    }
}
