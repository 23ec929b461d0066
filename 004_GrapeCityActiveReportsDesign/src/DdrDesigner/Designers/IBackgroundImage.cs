/*
 * Background image settings: an image source, plus the value, MIME type and repeat given as
 * expressions.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal interface IBackgroundImage
	{
		ImageSource Source { get; }
		ExpressionInfo Value { get; }
		ExpressionInfo MIMEType { get; }
		ExpressionInfo BackgroundRepeat { get; }
	}
}
