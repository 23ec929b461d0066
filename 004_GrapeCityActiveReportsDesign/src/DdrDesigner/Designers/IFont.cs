/*
 * Font settings as expressions: style, family, size and weight.
 */
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal interface IFont
	{
		ExpressionInfo FontStyle { get; }
		ExpressionInfo FontFamily { get; }
		ExpressionInfo FontSize { get; }
		ExpressionInfo FontWeight { get; }
	}
}
