/*
 * Data label for a data point. Value and Tooltip start as empty strings, Visible as the false
 * constant, and Position and Rotation as null.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Import.Models
{
	public sealed class DataLabel
	{
		public ExpressionInfo Value = ExpressionInfo.EmptyString;

		public ExpressionInfo Position;

		public ExpressionInfo Rotation;

		public ExpressionInfo Visible = ExpressionInfo.FalseConst;

		public ExpressionInfo Tooltip = ExpressionInfo.EmptyString;

		public Style Style = new Style();
	}
}
