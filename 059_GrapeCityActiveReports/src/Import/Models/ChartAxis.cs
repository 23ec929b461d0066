/*
 * Settings for one chart axis. The expression options start null, and Name and Location are plain
 * strings. The style, title, and the major and minor grid line and tick mark objects are created
 * up front.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Import.Models
{
	public sealed class ChartAxis
	{
		public ExpressionInfo Visible;

		public ExpressionInfo Reverse;

		public ExpressionInfo CrossAt;

		public ExpressionInfo Min;

		public ExpressionInfo Max;

		public ExpressionInfo LogScale;

		public ExpressionInfo LogBase;

		public ExpressionInfo HideLabels;

		public ExpressionInfo LabelsAngle;

		public ExpressionInfo Interval;

		public string Location;

		public string Name;

		public Style Style = new Style();

		public Title Title = new Title();

		public GridLines MajorGridLines = new GridLines();

		public TickMarks MajorTickMarks = new TickMarks();

		public GridLines MinorGridLines = new GridLines();

		public TickMarks MinorTickMarks = new TickMarks();
	}
}
