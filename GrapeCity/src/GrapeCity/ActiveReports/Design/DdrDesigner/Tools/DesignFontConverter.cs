using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Enables conversion between <see cref="Designers.FontDesigner"/> and other representations.
	/// </summary>
	internal sealed class DesignFontConverter : BaseExpandableConverter
	{
		#region TypeConverter members

		/// <summary>
		/// Returns whether this converter can convert an object of the given type to the reference type,
		/// using the specified context.
		/// </summary>
		/// <param name="context"> An <see cref="ITypeDescriptorContext" /> that provides a format context.
		///     You can use this object to get additional information about the environment this converter is being invoked from.
		///     This may be <c>null</c>, so you should always check. Also, properties on the context object may also return <c>null</c>.
		/// </param>
		/// <param name="destinationType">A <see cref="Type" /> that represents the type you want to convert to.</param>
		/// <returns>
		/// Returns always <c>true</c> when conversion is to <see cref="System.String" />, otherwise it calls the base type implementation.
		/// </returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
				return true;
			return base.CanConvertTo(context, destinationType);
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
			if (destinationType == typeof(string))
			{
				if (value != null)
				{
					var font = (Designers.FontDesigner)value;
					// Order is style, family, size, weight, and {4} is the list separator. A null
					// part prints as empty but keeps its separator, so each part stays at the
					// index that ConvertFrom reads. For example: "Normal, Arial, 10pt, Bold".
					return string.Format(CultureInfo.InvariantCulture, "{0}{4} {1}{4} {2}{4} {3}",
						font.FontStyle == null ? string.Empty : font.FontStyle.ToString(),
						font.FontFamily == null ? string.Empty : font.FontFamily.ToString(),
						font.FontSize == null ? string.Empty : font.FontSize.ToString(),
						font.FontWeight == null ? string.Empty : font.FontWeight.ToString(),
						(culture ?? CultureInfo.CurrentCulture).TextInfo.ListSeparator);
				}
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
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				string trimedValue = ((string)value).Trim();
				// Blank text resets all four parts to the DesignerDefaults values.
				if (string.IsNullOrEmpty(trimedValue))
				{
					return new Designers.FontDesigner(DesignerDefaults.FontStyle, DesignerDefaults.FontFamily, DesignerDefaults.FontSize, DesignerDefaults.FontWeight);
				}
				// Parts are read by index: 0 style, 1 family, 2 size, 3 weight.
				string[] strs = GetValuesFromList(trimedValue, culture);
				// Parts missing from the end take the designer defaults, as blank text does.
				int partCount = strs.Length;
				if (partCount < 4)
				{
					var defaults = new[] { DesignerDefaults.FontStyle, DesignerDefaults.FontFamily, DesignerDefaults.FontSize, DesignerDefaults.FontWeight };
					Array.Resize(ref strs, 4);
					for (int i = partCount; i < 4; i++)
					{
						strs[i] = defaults[i].ToString();
					}
				}
				// Style and weight are checked against their enums, and size goes through
				// FontSizeExpressionInfoConverter. The family text is wrapped as an expression
				// unchecked.
				var parsedFontStyle = EnumExpressionInfoConverter.CreateForEnum(typeof(Enums.FontStyle)).ConvertFrom(context, culture, strs[0]) as GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
				var parsedFontWeight = EnumExpressionInfoConverter.CreateForEnum(typeof(Enums.FontWeight)).ConvertFrom(context, culture, strs[3]) as GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
				var parsedFontSize = new FontSizeExpressionInfoConverter().ConvertFrom(context, culture, strs[2]) as GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
				return new Designers.FontDesigner(parsedFontStyle, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(strs[1]), parsedFontSize, parsedFontWeight);
			}
			return base.ConvertFrom(context, culture, value);
		}
		#endregion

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
			return GetProperties(context, value, attributes, new[] { "FontStyle", "FontFamily", "FontSize", "FontWeight" });
		}

		/// <summary>
		/// Returns whether changing a value on this object requires a call to CreateInstance()
		/// to create a new value.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <returns>Returns whether changing a value on this object requires a call to CreateInstance().</returns>
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			// Editing any expanded row rebuilds the whole FontDesigner through CreateInstance.
			return true;
		}

		/// <summary>
		/// Creates a new value from the given property values.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <returns>The created value, or <c>null</c> when no property values are given.</returns>
		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// Null property values yield null.
			if (propertyValues != null)
			{
				return new Designers.FontDesigner((Enterprise.Data.Expressions.ExpressionInfo)propertyValues["FontStyle"],
					(Enterprise.Data.Expressions.ExpressionInfo)propertyValues["FontFamily"],
					(Enterprise.Data.Expressions.ExpressionInfo)propertyValues["FontSize"],
					(Enterprise.Data.Expressions.ExpressionInfo)propertyValues["FontWeight"]);
			}
			return null;
		}

		#endregion
	}
}
