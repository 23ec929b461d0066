/*
 * Resizes a composite report item's designer during a size-tracking drag, keeping it no smaller
 * than its inner containers need. ResizeComponentDesigner builds snapped bounds from the tracking
 * info and hands them, in design units, to the parent composite designer. It clamps shrinks
 * through EnsureFitMinimalDesignersBounds, applies the result and repaints the adorner area around
 * it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class CompositeResizeBehavior : DefaultControlBehavior
    {

        #region Methods

        /// <summary>
        ///     Returns true if design component was resized, in another case false.
        /// </summary>
        protected override bool ResizeComponentDesigner(Glyph g, Point p)
        {
            bool b = false;
            if (TrackingInfo.TrackSize && g?.ComponentDesigner != null && g.Component?.Site != null && g.ComponentDesigner is CompositeReportItemDesignerBase compositeDesigner)
            {
                // Decorations are cleared before any early return, so a rejected resize still
                // removes them without adding the dimension helper.
                ClearDecorationLayer(g.Component);

                var oldDesignerBounds = g.ComponentDesigner.Bounds;
                var changeValue = new Size(TrackingInfo.GetHorizontalSizeChange(p), TrackingInfo.GetVerticalSizeChange(p));
                changeValue += GetSnapToLinesAdjustment(g, changeValue);
                Rectangle resizedBounds = TrackingInfo.GetNewBounds(g, changeValue);
                if (oldDesignerBounds != resizedBounds)
                {
                    if (g.Component is PageReportModel.ReportItem reportItem)
                    {
                        var service = (IDesignerHost)g.Component.Site.GetService(typeof(IDesignerHost));
                        if (service == null)
                        {
                            return false;
                        }

                        // Prefer the designer of the model parent, and fall back to the glyph
                        // designer's parent when that lookup yields no composite designer.
                        var parentDesigner = service.GetDesigner((IComponent)reportItem.Parent) as IReportItemCompositeDesigner ?? g.ComponentDesigner.Parent as IReportItemCompositeDesigner;
                        // Display pixels become design units in the item's own Left and Width
                        // units, and the parent gets the bounds before the clamp below.
                        parentDesigner?.SetBounds(compositeDesigner.ConversionService.DisplayPointToDesignPointWithGridSpacing(resizedBounds.Location, reportItem.Left.OriginalUnit),
                            compositeDesigner.ConversionService.DisplaySizeToDesignSizeWithGridSpacing(resizedBounds.Size, reportItem.Width.OriginalUnit));

                        // Only shrinking can cut into inner containers, so growth skips the clamp.
                        if (resizedBounds.Width < oldDesignerBounds.Width || resizedBounds.Height < oldDesignerBounds.Height)
                        {
                            resizedBounds = EnsureFitMinimalDesignersBounds(compositeDesigner, resizedBounds);
                        }

                        // When the clamp lands back on the old bounds, there is nothing to apply.
                        if (resizedBounds == oldDesignerBounds)
                        {
                            return false;
                        }
                    }

                    g.ComponentDesigner.Bounds = resizedBounds;

                    if (g is ControlBodyGlyph)
                    {
                        //without this added control body may not be updated (e.g. Panel resize)
                        var bs = g.Component.Site.GetService(typeof(BehaviorService)) as BehaviorService;
                        if (bs != null)
                        {
                            // This spans the smaller left and top and the larger width and height
                            // of the old and new bounds.
                            var rValue = new Rectangle(Math.Min(oldDesignerBounds.Left, resizedBounds.Left), Math.Min(oldDesignerBounds.Top, resizedBounds.Top), Math.Max(oldDesignerBounds.Width, resizedBounds.Width), Math.Max(oldDesignerBounds.Height, resizedBounds.Height));
                            rValue.Location = bs.MapAdornerWindowPoint(g.ComponentDesigner.Parent.Handle, rValue.Location);
                            // Growing the area by twice the selection frame on each side also
                            // repaints the frame drawn outside the bounds.
                            rValue.Inflate(ControlBodyGlyph.SelectionFrameSize.Width * 2, ControlBodyGlyph.SelectionFrameSize.Height * 2);
                            bs.Invalidate(rValue);
                        }
                    }
                }

                AddDimensionHelper(g);
                b = oldDesignerBounds != resizedBounds;
            }
            return b;
        }

        /// <summary>
        /// Returns the candidate, widened or heightened so that it covers the union of its
        /// containers' minimal bounds, measured from the designer's top-left corner.
        /// </summary>
        protected virtual Rectangle EnsureFitMinimalDesignersBounds(CompositeReportItemDesignerBase compositeDesigner, Rectangle candidate)
        {
            if (compositeDesigner == null)
            {
                return candidate;
            }

            // Starting from Empty and taking the first non-empty rectangle alone keeps the union
            // from being stretched to include the origin.
            var minimalBounds = Rectangle.Empty;

            foreach (ContainerGlyph containerGlyph in compositeDesigner.ContainerGlyphs)
            {
                Rectangle containerMinimalBounds = containerGlyph.Container.GetMinimailBounds();
                if (containerMinimalBounds.IsEmpty)
                {
                    continue;
                }

                minimalBounds = minimalBounds.IsEmpty ? containerMinimalBounds : Rectangle.Union(minimalBounds, containerMinimalBounds);
            }

            if (minimalBounds.IsEmpty)
            {
                return candidate;
            }

            var fixedBounds = new Rectangle(candidate.Location, candidate.Size);
            // Minimal bounds are relative to the designer, so the candidate is shifted into that
            // frame. For example, with Left 100 and Top 50, candidate (100,50,80,40) and minimal
            // (0,0,120,30) give (0,0,80,40). The right edge 80 is less than 120, so X becomes 0
            // and Width 120, and offsetting back yields (100,50,120,40).
            fixedBounds.Offset(-compositeDesigner.Left, -compositeDesigner.Top);

            // Each axis is fixed separately and pinned at the designer's edge.
            if (fixedBounds.Bottom < minimalBounds.Bottom)
            {
                fixedBounds.Y = 0;
                fixedBounds.Height = minimalBounds.Bottom;
            }

            if (fixedBounds.Right < minimalBounds.Right)
            {
                fixedBounds.X = 0;
                fixedBounds.Width = minimalBounds.Right;
            }

            fixedBounds.Offset(compositeDesigner.Left, compositeDesigner.Top);
            return fixedBounds;
        }

        #endregion
    }
}
