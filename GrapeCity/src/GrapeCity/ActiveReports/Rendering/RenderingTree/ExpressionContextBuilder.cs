/*
 * Builds expression evaluation contexts for report rendering and turns report parameter
 * definitions into a runtime parameter collection. Both Build overloads put parameter or
 * custom-context work behind Lazy values and hand them to ReportEval.MakeContext. CreateParameters
 * walks each definition and creates a string-typed parameter. SetValue then fills that parameter
 * from a same-named data parameter or from the definition's defaults, evaluating any
 * ExpressionInfo entries against a context built with no report attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using DataParameter = GrapeCity.Enterprise.Data.DataEngine.DataProcessing.DataParameter;

namespace GrapeCity.ActiveReports.Rendering.RenderingTree
{
    using Parameter = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter;
    public static class ExpressionContextBuilder
    {
        /// <summary>
        /// Parameters are created only when the returned context first reads the Lazy value, so
        /// ReportParameters on the execution context is read at that time rather than here; the
        /// page info service is given no report.
        /// </summary>
        public static IExpressionContext Build(string reportName, EngineDataProcessor.DataExecutionContext context, DataParameter[] dataParameters, IReadOnlyDictionary<string, object> customContext = null)
        {
            var parameters = new Lazy<Parameters>(() => CreateParameters(context.ReportParameters, dataParameters));
            var ris = new ReportInformationService("", reportName);
            return ReportEval.MakeContext(ris, new PageInfoService((GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport)null), customContext, parameters);
        }

        /// <summary>
        /// Each custom context function is wrapped in a Lazy&lt;object&gt;, so it runs at most once
        /// and only when its key is first read; all entries share one CustomContextArgs instance,
        /// and a null function yields a null value.
        /// </summary>
        public static IEvaluationContext Build(Report reportDef, Lazy<Parameters> parameters,
            ResourceLocator resourceLocator, IReportInformationService ris,
            IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null)
        {
            var customContextArgs = customContext == null ? null : new CustomContextArgs(reportDef, parameters);
            return ReportEval.MakeContext(reportDef, new ThemeService(reportDef, resourceLocator), ris, 
                resourceLocator, parameters, 0,
                customContext == null ? null : customContext.ToDictionary(a => a.Key, a => (object)new Lazy<object>(()=> a.Value?.Invoke(customContextArgs))));
        }

        /// <summary>
        /// A null definition list gives an empty collection; otherwise parameters are added in
        /// input order, each as a string parameter marked as having outstanding dependencies.
        /// </summary>
        internal static Parameters CreateParameters(IEnumerable<ReportParameter> reportParameters, DataParameter[] dataParameters, Lazy<IEvaluationContext> emptyContext = null)
        {
            var res0 = new Core.Rendering.ReportParameters.ParameterCollection();
            if (reportParameters == null)
                return new Parameters(res0);
            foreach (var reportParameter in reportParameters)
            {
                // When ValidValues or its OrderBy is missing, the sort condition and direction
                // fall back to their enum defaults.
                var res = Parameter.Create(reportParameter.Name, reportParameter.Prompt, ParameterType.String, ParameterState.HasOutstandingDependencies, reportParameter.Nullable, reportParameter.AllowBlank, reportParameter.Hidden, reportParameter.MultiValue, false, reportParameter.Multiline, reportParameter.DateOnly, reportParameter.ValidValues?.OrderBy?.Condition ?? default(OrderByCondition), reportParameter.ValidValues?.OrderBy?.Direction ?? default(OrderByDirection), reportParameter.DisplayFormat);
                SetValue(res, reportParameter.DefaultValue, dataParameters, emptyContext);
                res0.Add(res);
            }

            return new Parameters(res0);
        }

        private static void SetValue(Parameter reportParameter, DefaultValue reportValues, DataParameter[] parameters, Lazy<IEvaluationContext> emptyContext)
        {
            // Names are compared with exact, case-sensitive equality and only the first match is
            // used; a null array counts as no matches.
            var matching = (parameters ?? Enumerable.Empty<DataParameter>()).Where(by => by.Name == reportParameter.Name).ToArray();
            var val = matching.Length == 0
                ? !reportParameter.MultiValue ? (object)reportValues.Values.FirstOrDefault() : reportValues.Values.Select(cg => cg).ToArray()
                : matching[0].Value;
            // A multi-value source that is not an IEnumerable<object> becomes a single item: a
            // matching string value "A" yields one value, while object[] {"A", "B"} yields two.
            var va0 = !reportParameter.MultiValue ? new List<object> { val } : new List<object>(val as IEnumerable<object> ?? new[] { val });
            var evaluationContext = emptyContext?.Value ?? ReportEval.MakeContext(new ReportInformationService((IReportInformationService)null), new PageInfoService((GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport)null), null, null);
            // Only ExpressionInfo items are evaluated; other values are stored as they are.
            reportParameter.Values.AddRange(va0.Select(ch => new Core.Rendering.ReportParameters.ParameterValue
                          {
                              Value = ch is ExpressionInfo st
                                          ? ReportEval.Evaluate(st, evaluationContext)
                                          : ch
                          }).ToArray());
        }
    }
}
