using System.Collections.Generic;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
	/// <summary>
	/// A legend series of a plot (its colour, shape or size legend) (chart definition model; declared nowhere in the tree, members from the RPX importer's and the AI chart builders' calls).
	/// </summary>
	public abstract class LegendSeries
	{
		public ExpressionInfo Title { get; set; } = ExpressionInfo.EmptyString;
		public bool Hidden { get; set; }
		public Position Position { get; set; } = Position.Right;
		public Orientation Orientation { get; set; } = Orientation.Vertical;
		public Style Style { get; set; } = new Style();
		public Style TitleStyle { get; set; } = new Style();
		public Style TextStyle { get; set; } = new Style();
		public Length? MaxWidth { get; set; }
		public Length? MaxHeight { get; set; }
		public Action Action { get; set; } = new Action();
		public ExpressionInfo Field { get; set; } = ExpressionInfo.EmptyString;
		public LegendMode Mode { get; set; }
	}
}
