// Written for the build: reads the page HTML export's embedded files (Resources/: the document map's script, styles and
// icons, the check box marks), declared in no version of the tree.
using System.IO;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    internal static class ResourceLoader
    {
        private const string Prefix = "GrapeCity.ActiveReports.Core.Export.Html.Page.Resources.";

        public static Stream GetResource(string name) =>
            typeof(ResourceLoader).Assembly.GetManifestResourceStream(Prefix + name)
            ?? throw new FileNotFoundException("Resource not found.", name);

        public static string GetTextFromResource(string name)
        {
            using (var reader = new StreamReader(GetResource(name)))
                return reader.ReadToEnd();
        }
    }
}
