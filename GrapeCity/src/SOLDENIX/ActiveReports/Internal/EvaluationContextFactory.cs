/*
 * Builds an expression evaluation context for a page report in which the name "Parameters"
 * resolves to a parameter set built from the report's parameter and dataset definitions. Every
 * other lookup, function call and fork goes to a core context created by ReportEval.MakeContext.
 * MakeContext wraps a parameter-building delegate in ParameterAwareEvaluationContext. That
 * wrapper's constructor builds the core context with a PageReportInformationService, which exposes
 * the report's language, folder and name plus a timestamp taken at construction.
 */
namespace GrapeCity.ActiveReports.Internal
{
    using System;
    using System.Globalization;
    using GrapeCity.ActiveReports;
    using GrapeCity.ActiveReports.Core.Rendering;
    using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
    using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
    using GrapeCity.ActiveReports.ReportsCore.Tools;
    using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
    using GrapeCity.Enterprise.Data.Expressions.Evaluation;

    /// <summary>
    /// Simple helper class for RDLExpression evaluation.
    /// </summary>
    internal class EvaluationContextFactory 
    {
        /// <summary>
        /// The delegate is invoked on every lookup of "Parameters", so each lookup builds a new
        /// Parameters object from the report's current definitions. A null pageReport still reaches
        /// the wrapper's constructor, which throws.
        /// </summary>
        public static IEvaluationContext MakeContext(PageReport pageReport)
        {
            Func<Parameters> getParameters = () =>
            {
                return pageReport is null ? 
                    new Parameters() : 
                    ParametersHelper.CreateParameters(pageReport.Report.ReportParameters, pageReport.Report.DataSets);
            };
            return new ParameterAwareEvaluationContext(pageReport, getParameters);
        }

        /// <summary>
        /// Only GetValue("Parameters") is intercepted; Culture, Invoke and all other names go
        /// straight to the core context.
        /// </summary>
        internal sealed class ParameterAwareEvaluationContext : IEvaluationContext, IExpressionContext, IDynamicObject
        {
            private IEvaluationContext _coreEvaluationContext;
            private Func<Parameters> _getParameters;
            private const string ParametersKey = "Parameters";

            public ParameterAwareEvaluationContext(PageReport pageReport, Func<Parameters> getParameters)
            {
                if (pageReport is null)
                {
                    throw new ArgumentException("pageReport");
                }
                this._getParameters = getParameters ?? throw new ArgumentException("getParameters");

                // The core context is created once per wrapper, and PageReportInformationService
                // records its ExecutionTime at this point.
                this._coreEvaluationContext = ReportEval.MakeContext(pageReport.Report, pageReport.ThemeService,
                    new PageReportInformationService(pageReport),
                    pageReport.ResourceLocator);
            }

            public CultureInfo Culture
            {
                get
                {
                    return this._coreEvaluationContext.Culture;
                }
            }

            /// <summary>
            /// The returned fork is the core context's own fork, not wrapped, so "Parameters" on a
            /// forked context is resolved by the core context.
            /// </summary>
            public IEvaluationContext Fork(RenderingContext renderingContext)
            {
                if (this._coreEvaluationContext == null)
                {
                    throw new ArgumentException("_coreEvaluationContext");
                }
                return this._coreEvaluationContext.Fork(renderingContext);
            }

            public object GetValue(string name)
            {
                if (name == ParametersKey)
                {
                    // If the delegate yields null, an empty collection is returned instead, so
                    // callers never receive null for "Parameters".
                    var result = this._getParameters?.Invoke();
                    if (result is null) { result = new Parameters(new ParameterCollection()); }
                    return result;
                }
                if (this._coreEvaluationContext == null)
                {
                    throw new ArgumentException("_coreEvaluationContext");
                }
                return this._coreEvaluationContext.GetValue(name);
            }

            public object Invoke(string name, object[] args)
            {
                if (this._coreEvaluationContext == null)
                {
                    throw new ArgumentException("_coreEvaluationContext");
                }
                return this._coreEvaluationContext.Invoke(name, args);
            }
        }

        /// <summary>
        /// Supplies report metadata to the core context; Language, ReportFolder and ReportName read
        /// the page report on each access, while ExecutionTime keeps the value captured in the
        /// constructor unless it is set later.
        /// </summary>
        private class PageReportInformationService: GrapeCity.ActiveReports.Extensibility.Rendering.IReportInformationService
        {
            private PageReport _pageReport;
            public PageReportInformationService(PageReport pageReport)
            {
                this._pageReport = pageReport;
                this.ExecutionTime = DateTime.Now;
            }

            public DateTime ExecutionTime { get; set; }

            public string UserID
            {
                get
                {
                    return "";
                }
            }
            public string Language
            {
                get
                {
                    return (string)this._pageReport.Report.Language;
                }
            }

            public string ReportFolder
            {
                get
                {
                    return _pageReport.ReportFolder;
                }
            }

            public string ReportName
            {
                get
                {
                    return _pageReport.ReportName;
                }
            }
        }
    }
}
