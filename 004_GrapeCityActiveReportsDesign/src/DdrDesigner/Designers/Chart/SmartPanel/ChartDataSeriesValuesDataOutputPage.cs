/*
 * Shows the element name and data output settings of the selected series' first data point, using
 * a heading and an output editor. UpdateUI rebinds the editor on every selection change reported
 * by the owner list. With no selection, the editor is bound to a new detached DataPoint.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal partial class ChartDataSeriesValuesDataOutputPage : ChartPageBase
    {
        public ChartDataSeriesValuesDataOutputPage(ChartDesigner designer, ChartSeriesListPage ownerList)
            : base(designer, "DataOutput_Panel")
        {
            _ownerList = ownerList;
            // InitializeComponent must come first because it creates the _outputEditor that
            // UpdateUI rebinds.
            InitializeComponent();

            UpdateUI();
        }

        void InitializeComponent()
        {
            _outputEditor = new ElementNameAndOutputEditor(ServiceProvider, new DataPoint(), false, false);
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

            using (new Controls.SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _headingLabel.Text = Resources.ChartDataSmartPanel.DataOutput;
                Controls.Add(_headingLabel);
                Controls.Add(_outputEditor);

                _ownerList.SelectedChartSeriesChanged += OnSelectedChartSeriesChanged;
            }
        }

        void OnSelectedChartSeriesChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        void UpdateUI()
        {
            if (_ownerList.SelectedChartSeries == null)
            {
                _outputEditor.RebindComponent(new DataPoint());
                return;
            }

            // A series with no data points or a null first point keeps the editor's previous
            // binding.
            if (IsSelectedChartSeriesValid)
            {
                _outputEditor.RebindComponent(_ownerList.SelectedChartSeries.DataPoints[0]);
            }
        }

        bool IsSelectedChartSeriesValid
        {
            get
            {
                return _ownerList.SelectedChartSeries != null &&
                    _ownerList.SelectedChartSeries.DataPoints != null &&
                    _ownerList.SelectedChartSeries.DataPoints.Count > 0 &&
                    _ownerList.SelectedChartSeries.DataPoints[0] != null;
            }
        }

        public override Guid UserContext { get { return SmartPanelContexts.ChartDataValuesSPDataOutputContext; } }
    }
}
