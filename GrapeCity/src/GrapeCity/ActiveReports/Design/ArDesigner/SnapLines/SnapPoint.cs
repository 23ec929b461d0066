using System.Drawing;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SnapLines
{
	/// <summary>
	/// ReportPoint is a 2D point with units. Report is a point with units meaning that property f.e. Width( for Line) will return Rectangle structure which properties will be in inches
	/// </summary>
	/// <remarks>
	/// Unit - inches;
	/// To convert to designer point use GridSettings2.InchesToDevice.
	/// </remarks>
	internal class SnapPoint
	{
		/// <summary>
		/// Defines the empty snap point.
		/// </summary>
		public static readonly SnapPoint Empty;

		private readonly SnapDirection _snapDirection;
		private readonly SnapLineType _snapLineType;
		private readonly PointF _point;

		static SnapPoint()
		{
			// Empty uses the __Section type with both directions; IsEmpty needs both the zero
			// point and this type.
			Empty = new SnapPoint(SnapLineType.__Section, SnapDirection.Both, PointF.Empty);
		}

		internal SnapPoint(SnapLineType snapLineType, SnapDirection snapDirection, PointF a)
			: this(snapLineType, a)
		{

			// Only Both overrides the direction worked out from the line type; any other passed
			// direction is ignored.
			if (snapDirection == SnapDirection.Both)
			{
				_snapDirection = snapDirection;
			}
		}

		internal SnapPoint(SnapLineType snapLineType, PointF a)
		{

			// The NotUsedSnapLine flag is masked off so flagged types still get their direction.
			// Left aligned and right bound snap horizontally, all others vertically.
			SnapLineType lt = snapLineType & ~SnapLineType.NotUsedSnapLine;
			if (lt == SnapLineType.LeftAligned || lt == SnapLineType.BoundRight)
			{
				_snapDirection = SnapDirection.Horizontal;
			}
			else
			{
				_snapDirection = SnapDirection.Vertical;
			}

			_snapLineType = snapLineType;
			_point = a;
		}

		/// <summary>
		/// Gets the x-coordinate of this ReportPoint in report coordinate system inches
		/// </summary>
		public float X
		{
			get { return _point.X; }
		}

		/// <summary>
		/// Gets the y-coordinate of this ReportPoint in report coordinate system inches
		/// </summary>
		public float Y
		{
			get { return _point.Y; }
		}

		/// <summary>
		/// SnapDirection permitted to snap.
		/// </summary>
		public SnapDirection SnapDirection
		{
			get { return _snapDirection; }
		}

		/// <summary>
		/// Value used to define snapping distance.
		/// </summary>
		public SnapDistance SnapDistance
		{
			get { return SnapDistance.Default; }
		}

		/// <summary>
		/// Indicates type of snapline
		/// </summary>
		public SnapLineType SnapLineType
		{
			get
			{
				return _snapLineType;
			}
		}

		/// <summary>
		/// Converts ReportPoint to PointF structure
		/// </summary>
		/// <returns>A PointF that represents ReportPoint</returns>
		public PointF ToPointF()
		{
			return _point;
		}

		/// <summary>
		/// Provides a string representation of the ReportPoint
		/// </summary>
		/// <returns>A string representation of the ReportPoint</returns>
		public override string ToString()
		{
			return string.Format("ReportPoint (x= {0}; y = {1})", _point.X, _point.Y);
		}

		public bool IsEmpty
		{
			get { return _point.IsEmpty && _snapLineType == SnapLineType.__Section; }
		}
	}
}
