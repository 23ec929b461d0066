/*
 * Draws and drives resize handles for a report item's fixed-size frame in FPL reports, so the user
 * can drag the frame's right, bottom or corner edge, and keeps the frame consistent when the
 * item's left or top edge shifts. The nested FixedSizeBehavior tracks a drag: each move writes a
 * preview into RenderingFixedSize, and on release the preview is either committed to the
 * designer's "FixedSize" shadow property or discarded. FixedSizeHandles works out the handle
 * rectangles from the preview or the stored size. The MainGlyph methods take the item's edge
 * shifts: MainGlyphResizing and MainGlyphUpdateBeforeResize set a preview, MainGlyphUpdate commits
 * and clears it, and MainGlyphReset drops it. Every public entry point returns early unless the
 * component belongs to an FPL report.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[System.CLSCompliant(false)]
	public sealed class FixedSizeGlyph : Glyph
	{
		/// <summary>
		/// Used to map the designer into adorner-window coordinates and to invalidate areas during
		/// a drag; it may be null, and ControlBounds falls back to the designer's own bounds.
		/// </summary>
		private readonly BehaviorService _behaviorService;
		/// <summary>
		/// Taken from the component's site in the constructor; it may be null, so every
		/// notification checks it first.
		/// </summary>
		private readonly IComponentChangeService _componentChangeService;
		private readonly ReportItemDesigner _designer;
		/// <summary>
		/// In Layout mode only the bottom handle exists and the frame width is forced to zero in
		/// the MainGlyph methods.
		/// </summary>
		private readonly FixedSizeGlyphBehavior _behavior;
		private readonly FixedSizeHandles _fixedSizeHandles;
		/// <summary>
		/// Lazily filled by FixedSizeProperty.
		/// </summary>
		private PropertyDescriptor _fixedSizeProperty;

		/// <summary>
		/// Size in pixels of each fixed-size handle; Bounds and the invalidation rectangle also use
		/// it as padding.
		/// </summary>
		private static readonly Size GrabHandleSize = new Size(8, 8);
		public static Size FixedSizeFrameSize
		{
			get
			{
				return GrabHandleSize;
			}
		}

		/// <summary>
		/// Layout behavior gets only the bottom grab handle; any other behavior gets right, bottom
		/// and bottom-right.
		/// </summary>
		public FixedSizeGlyph(BehaviorService behaviorService, ReportItemDesigner designer, FixedSizeGlyphBehavior behavior)
			: base(new FixedSizeBehavior())
		{
			_behaviorService = behaviorService;
			_designer = designer;
			_behavior = behavior;
			_fixedSizeHandles = new FixedSizeHandles(this,
				designer,
				behavior == FixedSizeGlyphBehavior.Layout ? FixedSizeHandles.GrabHandles.Bottom : FixedSizeHandles.GrabHandles.All,
				behaviorService.ConversionService);
			_componentChangeService = designer.Component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
		}

		#region FIXEDSIZEGLYPH RESIZING

		private bool IsFPL
		{
			get
			{
				return _designer != null
					&& _designer.Component.IsFplReport();
			}
		}

		/// <summary>
		/// Shows a live preview while the item's left/top edge moves: the frame keeps its
		/// right/bottom edge by shrinking by the shift. For example, a 3in x 2in frame with a 0.5in
		/// left shift previews as 2.5in x 2in. Nothing changes if both shifts are about zero.
		/// </summary>
		internal void MainGlyphResizing(Length componentLeftShift, Length componentTopShift)
		{
			if (!IsFPL)
				return;
			if (componentLeftShift.ApproxEquals(Length.Zero))
			{
				if (componentTopShift.ApproxEquals(Length.Zero))
					return;
			}
			DesignSize currentFixedSize = FixedSize;
			RenderingFixedSize = new DesignSize(
				(_behavior == FixedSizeGlyphBehavior.Layout)
					? Length.Zero
					: currentFixedSize.Width - componentLeftShift,
				currentFixedSize.Height - componentTopShift);
		}

		/// <summary>
		/// Commits a shrink of the frame before the item is resized. A dimension counts as
		/// shrinking only if it is positive and its shift is positive, since a zero dimension minus
		/// a shift is clamped back to zero and is then not less than before. A dimension that does
		/// not shrink keeps its current value. If nothing shrinks, only the preview is set, to the
		/// current size.
		/// </summary>
		internal void MainGlyphUpdateBeforeResize(Length componentLeftShift, Length componentTopShift)
		{
			if (!IsFPL)
				return;
			// Zero shifts here mean any dimension already covered by the item's current size is
			// treated as zero before the comparison.
			DesignSize currentFixedSize = UpdateFixedSize(FixedSize, Length.Zero, Length.Zero);
			DesignSize newFixedSize = new DesignSize(
				_behavior == FixedSizeGlyphBehavior.Layout || currentFixedSize.Width.ApproxLessOrEquals(Length.Zero)
					? Length.Zero
					: currentFixedSize.Width - componentLeftShift,
				currentFixedSize.Height.ApproxLessOrEquals(Length.Zero)
					? Length.Zero
					: currentFixedSize.Height - componentTopShift);
			// Both dimensions shrink: each is passed through UpdateFixedSize against the shifted
			// item size, then committed and previewed.
			if (newFixedSize.Width.ApproxLess(currentFixedSize.Width))
			{
				if (newFixedSize.Height.ApproxLess(currentFixedSize.Height))
				{
					newFixedSize = UpdateFixedSize(newFixedSize, componentLeftShift, componentTopShift);
					MainGlyphUpdateImpl(newFixedSize);
					RenderingFixedSize = newFixedSize;
					return;
				}
			}
			// Only the width shrinks; the height keeps its current value and is checked without a
			// top shift.
			if (newFixedSize.Width.ApproxLess(currentFixedSize.Width))
			{
				newFixedSize = UpdateFixedSize(
					new DesignSize(
						newFixedSize.Width,
						currentFixedSize.Height),
					componentLeftShift,
					Length.Zero);
				MainGlyphUpdateImpl(newFixedSize);
				RenderingFixedSize = newFixedSize;
				return;
			}
			if (newFixedSize.Height.ApproxLess(currentFixedSize.Height))
			{
				newFixedSize = UpdateFixedSize(
					new DesignSize(
						currentFixedSize.Width,
						newFixedSize.Height),
					Length.Zero,
					componentTopShift);
				MainGlyphUpdateImpl(newFixedSize);
				RenderingFixedSize = newFixedSize;
				return;
			}
			// No shrink: nothing is written to the property, but a preview is set so a following
			// MainGlyphUpdate has a value to read.
			RenderingFixedSize = currentFixedSize;
		}

		/// <summary>
		/// Finishes an edge move. It reads RenderingFixedSize.Value, so a preceding
		/// MainGlyphResizing or MainGlyphUpdateBeforeResize must have set it, or Nullable.Value
		/// throws. Negative shifts mean the item grew left or up, and positive frame dimensions
		/// grow by the same amount. For example, a 3in width with a -0.5in left shift becomes
		/// 3.5in.
		/// </summary>
		internal void MainGlyphUpdate(Length componentLeftShift, Length componentTopShift)
		{
			if (!IsFPL)
				return;
			DesignSize currentFixedSize = RenderingFixedSize.Value;
			// The preview is cleared before committing, so painting uses the stored property from
			// now on.
			RenderingFixedSize = null;
			DesignSize newFixedSize = new DesignSize(
				_behavior == FixedSizeGlyphBehavior.Layout || currentFixedSize.Width.ApproxLessOrEquals(Length.Zero)
					? Length.Zero
					: currentFixedSize.Width,
				currentFixedSize.Height.ApproxLessOrEquals(Length.Zero)
					? Length.Zero
					: currentFixedSize.Height);
			if (newFixedSize.Width.ApproxGreater(Length.Zero) && componentLeftShift.ApproxLess(Length.Zero))
				newFixedSize = new DesignSize(newFixedSize.Width - componentLeftShift, newFixedSize.Height);
			if (newFixedSize.Height.ApproxGreater(Length.Zero) && componentTopShift.ApproxLess(Length.Zero))
				newFixedSize = new DesignSize(newFixedSize.Width, newFixedSize.Height - componentTopShift);
			// Dimensions the item itself now covers collapse to zero before the value is stored.
			newFixedSize = UpdateFixedSize(
				newFixedSize, Length.Zero, Length.Zero);
			MainGlyphUpdateImpl(newFixedSize);
		}

		/// <summary>
		/// Writes the value through the shadow property descriptor and reports the old and new
		/// values to IComponentChangeService listeners. It does nothing when the designer has no
		/// "FixedSize" shadow property.
		/// </summary>
		private void MainGlyphUpdateImpl(DesignSize newFixedSize)
		{
			if (FixedSizeProperty == null)
				return;
			DesignSize oldFixedSize = FixedSize;
			FixedSizeProperty.SetValue(_designer, newFixedSize);
			if (_componentChangeService != null)
				_componentChangeService.OnComponentChanged(_designer.Component, FixedSizeProperty, oldFixedSize, newFixedSize);
		}

		/// <summary>
		/// Zeroes any dimension the shifted item size already reaches. For example, a 4in-wide item
		/// with a 1in left shift leaves 3in, so a 2.5in fixed width becomes zero, while a 3.5in
		/// width is kept. The zero comes from the designer's culture service rather than
		/// Length.Zero.
		/// </summary>
		private DesignSize UpdateFixedSize(DesignSize newFixedSize, Length componentLeftShift, Length componentTopShift)
		{
			if ((_designer.ComponentWidth - componentLeftShift).ApproxGreaterOrEquals(newFixedSize.Width))
				newFixedSize = new DesignSize(_designer.DesignerCultureService.ZeroLength, newFixedSize.Height);
			if ((_designer.ComponentHeight - componentTopShift).ApproxGreaterOrEquals(newFixedSize.Height))
				newFixedSize = new DesignSize(newFixedSize.Width, _designer.DesignerCultureService.ZeroLength);
			return newFixedSize;
		}

		internal void MainGlyphReset()
		{
			if (!IsFPL)
				return;
			RenderingFixedSize = null;
		}

		#endregion

		/// <summary>
		/// Sizing cursors are offered only while this item is selected and it is the single
		/// selection. Elsewhere null is returned, so the default cursor applies.
		/// </summary>
		public override Cursor GetHitTest(Point point)
		{
			if (!IsFPL)
				return null;
			Cursor cursor = null;
			if (_designer.IsComponentSelected)
			{
				if (_designer.SelectionService.SelectionCount == 1)
				{
					switch (_fixedSizeHandles.HitTest(point))
					{
						case FixedSizeHandles.HitResult.GrabHandleBottom:
							cursor = Cursors.SizeNS;
							break;
						case FixedSizeHandles.HitResult.GrabHandleRight:
							cursor = Cursors.SizeWE;
							break;
						case FixedSizeHandles.HitResult.GrabHandleBottomRight:
							cursor = Cursors.SizeNWSE;
							break;
					}
				}
			}
			return cursor;
		}

		/// <summary>
		/// Unlike GetHitTest, this does not check selection; it only maps the handle under the
		/// point to the hit-point kind used by the moving-point methods.
		/// </summary>
		internal override HitTestPoints GetHitTestPoints(Point point)
		{
			if (!IsFPL)
				return HitTestPoints.HitNull;
			switch (_fixedSizeHandles.HitTest(point))
			{
				case FixedSizeHandles.HitResult.GrabHandleRight:
					return HitTestPoints.HitRight;
				case FixedSizeHandles.HitResult.GrabHandleBottom:
					return HitTestPoints.HitBottom;
				case FixedSizeHandles.HitResult.GrabHandleBottomRight:
					return HitTestPoints.HitLowerRight;
			}
			return HitTestPoints.HitNull;
		}

		/// <summary>
		/// In FPL reports the glyph area grows to enclose both the item with its body grab handles
		/// and the fixed frame, plus room for this glyph's 8px handles. For example, a 100x50 item
		/// with body handles of size b and a 200x40 frame gets height 50+b+8 and, when b &lt; 100,
		/// width 208.
		/// </summary>
		public override Rectangle Bounds
		{
			get
			{
				Rectangle bounds = ControlBounds;
				if (!IsFPL)
					return bounds;
				Size fixedSize = GetFixedSize();
				Size bodyGrabHandleSize = ControlBodyGlyph.GrabHandleSize;
				if (fixedSize.Height > bounds.Height + bodyGrabHandleSize.Height)
					fixedSize.Height += GrabHandleSize.Height;
				else
					fixedSize.Height = bounds.Height + bodyGrabHandleSize.Height + GrabHandleSize.Height;
				if (fixedSize.Width > bounds.Width + bodyGrabHandleSize.Width)
					fixedSize.Width += GrabHandleSize.Width;
				else
					fixedSize.Width = bounds.Width + bodyGrabHandleSize.Width + GrabHandleSize.Width;
				return new Rectangle(bounds.Location, fixedSize);
			}
		}

		/// <summary>
		/// Empty when the designer is missing or not parented. Without a behavior service it uses
		/// the designer's own bounds instead of adorner-window coordinates.
		/// </summary>
		protected internal override Rectangle ControlBounds
		{
			get
			{
				if (_designer == null || _designer.Parent == null)
					return Rectangle.Empty;
				if (_behaviorService == null)
					return _designer.Bounds;
				return _behaviorService.ControlRectInAdornerWindow(_designer);
			}
		}

		/// <summary>
		/// A null lookup is not kept, because the ?? operator queries ShadowProperties again on the
		/// next access.
		/// </summary>
		private PropertyDescriptor FixedSizeProperty
		{
			get
			{
				return _fixedSizeProperty ?? (_fixedSizeProperty = _designer.ShadowProperties["FixedSize"]);
			}
		}

		/// <summary>
		/// The stored value, or DesignSize.Empty when the property is missing or holds null.
		/// </summary>
		internal DesignSize FixedSize
		{
			get
			{
				if (FixedSizeProperty != null)
				{
					object value = FixedSizeProperty.GetValue(_designer);
					if (value != null)
						return (DesignSize)value;
				}
				return DesignSize.Empty;
			}
		}
		
		/// <summary>
		/// Transient preview size set during drags and edge moves. While it is non-null it takes
		/// precedence over FixedSize for bounds and handle placement.
		/// </summary>
		private DesignSize? RenderingFixedSize { get; set; }

		public void RenderFixedSizeFrame(Graphics graphics)
		{
			if (!IsFPL || !(Component as ReportItem).IsFixedSizeApplicable())
				return;
			graphics.RenderFixedSizeFrame(ControlBounds, GetFixedSizeBounds(), ReportComponentDesigner.ComponentBorders.DefaultColor);
		}

		/// <summary>
		/// Falls back to the plain control bounds when the report is not FPL or the item does not
		/// allow a fixed size. Otherwise the preview, or the stored size, is converted into display
		/// bounds anchored to the control.
		/// </summary>
		public Rectangle GetFixedSizeBounds()
		{
			if (!IsFPL || !(Component as ReportItem).IsFixedSizeApplicable())
				return ControlBounds;
			return (RenderingFixedSize ?? FixedSize)
				.GetFixedSizeBounds(ControlBounds, _designer.ConversionService);
		}

		private Size GetFixedSize()
		{
			return GetFixedSizeBounds().Size;
		}

		/// <summary>
		/// Frame in twips for the moving-point methods. Its origin is the item's left/top plus the
		/// report offset. Its size is the one captured at mouse down, or the stored size when no
		/// drag is active, so it does not use the preview.
		/// </summary>
		private RectangleF GetFixedSizeBoundsAsTwips()
		{
			if (_designer == null)
				return new RectangleF();
			SizeF reportOffset = _designer.GetReportOffset();
			DesignSize fixedSize = Behavior.FixedSize ?? FixedSize;
			return new RectangleF(
				_designer.ComponentLeft.ToTwips() + reportOffset.Width,
				_designer.ComponentTop.ToTwips() + reportOffset.Height,
				fixedSize.Width.ToTwips(),
				fixedSize.Height.ToTwips());
		}

		#region Overrides of Glyph

		/// <summary>
		/// Only the handles are drawn here; the frame outline is drawn by RenderFixedSizeFrame.
		/// </summary>
		public override void Paint(PaintEventArgs pe)
		{
			if (!IsFPL)
				return;
			_fixedSizeHandles.Draw(pe.Graphics);
		}

		public override Control ComponentDesigner
		{
			get
			{
				return _designer;
			}
		}

		public override IComponent Component
		{
			get
			{
				if (_designer == null)
					return null;
				return _designer.Component;
			}
		}

		private BehaviorService BehaviorService
		{
			get
			{
				return _behaviorService;
			}
		}

		private FixedSizeBehavior Behavior
		{
			get
			{
				return base.Behavior as FixedSizeBehavior;
			}
		}

		private IComponentChangeService ComponentChangeService
		{
			get
			{
				return _componentChangeService;
			}
		}

		/// <summary>
		/// Moving and fixed points are both computed from the twips frame, not from the control
		/// bounds.
		/// </summary>
		internal override System.Collections.Generic.IEnumerable<GlyphPoint> GetMovingPoints(HitTestPoints hitTestPoints)
		{
			return GetMovingPoints(hitTestPoints, GetFixedSizeBoundsAsTwips());
		}

		internal override System.Collections.Generic.IEnumerable<GlyphPoint> GetFixedPoints()
		{
			return GetFixedPoints(GetFixedSizeBoundsAsTwips());
		}

		/// <summary>
		/// Returns the dragged corner or edge point in twips: the frame's right edge, bottom edge
		/// or bottom-right corner. For example, a frame at (1440,720) sized 2880x1440 gives
		/// (4320,2160) for HitLowerRight. Any other hit kind throws InvalidEnumArgumentException.
		/// </summary>
		internal override PointF GetMovingPoint(HitTestPoints hitTestPoints)
		{
			var fixedSizeBounds = GetFixedSizeBoundsAsTwips();
			var movingPoint = fixedSizeBounds.Location;
			switch (hitTestPoints)
			{
				case HitTestPoints.HitRight:
					movingPoint.X += fixedSizeBounds.Width;
					break;
				case HitTestPoints.HitBottom:
					movingPoint.Y += fixedSizeBounds.Height;
					break;
				case HitTestPoints.HitLowerRight:
					movingPoint.Y += fixedSizeBounds.Height;
					movingPoint.X += fixedSizeBounds.Width;
					break;
				default:
					throw new InvalidEnumArgumentException("hitTestPoints");
			}
			return movingPoint;
		}
		#endregion

		#region nested classes

		/// <summary>
		/// Mouse behavior shared by the handles. Its fields live only between mouse down and mouse
		/// up or lost capture, and are reset at the end of each drag.
		/// </summary>
		private class FixedSizeBehavior : DefaultControlBehavior
		{
			/// <summary>
			/// Stored frame size captured at mouse down on a handle; null outside a drag.
			/// </summary>
			internal DesignSize? FixedSize;
			/// <summary>
			/// Frame size in display pixels at mouse down; each move adds the constrained delta to
			/// it.
			/// </summary>
			private Size _fixedSize;
			private HitTestPoints _hitTestPoints;

			#region Overrides of DefaultControlBehavior

			/// <summary>
			/// Returns true for any FPL FixedSizeGlyph, even when no handle was hit, so the event
			/// is handled here. Only a left press on a handle captures the start size and adds the
			/// dimension helper.
			/// </summary>
			public override bool OnMouseDown(Glyph glyph, MouseButtons button, Point mouseLocation)
			{
				FixedSizeGlyph fixedSizeGlyph = glyph as FixedSizeGlyph;
				if (fixedSizeGlyph == null || fixedSizeGlyph.ComponentDesigner == null)
					return false;
				if (!fixedSizeGlyph.IsFPL)
					return false;
				_hitTestPoints = fixedSizeGlyph.GetHitTestPoints(mouseLocation);
				if (button == MouseButtons.Left && _hitTestPoints != HitTestPoints.HitNull)
				{
					AddDimensionHelperForFixedSize(fixedSizeGlyph);
					FixedSize = fixedSizeGlyph.FixedSize;
					_fixedSize = fixedSizeGlyph.GetFixedSize();
				}
				return true;
			}

			/// <summary>
			/// A left release commits the preview and any other button discards it. Both paths run
			/// only while size tracking is active, and the drag state is reset either way.
			/// </summary>
			public override bool OnMouseUp(Glyph glyph, MouseButtons button)
			{
				FixedSizeGlyph fixedSizeGlyph = glyph as FixedSizeGlyph;
				if (fixedSizeGlyph == null || fixedSizeGlyph.ComponentDesigner == null)
					return false;
				if (!fixedSizeGlyph.IsFPL)
					return false;
				if (TrackingInfo.TrackSize)
				{
					ClearDraggedGlyphs(fixedSizeGlyph);
					if (button == MouseButtons.Left)
						ResizeComponentFixedSize(fixedSizeGlyph);
					else
						RevertComponentDesignerFixedSize(fixedSizeGlyph);
				}
				FixedSize = null;
				TrackingInfo = new MouseTrackingInfo();
				return false;
			}

			/// <summary>
			/// Runs only when the pointer actually moved during a size drag. Old shadows are
			/// cleared before the new preview bounds are drawn, and the return value reports
			/// whether the size changed.
			/// </summary>
			public override bool OnMouseMove(Glyph glyph, MouseButtons button, Point mouseLocation)
			{
				FixedSizeGlyph fixedSizeGlyph = glyph as FixedSizeGlyph;
				if (fixedSizeGlyph == null || fixedSizeGlyph.ComponentDesigner == null)
					return false;
				if (!fixedSizeGlyph.IsFPL)
					return false;

				if (TrackingInfo.TrackSize && TrackingInfo.LastLocation != mouseLocation)
				{
					ClearShadows(fixedSizeGlyph.Component, false);
					bool resizeComponentDesignerFixedSize = ResizeComponentDesignerFixedSize(fixedSizeGlyph);
					TrackingInfo.LastLocation = mouseLocation;
					fixedSizeGlyph.DrawShadow(fixedSizeGlyph.GetFixedSizeBounds());
					return resizeComponentDesignerFixedSize;
				}
				return false;
			}

			/// <summary>
			/// Starts size tracking. A non-FPL FixedSizeGlyph is skipped, but a glyph of another
			/// type still starts tracking.
			/// </summary>
			internal override void OnMouseSizeCapture(Glyph glyph, SizeMoveEventArgs captureEvent)
			{
				FixedSizeGlyph fixedSizeGlyph = glyph as FixedSizeGlyph;
				if (fixedSizeGlyph != null)
				{
					if (!fixedSizeGlyph.IsFPL)
						return;
				}
				TrackingInfo = new MouseTrackingInfo(glyph, captureEvent);
			}

			/// <summary>
			/// Losing capture mid-drag discards the preview instead of committing it.
			/// </summary>
			public override void OnLoseCapture(Glyph glyph, EventArgs e)
			{
				FixedSizeGlyph fixedSizeGlyph = glyph as FixedSizeGlyph;
				if (fixedSizeGlyph != null)
				{
					if (!fixedSizeGlyph.IsFPL)
						return;
				}
				if (TrackingInfo.TrackSize)
					RevertComponentDesignerFixedSize(glyph as FixedSizeGlyph);
				FixedSize = null;
				TrackingInfo = new MouseTrackingInfo();
			}

			public override void OnDragEnter(Glyph g, DragEventArgs e)
			{
			}

			/// <summary>
			/// Marking the effect as None refuses drops over the fixed-size handles; the other drag
			/// callbacks are empty.
			/// </summary>
			public override void OnDragOver(Glyph glyph, DragEventArgs e)
			{
				if (e != null)
					e.Effect = DragDropEffects.None;
			}

			public override void OnDragLeave(Glyph glyph, EventArgs e)
			{
			}

			public override void OnDragDrop(Glyph glyph, DragEventArgs e)
			{
			}

			public override void OnGiveFeedback(Glyph glyph, GiveFeedbackEventArgs e)
			{
			}

			public override bool OnFieldSelected(Glyph glyph, IDataObject data)
			{
				return true;
			}

			#endregion

			/// <summary>
			/// Builds the preview from the constrained drag delta. For example, a 200x100 pixel
			/// start size with a delta of (15,-10) gives 215x90, which is converted to design
			/// twips, expressed in the default length unit and clamped by the designer's min/max
			/// size. The repaint area joins the clip bounds with the previous preview, or stored
			/// size, and adds two handle sizes (16px) so the old handles are erased.
			/// </summary>
			private bool ResizeComponentDesignerFixedSize(FixedSizeGlyph glyph)
			{
				if (glyph == null || glyph.Component == null || glyph.Component.Site == null)
					return false;
				if (!glyph.IsFPL)
					return false;
				if (!TrackingInfo.TrackSize)
					return false;

				ClearDecorationLayer(glyph.Component);

				ReportItemDesigner designer = glyph.ComponentDesigner as ReportItemDesigner;
				if (designer == null)
					return false;

				var conversionService = glyph.Component.Site.GetService<ConversionService>("Unable to retrieve ConversionService");
				var sizeMoveLayer = glyph.Component.Site.GetService<IMoveResizeCapture>("Unable to retrieve SizeMoveLayer");
				Size delta = conversionService.ToDisplaySize(sizeMoveLayer.ConstrainedDelta);
				Size fixedSize = _fixedSize + delta;
				if (_fixedSize != fixedSize)
				{
					// Read before the preview is replaced, so the invalidated area covers the
					// frame as it was last drawn.
					DesignSize newFixedSize =
						(glyph.RenderingFixedSize ?? glyph.FixedSize);
					SizeF designTwipsSize = conversionService.ToDesignTwips(fixedSize);
					DesignSize newControlFixedSize = new DesignSize(Length.FromTwips(designTwipsSize.Width, conversionService.DefaultLengthUnit), Length.FromTwips(designTwipsSize.Height, conversionService.DefaultLengthUnit));
					glyph.RenderingFixedSize = designer.RestrictToMinMaxSize(newControlFixedSize);
					Rectangle controlBounds = glyph.ClipBounds;
					controlBounds = Rectangle.Union(controlBounds, new Rectangle(controlBounds.Location, conversionService.ToDisplaySize(newFixedSize.Width, newFixedSize.Height)));
					controlBounds = new Rectangle(controlBounds.Location, controlBounds.Size + GrabHandleSize + GrabHandleSize);

					glyph.BehaviorService.Invalidate(controlBounds);
				}
				// The dimension helper is refreshed on every tracked move, even when the size did
				// not change.
				AddDimensionHelperForFixedSize(glyph);

				return _fixedSize != fixedSize;
			}

			/// <summary>
			/// Clears the preview and repaints the whole adorner, but only if a preview exists.
			/// </summary>
			private void RevertComponentDesignerFixedSize(FixedSizeGlyph fixedSizeGlyph)
			{
				if (fixedSizeGlyph == null || fixedSizeGlyph.Component == null || fixedSizeGlyph.Component.Site == null)
					return;
				if (!fixedSizeGlyph.IsFPL)
					return;

				if (fixedSizeGlyph.ComponentDesigner is ReportItemDesigner)
				{
					if (fixedSizeGlyph.RenderingFixedSize != null)
					{
						fixedSizeGlyph.RenderingFixedSize = null;
						fixedSizeGlyph.BehaviorService.Invalidate();
					}
				}
			}

			/// <summary>
			/// Commits the preview by rounding each dimension through display units back to a
			/// design length in that dimension's original unit. It writes only when a preview
			/// exists, a size was captured at mouse down and the property is present. The captured
			/// size is reported as the old value, and the preview is cleared in every case.
			/// </summary>
			private void ResizeComponentFixedSize(FixedSizeGlyph fixedSizeGlyph)
			{
				if (fixedSizeGlyph == null || fixedSizeGlyph.Component == null || fixedSizeGlyph.Component.Site == null)
					return;
				if (!fixedSizeGlyph.IsFPL)
					return;

				ReportItemDesigner designer = fixedSizeGlyph.ComponentDesigner as ReportItemDesigner;
				if (designer != null)
				{
					if (fixedSizeGlyph.RenderingFixedSize.HasValue && FixedSize != null && fixedSizeGlyph.FixedSizeProperty != null)
					{
						var fixedSizeInDisplayUnits = fixedSizeGlyph.RenderingFixedSize.Value;
						var conversionService = fixedSizeGlyph.Component.Site.GetService<ConversionService>("Unable to retrieve ConversionService");
						Length fixedWidth = conversionService.XToRoundedDesignLength(conversionService.ToDisplayWidth(fixedSizeInDisplayUnits.Width), fixedSizeInDisplayUnits.Width.OriginalUnit);
						Length fixedHeight = conversionService.YToRoundedDesignLength(conversionService.ToDisplayHeight(fixedSizeInDisplayUnits.Height), fixedSizeInDisplayUnits.Height.OriginalUnit);
						DesignSize newFixedSize = new DesignSize(fixedWidth, fixedHeight);
						var oldFixedSize = FixedSize;
						fixedSizeGlyph.FixedSizeProperty.SetValue(designer, newFixedSize);
						if (fixedSizeGlyph.ComponentChangeService != null)
							fixedSizeGlyph.ComponentChangeService.OnComponentChanged(designer.Component, fixedSizeGlyph.FixedSizeProperty, oldFixedSize, newFixedSize);
					}
				}
				fixedSizeGlyph.RenderingFixedSize = null;
			}

			/// <summary>
			/// Adds a dimension helper for the current frame bounds and the handle recorded at
			/// mouse down; the controller is created first if needed.
			/// </summary>
			private void AddDimensionHelperForFixedSize(FixedSizeGlyph fixedSizeGlyph)
			{
				if (fixedSizeGlyph == null || fixedSizeGlyph.Component == null || fixedSizeGlyph.Component.Site == null)
					return;

				EnsureDimensionLinesController(fixedSizeGlyph);

				ReportItem item = fixedSizeGlyph.Component as ReportItem;
				ReportItemDesigner designer = fixedSizeGlyph.ComponentDesigner as ReportItemDesigner;
				if (item != null && designer != null)
					DimensionLinesController.AddDimensionHelper(
						item,
						fixedSizeGlyph.GetFixedSizeBounds(),
						Point.Empty,
						_hitTestPoints,
						false);
			}
		}
	
		/// <summary>
		/// Computes, draws and hit-tests the frame's grab handles in display pixels; which handles
		/// exist is fixed at construction.
		/// </summary>
		private class FixedSizeHandles
		{
			public FixedSizeHandles(FixedSizeGlyph fixedSizeGlyph, ReportItemDesigner designer, GrabHandles grabHandles, ConversionService conversionService)
			{
				_fixedSizeGlyph = fixedSizeGlyph;
				_designer = designer;
				_grabHandles = grabHandles;
				_conversionService = conversionService;
			}

			/// <summary>
			/// Handles are hidden when the control cannot be moved or the item does not allow a
			/// fixed size. They are drawn in the order right, bottom-right, bottom.
			/// </summary>
			public void Draw(Graphics graphics)
			{
				if (!_fixedSizeGlyph.IsFPL)
					return;
				if (ControlIsBound || !GrapeCity.ActiveReports.Design.Win.Internal.ReportHelper.IsFixedSizeApplicable(_designer.ReportItem))
					return;
				CalculateGeometry();
				if (_grabRight != null)
					DrawGrabHandle(graphics, _grabRight.Value);
				if (_grabBottomRight != null)
					DrawGrabHandle(graphics, _grabBottomRight.Value);
				if (_grabBottom != null)
					DrawGrabHandle(graphics, _grabBottom.Value);
			}

			private static void DrawGrabHandle(Graphics graphics, Rectangle rectangle)
			{
				// This is necessary as GDI+ does not draw to the far right and bottom edge of the rectangle.
				--rectangle.Width;
				--rectangle.Height;

				graphics.FillEllipse(Brushes.Gray, rectangle);
				graphics.DrawEllipse(Pens.Black, rectangle);
			}

			/// <summary>
			/// Places each handle just outside the frame, centered on its edge. For example, with
			/// clip bounds at (10,20) and a 100x60 frame, the padded bounds are 108x68. The right
			/// handle sits at (118,46), the bottom handle at (56,88) and the corner handle at
			/// (118,88). Handles not in the flag mask stay null because they are never assigned.
			/// </summary>
			private void CalculateGeometry()
			{
				if (ControlIsBound)
					return;
				Size fixedSize = _fixedSizeGlyph.GetFixedSize();
				// A pending preview overrides the stored size, so the handles follow the drag.
				if (_fixedSizeGlyph.RenderingFixedSize.HasValue)
				{
					DesignSize renderingFixedSize = _fixedSizeGlyph.RenderingFixedSize.Value;
					fixedSize = new Size(_conversionService.ToDisplayWidth(renderingFixedSize.Width), _conversionService.ToDisplayHeight(renderingFixedSize.Height));
				}
				Rectangle bounds = _fixedSizeGlyph.ClipBounds;
				bounds.Size = fixedSize + GrabHandleSize;
				if ((_grabHandles & GrabHandles.Right) == GrabHandles.Right)
					_grabRight = new Rectangle(bounds.Right, bounds.Top + (fixedSize.Height - GrabHandleSize.Height) / 2, GrabHandleSize.Width, GrabHandleSize.Height);
				if ((_grabHandles & GrabHandles.Bottom) == GrabHandles.Bottom)
					_grabBottom = new Rectangle(bounds.Left + (fixedSize.Width - GrabHandleSize.Width) / 2, bounds.Bottom, GrabHandleSize.Width, GrabHandleSize.Height);
				if ((_grabHandles & GrabHandles.BottomRight) == GrabHandles.BottomRight)
					_grabBottomRight = new Rectangle(bounds.Right, bounds.Bottom, GrabHandleSize.Width, GrabHandleSize.Height);
			}

			[Flags]
			public enum GrabHandles
			{
				Right = 1,
				Bottom = 2,
				BottomRight = 4,
				All = Right | Bottom | BottomRight
			}

			public enum HitResult
			{
				Nothing,
				GrabHandleRight,
				GrabHandleBottom,
				GrabHandleBottomRight
			}

			private readonly FixedSizeGlyph _fixedSizeGlyph;
			private readonly ReportItemDesigner _designer;
			private readonly GrabHandles _grabHandles;
			private readonly ConversionService _conversionService;
			private Rectangle? _grabRight;
			private Rectangle? _grabBottom;
			private Rectangle? _grabBottomRight;


			/// <summary>
			/// True when there is no control glyph or no behavior, or when the behavior refuses to
			/// move the glyph; the handles are then neither drawn nor hit.
			/// </summary>
			private bool ControlIsBound
			{
				get
				{
					Glyph controlGlyph = _designer.ControlGlyph;
					if (controlGlyph != null)
					{
						if (controlGlyph.Behavior != null)
							return !controlGlyph.Behavior.CanMoveGlyph(controlGlyph);
					}
					return true;
				}
			}

			/// <summary>
			/// Geometry is recomputed on each call so hits follow the current preview. Handles are
			/// checked in the order right, bottom, bottom-right, and the first one containing the
			/// point wins.
			/// </summary>
			public HitResult HitTest(Point point)
			{
				if (!_fixedSizeGlyph.IsFPL)
					return HitResult.Nothing;
				if (ControlIsBound)
					return HitResult.Nothing;
				CalculateGeometry();
				if (_grabRight != null)
				{
					if (_grabRight.Value.Contains(point))
						return HitResult.GrabHandleRight;
				}
				if (_grabBottom != null)
				{
					if (_grabBottom.Value.Contains(point))
						return HitResult.GrabHandleBottom;
				}
				if (_grabBottomRight != null)
				{
					if (_grabBottomRight.Value.Contains(point))
						return HitResult.GrabHandleBottomRight;
				}
				return HitResult.Nothing;
			}
		}
		#endregion
	}
}
