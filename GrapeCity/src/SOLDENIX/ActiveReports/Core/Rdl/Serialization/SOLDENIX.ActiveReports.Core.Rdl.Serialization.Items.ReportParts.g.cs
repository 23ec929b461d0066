namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using System.Linq.Expressions;
    using GrapeCity.ActiveReports.PageReportModel;

    internal static class ReportPartMapping
    {
        public static ObjectSerializer Collection(RdlSerializationContext manager)
        {
            return
                MappingBuilders.Collection<GrapeCity.ActiveReports.PageReportModel.ReportPartsCollection,
                    GrapeCity.ActiveReports.PageReportModel.ReportPart>(manager,
                    "ReportParts",
                    manager.GetArNamespace());
        }

        public static ObjectSerializer Create(RdlSerializationContext manager)
        {
            return
                MappingBuilders.Class<GrapeCity.ActiveReports.PageReportModel.ReportPart>(manager.GetArNamespace())
                       .Attr("Name", x => x.Name)
                       .Prop("DisplayName", x => x.DisplayName, PropertyCoders.OptionalString)
                       .Prop("Description", x => x.Description, PropertyCoders.OptionalString)
                       .Prop("ReportItemName", x => x.ReportItemName)
                       .Prop("SizeMode", x => x.SizeMode,
                             ReportPartSizeMode.Resizable)
                       .Prop("ReportPartProperties", x => x.Properties,
                             PropertyCoders.Surrogate<GrapeCity.ActiveReports.PageReportModel.ReportPartPropertiesCollection>(
                                 manager, "ReportPartProperties"))
                       .End()
                       .Invoke(manager);
        }

        public static ObjectSerializer ReportPartPropertySurrogate(RdlSerializationContext manager)
        {
            return
                MappingBuilders.Class<GrapeCity.ActiveReports.PageReportModel.ReportPartProperty>(manager.GetArNamespace())
                       .Attr("Name", x => x.Name)
                       .Prop("Category", x => x.Category, PropertyCoders.OptionalString)
                       .Prop("Description", x => x.Description, PropertyCoders.OptionalString)
                       .Prop("DisplayName", x => x.DisplayName, PropertyCoders.OptionalString)
                       .Prop("DefaultValue", x => x.DefaultValue, PropertyCoders.Default(PropertyCoders.Expression, null))
                       .Prop("PropertyType", x => x.PropertyType, ReportPartPropertyType.String)
                       .End()
                       .Invoke(manager);
        }

        public static ObjectSerializer ReportPartPropertiesSurrogate(RdlSerializationContext manager)
        {
            return
                MappingBuilders.Collection<GrapeCity.ActiveReports.PageReportModel.ReportPartPropertiesCollection,
                    GrapeCity.ActiveReports.PageReportModel.ReportPartProperty>(
                    manager, "ReportPartProperties", manager.GetArNamespace());
        }
    }
}
