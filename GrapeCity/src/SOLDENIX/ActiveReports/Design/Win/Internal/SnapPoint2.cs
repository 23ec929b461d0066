/*
 * Describes a point used for snapping: its position, snap line type, snap direction and the
 * hit-test handle it came from, plus settable component edge and offset lengths. The direction is
 * derived from the line type unless Both is given. SetSectionIndex, AddSnapLineType and Move
 * return new copies rather than changing the point.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SnapPoint2
	{
		private readonly SnapDirection _snapDirection;
		private readonly SnapLineType _snapLineType;
		private readonly PointF _point;
		public static readonly SnapPoint2 Empty;

		static SnapPoint2()
		{
			// Empty uses type None at the origin, so IsEmpty is true for it.
			Empty = new SnapPoint2(SnapLineType.None, SnapDirection.Both, Point.Empty, GrapeCity.ActiveReports.Design.HitTestPoints.HitNull);
		}

		public SnapPoint2(
			SnapLineType snapLineType, SnapDirection snapDirection, PointF point,
			GrapeCity.ActiveReports.Design.HitTestPoints hitPoint = GrapeCity.ActiveReports.Design.HitTestPoints.HitNull)
			: this(snapLineType, point, hitPoint)
		{
			// Only Both overrides the derived direction; a Horizontal or Vertical argument is
			// ignored in favour of the one from the line type.
			if (snapDirection == SnapDirection.Both)
			{
				_snapDirection = snapDirection;
			}
		}

		internal SnapPoint2(
			SnapLineType snapLineType, PointF point, 
			GrapeCity.ActiveReports.Design.HitTestPoints hitPoint = GrapeCity.ActiveReports.Design.HitTestPoints.HitNull)
		{
			// The RubberLine flag is masked out first, so BoundLeft combined with RubberLine still
			// gives Horizontal. Every other type, None included, gives Vertical.
			SnapLineType type = snapLineType & ~SnapLineType.RubberLine;
			if (type == SnapLineType.BoundLeft || type == SnapLineType.BoundRight)
			{
				_snapDirection = SnapDirection.Horizontal;
			}
			else
			{
				_snapDirection = SnapDirection.Vertical;
			}

			_snapLineType = snapLineType;
			_point = point;
			HitPoint = hitPoint;
		}

		public GrapeCity.ActiveReports.Design.HitTestPoints HitPoint { get; private set; }

		public float X => _point.X;
		public float Y => _point.Y;

		public Length ComponentBottom { get; set; }
		public Length ComponentRight { get; set; }
		public Length ComponentLeft { get; set; }

		public Length ComponentTop { get; set; }

		public Length OffsetLeft { get; set; }

		public Length OffsetTop { get; set; }

		public SnapDirection SnapDirection => _snapDirection;
		public SnapLineType SnapLineType => _snapLineType;

		public static explicit operator PointF(SnapPoint2 snapPoint)
		{
			return snapPoint._point;
		}

		public override string ToString()
		{
			return $@"Point (x= {_point.X}; y = {_point.Y})";
		}

		/// <summary>
		/// Both conditions are needed: a point at the origin that has a real line type is not
		/// empty.
		/// </summary>
		public bool IsEmpty => _point.IsEmpty && _snapLineType == SnapLineType.None;

		internal int SectionIndex { get; private set; }

		/// <summary>
		/// The copy carries the section index, component edges and hit point; OffsetLeft and
		/// OffsetTop start at their defaults.
		/// </summary>
		internal SnapPoint2 SetSectionIndex(int index) => new SnapPoint2(_snapLineType, _snapDirection, _point)
		{
			SectionIndex = index,
			ComponentBottom = ComponentBottom,
			ComponentLeft = ComponentLeft,
			ComponentRight = ComponentRight,
			ComponentTop = ComponentTop,
			HitPoint = HitPoint
		};

		/// <summary>
		/// The direction is kept only if it was Both; otherwise it is derived again from the
		/// combined type. HitPoint is not copied and falls back to HitNull.
		/// </summary>
		internal SnapPoint2 AddSnapLineType(SnapLineType snapLineType) => new SnapPoint2(_snapLineType | snapLineType, _snapDirection, _point)
		{
			SectionIndex = SectionIndex,
			ComponentBottom = ComponentBottom,
			ComponentLeft = ComponentLeft,
			ComponentRight = ComponentRight,
			ComponentTop = ComponentTop
		};

		/// <summary>
		/// Shifts the position by delta. For example, (10,20) moved by (5,-3) becomes (15,17);
		/// every other carried value stays.
		/// </summary>
		public SnapPoint2 Move(SizeF delta) => new SnapPoint2(_snapLineType, _snapDirection, _point + delta)
		{
			SectionIndex = SectionIndex,
			ComponentBottom = ComponentBottom,
			ComponentLeft = ComponentLeft,
			ComponentRight = ComponentRight,
			ComponentTop = ComponentTop,
			HitPoint = HitPoint
		};
	}
}
