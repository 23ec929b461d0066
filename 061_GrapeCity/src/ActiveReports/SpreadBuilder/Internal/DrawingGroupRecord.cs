namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// Body of the drawing group record: the largest shape id, the count of id clusters, and the
    /// counts of shapes and drawings saved.
    /// </summary>
    internal sealed class DrawingGroupRecord
    {
        public ShapeIdRecord spidMax = new ShapeIdRecord();
        public uint cidcl;
        public uint cspSaved;
        public uint cdgSaved;
    }
}
