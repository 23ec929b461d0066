using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SnapPoint2
	{
		public static readonly SnapPoint2 Empty;

		#region Fields
		private readonly SnapDirection _snapDirection;
		private readonly SnapLineType _snapLineType;
		private readonly PointF _point;
		#endregion

		static SnapPoint2()
		{
			// Uses SnapLineType.None with the origin so that IsEmpty is true for this instance.
			Empty = new SnapPoint2( SnapLineType.None, SnapDirection.Both, Point.Empty );
		}


		/// <summary>
		/// Constructor.
		/// Initializes instance.
		/// </summary>
		/// <param name="snapLineType">Snap line types (by element bounds)</param>
		/// <param name="snapDirection">Direction of the snap element (Horizontal/Vertical or Both)</param>
		/// <param name="point">Value of the snap element (x-value for vertical snap lines and y-value for horizontal snap lines)</param>
		/// <param name="hitPoint">Hit test point of the snap element</param>
		public SnapPoint2( SnapLineType snapLineType, SnapDirection snapDirection, PointF point, HitTestPoints hitPoint = HitTestPoints.HitNull )
			: this( snapLineType, point, hitPoint )
		{
			// Only Both overrides the direction. Horizontal or Vertical passed here is ignored and
			// the direction derived from the line type is kept.
			if( snapDirection == SnapDirection.Both )
				_snapDirection = snapDirection;
		}

		/// <summary>
		/// Constructor.
		/// Initializes instance.
		/// </summary>
		/// <param name="snapLineType">Snap line types (by element bounds)</param>
		/// <param name="point">Value of the snap element (x-value for vertical snap lines and y-value for horizontal snap lines)</param>
		/// <param name="hitPoint">Hit test point of the snap element</param>
		internal SnapPoint2( SnapLineType snapLineType, PointF point, HitTestPoints hitPoint = HitTestPoints.HitNull )
		{
			// The Grid flag is masked off so a grid-aligned bound line gets the same direction as
			// the plain bound line.
			var baseType = ( snapLineType & ~SnapLineType.Grid );
			switch( baseType )
			{
				case SnapLineType.BoundLeft:
				case SnapLineType.BoundRight:
					// Left and right bounds take Horizontal. Every other type, None included,
					// falls to Vertical.
					_snapDirection = SnapDirection.Horizontal;
					break;

				default:
					_snapDirection = SnapDirection.Vertical;
					break;
			}

			_snapLineType = snapLineType;
			_point = point;
			HitPoint = hitPoint;
		}

		public HitTestPoints HitPoint { get; private set; }

		#region Properties

		public float X => _point.X;

		public float Y => _point.Y;

		/// <summary>
		/// The bottom is defined as the sum of the report item's top and height.
		/// </summary>
		public Length ComponentBottom { get; set; }

		public Length ComponentRight { get; set; }

		/// <summary>
		/// The left of a report item is defined as its offset from the left edge of the page.
		/// </summary>
		public Length ComponentLeft { get; set; }

		/// <summary>
		/// The top of a report item is defined as its offset from the top edge of the page.
		/// </summary>
		public Length ComponentTop { get; set; }

		/// <summary>
		/// Component offset from left of the page.
		/// </summary>
		public Length OffsetLeft { get; set; }

		/// <summary>
		/// Component offset from top of the page.
		/// </summary>
		public Length OffsetTop { get; set; }

		/// <summary>
		/// Snap element direction (Horizontal/Vertical or Both)
		/// </summary>
		public SnapDirection SnapDirection => _snapDirection;

		/// <summary>
		/// Snap element type (Component, Band, Grid, Boundary)
		/// </summary>
		public SnapLineType SnapLineType => _snapLineType;

		#endregion

		/// <summary>
		/// Explicit conversion from SnapPoint2 to PointF
		/// </summary>
		public static explicit operator PointF(SnapPoint2 snapPoint) => snapPoint._point;

		public override string ToString()
		{
			return $@"Point (x= {_point.X}; y = {_point.Y})";
		}

		/// <summary>
		/// Returns True if empty.
		/// </summary>
		public bool IsEmpty => _point.IsEmpty && _snapLineType == SnapLineType.None;

		#region Internal code

		/// <summary>
		/// Gets section index where snap point is placed.
		/// </summary>
		internal int SectionIndex { get; private set; }

		/// <summary>
		/// Sets section index to the snap point.
		/// </summary>
		/// <param name="item">Section bundle.</param>
		/// <returns>Snap point with defined section index.</returns>
		internal SnapPoint2 SetSectionIndex( int item )
		{
			// Returns a copy because the point's fields are readonly. The copy takes the new
			// section index and the current component bounds and hit point.
			var result = new SnapPoint2( _snapLineType, _snapDirection, _point, HitTestPoints.HitNull )
			{
				SectionIndex = item,
				ComponentBottom = ComponentBottom,
				ComponentLeft = ComponentLeft,
				ComponentRight = ComponentRight,
				ComponentTop = ComponentTop,
				HitPoint = HitPoint,
			};
			return result;
		}

		/// <summary>
		/// Creates new snap point with the given snap line type added.
		/// </summary>
		internal SnapPoint2 AddSnapLineType( SnapLineType type )
		{
			// Returns a copy with the flag OR-ed in, keeping the point, direction and section
			// index.
			var result = new SnapPoint2( _snapLineType | type, _snapDirection, _point, HitTestPoints.HitNull )
			{
				SectionIndex = SectionIndex,
				ComponentBottom = ComponentBottom,
				ComponentLeft = ComponentLeft,
				ComponentRight = ComponentRight,
				ComponentTop = ComponentTop,

			};
			return result;
		}

		/// <summary>
		/// Move a SnapPoint and generate new one
		/// </summary>
		/// <param name="offset">Move offset</param>
		/// <returns>Updated SnapPoint</returns>
		public SnapPoint2 Move( SizeF offset )
		{
			// Returns a copy shifted by offset. For example, (10,20) moved by (5,-5) gives
			// (15,15), with the other values carried over.
			var pnt = new SnapPoint2( _snapLineType, _snapDirection, _point + offset, HitTestPoints.HitNull )
			{
				SectionIndex = this.SectionIndex,
				ComponentBottom = ComponentBottom,
				ComponentLeft = ComponentLeft,
				ComponentRight = ComponentRight,
				ComponentTop = ComponentTop,
				HitPoint = HitPoint
			};

			return pnt;
		}

		#endregion
	}
}
