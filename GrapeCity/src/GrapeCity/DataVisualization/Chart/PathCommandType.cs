/*
 * Names the six kinds of command that a path can be built from.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public enum PathCommandType
    {
        MoveTo,
        LineTo,
        CurveTo,
        QuadraticCurveTo,
        Arc,
        Close
    }
}
