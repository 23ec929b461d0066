using System.Collections.Generic;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
	/// <summary>
	/// An axis of a chart's plot area, listing the plots it measures by name (chart definition model; declared nowhere in the tree, members from the RPX importer's and the AI chart builders' calls).
	/// </summary>
	public class Axis
	{
		public AxisType Type { get; set; }
		public ExpressionInfo Title { get; set; } = ExpressionInfo.EmptyString;
		public bool AxisLine { get; set; } = true;
		public bool Labels { get; set; } = true;
		public int LabelAngle { get; set; }
		public ExpressionInfo Min { get; set; } = ExpressionInfo.EmptyString;
		public ExpressionInfo Max { get; set; } = ExpressionInfo.EmptyString;
		public ExpressionInfo Format { get; set; } = ExpressionInfo.EmptyString;
		public ValueScaleType Scale { get; set; }
		public AxisPosition Position { get; set; }
		public bool MajorGrid { get; set; }
		public bool MinorGrid { get; set; }
		public TickMark MajorTicks { get; set; } = TickMark.Outside;
		public TickMark MinorTicks { get; set; }
		public Style TitleStyle { get; set; } = new Style();
		public Style LineStyle { get; set; } = new Style();
		public Style LabelStyle { get; set; } = new Style();
		public Style MajorGridStyle { get; set; } = new Style();
		public Style MinorGridStyle { get; set; } = new Style();
		public Collection<string> Plots { get; set; } = new Collection<string>();
	}
}
