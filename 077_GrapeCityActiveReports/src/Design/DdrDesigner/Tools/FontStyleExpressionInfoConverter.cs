/*
 * Lists font-style choices with the theme's major and minor font style expressions first, followed
 * by the base converter's values. The list is built once per instance and cached.
 */
using GrapeCity.Enterprise.Data.Expressions;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class FontStyleExpressionInfoConverter : EnumExpressionInfoConverter
	{
		private StandardValuesCollection _standardValues;

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			if (_standardValues == null)
			{
				var values = base.GetStandardValues(context);

				// If the base returns null, nothing is cached and null is returned, so a later
				// call tries again.
				if (values != null)
				{
					object[] standardValues = new object[values.Count + 2];

					standardValues[0] = ConvertFromString("=Theme.Fonts!MajorFont.Style");
					standardValues[1] = ConvertFromString("=Theme.Fonts!MinorFont.Style");
					// The base values start at index 2, after the two theme entries.
					values.CopyTo(standardValues, 2);

					_standardValues = new StandardValuesCollection(standardValues);
				}
			}
			return _standardValues;
		}
	}
}
