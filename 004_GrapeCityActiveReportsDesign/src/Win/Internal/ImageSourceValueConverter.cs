/*
 * Counts a value as inherited when its text matches that of ImageSource.Inherit, which lets
 * ConvertToString resolve it against the external style.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ImageSourceValueConverter<TConverter> : ExpressionValueConverter<TConverter> where TConverter : System.ComponentModel.TypeConverter
	{
		protected override bool ValueIsInherit(object value)
		{
			return value.ToString() == ImageSource.Inherit.ToString();
		}
	}
}
