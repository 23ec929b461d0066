/*
 * Provides a component site whose service lookup answers three types: an evaluation context, an
 * expression evaluator built on that context, and a text layout service. Any other type gets null.
 * The context and evaluator are created in the constructor, and the text layout service is passed
 * in by the caller.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal static partial class RenderingHelpers
{
	private class RenderSite : ISite, IServiceProvider
	{
		private IEvaluationContext _evaluationContext;

		private IExpressionEvaluatorService _expressionEvaluatorService;

		private ITextLayoutService _textLayoutService;

		public object GetService(Type service)
		{
			if (service == typeof(IEvaluationContext))
			{
				return _evaluationContext;
			}
			if (service == typeof(IExpressionEvaluatorService))
			{
				return _expressionEvaluatorService;
			}
			if (service == typeof(ITextLayoutService))
			{
				return _textLayoutService;
			}
			return null;
		}

		public IComponent Component { get; }

		public IContainer Container { get; }

		public bool DesignMode { get; }

		public string Name { get; set; }

		public RenderSite(ITextLayoutService textLayoutService)
		{
			// The context is built from report information and page information services created
			// without a report, so expressions evaluate without any report data.
			_evaluationContext = ReportEval.MakeContext(new ReportInformationService(null), new GrapeCity.ActiveReports.Core.Rendering.Internal.PageInfoService((GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport)null), null, null);
			// The evaluator shares this context, so both services report the same evaluation
			// state.
			_expressionEvaluatorService = ReportEval.MakeEvaluator(_evaluationContext);
			_textLayoutService = textLayoutService;
		}
	}
}
