/*
 * Defines the value types used for snapping in the section designer. A snap point is a report
 * position tagged with a snap line type, and its axis direction is derived from that type.
 * SurfaceSnapPoint ties a point to its section surface so it can be turned into a designer pixel
 * point. SnapResult pairs one snap point and one delta for each axis. The attribute names the type
 * that supplies snap points for a control class.
 */
using System;
using System.Drawing;

using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SnapLines
{
	/// <summary>
	/// Represents the distances between point and snap lines
	/// </summary>
	internal struct SnapDistance
	{
		/// <summary>
		/// Shared margin of DefaultSnapDistance on all four sides, set once by the static
		/// constructor.
		/// </summary>
		public static readonly SnapDistance Default;
		static SnapDistance()
		{
			Default = new SnapDistance(
				DefaultSnapDistance, DefaultSnapDistance,
				DefaultSnapDistance, DefaultSnapDistance);
		}

		/// <summary>
		/// Each side keeps its own distance, so a snap zone does not have to be symmetric.
		/// </summary>
		internal SnapDistance(float left, float top, float right, float bottom)
		{
			this._left = left;
			this._top = top;
			this._right = right;
			this._bottom = bottom;
		}
		private readonly float _left;
		public float Left => _left;
		private readonly float _top;
		public float Top => _top;
		private readonly float _right;
		public float Right => _right;
		private readonly float _bottom;
		public float Bottom => _bottom;

		private const float DefaultSnapDistance = 0.05f;
	}

	/// <summary>
	/// Defines a snap point
	/// </summary>
	internal class SnapPoint
	{
		/// <summary>
		/// Sentinel with the __Section type, Both direction and the origin point; IsEmpty is true
		/// for it.
		/// </summary>
		public static readonly SnapPoint Empty;
		static SnapPoint()
		{
			Empty = new SnapPoint(
				SnapLineType.__Section, SnapDirection.Both,
				PointF.Empty
			);
		}

		/// <summary>
		/// A requested direction is applied only when it is Both; Horizontal or Vertical leaves the
		/// direction derived from the type by the chained constructor.
		/// </summary>
		internal SnapPoint(SnapLineType snapLineType, SnapDirection snapDirection, PointF point): this(snapLineType, point)
		{
			if(snapDirection == SnapDirection.Both)
				_snapDirection = snapDirection;
		}

		internal SnapPoint(SnapLineType snapLineType, PointF point)
		{
			// Removing BoundRight means a type of BoundRight alone, or of no flags, counts as
			// horizontal, and any other flag makes the point vertical.
			var flags_without_BoundRight = snapLineType & ~SnapLineType.BoundRight;
			if(flags_without_BoundRight == 0 || flags_without_BoundRight == SnapLineType.BoundRight)
				_snapDirection = SnapDirection.Horizontal;
			else
				_snapDirection = SnapDirection.Vertical;
			_snapLineType = snapLineType;
			_point = point;
		}

		public float X => _point.X;

		public float Y => _point.Y;

		#region Points

		private readonly SnapDirection _snapDirection;
		public SnapDirection SnapDirection => _snapDirection;
		#endregion

		#region Snap lines

		/// <summary>
		/// Every point reports the shared default distances, whatever its type.
		/// </summary>
		public SnapDistance SnapDistance => SnapDistance.Default;

		private readonly SnapLineType _snapLineType;
		public SnapLineType SnapLineType => _snapLineType;
		#endregion

		#region Accessors

		private readonly PointF _point;
		public PointF ToPointF()
		{
			return _point;
		}
		#endregion

		#region Overrides

		public override string ToString()
		{
			return string.Format("ReportPoint (x= {0}; y = {1})", _point.X, _point.Y);
		}
		#endregion

		/// <summary>
		/// A point at the origin with the __Section type counts as empty even when it was not built
		/// as Empty, because only the position and the type are compared.
		/// </summary>
		public bool IsEmpty => _point.IsEmpty && _snapLineType == SnapLineType.__Section;
	}

	internal sealed class SurfaceSnapPoint : SnapPoint
	{
		public SurfaceSnapPoint(SnapPoint sp, SurfaceItems.SectionSurface surface)
			: base(sp.SnapLineType, sp.SnapDirection, sp.ToPointF())
		{
			this._sectionSurface = surface;
		}

		private readonly SurfaceItems.SectionSurface _sectionSurface;
		public SurfaceItems.SectionSurface Surface => _sectionSurface;

		/// <summary>
		/// Returns a new point shifted by sizeF on the same surface, and the original is left
		/// unchanged; for example, (1, 2) moved by (0.5, 0) gives (1.5, 2) with the same type.
		/// </summary>
		public static SurfaceSnapPoint Move(SizeF sizeF, SurfaceSnapPoint a)
		{
			return new SurfaceSnapPoint(new SnapPoint(a.SnapLineType, a.SnapDirection, a.ToPointF() + sizeF), a.Surface);
		}

		/// <summary>
		/// Converts the stored report position through the owning section surface into a designer
		/// pixel point.
		/// </summary>
		public Point ToDesignerPoint()
		{
			return _sectionSurface.ToDesigner(ToPointF());
		}
	}

	/// <summary>
	/// Defines attribute for providing snap points for controls.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	internal sealed class SnapPointProviderAttribute : Attribute
	{
		public SnapPointProviderAttribute(Type providerType)
		{
			// Fails at construction, so ProviderType is never null.
			if(providerType == null)
				throw new ArgumentNullException("providerType");
			_providerType = providerType;
		}

		private readonly Type _providerType;
		public Type ProviderType => _providerType;
	}

	/// <summary>
	/// Carries one snap point and its delta for each axis.
	/// </summary>
	internal struct SnapResult
	{
		public readonly SnapPoint HorizontalSnapPoint;
		public readonly float HorizontalDelta;
		public readonly SnapPoint VerticalSnapPoint;
		public readonly float VerticalDelta;
		internal SnapResult(SnapPoint h, float hd, SnapPoint v, float vd)
		{
			this.HorizontalSnapPoint = h;
			this.HorizontalDelta = hd;
			this.VerticalSnapPoint = v;
			this.VerticalDelta = vd;
		}
	}
}
