/*
 * Builds a design-time expression evaluation context for a page report. MakeContext wraps a core
 * context from ReportEval.MakeContext in a DesignTimeEvaluationContext. The wrapper answers the
 * name "Parameters" itself by calling a delegate on every lookup, so parameter values are rebuilt
 * each time from the report's current parameter and data set definitions. All other names,
 * function calls and forks go to the core context. PageReportInfo gives the core context the
 * report's name, folder, language and execution time.
 */
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System;
using GrapeCity.ActiveReports.ReportsCore.Tools;

namespace GrapeCity.ActiveReports.ReportsCore
{
	class EvalContextBuilder
	{
		public static IEvaluationContext MakeContext(PageReport pageReport)
		{
			// Runs lazily, once per GetValue("Parameters") call, not when the context is built.
			Func<Parameters> getParameters = () => pageReport == null ? new Parameters() : ParametersHelper.CreateParameters(pageReport.Report.ReportParameters, pageReport.Report.DataSets);
			return new DesignTimeEvaluationContext(pageReport, getParameters);
		}

		internal sealed class DesignTimeEvaluationContext : IEvaluationContext
		{
			private IEvaluationContext _coreEvaluationContext;
			private Func<Parameters> _getParameters;
			private const string ParametersKey = "Parameters";

			public DesignTimeEvaluationContext(PageReport pageReport, Func<Parameters> getParameters)
			{
				if (pageReport == null)
				{
					throw new ArgumentException(nameof(pageReport));
				}
				_getParameters = getParameters ?? throw new ArgumentException(nameof(getParameters));
				// Built once per wrapper; every name other than Parameters, every Invoke and every
				// Fork resolve through it.
				_coreEvaluationContext = Core.Rendering.ReportEval.MakeContext(
					pageReport.Report,
					pageReport.ThemeService,
					new PageReportInfo(pageReport),
					pageReport.ResourceLocator,
					null,
					0,
					null);
			}

			public System.Globalization.CultureInfo Culture => _coreEvaluationContext.Culture;

			public IEvaluationContext Fork(GrapeCity.ActiveReports.Core.Rendering.RenderingContext renderingContext)
			{
				if (_coreEvaluationContext == null)
					throw new ArgumentException(nameof(_coreEvaluationContext));

				return _coreEvaluationContext.Fork(renderingContext);
			}

			public object GetValue(string name)
			{
				if (name == ParametersKey)
				{
					var parameters = _getParameters?.Invoke();
					// The object cast forces a reference null check and bypasses any == overload
					// on Parameters.
					if ((object)parameters == null)
					{
						// A missing result becomes an empty parameter set, so expressions never
						// see null for Parameters.
						parameters = new Parameters(new ParameterCollection());
					}
					return parameters;
				}

				if (_coreEvaluationContext == null)
				{
					throw new ArgumentException(nameof(_coreEvaluationContext));
				}
				return _coreEvaluationContext.GetValue(name);
			}

			public object Invoke(string name, object[] args)
			{
				if (_coreEvaluationContext == null)
					throw new ArgumentException(nameof(_coreEvaluationContext));

				return _coreEvaluationContext.Invoke(name, args);
			}
		}

		class PageReportInfo : GrapeCity.ActiveReports.Extensibility.Rendering.IReportInformationService
		{
			PageReport _pageReport;
			public PageReportInfo(PageReport pageReport)
			{
				_pageReport = pageReport;
				// Captured in local time when the context is created, not when an expression is
				// evaluated.
				ExecutionTime = DateTime.Now;
			}

			public DateTime ExecutionTime { get; set; }

			/// <summary>
			/// No user identity is available at design time, so the user ID is empty.
			/// </summary>
			public string UserID { get { return ""; } }

			public string Language { get { return (string)_pageReport.Report.Language; } }

			public string ReportFolder { get { return _pageReport.ReportFolder; } }

			public string ReportName { get { return _pageReport.ReportName; } }
		}
	}
}
