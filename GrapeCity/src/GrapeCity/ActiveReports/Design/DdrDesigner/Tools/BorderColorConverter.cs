/*
 * Type converters that let a property grid show and edit border colors, border styles, border
 * widths and background images as designer objects. The root converters split a text list into up
 * to five expressions, in the order Default, Left, Right, Top and Bottom, and fill any missing
 * sides with designer defaults. On the way back they write either the Default alone or all five
 * parts, joined by the culture's list separator. The Default converters wrap one parsed expression
 * as the Default of a designer object, and they turn a designer object back into text from its
 * Default alone. The style converters cache their drop-down lists in an instance field on first
 * request, and the background image converter takes the fields other than Value from the report
 * item being edited.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
 /// <summary>
 /// Expandable converter for BorderColorDesigner: the grid shows the five color expressions as
 /// sub-properties and the collapsed row as one list string that round-trips through ConvertFrom
 /// and ConvertTo.
 /// </summary>
 internal sealed class BorderColorRootConverter : BaseExpandableConverter
	{
		/// <summary>
		/// Converts string to <see cref="BorderColorDesigner"/> instance.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Only strings are parsed here; any other source type falls through to the base
			// converter at the end.
			string valueAsString = value as string;
			if (valueAsString != null)
			{
				// Surrounding blanks are dropped, so a blank or all-space entry resets the border
				// to DesignerDefaults.DefaultBorderColor with no side overrides.
				valueAsString = valueAsString.Trim();
                if (String.IsNullOrEmpty(valueAsString))
				{
					return new BorderColorDesigner(DesignerDefaults.DefaultBorderColor);
				}
				// A null culture is replaced before splitting, so the list split and each color
				// parse use the same culture.
				if (culture == null)
				{
					culture = CultureInfo.CurrentUICulture;
				}
				// The number of items found decides the result: one item, two to five items, or
				// too many.
				string[] values = GetValuesFromList(valueAsString, culture);
				int count = values.Length;
				var colorPropertyConverter = new ColorExpressionInfoConverter();
				var nullableColorPropertyConverter = new NullableColorExpressionInfoConverter();
				// A single item becomes the whole designer value and is parsed through the
				// overload that takes an extra boolean argument.
				if (count == 1)
				{
					return new BorderColorDesigner(colorPropertyConverter.ConvertFrom(context, culture, values[0], true) as ExpressionInfo);
				}
                else if (count < 6)
                {
                    // For two to five items, slot 0 (Default) goes through the plain color
                    // converter and slots 1–4 (Left, Right, Top, Bottom) through the nullable one.
                    // Example: two items give Default from item 0 and Left from item 1, while
                    // Right, Top and Bottom are filled from DesignerDefaults.BorderColor.
                    var expInfos = new ExpressionInfo[5];
                    expInfos[0] = colorPropertyConverter.ConvertFrom(context, culture, values[0]) as ExpressionInfo;
                    for (var i = 1; i < 5; i++)
                    {
                        string itemValue;
                        // True when the list has no item at position i, so the side takes the
                        // default color text.
                        if (i > count - 1)
                        {
                            itemValue = (string)DesignerDefaults.BorderColor;
                        }
                        else
                        {
                            itemValue = values[i];
                        }
                        expInfos[i] = nullableColorPropertyConverter.ConvertFrom(context, culture, itemValue) as ExpressionInfo;
                    }
                    return new BorderColorDesigner(expInfos[0], expInfos[1], expInfos[2], expInfos[3], expInfos[4]);
                }
				// Six or more items cannot map onto the five slots and are rejected.
				throw new ArgumentException(GrapeCity.ActiveReports.Design.Resources.CommonResources.ParameterCountMismatch);
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Converts <see cref="BorderColorDesigner"/> to string.
		/// </summary>
		/// <exception cref="System.ArgumentException">
		/// The <paramref name="destinationType"/> parameter is <see langword="null"/>.
		/// </exception>
		/// <exception cref="System.NotSupportedException">
		/// The conversion cannot be performed.
		/// </exception>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				// Any value that is not a BorderColorDesigner, null included, is shown as an empty
				// string.
				var borderColorConvValue = value as BorderColorDesigner;
                if (borderColorConvValue == null)
				{
					return string.Empty;
				}
				var bcc = (BorderColorDesigner)value;
				if (culture == null)
				{
					culture = CultureInfo.CurrentUICulture;
				}
				// The separator is the culture's list separator followed by a space; with a ","
				// separator the parts are joined by ", ".
				string listSeparator = culture.TextInfo.ListSeparator + " ";
				var colorPropertyConverter = new ColorExpressionInfoConverter();
				var nullableColorPropertyConverter = new NullableColorExpressionInfoConverter();
                // When no side has its own color, only the Default is written, so the text parses
                // back through the single-item branch of ConvertFrom.
                if (ReportDesignHelpers.IsEmptyExpression(bcc.Left) && ReportDesignHelpers.IsEmptyExpression(bcc.Right) && ReportDesignHelpers.IsEmptyExpression(bcc.Top) && ReportDesignHelpers.IsEmptyExpression(bcc.Bottom))
				{
					return colorPropertyConverter.ConvertTo(context, culture, bcc.Default, typeof(string));
				}
				// Otherwise all five parts are written in the same order that ConvertFrom reads
				// them, so the string parses back into the same slots.
				var builder = new StringBuilder(50);
				builder.Append(colorPropertyConverter.ConvertTo(context, culture, bcc.Default, typeof(string)));
				builder.Append(listSeparator);
				builder.Append(nullableColorPropertyConverter.ConvertTo(context, culture, bcc.Left, typeof(string)));
				builder.Append(listSeparator);
				builder.Append(nullableColorPropertyConverter.ConvertTo(context, culture, bcc.Right, typeof(string)));
				builder.Append(listSeparator);
				builder.Append(nullableColorPropertyConverter.ConvertTo(context, culture, bcc.Top, typeof(string)));
				builder.Append(listSeparator);
				builder.Append(nullableColorPropertyConverter.ConvertTo(context, culture, bcc.Bottom, typeof(string)));
				return builder.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Returns a collection of properties pertaining to
		/// an <see cref="BorderColorDesigner"/>.
		/// </summary>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// These names set which sub-properties the grid shows and must match the keys read by
			// CreateInstance.
			return this.GetProperties(context, value, attributes, new string[] { "Default", "Left", "Right", "Top", "Bottom" });
		}

		/// <summary>
		/// Creates an instance of <see cref="BorderColorDesigner"/>
		/// given a dictionary of property values.
		/// </summary>
		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// Rebuilds the designer from the edited sub-property values, using the same five keys
			// listed in GetProperties.
			return new BorderColorDesigner((ExpressionInfo)propertyValues["Default"], (ExpressionInfo)propertyValues["Left"],
				(ExpressionInfo)propertyValues["Right"], (ExpressionInfo)propertyValues["Top"], (ExpressionInfo)propertyValues["Bottom"]);
		}
	}

	/// <summary>
	/// Converter for a single color that is stored as the Default of a BorderColorDesigner, with no
	/// side overrides.
	/// </summary>
	internal sealed class DefaultBorderColorConverter : ColorExpressionInfoConverter
	{
		/// <summary>
		/// Cache of designer-wrapped standard values, built on the first successful
		/// GetStandardValues call and reused for the life of this converter instance.
		/// </summary>
		private StandardValuesCollection _designBorderColorValues = null;

		/// <summary>
		/// Converts the string to an <see cref="ExpressionInfo"/>
		/// or <see cref="BorderColorDesigner"/>.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// The inherited color parsing runs first; only an ExpressionInfo result is wrapped,
			// and null or any other result is returned unchanged.
			object expInf = base.ConvertFrom(context, culture, value);
			if (expInf != null)
			{
				if (expInf is ExpressionInfo)
				{
					return new BorderColorDesigner((ExpressionInfo)expInf);
				}
			}
			return expInf;
		}

		/// <summary>
		/// Converts the <see cref="BorderColorDesigner"/> to
		/// an <see cref="ExpressionInfo"/> or string.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Only the Default color is written as text; side colors held by the designer do not
			// appear.
			if (destinationType == typeof(string))
			{
				var borderColorConvValue = value as BorderColorDesigner;
                if (borderColorConvValue == null)
				{
					return string.Empty;
				}
				var bColor = (BorderColorDesigner)value;
				return base.ConvertTo(context, culture, bColor.Default, destinationType);
			}
			else
			{
				// For other destination types the raw value is passed to the base converter
				// without unwrapping.
				return base.ConvertTo(context, culture, value, destinationType);
			}
		}

		/// <summary>
		/// Returns list of possible values.
		/// </summary>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// Each base standard value is wrapped in a designer so that the drop-down entries have
			// the same type as the property value.
			if (_designBorderColorValues == null)
			{
				StandardValuesCollection expInfValues = base.GetStandardValues(context);
                try
                {
                    BorderColorDesigner[] bStyleValues = new BorderColorDesigner[expInfValues.Count];
                    for (int i = 0; i < expInfValues.Count; i++)
                    {
                        bStyleValues[i] = new BorderColorDesigner((ExpressionInfo)expInfValues[i]);
                    }
                    _designBorderColorValues = new StandardValuesCollection(bStyleValues);
                }
                catch (ArgumentNullException)
                {
                    return _designBorderColorValues;
                }
                catch (ArgumentException)
                {
                    return _designBorderColorValues;
                }
            }
			return _designBorderColorValues;
		}

		/// <summary>
		/// Creates an instance of <see cref="BorderColorDesigner"/>
		/// given a dictionary of property values.
		/// </summary>
		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// Only the Default key is read; the result has no side overrides.
			return new BorderColorDesigner((ExpressionInfo)propertyValues["Default"]);
		}
	}

	/// <summary>
	/// Converter for a single border style stored as the Default of a BorderStyleDesigner, backed
	/// by the enum expression converter.
	/// </summary>
	internal sealed class DefaultBorderStyleConverter : EnumExpressionInfoConverter
	{
		/// <summary>
		/// Lazily filled cache of designer-wrapped style values, reused by later GetStandardValues
		/// calls on this instance.
		/// </summary>
		private StandardValuesCollection _designBorderStyleValues = null;

		/// <summary>
		/// The base converter is bound to Enums.BorderStyle whatever type argument is passed.
		/// </summary>
		public DefaultBorderStyleConverter(Type t)
			: base(typeof(Enums.BorderStyle))
		{

		}

		/// <summary>
		/// Converts the string to an <see cref="ExpressionInfo"/>
		/// or <see cref="BorderStyleDesigner"/>.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Calls the four-argument ConvertFrom overload with true; an ExpressionInfo result is
			// wrapped as the Default, and any other result is returned as is.
			object expInf = ConvertFrom(context, culture, value, true);
			if (expInf != null)
			{
				if (expInf is ExpressionInfo)
				{
					return new BorderStyleDesigner((ExpressionInfo)expInf);
				}
			}
			return expInf;
		}

		/// <summary>
		/// Converts the <see cref="BorderStyleDesigner"/> to
		/// an <see cref="ExpressionInfo"/> or string.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Text output is the Default style alone, formatted by the enum converter.
			if (destinationType == typeof(string))
			{
				var borderStyleConvValue = value as BorderStyleDesigner;
                if (borderStyleConvValue == null)
				{
					return string.Empty;
				}
				var bStyle = (BorderStyleDesigner)value;
				return base.ConvertTo(context, culture, bStyle.Default, destinationType);
			}
			else
			{
				// Other destination types receive the unwrapped value unchanged.
				return base.ConvertTo(context, culture, value, destinationType);
			}
		}

		/// <summary>
		/// Creates an instance of <see cref="BorderStyleDesigner"/>
		/// given a dictionary of property values.
		/// </summary>
		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// Builds a style designer from the Default key only.
			return new BorderStyleDesigner((ExpressionInfo)propertyValues["Default"]);
		}

		/// <summary>
		/// Indicates, whether list of possible values is supported.
		/// </summary>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			// Always true, so the grid offers the drop-down list built by GetStandardValues.
			return true;
		}

		/// <summary>
		/// Returns list of possible values.
		/// </summary>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// Same lazy wrapping as in the color converter: if an exception is caught the cache
			// stays null and the next call retries.
			if (_designBorderStyleValues == null)
			{
				StandardValuesCollection expInfValues = base.GetStandardValues(context);
                try
                {
                    BorderStyleDesigner[] bStyleValues = new BorderStyleDesigner[expInfValues.Count];
                    for (int i = 0; i < expInfValues.Count; i++)
                    {
                        bStyleValues[i] = new BorderStyleDesigner((ExpressionInfo)expInfValues[i]);
                    }
                    _designBorderStyleValues = new StandardValuesCollection(bStyleValues);
                }
                catch (ArgumentNullException)
                {
                    return _designBorderStyleValues;
                }
                catch (ArgumentException)
                {
                    return _designBorderStyleValues;
                }
            }
			return _designBorderStyleValues;
		}
	}

	/// <summary>
	/// Converter for a single border width stored as the Default of a BorderWidthDesigner, using
	/// the length expression converter for parsing and formatting.
	/// </summary>
	internal sealed class DefaultBorderWidthConverter : LengthExpressionInfoConverter
	{
		/// <summary>
		/// Converts the string to an <see cref="ExpressionInfo"/>
		/// or <see cref="BorderWidthDesigner"/>.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// An ExpressionInfo produced by the length parser is wrapped as the Default, and
			// anything else is returned unchanged.
			object expInf = base.ConvertFrom(context, culture, value);
			if (expInf != null)
			{
				if (expInf is ExpressionInfo)
				{
					return new BorderWidthDesigner((ExpressionInfo)expInf);
				}
			}
			return expInf;
		}

		/// <summary>
		/// Converts the <see cref="BorderWidthDesigner"/> to
		/// an <see cref="ExpressionInfo"/> or string.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Text output shows only the Default width.
			if (destinationType == typeof(string))
			{
				var borderWidthConvValue = value as BorderWidthDesigner;
                if (borderWidthConvValue == null)
				{
					return string.Empty;
				}
				var bWidth = (BorderWidthDesigner)value;
				return base.ConvertTo(context, culture, bWidth.Default, destinationType);
			}
			else
			{
				return base.ConvertTo(context, culture, value, destinationType);
			}
		}

		/// <summary>
		/// Creates an instance of <see cref="BorderWidthDesigner"/>
		/// given a dictionary of property values.
		/// </summary>
		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// Only the Default key is read; side widths are left unset.
			return new BorderWidthDesigner((ExpressionInfo)propertyValues["Default"]);
		}
	}

/// <summary>
/// Expandable converter for BorderStyleDesigner: five style sub-properties, list-string editing and
/// a drop-down of whole-border styles.
/// </summary>
internal sealed class BorderStyleRootConverter : BaseExpandableConverter
	{
		/// <summary>
		/// Cache of the drop-down entries, one designer per allowed enum name, built once per
		/// converter instance.
		/// </summary>
		private StandardValuesCollection _enumValues = null;

		/// <summary>
		/// Converts string to <see cref="BorderStyleDesigner"/> instance.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string valueAsString = value as string;
			if (valueAsString != null)
			{
				// A trimmed empty string resets the value to DesignerDefaults.DefaultBorderStyle.
				valueAsString = valueAsString.Trim();
                if (String.IsNullOrEmpty(valueAsString))
				{
					return new BorderStyleDesigner(DesignerDefaults.DefaultBorderStyle);
				}
				// The culture is passed on as received; unlike the color and width converters, no
				// null check comes before the split.
				string[] values = GetValuesFromList(valueAsString, culture);
				int count = values.Length;
				var styleConverter = new EnumExpressionInfoConverter();
				if (count == 1)
				{
					// A single item is parsed with false as the extra flag, the same flag used for
					// the Default slot in the list branch.
					return new BorderStyleDesigner(styleConverter.ConvertFrom(context, culture, values[0], false) as ExpressionInfo);
				}
                else if (count < 6)
                {
                    // Unlike the color converter, one converter parses all five slots; the flag is
                    // false for Default (i = 0) and true for each side.
                    var expInfos = new ExpressionInfo[5];
                    for (var i = 0; i < 5; i++)
                    {
                        string itemValue;
                        if (i > count - 1)
                        {
                            // Sides with no item take DesignerDefaults.BorderStyle; for example,
                            // three items fill Default, Left and Right, and Top and Bottom get the
                            // default.
                            itemValue = (string)DesignerDefaults.BorderStyle;
                        }
                        else
                        {
                            itemValue = values[i];
                        }
                        expInfos[i] = styleConverter.ConvertFrom(context, culture, itemValue, i > 0) as ExpressionInfo;
                    }
                    return new BorderStyleDesigner(expInfos[0], expInfos[1], expInfos[2], expInfos[3], expInfos[4]);
                }
				// More than five items is a count mismatch.
				throw new ArgumentException(GrapeCity.ActiveReports.Design.Resources.CommonResources.ParameterCountMismatch);
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Converts <see cref="BorderStyleDesigner"/> to string.
		/// </summary>
		/// <exception cref="System.ArgumentException">
		/// The <paramref name="destinationType"/> parameter is <see langword="null"/>.
		/// </exception>
		/// <exception cref="System.NotSupportedException">
		/// The conversion cannot be performed.
		/// </exception>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				var styleConverter = new EnumExpressionInfoConverter();
				// A bare ExpressionInfo is formatted directly instead of being treated as a
				// designer.
				if (value is ExpressionInfo)
				{
					return styleConverter.ConvertTo(context, culture, value, destinationType);
				}
				var bStyleConvValue = value as BorderStyleDesigner;
                if (bStyleConvValue == null)
				{
					return string.Empty;
				}
				var bs = (BorderStyleDesigner)value;
				if (culture == null)
				{
					culture = CultureInfo.CurrentUICulture;
				}
				string listSeparator = culture.TextInfo.ListSeparator + " ";
                // With no side overrides, only the Default style is written, which reparses as a
                // single item.
                if (ReportDesignHelpers.IsEmptyExpression(bs.Left) && ReportDesignHelpers.IsEmptyExpression(bs.Right) && ReportDesignHelpers.IsEmptyExpression(bs.Top) && ReportDesignHelpers.IsEmptyExpression(bs.Bottom))
				{
					return styleConverter.ConvertTo(context, culture, bs.Default, destinationType);
				}
				// All five styles are written in Default, Left, Right, Top, Bottom order to match
				// the parse order.
				var builder = new StringBuilder(50);
				builder.Append(styleConverter.ConvertTo(context, culture, bs.Default, destinationType));
				builder.Append(listSeparator);
				builder.Append(styleConverter.ConvertTo(context, culture, bs.Left, destinationType));
				builder.Append(listSeparator);
				builder.Append(styleConverter.ConvertTo(context, culture, bs.Right, destinationType));
				builder.Append(listSeparator);
				builder.Append(styleConverter.ConvertTo(context, culture, bs.Top, destinationType));
				builder.Append(listSeparator);
				builder.Append(styleConverter.ConvertTo(context, culture, bs.Bottom, destinationType));
				return builder.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Returns a collection of properties pertaining to
		/// an <see cref="BorderStyleDesigner"/>.
		/// </summary>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// The sub-property names match the keys used by CreateInstance.
			return this.GetProperties(context, value, attributes, new string[] { "Default", "Left", "Right", "Top", "Bottom" });
		}

		/// <summary>
		/// Creates an instance of <see cref="BorderStyleDesigner"/>
		/// given a dictionary of property values.
		/// </summary>
		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			return new BorderStyleDesigner((ExpressionInfo)propertyValues["Default"], (ExpressionInfo)propertyValues["Left"],
				(ExpressionInfo)propertyValues["Right"], (ExpressionInfo)propertyValues["Top"], (ExpressionInfo)propertyValues["Bottom"]);
		}

		/// <summary>
		/// Indicates, whether list of possible values is supported.
		/// </summary>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			// Always true, so the grid shows a drop-down built from enum names.
			return true;
		}

		/// <summary>
		/// Returns list of possible values.
		/// </summary>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			if (_enumValues == null)
			{
                try
                {
                    // The enum type comes from the ExpressionBaseTypeAttribute on the property
                    // being edited, not from the converter itself.
                    Type t = ((ExpressionBaseTypeAttribute)context.PropertyDescriptor.Attributes[typeof(ExpressionBaseTypeAttribute)]).BaseType;
                    string[] values = Enum.GetNames(t);
                    if (t == typeof(Enums.BorderStyle))
                    {
                        // For Enums.BorderStyle, every name starting with "DashDot" is left out of
                        // the list.
                        values = values.Where(ch => !ch.StartsWith("DashDot")).ToArray();
                    }
                    int count = values.Length;
                    BorderStyleDesigner[] styleValues = new BorderStyleDesigner[count];
                    for (int i = 0; i < count; i++)
                    {
                        // Each enum name becomes a designer whose Default is the expression made
                        // from that name, with no side overrides.
                        styleValues[i] = new BorderStyleDesigner(ExpressionInfo.FromString(values[i]));
                    }
                    _enumValues = new StandardValuesCollection(styleValues);
                }
                catch (ArgumentNullException)
                {
                    return _enumValues;
                }
                catch (ArgumentException)
                {
                    return _enumValues;
                }
            }
			return _enumValues;
		}
	}

	/// <summary>
	/// Expandable converter for BorderWidthDesigner that parses and formats five length
	/// expressions.
	/// </summary>
	internal sealed class BorderWidthRootConverter : BaseExpandableConverter
	{
		/// <summary>
		/// Converts string to <see cref="BorderWidthDesigner"/> instance.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				// The trimmed string replaces value, so later casts read the trimmed text.
				value = ((string)value).Trim();
				if (string.IsNullOrEmpty((string)value))
				{
					// A blank entry resets the width to DesignerDefaults.DefaultBorderWidth.
					return new BorderWidthDesigner(DesignerDefaults.DefaultBorderWidth);
				}
				string[] values = GetValuesFromList((string)value, culture);
				int count = values.Length;
				var lengthConverter = new LengthExpressionInfoConverter();
				if (count == 1)
				{
					// A single length becomes the Default and is parsed with the flag false.
					return new BorderWidthDesigner(lengthConverter.ConvertFrom(context, culture, values[0], false) as ExpressionInfo);
				}
                else if (count < 6)
                {
                    // Two to five items fill the slots in order; missing sides take
                    // DesignerDefaults.BorderWidth, and the flag is true for every slot except
                    // Default.
                    var expInfos = new ExpressionInfo[5];
                    for (var i = 0; i < 5; i++)
                    {
                        string itemValue;
                        if (i > count - 1)
                        {
                            itemValue = (string)DesignerDefaults.BorderWidth;
                        }
                        else
                        {
                            itemValue = values[i];
                        }
                        expInfos[i] = lengthConverter.ConvertFrom(context, culture, itemValue, i > 0) as ExpressionInfo;
                    }
                    return new BorderWidthDesigner(expInfos[0], expInfos[1], expInfos[2], expInfos[3], expInfos[4]);
                }
				// Six or more items are rejected with the shared count-mismatch message.
				throw new ArgumentException(GrapeCity.ActiveReports.Design.Resources.CommonResources.ParameterCountMismatch);
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Converts <see cref="BorderWidthDesigner"/> to string.
		/// </summary>
		/// <exception cref="System.ArgumentException">
		/// The <paramref name="destinationType"/> parameter is <see langword="null"/>.
		/// </exception>
		/// <exception cref="System.NotSupportedException">
		/// The conversion cannot be performed.
		/// </exception>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				// A value that is not a BorderWidthDesigner is shown as an empty string.
				var borderWidthConvValue = value as BorderWidthDesigner;
                if (borderWidthConvValue == null)
				{
					return string.Empty;
				}
				var bw = (BorderWidthDesigner)value;
				var lengthConverter = new LengthExpressionInfoConverter();
				if (culture == null)
				{
					culture = CultureInfo.CurrentUICulture;
				}
				string listSeparator = culture.TextInfo.ListSeparator + " ";
                // When all four sides are empty, only the Default length is written.
                if (ReportDesignHelpers.IsEmptyExpression(bw.Left) && ReportDesignHelpers.IsEmptyExpression(bw.Right) && ReportDesignHelpers.IsEmptyExpression(bw.Top) && ReportDesignHelpers.IsEmptyExpression(bw.Bottom))
				{
					return lengthConverter.ConvertTo(context, culture, bw.Default, destinationType);
				}
				// All five lengths are written in the order ConvertFrom reads them.
				var builder = new StringBuilder(35);
				builder.Append(lengthConverter.ConvertTo(context, culture, bw.Default, typeof(string)));
				builder.Append(listSeparator);
				builder.Append(lengthConverter.ConvertTo(context, culture, bw.Left, typeof(string)));
				builder.Append(listSeparator);
				builder.Append(lengthConverter.ConvertTo(context, culture, bw.Right, typeof(string)));
				builder.Append(listSeparator);
				builder.Append(lengthConverter.ConvertTo(context, culture, bw.Top, typeof(string)));
				builder.Append(listSeparator);
				builder.Append(lengthConverter.ConvertTo(context, culture, bw.Bottom, typeof(string)));
				return builder.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Returns a collection of properties pertaining to
		/// an <see cref="BorderWidthDesigner"/>.
		/// </summary>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// The sub-property names match the keys read back in CreateInstance.
			return this.GetProperties(context, value, attributes, new string[] { "Default", "Left", "Right", "Top", "Bottom" });
		}

		/// <summary>
		/// Creates an instance of <see cref="BorderWidthDesigner"/>
		/// given a dictionary of property values.
		/// </summary>
		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			return new BorderWidthDesigner((ExpressionInfo)propertyValues["Default"], (ExpressionInfo)propertyValues["Left"],
				(ExpressionInfo)propertyValues["Right"], (ExpressionInfo)propertyValues["Top"], (ExpressionInfo)propertyValues["Bottom"]);
		}
	}

/// <summary>
/// Expandable converter for BackgroundImageDesigner; typed text sets only the Value part, and the
/// other parts come from the edited item or from sub-properties.
/// </summary>
internal sealed class BackgroundImageRootConverter : BaseExpandableConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
            if (value is string)
			{
				value = ((string)value).Trim();
				// The trimmed text is parsed into the Value expression by the background-image
				// value converter.
				var valueConverter = new BackgroundImageValueExpressionInfoConverter();
				var valueInfo = (ExpressionInfo)valueConverter.ConvertFrom(context, culture, value);
				// Without a ReportItem as the edited instance, there is no current image to copy
				// from, so the designer holds only the new Value.
				if (context == null || context.Instance == null || !(context.Instance is ReportItem))
				{
					return new BackgroundImageDesigner(valueInfo);
				}
				// Source, MIMEType and BackgroundRepeat are copied from the item's current
				// Style.BackgroundImage, so typing in the row replaces only the Value; the text is
				// converted again for this call.
				var bg = ((ReportItem)context.Instance).Style.BackgroundImage;
				return new BackgroundImageDesigner(bg.Source, (ExpressionInfo)valueConverter.ConvertFrom(context, culture, value), bg.MIMEType, bg.BackgroundRepeat);
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				// Only the Value part is shown in the collapsed row; the other parts are visible
				// only as sub-properties.
				if (value is BackgroundImageDesigner)
				{
					var biValue = (BackgroundImageDesigner)value;
					return new BackgroundImageValueExpressionInfoConverter().ConvertTo(context, culture, biValue.Value, typeof(string));
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// Four sub-properties; their names are the keys CreateInstance reads.
			return this.GetProperties(context, value, attributes, new string[] { "Source", "Value", "MIMEType", "BackgroundRepeat" });
		}

		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// If the Value entry already holds a whole BackgroundImageDesigner, it is returned as
			// is instead of being rebuilt from the four entries.
			if (propertyValues["Value"] is BackgroundImageDesigner)
			{
				return propertyValues["Value"];
			}
			return new BackgroundImageDesigner(
				(ImageSource)propertyValues["Source"], (ExpressionInfo)propertyValues["Value"],
				(ExpressionInfo)propertyValues["MIMEType"], (ExpressionInfo)propertyValues["BackgroundRepeat"]);
		}
	}
}
