/*
 * How drawing objects show: as shapes, as placeholders, or hidden.
 */
namespace GrapeCity.SharpCells
{
    internal enum DisplayDrawingObjects
    {
        DisplayShapes = 0,
        Placeholders = 1,
        Hide = 2
    }
}
