using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Provide AngleExpressionInfo converter.
	/// </summary>
	internal sealed class AngleExpressionInfoConverter : ExpressionInfoConverterBase
	{
		#region TypeConverter Members

		/// <summary>
		/// Built on first request and then reused for the lifetime of this converter instance.
		/// </summary>
		private StandardValuesCollection _standardValues = null;

		/// <summary>
		/// Gets a collection of standard values for expression converter.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.
		///     You can use this object to get additional information about the environment this converter is being invoked from.
		///     This may be <c>null</c>, so you should always check. Also, properties on the context object may also return <c>null</c>.</param>
		/// <returns>A collection of standard values for angle expression.</returns>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			if (_standardValues == null)
			{
				// Quarter-turn angles are offered as quick picks.
				var values = new float[] { 0, 90, 180, 270 };
				_standardValues = new StandardValuesCollection(values);
			}
			return _standardValues;
		}

		/// <summary>
		/// Returns if standard values are supported.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.
		///     You can use this object to get additional information about the environment this converter is being invoked from.
		///     This may be <c>null</c>, so you should always check. Also, properties on the context object may also return <c>null</c>.</param>
		/// <returns>Always true, we are displaying standard values for this converter.</returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Converts the given value to the type of this converter.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.
		///     You can use this object to get additional information about the environment this converter is being invoked from.
		///     This may be <c>null</c>, so you should always check. Also, properties on the context object may also return <c>null</c>.</param>
		/// <param name="culture">The culture into which value will convert.</param>
		/// <param name="value">The value to be converted.</param>
		/// <returns>An <see cref="Object"/> represents the converted value.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			// The public path treats empty text as required rather than optional.
			return ConvertFrom(context, culture, value, false);
		}

		/// <summary>
		/// Converts the given value to the type of this converter.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.
		///     You can use this object to get additional information about the environment this converter is being invoked from.
		///     This may be <c>null</c>, so you should always check. Also, properties on the context object may also return <c>null</c>.</param>
		/// <param name="culture">The culture into which value will convert.</param>
		/// <param name="value">The value to be converted.</param>
		/// <returns><see cref="ExpressionInfo"/> represents the converted value.</returns>
		internal object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, bool isOptional)
		{
			if (value is string)
			{
				// Check for validity of the string value according to arithmetic expression grammer.
				var info = ExpressionInfo.FromString(value as string);
				// Without a context no evaluator can be found, so the text is returned
				// unvalidated.
				if (context == null)
					return info;
				// Empty text is accepted only when the caller marks the value as optional.
				if (info.IsEmptyExpression() && isOptional)
					return info;
				// When no IExpressionEvaluatorService is available, the text is returned without
				// the validity and constant checks below.
				if (!(ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) is IExpressionEvaluatorService eval))
					return info;
				if (!eval.IsValid(info))
					throw new ArgumentException(Resources.CommonResources.InvalidExpressionFormat);
				// Check for runtime computation result validity. i.e. Angle expression is not const, it  can be computable at runtime.
				if (!info.IsConstant)
					return info;
				// Only constant expressions reach this point. They are evaluated now and stored as
				// a plain float.
				string result = ((string)eval.Evaluate(info)).ToLower(culture);

				// Culture decimal separators are swapped for the invariant one before the
				// invariant parse. For example, de-DE "45,5" becomes "45.5".
				string currNumberDecimalSeparator = culture.NumberFormat.NumberDecimalSeparator;
				string invNumberDecimalSeparator = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator;
				if (currNumberDecimalSeparator != invNumberDecimalSeparator)
				{
					result = result.Replace(currNumberDecimalSeparator, invNumberDecimalSeparator);
				}

				if (float.TryParse(result, NumberStyles.Float, CultureInfo.InvariantCulture,
						out var sizeResult))
				{
					// The stored text is the invariant float form, so "45.50" is stored as "45.5"
					// and "90.0" as "90".
					return ExpressionInfo.Parse(sizeResult.ToString(CultureInfo.InvariantCulture), ExpressionResultType.Float);
				}
				// A constant that does not evaluate to a number is rejected.
				throw new ArgumentException(Resources.CommonResources.InvalidExpressionFormat);
			}
			return base.ConvertFrom(context, culture, value);
		}

		#endregion
	}
}
