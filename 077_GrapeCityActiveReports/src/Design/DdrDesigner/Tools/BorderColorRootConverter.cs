/*
 * Converts a border color between property-grid text and a BorderColorDesigner that holds a
 * default color plus optional Left, Right, Top and Bottom colors. ConvertFrom reads a list of up
 * to five entries in the order Default, Left, Right, Top, Bottom, and ConvertTo writes that same
 * order back. GetProperties and CreateInstance let the grid expand the value into those five
 * sub-properties and rebuild it from the edited values.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class BorderColorRootConverter : BaseExpandableConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object obj)
		{
			if (obj is string value)
			{
				string val = value.Trim();
				// The check is made on the original string, so empty input gives a designer built
				// from the designer default color and nothing is parsed.
				if (string.IsNullOrEmpty((string)obj))
				{
					return new BorderColorDesigner(DesignerDefaults.DefaultBorderColor);
				}

				if (culture == null)
				{
					culture = CultureInfo.CurrentUICulture;
				}
				// The culture has been filled in just above, so the list is split with a concrete
				// culture, and the entry count picks the branch below.
				string[] valuesFromList = GetValuesFromList(val, culture);
				int num = valuesFromList.Length;
				ColorExpressionInfoConverter colorExpressionInfoConverter = new ColorExpressionInfoConverter();
				NullableColorExpressionInfoConverter nullableColorExpressionInfoConverter = new NullableColorExpressionInfoConverter();
				if (num == 1)
				{
					// One entry sets only the default color, which matches what ConvertTo writes
					// when no side has its own color.
					return new BorderColorDesigner(colorExpressionInfoConverter.ConvertFrom(context, culture, valuesFromList[0], true) as ExpressionInfo);
				}
				// Up to five entries fill a five-slot array, and missing sides are filled from
				// DesignerDefaults.BorderColor. For example, "Black, Red" gives Default Black and
				// Left Red, and Right, Top and Bottom get the default border color.
				if (num < 6)
				{
					ExpressionInfo[] array = new ExpressionInfo[5];
					// The default slot goes through the plain color converter, while each side
					// goes through the nullable one.
					array[0] = colorExpressionInfoConverter.ConvertFrom(context, culture, valuesFromList[0]) as ExpressionInfo;
					for (int i = 1; i < 5; i++)
					{
						string text = ((i <= num - 1) ? valuesFromList[i] : ((string)DesignerDefaults.BorderColor));
						array[i] = nullableColorExpressionInfoConverter.ConvertFrom(context, culture, text) as ExpressionInfo;
					}
					return new BorderColorDesigner(array[0], array[1], array[2], array[3], array[4]);
				}
				// Six or more entries throw an ArgumentException.
				throw new ArgumentException(CommonResources.ParameterCountMismatch);
			}
			return base.ConvertFrom(context, culture, obj);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object obj, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				if (!(obj is BorderColorDesigner))
				{
					return string.Empty;
				}

				BorderColorDesigner borderColorDesigner = (BorderColorDesigner)obj;
				if (culture == null)
				{
					culture = CultureInfo.CurrentUICulture;
				}
				// Entries are joined with the culture's list separator and a space, for example ",
				// " where the separator is a comma.
				string text = culture.TextInfo.ListSeparator + " ";
				ColorExpressionInfoConverter colorExpressionInfoConverter = new ColorExpressionInfoConverter();
				NullableColorExpressionInfoConverter nullableColorExpressionInfoConverter = new NullableColorExpressionInfoConverter();
				// When no side has its own expression, only the default is written, so the text
				// reads back through the one-entry branch of ConvertFrom.
				if (DesignerHelpers.IsEmptyExpression(borderColorDesigner.Left) && DesignerHelpers.IsEmptyExpression(borderColorDesigner.Right) && DesignerHelpers.IsEmptyExpression(borderColorDesigner.Top) && DesignerHelpers.IsEmptyExpression(borderColorDesigner.Bottom))
				{
					return colorExpressionInfoConverter.ConvertTo(context, culture, borderColorDesigner.Default, typeof(string));
				}
				System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(50);
				stringBuilder.Append(colorExpressionInfoConverter.ConvertTo(context, culture, borderColorDesigner.Default, typeof(string)));
				stringBuilder.Append(text);
				stringBuilder.Append(nullableColorExpressionInfoConverter.ConvertTo(context, culture, borderColorDesigner.Left, typeof(string)));
				stringBuilder.Append(text);
				stringBuilder.Append(nullableColorExpressionInfoConverter.ConvertTo(context, culture, borderColorDesigner.Right, typeof(string)));
				stringBuilder.Append(text);
				stringBuilder.Append(nullableColorExpressionInfoConverter.ConvertTo(context, culture, borderColorDesigner.Top, typeof(string)));
				stringBuilder.Append(text);
				stringBuilder.Append(nullableColorExpressionInfoConverter.ConvertTo(context, culture, borderColorDesigner.Bottom, typeof(string)));
				return stringBuilder.ToString();
			}
			return base.ConvertTo(context, culture, obj, destinationType);
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object obj, Attribute[] attributeFilter)
		{
			// These names and their order decide which sub-properties the grid shows.
			// CreateInstance reads the values back under the same keys.
			return GetProperties(context, obj, attributeFilter, new string[5] { "Default", "Left", "Right", "Top", "Bottom" });
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// Each dictionary value is cast to ExpressionInfo and passed in the same Default,
			// Left, Right, Top, Bottom order that ConvertFrom uses.
			return new BorderColorDesigner((ExpressionInfo)propertyValues["Default"], (ExpressionInfo)propertyValues["Left"], (ExpressionInfo)propertyValues["Right"], (ExpressionInfo)propertyValues["Top"], (ExpressionInfo)propertyValues["Bottom"]);
		}
	}
}
