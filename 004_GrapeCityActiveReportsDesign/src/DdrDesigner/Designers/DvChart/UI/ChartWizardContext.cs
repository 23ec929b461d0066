namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	/// <summary>
	/// Holds the choices made in the new-chart wizard.
	/// </summary>
	internal class ChartWizardContext
	{
		/// <summary>
		/// The selected dataset name.
		/// </summary>
		public string DataSetName { get; set; }

		/// <summary>
		/// Gets or sets the template type of the chart being created.
		/// </summary>
		public DvChartTemplateType ChartTemplateType { get; set; }

		/// <summary>
		/// The chart designer that the wizard is being created through.
		/// </summary>
		public DvChartDesigner ChartDesigner { get; set; }

		/// <summary>
		/// The currently selected plot designer of the chart designer.
		/// </summary>
		public PlotDesigner PlotDesigner => ChartDesigner?.SelectedPlot;

		/// <summary>
		/// New charts start as column charts until the wizard picks another template.
		/// </summary>
		public ChartWizardContext(DvChartDesigner designer)
		{
			ChartTemplateType = DvChartTemplateType.Column; //default the chart type of new charts to column
			ChartDesigner = designer;
		}
	}
}
