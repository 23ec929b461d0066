/*
 * Keeps designer-time style evaluation in step with edits. The constructor subscribes to
 * component-change notifications. A change to a style sheet designer calls ResetCache, and a
 * changed style drops its cached evaluation and that of every style inheriting from it. The
 * expression evaluator is resolved lazily, first from the base service and then from the service
 * provider, and is then kept.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Extends the StyleSheetService for the designer by adding IServiceProvider.
	/// </summary>
	internal class DesignerStyleSheetService : GrapeCity.ActiveReports.Rendering.StyleSheetService
	{
		readonly IServiceProvider _serviceProvider;
		IExpressionEvaluatorService? _expressionEvaluatorService;

		/// <summary>
		/// If both sources return null, the field stays null, so the lookup is repeated on the next
		/// access.
		/// </summary>
		protected override IExpressionEvaluatorService ExpressionEvaluatorService
			=> _expressionEvaluatorService ?? (_expressionEvaluatorService = base.ExpressionEvaluatorService ?? _serviceProvider.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService);

		public DesignerStyleSheetService(PageReport pageReport, IServiceProvider serviceProvider)
			: base(pageReport.Report, pageReport.ResourceLocator, serviceProvider, null)
		{
			_serviceProvider = serviceProvider;
			if (serviceProvider.GetService(typeof(IComponentChangeService)) is IComponentChangeService serv)
				serv.ComponentChanged += OnComponentChanged;
		}

		internal void SetStyleSheet(StyleSheet styleSheet) => StyleSheet = styleSheet;

		private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (e == null)
				return;
			if (e.Component is StyleSheetDesigner)
				ResetCache();
			Type type = e.Component.GetType();
			// Exact type comparison, so subclasses of these designers are not matched here.
			if (type == typeof(StyleTypedDesigner))
				InvalidateEvaluatedStyle(((StyleTypedDesigner)e.Component).Style);
			else if (type == typeof(StyleDesigner))
				InvalidateEvaluatedStyle(((StyleDesigner)e.Component).Style);
		}

		private void InvalidateEvaluatedStyle(Style style)
		{
			if (EvaluatedStyles.ContainsKey(style))
				EvaluatedStyles.Remove(style);

			// Recursion clears every descendant. For example, if B's parent is A and C's parent is
			// B, a change to A removes A, B and C from EvaluatedStyles.
			foreach (var childStyle in StyleSheet.Where(x => x.ParentStyle == style))
				InvalidateEvaluatedStyle(childStyle);
		}
	}
}
