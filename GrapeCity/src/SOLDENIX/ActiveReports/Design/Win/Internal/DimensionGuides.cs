/*
 * Adds dimension-line decorations for a report item being moved or resized in the designer, and
 * does nothing while GridSettings2.ShowDimensionLines is off. The item overload finds the parent
 * designer and a reference glyph, turns the item's display rectangle into inches relative to that
 * glyph, and takes the parent's size from its designer. It then hands off to the rectangle
 * overload, which adds one ControlLocationGlyph to the DecorationManager. Line glyphs take a
 * separate path through their end points and AddDimensionHelperLines, which adds every item from
 * AddDimensionHelpers at once.
 */
using LineBodyGlyph = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.LineDesigner.LineBodyGlyph;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal {
    internal sealed partial class DimensionGuides {
        public DimensionGuides(IServiceProvider a) {
            ServiceProvider = a;
        }

        private IServiceProvider ServiceProvider { get; set; }

        public void AddDimensionHelper(ReportItem a, System.Drawing.Rectangle b, System.Drawing.Point c, HitTestPoints d) {
            AddDimensionHelper(a, b, c, d, false);
        }

        /// <summary>
        /// When e is true, width and height come from the item's own Width and Height rather than
        /// from the converted display size b.
        /// </summary>
        public void AddDimensionHelper(ReportItem a, System.Drawing.Rectangle b, System.Drawing.Point c, HitTestPoints d, bool e) {
            if (!GridSettings2.ShowDimensionLines) {
                return;
            }
            Glyph by = ReportDesignHelpers.GetGlyph(a);
            // Prefers the host's designer for the item's Parent and falls back to the parent of
            // the item's own glyph designer. Either way, a designer that isn't a
            // ReportComponentDesigner ends the call.
            ReportComponentDesigner cb = ReportDesignHelpers.GetService<IDesignerHost>(ServiceProvider, "Unable to retrieve IDesignerHost").GetDesigner((System.ComponentModel.IComponent)a.Parent) as ReportComponentDesigner ?? by.ComponentDesigner.Parent as ReportComponentDesigner;

            if (cb == null) {
                return;
            }
            var cc = cb.Component as ReportComponent;

            if (cc == null) {
                return;
            }
            // Fixed-page designers measure against their active page glyph, and other parents
            // against the glyph of their component.
            Glyph cd = cb is FixedPageDesigner ? ((FixedPageDesigner)cb).ActivePageGlyph : ReportDesignHelpers.GetGlyph(cc);

            if (cd == null) {
                return;
            }
            // Copies the display rectangle and shifts the copy by c. Rectangle is a struct, so b
            // keeps its unshifted location and is still used for the size.
            var ce = new System.Drawing.Rectangle(b.Location, b.Size);
            ce.Offset(c);

            var ei = ReportDesignHelpers.GetService<ConversionService>(ServiceProvider, "Unable to retrieve ConversionService");
            // Position relative to the reference glyph's top-left corner. For example, an item at
            // (150,80) inside a glyph at (100,50) gives (50,30).
            System.Drawing.Point cg = new System.Drawing.Point(ce.Location.X - cd.Bounds.Location.X, ce.Location.Y - cd.Bounds.Location.Y);
            // Position and size are converted in the unit of the item's Width, with grid spacing
            // applied.
            DesignPoint ch = ei.DisplayPointToDesignPointWithGridSpacing(cg, a.Width.OriginalUnit);
            DesignSize ci = ei.DisplaySizeToDesignSizeWithGridSpacing(b.Size, a.Width.OriginalUnit);
#pragma warning disable CS0618
            var cp = new RectangleF(ch.Left.ToInches(), ch.Top.ToInches(), e ? a.Width.ToInches() : ci.Width.ToInches(), e ? a.Height.ToInches() : ci.Height.ToInches());
#pragma warning restore CS0618
            DesignSize cr = GetComponentSize(cb);
#pragma warning disable CS0618
            // The section rectangle starts at the origin because cp is already relative to the
            // same reference glyph.
            var cs = new RectangleF(0, 0, cr.Width.ToInches(), cr.Height.ToInches());
#pragma warning restore CS0618
            System.Drawing.Color cx = cb.GetDesignerBackColor();

            // Lines are measured by their two end points within the shifted rectangle instead of
            // by a bounding box. They are always treated as HitMove, whatever d was.
            if (by is LineBodyGlyph) {
                ((LineBodyGlyph)by).GetLineEndPoints(ce, out System.Drawing.Point ds, out System.Drawing.Point dt);
                AddDimensionHelperLines(HitTestPoints.HitMove, cd.Bounds, ds, dt, cx);
                return;
            }
            AddDimensionHelper(cp, ce, cs, cd.Bounds, d, cx);
        }

        private static DesignSize GetComponentSize(ReportComponentDesigner a) {
            // Fixed-page designers report their client size, and other designers fall back to the
            // size of their component.
            return a is FixedPageDesigner ? ((FixedPageDesigner)a).GetClientSize() : GetComponentSize(a.Component as ReportComponent);
        }

        /// <summary>
        /// Report items use their own Width and Height. Body and PageHeaderFooter take the width of
        /// their report section with their own height. Any other component yields an empty size.
        /// </summary>
        private static DesignSize GetComponentSize(ReportComponent a) {
            if (!(a is ReportItem b)) {
                if (!(a is Body c)) {
                    if (!(a is PageHeaderFooter d)) {
                        return new DesignSize(Length.Empty, Length.Empty);
                    }
                    return new DesignSize(ReportDesignHelpers.GetReportSection(a).Width, d.Height);

                }
                return new DesignSize(ReportDesignHelpers.GetReportSection(a).Width, c.Height);
            }
            return new DesignSize(b.Width, b.Height);
        }

        private static readonly Length DefaultLength = new Length("2in");

        public void AddDimensionHelper(System.Drawing.RectangleF a, System.Drawing.Rectangle b, System.Drawing.RectangleF c, System.Drawing.Rectangle d, HitTestPoints e, System.Drawing.Color f) {
            if (!GridSettings2.ShowDimensionLines) {
                return;
            }
            DecorationManager cb = ReportDesignHelpers.GetService<DecorationManager>(ServiceProvider, "DecorationLayer");
            // The hit point, the section rectangle and the control rectangle decide which helper
            // lines the glyph shows.
            var by = new ControlLocationGlyph(DecorationHelper.GetHelperLinesToShow(e, c, a)) { CtlRect = a, CtlViewRect = b, SectionRect = c, SectionViewRect = d, BackColor = f };

            cb.Add(by);
        }

        public void AddDimensionHelperLines(HitTestPoints a, System.Drawing.Rectangle b, System.Drawing.Point c, System.Drawing.Point d, System.Drawing.Color e) {
            if (!GridSettings2.ShowDimensionLines) {
                return;
            }
            // Builds the items before fetching the DecorationManager, then adds each one
            // separately.
            IEnumerable<IDecorationItem> cb = AddDimensionHelpers(a, b, c, d, e);

            var by = ReportDesignHelpers.GetService<DecorationManager>(ServiceProvider, "DecorationLayer");
            EnumerableExtensions3.ForEach(cb, by.Add);
        }
    }
}
