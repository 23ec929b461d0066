using System;
using System.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Seralization.Common;
using IRDocumentMap = GrapeCity.ActiveReports.PageReportModel.DocumentMap;
using IRDocumentMapLevel = GrapeCity.ActiveReports.PageReportModel.DocumentMapLevel;
using IRNumberingStyle = GrapeCity.ActiveReports.PageReportModel.NumberingStyle;
using IRDocumentMapSource = GrapeCity.ActiveReports.PageReportModel.DocumentMapSource;
using GrapeCity.ActiveReports.Core.Rdl.Extensibility;


namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    using SB = Persistence.Xml.SerializerBuilder;

    internal static class DocumentMapSerializer
    {
        private static string GetRdlXmlNamespaceUri(SerializationContext manager)
        {
            if (!manager.IsArNamespace)
                return NamespaceResolver.GetRdlNamespaceUri(GrapeCity.ActiveReports.Rdl.NamespaceUriIdentifier.RdlExtension);

            return NamespaceResolver.GetRdlNamespaceUri(GrapeCity.ActiveReports.Rdl.NamespaceUriIdentifier.Ar2023_08);
        }

        public static SerializerBase Create(SerializationContext manager, string namespaceUri = null)
        {
            return SurrogateHelpers.BuildSurrogate(SB.Type<IRDocumentMap>("DocumentMap", namespaceUri ?? GetRdlXmlNamespaceUri(manager), null)
                .Prop("NumberingStyle", x => x.NumberingStyle, Coders.Default(Coders.Enum<IRNumberingStyle>(), IRNumberingStyle.None))
                .Prop("Source", x => x.Source, Coders.Default(Coders.Enum<IRDocumentMapSource>(), IRDocumentMapSource.All))
                .Prop("Levels", x => x.Levels, SB.Collection<IRDocumentMapLevel>(CreateLevelsSerializer(manager)), x => x.Count == 0), manager);
        }

        static IXmlItemSerializer CreateLevelsSerializer(SerializationContext manager)
        {
            return SB.Type<IRDocumentMapLevel>("Level", GetRdlXmlNamespaceUri(manager), null)
                .Prop("NumberingStyle", x => x.NumberingStyle, Coders.Default(Coders.Enum<IRNumberingStyle>(), IRNumberingStyle.Decimal))
                .BuildXmlSerializer();
        }
    }
}
