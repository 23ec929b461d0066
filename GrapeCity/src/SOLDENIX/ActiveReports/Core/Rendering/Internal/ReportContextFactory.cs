/*
 * Turns two factory functions into a ReportContextFn delegate. For each report and parameter set,
 * the delegate first makes an expression context and then builds a record set provider that uses
 * that same context.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class ReportContextFactory
	{ 
		internal static ReportContextFn CreateReportContextFn(
			Func<Report, DataParameter[],  IExpressionContext> makeExprContext, 
			Func<Report, IExpressionContext, RecordSetProvider> recordSetProviderFn
		)
		{
			// The delegate is bound to a fresh builder instance that holds both functions for as
			// long as the delegate lives.
			return new ReportContextBuilder(){makeExprContext = makeExprContext, recordSetProviderFn = recordSetProviderFn}.BuildReportContext;
		}
		
		private sealed class ReportContextBuilder
		{ 
			public Func<Report, DataParameter[],  IExpressionContext> makeExprContext;
			public Func<Report, IExpressionContext, RecordSetProvider> recordSetProviderFn;
			internal ReportContext BuildReportContext(Report query, DataParameter[] parameters)
			{
				// The expression context is created first because the record set provider function
				// needs it as input.
				IExpressionContext exprCtx = makeExprContext(query, parameters);
				// With no provider function the context carries only the expression context, so
				// the report has no record set provider.
				if (recordSetProviderFn == null) {
					return new ReportContext(null, exprCtx);
				}
				return new ReportContext(recordSetProviderFn(query, exprCtx), exprCtx);
			}
		}	
	}
}
