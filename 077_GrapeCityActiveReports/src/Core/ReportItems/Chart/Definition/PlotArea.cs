using System.Collections.Generic;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
	/// <summary>
	/// The plot area of a chart: its axes and style (chart definition model; declared nowhere in the tree, members from the RPX importer's and the AI chart builders' calls).
	/// </summary>
	public class PlotArea
	{
		public Collection<Axis> Axes { get; set; } = new Collection<Axis>();
		public Style Style { get; set; } = new Style();
	}
}
