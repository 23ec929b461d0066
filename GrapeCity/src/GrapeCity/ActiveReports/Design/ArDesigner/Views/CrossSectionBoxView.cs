/*
 * Draws and edits a cross-section box that spans several report sections, with one view for each
 * section the box crosses. At construction each view learns which part it is (top, middle, bottom
 * or none) from where its surface sits among the control's section views. That part decides which
 * resize handles are shown and which snap points a handle yields. Rendering turns line weight and
 * corner radii from points into pixels. The static helpers clamp rectangles between a section and
 * its complementary section, and measure the union of all sections the control spans.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.Views
{
	using GraphicsUnitConverter = GrapeCity.ActiveReports.Design.Win.Internal.GraphicsDrawingExtensions;

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Linq;
	using GrapeCity.ActiveReports.SectionReportModel;
	using GrapeCity.ActiveReports.Design.ArDesigner.ControlItems;
	using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
	using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
	using GrapeCity.ActiveReports.Design.ArDesigner.SnapLines;
	using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
	using GrapeCity.ActiveReports.Design.Resources;
	using GrapeCity.ActiveReports.Controls;
	using GrapeCity.ActiveReports;

	/// <summary>
	/// CrossSectionBox control view
	/// </summary>
	internal class CrossSectionBoxView : ArControlView
	{
		#region Helpers
		static readonly List<HitTestPoints> TopPoints = new List<HitTestPoints>(new[]
																				   {
																					   HitTestPoints.HitTop,
																					   HitTestPoints.HitUpperLeft,
																					   HitTestPoints.HitUpperRight,
																					   HitTestPoints.HitMove
																				   });

		#endregion Helpers

		/// <summary>
		/// Slice of the box this view represents, fixed at construction; GetAdornments and
		/// GetMovingPoints branch on it.
		/// </summary>
		readonly CrossControlViewPart _controlPart;

		#region Ctors

		/// <summary>
		/// Initializes a new instance of the <see cref="CrossSectionBoxView"/> class.
		/// </summary>
		/// <param name="surface">Designer surface</param>
		/// <param name="control">Control item with appropriate specialized data</param>
		/// <param name="controlPart">Part of the control shown on the surface</param>
		public CrossSectionBoxView(SectionSurface surface, IControlItem control, CrossControlViewPart controlPart)
			: base(surface, control)
		{
			_controlPart = controlPart;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CrossSectionBoxView"/> class.
		/// </summary>
		/// <param name="surface">Designer surface</param>
		/// <param name="control">Control item with appropriate specialized data</param>
		public CrossSectionBoxView(SectionSurface surface, IControlItem control)
			: this(surface, control, ResolvePart(control, surface))
		{
		}

		#endregion Ctors

		/// <summary>
		/// Conducts a hit test on view
		/// </summary>
		/// <param name="point">The point to test</param>
		public override HitTestPoints HitTest(Point point)
		{
			var bounds = (RectangleF)Bounds;

			// Handles are tested first because they sit outside Bounds and must win over the
			// border test below.
			var result = AdornmentHitTest(point);
			if (result != HitTestPoints.HitNull)
				return result;

			// Inflate grows each side by the adornment size, e.g. bounds (10,10,100,40) with 6x6
			// handles become (4,4,112,52).
			bounds.Inflate(AdornmentDimensions);

			if (!bounds.Contains(point))
				return HitTestPoints.HitNull;
			
			// Perform inner hit test
			bounds.Inflate(-( 2 * AdornmentDimensions.Width ), -( 2 * AdornmentDimensions.Height ));

			// After shrinking by twice the adornment size the inner rectangle is (16,16,88,28), so
			// a band one handle wide on each side of the edge counts as border. Points in the
			// interior return HitNull so clicks pass through the box.
			if(!bounds.Contains(point))
				return HitTestPoints.HitBorder;

			return HitTestPoints.HitNull;
		}

		/// <summary>
		/// Renders the CrossSectionBox
		/// </summary>
		/// <param name="context">Render context</param>
		public override void Render(IRenderContext context)
		{
			// Views whose report item is not a CrossSectionBox draw nothing.
			if (!( ControlItem.ReportItem is GrapeCity.ActiveReports.SectionReportModel.CrossSectionBox cross ))
				return;

			Draw(context, Bounds, cross.Radius);
		}

		/// <summary>
		/// Draws the border of the CrossSectionBox
		/// </summary>
		protected virtual void Draw(IRenderContext context, Rectangle bounds, CornersRadius radius)
		{
			if (!(ControlItem.ReportItem is GrapeCity.ActiveReports.SectionReportModel.CrossSectionBox box))
				return;

			// A Transparent line style means no border at all, so no pen is created.
			if (box.LineStyle == LineStyle.Transparent)
				return;
			
			// Half the line weight is converted with the vertical DPI. With an inset pen the
			// stroke stays inside bounds.
			var lineWidth = ToPixels(box.LineWeight / 2f, context.Graphics.DpiY);
			using (var pen = new Pen(box.LineColor, lineWidth)
			{
				Alignment = PenAlignment.Inset
			})
			{
				// Each corner radius falls back to the shared Default value when its own value is
				// null, and is converted with the horizontal DPI.
				GraphicsUnitConverter.DrawRoundWithDoubleLine(context.Graphics, bounds, pen, (int)box.LineStyle,
					ToPixels(radius.TopLeft ?? radius.Default, context.Graphics.DpiX),
					ToPixels(radius.TopRight ?? radius.Default, context.Graphics.DpiX),
					ToPixels(radius.BottomRight ?? radius.Default, context.Graphics.DpiX),
					ToPixels(radius.BottomLeft ?? radius.Default, context.Graphics.DpiX));
			}
		}

		protected static int ToPixels(float? d, float dpi)
		{
			// Converts points (1/72 inch) to pixels and truncates; null counts as 0. For example,
			// 1.5pt at 96 DPI gives 1.5 / 72 * 96 = 2 pixels.
			return (int)( ( d ?? 0f ) / 72f * dpi );
		}

		/// <summary>
		/// Gets the list of adornments
		/// </summary>
		protected override IEnumerable<Adornment> GetAdornments()
		{
			var box = Bounds;

			var rect = new RectangleF((PointF)box.Location, AdornmentDimensions);
			// The handle rectangle starts one handle size up and to the left of the box's top-left
			// corner, so corner handles sit just outside the box.
			rect.Location -= AdornmentDimensions;

			if (_controlPart == CrossControlViewPart.Top)
			{
				yield return CreateAdornment(HitTestPoints.HitUpperLeft, rect);

				// Centres the handle horizontally. For a box 100 wide with 6-wide handles this
				// gives Left + 47.
				rect.X = box.Left + ( box.Width - AdornmentDimensions.Width ) / 2f;
				yield return CreateAdornment(HitTestPoints.HitTop, rect);

				rect.X = box.Right;
				yield return CreateAdornment(HitTestPoints.HitUpperRight, rect);

				// Only the top part gets the grab handle, so the whole box is moved from its top
				// section.
				yield return CreateGrabAdorner();
			}
			else if (_controlPart == CrossControlViewPart.Bottom)
			{
				// The bottom part puts its handles just below the bottom edge, mirroring the top
				// part.
				rect.Y = box.Bottom;

				rect.X = box.X - AdornmentDimensions.Width;
				yield return CreateAdornment(HitTestPoints.HitLowerLeft, rect);

				rect.X = box.Left + ( box.Width - AdornmentDimensions.Width )/2f;
				yield return CreateAdornment(HitTestPoints.HitBottom, rect);

				rect.X = box.Right;
				yield return CreateAdornment(HitTestPoints.HitLowerRight, rect);
			}

			rect.X = box.X - AdornmentDimensions.Width;
			// Every part, including middle, gets left and right handles, vertically centred on its
			// own slice; box.Height / 2 is integer division.
			rect.Y = box.Height / 2 + box.Top - AdornmentDimensions.Height / 2f;
			yield return CreateAdornment(HitTestPoints.HitLeft, rect);

			rect.X = box.Right;
			yield return CreateAdornment(HitTestPoints.HitRight, rect);

		}

		protected override void GetSectionRect(out RectangleF bounds, out Rectangle outerBounds)
		{
			GetSectionRectImpl(Surface, ControlItem, out bounds, out outerBounds);
		}

		/// <summary>
		/// Unions the rectangles of every section the control spans, each being print width by
		/// section height converted to designer coordinates. outerBounds keeps that union and
		/// bounds is its report-space equivalent; with no sections both stay empty.
		/// </summary>
		internal static void GetSectionRectImpl(SectionSurface surface, IControlItem control, out RectangleF bounds, out Rectangle outerBounds)
		{
			var sections = surface.DesignSurfaceView.GetSectionViews(control);
			var outer = Rectangle.Empty;
			foreach (var s in sections)
			{
				var bound = new RectangleF(0, 0, s.Report.PrintWidth, s.Section.Height);
				var section = s.ToDesigner(bound);
				outer = outer.IsEmpty ? section : Rectangle.Union(outer, section);
			}
			bounds = surface.ToReport(outer);
			outerBounds = outer;
		}

		/// <summary>
		/// Orders the surface and its complementary section by their index in the design view's
		/// items so the earlier one is upper. It then maps the rectangle's corners to designer
		/// coordinates and clamps the top Y into the upper section and the bottom Y into the lower
		/// section. X is not clamped, and the upper section is always returned.
		/// </summary>
		internal static void ToDesigner(SectionSurface surface, Rectangle bounds, out SectionSurface section, out Rectangle outer)
		{
			if(surface == null)
				throw new ArgumentNullException(nameof(surface));

			var upperSection = surface;
			var lowerSection = upperSection.GetComplementarySection();

			var surfaces = surface.DesignSurfaceView.Items;
			if (surfaces.IndexOf(lowerSection) < surfaces.IndexOf(upperSection))
			{
				var tmp = upperSection;
				upperSection = lowerSection;
				lowerSection = tmp;
			}
			var start = bounds.Location;
			var end = start + bounds.Size;
			var topLeft = surface.LocalToDesigner(start);
			var bottomRight = surface.LocalToDesigner(end);

			topLeft.Y = Math.Min(Math.Max(topLeft.Y, upperSection.Bounds.Top), upperSection.Bounds.Bottom);
			bottomRight.Y = Math.Min(Math.Max(bottomRight.Y, lowerSection.Bounds.Top), lowerSection.Bounds.Bottom);

			section = upperSection;
			outer = BehaviorsImpl.GetBoundingRectangle(topLeft, bottomRight);

		}
		/// <summary>
		/// Same clamping as ToDesigner, but done in report coordinates by converting both sections'
		/// bounds to report space instead of converting the rectangle.
		/// </summary>
		internal static void ToReportNormalize(SectionSurface surface, RectangleF bounds, out SectionSurface section, out RectangleF outer)
		{
			if (surface == null)
				throw new ArgumentNullException(nameof(surface));

			var upperSection = surface;
			var lowerSection = upperSection.GetComplementarySection();

			var surfaces = surface.DesignSurfaceView.Items;
			if (surfaces.IndexOf(lowerSection) < surfaces.IndexOf(upperSection))
			{
				var tmp = upperSection;
				upperSection = lowerSection;
				lowerSection = tmp;
			}

			var start = bounds.Location;
			var end = start + bounds.Size;

			var startRect = surface.ToReport(upperSection.Bounds);
			var endRect = surface.ToReport(lowerSection.Bounds);

			start.Y = Math.Min(Math.Max(start.Y, startRect.Top), startRect.Bottom);
			end.Y = Math.Min(Math.Max(end.Y, endRect.Top), endRect.Bottom);

			section = upperSection;
			outer = BehaviorsImpl.GetBoundingRectangle(start, end);
		}
		public override IEnumerable<GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer.DecorationItem> GetDecorations(PointF start, PointF end)
		{
			// The dragged rectangle is first normalized and clamped to the section pair, so the
			// preview outline and dimension lines match where the box can really land.
			var outer = BehaviorsImpl.GetBoundingRectangle(start, end);
			SectionSurface section;
			ToReportNormalize(Surface, outer, out section, out var bounds);
			
			yield return new BoundsRectangle(Surface.ToDesigner(bounds));

			if (GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2.ShowDimensionLines)
				foreach (var element in GetDimensionHelperDecorations(HitTestPoints.HitLowerRight, bounds))
					yield return element;
		}

		public override IEnumerable<SnapPoint> GetMovingPoints(HitTestPoints adorner)
		{
			var res = new List<SnapPoint>();

			var isTopPoint = adorner == HitTestPoints.HitTop || adorner == HitTestPoints.HitUpperLeft || adorner == HitTestPoints.HitUpperRight;
			var isBottomPoint = adorner == HitTestPoints.HitBottom || adorner == HitTestPoints.HitLowerLeft || adorner == HitTestPoints.HitLowerRight;

			// Handles that do not belong to this view's part yield an empty list, and a middle
			// part never yields points, so only the top and bottom views contribute snapping.
			if ((isTopPoint && _controlPart != CrossControlViewPart.Top) || (isBottomPoint && _controlPart != CrossControlViewPart.Bottom)
																						   || (_controlPart == CrossControlViewPart.Middle))
				return res;

			// The cast throws if the control item is not a CrossSectionBoxControlItem. Start is
			// used as the top-left corner and End as the bottom-right.
			var item = (CrossSectionBoxControlItem)ControlItem;
			var start = item.Start;
			var end = item.End;

			switch (adorner)
			{
				// An edge handle yields both corners of that edge, tagged with the edge's snap
				// line type.
				case HitTestPoints.HitTop:
					res.Add(new SnapPoint(SnapLineType.BoundTop, start));
					res.Add(new SnapPoint(SnapLineType.BoundTop, new PointF(end.X, start.Y)));
					break;
				case HitTestPoints.HitBottom:
					res.Add(new SnapPoint(SnapLineType.BoundBottom, new PointF(start.X, end.Y)));
					res.Add(new SnapPoint(SnapLineType.BoundBottom, end));
					break;
				case HitTestPoints.HitLeft:
					res.Add(new SnapPoint(SnapLineType.BoundLeft, start));
					res.Add(new SnapPoint(SnapLineType.BoundLeft, new PointF(start.X, end.Y)));
					break;
				case HitTestPoints.HitRight:
					res.Add(new SnapPoint(SnapLineType.BoundRight, new PointF(end.X, start.Y)));
					res.Add(new SnapPoint(SnapLineType.BoundRight, end));
					break;
				// A corner handle yields the same corner twice, once for each edge that meets
				// there, so it can snap on either axis.
				case HitTestPoints.HitUpperLeft:
					res.Add(new SnapPoint(SnapLineType.BoundTop, start));
					res.Add(new SnapPoint(SnapLineType.BoundLeft, start));
					break;
				case HitTestPoints.HitLowerLeft:
					res.Add(new SnapPoint(SnapLineType.BoundBottom, new PointF(start.X, end.Y)));
					res.Add(new SnapPoint(SnapLineType.BoundLeft, new PointF(start.X, end.Y)));
					break;
				case HitTestPoints.HitUpperRight:
					res.Add(new SnapPoint(SnapLineType.BoundTop, new PointF(end.X, start.Y)));
					res.Add(new SnapPoint(SnapLineType.BoundRight, new PointF(end.X, start.Y)));
					break;
				case HitTestPoints.HitLowerRight:
					res.Add(new SnapPoint(SnapLineType.BoundBottom, end));
					res.Add(new SnapPoint(SnapLineType.BoundRight, end));
					break;
				// Move recurses into the two corners of this view's own part. Those calls pass the
				// part filter, so four points result.
				case HitTestPoints.HitMove:
					if (_controlPart == CrossControlViewPart.Top)
					{
						res.AddRange(GetMovingPoints(HitTestPoints.HitUpperLeft));
						res.AddRange(GetMovingPoints(HitTestPoints.HitUpperRight));
					}
					else if (_controlPart == CrossControlViewPart.Bottom)
					{
						res.AddRange(GetMovingPoints(HitTestPoints.HitLowerLeft));
						res.AddRange(GetMovingPoints(HitTestPoints.HitLowerRight));
					}
					break;
				// Start and end point handles produce no snap points.
				case HitTestPoints.HitPointStart:
				case HitTestPoints.HitPointEnd:
					break;
				default:
					// Any other handle value is rejected, so new handle kinds must be added to
					// this switch.
					throw new InvalidEnumArgumentException("Value is not valid for calculating moving points");
			}

			return res.AsReadOnly();
		}

		public override IEnumerable<SnapPoint> GetFixedPoints()
		{
			// Fixed points are the move points of this part, which gives four for top or bottom
			// and none for middle.
			return GetMovingPoints(HitTestPoints.HitMove);
		}

		/// <summary>
		/// Index 0 is tested first, so a control spanning a single section resolves to Top. With
		/// three section views, index 1 gives Middle and index 2 gives Bottom; a surface not in the
		/// list gives None.
		/// </summary>
		internal static CrossControlViewPart ResolvePart(IControlItem item, SectionSurface surface)
		{
			var views = new List<SectionSurface>(surface.DesignSurfaceView.GetSectionViews(item));
			var surfaceIndex = views.IndexOf(surface);

			if (surfaceIndex < 0)
				return CrossControlViewPart.None;

			if (surfaceIndex == 0)
				return CrossControlViewPart.Top;
			if (surfaceIndex == views.Count - 1)
				return CrossControlViewPart.Bottom;
			return CrossControlViewPart.Middle;
		}
	}
}
