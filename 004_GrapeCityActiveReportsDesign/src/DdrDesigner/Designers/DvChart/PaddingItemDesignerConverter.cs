/*
 * Lets a property grid show a PaddingDesigner as one line of text and edit it either as that text
 * or as four expandable sub-properties. ConvertTo joins the four resolved sides with the culture's
 * list separator. ConvertFrom splits user text, parses each piece with
 * LengthExpressionInfoConverter, validates constant lengths and writes them back through Update on
 * the designer the property already holds. GetProperties orders the sub-properties left, right,
 * top, bottom.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed class PaddingItemDesignerConverter : ExpandableObjectConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
				return true;
			return base.CanConvertTo(context, destinationType);
		}
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string)) return true;
			return base.CanConvertFrom(context, sourceType);
		}
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				var designer = value as PaddingDesigner;
				if (designer != null)
				{
					// A null culture falls back to the current UI culture for the separator, while
					// the format itself uses the invariant culture. With a comma separator, sides
					// 1pt, 2pt, 3pt, 4pt give "1pt, 2pt, 3pt, 4pt".
					if (culture == null) culture = CultureInfo.CurrentUICulture;
					return string.Format(CultureInfo.InvariantCulture, "{0}{4} {1}{4} {2}{4} {3}", designer.Left, designer.Right, designer.Top, designer.Bottom, culture.TextInfo.ListSeparator);
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                // Text is parsed only when the property currently holds a PaddingDesigner, because
                // the result is written into that existing instance and returned. Otherwise the
                // base converter handles the value.
                if (context.PropertyDescriptor?.GetValue(context.Instance) is PaddingDesigner designer)
                {
                    var paddingInfo = BaseExpandableConverter.GetValuesFromList(text.Trim(), culture);
                    // Up to four values are accepted; five or more throw.
                    if (paddingInfo.Length >= 5)
                        throw new ArgumentException(CommonResources.ParameterCountMismatch);
                    var lengthConverter = new LengthExpressionInfoConverter();
                    // Missing trailing sides take the default padding, so two values set left and
                    // right and leave top and bottom at the default.
                    var expressions = Enumerable.Range(0, 4)
                        .Select(i => lengthConverter.ConvertFrom(
                            context,
                            culture,
                            i < paddingInfo.Length ? paddingInfo[i] : DesignerDefaults.Padding.ToString()) as ExpressionInfo)
                        .ToArray();
                    // C# evaluates all four ValidatePadding arguments before Update runs, so one
                    // invalid value throws before any side is written.
                    designer.Update(ValidatePadding(expressions[0]), ValidatePadding(expressions[1]), ValidatePadding(expressions[2]), ValidatePadding(expressions[3]));
                    return designer;
                }
            }
            return base.ConvertFrom(context, culture, value);
        }

		private static ExpressionInfo ValidatePadding(ExpressionInfo expression)
		{
			// Only constant expressions are checked; computed expressions pass through
			// unevaluated.
			if (expression.IsConstant)
			{ // static value
				var value = expression.EvalConst(false);
                // A constant that evaluates to null becomes an empty-string expression, and an
                // empty string passes without a length check.
                if (value is null)
                    return ExpressionInfo.EmptyString;
				var val = value.ToString();
				if (val.Length > 0)
				{ // non-empty value
					var length = new Length(val);
					if (!length.IsValid)
						throw new ArgumentException(CommonResources.InvalidExpressionLength);
					// The bounds are inclusive: 0pt and 1000pt pass, while -1pt or 1001pt throw.
					// An unparsable length throws ArgumentException instead.
					var min = new Length("0pt");
					var max = new Length("1000pt");

					// If padding is less than 0pt or greater than 1000pt, throw an exception
					if (length < min || length > max)
						throw new Exception(string.Format(CommonResources.InvalidLengthUnitRange, min.ToString(CultureInfo.InvariantCulture), max.ToString(CultureInfo.InvariantCulture)));
				}
			}
			return expression;
		}
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return GetProperties(context, value, attributes, new[] { "PaddingLeft", "PaddingRight", "PaddingTop", "PaddingBottom" });
		}

		public PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes, string[] propertySortOrder)
		{
			// Sorts by the given names, which match the descriptor names that
			// PaddingDesigner.Update looks up.
			return base.GetProperties(context, value, attributes).Sort(propertySortOrder);
		}
	}
}
