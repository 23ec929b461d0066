/*
 * Border widths as expressions: a default plus one for each side.
 */
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal interface IBorderWidth
	{
		ExpressionInfo Default { get; }
		ExpressionInfo Left { get; }
		ExpressionInfo Right { get; }
		ExpressionInfo Top { get; }
		ExpressionInfo Bottom { get; }
	}
}
