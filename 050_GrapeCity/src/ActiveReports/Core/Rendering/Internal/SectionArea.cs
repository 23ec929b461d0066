/*
 * Represents one section of a page as a layout area with no parent, so it holds its page directly
 * and overrides Page to return it. The constructor requires a page and a report, while the report
 * section may be null. Child areas stay empty until SetChildren is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Layout.Areas;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class SectionArea
        : LayoutAreaBase2, ISectionArea, ILayoutSection, ILayoutArea
    {
        private readonly ILayoutPage _page;
        private IReadOnlyList<ILayoutArea> _children;
        private readonly ReportSectionBase _reportSection;
        private IReport _report;
        private LayoutPageSectionType _sectionType;

        internal SectionArea(ILayoutPage page, Rect<int> bounds, IReport report, LayoutPageSectionType sectionType, ReportSectionBase reportSection) :
            base(bounds, null)
        {
            // A null page or report throws ArgumentNullException, while reportSection is stored
            // without a check.
            _page = page ?? throw new ArgumentNullException("page");
            Report = report ?? throw new ArgumentNullException(nameof(report));
            SectionType = sectionType;
            _reportSection = reportSection;
        }
    public ReportSectionBase ReportSection
            => _reportSection;

        public IReport Report
        {
            get => _report;
            private set => _report = value;
        }
        public LayoutPageSectionType SectionType
        {
            get => _sectionType;
            private set => _sectionType = value;
        }
        /// <summary>
        /// The base Page would walk up to a null parent and return null, so the stored page is
        /// returned instead.
        /// </summary>
        public override ILayoutPage Page => _page;

        /// <summary>
        /// Before SetChildren is called, an empty array is returned rather than null.
        /// </summary>
        public override IReadOnlyList<ILayoutArea> Children
            => _children ?? Array.Empty<ILayoutArea>();

        /// <summary>
        /// Each call replaces the whole child list; every element is cast to ILayoutArea and the
        /// result is passed to ToItemCollection.
        /// </summary>
        internal void SetChildren<T>(IEnumerable<T> children) where T : ILayoutArea =>
            _children = children.Cast<ILayoutArea>().ToItemCollection();
    }
}
