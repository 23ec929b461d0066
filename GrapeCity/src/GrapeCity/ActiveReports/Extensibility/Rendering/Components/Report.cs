using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
    /// <summary>
    /// This is a placeholder for report definitions used by the rendering extensions.
    /// </summary>
    public abstract class ReportBase
    {
        /// <summary>
        /// Protected constructor to disallow instantiation of this class out of this assembly.
        /// </summary>
        protected internal ReportBase()
        {
        }

        /// <summary>
        /// Returns report sections.
        /// </summary>
        public abstract IReadOnlyList<ReportSectionBase> ReportSections { get; }

        /// <summary>
        /// Gets the visible report sections.
        /// </summary>
        public IEnumerable<ReportSectionBase> VisibleReportSections =>
            ReportSections.Where(x => !x.Hidden);

        /// <summary>
        /// Internal setter: only this assembly may assign the evaluation position.
        /// </summary>
        public EvalPosition EvaluationPosition { get; internal set; }

        /// <summary>
        /// Returns message to be shown at the top left corner of the page.
        /// </summary>
        /// <param name="proFeature">True if a report cannot be rendered because of using Professional features.</param>
        /// <returns>Text if message should be displayed. Null or empty string if no need to show any message.</returns>
        public abstract string GetEvaluationMessage(bool proFeature);

        /// <summary>
        /// License level.
        /// </summary>
        public abstract LicenseLevel LicenseLevel { get; }

        /// <summary>
        /// Virtual with an internal setter, so derived types can override reading while only this
        /// assembly assigns it.
        /// </summary>
        public virtual ViewerType ViewerType { get; internal set; }

        /// <summary>
        /// Specifies the start page number of the report for Table Of Contents.
        /// </summary>
        /// <value>The start page number.</value>
        public abstract int StartPageNumber { get; }

        /// <summary>
        /// Returns true if the report has any values calculated on its last processing phase - MatrixDataProcessing.
        /// Such delayed values include grouping labels for matrices and maps with Auto values set to
        /// CategoryGroupLabel, ShowTotal, ShowDimensionLabels, SizeColumnsByCategory and CategoryColumnOffset;
        /// size/offset/data tables for maps with auto size and pixel/rows bin size.
        /// </summary>
        public abstract bool HasDelayedValues { get; }

        /// <summary>
        /// True when snapshot has limited interactivity (only excel renderer currently),
        /// and fully interactive features remain server side, such as sorting.
        /// </summary>
        public bool IsSnapshotLimitedInteractivity { get; internal set; }
    }

    /// <summary>
    /// This is a placeholder for sections of report definitions used by the rendering extensions.
    /// </summary>
    public abstract class ReportSectionBase : IDocumentMapItem
    {
        /// <summary>
        /// Protected constructor to disallow instantiation of this class out of this assembly.
        /// </summary>
        protected internal ReportSectionBase()
        {
        }

        public abstract IBody Body { get; }
        /// <summary>
        /// Obsolete single page; use Pages instead.
        /// </summary>
        [Obsolete]
        public abstract PageBase Page { get; }

        public abstract IList<PageBase> Pages { get; }

        public IEnumerable<PageBase> VisiblePages => Pages.Where(x => !x.Hidden);

        public abstract string Name { get; }

        public abstract Length Width { get; }
        public abstract string DataElementName { get; }
        public abstract DataElementOutput DataElementOutput { get; }
        /// <summary>
        /// Gets the document map label for IDocumentMapItem.
        /// </summary>
        public abstract string DisplayName { get; }

        /// <summary>
        /// Gets the document map label for IDocumentMapItem.
        /// </summary>
        public abstract string Label { get; }
        /// <summary>
        /// Hide the section in the document map.
        /// </summary>
        public abstract bool Hidden { get; }
    }

    /// <summary>
    /// Page geometry and sections a rendering extension reads for one page of a section.
    /// </summary>
    public abstract class PageBase
    {
        /// <summary>
        /// Protected constructor to disallow instantiation of this class out of this assembly.
        /// </summary>
        protected internal PageBase()
        {
        }

        /// <summary>
        /// Landscape only when width exceeds height and height is non-zero; a zero height always
        /// reports Portrait.
        /// </summary>
        public virtual PaperOrientation PaperOrientation
        {
            get
            {
                return PageWidth > PageHeight && !PageHeight.IsZero
                    ? PaperOrientation.Landscape
                    : PaperOrientation.Portrait;
            }
        }

        public abstract Length PageWidth { get; }
        public abstract Length PageHeight { get; }
        public abstract Length LeftMargin { get; }
        public abstract Length TopMargin { get; }
        public abstract Length RightMargin { get; }
        public abstract Length BottomMargin { get; }
        public abstract IPageSection PageHeader { get; }
        public abstract IBody Body { get; }
        public abstract IPageSection PageFooter { get; }
        public abstract Pagination Pagination { get; }
        /// <summary>
        /// Hide the page in the document map.
        /// </summary>
        public abstract bool Hidden { get; }
    }
}
