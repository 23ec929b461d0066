using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Enables conversion between <see cref="GrapeCity.ActiveReports.PageReportModel.Length"/> and other representations
	/// </summary>
	internal class LengthConverter : TypeConverter
	{
		#region TypeConverter members
		/// <summary>
		/// Returns whether this converter can convert an object of the given type to the reference type,
		/// using the specified context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.
		/// You can use this object to get additional information about the environment this converter is being invoked from.
		/// This may be <c>null</c>, so you should always check. Also, properties on the context object may also return <c>null</c>.</param>
		/// <param name="sourceType">A <see cref="Type" /> that represents the type you want to convert from.</param>
		/// <returns>
		/// Returns always <c>true</c> when conversion is from <see cref="System.String"/>.
		/// </returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}


		/// <summary>
		/// Converts the given value from the specified type
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <param name="culture">The culture into which will convert.</param>
		/// <param name="value">The <see cref="Value" /> will convert.</param>
		/// <returns>An <see cref="Object" /> that represents the converted value.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Empty text is not valid on this path. It fails the Length check unless a default
			// unit makes it valid.
			return ConvertFrom(context, culture, value, false);
		}

		/// <summary>
		/// Converts the given value from the specified type
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <param name="culture">The culture into which will convert.</param>
		/// <param name="value">The <see cref="Value" /> will convert.</param>
		/// <returns>An <see cref="Object" /> that represents the converted value.</returns>
		protected object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value, bool emptyStringIsValid)
		{
			if (value is string)
			{
				// Empty text is accepted only in nullable mode. Otherwise it goes through the
				// normal validation below.
				if (string.IsNullOrEmpty((string)value) && emptyStringIsValid)
				{
					return Length.Empty;
				}

				var valueStr = ((string)value).ToLower(culture);

				// Convert the decimal separator to invariant.
				string currNumberDecimalSeparator = culture.NumberFormat.NumberDecimalSeparator;
				string invNumberDecimalSeparator = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator;
				// Culture decimal separators are swapped for the invariant one. For example, de-DE
				// "2,5cm" becomes "2.5cm".
				if (currNumberDecimalSeparator != invNumberDecimalSeparator)
				{
					valueStr = valueStr.Replace(currNumberDecimalSeparator, invNumberDecimalSeparator);
				}

				var length = new Length(valueStr);
				// For an invalid length, a DefaultLengthUnitAttribute unit is appended and the
				// check runs once more. For example, "2" becomes "2in" when the unit is "in".
				if (!length.IsValid)
				{
					// This requires a non-null context with a PropertyDescriptor.
					var detail = context.PropertyDescriptor.Attributes[typeof(DefaultLengthUnitAttribute)] as DefaultLengthUnitAttribute;
					if (detail != null && !string.IsNullOrEmpty(detail.DefaultUnit))
					{
						valueStr += detail.DefaultUnit;

						// Check the valueStr validation again.
						length = new Length(valueStr);
						if (!length.IsValid)
						{
							throw new ArgumentException(Resources.CommonResources.InvalidExpressionLength);
						}
					}
					else
					{
						// Without a default unit, a length that is still invalid is rejected.
						throw new ArgumentException(Resources.CommonResources.InvalidExpressionLength);
					}
				}
				return length;
			}

			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Converts the given value to the specified type
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <param name="culture">The culture into which will convert.</param>
		/// <param name="value">The value to convert.</param>
		/// <param name="destinationType">The type to convert the value to.</param>
		/// <returns>An <see cref="Object" /> that represents the converted <see cref="Value" />.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return ConvertTo(context, culture, value, destinationType, false);
		}


		protected object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType, bool emptyStringIsValid)
		{
			if (destinationType == typeof(string))
			{
				if (value is Length)
				{
					var length = (Length)value;
					if (length.IsValid)
					{
						// Valid lengths are always written in invariant form, whatever the
						// culture. ConvertFrom accepts that form back.
						return ((Length)value).ToString(CultureInfo.InvariantCulture);
					}
					else if (length.IsUndefined && emptyStringIsValid)
					{
						// An undefined length prints as empty text only in nullable mode.
						// Otherwise it falls through to the base converter.
						return string.Empty;
					}
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
		#endregion
	}
}
