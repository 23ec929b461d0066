/*
 * Adds dimension-line decorations to the designer's decoration layer while a report item is moved
 * or resized, but only when dimension lines are enabled in design settings. The ReportItem
 * overload finds the parent's designer and glyph and offsets the item's display rectangle by the
 * drag delta. It then converts that rectangle to a design location and size relative to the parent
 * and measures the parent's size. It passes the results to the rectangle overload, or for line
 * items to the end-point overload. Those two overloads build decoration objects and hand them to
 * the DecorationManager service.
 */
using LineBodyGlyph = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.LineDesigner.LineBodyGlyph;
using System;
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed partial class DimensionHelperService
    {
        public DimensionHelperService(IServiceProvider serviceProvider)
        {
            ServiceProvider = serviceProvider;
        }

        private IServiceProvider ServiceProvider { get; set; }

        /// <summary>
        /// Uses the converted display size rather than the item's own width and height.
        /// </summary>
        public void AddDimensionHelper(ReportItem bounds, Rectangle subRectangle, Point delta, HitTestPoints hitTestPoints)
        {
            AddDimensionHelper(bounds, subRectangle, delta, hitTestPoints, false);
        }

        public void AddDimensionHelper(ReportItem bounds, Rectangle subRectangle, Point delta, HitTestPoints hitTestPoints, bool useAbsoluteSize)
        {
            // Nothing is added when dimension lines are turned off in settings.
            if (!DesignSettings.ShowDimensionLines)
            {
                return;
            }
            Glyph glyph = bounds.GetGlyph();
            // The designer of the item's parent comes from the designer host. If that designer is
            // not a ReportComponentDesigner, the parent of the glyph's own designer is tried
            // instead.
            var designer = ServiceProvider.GetService<IDesignerHost>("Unable to retrieve IDesignerHost").GetDesigner(bounds.Parent) as ReportComponentDesigner ??
                glyph.ComponentDesigner.Parent as ReportComponentDesigner;
            // Without a parent designer, component or glyph, the method returns quietly and draws
            // nothing.
            if (designer == null)
            {
                return;
            }
            var parent = designer.Component as ReportComponent;
            if (parent == null)
            {
                return;
            }
            // A fixed page designer measures against its active page glyph rather than the glyph
            // of its component.
            Glyph parentGlyph = designer is FixedPageDesigner ? (designer as FixedPageDesigner).ActivePageGlyph : parent.GetGlyph();
            if (parentGlyph == null)
            {
                return;
            }
            // Rectangle is a value type; the copy is offset by the drag delta to where the item
            // will land.
            var currentSubRect = new Rectangle(subRectangle.Location, subRectangle.Size);
            currentSubRect.Offset(delta);
            var conversionService = ServiceProvider.GetService<ConversionService>("Unable to retrieve ConversionService");
            // Location relative to the parent glyph. Example: a moved rectangle at (160,85) in a
            // parent whose bounds start at (50,30) gives a local point of (110,55).
            var localPoint = new Point(currentSubRect.Location.X - parentGlyph.Bounds.Location.X,
                                       currentSubRect.Location.Y - parentGlyph.Bounds.Location.Y);
            // Both conversions use the unit of the item's width; the results are read as inches
            // below.
            var designPoint = conversionService.DisplayPointToDesignPointWithGridSpacing(localPoint, bounds.Width.OriginalUnit);
            var designSize = conversionService.DisplaySizeToDesignSizeWithGridSpacing(subRectangle.Size, bounds.Width.OriginalUnit);
            // With useAbsoluteSize, the item's stored width and height replace the converted
            // display size.
            var controlLocation = new RectangleF(designPoint.Left.ToInches(),
                                                designPoint.Top.ToInches(),
                                                useAbsoluteSize ? bounds.Width.ToInches() : designSize.Width.ToInches(),
                                                useAbsoluteSize ? bounds.Height.ToInches() : designSize.Height.ToInches());

            // The parent's size in inches with its origin at 0,0 is the frame the helper lines
            // measure against.
            var designSizeSection = GetComponentSize(designer);
            var designSizeRectSection = new RectangleF(0, 0, designSizeSection.Width.ToInches(), designSizeSection.Height.ToInches());

            var backColor = designer.GetDesignerBackColor(); 

            // Line items get end-point helpers computed from the moved rectangle, always passed as
            // a move hit test whatever hitTestPoints says.
            if (glyph is LineBodyGlyph)
            {
                Point lineStart, lineEnd;
                (glyph as LineBodyGlyph).GetLineEndPoints(currentSubRect, out lineStart, out lineEnd);
                
                AddDimensionHelperLines(HitTestPoints.HitMove, parentGlyph.Bounds, lineStart, lineEnd, backColor);
                return;
            }

            AddDimensionHelper(controlLocation, currentSubRect, designSizeRectSection, parentGlyph.Bounds, hitTestPoints, backColor);
        }

        /// <summary>
        /// Fixed page designers report their client size; other designers fall back to the size of
        /// their component.
        /// </summary>
        private static DesignSize GetComponentSize(ReportComponentDesigner designer)
        {
            if(designer is FixedPageDesigner)
            {
                return ((FixedPageDesigner)designer).GetClientSize();
            }

            return GetComponentSize(designer.Component as ReportComponent);
        }

        private static DesignSize GetComponentSize(ReportComponent component)
        {
            // Items use their own size, and Body and page header/footer use the section width with
            // their own height. Anything else, null included, gets empty lengths.
            switch(component)
            {
                case ReportItem item:
                    return new DesignSize(item.Width, item.Height);
                case Body body:
                    return new DesignSize(component.GetReportSection().Width, body.Height);
                case PageHeaderFooter pageHeaderFooter:
                    return new DesignSize(component.GetReportSection().Width, pageHeaderFooter.Height);
                default:
                    return new DesignSize(Length.Empty, Length.Empty);
            }
        }

        /// <summary>
        /// Rechecks the setting because this overload is public and can be called directly.
        /// </summary>
        public void AddDimensionHelper(RectangleF newCtlRect, Rectangle ctlViewRect,
                                       RectangleF sectionRect, Rectangle sectionViewRect,
                                       HitTestPoints hitTestPoints, Color backColor)
        {
            if (!DesignSettings.ShowDimensionLines)
            {
                return;
            }
            var layer = ServiceProvider.GetService<DecorationManager>("DecorationLayer");

            // Which helper lines appear is decided from the hit test, the section and the new
            // control rectangle. The glyph keeps both the inch rectangles and their display
            // counterparts.
            var decoration = new ControlLocationGlyph(DecorationHelper.GetHelperLinesToShow(
                hitTestPoints, sectionRect, newCtlRect))
                {
                    CtlRect = newCtlRect,
                    CtlViewRect = ctlViewRect,
                    SectionRect = sectionRect,
                    SectionViewRect = sectionViewRect,
                    BackColor = backColor
                };

            layer.Add(decoration);
        }
        
        public void AddDimensionHelperLines(HitTestPoints hitTestPoints, Rectangle sectionRect, 
                Point start, Point end, Color backColor)
        {
            if (!DesignSettings.ShowDimensionLines)
            {
                return;
            }
            // Helper decorations are built from the line end points, and each one is added to the
            // layer.
            var bounds = AddDimensionHelpers(
                    hitTestPoints, sectionRect, start, end, backColor);

            var layer = ServiceProvider.GetService<DecorationManager>("DecorationLayer");
            bounds.ForEach(layer.Add);
        }
    }
}
