namespace GrapeCity.SharpCells
{
    using System.ComponentModel;

    /// <summary>
    /// Kind of a drawing shape. Written from its callers: the DRAWING record writes
    /// <c>(ushort)ShapeType</c> as the instance of the Escher shape record, so the values are the
    /// Escher shape type numbers (20 line, 75 picture frame).
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum ShapeType
    {
        Line = 20,
        Image = 75
    }
}
