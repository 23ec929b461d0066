/*
 * Turns text typed for a property into an ExpressionInfo, where a constant value must be one of a
 * fixed set of names that a subclass supplies. Empty text gives the subclass default. Constant
 * expressions are checked through an expression evaluator service taken from the context. The same
 * names fill the drop-down list, which is built once and cached.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal abstract class ExtendedEnumExpressionInfoConverter : ExpressionInfoConverterBase
	{
		/// <summary>
		/// Filled on the first GetStandardValues call and kept after that, so later results of
		/// GetPseudoEnums are not picked up.
		/// </summary>
		private StandardValuesCollection _standardValues;

		protected abstract string[] GetPseudoEnums();
		protected abstract ExpressionInfo GetDefaultExpression(ITypeDescriptorContext context);

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var s = value as string;
			if (s != null)
			{
				if (string.IsNullOrEmpty(s))
					return GetDefaultExpression(context);

				var expInfo = ExpressionInfo.FromString(s);
				if (context == null)
					return expInfo;

				var service = ReportHelper.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
				if (service != null)
				{
					if (!service.IsValid(expInfo))
						throw new ArgumentException(Resources.CommonResources.InvalidExpressionFormat);

					var evaledResult = service.Evaluate(expInfo) as string;
					// A non-constant expression is returned once it is valid, and its result is
					// not compared to the names.
					if (!expInfo.IsConstant)
						return expInfo;

					// Matching ignores case, so "left" would return the canonical "Left" as a Text
					// expression.
					foreach (var enumName in GetPseudoEnums())
						if (string.Compare(enumName, evaledResult, true, CultureInfo.InvariantCulture) == 0) // CaseInsensitive
							return ExpressionInfo.FromString(enumName, ExpressionResultType.Text);
					// The names are joined with the culture's list separator and a space, for
					// example "Left, Right".
					string message = string.Join(culture.TextInfo.ListSeparator + " ", GetPseudoEnums());
					throw new ArgumentException(Resources.CommonResources.InvalidExpressionEnumerator + message);
				}
				// Without a service, the parsed expression is returned without being checked.
				return expInfo;
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			var enumValues = GetPseudoEnums();
			if (_standardValues == null)
			{
				int i = 0;
				var values = new object[enumValues.Length];
				foreach (var stringValue in enumValues)
					values[i++] = ExpressionInfo.FromString(stringValue, ExpressionResultType.Text);
				_standardValues = new StandardValuesCollection(values);
			}
			return _standardValues;
		}
	}
}
