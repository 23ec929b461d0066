/*
 * Provides the common base for the chart axis smart-panel pages. The constructor picks the chart's
 * category axis or value axis, wraps it in a DesignAxis and keeps it as SelectedAxis. Subclasses
 * bind their editors to that axis while they build their controls. When SelectedAxis later
 * changes, they rebind through OnSelectedAxisChanged. The base also supplies X or Y label text and
 * tells subclasses which axis sits at the bottom.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal abstract class ChartAxisPageBase : ChartPageBase
    {
        private bool _isCategoryAxis;
        private DesignAxis _selectedAxis;

        public ChartAxisPageBase(ChartDesigner chartDesigner, bool isCategoryAxis, string helpId)
            : base(chartDesigner, helpId)
        {
            _isCategoryAxis = isCategoryAxis;
            // The field is set directly rather than through SelectedAxis, so OnSelectedAxisChanged
            // never runs before the subclass has created its editors.
            _selectedAxis = _isCategoryAxis ? new DesignAxis(Chart.CategoryAxis.Axis, Chart) : new DesignAxis(Chart.ValueAxis.Axis, Chart);
        }

        protected string AxisTitleLabel
        {
            get
            {
                return _isCategoryAxis ? Design.Resources.ChartAxesSmartPanel.ChartXAxisTitleLabel : Design.Resources.ChartAxesSmartPanel.ChartYAxisTitleLabel;
            }
        }

        protected string ShowAxisLabelsLabel
        {
            get
            {
                return _isCategoryAxis ? Design.Resources.ChartAxesSmartPanel.ChartXAxisShowLabels : Design.Resources.ChartAxesSmartPanel.ChartYAxisShowLabels;
            }
        }

        protected bool IsXAxis
        {
            get
            {
                return _isCategoryAxis;
            }
        }

        protected bool IsBottomAxis
        {
            get
            {
                // Bar and DotPlot charts swap the axes. For a Column chart the category axis gives
                // false ^ true = true, so it is the bottom axis. For a Bar chart it gives true ^
                // true = false.
                return (Chart.Type == ChartType.Bar || Chart.Type == ChartType.DotPlot) ^ _isCategoryAxis;
            }
        }

        public DesignAxis SelectedAxis
        {
            get
            {
                return _selectedAxis;
            }

            set
            {
                // Assigning an axis that != does not report as different leaves the editors bound
                // as they are.
                if (_selectedAxis != value)
                {
                    _selectedAxis = value;
                    OnSelectedAxisChanged();
                }
            }
        }

        protected abstract void OnSelectedAxisChanged();
    }
}
