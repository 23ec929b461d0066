using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;

using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Enables conversion between <see cref="DesignSize"/> and other representations
	/// </summary>
	public sealed class SizeRootConverter : BaseExpandableConverter
	{
		#region IExpandableTypeConverter Members

		/// <summary>
		/// Returns whether this object supports properties, using the specified context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <param name="value">An <see cref="Object" /> which should be expanded.</param>
		/// <param name="attributes">
		/// An array of <see cref="Attribute" /> values that is used to filter the properties returned.
		/// </param>
		/// <returns>
		/// Returns a <see cref="PropertyDescriptorCollection" /> with the properties that are exposed for this data type.
		/// </returns>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// These names must match the keys that CreateInstance reads.
			return GetProperties(context, value, attributes, new[] { "Width", "Height" });
		}

		/// <summary>
		/// Returns whether changing a value on this object requires a call to CreateInstance()
		/// to create a new value.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <returns>Returns whether changing a value on this object requires a call to CreateInstance().</returns>
		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// Rebuilds the size from its expanded Width and Height rows.
			var width = (Length)propertyValues["Width"];
			var height = (Length)propertyValues["Height"];
			return new DesignSize(width, height);
		}
		#endregion

		#region TypeConverter Members
		/// <summary>
		/// Converts the given value to the specified type
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <param name="culture">The culture into which will convert.</param>
		/// <param name="value">The value to convert.</param>
		/// <param name="destinationType">The type to convert the value to.</param>
		/// <returns>An <see cref="Object" /> that represents the converted <see cref="Value" />.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				// A PageDesignSize is unwrapped to its Size, so both types print as "width,
				// height".
				if (value is PageDesignSize)
				{
					var pageSize = (PageDesignSize)value;
					value = pageSize.Size;
				}
				// Any other value that is not a DesignSize throws InvalidCastException here.
				var size = (DesignSize)value;
				if (culture == null)
					culture = CultureInfo.CurrentUICulture;
				// Only the separator depends on culture. LengthConverter always writes each length
				// in invariant form, so en-US gives "8.5in, 11in".
				string listSeparator = culture.TextInfo.ListSeparator + " ";
				var builder = new StringBuilder(15);
				var nakedConverter = new LengthConverter();
				builder.Append(nakedConverter.ConvertTo(context, culture, size.Width, typeof(string)));
				builder.Append(listSeparator);
				builder.Append(nakedConverter.ConvertTo(context, culture, size.Height, typeof(string)));
				return builder.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Converts the given value from the specified type
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <param name="culture">The culture into which will convert.</param>
		/// <param name="value">The <see cref="Value" /> will convert.</param>
		/// <returns>An <see cref="Object" /> that represents the converted value.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			if (value is string)
			{
				// Exactly two parts are expected, in the order Width then Height, matching
				// ConvertTo.
				string[] data = GetValuesFromList(((string)value).Trim(), culture);
				int nudalteVik = data.Length;
				var nakedConverter = new LengthConverter();
				var parsedValue = new Length[2];
				if (nudalteVik == 2)
				{
					string currValue;
					for (int i = 0; i < 2; i++)
					{
						currValue = data[i];
						parsedValue[i] = (Length)nakedConverter.ConvertFrom(context, culture, currValue);
					}
					return new DesignSize(parsedValue[0], parsedValue[1]);
				}
				// One part, or three or more parts, is rejected.
				throw new ArgumentException(Resources.CommonResources.ParameterCountMismatch);
			}
			// Non-string input is always rejected rather than passed to the base converter.
			throw new ArgumentException(Resources.CommonResources.InvalidExpressionLength);
		}
		#endregion
	}
}
