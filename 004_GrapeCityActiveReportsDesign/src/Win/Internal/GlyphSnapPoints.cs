/*
 * Builds the snap points of a component at a proposed location and size, in twips and report
 * coordinates. The rectangle is shifted by the container's child offset and, inside a banded list
 * band, also by that band's vertical offset. Lines yield their endpoint points; other types yield
 * the rectangle's fixed points, and the same set serves as the moving points.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    sealed class GlyphSnapPoints : SectionGlyph, ControlView
    {
        private readonly RectangleF _bounds;
        private readonly int _sectionIndex;
        private readonly bool _isLine;

        public GlyphSnapPoints(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignPoint location, GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize size, GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph glyphContainer, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner containerDesigner, Type objectType)
        {
            // Offset of the container's children within the report; null is passed as the child.
            SizeF reportOffsetForChild = containerDesigner.GetReportOffsetForChild(null);
            var bandedListDesigner = containerDesigner as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.BandedListDesigner;
            var bandGlyph = glyphContainer as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.BandedListDesigner.BandGlyph;
            if (bandedListDesigner != null && bandGlyph != null)
            {
                int bandVerticalOffset = bandedListDesigner.GetBandVerticalOffset(bandGlyph.Band);
                // The band offset goes through YToDesignTwips first so it is added in the same
                // twip units as the other terms.
                reportOffsetForChild.Height += containerDesigner.ConversionService.YToDesignTwips(bandVerticalOffset);
            }
            this._bounds = new RectangleF(location.Left.ToTwips() + reportOffsetForChild.Width, location.Top.ToTwips() + reportOffsetForChild.Height, size.Width.ToTwips(), size.Height.ToTwips());
            // The cast throws InvalidCastException if the container glyph is not a SectionGlyph.
            this._sectionIndex = ((SectionGlyph)glyphContainer).GetSectionIndex();
            // Only the exact PageReportModel.Line type counts; Type.Equals does not match
            // subclasses.
            this._isLine = objectType.Equals(typeof(GrapeCity.ActiveReports.PageReportModel.Line));
        }

        public IEnumerable<SnapPoint2> GetMovingPoints(HitTestPoints hitTestPoints)
        {
            // The hit-test argument is ignored: moving points equal the fixed points.
            return this.GetFixedPoints();
        }

        public IEnumerable<SnapPoint2> GetFixedPoints()
        {
            if (!this._isLine)
            {
                return GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph.GetFixedPoints(this._bounds);
            }
            // The line is taken as running from the rectangle's top-left corner to its
            // bottom-right corner.
            return GrapeCity.ActiveReports.Design.DdrDesigner.Designers.LineDesigner.LineBodyGlyph.GetMovingPoints(this._bounds.Location, new PointF(this._bounds.Right, this._bounds.Bottom));
        }

        public PointF GetMovingPoint(HitTestPoints hitTestPoints)
        {
            return PointF.Empty;
        }

        public int GetSectionIndex()
        {
            return this._sectionIndex;
        }
    }
}
