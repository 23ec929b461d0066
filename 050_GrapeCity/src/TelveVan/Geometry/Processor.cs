using System.Numerics;
using Clipper2Lib;

namespace TelveVan.Geometry
{
    /// <summary>
    /// Boolean operations between two polygons. The clipping itself is handed to the Clipper2
    /// package; rings are read with the even-odd rule, so holes need no particular orientation.
    /// </summary>
    internal sealed class Processor
    {
        // Decimal places kept by Clipper2 when it rounds the coordinates to integers.
        private const int Precision = 4;

        public Path Subject { get; set; }

        public Path Clipper { get; set; }

        public Path Compute(OperationType operation)
        {
            PathsD result = Clipper2Lib.Clipper.BooleanOp(ToClipType(operation), ToPaths(Subject), ToPaths(Clipper), FillRule.EvenOdd, Precision);
            var path = new Path();
            foreach (PathD ring in result)
            {
                var contour = new Contour(path);
                foreach (PointD point in ring)
                    contour.Add(new Vector2((float)point.x, (float)point.y));
                path.Add(contour);
            }
            return path;
        }

        private static ClipType ToClipType(OperationType operation)
        {
            switch (operation)
            {
                case OperationType.Intersection:
                    return ClipType.Intersection;
                case OperationType.Union:
                    return ClipType.Union;
                case OperationType.Difference:
                    return ClipType.Difference;
                default:
                    return ClipType.Xor;
            }
        }

        private static PathsD ToPaths(Path path)
        {
            var paths = new PathsD();
            if (path == null)
                return paths;
            foreach (var contour in path.Contours)
            {
                var ring = new PathD(contour.Count);
                foreach (var point in contour.Points())
                    ring.Add(new PointD(point.X, point.Y));
                paths.Add(ring);
            }
            return paths;
        }
    }
}
