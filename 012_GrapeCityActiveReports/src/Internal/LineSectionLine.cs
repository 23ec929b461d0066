/*
 * Renders a cross-section line as one vertical Line control per page piece. The base class
 * computes the pieces from the page's section draw records. Each piece is drawn from (X, Start) to
 * (X, End) with this line's weight, style and color, and unfinished pieces are then kept for the
 * next page.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Controls;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Internal
{
    // The section document's page (the core document holds a Page too).
    using Page = GrapeCity.ActiveReports.Document.Section.Page;
    internal class LineSectionLine : SectionLineBase
    {
        public LineSectionLine(SectionBoundary start, SectionBoundary end, float lineWeight, LineStyle lineStyle, Color color) : base(start, end, lineWeight, lineStyle, color)
        {
        }

        public override void Render(Page page, DeviceInfo info, ITextLayoutService textLayout,
            IImageConverterService imageConverterService, DrawContextRegistry drawingLog, ICollection<CanvasItem> backitems)
        {
            CreateDrawInstances(page, drawingLog);
            foreach(var instance in _instances)
            {
                var line = new SectionReportModel.Line();
                line.X2 = line.X1 = instance.X;
                line.Y1 = instance.Start;
                line.Y2 = instance.End;
                line.LineWeight = _lineWeight;
                line.LineStyle = _lineStyle;
                line.LineColor = _color;
                // The coordinates are already in page space, so the offset and the start and end
                // positions passed to Render are all zero.
                line.Render(page, new PointF(0, 0), 0, 0, info, textLayout, imageConverterService);
            }

            ClearDrawInstances();
        }
    }
}
