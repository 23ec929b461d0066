/*
 * Converts grid text to a name only if it passes the CLR identifier check, so that bad input is
 * rejected with an ArgumentException carrying a localized message.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters
{
	internal class ClsNameTypeConverter : StringConverter
	{
		/// <summary>
		/// A non-string value, including null, is never valid.
		/// </summary>
		public override bool IsValid(ITypeDescriptorContext context, object value)
		{
			string name = value as string;
			return name != null && DesignerHelpers.IsValidCLRIdentifier(name);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string name = value as string;
			if (name != null)
			{
				// This branch is reached only for a non-null string, so the check catches the
				// empty string and gives it its own message before the identifier test.
				if (string.IsNullOrEmpty(name))
				{
					throw new ArgumentException(CommonResources.Error_NullOrEmptyIdentifier);
				}
				if (!IsValid(context, name))
				{
					throw new ArgumentException(string.Format(CommonResources.Error_InvalidIdentifier, name));
				}
			}
			// Non-string values, and names that pass both checks, go on to StringConverter's
			// default conversion.
			return base.ConvertFrom(context, culture, value);
		}
	}
}
