/*
 * Reuses the paper-width drag flow to let the user drag a section's bottom edge up or down, or
 * double-click it to size the section to fit its content. The hot area is a band a few pixels high
 * at the bottom of an enabled, expanded section, left of the print width border. The hit test
 * stores the matched section, and resize, preview and double-click then all act on it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.ArDesigner.SnapLines;
using DecoratorLayer = GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	sealed partial class SectionHeightBehavior : PaperWidthBehavior
	{
		public SectionHeightBehavior(DesignSurfaceView surfaceView, BehaviorsGroup group)
			: base(surfaceView, group)
		{
			if (surfaceView == null)
			{
				throw new ArgumentNullException("surfaceView");
			}
			_designSurfaceView = surfaceView;
		}

		protected override Rectangle GetDragBox(Point dragPoint)
		{
			Rectangle drageBox = new Rectangle(dragPoint, Size.Empty);
			// A press at (100,50) gives (-500,48,1200,4): moving to y 52 starts a drag, and
			// horizontal moves up to 600 pixels do not.
			return Rectangle.Inflate(drageBox, 600, 2);
		}

		ISectionItem Section
		{
			get { return _sectionSurface; }
		}

		protected override bool IsOverHotArea(Point ptScreen)
		{
			if (_designSurfaceView.Report == null)
				return false;

			int columnBorderX = _designSurfaceView.ReportToDesignerX(_designSurfaceView.Report.PrintWidth);
			Point ptDesigner = _designSurfaceView.ScreenToDesigner(ptScreen);
			// Points right of the print width border never match.
			if (ptDesigner.X > columnBorderX)
				return false;

			foreach (IDesignSurfaceItem item in _designSurfaceView.Items)
			{
				// With an item bottom at 200, pointer Y 197 to 201 gives d in -3..1 and hits.
				int d = ptDesigner.Y - item.Bounds.Bottom;
				if (d >= -3 && d <= 1)
				{
					SectionSurface surface = item as SectionSurface;
					// The first qualifying item in Items order wins; disabled or collapsed
					// sections are skipped and the search goes on.
					if ((surface != null) && !surface.IsDisabled && _designSurfaceView.IsSectionExpanded(surface))
					{
						// Each successful hit replaces the remembered section, which later resize
						// and preview calls use.
						_sectionSurface = surface;
						return true;
					}
				}
			}
			return false;
		}

		protected override void PerformResize(Size delta)
		{
			var resizeSize = _designSurfaceView.DesignerToReport(_designSurfaceView.ScreenToDesigner(delta));
			// Only the vertical part of the delta, in report units, is added to the section
			// height.
			if (resizeSize.Height != 0)
			{
				Section.UpdateHeight(Section.Height + resizeSize.Height);
			}
		}

		protected override void UpdateCursor()
		{
			_designSurfaceView.Cursor = Cursors.SizeNS;
		}

		protected override void UpdateDecoration(Point ptCurrent)
		{
			if (_decorationLayer == null)
				_decorationLayer = _designSurfaceView.CreateDecorationLayer();

			// Clamped so the preview line never rises above the section's top.
			int movedY = Math.Max(_designSurfaceView.ScreenToDesigner(ptCurrent).Y, _sectionSurface.Bounds.Top);
			UpdateDecorationItems(new Point(_sectionSurface.Bounds.Right, movedY));
		}

		public override void OnDoubleClick(Glyph g, BehaviorEventArgs e)
		{
			// Replaces the base double-click: it sizes the section instead of fitting the report
			// width.
			if (e.Handled)
				return;

			if (!_mouseDownPoint.IsEmpty)
			{
				if (IsOverHotArea(_mouseDownPoint))
				{
					_sectionSurface.Section.SizeToFit(true);
					e.Handled = true;
				}
			}
		}
	}
}
