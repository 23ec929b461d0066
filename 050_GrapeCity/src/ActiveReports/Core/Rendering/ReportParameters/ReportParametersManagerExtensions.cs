/*
 * Evaluates caller-supplied expressions over the records of the data set that a parameter's valid
 * values reference, returning one object array per record without building ParameterValue items.
 * Dependency values go in as case-insensitive expression parameters, as in SaveParameterValues.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
  /// <summary>
  /// Provides a set of some static methods for the ReportParametersManager class.
  /// </summary>
  public static class ReportParametersManagerExtensions
  {
    /// <summary>
    /// Gets the valid values for the specified parameter.
    /// </summary>
    public static IEnumerable<object[]> GetData(this ReportParametersManager parametersManager, Parameter parameter, ExpressionInfo[] expressions)
    {
      // A missing valid-values definition and a missing or empty data set name both throw a plain
      // System.Exception before any data set is requested.
      if (parameter.RdlParameter.ValidValues == null)
      {
        throw new System.Exception("The parameter has no valid values defined.");
      }

      if (parameter.RdlParameter.ValidValues.DataSetReference == null || string.IsNullOrEmpty(parameter.RdlParameter.ValidValues.DataSetReference.DataSetName))
      {
        throw new System.Exception("There is no data set defined for the parameter valid values.");
      }

      var parameters = new Dictionary<string, object>(System.StringComparer.OrdinalIgnoreCase);
      foreach (var dependency in parameter.MyDependencies)
      {
        parameters.Add(dependency.Name, dependency.CurrentValue);
      }

      var dataSetName = parameter.RdlParameter.ValidValues.DataSetReference.DataSetName;
      var dataset = parametersManager.GetDataSet(dataSetName);
      return parametersManager.GetRecordSet(dataset).EvalExpressions(dataset.Filters, expressions, parameters);
    }
  }
}
