using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDefinitionDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	/// <summary>
	/// Common interface for activereports SelectionGlyph.
	/// Handles rendering of glyph.  Glyphs do hit testing based on a point
	/// provided by BehaviorService. To interact with behavior the glyph also
	/// can provide a behavior component for notification of mouse events.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class Glyph : ISectionSnapPointsProvider, ISnapPointsProvider
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Glyph"/> class.
		/// </summary>
		/// <param name="behavior">Defines the behavior for this glyph.</param>
		protected Glyph(Behavior behavior)
		{
			Behavior = behavior;
		}

		#region Properties

		/// <summary>
		/// Gets the behavior associated with this glyph.
		/// </summary>
		public virtual Behavior Behavior { get; protected set; }

		/// <summary>
		/// Gets the bounds of the glyph.
		/// </summary>
		public virtual Rectangle Bounds => default(Rectangle);
		/// <summary>
		/// Defaults to false; a subclass overrides this only when its glyph may be drawn without
		/// filling the background.
		/// </summary>
		internal virtual bool CanBeTransparent => false;

		/// <summary>
		/// Gets the Bounds of the Control. (E.g. for Moving a Control)
		/// </summary>
		protected internal virtual Rectangle ControlBounds => Bounds;

		/// <summary>
		/// Selection hit testing falls back to the general hit test unless a subclass needs a
		/// different cursor for selection.
		/// </summary>
		internal virtual Cursor GetHitSelectionTest(Point point)
		{
			return GetHitTest(point);
		}

		/// <summary>
		/// The base glyph reports no handle under any point, so a caller gets HitNull and does not
		/// start a move or resize.
		/// </summary>
		internal virtual HitTestPoints GetHitTestPoints(Point point)
		{
			return HitTestPoints.HitNull;
		}

		/// <summary>
		/// Gets the component associated with this glyph.
		/// </summary>
		public virtual IComponent Component => null;

		/// <summary>
		/// By default the whole glyph maps to its component, whatever point is given.
		/// </summary>
		internal virtual object GetObjectAtPoint(Point point)
		{
			return Component;
		}

		#endregion Properties

		#region Methods
		/// <summary>
		/// Determines whether the glyph represents a selection container.
		/// </summary>
		/// <returns><see langword="true"/> if the glyph represents selection container; otherwise, <see langword="false"/>.</returns>
		/// <param name="eventArgs">A <see cref="PaintEventArgs"/> that defines event data.</param>
		protected bool PaintSelectionOnly(PaintEventArgs eventArgs)
		{
			// With no event data there is nothing to paint against, so the call is not treated as
			// a selection-only paint.
			if (eventArgs == null)
				return false;

			// An empty clip rectangle is read as a request to draw only the selection marks, not
			// the item content.
			return eventArgs.ClipRectangle.IsEmpty;
		}

		/// <summary>
		/// The drag frame goes on first and the ruler shadow after it, so both reflect the same
		/// bounds during a drag.
		/// </summary>
		internal virtual void DrawDragged(Rectangle bounds)
		{
			DrawDragged(Component, bounds);
			DrawShadow(bounds);
		}

		internal static void DrawDragged(IComponent component, Rectangle bounds)
		{
			// Component must not be null here; only a missing Site is tolerated, and then nothing
			// is drawn.
			IServiceProvider serviceProvider = component.Site;
			var decorationManager = serviceProvider != null ? serviceProvider.GetService(typeof (Win.Internal.DecorationManager)) as Win.Internal.DecorationManager : null;
			if (decorationManager != null)
			{
				// The frame is added behind the other decorations so it does not hide the dragged
				// item.
				decorationManager.AddBehind(new Win.Internal.DragFrame(bounds));
			}
		}

		internal virtual void DrawShadow(Rectangle bounds)
		{
			DrawShadow(Component, bounds);
		}

		internal static void DrawShadow(IComponent component, Rectangle bounds)
		{
			// Without a site or a ruler service the shadow is skipped without an error.
			IServiceProvider serviceProvider = component.Site;
			var ruler = serviceProvider != null ? serviceProvider.GetService(typeof (Ruler)) as Ruler : null;
			if (ruler != null)
			{
				ruler.AddShadow(bounds);
			}
		}

		/// <summary>
		/// Gets the background brush.
		/// </summary>
		protected Brush BackgroundBrush
		{
			get
			{
				// Falls back to the system window brush when the designer is not a report designer
				// or has no brush of its own.
				var reportComponentDesigner = ComponentDesigner as ReportComponentDesigner;

				return reportComponentDesigner != null && reportComponentDesigner.BackgroundBrush != null
					? reportComponentDesigner.BackgroundBrush
					: SystemBrushes.Window;
			}
		}

		/// <summary>
		/// Compiled only in DEBUG builds; in release builds the call and its argument evaluation
		/// are removed.
		/// </summary>
		[Conditional("DEBUG")]
		private void DoHitTest(Point point)
		{
			var cursor = GetHitTest(point);
			bool isMiss = cursor == null;
		}

		#region ISectionSnapPointsProvider Members

		/// <summary>
		/// Gets a <see cref="Rectangle"/> that defines the clipping bounds of the glyph.
		/// </summary>
		public virtual Rectangle ClipBounds
		{
			get
			{
				// Rectangle is a value type, so widening this copy leaves Bounds unchanged.
				Rectangle rectangle = Bounds;
				// One extra pixel on each side takes in the right and bottom edge lines, which a
				// pen draws just outside the rectangle area. For example, bounds 10,10,100x50 give
				// a clip of 10,10,101x51.
				rectangle.Width += 1;
				rectangle.Height += 1;
				return rectangle;
			}
		}
		/// <summary>
		/// Gets the <see cref="Region"/> that bounds the glyph area.
		/// </summary>
		public virtual Region ClipRegion => new Region(ClipBounds);

		/// <summary>
		/// Gets the GUID that identifies the designer (trigger or action) to display during the current context.
		/// </summary>
		/// <remarks>base implementation</remarks>
		public virtual System.Guid UIContext => UIContexts.DefaultUIContext;

		/// <summary>
		/// Gets the bounds of the component in grid units.
		/// </summary>
		/// <returns><see cref="RectangleF"/> value in twips</returns>
		internal virtual RectangleF GetComponentBoundsAsTwips()
		{
			// Anything other than a report designer has no report coordinates, so an empty
			// rectangle is returned.
			if (!(ComponentDesigner is ReportComponentDesigner reportComponentDesigner)) return default(RectangleF);
			// The report offset moves item-local twips into report coordinates, so snap points
			// from different items can be compared.
			var reportOffset = reportComponentDesigner.GetReportOffset();

			return new RectangleF(reportComponentDesigner.ComponentLeft.ToTwips() + reportOffset.Width,
				reportComponentDesigner.ComponentTop.ToTwips() + reportOffset.Height,
				reportComponentDesigner.ComponentWidth.ToTwips(), reportComponentDesigner.ComponentHeight.ToTwips());
		}

		IEnumerable<SnapPoint2> ISnapPointsProvider.GetMovingPoints(HitTestPoints hitTestPoints)
		{
			return GetMovingPoints(hitTestPoints);
		}

		/// <summary>
		/// Returns the moving points of the component.
		/// </summary>
		internal virtual IEnumerable<SnapPoint2> GetMovingPoints(HitTestPoints hitTestPoints)
		{
			var designer = ComponentDesigner as ReportComponentDesigner;
			// ToList gives a list that can be rewritten in place, because the static overload may
			// return a read-only collection.
			var points = GetMovingPoints(hitTestPoints, GetComponentBoundsAsTwips()).ToList();
			if (designer != null)
			{
				for (var i = 0; i < points.Count; i++)
				{
					// Each point gets the designer's item size, so the snapping code can tell
					// which item the point belongs to.
					points[i] = DesignerGridHelpers.SetReportItemSize(points[i], designer);
				}
			}
			return points;
		}

		/// <summary>
		/// Returns the moving points for the specified bounds.
		/// </summary>
		internal static IEnumerable<SnapPoint2> GetMovingPoints(HitTestPoints hitTestPoints, RectangleF bounds)
		{
			var list = new List<SnapPoint2>();
			// Each edge handle gives the two ends of its edge, and each corner gives one point for
			// each of the two edges that meet there. Unlisted values, such as HitNull or
			// HitBorder, give an empty list.
			switch (hitTestPoints)
			{
				case HitTestPoints.HitTop:
					list.Add(new SnapPoint2(SnapLineType.BoundTop, bounds.Location, HitTestPoints.HitTop));
					list.Add(new SnapPoint2(SnapLineType.BoundTop, new PointF(bounds.Right, bounds.Top), HitTestPoints.HitTop));
					break;
				case HitTestPoints.HitBottom:
					list.Add(new SnapPoint2(SnapLineType.BoundBottom, new PointF(bounds.Left, bounds.Bottom), HitTestPoints.HitBottom));
					list.Add(new SnapPoint2(SnapLineType.BoundBottom, new PointF(bounds.Right, bounds.Bottom), HitTestPoints.HitBottom));
					break;
				case HitTestPoints.HitLeft:
					list.Add(new SnapPoint2(SnapLineType.BoundLeft, bounds.Location, HitTestPoints.HitLeft));
					list.Add(new SnapPoint2(SnapLineType.BoundLeft, new PointF(bounds.Left, bounds.Bottom), HitTestPoints.HitLeft));
					break;
				case HitTestPoints.HitRight:
					list.Add(new SnapPoint2(SnapLineType.BoundRight, new PointF(bounds.Right, bounds.Top), HitTestPoints.HitRight));
					list.Add(new SnapPoint2(SnapLineType.BoundRight, new PointF(bounds.Right, bounds.Bottom), HitTestPoints.HitRight));
					break;
				case HitTestPoints.HitUpperLeft:
					list.Add(new SnapPoint2(SnapLineType.BoundLeft, bounds.Location, HitTestPoints.HitUpperLeft));
					list.Add(new SnapPoint2(SnapLineType.BoundTop, bounds.Location, HitTestPoints.HitUpperLeft));
					break;
				case HitTestPoints.HitLowerLeft:
					list.Add(new SnapPoint2(SnapLineType.BoundBottom, new PointF(bounds.Left, bounds.Bottom), HitTestPoints.HitLowerLeft));
					list.Add(new SnapPoint2(SnapLineType.BoundLeft, new PointF(bounds.Left, bounds.Bottom), HitTestPoints.HitLowerLeft));
					break;
				case HitTestPoints.HitUpperRight:
					list.Add(new SnapPoint2(SnapLineType.BoundTop, new PointF(bounds.Right, bounds.Top), HitTestPoints.HitUpperRight));
					list.Add(new SnapPoint2(SnapLineType.BoundRight, new PointF(bounds.Right, bounds.Top), HitTestPoints.HitUpperRight));
					break;
				case HitTestPoints.HitLowerRight:
					list.Add(new SnapPoint2(SnapLineType.BoundRight, new PointF(bounds.Right, bounds.Bottom), HitTestPoints.HitLowerRight));
					list.Add(new SnapPoint2(SnapLineType.BoundBottom, new PointF(bounds.Right, bounds.Bottom), HitTestPoints.HitLowerRight));
					break;
				case HitTestPoints.HitMove:
					// A whole-item move snaps on all eight edge points, the same set the item
					// offers as fixed points.
					return GetFixedPoints(bounds);
			}
			return list.AsReadOnly();
		}

		PointF ISnapPointsProvider.GetMovingPoint(HitTestPoints hitTestPoints)
		{
			return GetMovingPoint(hitTestPoints);
		}

		internal virtual PointF GetMovingPoint(HitTestPoints hitTestPoints)
		{
			// The point returned is the anchor the drag is measured from: the corner or edge start
			// on the side being moved.
			var componentBoundsAsTwips = GetComponentBoundsAsTwips();
			var location = componentBoundsAsTwips.Location;
			switch (hitTestPoints)
			{
				case HitTestPoints.HitRight:
				case HitTestPoints.HitUpperRight:
					// Only X shifts, because the right edge and the upper-right corner both keep
					// the top as their Y.
					location.X += componentBoundsAsTwips.Width;
					break;
				case HitTestPoints.HitBottom:
				case HitTestPoints.HitLowerLeft:
					location.Y += componentBoundsAsTwips.Height;
					break;
				case HitTestPoints.HitLowerRight:
					location.Y += componentBoundsAsTwips.Height;
					location.X += componentBoundsAsTwips.Width;
					break;
				case HitTestPoints.HitLeft:
				case HitTestPoints.HitTop:
				case HitTestPoints.HitUpperLeft:
				case HitTestPoints.HitMove:
					break;
				default:
					// HitBorder and HitNull share the default branch. HitBorder keeps the top-left
					// location, while HitNull and any other value throw.
					if (hitTestPoints != HitTestPoints.HitBorder)
						throw new InvalidEnumArgumentException("hitTestPoints");
					break;
			}
			return location;
		}

		IEnumerable<SnapPoint2> ISnapPointsProvider.GetFixedPoints()
		{
			return GetFixedPoints();
		}

		internal virtual IEnumerable<SnapPoint2> GetFixedPoints()
		{
			var reportComponentDesigner = ComponentDesigner as ReportComponentDesigner;
			if (reportComponentDesigner != null)
			{
				// With a report designer, each fixed point also carries the item size, as moving
				// points do.
				return GetFixedPoints(GetComponentBoundsAsTwips(), reportComponentDesigner);
			}
			return GetFixedPoints(GetComponentBoundsAsTwips());
		}

		internal static IEnumerable<SnapPoint2> GetFixedPoints(RectangleF bounds, ReportComponentDesigner designer)
		{
			 // The order matches the static overload below: top, bottom, left, right, with two
			 // ends each.
			 return new[]
			{
				Win.Internal.DesignerGridHelpers.SetReportItemSize(new SnapPoint2(SnapLineType.BoundTop, bounds.Location, HitTestPoints.HitNull), designer),
			    Win.Internal.DesignerGridHelpers.SetReportItemSize(new SnapPoint2(SnapLineType.BoundTop, new PointF(bounds.Right, bounds.Top), HitTestPoints.HitNull), designer),
			    Win.Internal.DesignerGridHelpers.SetReportItemSize(new SnapPoint2(SnapLineType.BoundBottom, new PointF(bounds.Left, bounds.Bottom), HitTestPoints.HitNull), designer),
			    Win.Internal.DesignerGridHelpers.SetReportItemSize(new SnapPoint2(SnapLineType.BoundBottom, new PointF(bounds.Right, bounds.Bottom), HitTestPoints.HitNull), designer),
			    Win.Internal.DesignerGridHelpers.SetReportItemSize(new SnapPoint2(SnapLineType.BoundLeft, bounds.Location, HitTestPoints.HitNull), designer),
			    Win.Internal.DesignerGridHelpers.SetReportItemSize(new SnapPoint2(SnapLineType.BoundLeft, new PointF(bounds.Left, bounds.Bottom), HitTestPoints.HitNull), designer),
			    Win.Internal.DesignerGridHelpers.SetReportItemSize(new SnapPoint2(SnapLineType.BoundRight, new PointF(bounds.Right, bounds.Top), HitTestPoints.HitNull), designer),
			    Win.Internal.DesignerGridHelpers.SetReportItemSize(new SnapPoint2(SnapLineType.BoundRight, new PointF(bounds.Right, bounds.Bottom), HitTestPoints.HitNull), designer)
			};
		}

		internal static IEnumerable<SnapPoint2> GetFixedPoints(RectangleF bounds)
		{
			// Each corner shows up twice, once for each edge it lies on, so horizontal and
			// vertical snapping can each match it.
			return new []
			{
				new SnapPoint2(SnapLineType.BoundTop, bounds.Location, HitTestPoints.HitNull),
				new SnapPoint2(SnapLineType.BoundTop, new PointF(bounds.Right, bounds.Top), HitTestPoints.HitNull),
				new SnapPoint2(SnapLineType.BoundBottom, new PointF(bounds.Left, bounds.Bottom), HitTestPoints.HitNull), 
				new SnapPoint2(SnapLineType.BoundBottom, new PointF(bounds.Right, bounds.Bottom), HitTestPoints.HitNull),
				new SnapPoint2(SnapLineType.BoundLeft, bounds.Location, HitTestPoints.HitNull),
				new SnapPoint2(SnapLineType.BoundLeft, new PointF(bounds.Left, bounds.Bottom), HitTestPoints.HitNull), 
				new SnapPoint2(SnapLineType.BoundRight, new PointF(bounds.Right, bounds.Top), HitTestPoints.HitNull), 
				new SnapPoint2(SnapLineType.BoundRight, new PointF(bounds.Right, bounds.Bottom), HitTestPoints.HitNull)
			};	
			

		}

		internal virtual IEnumerable<Glyph> GetAllSnapGlyphs()
		{
			// A single glyph snaps only against itself; composite glyphs override this to return
			// their parts.
			return (new[]
			{
				this
			});
		}

		int ISectionSnapPointsProvider.GetSectionIndex()
		{
			// The section is looked up from the component, so glyphs whose components share a
			// section snap together.
			return DesignerHelpers.GetSectionIndex(Component);
		}


		internal virtual bool HitTestMoveOrSizeHandle(Point point)
		{
			return false;
		}

		/// <summary>
		/// Determines whether the editor that is currently in focus is a part of Glyph.
		/// </summary>
		/// <returns><see langword="true"/> if the currently focused editor is found within the glyph; otherwise, <see langword="false"/>.</returns>
		public virtual bool ContainsFocusedEditor(Point point)
		{
			return DesignerHelpers.ContainsFocusedEditor(ComponentDesigner, point);
		}


		#endregion

		#region Abstract methods
		/// <summary>
		/// Gets the hit test code.
		/// </summary>
		/// <returns><see cref="Cursor"/> value</returns>
		/// <remarks>See <see cref="HitTestPoints"/> for values for use with this method.  
		/// Return null if the position passed does not represent the glyph.</remarks>
		public abstract Cursor GetHitTest(Point point);

		/// <summary>
		/// Paints the selection glyph.
		/// </summary>
		/// <param name="pe">A <see cref="PaintEventArgs"/> that defines event data.</param>
		public abstract void Paint(PaintEventArgs pe);

		/// <summary>
		/// Gets the designer the component is using
		/// </summary>
		public abstract Control ComponentDesigner { get; }

		#endregion

		#endregion
	}

}
