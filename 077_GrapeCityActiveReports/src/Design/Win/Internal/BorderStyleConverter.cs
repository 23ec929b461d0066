/*
 * Converts a border-style designer value to and from the text shown in a property grid, and lists
 * one standard value per enum name. The text holds up to five list entries in the order Default,
 * Left, Right, Top, Bottom. ConvertTo, CreateInstance and GetProperties all use that same order,
 * so a written string fills the same slots when parsed back. EnumExpressionInfoConverter converts
 * each single entry in both directions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class BorderStyleConverter : BaseExpandableConverter
	{
		/// <summary>
		/// Cached standard values. They are built on the first successful GetStandardValues call
		/// and reused for every later context handled by this converter instance.
		/// </summary>
		private TypeConverter.StandardValuesCollection _enumValues;

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				string stringValue = ((string)value).Trim();
				// Blank or whitespace-only text resets to the designer default instead of failing.
				if (string.IsNullOrEmpty(stringValue))
				{
					return new BorderStyleDesigner(DesignerDefaults.DefaultBorderStyle);
				}

				string[] values = GetValuesFromList(stringValue, culture);

				int count = values.Length;
				EnumExpressionInfoConverter enumExpressionInfoConverter = new EnumExpressionInfoConverter();

				// One entry sets only the default style; two to five entries fill slots in the
				// order Default, Left, Right, Top, Bottom.
				if (count == 1)
				{
					return new BorderStyleDesigner(enumExpressionInfoConverter.ConvertFrom(context, culture, values[0], false) as ExpressionInfo);
				}

				if (count < 6)
				{
					// Example: "Solid, Dashed" gives count 2, so slots 0 and 1 come from the text
					// and slots 2 to 4 (Right, Top, Bottom) get DesignerDefaults.BorderStyle. An
					// empty list would give all five slots the default.
					ExpressionInfo[] borderStyles = new ExpressionInfo[5];
					for (int i = 0; i < 5; i++)
					{
						string expression;
						if (i > count - 1)
						{
							expression = (string)DesignerDefaults.BorderStyle;
						}
						else
						{
							expression = values[i];
						}
						// The last argument is false only for slot 0, so the Default entry is
						// converted differently from the four side entries.
						borderStyles[i] = enumExpressionInfoConverter.ConvertFrom(context, culture, expression, i != 0) as ExpressionInfo;
					}
					return new BorderStyleDesigner(borderStyles[0], borderStyles[1], borderStyles[2], borderStyles[3], borderStyles[4]);
				}
				// Six or more entries cannot map onto the five slots and are rejected.
				throw new ArgumentException(CommonResources.ParameterCountMismatch);
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				var enumConverter = new EnumExpressionInfoConverter();
				if (value is ExpressionInfo expression)
				{
					return enumConverter.ConvertTo(context, culture, expression, destinationType);
				}
				// Any value that is neither an ExpressionInfo nor a designer yields an empty
				// string rather than an exception.
				if (!(value is BorderStyleDesigner))
				{
					return string.Empty;
				}
				BorderStyleDesigner designer = (BorderStyleDesigner)value;

				if (culture == null)
				{
					culture = CultureInfo.CurrentUICulture;
				}

				// Entries are joined with the culture's list separator plus a space, for example
				// ", " under en-US.
				string listSeperator = culture.TextInfo.ListSeparator + " ";

				// When all four sides are empty, only the default is written, so the text has a
				// single entry and parses back to a single-argument designer.
				if (DesignerHelpers.IsEmptyExpression(designer.Left)
					&& DesignerHelpers.IsEmptyExpression(designer.Right)
						&& DesignerHelpers.IsEmptyExpression(designer.Top)
							&& DesignerHelpers.IsEmptyExpression(designer.Bottom))
				{
					return enumConverter.ConvertTo(context, culture, designer.Default, destinationType);
				}

				// Otherwise all five entries are written, Default first, even the empty ones, so
				// each position matches a ConvertFrom slot.
				StringBuilder sb = new StringBuilder(50);
				sb.Append(enumConverter.ConvertTo(context, culture, designer.Default, destinationType));
				sb.Append(listSeperator);
				sb.Append(enumConverter.ConvertTo(context, culture, designer.Left, destinationType));
				sb.Append(listSeperator);
				sb.Append(enumConverter.ConvertTo(context, culture, designer.Right, destinationType));
				sb.Append(listSeperator);
				sb.Append(enumConverter.ConvertTo(context, culture, designer.Top, destinationType));
				sb.Append(listSeperator);
				sb.Append(enumConverter.ConvertTo(context, culture, designer.Bottom, destinationType));

				return sb.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return base.GetProperties(context, value, attributes, new[] { "Default", "Left", "Right", "Top", "Bottom" });
		}

		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// Rebuilds the designer from the expanded sub-property values; each of the five is
			// cast to ExpressionInfo, so a value of another type throws.
			return new BorderStyleDesigner(
				(ExpressionInfo)propertyValues["Default"],
				(ExpressionInfo)propertyValues["Left"],
				(ExpressionInfo)propertyValues["Right"],
				(ExpressionInfo)propertyValues["Top"],
				(ExpressionInfo)propertyValues["Bottom"]);
		}


		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// The list is built once; later calls return the cache without reading the context.
			if (_enumValues == null)
			{
				try
				{
					var attribute = context.PropertyDescriptor.Attributes[typeof(ExpressionBaseTypeAttribute)];
					if (attribute == null)
					{
						// Without ExpressionBaseTypeAttribute there is no enum to list, so null is
						// returned and nothing is cached, which lets a later call try again.
						return null;
					}

					// Example: an enum with names A, B and C yields three designers, each built
					// from one name through ExpressionInfo.FromString.
					var borders = Enum.GetNames(((ExpressionBaseTypeAttribute)attribute).BaseType)
						.Select(e => new BorderStyleDesigner(ExpressionInfo.FromString(e))).ToArray();

					_enumValues = new TypeConverter.StandardValuesCollection(borders);
				}
				catch (ArgumentNullException)
				{
					// These catches cover cases such as Enum.GetNames rejecting a null or non-enum
					// base type. The cache is still unset at that point, so null is returned and a
					// later call retries.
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
}
