/*
 * Holds a report point tagged with the kind of snap line it marks and the axis it snaps along. The
 * two-argument constructor derives the direction from the line type, and the three-argument one
 * can only widen it to Both. Empty is a __Section point at the origin with direction Both.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SnapLines
{
	internal class SnapPoint
	{
		private readonly SnapDirection _snapDirection;
		private readonly SnapLineType _snapLineType;
		private readonly PointF _point;

		public static readonly SnapPoint Empty;

		static SnapPoint()
		{
			Empty = new SnapPoint(SnapLineType.__Section, SnapDirection.Both, PointF.Empty);
		}

		/// <summary>
		/// Runs the two-argument constructor first, then replaces the direction only when Both is
		/// passed. Any other snapDirection is ignored, so passing Vertical for a BoundLeft point
		/// still yields Horizontal.
		/// </summary>
		internal SnapPoint(SnapLineType snapLineType, SnapDirection snapDirection, PointF point)
			: this(snapLineType, point)
		{
			if (snapDirection == SnapDirection.Both)
			{
				_snapDirection = snapDirection;
			}
		}

		internal SnapPoint(SnapLineType snapLineType, PointF reportPoint)
		{
			// determine snap direction: left and right bounds snap horizontally
			var type = snapLineType;
			// BoundLeft and BoundRight give Horizontal. Every other line type, __Section included,
			// gives Vertical.
			if (type == SnapLineType.BoundLeft || type == SnapLineType.BoundRight)
			{
				_snapDirection = SnapDirection.Horizontal;
			}
			else
			{
				_snapDirection = SnapDirection.Vertical;
			}
			_snapLineType = snapLineType;
			_point = reportPoint;
		}


		public float X
		{
			get
			{
				return _point.X;
			}
		}

		public float Y
		{
			get
			{
				return _point.Y;
			}
		}

		public SnapDirection SnapDirection
		{
			get
			{
				return _snapDirection;
			}
		}
		public SnapDistance SnapDistance
		{
			get
			{
				// Every point reports the same shared tolerance, regardless of its line type or
				// direction.
				return SnapDistance.Default;
			}
		}
		public SnapLineType SnapLineType
		{
			get
			{
				return _snapLineType;
			}
		}

		public PointF ToPointF()
		{
			return _point;
		}

		public override string ToString()
		{
			return $"ReportPoint (x= {_point.X}; y = {_point.Y})";
		}

		public bool IsEmpty
		{
			get
			{
				// Direction is not checked, so any __Section point at the origin counts as empty.
				return _point.IsEmpty && _snapLineType == SnapLineType.__Section;
			}
		}
	}
}
