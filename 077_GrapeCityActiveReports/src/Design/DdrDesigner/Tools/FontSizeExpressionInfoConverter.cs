/*
 * Font-size expression converter that sets the inherited default unit to points. It rejects
 * constant sizes outside 1pt to 200pt and offers theme size expressions followed by catalog sizes
 * as standard values. ConvertFrom validates only the text of the base converter's result.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class FontSizeExpressionInfoConverter : LengthExpressionInfoConverter
	{
		/// <summary>
		/// Built on the first GetStandardValues call and reused for the rest of this instance's
		/// lifetime.
		/// </summary>
		private StandardValuesCollection _standardValues;

		public FontSizeExpressionInfoConverter() : base()
		{
			_defaultUnit = "pt";
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo info, object value)
		{
			// The base conversion runs first, and its result is turned back into text for the
			// range check.
			object retVal = base.ConvertFrom(context, info, value);

			string str = Convert.ToString(retVal);

			// Validate length
			var propLength = new Length(str);
			var minLength = new Length("1pt");
			var maxLength = new Length("200pt");
			// Text that Length reports as invalid is returned without a range check.
			if (propLength.IsValid)
			{
				// The bounds are inclusive: "1pt" and "200pt" pass, while "0.5pt" or "250pt"
				// throw.
				if (propLength < minLength || propLength > maxLength)
				{
					throw new ArgumentException(CommonResources.OutOfRangeExpressionLength);
				}
			}
			return retVal;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			if (_standardValues == null)
			{
				ICollection baseValues = FontCatalog.SizeList;
				// Two extra slots hold the theme major and minor size expressions ahead of the
				// catalog sizes.
				object[] values = new object[baseValues.Count + 2];

				values[0] = ConvertFromString("=Theme.Fonts!MajorFont.Size");
				values[1] = ConvertFromString("=Theme.Fonts!MinorFont.Size");
				int i = 2;
				foreach (string val in baseValues)
				{
					// Each catalog entry gets "pt" appended, so "10" becomes "10pt" before
					// conversion.
					values[i++] = ConvertFromString(val + "pt");
				}
				_standardValues = new StandardValuesCollection(values);
			}
			return _standardValues;
		}
	}
}
