/*
 * Static access to the ExportResources string table in this assembly. The ResourceManager is
 * created on first use, and GetResource looks strings up for Culture, which stays null until it is
 * set.
 */
using System.Resources;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
    internal class ExportResources
    {
        private static ResourceManager _resourceMan;

        private static System.Globalization.CultureInfo _resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if ((_resourceMan == null))
                    _resourceMan = new ResourceManager("GrapeCity.ActiveReports.Viewer.Win.Internal.Export.ExportResources", typeof(ExportResources).Assembly);
                return _resourceMan;
            }
        }

        internal static System.Globalization.CultureInfo Culture
        {
            get { return _resourceCulture; }
            set { _resourceCulture = value; }
        }

        internal static string GetResource(string resourceName)
        {
            // With a null culture, ResourceManager uses the current UI culture.
            return ResourceManager.GetString(resourceName, _resourceCulture);
        }
    }
}
