/*
 * Base for items drawn on the design surface for one section. It holds the section, the view, the
 * view's designer host, and a behavior group wired to the view's section event dispatcher. It also
 * holds the item's bounds in designer pixels. Its helpers convert among report inches, local
 * pixels relative to the item, and designer pixels offset by the bounds' location; inch-to-pixel
 * steps go through GridSettings2, and the rounding variants snap to whole pixels.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing;

	using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
	using GrapeCity.ActiveReports.SectionReportModel;
	using GrapeCity.ActiveReports.Design.Win.Internal;

	using PointF = System.Drawing.PointF;
	using Rectangle = System.Drawing.Rectangle;
	using RectangleF = System.Drawing.RectangleF;

	internal abstract class SurfaceItemBase : IDesignSurfaceItem
	{
		private Rectangle _bounds;
		private readonly BehaviorsGroup _behaviors;
		private readonly Section _section;
		private readonly IDesignerHost _designerHost;
		private readonly DesignSurfaceView _surfaceViewCtl;

		private bool? _isInherited;

		protected SurfaceItemBase(DesignSurfaceView a, Section b)
		{
			if (a == null)
			{
				throw new ArgumentNullException("surfaceViewCtl");
			}
			if (b == null)
			{
				throw new ArgumentNullException("section");
			}

			_section = b;
			_designerHost = a.DesignerHost;
			_surfaceViewCtl = a;

			_bounds = Rectangle.Empty;
			_behaviors = new BehaviorsGroup(a.SectionEventsDispatch);
		}

		#region IDesignSurfaceItem & minors

		public abstract void Render(Graphics a);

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

		/// <summary>
		/// Disabled when the section is inherited, or when the report is a master report and this
		/// is its Detail section.
		/// </summary>
		public bool IsDisabled
		{
			get
			{
				return this.IsInherited || (Report.MasterReport && (Section is GrapeCity.ActiveReports.SectionReportModel.Detail));
			}
		}

		public bool IsInherited
		{
			get
			{
				// Computed on the first read and never refreshed; a missing IInheritanceService
				// counts as not inherited.
				if (_isInherited == null)
				{
					IInheritanceService inheritanceService = DesignerHost.GetService(typeof(IInheritanceService)) as IInheritanceService;
					bool val = inheritanceService != null && inheritanceService.GetInheritanceAttribute(_section).InheritanceLevel != InheritanceLevel.NotInherited;
					_isInherited = val;
				}
				return _isInherited.Value;

			}
		}

		/// <summary>
		/// The location is the item's origin in designer pixels and drives every local/designer
		/// conversion below.
		/// </summary>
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

		public IBehavior Behavior => _behaviors;

		#endregion

		#region matrix conversions

		/// <summary>
		/// With bounds at (10,50), the local point (3,4) becomes the designer point (13,54);
		/// DesignerToLocal reverses this.
		/// </summary>
		public Point LocalToDesigner(Point a)
		{
			return a + new Size(this._bounds.Location);
		}

		/// <summary>
		/// Rectangle is a struct, so Offset changes only this copy, and the caller's value is
		/// untouched.
		/// </summary>
		public Rectangle LocalToDesigner(Rectangle a)
		{
			a.Offset(_bounds.Location);
			return a;
		}

		public Point DesignerToLocal(Point a)
		{
			return a - new Size(_bounds.Location);
		}

		public Rectangle DesignerToLocal(Rectangle a)
		{
			a.Offset(-_bounds.Location.X, -_bounds.Location.Y);
			return a;
		}

		/// <summary>
		/// Inches are turned into local pixels and rounded first, then shifted by the bounds'
		/// location.
		/// </summary>
		public Point ToDesigner(PointF a)
		{
			Point local = Point.Round(GridSettings2.InchesToDevice(a));
			return LocalToDesigner(local);
		}

		public Rectangle ToDesigner(RectangleF a)
		{
			Rectangle local = Rectangle.Round(GridSettings2.InchesToDevice(a));
			return LocalToDesigner(local);
		}

		public RectangleF ToReport(Rectangle a)
		{
			Rectangle local = DesignerToLocal(a);
			return LocalToReport(local);
		}

		/// <summary>
		/// Convert from SectionReportModel world to DesignSurfaceView World
		/// </summary>
		/// <param name="a">Location in Inches</param>
		public Rectangle ReportToLocal(RectangleF a)
		{
			return Rectangle.Round(GridSettings2.InchesToDevice(a));
		}

		/// <summary>
		/// Convert from SectionReportModel world to DesignSurfaceView World
		/// </summary>
		/// <param name="a">Value in Inches</param>
		public Size ReportToLocal(SizeF a)
		{
			return Size.Round(GridSettings2.InchesToDevice(a));
		}

		public Point ReportToLocal(PointF a)
		{
			return Point.Round(GridSettings2.InchesToDevice(a));
		}

		public RectangleF LocalToReport(Rectangle a)
		{
			return GridSettings2.DeviceToInches(a);
		}

		public PointF LocalToReport(Point a)
		{
			return GridSettings2.DeviceToInches(a);
		}

		/// <summary>
		/// Keeps fractional pixels for callers that must avoid rounding error.
		/// </summary>
		public RectangleF ReportToLocalNoRound(RectangleF a)
		{
			return GridSettings2.InchesToDevice(a);
		}

		public PointF ReportToLocalNoRound(PointF a)
		{
			return GridSettings2.InchesToDevice(a);
		}

		public PointF LocalToReportNoRound(PointF a)
		{
			return GridSettings2.DeviceToInches(a);
		}

		public SizeF LocalToReportNoRound(SizeF a)
		{
			return GridSettings2.DeviceToInches(a);
		}

		#endregion
	}
}
