/*
 * Draws one report control on a section design surface and serves its selection handles, hit
 * testing, cursors, drag decorations and snap points. Bounds maps the control item's report-space
 * bounds to local surface coordinates. Handle sizes are divided by the surface zoom, so handles
 * keep a fixed screen size at any zoom. GetAdornments is enumerated again by rendering, hit
 * testing and AdornmentBoundsCollection, so all three agree with the current bounds and zoom.
 * Snap-point methods use the control item's own bounds, not the local ones.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.Views
{
	using TransparentImageFactory = GrapeCity.ActiveReports.Design.Win.Internal.ImageHelper2;

	using System;
	using GrapeCity.ActiveReports.Design.ArDesigner.ControlItems;
	using System.Collections.Generic;
	using System.Drawing;
	using SurfaceItems;
	using GrapeCity.ActiveReports.Design.ArDesigner.SnapLines;
	using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
    using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
    using System.Windows.Forms;
    using System.Linq;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.ActiveReports.SectionReportModel;
	using CalroRenamics.Globalization;
	using Design.Resources;

	/// <summary>
	/// View of a single control item on one section surface; it also supplies snap points for
	/// aligning the control while it is moved or resized.
	/// </summary>
	internal class ArControlView : IControlItemView, ISnapPointProvider
	{
		private readonly IControlItem _controlItem;
		private readonly SectionSurface _sectionSurface;
		/// <summary>
		/// Transparent, DPI-scaled copy of a resource image, built once by the public constructor;
		/// the private constructor leaves it null.
		/// </summary>
		private System.Drawing.Image GrabHandleImage;

		/// <summary>
		/// Handle size in screen pixels. The public constructor replaces the 6x6 initializer with a
		/// DPI-scaled size; the private constructor keeps the initializer.
		/// </summary>
		protected System.Drawing.Size AdornmentDimensionsDefaults = new System.Drawing.Size(6, 6);
		/// <summary>
		/// Horizontal distance, in screen pixels, from the control's left edge to the grab handle's
		/// hit area; DPI-scaled by the public constructor.
		/// </summary>
		private int _grabHandleOffset = 6;

		public ArControlView(SectionSurface sectionSurface, IControlItem controlItem)
		{
			_sectionSurface = sectionSurface ?? throw new System.ArgumentNullException(nameof(sectionSurface));
			_controlItem = controlItem ?? throw new System.ArgumentNullException(nameof(controlItem));
			AdornmentDimensionsDefaults = DpiScaler.Scale(new System.Drawing.Size(6, 6));
			_grabHandleOffset = DpiScaler.Scale(6);
			GrabHandleImage = DpiScaler.ScaleImage(TransparentImageFactory.MakeTransparentCopy(CommonResources.BandedListSelection));
		}

		/// <summary>
		/// Handle size in local units, scaled by 1/zoom so it covers the same screen pixels at
		/// every zoom. Example: at zoom 2 a 6x6 default gives 3x3 units, which draw as 6x6 pixels.
		/// </summary>
		protected System.Drawing.SizeF AdornmentDimensions
		{
			get
			{
				float z = 1f / _sectionSurface.Zoom;
				return new System.Drawing.SizeF(z * AdornmentDimensionsDefaults.Width, z * AdornmentDimensionsDefaults.Height);
			}
		}

		/// <summary>
		/// Yields eight resize handles just outside the bounds, then the grab handle. Corner
		/// handles touch the outer corners and edge handles are centred on their edge. Example:
		/// bounds (10,20,100,40) with 3x3 handles puts the upper-left handle at (7,17), the top
		/// handle at X = 10 + (100-3)/2 = 58.5 and the upper-right handle at X = 110. Order matters
		/// because AdornmentHitTest returns the first match, so the resize handles win over the
		/// grab handle where they overlap.
		/// </summary>
		protected virtual IEnumerable<Adornment> GetAdornments()
		{
			var bounds = Bounds;
			var adornmentsBounds = new System.Drawing.RectangleF(bounds.X - AdornmentDimensions.Width, bounds.Y - AdornmentDimensions.Height,
				AdornmentDimensions.Width, AdornmentDimensions.Height);
			yield return CreateAdornment(HitTestPoints.HitUpperLeft, adornmentsBounds);

			adornmentsBounds.X = bounds.Left + (bounds.Width - AdornmentDimensions.Width) / 2f;
			yield return CreateAdornment(HitTestPoints.HitTop, adornmentsBounds);

			adornmentsBounds.X = bounds.Right;
			yield return CreateAdornment(HitTestPoints.HitUpperRight, adornmentsBounds);

			adornmentsBounds.X = bounds.X - AdornmentDimensions.Width;
			adornmentsBounds.Y = bounds.Bottom;
			yield return CreateAdornment(HitTestPoints.HitLowerLeft, adornmentsBounds);

			adornmentsBounds.X = bounds.Left + ((bounds.Width - AdornmentDimensions.Width) / 2f);
			yield return CreateAdornment(HitTestPoints.HitBottom, adornmentsBounds);

			adornmentsBounds.X = bounds.Right;
			yield return CreateAdornment(HitTestPoints.HitLowerRight, adornmentsBounds);

			adornmentsBounds.X = bounds.X - AdornmentDimensions.Width;
			adornmentsBounds.Y = bounds.Y + ((bounds.Height - AdornmentDimensions.Height) / 2f);
			yield return CreateAdornment(HitTestPoints.HitLeft, adornmentsBounds);

			adornmentsBounds.X = bounds.Right;
			yield return CreateAdornment(HitTestPoints.HitRight, adornmentsBounds);
			yield return CreateGrabAdorner();
		}

		/// <summary>
		/// The hit rectangle sits right of the left edge and is centred vertically on a line half a
		/// handle above the top. Its size is the image size divided by zoom. The int casts
		/// truncate, so the hit area can sit up to one unit off the drawn image.
		/// </summary>
		protected Adornment CreateGrabAdorner()
		{
			var r = new Rectangle()
			{
				X = (int)(Bounds.X + (_grabHandleOffset / _sectionSurface.Zoom)),
				Y = (int)(Bounds.Y - (AdornmentDimensions.Height / 2f) - (GrabHandleImage.Height / 2f / _sectionSurface.Zoom)),
				Width = (int)(GrabHandleImage.Width / _sectionSurface.Zoom),
				Height = (int)(GrabHandleImage.Height / _sectionSurface.Zoom)
			};
			return new Adornment(HitTestPoints.HitMove, r, (context, _, _) =>
				{
					// Scales by 1/zoom so the image is drawn at its native pixel size. Positions
					// are multiplied back by zoom into that pixel space. Save and Restore keep the
					// transform from affecting the adornments drawn after this one.
					var gs = context.Graphics.Save();
					context.Graphics.ScaleTransform(1f / _sectionSurface.Zoom, 1f / _sectionSurface.Zoom);
					context.Graphics.DrawImageUnscaled(GrabHandleImage, (int)(Bounds.Left * _sectionSurface.Zoom + 10f), (int)(Bounds.Top * _sectionSurface.Zoom - AdornmentDimensions.Height * _sectionSurface.Zoom / 2f - GrabHandleImage.Height / 2f));
					context.Graphics.Restore(gs);
				}
				);
		}

		public virtual List<RectangleF> AdornmentBoundsCollection
		{
			get
			{
				// A new list on each read, holding handle rectangles for the bounds and zoom at
				// that moment.
				var adornmentCollection = new System.Collections.Generic.List<System.Drawing.RectangleF>();
				GetAdornments().ForEach(r => adornmentCollection.Add(r.Bounds));
				return adornmentCollection;
			}
		}

		/// <summary>
		/// Each handle is a filled square framed in the outer brush. The bounds struct is captured
		/// by value, so later changes to the caller's rectangle don't move the drawn handle.
		/// </summary>
		protected Adornment CreateAdornment(HitTestPoints hitTestPoints, System.Drawing.RectangleF bounds)
		{
			var zoomFactor = 1f / _sectionSurface.Zoom;
			return new Adornment(hitTestPoints, bounds, (context, innerBrush, outerBrush) =>
				 {
					 var outerBounds = bounds;
					 context.Graphics.FillRectangle(outerBrush, outerBounds);
					 // Shrinks each side by one screen pixel (1/zoom units), leaving a one-pixel
					 // outer frame. Example: a 3x3 handle at zoom 2 shrinks by 0.5 per side to a
					 // 2x2 inner fill.
					 outerBounds.Inflate(-zoomFactor, -zoomFactor);
					 context.Graphics.FillRectangle(innerBrush, outerBounds);
				 }
			);
		}

		public virtual void Render(IRenderContext context)
		{
			System.Drawing.Graphics graphics = context.Graphics;
			var bounds = Bounds;
			// Skips all drawing when the local bounds fall outside the visible clip region.
			if (graphics.IsVisible(bounds))
			{
				// The light gray outline is drawn before the item, so the item paints over it.
				graphics.DrawRectangle(Pens.LightGray, bounds);
				var reportItem = ControlItem.ReportItem;
				reportItem.Draw(Surface, context.Graphics, System.Drawing.PointF.Empty, _sectionSurface.Report.CompatibilityMode, _sectionSurface.Report.FontResolver);
				var border = reportItem.Border;
				// Borders are drawn after the item, and only when at least one edge has a line
				// style other than None; InputField items never get a border here.
				if (!(reportItem is InputField) && border.LineStyleOfEdges.Any(style => style != BorderLineStyle.None))
				{
					// Any exception from the border renderer is caught and ignored, so the rest of
					// the frame still renders.
					try
					{
						RenderBorder(border, graphics, ControlItem.Bounds);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void RenderBorder(Border border, Graphics graphics, System.Drawing.RectangleF bounds, bool printing = false)
		{
			GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.BorderRenderer.Render(border, graphics, bounds, printing);
		}

		public void RenderAdornments(IRenderContext context, bool isPrimary)
		{
			// One screen pixel in local units, used for both pen width and dash length, so the
			// frame looks the same at every zoom.
			float zoomIverted = 1f / _sectionSurface.Zoom;
			var selectionFrame = SelectionFrameBounds;
			// RectangleF.IsEmpty is true when width or height is zero or less, which skips the
			// dashed frame.
			if (!selectionFrame.IsEmpty)
			{
				using (var pen = new Pen(Color.Black) { Width = zoomIverted, DashPattern = new float[] { zoomIverted, zoomIverted } })
				{
					context.Graphics.DrawRectangle(pen, selectionFrame.X, selectionFrame.Y, selectionFrame.Width, selectionFrame.Height);
				}
			}

			// The primary selection draws black handles with a white fill; other selected controls
			// use the inverse.
			var outerBrush = isPrimary ? Brushes.Black : Brushes.White;
			var innerBrush = isPrimary ? Brushes.White : Brushes.Black;
			GetAdornments().ForEach(adornment => adornment.Render(context, innerBrush, outerBrush));
		}

		/// <summary>
		/// Inflated by half a handle on each side, so the dashed frame runs through the centres of
		/// the corner handles.
		/// </summary>
		protected virtual System.Drawing.RectangleF SelectionFrameBounds
		{
			get
			{
				return System.Drawing.RectangleF.Inflate(Bounds, AdornmentDimensions.Width / 2, AdornmentDimensions.Height / 2);
			}
		}

		/// <summary>
		/// Classifies a local point. Outside the bounds grown by one handle size it gives HitNull.
		/// Next come the handles, then a band one handle wide on either side of the edge
		/// (HitBorder), and finally the interior (HitMove). Example: bounds (10,20,100,40) with 3x3
		/// handles give an outer edge of (7,17,106,46) and an inner edge of (13,23,94,34). (11,30)
		/// is HitBorder and (50,40) is HitMove.
		/// </summary>
		public virtual HitTestPoints HitTest(System.Drawing.Point p)
		{
			System.Drawing.RectangleF outerEdge = Bounds;
			int x = p.X;
			int y = p.Y;
			outerEdge.Inflate(AdornmentDimensions);
			if (!outerEdge.Contains(x, y))
			{
				return HitTestPoints.HitNull;
			}
			
			HitTestPoints hitTestPoints = AdornmentHitTest(p);
			if (hitTestPoints != HitTestPoints.HitNull)
			{
				return hitTestPoints;
			}

			var innerEdge = outerEdge;
			// Shrinks by two handle sizes because outerEdge was first grown by one; the net result
			// is the bounds shrunk by one handle size.
			innerEdge.Inflate(-AdornmentDimensions.Width * 2f, -AdornmentDimensions.Height * 2f);
			if (!innerEdge.Contains(x, y))
			{
				return HitTestPoints.HitBorder;
			}

			return HitTestPoints.HitMove;
		}

		/// <summary>
		/// Returns the code of the first handle, in GetAdornments order, whose rectangle contains
		/// the point.
		/// </summary>
		public virtual HitTestPoints AdornmentHitTest(System.Drawing.Point p)
		{
			foreach (var adornment in GetAdornments())
			{
				if (adornment.Bounds.Contains(p.X, p.Y))
				{
					return adornment.HitTestPoints;
				}
			}
			return HitTestPoints.HitNull;
		}

		public virtual Cursor GetCursor(HitTestPoints hitTestPoint)
		{
			// HitBorder, HitNull and any other unlisted code keep the default arrow.
			Cursor cursor = Cursors.Default;
			switch (hitTestPoint)
			{
				case HitTestPoints.HitUpperRight:
				case HitTestPoints.HitLowerLeft:
					cursor = Cursors.SizeNESW;
					break;
				case HitTestPoints.HitUpperLeft:
				case HitTestPoints.HitLowerRight:
					cursor = Cursors.SizeNWSE;
					break;
				case HitTestPoints.HitTop:
				case HitTestPoints.HitBottom:
					cursor = Cursors.SizeNS;
					break;
				case HitTestPoints.HitLeft:
				case HitTestPoints.HitRight:
					cursor = Cursors.SizeWE;
					break;
				case HitTestPoints.HitMove:
					cursor = Cursors.SizeAll;
					break;
			}
			return cursor;
		}

		/// <summary>
		/// Rubber-band feedback: the rectangle spanned by two points, in designer coordinates.
		/// Dimension lines are worked out as if the lower-right corner were being dragged. This is
		/// a lazy iterator, so the global flag is read at enumeration time.
		/// </summary>
		public virtual IEnumerable<DecorationItem> GetDecorations(System.Drawing.PointF start, System.Drawing.PointF end)
		{
			System.Drawing.RectangleF selectionFrame = BehaviorsImpl.GetBoundingRectangle(start, end);
			yield return new BoundsRectangle(_sectionSurface.ToDesigner(selectionFrame));

			if (Globals.ShowDimensionLines)
			{
				foreach (var item in GetDimensionHelperDecorations(HitTestPoints.HitLowerRight, selectionFrame))
				{
					yield return item;
				}
			}
		}

		/// <summary>
		/// The section in report units starts at the origin and spans the report's print width and
		/// the section height; the second value is the same rectangle in designer coordinates.
		/// </summary>
		protected virtual void GetSectionRect(out System.Drawing.RectangleF sectionRect, out System.Drawing.Rectangle sectionViewRect)
		{
			sectionRect = new System.Drawing.RectangleF(0f, 0f, (float)_sectionSurface.Report.PrintWidth, _sectionSurface.Section.Height);
			sectionViewRect = _sectionSurface.ToDesigner(sectionRect);
		}

		public virtual IEnumerable<DecorationItem> GetDecorations(HitTestPoints hitTestPoints, System.Drawing.SizeF delta, DecorationViewOptions options)
		{
			// The control item computes the proposed bounds after applying the drag delta at the
			// given handle.
			System.Drawing.RectangleF newBounds = ControlItem.AdjustNewBounds(hitTestPoints, delta);
			// Each option flag is checked on its own, so both the boundary rectangle and the
			// dimension lines can be yielded, in that order.
			if ((options & DecorationViewOptions.Boundaries) == DecorationViewOptions.Boundaries)
			{
				Rectangle bounds = _sectionSurface.ToDesigner(newBounds);
				yield return new BoundsRectangle(bounds);
			}

			if ((options & DecorationViewOptions.DimensionLines) == DecorationViewOptions.DimensionLines)
			{
				foreach (var item in GetDimensionHelperDecorations(hitTestPoints, newBounds))
				{
					yield return item;
				}
			}
		}

		protected IEnumerable<DecorationItem> GetDimensionHelperDecorations(HitTestPoints hitTestPoints, System.Drawing.RectangleF newBounds)
		{
			GetSectionRect(out var sectionRect, out var sectionViewRect);
			System.Drawing.Rectangle viewRect = _sectionSurface.ToDesigner(newBounds);
			// Yields nothing unless dimension helper lines are enabled in the layout mode and the
			// proposed bounds overlap the section.
			if ((Globals.LayoutMode & LayoutMode.DimHelperLines) != 0 && sectionRect.IntersectsWith(newBounds))
			{
				LocationHelperType helperLinesToShow = DecorationHelper.GetHelperLinesToShow(hitTestPoints, sectionRect, newBounds);
				// Controls spanning sections get no band lines.
				if (ControlItem is CrossSectionControlItem)
					helperLinesToShow &= ~LocationHelperType.Bands;
				if (helperLinesToShow != LocationHelperType.None)
				{
					yield return new ControlLocationGlyph(helperLinesToShow)
					{
						CtlRect = newBounds,
						CtlViewRect = viewRect,
						SectionRect = sectionRect,
						SectionViewRect = sectionViewRect,
						BackColor = _sectionSurface.Section.BackColor
					};
				}
			}
		}

		/// <summary>
		/// Recomputed on every read from the control item's current report bounds; needs a non-null
		/// surface.
		/// </summary>
		public virtual Rectangle Bounds => Surface.ReportToLocal(ControlItem.Bounds);

		/// <summary>
		/// Returns, in report units, the snap points that move with the dragged handle. An edge
		/// handle gives both endpoints of that edge, tagged with that edge's line type. A corner
		/// handle gives its corner twice, once per adjoining edge. Example: bounds (10,20,100,40)
		/// with HitLowerRight give (110,60) as BoundRight and as BoundBottom. HitMove gives all
		/// eight fixed points. HitPointStart and HitPointEnd give an empty list. Every other value,
		/// including combinations of several edges, throws InvalidEnumArgumentException.
		/// </summary>
		public virtual IEnumerable<SnapPoint> GetMovingPoints(HitTestPoints hitTestPoints)
		{
			List<SnapPoint> snapPoints = new List<SnapPoint>();
			System.Drawing.RectangleF bounds = _controlItem.Bounds;
			switch (hitTestPoints)
			{
				case HitTestPoints.HitTop:
					snapPoints.Add(new SnapPoint(SnapLineType.BoundTop, bounds.Location));
					snapPoints.Add(new SnapPoint(SnapLineType.BoundTop, new System.Drawing.PointF(bounds.Right, bounds.Top)));
					break;
				case HitTestPoints.HitBottom:
					snapPoints.Add(new SnapPoint(SnapLineType.BoundBottom, new System.Drawing.PointF(bounds.Left, bounds.Bottom)));
					snapPoints.Add(new SnapPoint(SnapLineType.BoundBottom, new System.Drawing.PointF(bounds.Right, bounds.Bottom)));
					break;
				case HitTestPoints.HitLeft:
					snapPoints.Add(new SnapPoint(SnapLineType.BoundLeft, bounds.Location));
					snapPoints.Add(new SnapPoint(SnapLineType.BoundLeft, new System.Drawing.PointF(bounds.Left, bounds.Bottom)));
					break;
				case HitTestPoints.HitRight:
					snapPoints.Add(new SnapPoint(SnapLineType.BoundRight, new System.Drawing.PointF(bounds.Right, bounds.Top)));
					snapPoints.Add(new SnapPoint(SnapLineType.BoundRight, new System.Drawing.PointF(bounds.Right, bounds.Bottom)));
					break;
				case HitTestPoints.HitUpperLeft:
					snapPoints.Add(new SnapPoint(SnapLineType.BoundLeft, ConvertToSectionPoint(new System.Drawing.PointF(0f, 0f))));
					snapPoints.Add(new SnapPoint(SnapLineType.BoundTop, ConvertToSectionPoint(new System.Drawing.PointF(0f, 0f))));
					break;
				case HitTestPoints.HitLowerLeft:
					snapPoints.Add(new SnapPoint(SnapLineType.BoundBottom, ConvertToSectionPoint(new System.Drawing.PointF(0f, bounds.Height))));
					snapPoints.Add(new SnapPoint(SnapLineType.BoundLeft, ConvertToSectionPoint(new System.Drawing.PointF(0f, bounds.Height))));
					break;
				case HitTestPoints.HitUpperRight:
					snapPoints.Add(new SnapPoint(SnapLineType.BoundTop, ConvertToSectionPoint(new System.Drawing.PointF(bounds.Width, 0f))));
					snapPoints.Add(new SnapPoint(SnapLineType.BoundRight, ConvertToSectionPoint(new System.Drawing.PointF(bounds.Width, 0f))));
					break;
				case HitTestPoints.HitLowerRight:
					snapPoints.Add(new SnapPoint(SnapLineType.BoundRight, ConvertToSectionPoint(new System.Drawing.PointF(bounds.Width, bounds.Height))));
					snapPoints.Add(new SnapPoint(SnapLineType.BoundBottom, ConvertToSectionPoint(new System.Drawing.PointF(bounds.Width, bounds.Height))));
					break;
				case HitTestPoints.HitMove:
					return GetFixedPoints();
				case HitTestPoints.HitLeft | HitTestPoints.HitRight:
				case HitTestPoints.HitLeft | HitTestPoints.HitTop | HitTestPoints.HitRight:
				case HitTestPoints.HitTop | HitTestPoints.HitBottom:
				case HitTestPoints.HitLeft | HitTestPoints.HitTop | HitTestPoints.HitBottom:
				case HitTestPoints.HitLeft | HitTestPoints.HitRight | HitTestPoints.HitBottom:
				case HitTestPoints.HitTop | HitTestPoints.HitRight | HitTestPoints.HitBottom:
				case HitTestPoints.HitLeft | HitTestPoints.HitTop | HitTestPoints.HitRight | HitTestPoints.HitBottom:
					throw new System.ComponentModel.InvalidEnumArgumentException("Value is not valid for calculating moving points");
				case HitTestPoints.HitPointStart:
				case HitTestPoints.HitPointEnd:
					break;
				default:
					throw new System.ComponentModel.InvalidEnumArgumentException("Value is not valid for calculating moving points");
			}
			return snapPoints.AsReadOnly();
		}

		/// <summary>
		/// Both endpoints of each of the four edges, eight points in all. Each corner appears
		/// twice, once under each edge's line type.
		/// </summary>
		public virtual IEnumerable<SnapPoint> GetFixedPoints()
		{
			System.Drawing.RectangleF bounds = _controlItem.Bounds;
			return new[]
			{
				new SnapPoint(SnapLineType.BoundTop, bounds.Location),
				new SnapPoint(SnapLineType.BoundTop, new System.Drawing.PointF(bounds.Right, bounds.Top)),
				new SnapPoint(SnapLineType.BoundBottom, new System.Drawing.PointF(bounds.Left, bounds.Bottom)),
				new SnapPoint(SnapLineType.BoundBottom, new System.Drawing.PointF(bounds.Right, bounds.Bottom)),
				new SnapPoint(SnapLineType.BoundLeft, bounds.Location),
				new SnapPoint(SnapLineType.BoundLeft, new System.Drawing.PointF(bounds.Left, bounds.Bottom)),
				new SnapPoint(SnapLineType.BoundRight, new System.Drawing.PointF(bounds.Right, bounds.Top)),
				new SnapPoint(SnapLineType.BoundRight, new System.Drawing.PointF(bounds.Right, bounds.Bottom))
			};
		}

		/// <summary>
		/// Turns an offset relative to the control into a section point by adding the control's
		/// location; (100,40) at location (10,20) becomes (110,60).
		/// </summary>
		protected System.Drawing.PointF ConvertToSectionPoint(System.Drawing.PointF point) => point + new System.Drawing.SizeF(_controlItem.Bounds.Location);

		/// <summary>
		/// Pairs a hit code and a local rectangle with a draw callback. The brushes are passed at
		/// render time, so the same handle can draw in primary or secondary colours.
		/// </summary>
		protected struct Adornment
		{
			public readonly HitTestPoints HitTestPoints;
			public readonly RectangleF Bounds;
			private readonly Action<IRenderContext, Brush, Brush> _render;

			public Adornment(HitTestPoints hitTestPoints, System.Drawing.RectangleF bounds, Action<IRenderContext, Brush, Brush> renderer)
			{
				HitTestPoints = hitTestPoints;
				Bounds = bounds;
				_render = renderer ?? throw new ArgumentNullException(nameof(renderer));
			}

			public void Render(IRenderContext context, Brush innerBrush, Brush outerBrush) => _render(context, innerBrush, outerBrush);
		}

		/// <summary>
		/// Builds a view that has no surface; members that read Surface, Zoom or Report need a
		/// surface and can't be used on it.
		/// </summary>
		internal static ArControlView CreateViewWithNullSurface(IControlItem controlItem)
		{
			return new ArControlView(controlItem);
		}

		/// <summary>
		/// Leaves GrabHandleImage null and keeps the unscaled initial handle size and offset.
		/// </summary>
		private ArControlView(IControlItem controlItem)
		{
			if (controlItem == null)
			{
				throw new ArgumentNullException(nameof(controlItem));
			}
			_sectionSurface = null;
			_controlItem = controlItem;
		}

		public virtual IControlItem ControlItem => _controlItem;

		/// <summary>
		/// Null for views created by CreateViewWithNullSurface.
		/// </summary>
		public virtual SectionSurface Surface => _sectionSurface;
	}
}
