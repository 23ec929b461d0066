/*
 * Turns the wizard's parameter view models into an expression evaluator. Each parameter's test
 * value is held as text, so it is converted to a typed value according to the parameter's declared
 * data type, wrapped in a ParameterProxy under the parameter's name, and the proxies are passed to
 * a new ExprEvaluator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Validator;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard
{
    internal class ReportWizardEvaluatorService : IEvaluatorService
    {
        public Core.Rendering.IExpressionEvaluatorService GetExpressionEvaluatorService(IEnumerable<ParameterViewModel> parameters)
        {
            // A null parameter list gives an evaluator with no parameters rather than failing.
            // ToDictionary throws ArgumentException when two parameters share a name and
            // ArgumentNullException when a name is null.
            var evaluatedParameters = parameters?.ToDictionary(x => x.Name, x =>
            {
                var value = ConvertViewModelValue(x.TestingValue, x.DataType);
                return new ParameterProxy(x.Name, value);
            }) ?? new Dictionary<string, ParameterProxy>();

            return new ExprEvaluator(new ParametersProxy(evaluatedParameters));
        }

        /// <summary>
        /// Null or empty input gives null. Text that cannot be parsed is kept as the raw string
        /// instead of failing, and so is a number out of range.
        /// </summary>
        private object ConvertViewModelValue(string stringValue, PageReportModel.ReportParameterDataType dataType)
        {
            if (string.IsNullOrEmpty(stringValue))
            {
                return null;
            }

            try
            {
                switch (dataType)
                {
                    case PageReportModel.ReportParameterDataType.Integer:
                        // Parsing uses the default integer style, so "1,000" throws
                        // FormatException and "3000000000" throws OverflowException. In both cases
                        // the raw text is returned by the catch below.
                        return int.Parse(stringValue, System.Globalization.CultureInfo.InvariantCulture);
                    case PageReportModel.ReportParameterDataType.Boolean:
                        // bool.Parse accepts "true" or "false" in any letter case, with
                        // surrounding whitespace. Text such as "1" or "yes" throws
                        // FormatException, so the string itself is kept.
                        return bool.Parse(stringValue);
                    case PageReportModel.ReportParameterDataType.Float:
                        // NumberStyles.Number allows a sign, a decimal point and thousands
                        // separators but no exponent, so "1,234.5" gives 1234.5m while "1e3" falls
                        // back to the raw string.
                        return decimal.Parse(stringValue, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture);
                    case PageReportModel.ReportParameterDataType.DateTime:
                        // Invariant culture fixes the accepted date layout regardless of the
                        // user's regional settings.
                        return DateTime.Parse(stringValue, System.Globalization.CultureInfo.InvariantCulture);
                    case PageReportModel.ReportParameterDataType.String:
                    default:
                        return stringValue;
                }
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                return stringValue;
            }
        }
    }
}
