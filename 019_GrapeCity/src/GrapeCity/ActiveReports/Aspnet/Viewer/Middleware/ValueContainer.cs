namespace GrapeCity.ActiveReports.Aspnet.Viewer.Middleware
{
    /// <summary>
    /// One value answered as a JSON object (declared nowhere: written from ViewerRegistration's language route, which
    /// answers the request's Accept-Language header in it).
    /// </summary>
    internal class ValueContainer<T>
    {
        public ValueContainer(T value) => Value = value;

        public T Value { get; }
    }
}
