/*
 * Edits the rules of the designer's selected plot. A bordered group holds a collection toolbar and
 * a list box bound to the plot's rule collection, and a child smart panel built by
 * DvChartSmartPanelBuilder sits below it. The child panel is enabled only while at least one rule
 * exists; the constructor, AddItem and Delete switch it on or off. Selection changes from the
 * list, a move, an add, a delete or a visibility change all raise SelectedRuleChanged and then
 * ItemChanged, while OnLayout recomputes the child panel's bounds from the list group's position.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartPlotRulesListPage : ChartPageBase, ISortableCollectionWithAddEditor
    {
        private ListBoxEx _rulesList;
        private CollectionToolbar _rulesCollectionToolbar;
        private AssociatedControlGroup _rulesControlGroup;
        private SmartPanelControl _childPanel;
        private RuleCollection _rules;
        /// <summary>
        /// Size.Empty marks the layout as stale; DoLayout recomputes only in that case and
        /// otherwise returns the stored size.
        /// </summary>
        private Size _cachedSize = Size.Empty;
        public ChartPlotRulesListPage(DvChartDesigner designer)
            : base(designer, "PlotRules_Panel")
        {
            this._rules = this.ChartDesigner.SelectedPlot.Config.Rules;
            this.InitializeComponent();
            // The child panel starts disabled in InitializeComponent and is enabled here only when
            // rules already exist.
            if (this._rules.Count > 0)
                this._childPanel.Enabled = true;
            this.VisibleChanged += new EventHandler(this.OnVisibleChanged);
        }

        private void OnVisibleChanged(object sender, EventArgs e)
        {

            // Each time visibility changes and rules exist, the selection resets to the first rule
            // and listeners are notified, even if index 0 was already selected.
            if (this._rulesList.Items.Count <= 0)
                return;
            this._rulesList.SelectedIndex = 0;
            this.OnSelectedRuleChanged();
        }
        private void InitializeComponent()
        {
            this._childPanel = new SmartPanelControl(this.ServiceProvider);
            this._rulesList = new ListBoxEx(this.ServiceProvider);
            this._rulesList.BorderStyle = BorderStyle.None;
            this._rulesList.IntegralHeight = false;
            this._rulesList.TabIndex = 0;
            this._rulesList.SelectedIndexChanged += new EventHandler(this.OnSelectedRuleIndexChanged);
            this._rulesList.DataSource = (object)this._rules;
            this._rulesCollectionToolbar = new CollectionToolbar((INonSortableCollectionEditor)this, this.ServiceProvider);
            this._rulesControlGroup = new AssociatedControlGroup((Control)this._rulesCollectionToolbar, (Control)this._rulesList, this.ServiceProvider);
            this._rulesControlGroup.BorderStyle = BorderStyle.FixedSingle;
            this._childPanel.WizardGroup = DvChartSmartPanelBuilder.BuildRuleChildSmartPanel(this, this.ChartDesigner);
            this._childPanel.Style = SmartPanelStyle.DocumentView;
            this._childPanel.Enabled = false;
            using (new SuspendLayoutTransaction((Control)this))
            {
                this.Controls.Clear();
                this.Controls.Add((Control)this._rulesControlGroup);
                this.Controls.Add((Control)this._childPanel);
            }
        }

        public event EventHandler SelectedRuleChanged;

        private void OnSelectedRuleIndexChanged(object sender, EventArgs e)
        {
            this.OnSelectedRuleChanged();
        }

        private void OnSelectedRuleChanged()
        {
            // SelectedRuleChanged is always raised before ItemChanged.
            if (this.SelectedRuleChanged != null)
                this.SelectedRuleChanged((object)this, EventArgs.Empty);
            this.OnItemChanged();
        }

        private void OnItemChanged()
        {
            if (this.ItemChanged == null)
                return;
            this.ItemChanged((object)this, EventArgs.Empty);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // Returns early until InitializeComponent has created the list.
            if (this._rulesList == null)
                return;
            // Clearing the cache makes DoLayout recompute on every layout pass.
            this._cachedSize = Size.Empty;
            this.DoLayout();
         }

        private Size DoLayout()
        {
            if (this._cachedSize == Size.Empty)
            {
                using (new SuspendLayoutTransaction((Control)this, true))
                {
                    int gap = LayoutUtils.GetGap(this.ControlRendering, this._rulesControlGroup, this._childPanel);
                    // The child panel starts gap + 6 pixels below the list group and fills the
                    // rest of the client area to the right of its indention. For example, a group
                    // bottom of 120, a gap of 4 and an indention of 8 in a 300x500 client give
                    // bounds (8, 130, 292, 370) and a cached size of 300x500.
                    int num1 = this._rulesControlGroup.Bottom + gap + 6;
                    int indention = LayoutUtils.GetIndention(this.ControlRendering, this._childPanel);
                    this._childPanel.SetBounds(indention, num1, this.ClientSize.Width - indention, this.ClientSize.Height - num1);
                    int num2 = this._childPanel.Bottom;
                    this._cachedSize = new Size(this.ClientSize.Width, num2);
                }
            }
            return this._cachedSize;
        }

        public RuleDesigner SelectedRule
        {
            get
            {
                int selectedIndex = this._rulesList.SelectedIndex;
                if (this._rules == null || this._rules.Count == 0 || selectedIndex > this._rules.Count)
                    return (RuleDesigner)null;
                // With rules present but nothing selected, the first rule is returned.
                if (selectedIndex == -1 && this._rules.Count > 0)
                    return this._rules[0];
                return this._rules[selectedIndex];
            }
        }

        public override Guid UserContext
        {
            get
            {
                return GrapeCity.ActiveReports.Design.Win.Internal.be.DvChartPlotRuleListContext;
            }
        }

        public void MoveUp()
        {
            if (!this.CanMoveUp)
                return;
            // CanMoveUp ensures that this index is above 0; the rule and its current index are
            // both passed on.
            int selectedIndex = this._rulesList.SelectedIndex;
            this._rulesList.BeginUpdate();
            try
            {
                RuleDesigner rule = this._rules[this._rulesList.SelectedIndex];
                this._rules.MoveUpWithNotify(rule, selectedIndex);
                this.OnSelectedRuleChanged();
            }
            finally
            {
                this._rulesList.EndUpdate();
            }
        }

        public void MoveDown()
        {
            if (!this.CanMoveDown)
                return;
            int selectedIndex = this._rulesList.SelectedIndex;
            this._rulesList.BeginUpdate();
            try
            {
                RuleDesigner rule = this._rules[this._rulesList.SelectedIndex];
                this._rules.MoveDownWithNotify(rule, selectedIndex);
                this.OnSelectedRuleChanged();
            }
            finally
            {
                this._rulesList.EndUpdate();
            }
        }

        public bool CanMoveUp
        {
            get
            {
                // False for index 0 (already first) and for -1 (nothing selected).
                return this._rulesList.SelectedIndex > 0;
            }
        }

        public bool CanMoveDown
        {
            get
            {
                // False when no rule is selected or the last rule is selected.
                return this._rulesList.SelectedIndex >= 0 && this._rulesList.SelectedIndex < this._rulesList.Items.Count - 1;
            }
        }

        public void AddItem()
        {
            this._rulesList.BeginUpdate();
            try
            {
                this._rules.AddWithNotify();
                // Selects the last list entry, e.g. index 2 when a third rule is added.
                this._rulesList.SelectedIndex = this._rulesList.Items.Count - 1;
                this.OnSelectedRuleChanged();
            }
            finally
            {
                this._rulesList.EndUpdate();
            }
            // Enables the child panel once the list holds any entry.
            if (this._rulesList.Items.Count <= 0)
                return;
            this._childPanel.Enabled = true;
        }

        public void Delete()
        {
            if (!this.CanDelete)
                return;
            int selectedIndex = this._rulesList.SelectedIndex;
            this._rulesList.BeginUpdate();
            try
            {
                RuleDesigner rule = this._rules[selectedIndex];
                this._rules.RemoveWithNotify(rule);
                // A position past the new end moves to the new last entry, other positions are
                // kept, and an empty list gets -1; e.g. deleting index 1 of two rules selects
                // index 0.
                if (this._rulesList.Items.Count > 0 && selectedIndex >= this._rulesList.Items.Count)
                    this._rulesList.SelectedIndex = this._rulesList.Items.Count - 1;
                else
                    this._rulesList.SelectedIndex = this._rulesList.Items.Count == 0 ? -1 : selectedIndex;
                this.OnSelectedRuleChanged();
            }
            finally
            {
                this._rulesList.EndUpdate();
            }
            // Once no rules remain, the child panel is disabled again.
            if (this._rulesList.Items.Count != 0)
                return;
            this._childPanel.Enabled = false;
        }

        public bool CanDelete
        {
            get
            {
                return this._rulesList.SelectedIndex >= 0;
            }
        }

        public System.Collections.ICollection GetEntries()
        {
            // Returns the live rule collection, not a copy.
            return (System.Collections.ICollection)this._rules;
        }

        public event EventHandler ItemChanged;

        protected override void Dispose(bool disposing)
        {
            // Drops all SelectedRuleChanged subscribers and the list handler before the base class
            // disposes; ItemChanged subscribers stay attached.
            this.SelectedRuleChanged = (EventHandler)null;
            this._rulesList.SelectedIndexChanged -= new EventHandler(this.OnSelectedRuleIndexChanged);
            base.Dispose(disposing);
        }
    }
}
