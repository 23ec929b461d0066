using System;
using System.Drawing;
using System.Numerics;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Describes graph mouse event parameters.
	/// </summary>
    public sealed class GraphMouseEventArgs : EventArgs
    {
        private readonly ISharpGraph graph;
        private readonly ShapeArea shapeArea;
        private readonly Point sourcePoint;
        private readonly PointF userPoint;
        private readonly bool isLeftMouseButton;
        private readonly int pointIndex;

        /// <summary>
        /// Instantiates a new instance of the <see cref="GraphMouseEventArgs"/> parameters.
        /// </summary>
        public GraphMouseEventArgs(ISharpGraph graph, ShapeArea shapeArea, Point sourcePoint, bool isLeftMouseButton, int pointIndex = -1)
        {
            this.graph = graph;
            this.shapeArea = shapeArea;
            this.sourcePoint = sourcePoint;
            // The user point is computed once, here, from the area as it is at construction time.
            this.userPoint = ToUserPoint(shapeArea, sourcePoint);
            this.isLeftMouseButton = isLeftMouseButton;
            this.pointIndex = pointIndex;
        }

        private static PointF ToUserPoint(ShapeArea area, PointF point)
        {
            // Both the inverted transform and the draw parameters' agyv are needed. If either is
            // missing, the user point is PointF.Empty, which is the same as a real point at 0,0.
            if (area?.InvertedTransform != null && area.DrawParams?.agyv != null)
            {
                // The screen point is first taken back through the area's inverted transform, then
                // mapped by agyv into chart values.
                var transformed = Vector2.Transform(new Vector2(point.X, point.Y), area.InvertedTransform);
                return area.DrawParams.agyv.Transform(new PointF(transformed.X, transformed.Y));
            }
            return PointF.Empty;
        }

        /// <summary>
        /// Gets the <see cref="ISharpGraph"/> instance related with the event.
        /// </summary>
        public ISharpGraph Graph => graph;

        /// <summary>
        /// Gets the index of a point in the series related with the event
        /// </summary>
        public int PointIndex => pointIndex;

        /// <summary>
        /// Gets a boolean value that indicates whether the left mouse button was pressed
        /// </summary>
        public bool IsLeftMouseButton => isLeftMouseButton;

        /// <summary>
        /// Gets the <see cref="PointF"/> in user space of the chart that corresponds to the mouse position from which event occurs.
        /// </summary>
        public PointF UserPoint => userPoint;

        /// <summary>
        /// Gets the mouse position represented by the <see cref="Point"/> from which event occurs.
        /// </summary>
        public Point SourcePoint => sourcePoint;

        ///<summary cref="ShapeArea">
        ///The area containing the element that generated the mouse event.
        /// </summary>
        public ShapeArea ShapeArea => shapeArea;
    }
}
