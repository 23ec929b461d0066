/*
 * Builds a report's parameter collection once, in the constructor, and never reloads it:
 * RefreshParameterData is empty. Each report parameter is wrapped in a Parameter that gets the
 * same value resolver as its callback. The constructor also runs that resolver at once, so
 * list-constant valid values are evaluated through the given expression context.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class SnapshotParametersManager : IReportParametersManager
    {
        private readonly ParameterCollection _parameters;

        public ParameterCollection Parameters => _parameters;

        public SnapshotParametersManager(PageReportModel.Report report, IExpressionContext exprCtx)
        {
            var parameterInfo = new ParameterValueResolver(ReportEval.MakeEvalFunc(exprCtx));

            _parameters = new ParameterCollection();
            foreach (var param in report.ReportParameters)
            {
                var rendererParam = new Parameter(param,
                    parameter => parameterInfo.ResolveParameterValues(parameter),
                    Parameter.EvaluatePrompt(report, param.Name, param.Prompt),
                    Parameter.EvaluateDisplayFormat(report, param.Name, param.DisplayFormat),
                    true);

                // This eager call fills valid values at construction, in addition to the callback
                // passed above.
                parameterInfo.ResolveParameterValues(rendererParam);
                Parameters.Add(rendererParam);
            }
        }

        public void RefreshParameterData()
        {
        }

        private sealed class ParameterValueResolver : IParameterInfo
        {
            private readonly Func<Enterprise.Data.Expressions.ExpressionInfo, object> _evalExpr;

            public ParameterValueResolver(Func<Enterprise.Data.Expressions.ExpressionInfo, object> evalExpr)
            {
                _evalExpr = evalExpr;
            }

            public void ResolveParameterValues(Parameter parameter)
            {
                // Only list-constant valid values are handled here; dataset-backed valid values
                // are left untouched.
                if (parameter.RdlParameter?.ValidValues?.ParameterValues != null &&
                    parameter.RdlParameter.ValidValues.ParameterValues.Count > 0)
                {
                    // Select is deferred, so the label and value expressions run only when
                    // SetValidValues enumerates vals, and again on each further enumeration.
                    var vals = parameter.RdlParameter.ValidValues.ParameterValues
                        .Select(l => new ParameterValue(parameter)
                        {
                            Label = _evalExpr(l.Label).ConvertLabel(parameter.DisplayFormat),
                            Value = _evalExpr(l.Value)
                        });

                    // For multi-value parameters, entries whose value evaluates to null are
                    // dropped.
                    if (parameter.MultiValue)
                        vals = vals.Where(v => v.Value != null);
                    if (vals != null)
                        parameter.SetValidValues(vals);
                }
            }
        }
    }
}
