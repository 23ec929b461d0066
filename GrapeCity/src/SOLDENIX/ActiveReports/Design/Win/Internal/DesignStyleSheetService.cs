/*
 * Keeps the base style sheet service's evaluated-style cache in step with designer edits. At
 * construction it subscribes to component change notifications, when that service is available. A
 * change to a style sheet designer resets the whole cache. A change to a style designer removes
 * that style's evaluated entry and, recursively, the entries of styles whose parent it is.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class DesignStyleSheetService : StyleSheetService
    {
        /// <summary>
        /// Lazily resolved: the base service is tried first, then the service provider. A non-null
        /// result is cached; a null one is looked up again on the next read.
        /// </summary>
        protected override IExpressionEvaluatorService ExpressionEvaluatorService => _expressionEvaluatorService ?? (_expressionEvaluatorService = base.ExpressionEvaluatorService ?? _serviceProvider.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService);
        IExpressionEvaluatorService _expressionEvaluatorService;
        readonly IServiceProvider _serviceProvider;

        public DesignStyleSheetService(PageReport pageReport, IServiceProvider serviceProvider) : base(pageReport.Report, pageReport.ResourceLocator, serviceProvider, null)
        {
            _serviceProvider = serviceProvider;
            var changeService = serviceProvider.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            if (changeService != null)
                changeService.ComponentChanged += OnComponentChanged;
        }

        internal void SetStyleSheet(StyleSheet sheet)
        {
            StyleSheet = sheet;
        }

        void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            if(e == null)
                return;

            if (e.Component is StyleSheetDesigner)
                ResetCache();

            var componentType = e.Component.GetType();
            // Exact type checks, so subclasses of these designers are not matched here.
            if (componentType == typeof(StyleTypedDesigner))
            {
                InvalidateEvaluatedStyle(((StyleTypedDesigner)e.Component).Style);
                return;
            }

            if (componentType == typeof(StyleDesigner))
                InvalidateEvaluatedStyle(((StyleDesigner)e.Component).Style);
        }

        /// <summary>
        /// Removes the style's entry, then its children's entries; for A parenting B parenting C,
        /// changing A clears all three.
        /// </summary>
        void InvalidateEvaluatedStyle(Style style)
        {
            if (EvaluatedStyles.ContainsKey(style))
                EvaluatedStyles.Remove(style);

            foreach (var child in StyleSheet.Where(o => o.ParentStyle == style))
                InvalidateEvaluatedStyle(child);
        }
    }
}
