/*
 * Asks a serialization provider for the serializer registered for type T and casts it to the
 * component serialization service, giving null when the returned object is not one.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class ComponentSerializationExtensions
    {
        public static PageReportModel.IComponentSerializationService GetSerializer<T>(this PageReportModel.IComponentSerializationProvider serializationProvider)
            where T : class
        {
            return serializationProvider.GetSerializer(typeof(T)) as PageReportModel.IComponentSerializationService;
        }
    }
}
