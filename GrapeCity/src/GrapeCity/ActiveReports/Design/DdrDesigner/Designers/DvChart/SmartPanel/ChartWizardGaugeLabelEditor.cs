/*
 * Edits the Text of the selected plot's first custom label and shows it under a group heading.
 * When no custom label exists, one named Label is added to the plot first. The layout is rebuilt
 * by clearing and re-adding the heading and editor. While parented by a DesignerActionPage, the
 * panel listens to that page's IsActiveChanged event. It subscribes when the parent changes and
 * unsubscribes when its handle is destroyed. The handler rebuilds the editor only when no label is
 * held.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using ARDesign = GrapeCity.ActiveReports.Design;
using RD = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    /// <summary>
    /// Editing DisplayGaugeLabel groups
    /// </summary>
    internal class ChartWizardGaugeLabelEditor : ChartWizardFieldEditorBase
    {
        protected ControlGroupHeadingLabel _label;
        protected TypedValueEditor _fieldValue;
        private CustomLabelDesigner _gaugeLabel;
        /// <summary>
        /// Records whether the handler is attached, so it is detached only if it was attached.
        /// </summary>
        private bool _subscribedOnIsActive;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceProvider">ServiceProvider</param>
        /// <param name="designer">DvChartDesigner</param>
        public ChartWizardGaugeLabelEditor(IServiceProvider serviceProvider, DvChartDesigner designer) : base(serviceProvider,  designer)
        {
            // Any null link in this chain leaves the label null, which causes a label to be added.
            _gaugeLabel = ChartDesigner?.SelectedPlot?.Config?.CustomLabels.FirstOrDefault();
            _label = new ControlGroupHeadingLabel(ServiceProvider)
            {
                Text = RD.GaugeLabelLabel
            };
            if (_gaugeLabel == null)
            {
                ChartDesigner.AddCustomLabelToPlot("Label");
            }

            // The label is read again after the add so the editor binds to the newly added label.
            _gaugeLabel = ChartDesigner?.SelectedPlot?.Config?.CustomLabels.FirstOrDefault();
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AccessibleName = "LabelPanel";

            _fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, RD.ExpressionLabel, _gaugeLabel,
                "Text");
            _fieldValue.AccessibleName = "FieldValuePanel";

            RebuildLayout();
        }

        private void UnsubscribeOnIsActive()
        {
            if (_subscribedOnIsActive)
            {
                if (this.Parent is DesignerActionPage page)
                {
                    page.IsActiveChanged -= AsDesignerActionPage_IsActiveChanged;
                    _subscribedOnIsActive = false;
                }
            }
        }

        private void SubscribeOnIsActive()
        {
            // Detaching first keeps a repeated parent change from attaching the handler twice.
            UnsubscribeOnIsActive();

            if (!_subscribedOnIsActive)
            {
                if (this.Parent is DesignerActionPage page)
                {
                    page.IsActiveChanged += AsDesignerActionPage_IsActiveChanged;
                    _subscribedOnIsActive = true;
                }
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            SubscribeOnIsActive();
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
            UnsubscribeOnIsActive();
        }

        protected virtual void ArrangeItems()
        {
            if (_fieldValue != null)
            {
                var indention = LayoutUtils.GetIndention(ControlRendering, _label);
                _label.Top = 0;
                _label.Width = Width;
                _label.Left = indention;
                _fieldValue.Top = _label.Bottom;
                // The editor takes half the width less half the indent and starts at the indent.
                // The panel height ends at the editor's bottom.
                _fieldValue.Width = Width / 2 - indention / 2;
                _fieldValue.Left = indention;
                Height = _fieldValue.Bottom;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ArrangeItems();
        }

        private void AsDesignerActionPage_IsActiveChanged(object sender, EventArgs e)
        {
            // The && operator binds tighter than ||, so the handler returns when the parent is an
            // inactive page or when a label is already held. Only an active or non-page parent
            // with no label goes on to rebuild.
            if (this.Parent is DesignerActionPage page && !page.IsActive || _gaugeLabel != null)
            {
                return;
            }

            RecreateFieldValue();
            RebuildLayout();
        }

        private void RecreateFieldValue()
        {
            _fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, RD.ExpressionLabel,
                _gaugeLabel, "Text");
        }

        private void RebuildLayout()
        {
            // Children are cleared and re-added inside a SuspendLayoutTransaction on this panel,
            // so the old editor is dropped before the new one is added.
            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();
                Controls.Add(_label);
                Controls.Add(_fieldValue);
            }
        }
    }
}
