/*
 * Builds an evaluation context for a page report that answers the name "Parameters" itself and
 * passes every other lookup, function call and fork to a core context made by
 * ReportEval.MakeContext. MakeContext wraps the report's parameter definitions and data sets in a
 * delegate, and that delegate runs each time "Parameters" is read rather than once up front.
 * ReportInformationProvider gives the core context the report's name, folder, language and
 * execution time.
 */
namespace GrapeCity.ActiveReports.Internal
{
	using System;
	using System.Globalization;
	using GrapeCity.ActiveReports.Core.Rendering;
	using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
	using GrapeCity.ActiveReports.Export;
	using GrapeCity.ActiveReports.Extensibility.Rendering;
	using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
	using GrapeCity.ActiveReports.ReportsCore.Tools;
	using GrapeCity.ActiveReports.SectionReportModel;
	using GrapeCity.ActiveReports.Web;
	using GrapeCity.ActiveReports.Web.Design;
	using GrapeCity.ActiveReports.Web.Viewer;
	using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
	using GrapeCity.Enterprise.Data.Expressions.Evaluation;
	using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;

	internal class EvaluationContextFactory
	{
		public static IEvaluationContext MakeContext(PageReport pageReport)
		{
			// The lambda captures pageReport and reads pageReport.Report only when called, so each
			// "Parameters" lookup builds from the report's parameter definitions and data sets as
			// they are at that moment.
			Func<Parameters> getParameters = () => pageReport != null ? ParametersHelper.CreateParameters(pageReport.Report.ReportParameters, pageReport.Report.DataSets) : new Parameters();

			return new ParameterizedEvaluationContext(pageReport, getParameters);
		}

		internal sealed class ParameterizedEvaluationContext : IEvaluationContext, IExpressionContext, IDynamicObject
		{
			private IEvaluationContext _coreEvaluationContext;
			private Func<Parameters> _getParameters;
			private const string ParametersKey = "Parameters";

			public ParameterizedEvaluationContext(PageReport pageReport, Func<Parameters> getParameters)
			{
				if (pageReport == null)
					throw new ArgumentException("pageReport");
				_getParameters = getParameters ?? throw new ArgumentException("getParameters");
				// The core context gets the report, its theme service, its resource locator and a
				// ReportInformationProvider, and it serves all names except "Parameters".
				_coreEvaluationContext = ReportEval.MakeContext(pageReport.Report, pageReport.ThemeService, new ReportInformationProvider(pageReport), pageReport.ResourceLocator);
			}

			public CultureInfo Culture => _coreEvaluationContext.Culture;

			/// <summary>
			/// The core context's fork is returned directly, not wrapped in a new
			/// ParameterizedEvaluationContext, so lookups on the result do not pass through this
			/// class's Parameters handling.
			/// </summary>
			public IEvaluationContext Fork(Core.Rendering.RenderingContext info)
			{
				if (_coreEvaluationContext == null)
					throw new ArgumentException("_coreEvaluationContext");
				return _coreEvaluationContext.Fork(info);
			}

			public object GetValue(string name)
			{
				// The match is ordinal and case-sensitive, so "parameters" falls through to the
				// core context.
				if (name == ParametersKey)
				{
					var parameters = _getParameters != null ? _getParameters() : null;
					// When the delegate returns null, an empty Parameters over a new
					// ParameterCollection is returned instead, so this key never yields null.
					if (parameters == null)
						parameters = new Parameters(new ParameterCollection());
					return parameters;
				}
				if (_coreEvaluationContext == null)
					throw new ArgumentException("_coreEvaluationContext");
				return _coreEvaluationContext.GetValue(name);
			}

			public object Invoke(string functionName, object[] args)
			{
				if (_coreEvaluationContext == null)
					throw new ArgumentException("_coreEvaluationContext");
				return _coreEvaluationContext.Invoke(functionName, args);
			}
		}

		private class ReportInformationProvider : IReportInformationService
		{
			private PageReport _pageReport;

			public ReportInformationProvider(PageReport pageReport)
			{
				_pageReport = pageReport;
				// The time is taken once, as local time, when the provider is built alongside the
				// context, and it stays fixed unless the setter is used.
				ExecutionTime = DateTime.Now;
			}

			public DateTime ExecutionTime { get; set; }
			public string UserID => "";
			public string Language => (string)_pageReport.Report.Language;
			public string ReportFolder => _pageReport.ReportFolder;
			public string ReportName => _pageReport.ReportName;
		}
	}
}
