/*
 * Builds serializers for library references: each becomes a Library element with Name as an
 * attribute and Path as a child element, and Collection wraps them in a Libraries element that is
 * left out when the list is empty.
 */
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal static class PartsLibrarySurrogates
    {
        public static SerializerBase Create(SerializationContext manager) => SerializerBuilder.Type<PartsLibraryReference>("Library", NamespaceResolver.GetRdlNamespaceUri(NamespaceUriIdentifier.Ar2023_08), null)
            .Attr("Name", x => x.Name)
            .Prop(nameof(PartsLibraryReference.Path), x => x.Path)
            .BuildSurrogate(manager);

        public static SerializerBase Collection(SerializationContext manager) => SurrogateHelpers.Collection<LibrariesCollection, PartsLibraryReference>(manager, "Libraries", manager.GetArNamespace());
    }
}
