/*
 * Converts a border width between property-grid text and a BorderWidthDesigner holding a default
 * length plus optional Left, Right, Top and Bottom lengths. ConvertFrom reads up to five entries
 * in the order Default, Left, Right, Top, Bottom with one LengthExpressionInfoConverter. ConvertTo
 * writes the same order back. GetProperties and CreateInstance expose and rebuild the five
 * sub-properties by name.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class BorderWidthRootConverter : BaseExpandableConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object obj)
		{
			if (obj is string value)
			{
				string val = value.Trim();
				if (string.IsNullOrEmpty(val))
				{
					// Empty or whitespace-only text gives a designer built from the default border
					// width.
					return new BorderWidthDesigner(DesignerDefaults.DefaultBorderWidth);
				}

				string[] valuesFromList = GetValuesFromList(val, culture);
				int num = valuesFromList.Length;
				LengthExpressionInfoConverter lengthExpressionInfoConverter = new LengthExpressionInfoConverter();
				if (num == 1)
				{
					// A single entry is converted with the flag false and sets the default width
					// only.
					return new BorderWidthDesigner(lengthExpressionInfoConverter.ConvertFrom(context, culture, valuesFromList[0], false) as ExpressionInfo);
				}
				if (num < 6)
				{
					ExpressionInfo[] array = new ExpressionInfo[5];
					for (int i = 0; i < 5; i++)
					{
						// Sides not given in the text fall back to DesignerDefaults.BorderWidth.
						// For example, "1pt, 3pt" gives Default 1pt, Left 3pt, and the default
						// width for the other three sides.
						string text = ((i <= num - 1) ? valuesFromList[i] : ((string)DesignerDefaults.BorderWidth));
						// The flag is false for the default slot and true for each side slot, the
						// same split as in BorderStyleRootConverter.
						array[i] = lengthExpressionInfoConverter.ConvertFrom(context, culture, text, i != 0) as ExpressionInfo;
					}
					return new BorderWidthDesigner(array[0], array[1], array[2], array[3], array[4]);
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
				if (!(obj is BorderWidthDesigner))
				{
					return string.Empty;
				}

				BorderWidthDesigner borderWidthDesigner = (BorderWidthDesigner)obj;
				LengthExpressionInfoConverter lengthExpressionInfoConverter = new LengthExpressionInfoConverter();
				if (culture == null)
				{
					culture = CultureInfo.CurrentUICulture;
				}
				string text = culture.TextInfo.ListSeparator + " ";
				// With every side empty, only the default length is written, so the text parses
				// back through the one-entry branch.
				if (DesignerHelpers.IsEmptyExpression(borderWidthDesigner.Left) && DesignerHelpers.IsEmptyExpression(borderWidthDesigner.Right) && DesignerHelpers.IsEmptyExpression(borderWidthDesigner.Top) && DesignerHelpers.IsEmptyExpression(borderWidthDesigner.Bottom))
				{
					return lengthExpressionInfoConverter.ConvertTo(context, culture, borderWidthDesigner.Default, destinationType);
				}
				// The five lengths are joined with the culture's list separator plus a space, in
				// the same order ConvertFrom reads them.
				StringBuilder stringBuilder = new StringBuilder(35);
				stringBuilder.Append(lengthExpressionInfoConverter.ConvertTo(context, culture, borderWidthDesigner.Default, typeof(string)));
				stringBuilder.Append(text);
				stringBuilder.Append(lengthExpressionInfoConverter.ConvertTo(context, culture, borderWidthDesigner.Left, typeof(string)));
				stringBuilder.Append(text);
				stringBuilder.Append(lengthExpressionInfoConverter.ConvertTo(context, culture, borderWidthDesigner.Right, typeof(string)));
				stringBuilder.Append(text);
				stringBuilder.Append(lengthExpressionInfoConverter.ConvertTo(context, culture, borderWidthDesigner.Top, typeof(string)));
				stringBuilder.Append(text);
				stringBuilder.Append(lengthExpressionInfoConverter.ConvertTo(context, culture, borderWidthDesigner.Bottom, typeof(string)));
				return stringBuilder.ToString();
			}
			return base.ConvertTo(context, culture, obj, destinationType);
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object obj, Attribute[] attributeFilter)
		{
			return GetProperties(context, obj, attributeFilter, new string[5] { "Default", "Left", "Right", "Top", "Bottom" });
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// Values are cast to ExpressionInfo and passed in Default, Left, Right, Top, Bottom
			// order under the names GetProperties exposes.
			return new BorderWidthDesigner((ExpressionInfo)propertyValues["Default"], (ExpressionInfo)propertyValues["Left"], (ExpressionInfo)propertyValues["Right"], (ExpressionInfo)propertyValues["Top"], (ExpressionInfo)propertyValues["Bottom"]);
		}
	}
}
