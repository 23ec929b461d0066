using System.Collections.Generic;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
	/// <summary>
	/// The markers of a data series (chart definition model; declared nowhere in the tree, members from the RPX importer's and the AI chart builders' calls).
	/// </summary>
	public class Marker
	{
		public bool Visible { get; set; }
		public MarkerShape Shape { get; set; }
		public double Opacity { get; set; } = 1;
		public double BorderOpacity { get; set; } = 1;
	}
}
