/*
 * Converts padding between property-grid text and a PaddingDesigner with Left, Right, Top and
 * Bottom lengths, without a separate default slot. ConvertFrom reads up to four entries in that
 * order and fills missing ones from DesignerDefaults.Padding. ConvertTo always writes all four.
 * GetProperties exposes the four sub-properties, and CreateInstance rebuilds the designer from
 * them, replacing empty values with the default padding.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class PaddingRootConverter : BaseExpandableConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object obj)
		{
			if (obj is string value)
			{
				string val = value.Trim();
				if (string.IsNullOrEmpty(val))
				{
					// Empty or whitespace-only text sets all four sides to the default padding.
					return new PaddingDesigner(DesignerDefaults.Padding, DesignerDefaults.Padding, DesignerDefaults.Padding, DesignerDefaults.Padding);
				}

				string[] valuesFromList = GetValuesFromList(val, culture);
				int num = valuesFromList.Length;
				LengthExpressionInfoConverter lengthExpressionInfoConverter = new LengthExpressionInfoConverter();
				ExpressionInfo[] array = new ExpressionInfo[4];
				// The count is checked before any parsing, so five or more entries throw without
				// converting any entry.
				if (num >= 5)
				{
					throw new ArgumentException(CommonResources.ParameterCountMismatch);
				}
				for (int i = 0; i < 4; i++)
				{
					// Missing trailing entries use the default padding. For example, "2pt, 4pt"
					// gives Left 2pt, Right 4pt, and the default padding for Top and Bottom.
					string text = ((i <= num - 1) ? valuesFromList[i] : ((string)DesignerDefaults.Padding));
					array[i] = lengthExpressionInfoConverter.ConvertFrom(context, culture, text) as ExpressionInfo;
				}
				return new PaddingDesigner(array[0], array[1], array[2], array[3]);
			}
			return base.ConvertFrom(context, culture, obj);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object obj, Type destinationType)
		{
			if (destinationType != typeof(string))
			{
				return base.ConvertTo(context, culture, obj, destinationType);
			}
			if (!(obj is PaddingDesigner))
			{
				// A non-designer value formats as an empty string, which ConvertFrom reads back as
				// all-default padding.
				return string.Empty;
			}
			if (culture == null)
			{
				culture = CultureInfo.CurrentUICulture;
			}
			string text = culture.TextInfo.ListSeparator + " ";
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(30);
			PaddingDesigner paddingDesigner = (PaddingDesigner)obj;
			LengthExpressionInfoConverter lengthExpressionInfoConverter = new LengthExpressionInfoConverter();
			// All four sides are always written, unlike the border converters, which drop the
			// sides when they are empty.
			stringBuilder.Append(lengthExpressionInfoConverter.ConvertTo(context, culture, paddingDesigner.Left, typeof(string)));
			stringBuilder.Append(text);
			stringBuilder.Append(lengthExpressionInfoConverter.ConvertTo(context, culture, paddingDesigner.Right, typeof(string)));
			stringBuilder.Append(text);
			stringBuilder.Append(lengthExpressionInfoConverter.ConvertTo(context, culture, paddingDesigner.Top, typeof(string)));
			stringBuilder.Append(text);
			stringBuilder.Append(lengthExpressionInfoConverter.ConvertTo(context, culture, paddingDesigner.Bottom, typeof(string)));
			return stringBuilder.ToString();
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object obj, Attribute[] attributeFilter)
		{
			return GetProperties(context, obj, attributeFilter, new string[4] { "Left", "Right", "Top", "Bottom" });
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// Each side read from the grid falls back to the default padding when it is empty, so
			// the designer never receives an empty side.
			ExpressionInfo expressionInfo = (ExpressionInfo)propertyValues["Top"];
			if (DesignerHelpers.IsEmptyExpression(expressionInfo))
			{
				expressionInfo = DesignerDefaults.Padding;
			}
			ExpressionInfo bottom = (ExpressionInfo)propertyValues["Bottom"];
			if (DesignerHelpers.IsEmptyExpression(bottom))
			{
				bottom = DesignerDefaults.Padding;
			}
			ExpressionInfo expressionInfo2 = (ExpressionInfo)propertyValues["Left"];
			if (DesignerHelpers.IsEmptyExpression(expressionInfo2))
			{
				expressionInfo2 = DesignerDefaults.Padding;
			}
			ExpressionInfo expressionInfo3 = (ExpressionInfo)propertyValues["Right"];
			if (DesignerHelpers.IsEmptyExpression(expressionInfo3))
			{
				expressionInfo3 = DesignerDefaults.Padding;
			}

			// The designer takes Left, Right, Top, Bottom, so the local variables are passed in
			// that order rather than the order they were read.
			return new PaddingDesigner(expressionInfo2, expressionInfo3, expressionInfo, bottom);
		}
	}
}
