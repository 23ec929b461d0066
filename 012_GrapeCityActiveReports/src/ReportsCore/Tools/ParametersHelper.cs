/*
 * Converts report parameter definitions into a runtime Parameters object. CreateParameters maps
 * each definition's settings, type and validity state. It also flags whether the definition's
 * default values reference any dataset's query parameters. SetDefaultValues then orders the
 * parameters and evaluates the default-value expressions against a small context that exposes only
 * the collection being filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
  using Parameter = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter;
  using ParameterCollection = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterCollection;

  internal static class ParametersHelper
  {
    public static Parameters CreateParameters(ICollection<ReportParameter> parameters, DataSetCollection dataSets)
    {
      var parameterCollection = new ParameterCollection();
      // Null definitions yield an empty collection, and dataset queries are not inspected.
      if (parameters == null)
        return new Parameters(parameterCollection);
      // Query parameters are gathered once from all datasets and reused for every definition.
      var usedInQueryParams = GetQueryParameters(dataSets);
      foreach (var p in parameters)
      {
        var parameter = Parameter.Create(
          p.Name, 
          p.Prompt,
          GetParameterType(p.DataType),
          GetParameterState(p),
          p.Nullable,
          p.AllowBlank,
          p.Hidden,
          p.MultiValue,
          IsUsedInQuery(usedInQueryParams, p?.DefaultValue?.Values),
          p.Multiline,
          p.DateOnly,
          p.ValidValues?.OrderBy?.Condition ?? default(OrderByCondition),
          p.ValidValues?.OrderBy?.Direction ?? default(OrderByDirection),
          p.DisplayFormat,
          null,
          p.EnableEmptyArray);
        parameterCollection.Add(parameter);
      }

      // Defaults are filled only after all parameters are in the collection, so default
      // expressions see every parameter.
      SetDefaultValues(parameterCollection, parameters);
      return new Parameters(parameterCollection);
    }

    private static void SetDefaultValues(ParameterCollection parameterCollection, ICollection<ReportParameter> parameters)
    {
      var parameterList = new List<Parameter>();
      SortParams(parameterCollection, parameterList);

      // The context wraps the same collection. Values added to one parameter are therefore visible
      // to expressions evaluated later.
      var ctx = new Ctx(parameterCollection);

      foreach (var parameter in parameterList)
      {
        // Definitions are matched by exact name. A parameter with no definition or no default
        // values gets no values.
        foreach (var expression in parameters.FirstOrDefault(x => x.Name == parameter.Name)?.DefaultValue?.Values ?? new List<ExpressionInfo>())
        {
          var parameterValue = new ParameterValue { Value = expression.Evaluate(ctx) };
          parameter.Values.Add(parameterValue);
        }
      }
    }

    /// <summary>
    /// Orders depth-first: a parameter's DependentParameters are placed first, then the parameter
    /// is inserted at the front, ahead of them. For A with dependent B the list goes [B] then [A,
    /// B]. A parameter already present is not moved, and later top-level parameters end up earlier
    /// in the list.
    /// </summary>
    private static void SortParams(IEnumerable<Parameter> parameters, IList<Parameter> result)
    {
      foreach (var parameter in parameters)
      {
        SortParams(parameter.DependentParameters, result);

        if (!result.Contains(parameter))
        {
          result.Insert(0, parameter);
        }
      }
    }

    private static ParameterState GetParameterState(ReportParameter reportParameter)
    {
      if (reportParameter == null)
        return ParameterState.MissingValidValue;

      if (reportParameter.DefaultValue == null || reportParameter.DefaultValue.Values == null ||
          reportParameter.DefaultValue.Values.Count <= 0)
      {
        // With no defaults, an empty valid-values list counts as valid. A missing list makes Count
        // null, the comparison false, and the state MissingValidValue.
        if (reportParameter.ValidValues?.ParameterValues?.Count <= 0)
          return ParameterState.HasValidValue;
        return ParameterState.MissingValidValue;
      }

      // Each non-null default must appear in a non-empty valid-values list, compared with ==, and
      // must pass IsValid. A single failure marks the whole parameter MissingValidValue.
      var parameterState = ParameterState.HasValidValue;
      foreach (var value in reportParameter.DefaultValue.Values)
      {
        if (value == null)
          continue;

        var validValues = reportParameter.ValidValues;
        if (validValues?.ParameterValues != null &&
            validValues.ParameterValues.Count > 0 &&
            validValues.ParameterValues.FirstOrDefault(x =>
              x.Value == value) == null)
          parameterState = ParameterState.MissingValidValue;

        if (!value.IsValid())
        {
          parameterState = ParameterState.MissingValidValue;
        }
      }

      return parameterState;
    }

    private static bool IsUsedInQuery(IEnumerable<QueryParameter> queryParameters, IList<ExpressionInfo> defaultValues)
    {
      // Returns true as soon as any default value references a query parameter name.
      if (queryParameters == null || queryParameters.Count() <= 0 || defaultValues == null || defaultValues.Count <= 0)
        return false;

      foreach (var defaultValue in defaultValues)
      {
        if (IsUsedInQuery(queryParameters, defaultValue))
          return true;
      }

      return false;
    }

    private static bool IsUsedInQuery(IEnumerable<QueryParameter> queryParameters, ExpressionInfo expression)
    {
      if (queryParameters == null || queryParameters.Count() <= 0 || expression == null)
        return false;

      var refParams = expression.GetReferencedParameters();
      if (refParams == null || refParams.Length == 0)
        return false;

      foreach (var paramName in refParams)
      {
        // Names are compared with ==, so matching is case-sensitive.
        if (queryParameters.FirstOrDefault(p => p.Name == paramName) != null)
          return true;
      }

      return false;
    }

    private static IReadOnlyCollection<QueryParameter> GetQueryParameters(DataSetCollection dataSets)
    {
      var queryParameters = new List<QueryParameter>();
      if (dataSets == null || dataSets.Count <= 0)
        return queryParameters;

      // Datasets without a query are skipped and null query parameters are dropped. Duplicates
      // across datasets are kept.
      var datasetsWithQuery = dataSets.Where(ds => ds.Query != null);
      foreach (var dataSet in datasetsWithQuery)
      {
        queryParameters.AddRange(dataSet.Query.QueryParameters.Where(queryParameter => queryParameter != null));
      }

      return queryParameters;
    }

    private static ParameterType GetParameterType(ReportParameterDataType parameterType)
    {
      switch (parameterType)
      {
        case ReportParameterDataType.Boolean:
          return ParameterType.Boolean;
        case ReportParameterDataType.Float:
          return ParameterType.Float;
        case ReportParameterDataType.Integer:
          return ParameterType.Integer;
        case ReportParameterDataType.String:
          return ParameterType.String;
        case ReportParameterDataType.DateTime:
        // DateTime and any unlisted data type both map to DateTime.
        default:
          return ParameterType.DateTime;
      }
    }
    
    /// <summary>
    /// Minimal evaluation context. Only the name Parameters resolves, to a view of the collection
    /// being filled. Any other name, and every function call, evaluates to null.
    /// </summary>
    private class Ctx : IDynamicObject
    {
      private readonly Parameters _parametersProxy;

      public Ctx(ParameterCollection parameterCollection)
      {
        _parametersProxy = new Parameters(parameterCollection);
      }

      public object GetValue(string name)
      {
        if (name == "Parameters")
          return _parametersProxy;

        return null;
      }

      public object Invoke(string name, object[] args)
      {
        return null;
      }
    }
  }
}
