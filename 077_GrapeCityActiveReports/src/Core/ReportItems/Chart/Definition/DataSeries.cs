using System.Collections.Generic;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
	/// <summary>
	/// A data series of a plot: its values, style, markers and tooltip (chart definition model; declared nowhere in the tree, members from the RPX importer's and the AI chart builders' calls).
	/// </summary>
	public class DataSeries
	{
		public string Name { get; set; } = string.Empty;
		public DataValueCollection Values { get; set; } = new DataValueCollection();
		public Style Style { get; set; } = new Style();
		public Marker Marker { get; set; } = new Marker();
		public DataValue ToolTip { get; set; } = new DataValue();
		public double Opacity { get; set; } = 1;
	}
}
