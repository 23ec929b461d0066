/*
 * Chart legend settings. The legend is not hidden by default, sits at Right, and gets an 8pt font
 * in the constructor. Title, MaxAutoSize and Name start null.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Import.Models
{
	public sealed class ChartLegend
	{
		public Title Title;

		public ExpressionInfo MaxAutoSize;

		public string Name;

		public ExpressionInfo Hidden = ExpressionInfo.FalseConst;

		public Style Style = new Style();

		public string Position = "Right";

		public ChartLegend()
		{
			Style.FontSize = ExpressionInfo.FromString("8pt");
		}
	}
}
