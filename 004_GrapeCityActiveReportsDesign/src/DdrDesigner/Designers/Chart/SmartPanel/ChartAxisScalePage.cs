using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    /// <summary>
    /// Scale page for the minimum, maximum and logarithmic settings. The category axis also gets
    /// the numeric-or-time toggle.
    /// </summary>
    internal class ChartAxisScalePage : ChartAxisPageBase
    {
        // The UI components, which will be shown on the page;
        private TypedValueEditor _typedValueMinimum;
        private TypedValueEditor _typedValueMaximum;
        private TypedValueEditor _typedValueLogarithmic;
        private TypedValueEditor _typedValueNumeric;
        private ChildPanelHeadingLabel _headingLabel;

        /// <summary>
        /// Initializes a new instance of <see cref="ChartAxisScalePage"/> class.
        /// </summary>
        /// <param name="chartDesigner">Chart designer.</param>
        public ChartAxisScalePage(ChartDesigner chartDesigner)
            : this(chartDesigner, false)
        {
        }


        /// <summary>
        /// Initializes a new instance of <see cref="ChartAxisScalePage"/> class.
        /// </summary>
        /// <param name="chartDesigner">Chart designer.</param>
        /// <param name="isCategoryAxis"><c>True</c> when it is category axis.</param>
        public ChartAxisScalePage(ChartDesigner chartDesigner, bool isCategoryAxis)
            : base(chartDesigner, isCategoryAxis, "Scale_Panel")
        {
            // The base constructor has already picked the axis, so the editors bind at once.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            _typedValueMinimum = new TypedValueEditor(ServiceProvider,
                LayoutStyle.LabelAbove, ChartAxes.ChartAxisScaleMinimumLabel,
                SelectedAxis, "Min");

            _typedValueMaximum = new TypedValueEditor(ServiceProvider,
                LayoutStyle.LabelAbove, ChartAxes.ChartAxisScaleMaximumLabel,
                SelectedAxis, "Max");

            _typedValueLogarithmic = new TypedValueEditor(ServiceProvider,
                LayoutStyle.NoLabel, ChartAxes.ChartAxisScaleLogarithmicLabel,
                SelectedAxis, "LogScale");

            if (IsXAxis)
            {
                _typedValueNumeric = new TypedValueEditor(ServiceProvider,
                    LayoutStyle.NoLabel, ChartAxes.ChartAxisScaleNumericOrTimeLabel,
                    SelectedAxis, "Scalar");
            }

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

            using(new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
            {
                Controls.Clear();

                _headingLabel.Text = ChartAxes.AxisScaleTitle;

                Controls.Add(_headingLabel);
                Controls.Add(_typedValueMinimum);
                Controls.Add(_typedValueMaximum);
                Controls.Add(_typedValueLogarithmic);

                if (IsXAxis)
                {
                    Controls.Add(_typedValueNumeric);
                }
            }
        }

        /// <summary>
        /// Gets the context for the page.
        /// </summary>
        public override Guid UserContext
        {
            get
            {
                return IsXAxis ? SmartPanelContexts.ChartXAxisSPScaleContext : SmartPanelContexts.ChartYAxisSPScaleContext;
            }
        }

        /// <summary>
        /// Notifies the presence of changing a selected axis.
        /// </summary>
        protected override void OnSelectedAxisChanged()
        {
            // Bind the controls of current page to the member of selected axis.
            _typedValueMinimum.ComponentProperty = ComponentProperty.Create(SelectedAxis, "Min");
            // Scalar is rebound as well, so the numeric editor follows the selected axis.
            _typedValueMaximum.ComponentProperty = ComponentProperty.Create(SelectedAxis, "Max");
            _typedValueLogarithmic.ComponentProperty = ComponentProperty.Create(SelectedAxis, "LogScale");
            if (IsXAxis)
            {
                _typedValueNumeric.ComponentProperty = ComponentProperty.Create(SelectedAxis, "Scalar");
            }
        }
    }
}
