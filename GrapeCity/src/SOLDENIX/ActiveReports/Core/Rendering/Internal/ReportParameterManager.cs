/*
 * Builds the runtime parameter collection for a report from its parameter definitions, in
 * definition order. Each parameter is created with a shared resolver that evaluates expressions
 * through the function ReportEval builds from the expression context, and the resolver then fills
 * the parameter's valid values from the evaluated label and value expressions.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using ActiveReportsPageParameterCollection = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterCollection;
using Parameter = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter;
using ParameterValue = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class ReportParameterManager : IReportParametersManager
    {
        private readonly ActiveReportsPageParameterCollection _parameters;

        public ActiveReportsPageParameterCollection Parameters => _parameters;

        public ReportParameterManager(Report report, IExpressionContext context)
        {
            // One resolver, and so one evaluation function, serves every parameter of the report.
            var parameterInfo = new ParameterInfoResolver(ReportEval.MakeEvalFunc(context));
            _parameters = new ActiveReportsPageParameterCollection();
            foreach (var reportParam in report.ReportParameters)
            {
                var parm = new GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter(report, reportParam, parameterInfo);
                // Valid values are resolved before the parameter is added, so each parameter
                // enters the collection with its list already set.
                parameterInfo.ResolveParameterValues(parm);
                Parameters.Add(parm);
            }
        }

        public void ValidateQueryParameters()
        {
        }

        public void RefreshParameterData()
        {
        }

        /// <summary>
        /// Encapsulate the runtime computation of parameter information.
        /// </summary>
        private sealed class ParameterInfoResolver : IParameterInfo
        {
            private readonly Func<ExpressionInfo, object> _evalFunc;

            public ParameterInfoResolver(Func<ExpressionInfo, object> evalFunc)
            {
                _evalFunc = evalFunc;
            }

            /// <summary>
            /// Populate the parameter's valid values with runtime values (after evaluating
            /// expressions).
            /// </summary>
            public void ResolveParameterValues(Parameter parameter)
            {
                // Evaluates both expressions of one definition pair; the label is converted with
                // the parameter's DisplayFormat and the value is kept as evaluated.
                ParameterValue GetValues(GrapeCity.ActiveReports.PageReportModel.ParameterValue origPair) =>
                    new ParameterValue(parameter)
                    {
                        Label = ParameterValueHelpers.ConvertLabel(_evalFunc(origPair.Label), parameter.DisplayFormat), 
                        Value = _evalFunc(origPair.Value)
                    };
                
                // Definitions with no valid values leave the parameter's valid values untouched.
                if (parameter.RdlParameter?.ValidValues?.ParameterValues != null && parameter.RdlParameter.ValidValues.ParameterValues.Count > 0)
                {
                    // Select and Where are deferred, so the expressions are evaluated only when
                    // SetValidValues enumerates the sequence.
                    var rParameterValues = parameter?.RdlParameter?.ValidValues?.ParameterValues?.Select(GetValues);

                    if (parameter.MultiValue)
                    {
                        // Multi-valued parameters don't keep null values: they are eliminated from the set.
                        rParameterValues = rParameterValues.Where(pv => pv.Value != null);
                    }

                    if (rParameterValues != null)
                        parameter.SetValidValues(rParameterValues);
                }
            }
        }
    }
}
