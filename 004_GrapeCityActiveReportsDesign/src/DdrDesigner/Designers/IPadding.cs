/*
 * Padding for each side as expressions; unlike the border contracts, it has no Default entry.
 */
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal interface IPadding
	{
		ExpressionInfo Left { get; }
		ExpressionInfo Right { get; }
		ExpressionInfo Top { get; }
		ExpressionInfo Bottom { get; }
	}
}
