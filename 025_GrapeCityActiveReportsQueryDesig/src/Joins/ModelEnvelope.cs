namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    /// <summary>
    /// The whole model, sent back when a request changed it: under "model", so the client tells it from
    /// a route's own value.
    /// </summary>
    internal sealed class ModelEnvelope<T>
    {
        public readonly T model;

        public ModelEnvelope(T value)
        {
            model = value;
        }
    }
}
