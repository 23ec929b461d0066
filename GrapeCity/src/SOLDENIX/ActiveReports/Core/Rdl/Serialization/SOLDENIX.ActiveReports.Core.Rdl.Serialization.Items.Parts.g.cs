namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using System.Linq.Expressions;

    internal static class PartItemMapping
    {
        public static ObjectSerializer Create(RdlSerializationContext manager)
        {
            return
                ReportItemMappingExtensions.ReportItem<GrapeCity.ActiveReports.PageReportModel.PartItem>(
                    MappingBuilders.Class<GrapeCity.ActiveReports.PageReportModel.PartItem>(manager.GetArNamespace()), manager)
                       .Prop("Library", x => x.Library)
                       .Prop("ReportPart", x => x.ReportPart)
                       .Prop("OverflowName", x => x.OverflowName, PropertyCoders.OptionalString)
                       .Prop("ZIndex", x => x.ZIndex, PropertyCoders.IntDefZero)
                       .Prop("MappedProperties", x => x.Properties,
                             PropertyCoders.Surrogate<GrapeCity.ActiveReports.PageReportModel.MappedPropertiesCollection>(
                                 manager,
                                 "MappedProperties"))
                       .End()
                       .Invoke(manager);
        }

        public static ObjectSerializer MappedPropertySurrogate(RdlSerializationContext manager)
        {
            return
                MappingBuilders.Class<GrapeCity.ActiveReports.PageReportModel.MappedProperty>(manager.GetArNamespace())
                       .Attr("Name", x => x.Name)
                       .Prop(x => x.Value, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString)
                       .End()
                       .Invoke(manager);
        }

        public static ObjectSerializer MappedPropertiesSurrogate(RdlSerializationContext manager)
        {
            return
                MappingBuilders.Collection<GrapeCity.ActiveReports.PageReportModel.MappedPropertiesCollection,
                    GrapeCity.ActiveReports.PageReportModel.MappedProperty>(
                    manager, "MappedProperties", manager.GetArNamespace());
        }
    }
}
