/*
 * Expression slots for a data point's values: X, Y, high, low, size, start, end, mean and median.
 * All start null.
 */
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Import.Models
{
	public sealed class DataPointValue
	{
		public ExpressionInfo X;

		public ExpressionInfo Y;

		public ExpressionInfo High;

		public ExpressionInfo Low;

		public ExpressionInfo Size;

		public ExpressionInfo Start;

		public ExpressionInfo End;

		public ExpressionInfo Mean;

		public ExpressionInfo Median;
	}
}
