/*
 * Two static helpers: one wraps an angle in degrees into a half-open range, and one tests whether
 * two rectangles overlap.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;


class GeometryUtils {
    public static double NormalizeAngle(double angle) {
        // C# % keeps the dividend's sign, so -190 gives -190 and is lifted to 170; results lie in
        // [-180, 180).
        var normalized = (angle + 180) % 360 - 180;
        if (normalized < -180) {
            normalized = normalized + 360;
        }

        return normalized;
    }

    public static bool Intersects(IRectangle first, IRectangle second) {
        if (first == null || second == null) {
            return false;
        }

        // Touching edges count as overlapping, and this test treats top as the smaller y value.
        return !(second.left > first.right || second.right < first.left || second.top > first.bottom || second.bottom < first.top);
    }
}
