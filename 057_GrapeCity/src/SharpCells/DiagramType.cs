/*
 * Diagram layouts numbered 0 to 6 in alphabetical order, with DiagramMixed as 1.
 */
namespace GrapeCity.SharpCells
{
    internal enum DiagramType
    {
        DiagramCycle = 0,
        DiagramMixed = 1,
        DiagramOrgChart = 2,
        DiagramPyramid = 3,
        DiagramRadial = 4,
        DiagramTarget = 5,
        DiagramVenn = 6
    }
}
