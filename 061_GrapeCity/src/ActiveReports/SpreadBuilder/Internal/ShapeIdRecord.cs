namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// A drawing shape id, written as the shape index in the low 10 bits and the drawing group id
    /// above them.
    /// </summary>
    internal sealed class ShapeIdRecord
    {
        public uint groupId;
        public uint shapeIndex;
    }
}
