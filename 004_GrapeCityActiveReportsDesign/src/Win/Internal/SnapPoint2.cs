/*
 * Immutable snap point: a position in report coordinates with a snap line type, a snap direction,
 * a hit point, a section index, and settable component edge and offset lengths. The internal
 * constructor derives the direction from the line type, and the public one keeps a passed
 * direction only when it is Both. SetSectionIndex, AddSnapLineType and Move leave the instance
 * unchanged and return a new copy with one thing changed and most other values carried over.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class SnapPoint2
    {
        /// <summary>
        /// Built with type None, direction Both, an empty point and HitNull, so IsEmpty is true for
        /// it.
        /// </summary>
        public readonly static SnapPoint2 Empty;
        private readonly PointF _point;
        private readonly GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines.SnapDirection _snapDirection;
        private readonly GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines.SnapLineType _snapLineType;

        public HitTestPoints HitPoint { get; private set; }

        public float X => this._point.X;

        public float Y => this._point.Y;

        public GrapeCity.ActiveReports.PageReportModel.Length ComponentBottom { get; set; }

        public GrapeCity.ActiveReports.PageReportModel.Length ComponentRight { get; set; }

        public GrapeCity.ActiveReports.PageReportModel.Length ComponentLeft { get; set; }

        public GrapeCity.ActiveReports.PageReportModel.Length ComponentTop { get; set; }

        public GrapeCity.ActiveReports.PageReportModel.Length OffsetLeft { get; set; }

        public GrapeCity.ActiveReports.PageReportModel.Length OffsetTop { get; set; }

        public GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines.SnapDirection SnapDirection
        {
            get
            {
                return this._snapDirection;
            }
        }

        public GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines.SnapLineType SnapLineType
        {
            get
            {
                return this._snapLineType;
            }
        }

        static SnapPoint2()
        {
            Empty = new SnapPoint2(GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines.SnapLineType.None, GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines.SnapDirection.Both, PointF.Empty, HitTestPoints.HitNull);
        }

        /// <summary>
        /// The chained constructor runs first and derives the direction from the type; the passed
        /// direction replaces it only when it is Both. Example: type None with Horizontal stays
        /// Vertical.
        /// </summary>
        public SnapPoint2(GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines.SnapLineType snapLineType, GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines.SnapDirection snapDirection, PointF point, HitTestPoints hitPoint = HitTestPoints.HitNull) : this(snapLineType, point, hitPoint)
        {
            if (snapDirection == GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines.SnapDirection.Both)
            {
                this._snapDirection = snapDirection;
            }
        }

        internal SnapPoint2(GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines.SnapLineType snapLineType, PointF reportPoint, HitTestPoints hitPoint = HitTestPoints.HitNull)
        {
            // The -129 mask clears the bit with value 128, so a type carrying that bit along with
            // BoundLeft or BoundRight still gets Horizontal.
            GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines.SnapLineType snapLineType1 = snapLineType & (GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines.SnapLineType)(-129);
            if (snapLineType1 == GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines.SnapLineType.BoundLeft || snapLineType1 == GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines.SnapLineType.BoundRight)
            {
                this._snapDirection = GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines.SnapDirection.Horizontal;
            }
            else
            {
                this._snapDirection = GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines.SnapDirection.Vertical;
            }
            // The stored type keeps that bit; only the direction test uses the masked value.
            this._snapLineType = snapLineType;
            this._point = reportPoint;
            this.HitPoint = hitPoint;
        }

        public override string ToString()
        {
            return string.Format("Point (x= {0}; y = {1})", this._point.X, this._point.Y);
        }

        public bool IsEmpty
        {
            get
            {
                // Empty only when the point is (0,0) and the type is None; direction, hit point
                // and section index are not checked.
                if (this._point.IsEmpty)
                {
                    return this._snapLineType == GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines.SnapLineType.None;
                }
                return false;
            }
        }

        /// <summary>
        /// Zero unless set by SetSectionIndex or carried over by AddSnapLineType or Move.
        /// </summary>
        internal int SectionIndex
        {
                get;
                private set;
        }

        internal SnapPoint2 SetSectionIndex(int index)
        {
            // Passing the stored direction back through the public constructor reproduces it: Both
            // is kept, and any other direction was derived from this same type. OffsetLeft and
            // OffsetTop are not copied.
            return new SnapPoint2(this._snapLineType, this._snapDirection, this._point, HitTestPoints.HitNull)
            {
                SectionIndex = index,
                ComponentBottom = this.ComponentBottom,
                ComponentLeft = this.ComponentLeft,
                ComponentRight = this.ComponentRight,
                ComponentTop = this.ComponentTop,
                HitPoint = this.HitPoint
            };
        }

        internal SnapPoint2 AddSnapLineType(GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines.SnapLineType type)
        {
            // The combined type re-derives the direction unless it was Both, so it can change;
            // HitPoint is not copied and stays HitNull, and the offsets are not copied either.
            return new SnapPoint2(this._snapLineType | type, this._snapDirection, this._point, HitTestPoints.HitNull)
            {
                SectionIndex = this.SectionIndex,
                ComponentBottom = this.ComponentBottom,
                ComponentLeft = this.ComponentLeft,
                ComponentRight = this.ComponentRight,
                ComponentTop = this.ComponentTop
            };
        }

        public SnapPoint2 Move(SizeF delta)
        {
            // Adds delta to the point; everything except the offsets is carried over.
            return new SnapPoint2(this._snapLineType, this._snapDirection, this._point + delta, HitTestPoints.HitNull)
            {
                SectionIndex = this.SectionIndex,
                ComponentBottom = this.ComponentBottom,
                ComponentLeft = this.ComponentLeft,
                ComponentRight = this.ComponentRight,
                ComponentTop = this.ComponentTop,
                HitPoint = this.HitPoint
            };
        }

/// <summary>
/// Unwraps the stored point; a null argument throws NullReferenceException.
/// </summary>
public static explicit operator PointF(SnapPoint2 snapPoint)
        {
            return snapPoint._point;
        }
    }
}
