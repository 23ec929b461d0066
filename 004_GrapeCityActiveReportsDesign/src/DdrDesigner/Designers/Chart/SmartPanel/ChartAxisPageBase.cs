using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    /// <summary>
    /// Base for the axis pages. It chooses the category axis or the value axis once in the
    /// constructor, and rebinds the page each time SelectedAxis is set to a different instance.
    /// </summary>
    internal abstract class ChartAxisPageBase : ChartPageBase
    {
        // Is it a category axis?
        private bool _isCategoryAxis;

        // The DesignAxis instance to deliver the selected axis.
        private DesignAxis _selectedAxis;

        /// <summary>
        /// Notifies the presence of changing a selected axis.
        /// </summary>
        protected abstract void OnSelectedAxisChanged();

        /// <summary>
        /// Initializes a new instance of <see cref="ChartAxisPageBase"/> class.
        /// </summary>
        /// <param name="chartDesigner">The chart designer.</param>
        /// <param name="isCategoryAxis"><c>True</c> when it is category axis.</param>
        /// <param name="panelName">A name of smart panel page.</param>
        public ChartAxisPageBase(ChartDesigner chartDesigner, bool isCategoryAxis, string panelName)
            : base(chartDesigner, panelName)
        {
            _isCategoryAxis = isCategoryAxis;
            // Builds the axis before the derived constructor body runs, so derived pages can bind
            // their editors to SelectedAxis when they are created.
            _selectedAxis = _isCategoryAxis
                ? new DesignAxis(Chart.CategoryAxis.Axis, Chart)
                : new DesignAxis(Chart.ValueAxis.Axis, Chart);
        }

        /// <summary>
        /// Gets the axis title label.
        /// </summary>
        protected string AxisTitleLabel
        {
            get
            {
                return _isCategoryAxis ? ChartAxes.ChartXAxisTitleLabel : ChartAxes.ChartYAxisTitleLabel;
            }
        }

        /// <summary>
        /// Gets the axis lablels label.
        /// </summary>
        protected string ShowAxisLabelsLabel
        {
            get
            {
                return _isCategoryAxis ? ChartAxes.ChartXAxisShowLabels : ChartAxes.ChartYAxisShowLabels;
            }
        }

        /// <summary>
        /// Gets the value that indicates whether it is X axis.
        /// </summary>
        protected bool IsXAxis
        {
            // The category axis counts as the X axis no matter how the chart is oriented;
            // IsBottomAxis follows the layout instead.
            get
            {
                return _isCategoryAxis;
            }
        }

        /// <summary>
        /// Gets the value that indicates whether it is bottom axis.
        /// </summary>
        protected bool IsBottomAxis
        {
            get
            {
                // The XOR flips the answer for Bar charts, where the value axis runs along the
                // bottom: for example, a Column chart's category axis gives false ^ true = true.
                return ((Chart.Type == ChartType.Bar) ^ _isCategoryAxis);
            }
        }

        /// <summary>
        /// Gets or sets selected axis.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DesignAxis SelectedAxis
        {
            get { return _selectedAxis; }
            set
            {
                // Compares by reference, so assigning an equal but separate axis still triggers a
                // rebind.
                if (!ReferenceEquals(_selectedAxis, value))
                {
                    _selectedAxis = value;

                    OnSelectedAxisChanged();
                }
            }
        }
    }
}
