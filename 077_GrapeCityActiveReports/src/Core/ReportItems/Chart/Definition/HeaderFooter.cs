using System.Collections.Generic;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
	/// <summary>
	/// The header or footer of a chart (chart definition model; declared nowhere in the tree, members from the RPX importer's and the AI chart builders' calls).
	/// </summary>
	public class HeaderFooter
	{
		public ExpressionInfo Title { get; set; } = ExpressionInfo.EmptyString;
		public Style Style { get; set; } = new Style();
		public VAlign VAlign { get; set; } = VAlign.Middle;
		public HAlign HAlign { get; set; } = HAlign.Center;
	}
}
