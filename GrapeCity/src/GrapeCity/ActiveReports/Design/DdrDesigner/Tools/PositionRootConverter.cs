using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;

using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Enables conversion between <see cref="DesignPoint"/> and other representations
	/// </summary>
	internal sealed class PositionRootConverter : BaseExpandableConverter
	{
		#region TypeConverter members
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
				// Exactly two parts are expected, in the order Left then Top, matching ConvertTo.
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
					return new DesignPoint(parsedValue[0], parsedValue[1]);
				}
				// Any other count of parts is rejected.
				throw new ArgumentException(Resources.CommonResources.ParameterCountMismatch);
			}
			// Non-string input is always rejected rather than passed to the base converter.
			throw new ArgumentException(Resources.CommonResources.InvalidExpressionLength);
		}
		#endregion

		#region IExpandableTypeConverter members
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
			return GetProperties(context, value, attributes, new[] { "Left", "Top" });
		}

		/// <summary>
		/// Returns whether changing a value on this object requires a call to CreateInstance()
		/// to create a new value.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <returns>Returns whether changing a value on this object requires a call to CreateInstance().</returns>
		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// The DesignPoint constructor takes Left first. Reading Top first here does not change
			// the argument order.
			var top = (Length)propertyValues["Top"];
			var left = (Length)propertyValues["Left"];
			return new DesignPoint(left, top);
		}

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
				// Any value that is not a DesignPoint throws InvalidCastException here.
				var point = (DesignPoint)value;
				if (culture == null)
					culture = CultureInfo.CurrentUICulture;
				// Gives "left, top" with the culture's list separator. Each length is always
				// written in invariant form.
				string listSeparator = culture.TextInfo.ListSeparator + " ";
				var builder = new StringBuilder(15);
				var nakedConverter = new LengthConverter();
				builder.Append(nakedConverter.ConvertTo(context, culture, point.Left, typeof(string)));
				builder.Append(listSeparator);
				builder.Append(nakedConverter.ConvertTo(context, culture, point.Top, typeof(string)));
				return builder.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
		#endregion
	}
}
