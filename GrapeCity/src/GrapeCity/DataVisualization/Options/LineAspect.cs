namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// How the points of a line or area series are joined.
    /// </summary>
    public enum LineAspect
    {
        Default,
        Line,
        Spline,
        BezierCurve,
        StepLeft,
        StepCenter,
        StepRight,
        Straight
    }
}
