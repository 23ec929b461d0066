using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal {
    internal sealed partial class DimensionGuides {
        /// <summary>
        /// The dimension helpers of a line being moved or drawn: the box its two end points span,
        /// measured from the section's top left corner (view points converted to inches), as the
        /// rectangle helpers measure a control.
        /// </summary>
        private IEnumerable<IDecorationItem> AddDimensionHelpers(HitTestPoints hitTestPoints, Rectangle sectionRect, Point start, Point end, Color backColor) {
            var conversion = ReportDesignHelpers.GetService<ConversionService>(ServiceProvider, "Unable to retrieve ConversionService");
            var lineViewRect = Rectangle.FromLTRB(Math.Min(start.X, end.X), Math.Min(start.Y, end.Y), Math.Max(start.X, end.X), Math.Max(start.Y, end.Y));
            var location = conversion.DisplayPointToDesignPointWithGridSpacing(
                new Point(lineViewRect.X - sectionRect.X, lineViewRect.Y - sectionRect.Y), Length.Unit.Inches);
            var size = conversion.DisplaySizeToDesignSizeWithGridSpacing(lineViewRect.Size, Length.Unit.Inches);
            var sectionSize = conversion.DisplaySizeToDesignSizeWithGridSpacing(sectionRect.Size, Length.Unit.Inches);
            var lineRect = new RectangleF(location.Left.ToInches(), location.Top.ToInches(), size.Width.ToInches(), size.Height.ToInches());
            var sectionDesignRect = new RectangleF(0, 0, sectionSize.Width.ToInches(), sectionSize.Height.ToInches());
            yield return new ControlLocationGlyph(DecorationHelper.GetHelperLinesToShow(hitTestPoints, sectionDesignRect, lineRect)) {
                CtlRect = lineRect,
                CtlViewRect = lineViewRect,
                SectionRect = sectionDesignRect,
                SectionViewRect = sectionRect,
                BackColor = backColor
            };
        }
    }
}
