/*
 * Converts property-grid text to and from integer ExpressionInfo values limited to a range, 1 to 7
 * by default. Constants are evaluated and rejected when they fall outside the inclusive bounds.
 * Non-constant expressions pass through after validation. The drop-down lists the allowed values,
 * stopping at 10 at most.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal class NumeralVariantExpressionInfoConverter : ExpressionInfoConverterBase
	{
		/// <summary>
		/// Inclusive bounds, checked against every evaluated constant and used to build the
		/// standard values.
		/// </summary>
		private readonly int _min;
		private readonly int _max;

		public NumeralVariantExpressionInfoConverter() : this(1, 7)
		{}

		public NumeralVariantExpressionInfoConverter(int min, int max)
		{
			_min = min;
			_max = max;
		}

		/// <summary>
		/// Overridden. Converts the specified object to the converter's native type.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				var info = ExpressionInfo.FromString(value as string, ExpressionResultType.Integer);

				if (context == null)
					return info;

				var expressionService = DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
				if (expressionService != null)
				{
					if (!expressionService.IsValid(info))
						throw new ArgumentException(CommonResources.InvalidExpressionFormat);

					if (!info.IsConstant)
						return info;

					if (info.ResultType != ExpressionResultType.Integer)
						throw new ArgumentException(CommonResources.InvalidExpressionNumeralVariant);

					// Example with the default bounds: 0 and 8 are rejected, while 1 through 7 are
					// accepted and stored as invariant-culture text.
					var result = Convert.ToInt32(expressionService.Evaluate(info));
					if (result < _min || result > _max)
						throw new ArgumentException(CommonResources.InvalidExpressionNumeralVariant);

					return ExpressionInfo.FromString(Convert.ToString(result, CultureInfo.InvariantCulture), ExpressionResultType.Integer);
				}
				return info;
			}

			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof (string))
			{
				if (value is ExpressionInfo)
				{
					var info = (ExpressionInfo)value;

					if (DesignerUtilities.IsEmptyExpression(info))
						return string.Empty;

					string exression;
					if (info.ResultType != ExpressionResultType.Integer)
						exression = "=" + info.Expression;
					else
						exression = info.Expression;

					return exression;
				}
				// A null value falls through to the base converter here instead of becoming an
				// empty string.
				if (value != null)
					return value.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// The list stops at 10 even when the maximum is larger, so bounds 1 and 20 give ten
			// entries. Each entry goes through ConvertFromString, which supplies no context, so
			// the values are parsed but not evaluated or range-checked. A new collection is built
			// on every call.
			return new StandardValuesCollection(Range(_min, Math.Min(_max, 10)).Select(i => ConvertFromString(i.ToString(CultureInfo.InvariantCulture))).ToArray());
		}

		/// <summary>
		/// Yields min through max inclusive, and nothing when min exceeds max.
		/// </summary>
		private static IEnumerable<int> Range(int min, int max)
		{
			for (var i = min; i <= max; i++)
			{
				yield return i;
			}
		}
	}
}
