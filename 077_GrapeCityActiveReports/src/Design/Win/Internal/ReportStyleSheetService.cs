/*
 * Style sheet service for a page report that resolves an expression evaluator lazily and keeps its
 * evaluated-style cache in step with designer edits. It does this by listening for component
 * change notifications.
 */
using System;
using System.Linq;
using System.ComponentModel.Design;
using StyleSheet = GrapeCity.ActiveReports.PageReportModel.StyleSheet;
using Style = GrapeCity.ActiveReports.PageReportModel.Style;
using IExpressionEvaluatorService = GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ReportStyleSheetService : StyleSheetService
	{
		private readonly IServiceProvider _serviceProvider;

		private IExpressionEvaluatorService _expressionEvaluatorService;

		protected override IExpressionEvaluatorService ExpressionEvaluatorService
		{
			get
			{
				// Caches the first non-null evaluator. If both sources give null, nothing is
				// stored and the lookup is tried again on the next access.
				return _expressionEvaluatorService ??
				       (_expressionEvaluatorService =
					       base.ExpressionEvaluatorService ??
					       _serviceProvider.GetService(typeof (IExpressionEvaluatorService)) as IExpressionEvaluatorService);
			}
		}

		public ReportStyleSheetService(PageReport pageReport, IServiceProvider serviceProvider)
			: base(pageReport.Report, pageReport.ResourceLocator, serviceProvider, null)
		{
			_serviceProvider = serviceProvider;

			// Without a change service, no handler is attached, so designer edits never invalidate
			// cached styles.
			var changeService = serviceProvider.GetService(typeof (IComponentChangeService)) as IComponentChangeService;
			if (changeService != null)
				changeService.ComponentChanged += OnComponentChanged;
		}

		internal void SetStyleSheet(StyleSheet styleSheet)
		{
			StyleSheet = styleSheet;
		}

		private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (e == null)
				return;

			// A style sheet change clears the whole cache but does not return, so the style checks
			// below still run.
			if (e.Component is DdrDesigner.Designers.StyleSheetDesigner)
				ResetCache();

			// This is an exact type comparison, unlike the `is` check above, so subclasses of
			// these designers are not matched.
			var componentType = e.Component.GetType();
			if (componentType == typeof (DdrDesigner.Designers.StyleTypedDesigner))
				InvalidateEvaluatedStyle(((DdrDesigner.Designers.StyleTypedDesigner) e.Component).Style);
			else if (componentType == typeof (DdrDesigner.Designers.StyleDesigner))
				InvalidateEvaluatedStyle(((DdrDesigner.Designers.StyleDesigner) e.Component).Style);
		}

		private void InvalidateEvaluatedStyle(Style style)
		{
			if (EvaluatedStyles.ContainsKey(style))
				EvaluatedStyles.Remove(style);

			// Recurses through styles whose parent is this one. For chain A → B → C, changing A
			// removes A, B and C from the cache.
			foreach (var childStyle in StyleSheet.Where(a => a.ParentStyle == style))
				InvalidateEvaluatedStyle(childStyle);
		}
	}
}
