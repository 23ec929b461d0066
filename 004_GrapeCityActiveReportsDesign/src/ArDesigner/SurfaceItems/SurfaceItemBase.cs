/*
 * Base for design-surface items tied to one section. It holds the section, the view, the designer
 * host, and a behaviors group wired to the view's section event dispatch. It also converts between
 * three spaces: designer pixels, local pixels offset by Bounds.Location, and report units via
 * Globals. Rounding variants return integer points and rectangles; the NoRound variants keep
 * floats.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.SectionReportModel;
using CalroRenamics.Globalization;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	internal abstract class SurfaceItemBase : IDesignSurfaceItem
	{
		private Rectangle _bounds;
		private readonly BehaviorsGroup _behaviors;
		private readonly Section _section;
		private readonly IDesignerHost _designerHost;
		private readonly DesignSurfaceView _surfaceViewCtl;
		/// <summary>
		/// Null until IsInherited is first read, then cached.
		/// </summary>
		private bool? _isInherited;
		public abstract void Render(Graphics graphics);

		protected SurfaceItemBase(DesignSurfaceView surfaceViewCtl, Section section)
		{
			if (surfaceViewCtl == null)
				throw new ArgumentNullException("surfaceViewCtl");
			if (section == null)
				throw new ArgumentNullException("section");
			_section = section;
			_designerHost = surfaceViewCtl.DesignerHost;


			_surfaceViewCtl = surfaceViewCtl;

			_bounds = Rectangle.Empty;
			_behaviors = new BehaviorsGroup(surfaceViewCtl.SectionEventsDispatch);
		}

		public Section Section
		{
			get
			{
				return _section;
			}
		}

		public IDesignerHost DesignerHost
		{
			get
			{
				return _designerHost;
			}
		}

		public SectionReport Report
		{
			get
			{
				// Throws InvalidCastException if the host's root component is some other type.
				return (SectionReport)_designerHost.RootComponent;
			}
		}

		public DesignSurfaceView DesignSurfaceView
		{
			get
			{
				return _surfaceViewCtl;
			}
		}

		public BehaviorsGroup BehaviorsList
		{
			get
			{
				return _behaviors;
			}
		}

		public bool IsDisabled
		{
			get
			{
				// Disabled when the section is inherited, or when it is the Detail section of a
				// master report.
				return IsInherited || (Report.MasterReport && _section is Detail);
			}
		}

		public bool IsInherited
		{
			get
			{
				// Computed once and never refreshed. Without an inheritance service, the section
				// counts as not inherited.
				if (!_isInherited.HasValue)
				{
					var inheritanceService = DesignerHost.GetService(typeof(IInheritanceService)) as IInheritanceService;
					var value = inheritanceService != null && inheritanceService.GetInheritanceAttribute(_section).InheritanceLevel != InheritanceLevel.NotInherited;
					_isInherited = value;
                }
				return _isInherited.Value;
			}
		}

		public virtual Rectangle Bounds
		{
			get
			{
				return _bounds;
			}
			set
			{
				_bounds = value;
			}
		}

		public Behaviors.IBehavior Behavior
		{
			get
			{
				return _behaviors;
			}
		}



		public Point LocalToDesigner(Point point)
		{
			// Adds the item's offset. With Bounds at (10,50), the local point (3,4) becomes
			// (13,54).
			return point + new Size(_bounds.Location);
		}

		public Rectangle LocalToDesigner(Rectangle rect)
		{
			// Rectangle is a struct, so Offset changes only this copy, not the caller's value.
			rect.Offset(_bounds.Location);
			return rect;
		}

		public Point DesignerToLocal(Point point)
		{
			return point - new Size(_bounds.Location);
		}

		public Rectangle DesignerToLocal(Rectangle rect)
		{
			rect.Offset(-_bounds.Location.X, -_bounds.Location.Y);
			return rect;
		}


		public Point ToDesigner(PointF point)
		{
			// rounded local
			Point localPoint = Point.Round(Globals.InchesToDevice(point));
			return LocalToDesigner(localPoint);
		}

		//Rect -> RectF -> Rect
		public Rectangle ToDesigner(RectangleF rect)
		{
			// rounded local
			Rectangle localRect = Rectangle.Round(Globals.InchesToDevice(rect));
			return LocalToDesigner(localRect);
		}

		// Rect => RectF
		public RectangleF ToReport(Rectangle rect)
		{
			// Reverse of ToDesigner: it removes the offset, then converts back to report units
			// without rounding.
			var localRect = DesignerToLocal(rect);
			return LocalToReport(localRect);
		}

		// RectF => Rect
		public Rectangle ReportToLocal(RectangleF bounds)
		{
			return Rectangle.Round(Globals.InchesToDevice(bounds));
		}

		public Size ReportToLocal(SizeF size)
		{
			return Size.Round(Globals.InchesToDevice(size));
		}

		public Point ReportToLocal(PointF point)
		{
			return Point.Round(Globals.InchesToDevice(point));
		}

		// Rect -> RectF
		public RectangleF LocalToReport(Rectangle bounds)
		{
			return Globals.DeviceToInches(bounds);
		}

		public PointF LocalToReport(Point point)
		{
			return Globals.DeviceToInches(point);
		}

		public RectangleF ReportToLocalNoRound(RectangleF bounds)
		{
			return Globals.InchesToDevice(bounds);
		}

		public PointF ReportToLocalNoRound(PointF point)
		{
			return Globals.InchesToDevice(point);
		}

		public PointF LocalToReportNoRound(PointF point)
		{
			return Globals.DeviceToInches(point);
		}

		public SizeF LocalToReportNoRound(SizeF size)
		{
			return Globals.DeviceToInches(size);
		}

	}
}
