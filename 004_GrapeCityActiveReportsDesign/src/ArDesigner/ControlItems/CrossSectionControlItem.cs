/*
 * Base for designer items whose report control spans from a Start point in one section to an End
 * point in a paired section. It resolves the starting, ending and current section surfaces lazily
 * and caches each one once it is non-null. EndingSurface depends on StartingSurface, which can
 * fall back on CurrentSurface. Bounds uses all three to express the span in the current surface's
 * report coordinates.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ControlItems
{
	internal abstract partial class CrossSectionControlItem : ArControlItem
	{
		protected CrossSectionControlItem(DesignSurfaceView designSurfaceView, ISectionItem sectionItem, CrossSectionControl reportItem) :
			base(sectionItem, reportItem)
		{
			if (designSurfaceView == null)
			{
				throw new ArgumentNullException("designSurfaceView");
			}

			_designSurfaceView = designSurfaceView;
		}

		internal SectionSurface StartingSurface
		{
			get
			{
				// The value is cached only when non-null, so a failed lookup is retried on the
				// next read.
				if (_startingSurface == null)
				{
					_startingSurface = _designSurfaceView.GetSectionSurface((Section)ReportItem.Parent);
					if (_startingSurface == null)
					{
						// When the parent section has no surface in this view, the start is
						// whichever of the current surface and its complementary one comes earlier
						// in the view's Items list.
						var surface = CurrentSurface.GetComplementarySection();

						var index = CurrentSurface.DesignSurfaceView.Items.IndexOf(CurrentSurface);
						var oindex = CurrentSurface.DesignSurfaceView.Items.IndexOf(surface);

						_startingSurface = index < oindex
										   ? CurrentSurface
										   : surface;
					}
				}

				return _startingSurface;
			}
		}

		internal SectionSurface EndingSurface
		{
			get
			{
				if (_endingSurface == null)
				{
					if (StartingSurface != null)
					{
						_endingSurface = StartingSurface.GetComplementarySection();
					}
				}
				return _endingSurface;
			}
		}

		internal SectionSurface CurrentSurface
		{
			get
			{
				if (_currentSurface == null)
				{
					_currentSurface = _designSurfaceView.GetSectionSurface(Section);
				}
				return _currentSurface;
			}
		}

		protected internal CrossSectionControl Control
		{
			get
			{
				return (CrossSectionControl)ReportItem;
			}
		}

		public PointF Start
		{
			get
			{
				return Control.Start;
			}
		}

		public PointF End
		{
			get
			{
				return Control.End;
			}
		}

		public override RectangleF Bounds
		{
			get
			{
				if (StartingSurface == null || EndingSurface == null)
				{
					return RectangleF.Empty;
				}
				var topLeft = StartingSurface.ToDesigner(Control.Start);
				var bottomRight = EndingSurface.ToDesigner(Control.End);
				// Start is mapped through the starting surface and End through the ending surface
				// into shared integer designer coordinates. The result is then mapped back into
				// the current surface's report units, so the rectangle can extend beyond this
				// section.
				var rect = Rectangle.FromLTRB(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
				var result = CurrentSurface.ToReport(rect);
				if (CurrentSurface == StartingSurface)
				{
					// On the starting surface, the exact Start replaces the round-tripped top-left
					// corner, which avoids the rounding introduced by the integer designer step.
					result = RectangleF.FromLTRB(Control.Start.X, Control.Start.Y, result.Right, result.Bottom);
				}

				var s = CurrentSurface.ToReport(StartingSurface.Bounds);
				var e = CurrentSurface.ToReport(EndingSurface.Bounds);

				var xMin = Math.Min(Control.Start.X, Control.End.X);
				var xMax = Math.Max(Control.Start.X, Control.End.X);
				// Top is capped at the starting surface's bottom and bottom is capped at the
				// ending surface's bottom. When both surfaces are the same, bottom becomes that
				// surface's bottom.
				var yMin = result.Top > s.Bottom ? s.Bottom : result.Top;
				var yMax = result.Bottom > e.Bottom ? e.Bottom : result.Bottom;

				if (EndingSurface == StartingSurface)
					yMax = s.Bottom;

				return RectangleF.FromLTRB(xMin, yMin, xMax, yMax);
			}
		}
	}
}
