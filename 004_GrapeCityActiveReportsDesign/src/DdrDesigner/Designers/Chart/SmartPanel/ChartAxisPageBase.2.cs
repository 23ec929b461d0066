using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal abstract partial class ChartAxisPageBase : ChartPageBase
	{
        /// <summary>
        /// The page is bound from the start to the category or value axis of the chart, as chosen
        /// by isCategoryAxis; propName goes to the base page.
        /// </summary>
        public ChartAxisPageBase(ChartDesigner chart, bool isCategoryAxis, string propName) : base(chart, propName)
        {
            _isCategoryAxis = isCategoryAxis;
             // Each page wraps the chart's axis in its own DesignAxis, so pages built for the same
             // axis do not share an object.
             _selectedAxis = _isCategoryAxis ? new DesignAxis(Chart.CategoryAxis.Axis, Chart) : new DesignAxis(Chart.ValueAxis.Axis, Chart);
        }


        /// <summary>
        ///  Returns SP name for Title label
        /// </summary>
        protected string AxisTitleLabel
        {
            get
            {
                if (_isCategoryAxis)
                    return Resources.ChartAxesSmartPanel.ChartXAxisTitleLabel;
                else
                    return Resources.ChartAxesSmartPanel.ChartYAxisTitleLabel;
            }
        }

        /// <summary>
        /// Returns SP name for "Show axis labels" checkbox
        /// </summary>
        protected string ShowAxisLabelsLabel
        {
            get
            {
                if (_isCategoryAxis)
                    return Resources.ChartAxesSmartPanel.ChartXAxisShowLabels;
                else
                    return Resources.ChartAxesSmartPanel.ChartYAxisShowLabels;
            }
        }

        /// <summary>
        /// True only for the category axis; the pages use it to hide controls that apply only to
        /// one axis kind.
        /// </summary>
        protected bool IsXAxis
        {
            get { return _isCategoryAxis; }
        }

        // whether let default style on the bottom for column axis and on the left for bar.
        protected bool IsBottomAxis => (Chart.Type == PageReportModel.ChartType.Bar || Chart.Type == PageReportModel.ChartType.PolarBar) ^ _isCategoryAxis;

        /// <summary>
        /// Currently used Axis object
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DesignAxis SelectedAxis
        {
            get { return _selectedAxis; }
            set
            {
                // OnSelectedAxisChanged runs only when a different object is assigned, so
                // assigning the current axis again does not rebind the editors.
                if (_selectedAxis != value)
                {
                    _selectedAxis = value;
                    OnSelectedAxisChanged();
                }
            }
        }
    }
}
