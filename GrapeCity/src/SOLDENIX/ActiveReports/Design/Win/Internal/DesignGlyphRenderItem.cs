/*
 * Adapts a report item and a rectangle into a minimal ILayoutArea for drawing design-time glyphs.
 * Only the position, size and content range are set; every other property keeps its default of
 * null or false, and HitTest is unsupported.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class DesignGlyphRenderItem : ILayoutArea
    {
        public float Left { get; private set; }
        public float Top { get; private set; }
        public float Width { get; private set; }
        public float Height { get; private set; }
        public IContentRange ContentRange { get; private set; }

        public IReportItem ReportItem
        {
            // Returns the content range itself when it is a report item, otherwise the report item
            // it wraps.
            get { return (ContentRange as IReportItem) ?? ContentRange.Owner; }
        }

        public bool IsFirstHorizontally { get; private set; }
        public bool IsLastHorizontally { get; private set; }
        public bool IsFirstVertically { get; private set; }
        public bool IsLastVertically { get; private set; }
        public IMetadataDictionary MetadataDictionary { get; private set; }

        public HitTestInfo HitTest(PointF pointToCheck)
        {
            throw new NotSupportedException();
        }

        public IReadOnlyList<ILayoutArea> Children { get; private set; }
        public ILayoutPage Page { get; private set; }
        public ILayoutArea Parent { get; private set; }
        public string Name { get; private set; }
        public IList<InteractiveArea> InteractivityAreas { get; private set; }

        public DesignGlyphRenderItem(IReportItem reportItem, RectangleF bounds)
        {
            // A report item that is already a content range is used directly; any other is wrapped
            // so that ReportItem can recover it through Owner. Bounds of (10, 20, 100, 50) give
            // Left 10, Top 20, Width 100 and Height 50.
            ContentRange = (reportItem as IContentRange) ?? new ReportItemContentRange(reportItem);
            Left = bounds.X;
            Top = bounds.Y;
            Width = bounds.Width;
            Height = bounds.Height;
        }

        /// <summary>
        /// Minimal content range whose only data is the report item it was created for.
        /// </summary>
        private class ReportItemContentRange : IContentRange
        {
            public ReportItemContentRange(IReportItem owner)
            {
                Owner = owner;
            }

            public IReportItem Owner { get; private set; }
        }
    }
}
