namespace GrapeCity.Enterprise.Data.DataEngine
{
    /// <summary>
    /// A sequence that keeps the items it has read, so that it is enumerated from its source at
    /// most once; read items can be counted and indexed. Written from its implementer and callers.
    /// </summary>
    public interface IBuffer<T> : Collections.IReadOnlyList<T>
    {
        /// <summary>
        /// Reads the rest of the source into the buffer.
        /// </summary>
        void BufferizeAll();
    }
}
