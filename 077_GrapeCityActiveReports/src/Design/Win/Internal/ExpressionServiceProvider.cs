/*
 * Builds an expression evaluator whose parameters come from the view models. Each parameter is
 * keyed by Name and carries its TestingValue text, converted to the parameter's data type. If two
 * models share a Name, ToDictionary throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class ExpressionServiceProvider : IExpressionEvaluatorProvider
  {
    public IExpressionEvaluatorService GetExpressionEvaluatorService(
      IEnumerable<ParameterViewModel2> valuesModel)
    {
      return (IExpressionEvaluatorService) new DataBindingValidator.ExpressionEvaluatorService(new DataBindingValidator.DynamicParameterObject(((IEnumerable<ParameterViewModel2>) valuesModel).ToDictionary<ParameterViewModel2, string, DataBindingValidator.ParameterProxy>((Func<ParameterViewModel2, string>) (p => p.Name), (Func<ParameterViewModel2, DataBindingValidator.ParameterProxy>) (p =>
      {
        object obj = this.ConvertViewModelValue(p.TestingValue, p.DataType);
        return new DataBindingValidator.ParameterProxy(p.Name, obj);
      }))));
    }

    /// <summary>
    /// A null or empty test value gives null for every type. Text that fails to parse comes back
    /// unchanged as a string, and so does a number out of range.
    /// </summary>
    private object ConvertViewModelValue(string val, ReportParameterDataType type)
    {
      if (string.IsNullOrEmpty(val))
        return (object) null;
      try
      {
        switch (type)
        {
          case ReportParameterDataType.String:
            return (object) val;
          case ReportParameterDataType.Integer:
            return (object) int.Parse(val, (IFormatProvider) CultureInfo.InvariantCulture);
          case ReportParameterDataType.Boolean:
            // bool.Parse accepts only "true" or "false" in any letter case, ignoring surrounding
            // spaces. Text such as "1" or "yes" comes back as a string.
            return (object) bool.Parse(val);
          case ReportParameterDataType.Float:
            // NumberStyles.Number allows a sign, thousands separators and a decimal point, but no
            // exponent. With the invariant culture, "1,234.5" gives 1234.5m, while "1e3" throws
            // and is returned as the string "1e3".
            return (object) decimal.Parse(val, NumberStyles.Number, (IFormatProvider) CultureInfo.InvariantCulture);
          case ReportParameterDataType.DateTime:
            return (object) DateTime.Parse(val, (IFormatProvider) CultureInfo.InvariantCulture);
          default:
            return (object) val;
        }
      }
      catch (Exception e) when (e is FormatException || e is OverflowException)
      {
      }
      return (object) val;
    }
  }
}
