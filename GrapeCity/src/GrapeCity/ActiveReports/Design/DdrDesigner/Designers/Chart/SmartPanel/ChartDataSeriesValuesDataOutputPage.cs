/*
 * Keeps an output editor bound to the first data point of whichever series the owner list has
 * selected. It subscribes to the list's SelectedChartSeriesChanged event during initialization,
 * rebinds on each notification, and binds once at construction. The editor starts on a new
 * DataPoint, so it has a component before any series is chosen.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    /// <summary>
    /// Data output page for the selected series' first data point.
    /// </summary>
    internal class ChartDataSeriesValuesDataOutputPage : ChartPageBase
    {
        ChildPanelHeadingLabel _headingLabel;
        ChartSeriesListPage _ownerList;
        ElementNameAndOutputEditor _outputEditor;

        public ChartDataSeriesValuesDataOutputPage(ChartDesigner designer, ChartSeriesListPage ownerList): base(designer, nameof(ChartDataSmartPanel.DataOutput_Panel))
        {
            // The owner list is stored before InitializeComponent, which subscribes to its event,
            // and UpdateUI then makes the first binding.
            _ownerList = ownerList;
            InitializeComponent();
            UpdateUI();
        }

        private void InitializeComponent()
        {
            _outputEditor = new ElementNameAndOutputEditor(ServiceProvider, new DataPoint(), false, false);
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _headingLabel.Text = ChartDataSmartPanel.DataOutput;
                Controls.Add(_headingLabel);
                Controls.Add(_outputEditor);
                _ownerList.SelectedChartSeriesChanged += OnSelectedChartSeriesChanged;
            }
        }

        private void OnSelectedChartSeriesChanged(object? sender, EventArgs e)
        {
            UpdateUI();
        }

        private void UpdateUI()
        {
            if (_ownerList.SelectedChartSeries == null)
            {
                // With no series selected, the editor is bound to a new data point so that the
                // earlier series is not edited.
                _outputEditor.RebindComponent(new DataPoint());
                return;
            }

            // A series without a usable first data point leaves the editor on its previous
            // binding.
            if (IsSelectedChartSeriesValid)
            {
                _outputEditor.RebindComponent(_ownerList.SelectedChartSeries!.DataPoints![0]!);
            }
        }

        private bool IsSelectedChartSeriesValid
        {
            get
            {
                // Four checks must all pass: a series exists, its DataPoints list is not null, it
                // holds at least one point, and that first point is not null; && stops at the
                // first failure, so no later check reads a null.
                return _ownerList.SelectedChartSeries != null && _ownerList.SelectedChartSeries.DataPoints != null &&
                    _ownerList.SelectedChartSeries.DataPoints.Count > 0 && _ownerList.SelectedChartSeries.DataPoints[0] != null;
            }
        }

        public override Guid UserContext => SmartPanelContexts.ChartDataValuesSPDataOutputContext;
    }
}
