/*
 * Holds a report's parameter collection with two caller-supplied delegates, one resolving a data
 * set by name and one producing its records. RefreshParameterData walks the parameters, reloads
 * default values and then valid values from any data set references, and validates each parameter
 * afterwards so the check sees the fresh lists. ValidateAndResolveValues starts validation from
 * parameters without dependencies. GetDataSet and GetRecordSet expose the delegates to the GetData
 * extension.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering.Internal;


namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
  /// <summary>
  /// A helper class for executing parameter-related tasks. For internal use only.
  /// </summary>
  public sealed class ReportParametersManager : IReportParametersManager
  {
    private readonly ParameterCollection _parameters;

    private readonly Func<IDataSet, IEnumerable<Record>> _getRecordSet;

    private readonly Func<string, IDataSet> _getDataSetFn;

    /// <summary>
    /// Creates an instance of <see cref="ReportParametersManager"/>
    /// </summary>
    public ReportParametersManager(ParameterCollection parameters, Func<IDataSet, IEnumerable<Record>> getRecordSet, Func<string, IDataSet> getDataSet)
    {
      // Only the collection is null-checked; a null delegate surfaces as NullReferenceException
      // the first time a data set reference is resolved.
      _getDataSetFn = getDataSet;
      _getRecordSet = getRecordSet;
      _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
    }

    /// <summary>
    /// Gets the report parameters
    /// </summary>
    public ParameterCollection Parameters => _parameters;

    /// <summary>
    /// Validates the parameters and resolves default values
    /// </summary>
    public void ValidateAndResolveValues()
    {
      foreach (var parameter in _parameters)
      {
        // Parameters with dependencies are not visited here; ValidateAndUpdateDependents is called
        // only on those with a null or empty MyDependencies.
        if (parameter.MyDependencies == null || parameter.MyDependencies.Count == 0)
        {
          parameter.ValidateAndUpdateDependents();
        }
      }
    }

    /// <summary>
    /// Refreshes the valid values of the parameters.
    /// </summary>
    public void RefreshParameterData()
    {
      foreach (var parameter in _parameters)
      {
        var defaultValue = parameter.RdlParameter.DefaultValue;
        // A reference counts only with a non-empty data set name; otherwise SetDefaultValues is
        // not called and the parameter's defaults are left unchanged.
        if (defaultValue != null && defaultValue.DataSetReference != null && !string.IsNullOrEmpty(defaultValue.DataSetReference.DataSetName))
        {
          var dataset = _getDataSetFn(defaultValue.DataSetReference.DataSetName);
          var recordSet = _getRecordSet(dataset);
          var parameterValues = ParameterValueHelpers.SaveParameterValues(parameter, recordSet, dataset, defaultValue.DataSetReference.LabelField, defaultValue.DataSetReference.ValueField);
          parameter.SetDefaultValues(parameterValues);
        }

        var validValues = parameter.RdlParameter.ValidValues;
        if (validValues != null && validValues.DataSetReference != null && !string.IsNullOrEmpty(validValues.DataSetReference.DataSetName))
        {
          var dataset = _getDataSetFn(validValues.DataSetReference.DataSetName);
          var recordSet = _getRecordSet(dataset);
          var parameterValues = ParameterValueHelpers.SaveParameterValues(parameter, recordSet, dataset, validValues.DataSetReference.LabelField, validValues.DataSetReference.ValueField);
          parameter.SetValidValues(parameterValues);
        }

        parameter.Validate();
      }
    }

    internal IDataSet GetDataSet(string dataSetName)
    {
      return _getDataSetFn(dataSetName);
    }

    internal IEnumerable<Record> GetRecordSet(IDataSet dataSet)
    {
      return _getRecordSet(dataSet);
    }
  }
}
