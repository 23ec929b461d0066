/*
 * Builds an expression evaluator whose parameters come from the testing values of the given
 * ParameterItems, each converted from text according to its data type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ViewModelExpressionProvider : IExpressionEvaluatorFactory
	{
		public IExpressionEvaluatorService GetExpressionEvaluatorService(IEnumerable<ParameterItem> parameters)
		{
			// Parameters are keyed by name, so duplicate names make ToDictionary throw
			// ArgumentException. A null sequence yields an empty dictionary.
			var parametersValues = parameters?.ToDictionary(x => x.Name, x =>
			{
				var value = ConvertViewModelValue(x.TestingValue, x.DataType);
				return new DataBindingValidator.ParameterProxy(x.Name, value);
			}) ?? new Dictionary<string, DataBindingValidator.ParameterProxy>();

			return new DataBindingValidator.ExpressionEvaluatorService(new DataBindingValidator.ParameterDynamicObject(parametersValues));
		}

		/// <summary>
		/// An empty or null string becomes null. Integer, Float and DateTime parse with the
		/// invariant culture, and Float parses as decimal, so "1,234.5" becomes 1234.5m. Boolean
		/// accepts "true" or "false" in any case. Text that fails to parse or overflows is returned
		/// unchanged as a string.
		/// </summary>
		private object ConvertViewModelValue(string stringValue, GrapeCity.ActiveReports.PageReportModel.ReportParameterDataType dataType)
		{
			if (string.IsNullOrEmpty(stringValue))
				return null;

			try
			{
				return dataType switch
				{
					GrapeCity.ActiveReports.PageReportModel.ReportParameterDataType.Integer => int.Parse(stringValue, System.Globalization.CultureInfo.InvariantCulture),
					GrapeCity.ActiveReports.PageReportModel.ReportParameterDataType.Boolean => bool.Parse(stringValue),
					GrapeCity.ActiveReports.PageReportModel.ReportParameterDataType.Float => decimal.Parse(stringValue, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture),
					GrapeCity.ActiveReports.PageReportModel.ReportParameterDataType.DateTime => DateTime.Parse(stringValue, System.Globalization.CultureInfo.InvariantCulture),
					GrapeCity.ActiveReports.PageReportModel.ReportParameterDataType.String => stringValue,
					_ => stringValue,
				};
			}
			catch (Exception e) when (e is FormatException || e is OverflowException)
			{
				return stringValue;
			}
		}
	}
}
