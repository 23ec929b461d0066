/*
 * Edits an axis's scale: minimum, maximum and logarithmic scaling, plus a numeric-or-time setting
 * on category (X) axis pages only. Each editor is created bound to the initial SelectedAxis.
 * OnSelectedAxisChanged points the same editors at the new axis instead of recreating the
 * controls. The one-argument constructor builds a value-axis page.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using Res = GrapeCity.ActiveReports.Design.Resources.ChartAxesSmartPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal class ChartAxisScalePage : ChartAxisPageBase
    {
        private TypedValueEditor _typedValueMinimum;
        private TypedValueEditor _typedValueMaximum;
        private TypedValueEditor _typedValueLogarithmic;
        private TypedValueEditor _typedValueNumeric;
        private ChildPanelHeadingLabel _headingLabel;

        public ChartAxisScalePage(ChartDesigner chartDesigner)
            : this(chartDesigner, false)
        {
        }

        /// <summary>
        /// xAxis becomes the base's category-axis flag, which selects the axis, the extra editor
        /// and the context GUID.
        /// </summary>
        public ChartAxisScalePage(ChartDesigner chartDesigner, bool xAxis)
            : base(chartDesigner, xAxis, "Scale_Panel")
        {
            InitializeComponent();
        }

        /// <summary>
        /// On a value-axis page _typedValueNumeric is never created and stays null, so every later
        /// use of it must sit behind IsXAxis.
        /// </summary>
        private void InitializeComponent()
        {
            _typedValueMinimum = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.ChartAxisScaleMinimumLabel, SelectedAxis, "Min");
            _typedValueMaximum = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.ChartAxisScaleMaximumLabel, SelectedAxis, "Max");
            _typedValueLogarithmic = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, Res.ChartAxisScaleLogarithmicLabel, SelectedAxis, "LogScale");
            if (IsXAxis)
                _typedValueNumeric = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, Res.ChartAxisScaleNumericOrTimeLabel, SelectedAxis, "Scalar");

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();

                _headingLabel.Text = Res.AxisScaleTitle;
                Controls.Add(_headingLabel);
                Controls.Add(_typedValueMinimum);
                Controls.Add(_typedValueMaximum);
                Controls.Add(_typedValueLogarithmic);
                if (IsXAxis)
                    Controls.Add(_typedValueNumeric);
            }
        }

        /// <summary>
        /// Help and context lookup tell the X and Y scale pages apart by this GUID.
        /// </summary>
        public override Guid UserContext => IsXAxis ? SmartPanelContexts.ChartXAxisSPScaleContext : SmartPanelContexts.ChartYAxisSPScaleContext;

        protected override void OnSelectedAxisChanged()
        {
            // On an X axis page the numeric editor is rebound as well, so it follows the selected
            // axis.
            _typedValueMinimum.ComponentProperty = ComponentProperty.Create(SelectedAxis, "Min");
            _typedValueMaximum.ComponentProperty = ComponentProperty.Create(SelectedAxis, "Max");
            _typedValueLogarithmic.ComponentProperty = ComponentProperty.Create(SelectedAxis, "LogScale");
            if (IsXAxis)
                _typedValueNumeric.ComponentProperty = ComponentProperty.Create(SelectedAxis, "Scalar");
        }
    }
}
