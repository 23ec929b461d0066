/*
 * Converts a FontDesigner to and from one line of property-grid text and exposes its style,
 * family, size and weight as expandable sub-properties. ConvertTo joins the four parts with the
 * culture's list separator. ConvertFrom splits the text with GetValuesFromList, fills missing
 * trailing parts from DesignerDefaults, parses style and weight through enum expression converters
 * and parses size through FontSizeExpressionInfoConverter. CreateInstance rebuilds the object from
 * edited sub-property values, keyed by the names that GetProperties lists.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class DesignFontConverter : BaseExpandableConverter
	{
		public DesignFontConverter() : base()
		{
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				return true;
			}

			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, 
			Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				if (value != null)
				{
					// A value that is not a FontDesigner throws InvalidCastException here.
					FontDesigner fontExpression = (FontDesigner)value;

					if (culture == null)
					{
						culture = CultureInfo.CurrentUICulture;
					}

					// The part order is style, family, size, weight, which matches the indexes
					// ConvertFrom reads. With separator "," and parts Normal, Arial, 10pt, Bold,
					// the result is "Normal, Arial, 10pt, Bold"; a null part leaves an empty slot,
					// as in ", Arial, , ".
					return string.Format(CultureInfo.InvariantCulture, "{0}{4} {1}{4} {2}{4} {3}",
						fontExpression.FontStyle == null ? string.Empty : fontExpression.FontStyle.ToString(),
						fontExpression.FontFamily == null ? string.Empty : fontExpression.FontFamily.ToString(),
						fontExpression.FontSize == null ? string.Empty : fontExpression.FontSize.ToString(),
						fontExpression.FontWeight == null ? string.Empty : fontExpression.FontWeight.ToString(),
						culture.TextInfo.ListSeparator);
				}
			}
			// A null value, or a destination other than string, goes to the base converter.
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				// Text that is blank after trimming resets all four parts to the designer
				// defaults.
				string val = ((string)value).Trim();

				if (string.IsNullOrEmpty(val))
				{
					return new FontDesigner(DesignerDefaults.FontStyle, DesignerDefaults.FontFamily, DesignerDefaults.FontSize,
						DesignerDefaults.FontWeight);
				}
				// Text with more than four parts keeps only the first four; the rest are ignored.
				string[] txtValues = GetValuesFromList(val, culture);
				// Parts missing from the end take the designer defaults, as blank text does.
				int partCount = txtValues.Length;
				if (partCount < 4)
				{
					// The defaults are ordered like the text parts, so slot i is filled from
					// default i. For example, "Italic, Arial" takes its size and weight from the
					// defaults.
					var defaults = new[] { DesignerDefaults.FontStyle, DesignerDefaults.FontFamily, DesignerDefaults.FontSize, DesignerDefaults.FontWeight };
					Array.Resize(ref txtValues, 4);
					for (int i = partCount; i < 4; i++)
					{
						txtValues[i] = defaults[i].ToString();
					}
				}
				// The 'as' casts mean a converter result that is not an ExpressionInfo gives a
				// null part rather than an exception.
				var fontStyle = EnumExpressionInfoConverter.CreateForEnum(typeof(Enums.FontStyle)).ConvertFrom(context, culture, txtValues[0]) 
					as ExpressionInfo;
				var fontWeight = EnumExpressionInfoConverter.CreateForEnum(typeof(Enums.FontWeight)).ConvertFrom(context, culture, txtValues[3]) 
					as ExpressionInfo;
				// The size converter throws ArgumentException for constant sizes outside 1pt to
				// 200pt, so out-of-range text fails the whole conversion.
				var fontSize = new FontSizeExpressionInfoConverter().ConvertFrom(context, culture, txtValues[2]) as ExpressionInfo;
				// The family text is wrapped as an expression with no validation.
				return new FontDesigner(
					fontStyle,
					ExpressionInfo.FromString(txtValues[1]),
					fontSize,
					fontWeight);
			}
			return base.ConvertFrom(context, culture, value);
		}
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, 
			object value, Attribute[] attributes)
		{
			// These names must match the keys that CreateInstance reads from the property
			// dictionary.
			return GetProperties(context, value, attributes, new string[] { "FontStyle", "FontFamily", "FontSize", "FontWeight" });
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// A null dictionary gives null instead of a FontDesigner.
			if (propertyValues != null)
			{
				return new FontDesigner((ExpressionInfo)propertyValues["FontStyle"],
										(ExpressionInfo)propertyValues["FontFamily"],
										(ExpressionInfo)propertyValues["FontSize"],
										(ExpressionInfo)propertyValues["FontWeight"]);
			}
			return null;
		}
	}
}
