/*
 * Base for controls that run from a point in one section to a point in another. On first use it
 * resolves three section surfaces from the design surface view and keeps them: the starting one,
 * its complementary ending one, and the one this item is shown in. Bounds maps Start and End
 * through their own surfaces into designer coordinates and then back into the current surface's
 * report coordinates. It then clips the result to the section bounds.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ControlItems
{
	internal abstract class CrossSectionControlItem : ArControlItem
	{
		private readonly DesignSurfaceView _designSurfaceView;

		private SectionSurface _startingSurface;
		private SectionSurface _endingSurface;
		private SectionSurface _currentSurface;

		protected CrossSectionControlItem(DesignSurfaceView designSurfaceView, ISectionItem sectionItem, CrossSectionControl crossSectionControl)
			: base(sectionItem, crossSectionControl)
		{
			if (designSurfaceView == null)
			{
				throw new ArgumentNullException("designSurfaceView");
			}
			_designSurfaceView = designSurfaceView;
		}

		/// <summary>
		/// If the parent section has no surface, falls back to whichever of the current surface and
		/// its complementary section comes first in the view's item list.
		/// </summary>
		internal SectionSurface StartingSurface
		{
			get
			{
				if (_startingSurface == null)
				{
					_startingSurface = _designSurfaceView.GetSectionSurface((Section)ReportItem.Parent);

					if (_startingSurface == null)
					{
						var complementarySection = CurrentSurface.GetComplementarySection();

						var indexCurrent = CurrentSurface.DesignSurfaceView.Items.IndexOf(CurrentSurface);
						var indexComplementary = CurrentSurface.DesignSurfaceView.Items.IndexOf(complementarySection);
						_startingSurface = (indexCurrent < indexComplementary) ? CurrentSurface : complementarySection;
					}
				}
				return _startingSurface;
			}
		}

		internal SectionSurface EndingSurface
		{
			get
			{
				// Stays null while StartingSurface is null, so the lookup is retried on the next
				// read.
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
					_currentSurface = _designSurfaceView.GetSectionSurface(this.Section);
				}
				return _currentSurface;
			}
		}

		internal protected CrossSectionControl Control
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

		/// <summary>
		/// Returns RectangleF.Empty when either end surface cannot be found.
		/// </summary>
		public override RectangleF Bounds
		{
			get
			{
				if (StartingSurface == null || EndingSurface == null)
				{
					return RectangleF.Empty;
				}

				var p1 = StartingSurface.ToDesigner(Control.Start);
				var p2 = EndingSurface.ToDesigner(Control.End);

				// The ToDesigner results feed the integer Rectangle.FromLTRB, so on the starting
				// surface the top-left corner is then replaced with the exact Start.
				var rectangle = System.Drawing.Rectangle.FromLTRB(p1.X, p1.Y, p2.X, p2.Y);

				var bounds = CurrentSurface.ToReport(rectangle);
				if (CurrentSurface == StartingSurface)
				{
					bounds = System.Drawing.RectangleF.FromLTRB(Control.Start.X, Control.Start.Y, bounds.Right, bounds.Bottom);
				}

				var startingSurfaceRect = CurrentSurface.ToReport(StartingSurface.Bounds);
				var endingSurfaceRect = CurrentSurface.ToReport(EndingSurface.Bounds);

				// Horizontal edges come directly from Start.X and End.X. Top is capped at the
				// starting section's bottom and bottom at the ending section's bottom; when both
				// ends share one section, the bottom is that section's bottom.
				var left = Math.Min(Control.Start.X, Control.End.X);
				var right = Math.Max(Control.Start.X, Control.End.X);
				var top = bounds.Top > startingSurfaceRect.Bottom ? startingSurfaceRect.Bottom : bounds.Top;
				var bottom = bounds.Bottom > endingSurfaceRect.Bottom ? endingSurfaceRect.Bottom : bounds.Bottom;
				if (EndingSurface == StartingSurface)
				{
					bottom = startingSurfaceRect.Bottom;
				}
				return RectangleF.FromLTRB(left, top, right, bottom);
			}
		}
	}
}
