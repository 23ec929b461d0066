namespace GrapeCity.ActiveReports.Export.Xml.DDR.AssemblyResources
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The text export's string table (Resources.resx beside it), read by its settings' display names, descriptions and
    /// size checks.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new ResourceManager("GrapeCity.ActiveReports.Export.Xml.DDR.AssemblyResources.Resources", typeof(Resources).Assembly));

        internal static CultureInfo Culture { get; set; }

        internal static string Invalid_Size_Value_Exception => ResourceManager.GetString("Invalid_Size_Value_Exception", Culture);
    }
}
