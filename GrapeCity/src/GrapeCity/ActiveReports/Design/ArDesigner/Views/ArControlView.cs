/*
 * Draws a report control on the section designer surface and works out how the mouse interacts
 * with it. It renders the control's content and border, and its eight sizing handles plus a move
 * grip. It maps mouse points to handle, border or move hits and picks a cursor for each. It also
 * yields drag-time decorations and the snap points used to align edges. Sizes of handles are
 * divided by the surface zoom. Positions come from `Bounds`, which converts the control's
 * report-unit bounds to surface-local coordinates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.ArDesigner.ControlItems;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.SnapLines;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Views
{
	internal class ArControlView : IControlItemView, ISnapPointProvider
	{
		/// <summary>
		/// One clickable handle: the hit code it reports, its rectangle in surface-local
		/// coordinates, and a callback that paints it with the given inner and outer brushes.
		/// </summary>
		protected struct Adornment
		{
			public readonly HitTestPoints HitTestPoints;

			public readonly RectangleF Bounds;

			private readonly Action<IRenderContext, Brush, Brush> _render;

			public Adornment(HitTestPoints hitTestPoints, RectangleF bounds, Action<IRenderContext, Brush, Brush> renderer)
			{
				this.HitTestPoints = hitTestPoints;
				Bounds = bounds;
				// Render calls the delegate unconditionally, so a handle without a painter is
				// rejected here.
				_render = renderer ?? throw new ArgumentNullException("renderer");
			}

			public void Render(IRenderContext context, Brush innerBrush, Brush outerBrush)
			{
				_render(context, innerBrush, outerBrush);
			}
		}

		protected static readonly Size AdornmentDimensionsDefaults = DpiScaler.ScaleToCurrentDpi(new Size(6, 6));

		/// <summary>
		/// Grip image for the move handle, scaled to 15x15 at the current DPI; it is drawn at this
		/// pixel size regardless of zoom.
		/// </summary>
		private static readonly Image GrabHandleImage = DpiScaler.ScaleToCurrentDpi((Image)ImageHelper2.MakeTransparentCopy((Image)CommonResources.BandedListSelection), new Size(15, 15));

		private readonly IControlItem _controlItem;

		private readonly SectionSurface _sectionSurface;

		/// <summary>
		/// Horizontal offset of the grip from the control's left edge, in screen pixels; divided by
		/// Zoom when placed on the surface.
		/// </summary>
		private readonly int _grabHandleOffset = DpiScaler.Scale(6, DpiScaler.ScalingFactor.Width);

		public virtual IControlItem ControlItem => _controlItem;

		public virtual SectionSurface Surface => _sectionSurface;

		protected SizeF AdornmentDimensions
		{
			get
			{
				// Dividing by Zoom keeps handles the same on-screen size once drawing is scaled by
				// Zoom: at zoom 2 a 6x6 default becomes 3x3 surface units.
				float num = 1f / _sectionSurface.Zoom;
				return new SizeF(num * (float)AdornmentDimensionsDefaults.Width, num * (float)AdornmentDimensionsDefaults.Height);
			}
		}

		public ArControlView(SectionSurface sectionSurface, IControlItem controlItem)
		{
			_sectionSurface = sectionSurface ?? throw new ArgumentNullException("sectionSurface");
			_controlItem = controlItem ?? throw new ArgumentNullException("controlItem");
		}

		/// <summary>
		/// Handles sit just outside the corners and centred on each edge. For Bounds (10,20,40,30)
		/// and 6x6 handles, upper-left is (4,14,6,6), top is at X = 10+(40-6)/2 = 27, upper-right
		/// at X = 50, left at Y = 20+(30-6)/2 = 32. The order matters: AdornmentHitTest returns the
		/// first match, so the grip, yielded last, loses any overlap.
		/// </summary>
		protected virtual IEnumerable<Adornment> GetAdornments()
		{
			Rectangle viewBounds = Bounds;
			RectangleF adornmentBounds = new RectangleF(viewBounds.X - AdornmentDimensions.Width, viewBounds.Y - AdornmentDimensions.Height, AdornmentDimensions.Width, AdornmentDimensions.Height);
			yield return CreateAdornment(HitTestPoints.HitUpperLeft, adornmentBounds);
			adornmentBounds.X = (float)viewBounds.Left + ((float)viewBounds.Width - AdornmentDimensions.Width) / 2f;
			yield return CreateAdornment(HitTestPoints.HitTop, adornmentBounds);
			adornmentBounds.X = viewBounds.Right;
			yield return CreateAdornment(HitTestPoints.HitUpperRight, adornmentBounds);
			adornmentBounds.X = (float)viewBounds.X - AdornmentDimensions.Width;
			adornmentBounds.Y = (float)viewBounds.Bottom;
			yield return CreateAdornment(HitTestPoints.HitLowerLeft, adornmentBounds);
			adornmentBounds.X = (float)viewBounds.Left + ((float)viewBounds.Width - AdornmentDimensions.Width) / 2f;
			yield return CreateAdornment(HitTestPoints.HitBottom, adornmentBounds);
			adornmentBounds.X = viewBounds.Right;
			yield return CreateAdornment(HitTestPoints.HitLowerRight, adornmentBounds);
			adornmentBounds.X = (float)viewBounds.X - AdornmentDimensions.Width;
			adornmentBounds.Y = (float)viewBounds.Y + ((float)viewBounds.Height - AdornmentDimensions.Height) / 2f;
			yield return CreateAdornment(HitTestPoints.HitLeft, adornmentBounds);
			adornmentBounds.X = viewBounds.Right;
			yield return CreateAdornment(HitTestPoints.HitRight, adornmentBounds);
			yield return CreateGrabAdorner();
		}

		protected Adornment CreateGrabAdorner()
		{
			// The grip's hit box starts the offset right of the left edge and is centred
			// vertically on the top handle row; all pixel sizes are divided by Zoom to get surface
			// units.
			Rectangle rectangle = new Rectangle((int)((float)Bounds.X + (float)_grabHandleOffset / _sectionSurface.Zoom), (int)((float)Bounds.Y - AdornmentDimensions.Height / 2f - (float)GrabHandleImage.Height / 2f / _sectionSurface.Zoom), (int)((float)GrabHandleImage.Width / _sectionSurface.Zoom), (int)((float)GrabHandleImage.Height / _sectionSurface.Zoom));
			return new Adornment(HitTestPoints.HitMove, rectangle, delegate(IRenderContext context, Brush brush1, Brush brush2)
			{
				// The zoom scale is undone temporarily so the image is drawn pixel-for-pixel,
				// which is why coordinates are multiplied by Zoom; Restore puts the transform back
				// for later drawing.
				GraphicsState transState = context.Graphics.Save();
				context.Graphics.ScaleTransform(1f / _sectionSurface.Zoom, 1f / _sectionSurface.Zoom);
				context.Graphics.DrawImageUnscaled(GrabHandleImage, (int)((float)Bounds.Left * _sectionSurface.Zoom + 10f), (int)((float)Bounds.Top * _sectionSurface.Zoom - AdornmentDimensions.Height * _sectionSurface.Zoom / 2f - (float)GrabHandleImage.Height / 2f));
				context.Graphics.Restore(transState);
			});
		}

		public virtual List<RectangleF> AdornmentBoundsCollection
		{
			get
			{
				// A new list is built on each read, so repeated reads enumerate the adornments
				// again.
				List<RectangleF> adornmentCollection = new List<RectangleF>();
				EnumerableExtensions3.ForEach(GetAdornments(), delegate(Adornment a)
				{
					adornmentCollection.Add(a.Bounds);
				});
				return adornmentCollection;
			}
		}

		protected Adornment CreateAdornment(HitTestPoints hitTestPoints, RectangleF adornmentBounds)
		{
			// The bounds are copied into a local so the paint callback uses the rectangle as it
			// was when the handle was created.
			RectangleF bounds = adornmentBounds;
			float zoomFactor = 1f / _sectionSurface.Zoom;
			return new Adornment(hitTestPoints, bounds, delegate(IRenderContext context, Brush innerBrush, Brush outerBrush)
			{
				RectangleF drawRect = bounds;
				context.Graphics.FillRectangle(outerBrush, drawRect);
				// Shrinking by 1/Zoom per side leaves an outer-brush ring one screen pixel wide
				// around the inner fill.
				drawRect.Inflate(0f - zoomFactor, 0f - zoomFactor);
				context.Graphics.FillRectangle(innerBrush, drawRect);
			});
		}

		public virtual void Render(IRenderContext renderingContext)
		{
			Graphics graphics = renderingContext.Graphics;
			Rectangle bounds = Bounds;
			// Controls outside the current clip are skipped entirely.
			if (!graphics.IsVisible(bounds))
			{
				return;
			}
			graphics.DrawRectangle(Pens.LightGray, bounds);
			ARControl arControl = ControlItem.ReportItem;
			// Content is drawn at PointF.Empty, in the surface's current coordinate space, using
			// the report's compatibility mode and font resolver; the surface must implement
			// IARControlSite or the cast throws.
			ControlDrawExtensions.Draw(arControl, (IARControlSite)Surface, new GraphicsCache(renderingContext.Graphics), PointF.Empty, _sectionSurface.Report.CompatibilityMode, _sectionSurface.Report.FontResolver);
			// InputField controls get no border from BorderRenderer here.
			if (!(arControl is InputField))
			{
				BorderRenderer.Render(arControl.Border, graphics, ControlItem.Bounds);
			}
		}

		public void RenderAdornments(IRenderContext renderingContext, bool selected)
		{
			IRenderContext renderingContext2 = renderingContext;
			// Pen width and dash length of 1/Zoom give a one-pixel dotted frame at any zoom.
			float zoomFactor = 1f / _sectionSurface.Zoom;
			RectangleF selectionFrameBounds = SelectionFrameBounds;
			if (!selectionFrameBounds.IsEmpty)
			{
				using (Pen pen = new Pen(Color.Black)
				{
					Width = zoomFactor,
					DashPattern = new float[2]
					{
						zoomFactor,
						zoomFactor
					}
				})
				{
					renderingContext2.Graphics.DrawRectangle(pen, selectionFrameBounds.X, selectionFrameBounds.Y, selectionFrameBounds.Width, selectionFrameBounds.Height);
				}
			}
			// Selected controls get black-framed white handles; unselected ones get the inverse.
			Brush outerBrush = (selected ? Brushes.Black : Brushes.White);
			Brush innerBrush = (selected ? Brushes.White : Brushes.Black);
			EnumerableExtensions3.ForEach(GetAdornments(), delegate(Adornment a)
			{
				a.Render(renderingContext2, innerBrush, outerBrush);
			});
		}

		/// <summary>
		/// Inflating by half a handle size puts the dotted frame through the centres of the
		/// handles.
		/// </summary>
		protected virtual RectangleF SelectionFrameBounds => RectangleF.Inflate((RectangleF)Bounds, AdornmentDimensions.Width / 2f, AdornmentDimensions.Height / 2f);

		/// <summary>
		/// The point must be in the same surface-local coordinates as Bounds.
		/// </summary>
		public virtual HitTestPoints HitTest(Point point)
		{
			RectangleF rectangle = (RectangleF)Bounds;
			int x = point.X;
			int y = point.Y;
			// The outer test area is Bounds grown by a full handle size on each side, so it covers
			// the handles.
			rectangle.Inflate(AdornmentDimensions);
			if (!rectangle.Contains(x, y))
			{
				return HitTestPoints.HitNull;
			}
			HitTestPoints hitTestPoints = AdornmentHitTest(point);
			// Any result other than zero from the handle test wins over the border and body
			// checks.
			if (hitTestPoints != 0)
			{
				return hitTestPoints;
			}
			RectangleF innerRect = rectangle;
			// The inner rectangle is Bounds shrunk by one handle size per side. With Bounds
			// (10,20,40,30) and 6x6 handles, outer is (4,14,52,42) and inner is (16,26,28,18). A
			// point at (12,40) lies in the band between them, giving HitBorder.
			innerRect.Inflate(-AdornmentDimensions.Width * 2f, -AdornmentDimensions.Height * 2f);
			if (!innerRect.Contains(x, y))
			{
				return HitTestPoints.HitBorder;
			}
			return HitTestPoints.HitMove;
		}

		public virtual HitTestPoints AdornmentHitTest(Point point)
		{
			foreach (Adornment adornment in GetAdornments())
			{
				if (adornment.Bounds.Contains(point.X, point.Y))
				{
					return adornment.HitTestPoints;
				}
			}
			return HitTestPoints.HitNull;
		}

		/// <summary>
		/// Opposite corners share a diagonal resize cursor and opposite edges share a straight one.
		/// Move gets the four-way cursor, and every other value, HitBorder included, keeps the
		/// default.
		/// </summary>
		public virtual Cursor GetCursor(HitTestPoints testResult)
		{
			Cursor cursor = Cursors.Default;
			switch (testResult)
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
		/// Used while a rectangle is dragged out between two report-unit points: yields the outline
		/// in designer coordinates and, when the grid setting allows, dimension helpers measured as
		/// if the lower-right corner were moving.
		/// </summary>
		public virtual IEnumerable<DecorationItem> GetDecorations(PointF start, PointF end)
		{
			RectangleF boundingBox = BehaviorsImpl.GetBoundingRectangle(start, end);
			yield return new BoundsRectangle(_sectionSurface.ToDesigner(boundingBox));
			if (GridSettings2.ShowDimensionLines)
			{
				foreach (DecorationItem item in GetDimensionHelperDecorations(HitTestPoints.HitLowerRight, boundingBox))
				{
					yield return item;
				}
			}
		}

		protected virtual void GetSectionRect(out RectangleF report, out Rectangle designer)
		{
			// The section is taken as starting at the origin, as wide as the report's print width
			// and as tall as the section, in report units.
			report = new RectangleF(0f, 0f, _sectionSurface.Report.PrintWidth, _sectionSurface.Section.Height);
			designer = _sectionSurface.ToDesigner(report);
		}

		public virtual IEnumerable<DecorationItem> GetDecorations(HitTestPoints hitTestPoints, SizeF delta, DecorationViewOptions options)
		{
			// The control item computes where its bounds would be after applying delta through the
			// given handle; the flags then choose whether the outline, helper lines or both are
			// yielded.
			RectangleF newBounds = ControlItem.AdjustNewBounds(hitTestPoints, delta);
			if ((options & DecorationViewOptions.Boundaries) != 0)
			{
				Rectangle newViewBounds = _sectionSurface.ToDesigner(newBounds);
				yield return new BoundsRectangle(newViewBounds);
			}
			if ((options & DecorationViewOptions.DimensionLines) != 0)
			{
				foreach (DecorationItem item in GetDimensionHelperDecorations(hitTestPoints, newBounds))
				{
					yield return item;
				}
			}
		}

		protected IEnumerable<DecorationItem> GetDimensionHelperDecorations(HitTestPoints hitTestPoints, RectangleF newBounds)
		{
			GetSectionRect(out var sectionReportRect, out var sectionDesignerRect);
			Rectangle newViewBounds = _sectionSurface.ToDesigner(newBounds);
			// Helper lines are produced only when the layout mode enables them and the proposed
			// bounds still overlap the section.
			if ((GridSettings2.LayoutMode & LayoutMode.DimHelperLines) != 0 && sectionReportRect.IntersectsWith(newBounds))
			{
				LocationHelperType helperLinesToShow = DecorationHelper.GetHelperLinesToShow(hitTestPoints, sectionReportRect, newBounds);
				if (ControlItem is CrossSectionControlItem)
				{
					// Cross-section controls never show the section Y-axis helper lines (the distances to the section top and bottom).
					helperLinesToShow &= ~(LocationHelperType.Top | LocationHelperType.Bottom);
				}
				// The glyph is skipped when no helper line is left to show.
				if (helperLinesToShow != 0)
				{
					yield return new ControlLocationGlyph(helperLinesToShow)
					{
						CtlRect = newBounds,
						CtlViewRect = newViewBounds,
						SectionRect = sectionReportRect,
						SectionViewRect = sectionDesignerRect,
						BackColor = _sectionSurface.Section.BackColor
					};
				}
			}
		}

		/// <summary>
		/// The control's report-unit bounds converted to this surface's local coordinates; every
		/// handle, hit test and frame is derived from it.
		/// </summary>
		public virtual Rectangle Bounds => Surface.ReportToLocal(ControlItem.Bounds);

		public virtual IEnumerable<SnapPoint> GetMovingPoints(HitTestPoints testPoint)
		{
			// An edge handle yields both endpoints of that edge. A corner handle yields the corner
			// point twice, tagged once for each of its two edges.
			List<SnapPoint> snapPoints = new List<SnapPoint>();
			RectangleF reportBounds = _controlItem.Bounds;
			switch (testPoint)
			{
			case HitTestPoints.HitTop:
				snapPoints.Add(new SnapPoint(SnapLineType.BoundTop, reportBounds.Location));
				snapPoints.Add(new SnapPoint(SnapLineType.BoundTop, new PointF(reportBounds.Right, reportBounds.Top)));
				break;
			case HitTestPoints.HitBottom:
				snapPoints.Add(new SnapPoint(SnapLineType.BoundBottom, new PointF(reportBounds.Left, reportBounds.Bottom)));
				snapPoints.Add(new SnapPoint(SnapLineType.BoundBottom, new PointF(reportBounds.Right, reportBounds.Bottom)));
				break;
			case HitTestPoints.HitLeft:
				snapPoints.Add(new SnapPoint(SnapLineType.BoundLeft, reportBounds.Location));
				snapPoints.Add(new SnapPoint(SnapLineType.BoundLeft, new PointF(reportBounds.Left, reportBounds.Bottom)));
				break;
			case HitTestPoints.HitRight:
				snapPoints.Add(new SnapPoint(SnapLineType.BoundRight, new PointF(reportBounds.Right, reportBounds.Top)));
				snapPoints.Add(new SnapPoint(SnapLineType.BoundRight, new PointF(reportBounds.Right, reportBounds.Bottom)));
				break;
			case HitTestPoints.HitUpperLeft:
				snapPoints.Add(new SnapPoint(SnapLineType.BoundLeft, ConvertToSectionPoint(new PointF(0f, 0f))));
				snapPoints.Add(new SnapPoint(SnapLineType.BoundTop, ConvertToSectionPoint(new PointF(0f, 0f))));
				break;
			case HitTestPoints.HitLowerLeft:
				snapPoints.Add(new SnapPoint(SnapLineType.BoundBottom, ConvertToSectionPoint(new PointF(0f, reportBounds.Height))));
				snapPoints.Add(new SnapPoint(SnapLineType.BoundLeft, ConvertToSectionPoint(new PointF(0f, reportBounds.Height))));
				break;
			case HitTestPoints.HitUpperRight:
				snapPoints.Add(new SnapPoint(SnapLineType.BoundTop, ConvertToSectionPoint(new PointF(reportBounds.Width, 0f))));
				snapPoints.Add(new SnapPoint(SnapLineType.BoundRight, ConvertToSectionPoint(new PointF(reportBounds.Width, 0f))));
				break;
			case HitTestPoints.HitLowerRight:
				// ConvertToSectionPoint adds the control's location to an offset, so (Width,
				// Height) becomes the bottom-right corner: location (10,20) and size (40,30) give
				// (50,50).
				snapPoints.Add(new SnapPoint(SnapLineType.BoundRight, ConvertToSectionPoint(new PointF(reportBounds.Width, reportBounds.Height))));
				snapPoints.Add(new SnapPoint(SnapLineType.BoundBottom, ConvertToSectionPoint(new PointF(reportBounds.Width, reportBounds.Height))));
				break;
			case HitTestPoints.HitMove:
				// Moving the whole control snaps with all eight edge points.
				return GetFixedPoints();
			case HitTestPoints.HitPointStart:
			case HitTestPoints.HitPointEnd:
				// Line-endpoint handles produce an empty list; any unlisted hit value throws.
				break;
			default:
				throw new InvalidEnumArgumentException("Value is not valid for calculating moving points");
			}
			return snapPoints.AsReadOnly();
		}

		/// <summary>
		/// Two endpoints for each of the four edges, each tagged with its edge type.
		/// </summary>
		public virtual IEnumerable<SnapPoint> GetFixedPoints()
		{
			RectangleF reportBounds = _controlItem.Bounds;
			return new SnapPoint[]
			{
				new SnapPoint(SnapLineType.BoundTop, reportBounds.Location),
				new SnapPoint(SnapLineType.BoundTop, new PointF(reportBounds.Right, reportBounds.Top)),
				new SnapPoint(SnapLineType.BoundBottom, new PointF(reportBounds.Left, reportBounds.Bottom)),
				new SnapPoint(SnapLineType.BoundBottom, new PointF(reportBounds.Right, reportBounds.Bottom)),
				new SnapPoint(SnapLineType.BoundLeft, reportBounds.Location),
				new SnapPoint(SnapLineType.BoundLeft, new PointF(reportBounds.Left, reportBounds.Bottom)),
				new SnapPoint(SnapLineType.BoundRight, new PointF(reportBounds.Right, reportBounds.Top)),
				new SnapPoint(SnapLineType.BoundRight, new PointF(reportBounds.Right, reportBounds.Bottom))
			};
		}

		protected PointF ConvertToSectionPoint(PointF point)
		{
			return point + new SizeF(_controlItem.Bounds.Location);
		}

		/// <summary>
		/// Leaves the surface null, so Surface returns null. Any member that reads Zoom or Report,
		/// such as AdornmentDimensions, Bounds or Render, throws NullReferenceException on such a
		/// view.
		/// </summary>
		private ArControlView(IControlItem controlItem)
		{
			if (controlItem == null)
			{
				throw new ArgumentNullException("controlItem");
			}
			_sectionSurface = null;
			_controlItem = controlItem;
		}

		internal static ArControlView CreateViewWithNullSurface(IControlItem controlItem)
		{
			return new ArControlView(controlItem);
		}
	}
}
