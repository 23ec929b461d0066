/*
 * One chart data point with its tooltip, values, label, action, style, marker and legend item.
 * ChartDataPointValues starts null while the others are created, and output defaults to Output.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Import.Models
{
	public sealed class DataPoint
	{
		public ExpressionInfo ToolTip = ExpressionInfo.EmptyString;

		public DataPointValue ChartDataPointValues;

		public DataLabel ChartDataLabel = new DataLabel();

		public string DataElementName;

		public Action Action = new Action();

		public Style Style = new Style();

		public Marker Marker = new Marker();

		public ChartItemInLegend ChartItemInLegend = new ChartItemInLegend();

		public DataElementOutput DataElementOutput = DataElementOutput.Output;

		public DataPoint()
		{
			// The default border color becomes an empty-string expression.
			Style.BorderColor.Default = ExpressionInfo.FromString(string.Empty);
		}
	}
}
