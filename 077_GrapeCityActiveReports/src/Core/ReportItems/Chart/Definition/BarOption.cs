using System.Collections.Generic;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
	/// <summary>
	/// The bar shape of a plot (fractions of the available slot) (chart definition model; declared nowhere in the tree, members from the RPX importer's and the AI chart builders' calls).
	/// </summary>
	public class BarOption
	{
		public double? BottomWidth { get; set; } = 0.55;
		public double? NeckHeight { get; set; } = 1;
		public double? Overlap { get; set; } = 0;
		public double? TopWidth { get; set; } = 0.55;
		public double? Width { get; set; } = 0.55;
	}
}
