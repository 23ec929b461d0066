namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using GrapeCity.ActiveReports.PageReportModel;

    internal static class LibraryMapping
    {
        public static ObjectSerializer Create(RdlSerializationContext manager)
        {
            return
                MappingBuilders.Class<GrapeCity.ActiveReports.PageReportModel.PartsLibraryReference>("Library",
                          manager.GetArNamespace())
                       .Attr("Name", x => x.Name)
                       .Prop("Path", x => x.Path)
                       .End()
                       .Invoke(manager);
        }

        public static ObjectSerializer Collection(RdlSerializationContext manager)
        {
            return
                MappingBuilders.Collection<GrapeCity.ActiveReports.PageReportModel.LibrariesCollection,
                    GrapeCity.ActiveReports.PageReportModel.PartsLibraryReference>(
                    manager, "Libraries", manager.GetArNamespace());
        }
    }
}
