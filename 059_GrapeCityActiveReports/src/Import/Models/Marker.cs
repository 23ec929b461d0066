/*
 * Data point marker with type None and size 4pt by default, plus its own style.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Import.Models
{
	public sealed class Marker
	{
		public ExpressionInfo Type = ExpressionInfo.FromString("None");

		public ExpressionInfo Size = ExpressionInfo.FromString("4pt");

		public Style Style = new Style();
	}
}
