/*
 * Converts property-grid text to and from ExpressionInfo for a double-valued property that also
 * accepts the word Auto. ConvertFrom parses the input as Text first, maps Auto to a stored NaN
 * value, and reparses any other constant as Double, evaluating it to an invariant-culture number.
 * ConvertTo shows that NaN as Auto again, and the drop-down offers Auto as its only entry.
 * Validation and evaluation need an IExpressionEvaluatorService from the context; without one the
 * Text expression is returned unchecked.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class DoubleWithAutoExpressionInfoConverter : ExpressionInfoConverterBase
	{
		/// <summary>
		/// Built on the first GetStandardValues call and then reused by this converter instance.
		/// </summary>
		private StandardValuesCollection _standardValues;
		/// <summary>
		/// Overridden. Converts the specified object to the converter's native type.
		/// </summary>
		/// <param name="context">A formatter context.</param>
		/// <param name="culture">The current culture.</param>
		/// <param name="value">The object to convert. </param>
		/// <returns>The converted object.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			ExpressionInfo info;
			IExpressionEvaluatorService expressionService;

			if (value is string)
			{
				// The Text hint lets the keyword Auto be recognised before any numeric parsing is
				// tried.
				info = ExpressionInfo.FromString(value as string, ExpressionResultType.Text);

				expressionService = DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
				if (expressionService != null)
				{
					if (!expressionService.IsValid(info))
						throw new ArgumentException(CommonResources.InvalidExpressionFormat);

					if (!info.IsConstant)
						return info;

					if (info.ResultType != ExpressionResultType.Text)
						throw new ArgumentException(CommonResources.InvalidExpressionString);

					// Matching ignores case, so auto is accepted too. The result is a Text
					// expression built from the string form of a NaN expression, which ConvertTo
					// shows as Auto.
					if (string.Compare(info.Expression, "Auto", StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						return ExpressionInfo.FromString(
							Convert.ToString(
							(string)ExpressionInfo.FromString("NaN", ExpressionResultType.Text),
							CultureInfo.InvariantCulture),
							ExpressionResultType.Text);
					}
					// Other constants are reparsed with a Double hint and validated again under
					// that hint.
					info = ExpressionInfo.FromString(value as string, ExpressionResultType.Double);
					if (!expressionService.IsValid(info))
						throw new ArgumentException(CommonResources.InvalidExpressionFormat);

					if (!info.IsConstant)
						return info;
					// Evaluate expression
					try
					{
						// The invariant culture keeps the stored text independent of locale: 12.5
						// is stored as 12.5 even where the decimal separator is a comma. Any
						// failure here becomes an ArgumentException with the double-format
						// message.
						return ExpressionInfo.FromString(DesignerUtilities.Evaluate<double>(expressionService, info).ToString(CultureInfo.InvariantCulture),
							ExpressionResultType.Double);
					}
					catch
					{
						throw new ArgumentException(CommonResources.InvalidExpressionDouble);
					}
				}
				return info;
			}

			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Overridden. Converts the specified object to the specified type.
		/// </summary>
		/// <param name="context">A formatter context.</param>
		/// <param name="culture">The current culture.</param>
		/// <param name="value">The object to convert.</param>
		/// <param name="destinationType">The type to convert the object to.</param>
		/// <returns>The converted object.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				if (value is ExpressionInfo)
				{
					ExpressionInfo info = (ExpressionInfo)value;

					if (DesignerUtilities.IsEmptyExpression(info))
						return string.Empty;

					string exression;
					// Double and Text results are shown bare; any other result type gets a leading
					// equals sign so it reads as an expression.
					if (info.ResultType != ExpressionResultType.Double &&
						info.ResultType != ExpressionResultType.Text)
						exression = "=" + info.Expression;
					else
						exression = info.Expression;

					// The check uses the raw expression, not the prefixed display text, so a
					// stored NaN in any letter case is shown as Auto.
					return string.Compare(info.Expression, "NaN", StringComparison.InvariantCultureIgnoreCase) != 0 ? exression : "Auto";
				}
				if (value != null)
					return value.ToString();
				return string.Empty;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			if (_standardValues == null)
			{
				string[] collection = new string[] { "Auto" };
				_standardValues = new StandardValuesCollection(collection);
			}
			return _standardValues;
		}
	}
}
