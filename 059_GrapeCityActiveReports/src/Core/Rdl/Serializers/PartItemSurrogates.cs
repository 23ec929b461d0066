/*
 * Builds the XML serializers for a part item, which records a library, a report part, an overflow
 * name, a z-index and a list of mapped properties, and for those mapped properties. Create adds
 * the part's own fields to the shared report item mapping. Its MappedProperties value is coded
 * through SurrogateHelpers.Prop, which looks up the surrogate registered under that name at read
 * and write time, so it pairs with MappedPropertiesSurrogate.
 */
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using static GrapeCity.ActiveReports.Core.Rdl.Seralization.Common.Coders;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal static class PartItemSurrogates
    {
        public static SerializerBase Create(SerializationContext manager) => ReportItemMappings.ReportItem(SerializerBuilder.Type<PartItem>(nameof(PartItem), NamespaceResolver.GetRdlNamespaceUri(NamespaceUriIdentifier.Ar2023_08), null), manager)
            .Prop(nameof(PartItem.Library), x => x.Library)
            .Prop(nameof(PartItem.ReportPart), x => x.ReportPart)
            .Prop(nameof(PartItem.OverflowName), x => x.OverflowName, OptionalString)
            .Prop(nameof(PartItem.ZIndex), x => x.ZIndex, IntDefZero)
            .Prop("MappedProperties", x => x.Properties, manager)
            .BuildSurrogate(manager);

        /// <summary>
        /// Name goes out as an XML attribute and Value as a child element, with
        /// ExpressionInfo.EmptyString as its default.
        /// </summary>
        public static SerializerBase MappedPropertySurrogate(SerializationContext manager) => SerializerBuilder.Type<MappedProperty>(nameof(MappedProperty), NamespaceResolver.GetRdlNamespaceUri(NamespaceUriIdentifier.Ar2023_08), null)
            .Attr(nameof(MappedProperty.Name), x => x.Name)
            .Prop(x => x.Value, ExpressionInfo.EmptyString)
            .BuildSurrogate(manager);

        public static SerializerBase MappedPropertiesSurrogate(SerializationContext manager) => SurrogateHelpers.Collection<MappedPropertiesCollection, MappedProperty>(manager, "MappedProperties", manager.GetArNamespace());
    }
}
