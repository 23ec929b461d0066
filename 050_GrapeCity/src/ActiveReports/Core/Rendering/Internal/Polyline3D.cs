/*
 * Draws a polyline or polygon of PointF points in the current plane of a Graphics3DBase, with an
 * optional fill. The fill is applied only when IsClosed is true, and the outline is then stroked
 * on top of it.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class Polyline3D : ChartDrawable
    {
        public Polyline3D()
        {
        }

        public Polyline3D(Pen2 style, System.Drawing.PointF[] points)
        {
            this.lineStyle = style;
            this.points = points;
        }

        /// <summary>
        /// With no line style and no fill, this instance draws nothing until one of them is set.
        /// </summary>
        public Polyline3D(System.Drawing.PointF[] points) : this(null, points)
        {
        }

        /// <summary>
        /// Two-point form for a single segment.
        /// </summary>
        public Polyline3D(Pen2 style, System.Drawing.PointF startPoint, System.Drawing.PointF endPoint) : this(style, new System.Drawing.PointF[]
    {
        startPoint,
        endPoint
    })
        {
        }

        public ChartBackdrop FillStyle
        {
            get
            {
                return this.fillStyle;
            }
            set
            {
                this.fillStyle = value;
            }
        }

        public Pen2 LineStyle
        {
            get
            {
                return this.lineStyle;
            }
            set
            {
                this.lineStyle = value;
            }
        }

        public System.Drawing.PointF[] Points
        {
            get
            {
                return this.points;
            }
            set
            {
                this.points = value;
            }
        }

        /// <summary>
        /// Defaults to false. It decides both whether the fill is drawn and whether DrawPolygon
        /// closes the outline.
        /// </summary>
        public virtual bool IsClosed
        {
            get
            {
                return this.isClosed;
            }
            set
            {
                this.isClosed = value;
            }
        }

        protected override void Render(Graphics3DBase graphics)
        {
            if (this.fillStyle != null && this.IsClosed)
            {
                graphics.FillPolygon(this.fillStyle, this.Points);
            }
            if (this.lineStyle != null)
            {
                // The pen's IsCentered flag is passed through to place the stroke relative to the
                // path.
                graphics.DrawPolygon(this.lineStyle, this.Points, this.IsClosed, this.lineStyle.IsCentered);
            }
        }

        private Pen2 lineStyle;

        private System.Drawing.PointF[] points;

        private ChartBackdrop fillStyle;

        private bool isClosed;
    }
}
