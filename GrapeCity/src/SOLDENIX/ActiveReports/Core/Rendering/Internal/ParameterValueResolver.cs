/*
 * Builds the per-parameter action that loads a parameter's default values, its valid values, and
 * its initial values. Defaults come either from a dataset's label and value fields or from
 * evaluated default expressions. Valid values come from a dataset or from static label and value
 * expressions. When the parameter has no current value, the defaults, or else a blank entry,
 * become its values, and without any values the parameter is only validated. When the valid-values
 * dataset is the same object as the default dataset, its records are fetched only once.
 */
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    static class ParameterValueResolver
    {
        public static System.Action<Parameter> ResolveParameterValuesFn(System.Func<ExpressionInfo, object> evalExpr, System.Func<GrapeCity.ActiveReports.PageReportModel.IDataSet, System.Collections.Generic.IEnumerable<Record>> getRecordSet, System.Func<string, GrapeCity.ActiveReports.PageReportModel.IDataSet> getDataSet)
        {
            return (Parameter parameter) =>
            {
                // Values depend on other parameters' current values, so loading is refused until
                // those dependencies are settled.
                if (parameter.State == ParameterState.HasOutstandingDependencies)
                {
                    throw new ParameterLoadException("Cannot load values for a parameter with outstanding dependencies.");
                }
                GrapeCity.ActiveReports.PageReportModel.IDataSet defDataSet = null;
                System.Collections.Generic.IEnumerable<Record> defRecords = null;
                var values = new System.Collections.Generic.List<ParameterValue>();
                if (parameter.RdlParameter.DefaultValue != null)
                {
                    // A dataset reference is used only when it names a dataset; otherwise the
                    // literal default expressions are used.
                    if (parameter.RdlParameter.DefaultValue.DataSetReference != null && !string.IsNullOrEmpty(parameter.RdlParameter.DefaultValue.DataSetReference.DataSetName))
                    {
                        defDataSet = getDataSet(parameter.RdlParameter.DefaultValue.DataSetReference.DataSetName);
                        defRecords = getRecordSet(defDataSet);
                        System.Collections.Generic.IEnumerable<ParameterValue> defValues = ParameterValueHelpers.SaveParameterValues(parameter, defRecords, defDataSet, parameter.RdlParameter.DefaultValue.DataSetReference.LabelField, parameter.RdlParameter.DefaultValue.DataSetReference.ValueField);
                        values.AddRange(defValues);
                    }
                    else if (parameter.RdlParameter.DefaultValue.Values != null && parameter.RdlParameter.DefaultValue.Values.Count > 0)
                    {
                        foreach (ExpressionInfo defValue in parameter.RdlParameter.DefaultValue.Values)
                        {
                            object expValue = evalExpr(defValue);
                            // An array result is spread into separate values, and an array nested
                            // inside it throws. A single-value parameter keeps only the array's
                            // first element, so {1, 2, 3} gives 1. A result that is not an array
                            // is added as one value even for a single-value parameter.
                            if (expValue is System.Array)
                            {
                                System.Array expArray = expValue as System.Array;
                                for (int j = 0; j < expArray.Length; j++)
                                {
                                    object itemValue = expArray.GetValue(j);
                                    if (itemValue is System.Array)
                                    {
                                        throw new System.InvalidOperationException("The items in the default values array must not be array!");
                                    }
                                    var aValue = new ParameterValue(parameter)
                                    {
                                        Value = itemValue
                                    };
                                    values.Add(aValue);
                                    if (!parameter.MultiValue)
                                    {
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                var aValue = new ParameterValue(parameter)
                                {
                                    Value = expValue
                                };
                                values.Add(aValue);
                            }
                        }
                    }
                }
                // Defaults are recorded even when the list is empty, such as when no default is
                // defined.
                parameter.SetDefaultValues(values);
                System.Collections.Generic.IEnumerable<ParameterValue> validValues = null;
                if (parameter.RdlParameter.ValidValues != null)
                {
                    if (parameter.RdlParameter.ValidValues.DataSetReference != null && !string.IsNullOrEmpty(parameter.RdlParameter.ValidValues.DataSetReference.DataSetName))
                    {
                        GrapeCity.ActiveReports.PageReportModel.IDataSet validDataSet = getDataSet(parameter.RdlParameter.ValidValues.DataSetReference.DataSetName);
                        // Records are reused only when the lookup returns the very same dataset
                        // object as the default one; otherwise they are fetched again.
                        System.Collections.Generic.IEnumerable<Record> validRecords = validDataSet == defDataSet ? defRecords : getRecordSet(validDataSet);
                        validValues = ParameterValueHelpers.SaveParameterValues(parameter, validRecords, validDataSet, parameter.RdlParameter.ValidValues.DataSetReference.LabelField, parameter.RdlParameter.ValidValues.DataSetReference.ValueField);
                    }
                    else if (parameter.RdlParameter.ValidValues.ParameterValues != null && parameter.RdlParameter.ValidValues.ParameterValues.Count > 0)
                    {
                        // The Select is deferred, so the label and value expressions are evaluated
                        // each time the valid values are enumerated. Multi-value parameters then
                        // drop entries whose value is null, whereas the dataset path drops DBNull.
                        validValues = parameter.RdlParameter.ValidValues.ParameterValues.Select((GrapeCity.ActiveReports.PageReportModel.ParameterValue v) =>
                        {
                            return new ParameterValue(parameter)
                            {
                                Label = ParameterValueHelpers.ConvertLabel(evalExpr(v.Label), parameter.DisplayFormat),
                                Value = evalExpr(v.Value)
                            };
                        });
                        if (parameter.MultiValue)
                        {
                            validValues = validValues.Where(validValue => validValue.Value != null);
                        }
                    }
                }
                if (validValues != null)
                {
                    parameter.SetValidValues(validValues);
                }
                // Defaults become the starting values only when the parameter has no current
                // value; each one is copied, and a single-value parameter takes only the first.
                var paramValues = new ParameterValueCollection(parameter.MultiValue);
                if (parameter.CurrentValue == null && values.Count > 0)
                {
                    foreach (ParameterValue value in values)
                    {
                        paramValues.Add(new ParameterValue(value));
                        if (!parameter.MultiValue)
                        {
                            break;
                        }
                    }
                }
                // A blank entry is added only if nothing was chosen, there is no current value,
                // and the parameter is nullable or single-valued. A non-nullable string parameter
                // that allows blanks gets an empty string, while a non-nullable multi-value
                // parameter gets no entry at all.
                if (paramValues.Count == 0 && parameter.CurrentValue == null && (parameter.Nullable || !parameter.MultiValue))
                {
                    var value = new ParameterValue(parameter);
                    if (!parameter.Nullable && parameter.AllowBlank && parameter.DataType == ParameterType.String)
                    {
                        value.Value = string.Empty;
                    }
                    paramValues.Add(value);
                }
                // If no values were chosen, the parameter is validated rather than assigned an
                // empty collection.
                if (paramValues.Count > 0)
                {
                    parameter.SetValues(paramValues);
                }
                else
                {
                    parameter.Validate();
                }
            };
        }
    }
    /// <summary>
    /// Because it derives from InvalidOperationException, handlers that catch that type also catch
    /// this one.
    /// </summary>
    internal sealed class ParameterLoadException : System.InvalidOperationException
    {
        public ParameterLoadException()
        {
        }
        public ParameterLoadException(string message) : base(message)
        {
        }
    }
}
