/*
 * Builds serializers for report slicers through a fluent mapping in the manager's namespace. A
 * slicer maps Name as an attribute, MultiValue as a boolean defaulting to false, and DefaultValue
 * through its surrogate.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using GrapeCity.ActiveReports.PageReportModel;

    internal static class ReportSlicerMapping
    {
        public static ObjectSerializer Create(RdlSerializationContext manager)
        {
            return MappingBuilders.Class<ReportSlicer>(manager.GetArNamespace())
                .Attr("Name", x => x.Name)
                .Prop("MultiValue", x => x.MultiValue, PropertyCoders.Bool(false))
                .Prop("DefaultValue", x => x.DefaultValue, PropertyCoders.Surrogate<DefaultValue>(manager))
                .End()
                .Invoke(manager);
        }

        public static ObjectSerializer Collection(RdlSerializationContext manager)
        {
            // The collection serializer wraps individual slicers in a ReportSlicers element.
            return MappingBuilders.Collection<ReportSlicersCollection, ReportSlicer>(manager, "ReportSlicers", manager.GetArNamespace());
        }
    }
}
