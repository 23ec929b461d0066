/*
 * Wraps a page header or footer definition as a render component. The print flags and height pass
 * straight through from the definition. Items and style are built by the parent rendering context
 * within one data scope. Items are requested anew on each read of ReportItems or RenderComponents,
 * while the style is built once and cached.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class PageSection2: RenderComponentBase, IPageSection, IReportItemContainer
    {
        private readonly PageHeaderFooter _rdlDefinition;
        private readonly IReportRenderingContext _parentReport;
        private readonly IDataScopeInternal _dataScope;
        private IStyle _style;

        /// <summary>
        /// All three arguments are required; a null one throws ArgumentNullException before any
        /// field is set.
        /// </summary>
        internal PageSection2(IReportRenderingContext parentReport, PageHeaderFooter rdlDefinition, IDataScopeInternal dataScope)
        {
            if (parentReport == null) throw new ArgumentNullException(nameof(parentReport));
            if (rdlDefinition == null) throw new ArgumentNullException(nameof(rdlDefinition));
            if (dataScope == null) throw new ArgumentNullException(nameof(dataScope));

            _parentReport = parentReport;
            _dataScope = dataScope;
            _rdlDefinition = rdlDefinition;
        }

        public bool PrintOnFirstPage => _rdlDefinition.PrintOnFirstPage;

        public Length Height => _rdlDefinition.Height;

        public bool PrintOnLastPage => _rdlDefinition.PrintOnLastPage;

        public override IEnumerable<IRenderComponent> RenderComponents => ReportItems;

        /// <summary>
        /// Each read calls CreateReportItems again, unlike Style, which keeps its first result.
        /// </summary>
        public IEnumerable<IReportItem> ReportItems => _parentReport.CreateReportItems(_rdlDefinition.ReportItems, _dataScope);

        public IStyle Style
        {
            // The style is built on first read; if CreateStyle returns null, the call repeats on
            // the next read.
            get { return _style ?? (_style = _parentReport.CreateStyle(_rdlDefinition.Style, _dataScope)); }
        }
    }
}
