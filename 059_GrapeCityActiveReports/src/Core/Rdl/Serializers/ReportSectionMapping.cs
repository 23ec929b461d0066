/*
 * Describes how a report section and a list of sections map to RDL XML, using a fluent builder
 * whose result is wrapped into a surrogate serializer. Create declares the element name and
 * namespace, the Name attribute, and each child property with either a value coder or the import
 * manager. Collection wraps sections under a ReportSections element.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Seralization.Common;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal static class ReportSectionMapping
    {
        public static SerializerBase Create(ImportManager manager)
        {
            return SurrogateHelpers.BuildSurrogate<ReportSection>(
                    SerializerBuilder.Type<ReportSection>("ReportSection", NamespaceResolver.GetRdlNamespaceUri(NamespaceUriIdentifier.Ar2023_08))
                    .Attr("Name", x => x.Name)
                    .Prop("DisplayName", x => x.DisplayName, ExpressionCoder.Expression.Default.Null.SkipOnWrite())
                    .Prop("Label", x => x.Label, Coders.Default<ExpressionInfo>(ExpressionCoder.Expression, null))
                    .Prop("Body", x => x.Body, manager)
                    .Prop("Page", x => x.Page, manager, "ReportSectionPage")
                    .Prop("Width", x => x.Width, LengthCoder.Length.Default.Zero)
                    .Prop("Visibility", x => x.Visibility, manager)
                    .Prop("DataElementName", x => x.DataElementName, Coders.StringDefEmpty)
                    .Prop("DataElementOutput", x => x.DataElementOutput, Coders.Enum(manager.Defaults.DataElementOutputDefault))
                    .Prop("CustomProperties", x => x.CustomProperties, manager), manager);
        }

        public static SerializerBase Collection(ImportManager manager)
        {
            // Collection items use the namespace reported by the manager, while the section
            // element itself is bound to a fixed namespace identifier from NamespaceResolver.
            return SurrogateHelpers.Collection<ReportSectionsCollection, ReportSection>(
                manager, "ReportSections", manager.GetArNamespace());
        }

    }
}
