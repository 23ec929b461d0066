/*
 * Builds serializers for report parts and the properties each part exposes. A ReportPart element
 * carries Name as an attribute and its other fields as child elements. Its property list is
 * written through the surrogate registered as ReportPartProperties, which is the collection name
 * ReportPartPropertiesSurrogate uses, so the two names must match. Each list gets a container
 * element only when it has items.
 */
using System;
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Seralization.Common;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using static GrapeCity.ActiveReports.Core.Rdl.Seralization.Common.Coders;
using ExpressionCoder = GrapeCity.ActiveReports.Core.Rdl.Seralization.Common.ExpressionCoder;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal static class ReportPartSurrogates
    {
        public static SerializerBase Collection(SerializationContext manager) => SurrogateHelpers.Collection<ReportPartsCollection, ReportPart>(manager, "ReportParts", manager.GetArNamespace());

        /// <summary>
        /// Names given to Prop become child element names, and most come from nameof, so renaming a
        /// model member also renames its XML element; SizeMode falls back to Resizable.
        /// </summary>
        public static SerializerBase Create(SerializationContext manager) => SerializerBuilder.Type<ReportPart>(nameof(ReportPart), NamespaceResolver.GetRdlNamespaceUri(NamespaceUriIdentifier.Ar2023_08), null)
            .Attr("Name", x => x.Name)
            .Prop(nameof(ReportPart.DisplayName), x => x.DisplayName, OptionalString)
            .Prop(nameof(ReportPart.Description), x => x.Description, OptionalString)
            .Prop(nameof(PageReportModel.ReportPart.ReportItemName), x => x.ReportItemName)
            .Prop(nameof(ReportPart.SizeMode), x => x.SizeMode, ReportPartSizeMode.Resizable)
            .Prop("ReportPartProperties", x => x.Properties, manager)
            .BuildSurrogate(manager);

        /// <summary>
        /// Each property becomes a ReportPartProperty element: DefaultValue uses the expression
        /// coder's null default and PropertyType falls back to String.
        /// </summary>
        public static SerializerBase ReportPartPropertySurrogate(SerializationContext manager) => SerializerBuilder.Type<ReportPartProperty>(nameof(ReportPartProperty), NamespaceResolver.GetRdlNamespaceUri(NamespaceUriIdentifier.Ar2023_08), null)
            .Attr("Name", x => x.Name)
            .Prop(nameof(ReportPartProperty.Category), x => x.Category, OptionalString)
            .Prop(nameof(ReportPartProperty.Description), x => x.Description, OptionalString)
            .Prop(nameof(ReportPartProperty.DisplayName), x => x.DisplayName, OptionalString)
            .Prop(nameof(ReportPartProperty.DefaultValue), x => x.DefaultValue, ExpressionCoder.Expression.Default.Null)
            .Prop(nameof(ReportPartProperty.PropertyType), x => x.PropertyType, ReportPartPropertyType.String)
            .BuildSurrogate(manager);

        public static SerializerBase ReportPartPropertiesSurrogate(SerializationContext manager) => SurrogateHelpers.Collection<ReportPartPropertiesCollection, ReportPartProperty>(manager, "ReportPartProperties", manager.GetArNamespace());
    }
}
