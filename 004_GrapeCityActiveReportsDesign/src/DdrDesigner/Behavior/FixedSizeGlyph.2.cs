/*
 * Draws, hit-tests and drags extra grab handles that resize a report item's FixedSize value on the
 * design surface, and does so only when the item belongs to an FPL report. FixedSizeHandles works
 * out the handle rectangles from the glyph's clip bounds and the fixed size, then draws or
 * hit-tests them. FixedSizeBehavior turns mouse down, move and up into a preview size held in
 * RenderingFixedSize. On a left-button release it writes the preview to the designer's FixedSize
 * shadow property; on another button or on lost capture it discards it. The glyph also adjusts the
 * fixed size when the main item glyph is resized, through the MainGlyph methods. While
 * RenderingFixedSize is set, it overrides the stored FixedSize for drawing and bounds.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using DesignModel = GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using DdrDesigners = GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	/// <summary>
	/// Glyph representing a component with a fixed size.
	/// </summary>
	public sealed partial class FixedSizeGlyph : Glyph
	{
		private partial class FixedSizeHandles
		{
			/// <summary>
			/// Keeps the owning glyph, designer, handle flags and conversion service; the flags fix
			/// which of the three handles this instance can ever produce.
			/// </summary>
			public FixedSizeHandles(
				FixedSizeGlyph control,
				DdrDesigners.ReportItemDesigner designer,
				GrabHandles grabHandles,
				DdrDesigner.Tools.ConversionService conversionService)
			{
				_fixedSizeGlyph = control;
				_designer = designer;
				_grabHandles = grabHandles;
				_conversionService = conversionService;
			}

			public void Draw(Graphics graphics)
			{
				// Handles appear only for FPL reports and only when the item allows a fixed size.
				if (!_fixedSizeGlyph.IsFPL)
				{
					return;
				}

				// ControlIsBound is also true when the main glyph or its behavior is missing, so
				// handles are hidden then too.
				if (ControlIsBound || !DesignerUtilities.IsFixedSizeApplicable(_designer.ReportItem))
				{
					return;
				}

				// Geometry is recomputed on every paint because the preview size can change
				// between paints during a drag.
				CalculateGeometry();

				if (_grabRight.HasValue)
				{
					DrawGrabHandle(graphics, _grabRight.Value);
				}

				if (_grabBottomRight.HasValue)
				{
					DrawGrabHandle(graphics, _grabBottomRight.Value);
				}

				if (_grabBottom.HasValue)
				{
					DrawGrabHandle(graphics, _grabBottom.Value);
				}
			}

			/// <summary>
			/// Shrinking by one pixel keeps the ellipse outline inside the handle rectangle, since
			/// DrawEllipse paints one pixel past the given width and height.
			/// </summary>
			private static void DrawGrabHandle(Graphics graphics, Rectangle r)
			{
				--r.Width;
				--r.Height;

				graphics.FillEllipse(Brushes.Gray, r);
				graphics.DrawEllipse(Pens.Black, r);
			}

			private void CalculateGeometry()
			{
				if (ControlIsBound)
				{
					return;
				}

				// Starts from the displayed fixed-size bounds, then prefers the preview size
				// converted directly to display units when a preview exists.
				Size componentBodySize = _fixedSizeGlyph.GetFixedSize();

				if (_fixedSizeGlyph.RenderingFixedSize is DdrDesigner.Tools.DesignSize fixedSize)
				{
					componentBodySize = new Size(
						_conversionService.ToDisplayWidth(fixedSize.Width),
						_conversionService.ToDisplayHeight(fixedSize.Height));
				}

				Rectangle glyphBounds = _fixedSizeGlyph.ClipBounds;

				// The body size plus one handle gives the frame the handles hang from; e.g. clip
				// bounds at (10,20) with a 100x40 body give glyph bounds 108x48, so Right = 118
				// and Bottom = 68.
				glyphBounds.Size = componentBodySize + GrabHandleSize;

				if ((_grabHandles & GrabHandles.Right) == GrabHandles.Right)
				{
					// Right handle sits past the frame's right edge, vertically centred on the
					// body: with the example above it is at (118, 20 + (40-8)/2 = 36).
					_grabRight = new Rectangle(
						glyphBounds.Right,
						glyphBounds.Top + (componentBodySize.Height - GrabHandleSize.Height) / 2,
						GrabHandleSize.Width,
						GrabHandleSize.Height);
				}

				if ((_grabHandles & GrabHandles.Bottom) == GrabHandles.Bottom)
				{
					// Bottom handle is horizontally centred on the body below the frame: x = 10 +
					// (100-8)/2 = 56, y = 68.
					_grabBottom = new Rectangle(
						glyphBounds.Left + (componentBodySize.Width - GrabHandleSize.Width) / 2,
						glyphBounds.Bottom,
						GrabHandleSize.Width,
						GrabHandleSize.Height);
				}

				if ((_grabHandles & GrabHandles.BottomRight) == GrabHandles.BottomRight)
				{
					// Corner handle sits at the frame's bottom-right corner, (118, 68) in the
					// example.
					_grabBottomRight = new Rectangle(
						glyphBounds.Right,
						glyphBounds.Bottom,
						GrabHandleSize.Width,
						GrabHandleSize.Height);
				}
			}

			/// <summary>
			/// Handles are tested in the order right, bottom, bottom-right, so where rectangles
			/// overlap the first match wins.
			/// </summary>
			public HitResult HitTest(Point p)
			{
				if (!_fixedSizeGlyph.IsFPL)
				{
					return HitResult.Nothing;
				}

				if (ControlIsBound || !DesignerUtilities.IsFixedSizeApplicable(_designer.ReportItem))
				{
					return HitResult.Nothing;
				}

				CalculateGeometry();

				if (_grabRight.HasValue)
				{
					if (_grabRight.Value.Contains(p))
					{
						return HitResult.GrabHandleRight;
					}
				}

				if (_grabBottom.HasValue)
				{
					if (_grabBottom.Value.Contains(p))
					{
						return HitResult.GrabHandleBottom;
					}
				}

				if (_grabBottomRight.HasValue)
				{
					if (_grabBottomRight.Value.Contains(p))
					{
						return HitResult.GrabHandleBottomRight;
					}
				}

				return HitResult.Nothing;
			}

			/// <summary>
			/// True when the item cannot be moved: no main glyph, no behavior, or the behavior
			/// refuses a move of the glyph.
			/// </summary>
			private bool ControlIsBound
			{
				get
				{
					Glyph glyph = _designer.ControlGlyph;
					if (glyph != null)
					{
						if (glyph.Behavior != null)
						{
							return !glyph.Behavior.CanMoveGlyph(glyph);
						}
					}

					return true;
				}
			}
		}	// FixedSizeHandles

		private partial class FixedSizeBehavior : DefaultControlBehavior
		{
			/// <summary>
			/// Claims the mouse-down for every FPL glyph, but only a left click on a handle starts
			/// a resize by snapshotting the stored size and the pixel size as the drag baseline.
			/// </summary>
			public override bool OnMouseDown(Glyph glyph, MouseButtons button, Point mouseLoc)
			{
				if (!(glyph is FixedSizeGlyph fixedSizeGlyph) || fixedSizeGlyph.ComponentDesigner == null)
				{
					return false;
				}

				if (!fixedSizeGlyph.IsFPL)
				{
					return false;
				}

				_hitTestPoints = fixedSizeGlyph.GetHitTestPoints(mouseLoc);

				if ((button == MouseButtons.Left) && (_hitTestPoints != HitTestPoints.HitNull))
				{
					// The hit point kind is stored before this call because the dimension helper
					// is built from it.
					AddDimensionHelperForFixedSize(fixedSizeGlyph);
					// This snapshot is the old value later reported to the change service and the
					// source GetFixedSizeBoundsAsTwips uses during the drag.
					FixedSize = fixedSizeGlyph.FixedSize;

					_fixedSize = fixedSizeGlyph.GetFixedSize();
				}

				return true;
			}

			/// <summary>
			/// Commits on a left-button release and reverts on any other button; tracking state is
			/// reset in both cases and the event is never claimed.
			/// </summary>
			public override bool OnMouseUp(Glyph glyph, MouseButtons button)
			{
				FixedSizeGlyph fixedSizeGlyph = glyph as FixedSizeGlyph;
				if (fixedSizeGlyph == null || fixedSizeGlyph.ComponentDesigner == null)
				{
					return false;
				}

				if (!fixedSizeGlyph.IsFPL)
				{
					return false;
				}

				// Without active size tracking there is nothing to commit or revert, only state to
				// clear.
				if (TrackingInfo.TrackSize)
				{
					ClearDraggedGlyphs(fixedSizeGlyph);

					if (button == MouseButtons.Left)
					{
						ResizeComponentFixedSize(fixedSizeGlyph);
					}
					else
					{
						RevertComponentDesignerFixedSize(fixedSizeGlyph);
					}
				}

				FixedSize = default;
				TrackingInfo = new MouseTrackingInfo();

				return false;
			}

			/// <summary>
			/// Updates the preview only while size tracking is active and the mouse has actually
			/// moved, which avoids repeated work for duplicate move events at the same point.
			/// </summary>
			public override bool OnMouseMove(Glyph glyph, MouseButtons button, Point mouseLoc)
			{
				FixedSizeGlyph fixedSizeGlyph = glyph as FixedSizeGlyph;
				if (fixedSizeGlyph == null || fixedSizeGlyph.ComponentDesigner == null)
				{
					return false;
				}

				if (!fixedSizeGlyph.IsFPL)
				{
					return false;
				}

				if (TrackingInfo.TrackSize)
				{
					if (TrackingInfo.LastLocation != mouseLoc)
					{
						ClearShadows(fixedSizeGlyph.Component, false);
						// The result reports whether the size differs from the drag-start
						// baseline, not from the previous move.
						bool changed = ResizeComponentDesignerFixedSize(fixedSizeGlyph);
						TrackingInfo.LastLocation = mouseLoc;
						// The shadow is drawn after the preview is updated, so it shows the new
						// fixed-size bounds.
						fixedSizeGlyph.DrawShadow(fixedSizeGlyph.GetFixedSizeBounds());

						return changed;
					}

				}
				return false;
			}

			/// <summary>
			/// Starts size tracking in the given direction; a glyph that is not a FixedSizeGlyph
			/// still starts tracking, and only non-FPL fixed-size glyphs are ignored.
			/// </summary>
			internal override void OnMouseSizeCapture(Glyph glyph, MouseSizeCapture sizingDirection)
			{
				FixedSizeGlyph fixedSizeGlyph = glyph as FixedSizeGlyph;
				if (fixedSizeGlyph != null)
				{
					if (!fixedSizeGlyph.IsFPL)
					{
						return;
					}
				}

				TrackingInfo = new MouseTrackingInfo(glyph, sizingDirection);
			}

			/// <summary>
			/// Losing capture mid-drag discards the preview just like a non-left release.
			/// </summary>
			public override void OnLoseCapture(Glyph glyph, EventArgs e)
			{
				FixedSizeGlyph fixedSizeGlyph = glyph as FixedSizeGlyph;
				if (fixedSizeGlyph != null)
				{
					if (!fixedSizeGlyph.IsFPL)
					{
						return;
					}
				}

				if (TrackingInfo.TrackSize)
				{
					RevertComponentDesignerFixedSize(glyph as FixedSizeGlyph);
				}

				FixedSize = default;
				TrackingInfo = new MouseTrackingInfo();
			}

			public override void OnDragEnter(Glyph glyph, DragEventArgs e)
			{
			}

			/// <summary>
			/// Refuses any drop onto the handles.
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

			/// <summary>
			/// Reports the field selection as handled without acting on it.
			/// </summary>
			public override bool OnFieldSelected(Glyph glyph, IDataObject data)
			{
				return true;
			}

			/// <summary>
			/// Builds the preview size from the mouse delta. The constrained pixel delta is added
			/// to the baseline, e.g. a 100x40 baseline plus a 12x0 delta gives 112x40. That size is
			/// converted to twips and then to lengths in the default unit, then clamped by the
			/// designer's min/max rules.
			/// </summary>
			private bool ResizeComponentDesignerFixedSize(FixedSizeGlyph fixedSizeGlyph)
			{
				if (fixedSizeGlyph == null || fixedSizeGlyph.Component == null || fixedSizeGlyph.Component.Site == null)
				{
					return false;
				}

				if (!fixedSizeGlyph.IsFPL)
				{
					return false;
				}

				if (!TrackingInfo.TrackSize)
				{
					return false;
				}

				ClearDecorationLayer(fixedSizeGlyph.Component);

				DdrDesigners.ReportItemDesigner componentDesigner = fixedSizeGlyph.ComponentDesigner as DdrDesigners.ReportItemDesigner;
				if (componentDesigner == null)
				{
					return false;
				}

				var conversionService = DesignerUtilities.GetService<DdrDesigner.Tools.ConversionService>(fixedSizeGlyph.Component.Site, "Unable to retrieve ConversionService");
				var moveLayer = DesignerUtilities.GetService<SurfaceConstraintsService>(fixedSizeGlyph.Component.Site, "Unable to retrieve SizeMoveLayer");
				Size sizeChange = conversionService.ToDisplaySize(moveLayer.ConstrainedDelta);
				Size newFixedSize = _fixedSize + sizeChange;
				if (_fixedSize != newFixedSize)
				{
					// The old preview, or the stored size, is taken before it is overwritten so
					// the repaint also covers the area a shrinking frame leaves behind.
					DesignModel.DesignSize fixedSizeChanged = fixedSizeGlyph.RenderingFixedSize ?? fixedSizeGlyph.FixedSize;
					SizeF newFixedSizeInTwips = conversionService.ToDesignTwips(newFixedSize);
					DesignModel.DesignSize fixedSize = new DesignModel.DesignSize(Length.FromTwips(newFixedSizeInTwips.Width, conversionService.DefaultLengthUnit), Length.FromTwips(newFixedSizeInTwips.Height, conversionService.DefaultLengthUnit));
					fixedSizeGlyph.RenderingFixedSize = componentDesigner.RestrictToMinMaxSize(fixedSize);

					Rectangle rect = fixedSizeGlyph.ClipBounds;
					rect = Rectangle.Union(rect, new Rectangle(rect.Location, conversionService.ToDisplaySize(fixedSizeChanged.Width, fixedSizeChanged.Height)));
					// Two handle sizes, 16 pixels in each direction, are added so handles placed
					// beyond the frame are repainted too.
					rect = new Rectangle(rect.Location, rect.Size + FixedSizeGlyph.GrabHandleSize + FixedSizeGlyph.GrabHandleSize);
					fixedSizeGlyph.BehaviorService.Invalidate(rect);
				}

				// The dimension helper is rebuilt on every move so its numbers follow the preview.
				AddDimensionHelperForFixedSize(fixedSizeGlyph);

				return _fixedSize != newFixedSize;
			}

			/// <summary>
			/// Clears the preview and repaints the whole surface so the frame returns to the stored
			/// size.
			/// </summary>
			private void RevertComponentDesignerFixedSize(FixedSizeGlyph fixedSizeGlyph)
			{
				if (fixedSizeGlyph == null || fixedSizeGlyph.Component == null || fixedSizeGlyph.Component.Site == null)
				{
					return;
				}

				if (!fixedSizeGlyph.IsFPL)
				{
					return;
				}

				if (fixedSizeGlyph.ComponentDesigner is DdrDesigners.ReportItemDesigner)
				{
					if (fixedSizeGlyph.RenderingFixedSize.HasValue)
					{
						fixedSizeGlyph.RenderingFixedSize = default;
						fixedSizeGlyph.BehaviorService.Invalidate();
					}
				}
			}

			/// <summary>
			/// Writes the preview to the FixedSize property, rounded to design lengths in each
			/// dimension's original unit, and reports the change with the drag-start snapshot as
			/// the old value.
			/// </summary>
			private void ResizeComponentFixedSize(FixedSizeGlyph fixedSizeGlyph)
			{
				if (fixedSizeGlyph == null || fixedSizeGlyph.Component == null || fixedSizeGlyph.Component.Site == null)
				{
					return;
				}

				if (!fixedSizeGlyph.IsFPL)
				{
					return;
				}

				DdrDesigners.ReportItemDesigner componentDesigner = fixedSizeGlyph.ComponentDesigner as DdrDesigners.ReportItemDesigner;
				if (componentDesigner != null)
				{
					// A commit needs a preview, a drag-start snapshot and the shadow property;
					// without all three nothing is written.
					if (fixedSizeGlyph.RenderingFixedSize.HasValue && FixedSize.HasValue && fixedSizeGlyph.FixedSizeProperty != null)
					{
						DesignModel.DesignSize fixedSizeChanged = fixedSizeGlyph.RenderingFixedSize.Value;

						var cs = DesignerUtilities.GetService<DdrDesigner.Tools.ConversionService>(fixedSizeGlyph.Component.Site, "Unable to retrieve ConversionService");
						DdrDesigner.Tools.ConversionService svc = cs;
						Length x = svc.XToRoundedDesignLength(svc.ToDisplayWidth(fixedSizeChanged.Width), fixedSizeChanged.Width.OriginalUnit);
						Length y = svc.YToRoundedDesignLength(svc.ToDisplayHeight(fixedSizeChanged.Height), fixedSizeChanged.Height.OriginalUnit);

						DesignModel.DesignSize fixedSize = new DesignModel.DesignSize(x, y);
						DesignModel.DesignSize? oldValue = FixedSize;
						fixedSizeGlyph.FixedSizeProperty.SetValue(componentDesigner, fixedSize);
						if (
							fixedSizeGlyph.ComponentChangeService != null)
						{
							fixedSizeGlyph.ComponentChangeService.OnComponentChanged(
								componentDesigner.Component,
								fixedSizeGlyph.FixedSizeProperty,
								oldValue,
								fixedSize);
						}
					}
				}
				// The preview is cleared even when nothing was committed, so drawing falls back to
				// the stored size.
				fixedSizeGlyph.RenderingFixedSize = null;
			}

			/// <summary>
			/// Makes sure the dimension lines controller exists, then adds a helper for the current
			/// fixed-size bounds at the handle being dragged.
			/// </summary>
			private void AddDimensionHelperForFixedSize(FixedSizeGlyph fixedSizeGlyph)
			{
				if (fixedSizeGlyph == null || fixedSizeGlyph.Component == null || fixedSizeGlyph.Component.Site == null)
				{
					return;
				}
				EnsureDimensionLinesController(fixedSizeGlyph);

				ReportItem reportItem = fixedSizeGlyph.Component as ReportItem;
				DdrDesigners.ReportItemDesigner componentDesigner = fixedSizeGlyph.ComponentDesigner as DdrDesigners.ReportItemDesigner;
				if (reportItem != null && componentDesigner != null)
				{
					DimensionLinesController.AddDimensionHelper(reportItem, fixedSizeGlyph.GetFixedSizeBounds(), Point.Empty, _hitTestPoints, false);
				}
			}
		}	// FixedSizeBehavior

		/// <summary>
		/// Size of grab handle, assumed to be symmetric in width and height
		/// </summary>
		new static public readonly Size GrabHandleSize;

		/// <summary>
		/// Handles are 8x8 pixels.
		/// </summary>
		static FixedSizeGlyph()
		{
			GrabHandleSize = new Size(8, 8);
		}

		/// <summary>
		/// Size of grab handle
		/// </summary>
		static public Size FixedSizeFrameSize => GrabHandleSize;

		/// <summary>
		/// Initializes a new instance of the FixedSizeGlyph class.
		/// </summary>
		/// <param name="behaviorService">The BehaviorService defining this glyph.</param>
		/// <param name="behavior">Specifies the behavior of the glyph.</param>
		public FixedSizeGlyph(BehaviorService behaviorService, DdrDesigners.ReportItemDesigner designer, FixedSizeGlyphBehavior behavior)
			: base(new FixedSizeBehavior())
		{
			_behaviorService = behaviorService;
			_designer = designer;
			_behavior = behavior;
			// Horizontal fixed size gets only the right handle; any other setting gets right,
			// corner and bottom.
			_fixedSizeHandles = new FixedSizeHandles(this, designer, behavior == FixedSizeGlyphBehavior.Horizontally ? FixedSizeHandles.GrabHandles.Right : FixedSizeHandles.GrabHandles.Right | FixedSizeHandles.GrabHandles.BottomRight | FixedSizeHandles.GrabHandles.Bottom, behaviorService.ConversionService);
			// The change service may be null; every use of it is guarded.
			_componentChangeService = designer.Component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
		}

		private bool IsFPL => _designer != null && DesignerUtilities.IsFplReport(_designer.Component);

		/// <summary>
		/// Previews the fixed size while the main glyph is resized by subtracting the main glyph's
		/// change from the stored size. For example, 2in wide minus a 0.5in width change gives
		/// 1.5in. Width is forced to zero for horizontal behavior, and nothing happens when both
		/// changes are approximately zero.
		/// </summary>
		internal void MainGlyphResizing(Length changeWidth, Length changeHeight)
		{
			if (!IsFPL)
			{
				return;
			}

			if (DesignerUtilities.ApproxEquals(changeWidth, Length.Zero))
			{
				if (DesignerUtilities.ApproxEquals(changeHeight, Length.Zero))
				{
					return;
				}
			}

			DdrDesigner.Tools.DesignSize size = FixedSize;
			RenderingFixedSize = new DdrDesigner.Tools.DesignSize(
				_behavior == FixedSizeGlyphBehavior.Horizontally ? Length.Zero : size.Width - changeWidth,
				size.Height - changeHeight);
		}

		/// <summary>
		/// First normalises the stored size with UpdateFixedSize, then subtracts the pending change
		/// from each nonzero dimension. A dimension that came out smaller than the normalised value
		/// is renormalised with its change, committed and previewed. When neither dimension
		/// shrinks, only the normalised size is previewed. For example, a normalised width of 3in
		/// with a 0.5in change gives 2.5in, which takes the width-only branch when height is
		/// unchanged.
		/// </summary>
		internal void MainGlyphUpdateBeforeResize(Length changeWidth, Length changeHeight)
		{
			if (!IsFPL)
			{
				return;
			}

			DdrDesigner.Tools.DesignSize newSize = UpdateFixedSize(FixedSize, Length.Zero, Length.Zero);
			DdrDesigner.Tools.DesignSize effectiveSize = new DdrDesigner.Tools.DesignSize(
				_behavior == FixedSizeGlyphBehavior.Horizontally || DesignerUtilities.ApproxLessOrEquals(newSize.Width, Length.Zero) ? 
				Length.Zero : newSize.Width - changeWidth,

				DesignerUtilities.ApproxLessOrEquals(newSize.Height, Length.Zero) ? 
				Length.Zero : newSize.Height - changeHeight);

			if (DesignerUtilities.ApproxLess(effectiveSize.Width, newSize.Width) && DesignerUtilities.ApproxLess(effectiveSize.Height, newSize.Height))
			{
				effectiveSize = UpdateFixedSize(effectiveSize, changeWidth, changeHeight);
				MainGlyphUpdateImpl(effectiveSize);
				RenderingFixedSize = effectiveSize;
			}
			else
			if (DesignerUtilities.ApproxLess(effectiveSize.Width, newSize.Width))
			{
				effectiveSize = UpdateFixedSize(new DdrDesigner.Tools.DesignSize(effectiveSize.Width, newSize.Height), changeWidth, Length.Zero);
				MainGlyphUpdateImpl(effectiveSize);
				RenderingFixedSize = effectiveSize;
			}
			else
			if (DesignerUtilities.ApproxLess(effectiveSize.Height, newSize.Height))
			{
				effectiveSize = UpdateFixedSize(new DdrDesigner.Tools.DesignSize(newSize.Width, effectiveSize.Height), Length.Zero, changeHeight);
				MainGlyphUpdateImpl(effectiveSize);
				RenderingFixedSize = effectiveSize;
			}
			else
			{
				RenderingFixedSize = newSize;
			}
		}

		/// <summary>
		/// Needs a preview to be set, since reading Value on an empty nullable throws. The preview
		/// is consumed and cleared, and nonpositive dimensions become zero. A negative change on a
		/// positive dimension is subtracted, which makes it larger: 2in with a change of -0.5in
		/// gives 2.5in. The result is then normalised and committed.
		/// </summary>
		internal void MainGlyphUpdate(Length changeWidth, Length changeHeight)
		{
			if (!IsFPL)
			{
				return;
			}

			var tmpSize = RenderingFixedSize.Value;
			RenderingFixedSize = null;

			DdrDesigner.Tools.DesignSize result = new DdrDesigner.Tools.DesignSize(
				_behavior == FixedSizeGlyphBehavior.Horizontally ||
				DesignerUtilities.ApproxLessOrEquals(tmpSize.Width, Length.Zero) ?
				Length.Zero : tmpSize.Width,

				DesignerUtilities.ApproxLessOrEquals(tmpSize.Height, Length.Zero) ?
				Length.Zero : tmpSize.Height);

			if (DesignerUtilities.ApproxGreater(result.Width, Length.Zero) && DesignerUtilities.ApproxLess(changeWidth, Length.Zero))
			{
				result = new DdrDesigner.Tools.DesignSize(result.Width - changeWidth, result.Height);
			}

			if (DesignerUtilities.ApproxGreater(result.Height, Length.Zero) && DesignerUtilities.ApproxLess(changeHeight, Length.Zero))
			{
				result = new DdrDesigner.Tools.DesignSize(result.Width, result.Height - changeHeight);
			}

			result = UpdateFixedSize(result, Length.Zero, Length.Zero);
			MainGlyphUpdateImpl(result);
		}

		/// <summary>
		/// Sets the shadow property and raises a component-changed notification with the previous
		/// stored size; it does nothing when the property is missing.
		/// </summary>
		private void MainGlyphUpdateImpl(DdrDesigner.Tools.DesignSize newSize)
		{
			if (FixedSizeProperty == null)
			{
				return;
			}

			var oldSize = FixedSize;

			FixedSizeProperty.SetValue(_designer, newSize);

			if (_componentChangeService != null)
			{
				_componentChangeService.OnComponentChanged(_designer.Component, FixedSizeProperty, oldSize, newSize);
			}
		}

		/// <summary>
		/// Zeroes any dimension that the component, less the pending change, already covers. For
		/// example, a 3in-wide component with no change zeroes a 2in fixed width but keeps a 4in
		/// one; a zero width stays zero.
		/// </summary>
		private DdrDesigner.Tools.DesignSize UpdateFixedSize(DdrDesigner.Tools.DesignSize input, Length widthChange, Length heightChange)
		{
			if (DesignerUtilities.ApproxGreaterOrEquals(_designer.ComponentWidth - widthChange, input.Width))
			{
				input = new DdrDesigner.Tools.DesignSize(_designer.DesignerCultureService.ZeroLength, input.Height);
			}

			if (DesignerUtilities.ApproxGreaterOrEquals(_designer.ComponentHeight - heightChange, input.Height))
			{
				input = new DdrDesigner.Tools.DesignSize(input.Width, _designer.DesignerCultureService.ZeroLength);
			}

			return input;
		}

		/// <summary>
		/// Drops any preview so the stored size is shown again.
		/// </summary>
		internal void MainGlyphReset()
		{
			if (!IsFPL)
			{
				return;
			}

			RenderingFixedSize = null;
		}

		/// <summary>
		/// Gets the cursor to be displayed if the mouse is on this glyph.
		/// </summary>
		/// <param name="point">The location to perform the hit test on.</param>
		/// <returns>A <see cref="Cursor"/> that represents the cursor icon that should be used if the mouse is at this glyph.</returns>
		public override Cursor GetHitTest(Point point)
		{
			// A cursor is offered only for a handle of the single selected component; otherwise
			// null is returned.
			if (!IsFPL)
			{
				return null;
			}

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
		/// Maps handle hits onto the shared hit-point kinds used for moving points and dimension
		/// helpers.
		/// </summary>
		internal override HitTestPoints GetHitTestPoints(Point p)
		{
			if (!IsFPL)
			{
				return HitTestPoints.HitNull;
			}

			switch (_fixedSizeHandles.HitTest(p))
			{
				case FixedSizeHandles.HitResult.GrabHandleRight:
					return HitTestPoints.HitRight;
				case FixedSizeHandles.HitResult.GrabHandleBottom:
					return HitTestPoints.HitBottom;
				case FixedSizeHandles.HitResult.GrabHandleBottomRight:
					return HitTestPoints.HitLowerRight;
				default:
					return HitTestPoints.HitNull;
			}
		}

		/// <summary>
		/// Gets the area of the component, including the grabbers.
		/// </summary>
		/// <value>
		/// The area, in pixels,  occupied by the the component starting at (0, 0).
		/// </value>
		public override Rectangle Bounds
		{
			get
			{
				// For FPL items each dimension is the larger of the fixed size or the control size
				// plus the body border handle, plus one fixed-size handle. With a 100-pixel-wide
				// control, border handle b and a 150-pixel fixed width greater than 100+b, the
				// width becomes 158.
				Rectangle bounds = ControlBounds;
				if (!IsFPL)
				{
					return bounds;
				}

				Size size = GetFixedSize();
				Size borderSize = ControlBodyGlyph.GrabHandleSize;
				if (size.Height > bounds.Height + borderSize.Height)
				{
					size.Height += GrabHandleSize.Height;
				}
				else
				{
					size.Height = bounds.Height + borderSize.Height + GrabHandleSize.Height;
				}

				if (size.Width > bounds.Width + borderSize.Width)
				{
					size.Width += GrabHandleSize.Width;
				}
				else
				{
					size.Width = bounds.Width + borderSize.Width + GrabHandleSize.Width;
				}

				return new Rectangle(bounds.Location, size);
			}
		}	// Bounds

		/// <summary>
		/// Gets the area of the component.
		/// </summary>
		/// <value>
		/// The area, in pixels,  occupied by the the component.
		/// </value>
		protected internal override Rectangle ControlBounds
		{
			get
			{
				// Without a designer or parent the bounds are empty, and without a behavior
				// service they fall back to the designer's own bounds.
				if (_designer == null || _designer.Parent == null)
				{
					return new Rectangle();
				}

				if (_behaviorService == null)
				{
					return _designer.Bounds;
				}

				return _behaviorService.ControlRectInAdornerWindow(_designer);
			}
		}

		/// <summary>
		/// Looks up the shadow property once and caches it for later calls.
		/// </summary>
		private PropertyDescriptor FixedSizeProperty =>
			_fixedSizeProperty ?? (_fixedSizeProperty = _designer.ShadowProperties["FixedSize"]);

		/// <summary>
		/// Yields Empty when the property is missing or its value is not a DesignSize.
		/// </summary>
		internal DdrDesigner.Tools.DesignSize FixedSize => (FixedSizeProperty?.GetValue(_designer) is DdrDesigner.Tools.DesignSize fixedSize) ?
			fixedSize : DdrDesigner.Tools.DesignSize.Empty;

		/// <summary>
		/// Draws the fixed-size frame.
		/// </summary>
		/// <param name="graphics">The graphic object on which to draw the fixed-size frame.</param>
		public void RenderFixedSizeFrame(Graphics graphics)
		{
			if (!IsFPL || !DesignerUtilities.IsFixedSizeApplicable(Component as ReportItem))
			{
				return;
			}

			// Draws the frame from the control bounds to the fixed-size bounds in the default
			// border colour.
			DesignerUtilities.RenderFixedSizeFrame(graphics, ControlBounds, GetFixedSizeBounds(), DdrDesigners.ReportComponentDesigner.ComponentBorders.DefaultColor);
		}

		/// <summary>
		/// Gets the area of the fixed-size.
		/// </summary>
		/// <value>
		/// The area, in pixels, occupied by the the fixed-size relative the glyph.
		/// </value>
		public Rectangle GetFixedSizeBounds()
		{
			// A preview size takes precedence over the stored size; for non-FPL or non-applicable
			// items the control bounds are used instead.
			if (!IsFPL || !DesignerUtilities.IsFixedSizeApplicable(Component as ReportItem))
			{
				return ControlBounds;
			}

			return DesignerUtilities.GetFixedSizeBounds(RenderingFixedSize ?? FixedSize, ControlBounds, _designer.ConversionService);
		}

		private Size GetFixedSize()
		{
			return GetFixedSizeBounds().Size;
		}

		/// <summary>
		/// Gives the fixed-size rectangle in twips, offset by the report position. During a drag it
		/// uses the behavior's drag-start snapshot rather than the preview.
		/// </summary>
		private RectangleF GetFixedSizeBoundsAsTwips()
		{
			if (_designer == null)
			{
				return new RectangleF();
			}

			SizeF reportOffset = _designer.GetReportOffset();
			DesignModel.DesignSize fixedSize = Behavior.FixedSize ?? FixedSize;
			return new RectangleF(
				_designer.ComponentLeft.ToTwips() + reportOffset.Width,
				_designer.ComponentTop.ToTwips() + reportOffset.Height,
				fixedSize.Width.ToTwips(),
				fixedSize.Height.ToTwips());
		}

		/// <summary>
		/// Paints the glyph at the specified location.
		/// </summary>
		/// <param name="pe">The PaintEventArgs to get the graphics and clip rectangle for the paint operation.</param>
		public override void Paint(PaintEventArgs pe)
		{
			// Only the handles are painted here; the frame is drawn by RenderFixedSizeFrame.
			if (!IsFPL)
			{
				return;
			}

			_fixedSizeHandles.Draw(pe.Graphics);
		}

		/// <summary>
		/// Gets the component designer associated with this glyph.
		/// </summary>
		/// <value>
		/// The <see cref="Control"/> representing the component designer's tool screen image.
		/// </value>
		public override Control ComponentDesigner
		{
			get
			{
				return _designer;
			}
		}

		/// <summary>
		/// Gets the component associated with this glyph.
		/// </summary>
		/// <value>
		/// The <see cref="IComponent"/> associated with this glyph.
		/// </value>
		public override IComponent Component
		{
			get
			{
				if (_designer == null)
				{
					return null;
				}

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

		/// <summary>
		/// Null when the base behavior is not a FixedSizeBehavior, which the constructor always
		/// supplies.
		/// </summary>
		private FixedSizeBehavior Behavior => base.Behavior as FixedSizeBehavior;

		private IComponentChangeService ComponentChangeService
		{
			get
			{
				return _componentChangeService;
			}
		}

		/// <summary>
		/// Moving points are taken from the fixed-size rectangle rather than the control rectangle.
		/// </summary>
		internal override IEnumerable<MovingPoint> GetMovingPoints(HitTestPoints pts)
		{
			return GetMovingPoints(pts, GetFixedSizeBoundsAsTwips());
		}

		internal override IEnumerable<MovingPoint> GetFixedPoints()
		{
			return GetFixedPoints(GetFixedSizeBoundsAsTwips());
		}

		/// <summary>
		/// Returns the twips position of the dragged edge or corner; any hit kind other than right,
		/// bottom or lower right throws.
		/// </summary>
		internal override PointF GetMovingPoint(HitTestPoints pts)
		{
			RectangleF fixedRect = GetFixedSizeBoundsAsTwips();
			PointF p = fixedRect.Location;
			switch (pts)
			{
				case HitTestPoints.HitRight:
					p.X += fixedRect.Width;
					break;

				case HitTestPoints.HitBottom:
					p.Y += fixedRect.Height;
					break;

				case HitTestPoints.HitLowerRight:
					p.Y += fixedRect.Height;
					p.X += fixedRect.Width;
					break;

				default:
					throw new InvalidEnumArgumentException("hitTestPoints");
			}

			return p;
		}
	}	// FixedSizeGlyph
}	// namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
