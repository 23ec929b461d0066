/*
 * Lists font-weight choices as the theme's major and minor font weight expressions followed by the
 * base converter's values. The combined list is cached per instance after the first successful
 * build.
 */
using GrapeCity.Enterprise.Data.Expressions;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class FontWeightExpressionInfoConverter : EnumExpressionInfoConverter
	{
		private StandardValuesCollection _standardValues;

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			if (_standardValues == null)
			{
				var values = base.GetStandardValues(context);

				// A null base list leaves the cache empty, so null is returned and the build is
				// retried next time.
				if (values != null)
				{
					object[] standardValues = new object[values.Count + 2];

					standardValues[0] = ConvertFromString("=Theme.Fonts!MajorFont.Weight");
					standardValues[1] = ConvertFromString("=Theme.Fonts!MinorFont.Weight");
					// Copying from index 2 keeps the two theme weight entries at the top of the
					// list.
					values.CopyTo(standardValues, 2);

					_standardValues = new StandardValuesCollection(standardValues);
				}
			}
			return _standardValues;
		}
	}
}
