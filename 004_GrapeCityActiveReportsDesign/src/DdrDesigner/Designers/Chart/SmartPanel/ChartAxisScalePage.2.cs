/*
 * Builds the "Scale" page of a chart axis smart panel, with editors for the Min, Max and LogScale
 * properties of SelectedAxis. A Scalar editor is added only for the category (X) axis.
 * OnSelectedAxisChanged reuses the editors and rebinds Min, Max and LogScale to the new axis.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal partial class ChartAxisScalePage : ChartAxisPageBase
    {
        /// <summary>
        /// The single-argument form builds the value-axis page, so no Scalar editor is created.
        /// </summary>
        public ChartAxisScalePage(ChartDesigner chart) : this(chart, false)
        {
        }

        public ChartAxisScalePage(ChartDesigner chart, bool isCategoryAxis) : base(chart, isCategoryAxis, "Scale_Panel")
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            _typedValueMinimum = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ChartAxesSmartPanel.ChartAxisScaleMinimumLabel, SelectedAxis, nameof(GrapeCity.ActiveReports.PageReportModel.Axis.Min));
            _typedValueMaximum = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ChartAxesSmartPanel.ChartAxisScaleMaximumLabel, SelectedAxis, nameof(GrapeCity.ActiveReports.PageReportModel.Axis.Max));
            _typedValueLogarithmic = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, ChartAxesSmartPanel.ChartAxisScaleLogarithmicLabel, SelectedAxis, nameof(GrapeCity.ActiveReports.PageReportModel.Axis.LogScale));
            if (IsXAxis)
            {
                _typedValueNumeric = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, ChartAxesSmartPanel.ChartAxisScaleNumericOrTimeLabel, SelectedAxis, nameof(GrapeCity.ActiveReports.PageReportModel.Axis.Scalar));
            }
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _headingLabel.Text = ChartAxesSmartPanel.AxisScaleTitle;

                Controls.Add(_headingLabel);
                Controls.Add(_typedValueMinimum);
                Controls.Add(_typedValueMaximum);
                Controls.Add(_typedValueLogarithmic);
                if (IsXAxis)
                    Controls.Add(_typedValueNumeric);
            }
        }

        /// <summary>
        /// The smart panel context is chosen by axis kind, giving the X and Y scale pages distinct
        /// contexts.
        /// </summary>
        public override Guid UserContext => IsXAxis ? Win.Internal.SmartPanelContexts.ChartXAxisSPScaleContext : Win.Internal.SmartPanelContexts.ChartYAxisSPScaleContext;

        protected override void OnSelectedAxisChanged()
        {
            _typedValueMinimum.ComponentProperty = ComponentProperty.Create(SelectedAxis, nameof(GrapeCity.ActiveReports.PageReportModel.Axis.Min));
            _typedValueMaximum.ComponentProperty = ComponentProperty.Create(SelectedAxis, nameof(GrapeCity.ActiveReports.PageReportModel.Axis.Max));
            _typedValueLogarithmic.ComponentProperty = ComponentProperty.Create(SelectedAxis, nameof(GrapeCity.ActiveReports.PageReportModel.Axis.LogScale));
        }
    }
}
