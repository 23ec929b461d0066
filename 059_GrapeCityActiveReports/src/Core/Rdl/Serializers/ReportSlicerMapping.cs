/*
 * Maps a report slicer and its collection to RDL XML through the fluent surrogate builder. Create
 * binds the Name attribute, a MultiValue flag that defaults to false, and a DefaultValue handled
 * by the manager. Collection groups slicers under a ReportSlicers element in the manager's
 * namespace.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Seralization.Common;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal static class ReportSlicerMapping
    {
        public static SerializerBase Create(ImportManager manager)
        {
            return SurrogateHelpers.BuildSurrogate<ReportSlicer>(
                SerializerBuilder.Type<ReportSlicer>("ReportSlicer", NamespaceResolver.GetRdlNamespaceUri(NamespaceUriIdentifier.Ar2023_08))
                .Attr("Name", x => x.Name)
                .Prop("MultiValue", x => x.MultiValue, Coders.Bool(false))
                .Prop("DefaultValue", x => x.DefaultValue, manager), manager);

        }

        public static SerializerBase Collection(ImportManager manager)
        {
            return SurrogateHelpers.Collection<ReportSlicersCollection, ReportSlicer>(
                manager, "ReportSlicers", manager.GetArNamespace());
        }
    }
}
