/*
 * Hosts a series values edit control that fills the page and follows the owner list's selected
 * series and its static member. The constructor sets both once. Later selection changes reassign
 * them only when the reported series differs from the control's current one.
 */
using System;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal partial class ChartDataSeriesValuesEditPage : ChartPageBase
    {
        public ChartDataSeriesValuesEditPage(ChartDesigner designer, ChartSeriesListPage ownerList)
            : base(designer, "Edit_Panel")
        {
            _ownerList = ownerList;
            InitializeComponent();

            // Here and in the change handler, the static member is assigned before the series.
            seriesValuesEditControl.CurrentDesignStaticMember = _ownerList.SelectedSeriesStaticMember;
            seriesValuesEditControl.CurrentSeries = _ownerList.SelectedChartSeries;
        }

        void InitializeComponent()
        {
            seriesValuesEditControl = new ChartSeriesValuesEditControl(ChartDesigner);
            this.seriesValuesEditControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Controls.Add(this.seriesValuesEditControl);

            _ownerList.SelectedChartSeriesChanged += OnSelectedChartSeriesChanged;
        }

        void OnSelectedChartSeriesChanged(object sender, EventArgs e)
        {
            // When the reported series is the one already shown, the control's properties are not
            // reassigned.
            if (seriesValuesEditControl.CurrentSeries != _ownerList.SelectedChartSeries)
            {
                seriesValuesEditControl.CurrentDesignStaticMember = _ownerList.SelectedSeriesStaticMember;
                seriesValuesEditControl.CurrentSeries = _ownerList.SelectedChartSeries;
            }
        }

        public override Guid UserContext { get { return SmartPanelContexts.ChartDataSPValuesContext; } }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            // Controls are refreshed only when the page becomes active, not when it is
            // deactivated.
            if (IsActive)
                this.seriesValuesEditControl.RefreshUIControls();
        }
    }
}
