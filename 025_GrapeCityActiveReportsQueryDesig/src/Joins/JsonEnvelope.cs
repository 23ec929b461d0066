namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    /// <summary>
    /// Every JSON reply of the query designer's routes: the value under "data" (the serializer writes
    /// public members by their names).
    /// </summary>
    internal sealed class JsonEnvelope<T>
    {
        public readonly T data;

        public JsonEnvelope(T value)
        {
            data = value;
        }
    }
}
