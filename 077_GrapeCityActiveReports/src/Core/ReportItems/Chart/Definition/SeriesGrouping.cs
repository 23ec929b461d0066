using System.Collections.Generic;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
	/// <summary>
	/// A series grouping of a plot (chart definition model; declared nowhere in the tree, members from the RPX importer's and the AI chart builders' calls).
	/// </summary>
	public class SeriesGrouping
	{
		public Grouping Grouping { get; set; } = new Grouping();
		/// <summary>The sort of the groups (the data binding wizard's sorting step); saved as the DV encoding's sort.</summary>
		public List<SortBy> Sorting { get; } = new List<SortBy>();
	}
}
