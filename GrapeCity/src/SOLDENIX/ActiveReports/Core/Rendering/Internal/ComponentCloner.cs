/*
 * Deep-copies a report component by serializing it to memory and deserializing a new instance,
 * with the serializer provider bound to the given Report; the copy is then attached to the same
 * Parent as the source.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using System;
    using System.IO;
    using GrapeCity.ActiveReports.PageReportModel;

    internal static class ComponentCloner
    {
        public static IReportComponent Clone(this IReportComponent p, Report report)
        {
            IComponentSerializationProvider provider = new DesignerSerializationProvider(() => report);
            if (provider.GetSerializer(p.GetType()) is IComponentSerializationService serializer)
            {
                var ms = new MemoryStream();
                serializer.Serialize(p, ms);

                // A new stream over the written bytes starts at position zero, so deserialization
                // reads from the beginning.
                ms = new MemoryStream(ms.ToArray());
                var cloned = (IReportComponent)serializer.Deserialize(ms);
                cloned.Parent = p.Parent;
                return cloned;
            }

            // Thrown when the provider has no serialization service for the component's runtime
            // type.
            throw new InvalidOperationException();
        }

        public static Tablix Clone(this Tablix t, Report report)
        {
            return (Tablix)Clone((IReportComponent)t, report);
        }
    }
}
