/*
 * Checks that a string property value is a valid CLR identifier before StringConverter converts
 * it. IsValid hands the test to DesignerUtilities.IsValidCLRIdentifier, and ConvertFrom relies on
 * that test to reject bad text with an ArgumentException.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters
{
	internal class ClsNameTypeConverter : StringConverter
	{
		public ClsNameTypeConverter() : base()
		{
		}

		public override bool IsValid(ITypeDescriptorContext context, object value)
		{
			string val = value as string;

			return val != null && DesignerUtilities.IsValidCLRIdentifier(val);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string val = value as string;
			if (val != null)
			{
				// Empty text gets its own resource message, separate from the invalid-identifier
				// one. Null never gets here because of the as-cast check above.
				if (string.IsNullOrEmpty(val))
				{
					throw new ArgumentException(GrapeCity.ActiveReports.Design.Resources.CommonResources.Error_NullOrEmptyIdentifier);
				}

				if (!IsValid(context, val))
				{
					throw new ArgumentException(string.Format(GrapeCity.ActiveReports.Design.Resources.CommonResources.Error_InvalidIdentifier, val));
				}
			}

			// Non-string input, null included, skips both checks and goes straight to the base
			// converter.
			return base.ConvertFrom(context, culture, value);
		}
	}
}
