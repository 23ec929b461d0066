/*
 * Provides the common base for items drawn on a section of the design surface. It holds the
 * section, the designer host, the owning view and a behavior group, and it works out editability
 * from inheritance and the master report setting. It also converts between three coordinate
 * spaces: report inches, item-local device units, and designer coordinates, which are local
 * coordinates offset by the item's bounds location. Conversions from inches to device units round
 * to whole units unless the NoRound variant is used.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms.Design;

using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;
using Section = GrapeCity.ActiveReports.SectionReportModel.Section;

using DesignSurfaceView = GrapeCity.ActiveReports.Design.ArDesigner.DesignSurfaceView;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	internal abstract class SurfaceItemBase: IDesignSurfaceItem
	{
		private Rectangle _bounds;
		private readonly BehaviorsGroup _behaviors;
		private readonly Section _section;
		private readonly IDesignerHost _designerHost;
		private readonly DesignSurfaceView _surfaceViewCtl;
		/// <summary>
		/// Null until the first IsInherited call, then it caches the answer for the life of the
		/// item.
		/// </summary>
		private bool? _isInherited;
		public abstract void Render(Graphics graphics);

		protected SurfaceItemBase(DesignSurfaceView surfaceViewCtl, Section section)
		{
			if(surfaceViewCtl == null)
				throw new System.ArgumentNullException("surfaceViewCtl");
			if(section == null)
				throw new System.ArgumentNullException("section");

			this._section = section;
			this._designerHost = surfaceViewCtl.DesignerHost;
			this._surfaceViewCtl = surfaceViewCtl;

			_bounds = Rectangle.Empty;

			// Every item's behaviors are routed through the view's section event dispatcher.
			_behaviors = new BehaviorsGroup(surfaceViewCtl.SectionEventsDispatch);
		}

		public Section Section => _section;

		public IDesignerHost DesignerHost => _designerHost;

		/// <summary>
		/// The cast throws when the host's root component is not a SectionReport.
		/// </summary>
		public SectionReport Report => (SectionReport)_designerHost.RootComponent;

		public DesignSurfaceView DesignSurfaceView => _surfaceViewCtl;

		public BehaviorsGroup BehaviorsList => _behaviors;

		/// <summary>
		/// Returns a value indicating whether to disable editing if item is not editable.
		/// </summary>
		public bool IsDisabled
		{
			get
			{
				// A Detail section is not editable in a master report, and neither is any
				// inherited section.
				return IsInherited ||
					Report.MasterReport && (_section is Detail);
			}
		}

		public bool IsInherited
		{
			get 
			{
				if (!_isInherited.HasValue)
				{
					var svc = DesignerHost.GetService(typeof(IInheritanceService)) as IInheritanceService;
					// Without an inheritance service the section is treated as not inherited.
					var val = svc != null &&
						svc.GetInheritanceAttribute(_section).InheritanceLevel != InheritanceLevel.NotInherited;
					_isInherited = val;
				}
				return _isInherited.Value;
			}
		}

		public virtual Rectangle Bounds
		{
			get => _bounds;
			set => _bounds = value;
		}

		public GrapeCity.ActiveReports.Design.ArDesigner.Behaviors.IBehavior Behavior => _behaviors;

		public Point LocalToDesigner(Point pt)
		{
			// Adds the item's bounds location; with bounds at (0, 100), the local point (5, 5)
			// becomes (5, 105), and DesignerToLocal reverses it.
			return pt + new Size(_bounds.Location);
		}

		public Rectangle LocalToDesigner(Rectangle r)
		{
			// Rectangle is a value type, so the offset changes only this copy and not the caller's
			// rectangle.
			r.Offset(_bounds.Location);
			return r;
		}

		public Point DesignerToLocal(Point pt)
		{
			return pt - new Size(_bounds.Location);
		}

		public Rectangle DesignerToLocal(Rectangle r)
		{
			r.Offset(-_bounds.Location.X, -_bounds.Location.Y);
			return r;
		}

		public Point ToDesigner(PointF point)
		{
			//localpoint
			Point localPoint = Point.Round(DesignSettings.InchesToDevice(point));
			return LocalToDesigner(localPoint);
		}

		public Rectangle ToDesigner(RectangleF rect)
		{
			//localpoint
			Rectangle localRect = Rectangle.Round(DesignSettings.InchesToDevice(rect));
			return LocalToDesigner(localRect);
		}

		// Controlpoint -> ReportPoint
		public RectangleF ToReport(Rectangle rect)
		{
			// convert client -> local
			Rectangle localRect = DesignerToLocal(rect);
			// convert local -> report
			return LocalToReport(localRect);
		}

		// Inch -> Localpoint
		public Rectangle ReportToLocal(RectangleF rect)
		{
			return Rectangle.Round(DesignSettings.InchesToDevice(rect));
		}

		public Size ReportToLocal(SizeF size)
		{
			return Size.Round(DesignSettings.InchesToDevice(size));
		}

		// Inch -> Localpoint
		public Point ReportToLocal(PointF point)
		{
			return Point.Round(DesignSettings.InchesToDevice(point));
		}

		//localpoint -> Inch
		public RectangleF LocalToReport(Rectangle rect)
		{
			return DesignSettings.DeviceToInches(rect);
		}

		//localpoint -> Inch
		public PointF LocalToReport(Point point)
		{
			return DesignSettings.DeviceToInches(point);
		}

		public RectangleF ReportToLocalNoRound(RectangleF rect)
		{
			return DesignSettings.InchesToDevice(rect);
		}

		public PointF ReportToLocalNoRound(PointF point)
		{
			return DesignSettings.InchesToDevice(point);
		}

		//localpoint -> Inch
		public PointF LocalToReportNoRound(PointF point)
		{
			return DesignSettings.DeviceToInches(point);
		}

		public SizeF LocalToReportNoRound(SizeF size)
		{
			return DesignSettings.DeviceToInches(size);
		}
	}
}
