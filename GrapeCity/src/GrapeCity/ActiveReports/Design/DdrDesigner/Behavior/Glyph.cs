/*
 * Base class for designer glyphs that paint themselves, answer hit tests and supply snap points
 * for moving and resizing a report component. Subclasses must provide Paint, GetHitTest and
 * ComponentDesigner; the other members have defaults such as empty Bounds, a null Component and no
 * hit handle. Several members cast ComponentDesigner to ReportComponentDesigner, and fall back
 * when the cast fails. Component bounds are converted to twips and shifted by the report offset,
 * then turned into moving or fixed SnapPoint2 lists exposed through the explicit ControlView
 * members. Drag feedback goes to a DecorationManager and a Ruler service looked up through the
 * component's Site.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	/// <summary>
	/// Base class for all glyphs.
	/// </summary>
	public abstract class Glyph : ISectionIndexProvider, ControlView
	{
		#region Constructor

		/// <summary>
		/// Creates a new instance of <see cref="Glyph"/>.
		/// </summary>
		/// <param name="behavior">Behavior that owns the created glyph.</param>
		protected Glyph(Behavior behavior)
		{
			// The setter is protected, so only subclasses can swap the owning Behavior after
			// construction.
			this.Behavior = behavior;
		}
		#endregion

		/// <summary>
		/// Gets an instance of Behavior that owns this glyph.
		/// </summary>
		public virtual Behavior Behavior { get; protected set; }

		/// <summary>
		/// The default is an empty rectangle at the origin. ClipBounds, ClipRegion and the default
		/// ControlBounds are all derived from this value.
		/// </summary>
		public virtual Rectangle Bounds
		{
			get { return new Rectangle(); }
		}

		internal virtual bool CanBeTransparent
		{
			get { return false; }
		}

		protected internal virtual Rectangle ControlBounds
		{
			get { return Bounds; }
		}

		/// <summary>
		/// Gets the cursor to use if the given point is contained within the <see cref="Glyph"/>.
		/// </summary>
		/// <param name="point">The cursor position from a mouse event.</param>
		/// <returns>A <see cref="Cursor"/>.</returns>
		public abstract Cursor GetHitTest(Point point);
		/// <summary>
		/// By default selection hit testing gives the same cursor as GetHitTest; subclasses may
		/// override it to report a different cursor for selection.
		/// </summary>
		internal virtual Cursor GetHitSelectionTest(Point a)
		{
			return GetHitTest(a);
		}
		/// <summary>
		/// HitNull means no handle or edge was hit; subclasses that expose handles override this.
		/// </summary>
		internal virtual HitTestPoints GetHitTestPoints(Point a)
		{
			return HitTestPoints.HitNull;
		}
		/// <summary>
		/// Gets the component this glyph was created for.
		/// </summary>
		public virtual System.ComponentModel.IComponent Component
		{
			get { return null; }
		}
		internal virtual object GetObjectAtPoint(Point a)
		{
			return Component;
		}
		/// <summary>
		/// Call during paint to determine if only painting selection
		/// </summary>
		/// <param name="eventArgs">The event args used to render.</param>
		/// <returns>True if only painting selection.</returns>
		protected bool PaintSelectionOnly(PaintEventArgs eventArgs)
		{
			// Null paint args count as a full paint.
			if (eventArgs == null)
			{
				return false;
			}
			// An empty clip rectangle is the signal that only the selection is being painted.
			return eventArgs.ClipRectangle.IsEmpty;
		}
		/// <summary>
		/// Adds the drag shadow behind the decorations, then the ruler shadow. Both static helpers
		/// dereference component.Site, so Component must be non-null here.
		/// </summary>
		internal virtual void DrawDragged(Rectangle a)
		{
			System.ComponentModel.IComponent component;
			component = this.Component;

			DrawDragged(component, a);
			this.DrawShadow(a);
		}

		internal static void DrawDragged(System.ComponentModel.IComponent component, Rectangle rect)
		{
			IServiceProvider serviceProvider = component.Site;

			// With no site, or no DecorationManager service, nothing is drawn and no error is
			// raised.
			DecorationManager serv = (serviceProvider != null) ? serviceProvider.GetService(typeof(DecorationManager)) as DecorationManager : null;

			if (serv != null)
			{
				serv.AddBehind(new DragShadow(rect));
			}
		}

		internal virtual void DrawShadow(Rectangle a)
		{
			DrawShadow(Component, a);
		}

		internal static void DrawShadow(System.ComponentModel.IComponent component, Rectangle rect)
		{
			IServiceProvider serviceProvider = component.Site;

			// The null-conditional calls skip the ruler shadow silently when there is no site or
			// no Ruler service.
			var serv = serviceProvider?.GetService(typeof(Designers.ReportDefinitionDesigner.Ruler)) as Designers.ReportDefinitionDesigner.Ruler;
			serv?.AddShadow(rect);
		}

		protected Brush BackgroundBrush
		{
			get
			{
				// Falls back to SystemBrushes.Window when the designer is not a
				// ReportComponentDesigner or has no brush of its own.
				ReportComponentDesigner designer = ComponentDesigner as ReportComponentDesigner;
				if (designer == null || designer.BackgroundBrush == null)
				{
					return SystemBrushes.Window;
				}
				return designer.BackgroundBrush;
			}
		}

		/// <summary>
		/// Because of Conditional("DEBUG"), calls to this method are removed in non-DEBUG builds.
		/// The cursor result is discarded.
		/// </summary>
		[Conditional("DEBUG")]
		void DoHitTest(Point a)
		{
			GetHitTest(a);
		}

		public virtual Rectangle ClipBounds
		{
			get
			{
				// The clip is one pixel wider and taller than Bounds, which takes in the column
				// and row at Right and Bottom. For example, Bounds (10,10,20,5) gives
				// (10,10,21,6).
				Rectangle res = Bounds;
				res.Width++;
				res.Height++;
				return res;
			}
		}

		public virtual Region ClipRegion
		{
			// A new Region is created on each get.
			get { return new Region(ClipBounds); }
		}

		/// <summary>
		/// Gets the identifier of the UI context in which the <see cref="Glyph"/> operates.
		/// </summary>
		public virtual Guid UIContext
		{
			get { return UIContexts.DefaultUIContext; }
		}

		internal virtual RectangleF GetComponentBoundsAsTwips()
		{
			// Returns an empty rectangle when there is no ReportComponentDesigner.
			ReportComponentDesigner designer = ComponentDesigner as ReportComponentDesigner;
			if (designer == null)
			{
				return new RectangleF();
			}
			// The report offset shifts only the location; width and height are converted without
			// it. For example, if ComponentLeft converts to 1440 twips and the offset Width is
			// 200, X is 1640.
			var reportOffset = designer.GetReportOffset();
			return new RectangleF(designer.ComponentLeft.ToTwips() + reportOffset.Width,
				designer.ComponentTop.ToTwips() + reportOffset.Height,
				designer.ComponentWidth.ToTwips(), designer.ComponentHeight.ToTwips());
		}

		/// <summary>
		/// Each explicit ControlView member forwards to an internal virtual method, so subclasses
		/// can override the behavior.
		/// </summary>
		IEnumerable<SnapPoint2> ControlView.GetMovingPoints(HitTestPoints hitTestPoint)
		{
			return GetMovingPoints(hitTestPoint);
		}

		internal virtual IEnumerable<SnapPoint2> GetMovingPoints(HitTestPoints hitTestPoint)
		{
			ReportComponentDesigner designer = ComponentDesigner as ReportComponentDesigner;
			// ToList materializes the points so each entry can be replaced in place by
			// DesignerUtils.SetReportItemSize. Without a designer the points are returned
			// unchanged.
			var res = GetMovingPoints(hitTestPoint, GetComponentBoundsAsTwips()).ToList();
			if (designer != null)
			{
				for (var i = 0; i < res.Count; i++)
				{
					res[i] = GrapeCity.ActiveReports.Design.DesignerUtils.SetReportItemSize(res[i], designer);
				}
			}
			return res;
		}

		/// <summary>
		/// Each edge handle yields the two end points of that edge, tagged with that edge's snap
		/// type. Each corner handle yields the corner twice, once per adjoining edge type. HitMove
		/// yields all eight fixed points, and HitNull, HitBorder or any other value yields an empty
		/// list. For example, bounds (0,0,100,50) with HitRight gives (100,0) and (100,50), both
		/// BoundRight.
		/// </summary>
		internal static IEnumerable<SnapPoint2> GetMovingPoints(HitTestPoints hitTestPoint, RectangleF bounds)
		{
			var res = new List<SnapPoint2>();

			switch (hitTestPoint)
			{
				case HitTestPoints.HitTop:
					res.Add(new SnapPoint2(SnapLineType.BoundTop, bounds.Location, HitTestPoints.HitTop));
					res.Add(new SnapPoint2(SnapLineType.BoundTop, new PointF(bounds.Right, bounds.Top), HitTestPoints.HitTop));
					break;
				case HitTestPoints.HitRight:
					res.Add(new SnapPoint2(SnapLineType.BoundRight, new PointF(bounds.Right, bounds.Top), HitTestPoints.HitRight));
					res.Add(new SnapPoint2(SnapLineType.BoundRight, new PointF(bounds.Right, bounds.Bottom), HitTestPoints.HitRight));
					break;
				case HitTestPoints.HitBottom:
					res.Add(new SnapPoint2(SnapLineType.BoundBottom, new PointF(bounds.Left, bounds.Bottom), HitTestPoints.HitBottom));
					res.Add(new SnapPoint2(SnapLineType.BoundBottom, new PointF(bounds.Right, bounds.Bottom), HitTestPoints.HitBottom));
					break;
				case HitTestPoints.HitLeft:
					res.Add(new SnapPoint2(SnapLineType.BoundLeft, bounds.Location, HitTestPoints.HitLeft));
					res.Add(new SnapPoint2(SnapLineType.BoundLeft, new PointF(bounds.Left, bounds.Bottom), HitTestPoints.HitLeft));
					break;
				case HitTestPoints.HitUpperLeft:
					res.Add(new SnapPoint2(SnapLineType.BoundLeft, bounds.Location, HitTestPoints.HitUpperLeft));
					res.Add(new SnapPoint2(SnapLineType.BoundTop, bounds.Location, HitTestPoints.HitUpperLeft));
					break;
				case HitTestPoints.HitLowerLeft:
					res.Add(new SnapPoint2(SnapLineType.BoundBottom, new PointF(bounds.Left, bounds.Bottom), HitTestPoints.HitLowerLeft));
					res.Add(new SnapPoint2(SnapLineType.BoundLeft, new PointF(bounds.Left, bounds.Bottom), HitTestPoints.HitLowerLeft));
					break;
				case HitTestPoints.HitUpperRight:
					res.Add(new SnapPoint2(SnapLineType.BoundTop, new PointF(bounds.Right, bounds.Top), HitTestPoints.HitUpperRight));
					res.Add(new SnapPoint2(SnapLineType.BoundRight, new PointF(bounds.Right, bounds.Top), HitTestPoints.HitUpperRight));
					break;
				case HitTestPoints.HitLowerRight:
					res.Add(new SnapPoint2(SnapLineType.BoundRight, new PointF(bounds.Right, bounds.Bottom), HitTestPoints.HitLowerRight));
					res.Add(new SnapPoint2(SnapLineType.BoundBottom, new PointF(bounds.Right, bounds.Bottom), HitTestPoints.HitLowerRight));
					break;
				case HitTestPoints.HitMove:
					return GetFixedPoints(bounds);
			}
			// The list is wrapped read-only; the instance overload copies it with ToList before
			// changing entries.
			return res.AsReadOnly();
		}

		PointF ControlView.GetMovingPoint(HitTestPoints hitTestPoint)
		{
			return GetMovingPoint(hitTestPoint);
		}
		/// <summary>
		/// Returns a moving control point of the component by the given <see cref="HitTestPoints"/>.
		/// </summary>
		/// <param name="hitTestPoint">The <see cref="HitTestPoints"/>.</param>
		/// <returns>The position of the point.</returns>
		internal virtual PointF GetMovingPoint(HitTestPoints hitTestPoint)
		{
			// Starts at the top-left corner, adds the height for bottom handles and the width for
			// right handles. For example, bounds (100,200,300,50) with HitLowerRight gives
			// (400,250).
			RectangleF bonds = GetComponentBoundsAsTwips();
			PointF p = bonds.Location;
			switch (hitTestPoint)
			{
				case HitTestPoints.HitLeft:
				case HitTestPoints.HitUpperLeft:
				case HitTestPoints.HitTop:
				case HitTestPoints.HitMove:
				case HitTestPoints.HitBorder:
					break;
				case HitTestPoints.HitBottom:
				case HitTestPoints.HitLowerLeft:
					p.Y += bonds.Height;
					break;
				case HitTestPoints.HitRight:
				case HitTestPoints.HitUpperRight:
					p.X += bonds.Width;
					break;
				case HitTestPoints.HitLowerRight:
					p.X += bonds.Width;
					p.Y += bonds.Height;
					break;
				default:
					// HitNull and every value not listed above end up here.
					throw new InvalidEnumArgumentException("hitTestPoints");
			}
			return p;
		}

		IEnumerable<SnapPoint2> ControlView.GetFixedPoints()
		{
			return GetFixedPoints();
		}

		internal virtual IEnumerable<SnapPoint2> GetFixedPoints()
		{
			// The designer overload is used when one is available, so each fixed point also passes
			// through SetReportItemSize.
			ReportComponentDesigner designer = ComponentDesigner as ReportComponentDesigner;
			if (designer != null)
			{
				return GetFixedPoints(GetComponentBoundsAsTwips(), designer);
			}
			return GetFixedPoints(GetComponentBoundsAsTwips());
		}

		/// <summary>
		/// Eight points, two per edge, in the order top, bottom, left, right. Every corner
		/// therefore appears under two snap types. The points are tagged HitNull because none of
		/// them moves.
		/// </summary>
		internal static IEnumerable<SnapPoint2> GetFixedPoints(RectangleF bonds, ReportComponentDesigner designer)
		{
			return new SnapPoint2[]
			{
				GrapeCity.ActiveReports.Design.DesignerUtils.SetReportItemSize(new SnapPoint2(SnapLineType.BoundTop, bonds.Location, HitTestPoints.HitNull), designer),
				GrapeCity.ActiveReports.Design.DesignerUtils.SetReportItemSize(new SnapPoint2(SnapLineType.BoundTop, new PointF(bonds.Right, bonds.Top), HitTestPoints.HitNull), designer),
				GrapeCity.ActiveReports.Design.DesignerUtils.SetReportItemSize(new SnapPoint2(SnapLineType.BoundBottom, new PointF(bonds.Left, bonds.Bottom),HitTestPoints.HitNull), designer),
				GrapeCity.ActiveReports.Design.DesignerUtils.SetReportItemSize(new SnapPoint2(SnapLineType.BoundBottom, new PointF(bonds.Right, bonds.Bottom),HitTestPoints.HitNull), designer),
				GrapeCity.ActiveReports.Design.DesignerUtils.SetReportItemSize(new SnapPoint2(SnapLineType.BoundLeft, bonds.Location, HitTestPoints.HitNull), designer),
				GrapeCity.ActiveReports.Design.DesignerUtils.SetReportItemSize(new SnapPoint2(SnapLineType.BoundLeft, new PointF(bonds.Left, bonds.Bottom), HitTestPoints.HitNull), designer),
				GrapeCity.ActiveReports.Design.DesignerUtils.SetReportItemSize(new SnapPoint2(SnapLineType.BoundRight, new PointF(bonds.Right, bonds.Top),HitTestPoints.HitNull), designer),
				GrapeCity.ActiveReports.Design.DesignerUtils.SetReportItemSize(new SnapPoint2(SnapLineType.BoundRight, new PointF(bonds.Right, bonds.Bottom),HitTestPoints.HitNull), designer)
			};
		}

		internal static IEnumerable<SnapPoint2> GetFixedPoints(RectangleF bonds)
		{
			return new SnapPoint2[]
			{           
                new SnapPoint2(SnapLineType.BoundTop, bonds.Location, HitTestPoints.HitNull),
				new SnapPoint2(SnapLineType.BoundTop, new PointF(bonds.Right, bonds.Top),HitTestPoints.HitNull),
				new SnapPoint2(SnapLineType.BoundBottom, new PointF(bonds.Left, bonds.Bottom), HitTestPoints.HitNull),
				new SnapPoint2(SnapLineType.BoundBottom, new PointF(bonds.Right, bonds.Bottom),HitTestPoints.HitNull),
				new SnapPoint2(SnapLineType.BoundLeft, bonds.Location,HitTestPoints.HitNull),
				new SnapPoint2(SnapLineType.BoundLeft, new PointF(bonds.Left, bonds.Bottom),HitTestPoints.HitNull),
				new SnapPoint2(SnapLineType.BoundRight, new PointF(bonds.Right, bonds.Top),HitTestPoints.HitNull),
				new SnapPoint2(SnapLineType.BoundRight, new PointF(bonds.Right, bonds.Bottom),HitTestPoints.HitNull)
			};
		}

		/// <summary>
		/// By default only this glyph takes part in snapping; the method is virtual, so a subclass
		/// can return more glyphs.
		/// </summary>
		internal virtual IEnumerable<Glyph> GetAllSnapGlyphs()
		{
			return new Glyph[] { this };
		}

		int ISectionIndexProvider.GetSectionIndex()
		{
			return ReportDesignHelpers.GetSectionIndex(Component);
		}

		/// <summary>
		/// By default no move or size handle is reported at any point.
		/// </summary>
		internal virtual bool HitTestMoveOrSizeHandle(Point a)
		{
			return false;
		}

		/// <summary>
		/// Determines whether the given point is within the focused editing mode's bounds.
		/// </summary>
		/// <param name="point">The point coordinate to test.</param>
		public virtual bool ContainsFocusedEditor(Point point)
		{
			return ReportDesignHelpers.ContainsFocusedEditor(ComponentDesigner, point);
		}

        /// <summary>
        /// Draws this <see cref="Glyph"/>.
        /// </summary>
        /// <param name="pe"><see cref="PaintEventArgs"/>.</param>
        public abstract void Paint(PaintEventArgs pe);

        /// <summary>
        /// This is the value that BackgroundBrush, GetComponentBoundsAsTwips, the snap point
        /// methods and ContainsFocusedEditor try to cast to ReportComponentDesigner.
        /// </summary>
        public abstract Control ComponentDesigner { get; }
    }
}
