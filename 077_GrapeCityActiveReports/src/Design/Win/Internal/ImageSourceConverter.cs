/*
 * Treats a value as inherited when its text equals that of ImageSource.Inherited, rather than
 * checking for an inherited expression.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ImageSourceConverter<TConverter> : WrappedExpressionConverter<TConverter> where TConverter : TypeConverter
	{
		protected override bool ValueIsInherit(object value) => value.ToString() == ImageSource.Inherited.ToString();
	}
}
