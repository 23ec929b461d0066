/*
 * Hosts the series collection editor and holds the selected series that the labels, markers and
 * style pages share. SetSelectedDataSeries stores the selection and raises
 * SelectedChartSeriesChanged, which each dependent page handles by building, rebinding or clearing
 * its editors.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal sealed class ChartPlotDataSeriesListPage : ChartPageBase
	{
        private ChartPlotDataSeriesCollectionEditor _editor;
		private IUserMessageProvider _userMessageProvider;

        public ChartPlotDataSeriesListPage(DvChartDesigner chartDesigner)
			: base(chartDesigner, "DataSeriesValuesList_Panel")
		{
			// The as-cast leaves this null when the service is not registered.
			_userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
            InitializeComponent();
		}

		public IUserMessageProvider UserMessageProvider
		{
			get { return _userMessageProvider; }
		}

		/// <summary>
		/// The editor is docked and initialized before it is added to the page.
		/// </summary>
		private void InitializeComponent()
		{
            _editor = new ChartPlotDataSeriesCollectionEditor(ServiceProvider, ChartDesigner.SelectedPlot.DataSeries, this, ChartDesigner);
            _editor.Dock = DockStyle.Fill;
            _editor.Initialize();
			using (new Controls.SuspendLayoutTransaction(this))
			{
				Controls.Add(_editor);
				ResumeLayout(false);
			}
        }

        public event EventHandler SelectedChartSeriesChanged;

        public DataSeriesDesigner SelectedChartSeries { get; private set; }

		public ICollection GetEntries()
		{
			return ChartDesigner.SelectedPlot.DataSeries;
		}

		/// <summary>
		/// This returns the context of whichever child page is current in the editor.
		/// </summary>
		public override Guid UserContext { get { return _editor.UserContext; } }

	    public void SetSelectedDataSeries(DataSeriesDesigner selectedItem)
	    {
	        SelectedChartSeries = selectedItem;
	        // The event fires even when the same series is set again, so subscribers rebind or
	        // rebuild every time.
	        SelectedChartSeriesChanged?.Invoke(this, EventArgs.Empty);
	    }
    }
}
