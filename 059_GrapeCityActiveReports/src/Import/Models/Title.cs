/*
 * Title for charts, axes and legends. Text alignment and position default to Center, the caption
 * to an empty string, and the constructor sets an 8pt font.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Import.Models
{
	public class Title
	{
		public ExpressionInfo TextAlign = ExpressionInfo.FromString("Center");

		public ExpressionInfo Position = ExpressionInfo.FromString("Center");

		public ExpressionInfo Caption = ExpressionInfo.EmptyString;

		public Style Style = new Style();

		public Title()
		{
			Style.FontSize = ExpressionInfo.FromString("8pt");
		}
	}
}
