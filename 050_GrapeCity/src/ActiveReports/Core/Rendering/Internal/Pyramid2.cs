/*
 * Builds and draws a 3D pyramid or frustum whose base is a regular polygon, placed inside a bounds
 * rectangle on the current drawing plane. Render derives a local frame from the plane axes and the
 * bounds. It builds one Plane for the top cap, one for the bottom cap and one for each side, then
 * draws shared unit-space polygons onto each plane in turn. Faces are split into two passes by
 * whether they face the observer, and all drawing runs inside a Graphics3DBase.StateScope.
 */
using System;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class Pyramid2 : ChartDrawable
	{
        /// <summary>
        /// Layout of the planes array in Render: top cap, bottom cap, then one side per base vertex
        /// starting at index 2.
        /// </summary>
        private const int TOP_PLANE_IDX = 0;
        private const int BOTTOM_PLANE_IDX = 1;
        private const int FIRSTSIDE_PLANE_IDX = 2;

        // properties
        private RectangleF bounds;
        public ChartBackdrop FillStyle
        {
            get { return fillStyle; }
            set { fillStyle = value; }
        }

        public Pen2 LineStyle
        {
            get { return lineStyle; }
            set { lineStyle = value; }
        }

        public RectangleF Bounds
        {
            get { return bounds; }
            set { bounds = value; }
        }

        /// <summary>
        /// Number of base polygon vertices; values below 3 are rejected.
        /// </summary>
        private int vertexCount = 3;
        public int VertexCount
        {
            get { return vertexCount; }
            set
            {
                if(value < 3)
                    throw new ArgumentOutOfRangeException("ShapePyramid.Planes", value, "Should be equal or more than 3");
                vertexCount = value;
            }
        }

        /// <summary>
        /// Scales the top cap against the base: 0 gives a single apex point, 1 gives equal caps,
        /// and values up to 10 give a top wider than the base.
        /// </summary>
        private float topRadiusFactor;
        public float TopRadiusFactor
        {
            get { return topRadiusFactor; }
            set
            {
                if(value < 0 || value > 10)
                    throw new ArgumentOutOfRangeException("ShapePyramid.RadiusBottom", value, "Should be positive and less than 10");
                topRadiusFactor = value;
            }
        }

        private float rotationAngle;
        public float RotationAngle
        {
            get { return rotationAngle; }
            set { rotationAngle = value; }
        }

        /// <summary>
        /// Depth of the base across the plane, as a multiple of half the bounds width.
        /// </summary>
        private float depth = 1;
        public float Depth
        {
            get { return depth; }
            set { depth = value; }
        }

        // fields
        private ChartBackdrop fillStyle;
        private Pen2 lineStyle;
        /// <summary>
        /// Shifts the whole shape along the world Z axis (Vector3d.OrtZ).
        /// </summary>
        private float offsetZ;

		public Pyramid2(Pen2 lineStyle, ChartBackdrop fillStyle, RectangleF bounds)
		{
            this.lineStyle = lineStyle;
            this.fillStyle = fillStyle;
            this.bounds = bounds;
		}

        public float OffsetZ
        {
            get
            {
                return offsetZ;
            }
            set
            {
                offsetZ = value;
            }
        }
        
        #region draw
        protected override void Render(Graphics3DBase graphics)
        {
            using(new Graphics3DBase.StateScope(graphics))
            {
                // The base centre sits at the horizontal middle of bounds and at bounds.Y. The top
                // lies bounds.Height further along the plane's Y axis.
                Vector3d origin = graphics.PlaneOrigin + graphics.PlaneAxisX * (bounds.X + bounds.Width / 2) + graphics.PlaneAxisY * bounds.Y + Vector3d.OrtZ * offsetZ;
                Vector3d axisX = graphics.PlaneAxisX * bounds.Width / 2;
                Vector3d axisY = graphics.PlaneAxisY * bounds.Height;
                Vector3d axisZ = -(axisX ^ axisY);
                // Rescales axisZ to depth times half the width, e.g. width 40 and depth 1 give a
                // length of 20.
                axisZ *= depth * bounds.Width / 2 / axisZ.Length;
                // Flips axisZ when the graphics is left-handed.
                if (graphics.IsLeftHanded)
                    axisZ = -axisZ;
                // Vertices lie on the unit circle starting at rotationAngle, e.g. 4 vertices give
                // steps of π/2.
                float angleStep = 6.2831855f / vertexCount;
                PointF[] unitPoints = new PointF[vertexCount];
                for (int i = 0; i < vertexCount; i++)
                {
                    float angle = rotationAngle + angleStep * i;
                    unitPoints[i] = new PointF((float)Math.Cos(angle), (float)Math.Sin(angle));
                }
                Plane[] planes = new Plane[vertexCount + 2];
                // The cap axes are scaled by topRadiusFactor, so the same unit polygon draws a
                // smaller or larger top.
                planes[TOP_PLANE_IDX] = new Plane(origin + axisY, axisX * topRadiusFactor, axisZ * topRadiusFactor);
                // The bottom plane uses -axisX, which reverses its facing. bottomPoints negate X
                // in turn, so the bottom vertices still land directly under the top ones.
                planes[BOTTOM_PLANE_IDX] = new Plane(origin, -axisX, axisZ);
                for (int i = 0; i < vertexCount; i++)
                {
                    PointF mid = new PointF((unitPoints[i].X + unitPoints[(i + 1) % vertexCount].X) / 2, (unitPoints[i].Y + unitPoints[(i + 1) % vertexCount].Y) / 2);
                    Vector3d sideOrigin = origin + axisX * mid.X + axisZ * mid.Y;
                    // Each side maps local x in -1..1 onto its base edge. Local y 0..1 spans the
                    // slant up to the matching top edge midpoint, which lies at axisY plus the
                    // midpoint offset scaled by topRadiusFactor - 1.
                    Vector3d sideAxisX = axisX * (unitPoints[(i + 1) % vertexCount].X - unitPoints[i].X) / 2 + axisZ * (unitPoints[(i + 1) % vertexCount].Y - unitPoints[i].Y) / 2;
                    Vector3d sideAxisY = axisY + axisX * mid.X * (topRadiusFactor - 1) + axisZ * mid.Y * (topRadiusFactor - 1);
                    planes[i + FIRSTSIDE_PLANE_IDX] = new Plane(sideOrigin, sideAxisX, sideAxisY);
                }
                // Gradient area for the sides. A top wider than the base widens it, e.g. factor 2
                // inflates it by 1 on each side to x -2..2, matching the top edge.
                RectangleF sideRect = new RectangleF(-1, 0, 2f, 1f);
                if (topRadiusFactor > 1)
                    sideRect.Inflate(sideRect.Width * (topRadiusFactor - 1) / 2f, 0f);
                fillStyle.FitToRectangle(sideRect);
                // One trapezoid is reused for every side, with its top edge scaled by
                // topRadiusFactor.
                Polyline3D sidePolygon = new Polyline3D(new PointF[]
                {
    new PointF(-1, 0f),
    new PointF(1, 0f),
    new PointF(topRadiusFactor * 1, 1f),
    new PointF(-topRadiusFactor * 1, 1f)
                });
                sidePolygon.FillStyle = fillStyle;
                sidePolygon.LineStyle = lineStyle;
                sidePolygon.IsClosed = true;
                PointF[] topPoints = new PointF[vertexCount];
                PointF[] bottomPoints = new PointF[vertexCount];
                for (int i = 0; i < vertexCount; i++)
                {
                    float angle = rotationAngle + angleStep * i;
                    topPoints[i] = new PointF((float)Math.Cos(angle) * 1, (float)Math.Sin(angle) * 1);
                    bottomPoints[i] = new PointF(-topPoints[i].X, topPoints[i].Y);
                }
                Polyline3D capPolygon = new Polyline3D(topPoints);
                // The caps get a cloned backdrop fitted to the square around the unit circle
                // rather than to the side rectangle.
                capPolygon.FillStyle = (ChartBackdrop)fillStyle.Clone();
                capPolygon.LineStyle = lineStyle;
                capPolygon.IsClosed = true;
                RectangleF capRect = new RectangleF(-1, -1, 2, 2);
                capPolygon.FillStyle.FitToRectangle(capRect);
                // Pass 0 draws planes facing away from the observer and is skipped under
                // cfq.Orthogonal projection. Pass 1 draws the planes facing the observer, so near
                // faces end up over far ones.
                for (int i = 0; i < 2; i++)
                {
                    if ((i != 0 || graphics.Projection != cfq.Orthogonal))
                    {
                        bool onTopPlane = i != 0;
                        for (int j = 0; j < planes.Length; j++)
                        {
                            Plane plane = planes[j];
                            if (onTopPlane != graphics.IsPlaneOrientedToObserver(plane.Origin, plane.AxisX, plane.AxisY))
                                continue;
                            // The polygons are given in plane-local units, so each face is drawn
                            // by switching to its plane first.
                            graphics.SetPlane(plane.Origin, plane.AxisX / 1, plane.AxisY / 1);
                            if (j < FIRSTSIDE_PLANE_IDX)
                            {
                                capPolygon.Points = j == TOP_PLANE_IDX ? topPoints : bottomPoints;
                                AdjustCapFill(capPolygon, j);
                                graphics.Draw(capPolygon);
                            }
                            else
                                graphics.Draw(sidePolygon);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only gradient fills change. With a TopBottom gradient the caps get a solid Color or
        /// Color2; other gradients reuse the side backdrop; non-gradient fills keep the clone.
        /// </summary>
        private void AdjustCapFill(Polyline3D polygon, int planeIndex)
        {
            // adjust gradient of the upper plane, bacause it has Color color on top but
            // we have ctBottom gradient
            if (this.fillStyle.Style != BackdropStyle.Gradient)
                return;
            if (planeIndex == TOP_PLANE_IDX && fillStyle.Gradient == GradientType.TopBottom)
                polygon.FillStyle = new ChartBackdrop(fillStyle.Color, fillStyle.Alpha);
            else if (planeIndex == BOTTOM_PLANE_IDX && fillStyle.Gradient == GradientType.TopBottom)
                polygon.FillStyle = new ChartBackdrop(fillStyle.Color2, fillStyle.Alpha);
            else
                polygon.FillStyle = this.fillStyle;
        }

        /// <summary>
        /// Reports the bottom edge of bounds.
        /// </summary>
        public override float GetVerticalPosition()
        {
            return bounds.Bottom;
        }
        #endregion draw

        /// <summary>
        /// Origin and two axes of one face, tested against the observer and passed to SetPlane.
        /// </summary>
        private sealed class Plane
        {
            public readonly Vector3d Origin;
            public readonly Vector3d AxisX;
            public readonly Vector3d AxisY;

            public Plane(Vector3d origin, Vector3d ox, Vector3d oy)
            {
                Origin = origin;
                AxisX = ox;
                AxisY = oy;
            }
        }
    }
}
