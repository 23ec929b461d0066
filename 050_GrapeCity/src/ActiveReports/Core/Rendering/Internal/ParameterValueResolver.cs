/*
 * Builds a per-parameter loader that fills a report parameter's default, valid and current values,
 * either from a referenced data set or from literal expressions. The returned delegate closes over
 * three caller-supplied callbacks: one evaluates an expression, one looks up a data set definition
 * by name, and one yields that data set's records. For each parameter it works in a fixed order.
 * It computes defaults and hands them to the parameter, then computes valid values, then picks
 * current values from the defaults or a blank placeholder. Last, it either assigns those values or
 * asks the parameter to validate itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.Enterprise.Data.Expressions;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using Record = GrapeCity.Enterprise.Data.DataEngine.Record;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class ParameterValueResolver
    {
        /// <summary>
        /// The delegate holds no state of its own, so the same instance can be shared by many
        /// parameters; everything it needs comes from the parameter passed in and the three
        /// captured callbacks.
        /// </summary>
        public static Action<Parameter> ResolveParameterValuesFn(
            Func<ExpressionInfo, object> evalExpr,
            Func<GrapeCity.ActiveReports.PageReportModel.IDataSet, IEnumerable<Record>> getRecordSet,
            Func<string, GrapeCity.ActiveReports.PageReportModel.IDataSet> getDataSet)
        {
            return (parameter) =>
            {
                // Default and valid values may depend on other parameters' values, so loading is
                // refused until those dependencies are resolved.
                if (parameter.State == ParameterState.HasOutstandingDependencies)
                {
                    throw new ParameterValueException("Cannot load values for a parameter with outstanding dependencies.");
                }

                // These two are kept outside the default-values branch so the valid-values step
                // below can reuse the already fetched records when both refer to the same data set
                // instance.
                GrapeCity.ActiveReports.PageReportModel.IDataSet defaultValuesDataSet = null;
                IEnumerable<Record> defaultValuesDataSetRecords = null;
                List<ParameterValue> defaultParamValues = new List<ParameterValue>();
                if (parameter.RdlParameter.DefaultValue != null)
                {
                    // A data set reference wins over literal values; literal values are only read
                    // when there is no reference or its data set name is empty.
                    if (parameter.RdlParameter.DefaultValue.DataSetReference != null &&
                        !string.IsNullOrEmpty(parameter.RdlParameter.DefaultValue.DataSetReference.DataSetName))
                    {
                        defaultValuesDataSet =
                            getDataSet(parameter.RdlParameter.DefaultValue.DataSetReference.DataSetName);
                        defaultValuesDataSetRecords = getRecordSet(defaultValuesDataSet);
                        var dataSetParamValues = ParameterValueHelpers.SaveParameterValues(
                            parameter, defaultValuesDataSetRecords, defaultValuesDataSet, parameter.RdlParameter.DefaultValue.DataSetReference.LabelField,
                            parameter.RdlParameter.DefaultValue.DataSetReference.ValueField);
                        defaultParamValues.AddRange(dataSetParamValues);
                    }
                    else if (parameter.RdlParameter.DefaultValue.Values != null &&
                             parameter.RdlParameter.DefaultValue.Values.Count > 0)
                    {
                        foreach (ExpressionInfo exprInfo in parameter.RdlParameter.DefaultValue.Values)
                        {
                            object value = evalExpr(exprInfo);
                            // An expression may yield an array, which is expanded into one value
                            // per element. For a single-valued parameter only the first element is
                            // kept: {1, 2, 3} gives three values when MultiValue is true but only
                            // 1 otherwise. The break only stops the current array, so several
                            // expressions still each add a value.
                            if (value is Array values)
                            {
                                for (int i = 0; i < values.Length; i++)
                                {
                                    object el = values.GetValue(i);
                                    // Only one level of expansion is allowed; an element that is
                                    // itself an array aborts the whole load.
                                    if (el is Array)
                                    {
                                        throw new InvalidOperationException("The items in the default values array must not be array!");
                                    }

                                    var paramVal = new ParameterValue(parameter) {Value = el};
                                    defaultParamValues.Add(paramVal);
                                    if (!parameter.MultiValue)
                                    {
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                var paramVal = new ParameterValue(parameter) {Value = value};
                                defaultParamValues.Add(paramVal);
                            }
                        }
                    }
                }

                // Called even with an empty list, so any defaults from an earlier load are
                // replaced.
                parameter.SetDefaultValues(defaultParamValues);

                IEnumerable<ParameterValue> validParamValues = null;
                if (parameter.RdlParameter.ValidValues != null)
                {
                    if (parameter.RdlParameter.ValidValues.DataSetReference != null &&
                        !string.IsNullOrEmpty(parameter.RdlParameter.ValidValues.DataSetReference.DataSetName))
                    {
                        var validValuesDataSet =
                            getDataSet(parameter.RdlParameter.ValidValues.DataSetReference.DataSetName);
                        // Equality is by reference, so records are reused only when getDataSet
                        // returns the very same object for both names; otherwise getRecordSet runs
                        // again.
                        var validValuesDataSetRecords = ReferenceEquals(validValuesDataSet, defaultValuesDataSet)
                            ? defaultValuesDataSetRecords
                            : getRecordSet(validValuesDataSet);
                        validParamValues = ParameterValueHelpers.SaveParameterValues(
                            parameter, validValuesDataSetRecords, validValuesDataSet, parameter.RdlParameter.ValidValues.DataSetReference.LabelField,
                            parameter.RdlParameter.ValidValues.DataSetReference.ValueField);
                    }
                    else if (parameter.RdlParameter.ValidValues.ParameterValues != null &&
                             parameter.RdlParameter.ValidValues.ParameterValues.Count > 0)
                    {
                        // Select is lazy, so the label and value expressions run only when the
                        // sequence is enumerated, and again on each further enumeration.
                        validParamValues = parameter.RdlParameter.ValidValues.ParameterValues.Select(pval =>
                            new ParameterValue(parameter)
                            {
                                Label = ParameterValueHelpers.ConvertLabel(evalExpr(pval.Label), parameter.DisplayFormat),
                                Value = evalExpr(pval.Value)
                            });

                        if (parameter.MultiValue)
                        {
                            // Null values are dropped from a multi-value list; a single-valued
                            // parameter keeps a null entry.
                            validParamValues = validParamValues.Where(paramValue => paramValue.Value != null);
                        }
                    }
                }

                // When neither source yields valid values, the parameter's existing valid values
                // are left as they are.
                if (validParamValues != null)
                {
                    parameter.SetValidValues(validParamValues);
                }

                var paramValues = new ParameterValueCollection(parameter.MultiValue);
                // Defaults are applied only when the parameter has no current value. Each one is
                // copied rather than shared, and a single-valued parameter takes just the first.
                if (parameter.CurrentValue == null && defaultParamValues.Count > 0)
                {
                    foreach (ParameterValue val in defaultParamValues)
                    {
                        paramValues.Add(new ParameterValue(val));
                        if (!parameter.MultiValue)
                        {
                            break;
                        }
                    }
                }

                if (paramValues.Count == 0)
                {
                    // With nothing chosen, a nullable or single-valued parameter still gets one
                    // value: null, or an empty string for a non-nullable blank-allowed String
                    // parameter. A non-nullable multi-value parameter gets none.
                    if (parameter.Nullable || !parameter.MultiValue)
                    {
                        var paramVal = new ParameterValue(parameter);
                        if (!parameter.Nullable && parameter.AllowBlank &&
                            parameter.DataType == ReportParameters.ParameterType.String)
                        {
                            paramVal.Value = string.Empty;
                        }

                        paramValues.Add(paramVal);
                    }
                }

                if (paramValues.Count > 0)
                {
                    parameter.SetValues(paramValues);
                }
                else
                {
                    // Reached only for a non-nullable multi-value parameter with no current value
                    // and no defaults; validation then decides whether this state is acceptable.
                    parameter.Validate();
                }
            };
        }
    }

    /// <summary>
    /// A distinct subtype so callers can tell the outstanding-dependency failure apart from other
    /// InvalidOperationExceptions.
    /// </summary>
    internal sealed class ParameterValueException : InvalidOperationException
    {
        public ParameterValueException()
        {
        }

        public ParameterValueException(string message) : base(message)
        {
        }
    }
}
