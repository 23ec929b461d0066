/*
 * Resizes a composite report item while one of its sizing glyphs is dragged. The tracking info
 * turns the drag delta into a size change, snap lines adjust it, and the result becomes new
 * display bounds. For report items, the new bounds are also pushed, converted to design units, to
 * the parent composite designer. Shrinking is clamped so the item still encloses the minimum
 * bounds of its child containers. When a body glyph was resized, the adorner area covering both
 * the old and new bounds is repainted.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	#region Resizing Behavior
	internal class ComponentResizeBehavior : DefaultControlBehavior
	{
		protected override bool ResizeComponentDesigner(Glyph glyph, Point delta)
		{
			CompositeReportItemDesignerBase compositeDesigner;
			// Returns false when size tracking is off, when the glyph or its component is missing
			// or unsited, or when the glyph's designer is not a composite designer. The assignment
			// inside the condition supplies compositeDesigner for the rest of the method.
			if (!TrackingInfo.TrackSize || glyph == null || glyph.Component == null || glyph.Component.Site == null ||
				!((compositeDesigner = glyph.ComponentDesigner as CompositeReportItemDesignerBase) != null)) return false;

			ReportItemDesigner designer = compositeDesigner;
			ClearDecorationLayer(glyph.Component);
			Rectangle oldBounds = designer.Bounds;
			Size snappedChange = new Size(TrackingInfo.GetHorizontalSizeChange(delta), TrackingInfo.GetVerticalSizeChange(delta));
			// The snap-to-lines correction is added to the tracked size change before the new
			// bounds are computed from it.
			snappedChange = snappedChange + GetSnapToLinesAdjustment(glyph, snappedChange);
			Rectangle newBounds = TrackingInfo.GetNewBounds(glyph, snappedChange);

			if (oldBounds != newBounds)
			{
				ReportItem reportItem = glyph.Component as ReportItem;
				if (reportItem != null)
				{
					System.ComponentModel.Design.IDesignerHost designerHost = glyph.Component.Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
					if (designerHost == null) return false;
					// The parent designer is looked up through the designer host from the report
					// item's Parent, falling back to the glyph designer's own Parent.
					IReportItemCompositeDesigner parentDesigner = designerHost.GetDesigner((IComponent)reportItem.Parent) as IReportItemCompositeDesigner ??
																  glyph.ComponentDesigner.Parent as IReportItemCompositeDesigner;
					if (parentDesigner != null)
					{
						parentDesigner.SetBounds((compositeDesigner.ConversionService.DisplayPointToDesignPointWithGridSpacing(newBounds.Location, reportItem.Left.OriginalUnit)), compositeDesigner.ConversionService.DisplaySizeToDesignSizeWithGridSpacing(newBounds.Size, reportItem.Width.OriginalUnit));
					}
					// The minimum-size clamp runs only when the width or height got smaller.
					if (newBounds.Width < oldBounds.Width || newBounds.Height < oldBounds.Height)
					{
						newBounds = EnsureFitMinimalDesignersBounds(compositeDesigner, newBounds);
					}
					// If clamping brought the bounds back to the old ones, nothing is applied and
					// false is returned without adding the dimension helper.
					if (newBounds == oldBounds) return false;
				}
				glyph.ComponentDesigner.Bounds = newBounds;
				if (glyph is ControlBodyGlyph)
				{
					BehaviorService behSvc = glyph.Component.Site.GetService(typeof(BehaviorService)) as BehaviorService;
					if (behSvc != null)
					{
						// The repaint area starts at the smaller old or new corner and takes the
						// larger width and height. It is then mapped into adorner-window
						// coordinates and grown by twice the selection frame size on each side.
						Rectangle r = new Rectangle(
							Math.Min(oldBounds.Left, newBounds.Left), Math.Min(oldBounds.Top, newBounds.Top),
							Math.Max(oldBounds.Width, newBounds.Width), Math.Max(oldBounds.Height, newBounds.Height)
							);
						r.Location = behSvc.MapAdornerWindowPoint(glyph.ComponentDesigner.Parent.Handle, r.Location);
						r.Inflate(ControlBodyGlyph.SelectionFrameSize.Width * 2, ControlBodyGlyph.SelectionFrameSize.Height * 2);
						behSvc.Invalidate(r);
					}
				}
			}
			AddDimensionHelper(glyph);
			return oldBounds != newBounds;
		}


		/// <summary>
		/// Child minimum rectangles are in the designer's local coordinates, so the bounds are
		/// shifted by the designer's Left and Top, compared, and shifted back. Example: with the
		/// designer at (100,50), new bounds (100,50,80,30) and a union bottom of 40, the local
		/// bottom 30 is below 40. Y becomes 0 and the height 40, giving (100,50,80,40) after the
		/// shift back.
		/// </summary>
		protected virtual Rectangle EnsureFitMinimalDesignersBounds(CompositeReportItemDesignerBase compositeDesigner, Rectangle newBounds)
		{
			if (compositeDesigner == null)
				return newBounds;

			Rectangle unionMinRect = Rectangle.Empty;
			Rectangle minRect;
			foreach (Object glyph in compositeDesigner.ContainerGlyphs)
			{
				minRect = ((ContainerGlyph)glyph).Container.GetMinimailBounds();
				if (!minRect.IsEmpty)
				{
					// Empty minimum rectangles are skipped, and the first non-empty one seeds the
					// union, so the empty starting rectangle is never merged in.
					unionMinRect = unionMinRect.IsEmpty ? minRect : Rectangle.Union(unionMinRect, minRect);
				}
			}
			if (unionMinRect.IsEmpty)
				return newBounds;

			Rectangle adjustedBounds = new Rectangle(newBounds.Location, newBounds.Size);
			adjustedBounds.Offset(-compositeDesigner.Left, -compositeDesigner.Top);
			if (adjustedBounds.Bottom < unionMinRect.Bottom)
			{
				adjustedBounds.Y = 0;
				adjustedBounds.Height = unionMinRect.Bottom;
			}
			if (adjustedBounds.Right < unionMinRect.Right)
			{
				adjustedBounds.X = 0;
				adjustedBounds.Width = unionMinRect.Right;
			}
			adjustedBounds.Offset(compositeDesigner.Left, compositeDesigner.Top);
			return adjustedBounds;
		}
	}
	#endregion
}
