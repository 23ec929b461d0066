namespace GrapeCity.Enterprise.Data.DataEngine.Collections
{
    /// <summary>
    /// A sequence whose items can also be counted and read by index, as the intersections of the
    /// data engine need. Written from its implementers and callers.
    /// </summary>
    public interface IReadOnlyList<T> : System.Collections.Generic.IReadOnlyList<T>
    {
    }
}
