/*
 * Display-name attribute that reads its text from WpfResources by resource name each time
 * DisplayName is read, using the current UI culture.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Wpf
{
    internal class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        private readonly string _resourceName;

        public LocalizedDisplayNameAttribute(string resourceName)
        {
            _resourceName = resourceName;
        }

        public override string DisplayName
        {
            get
            {
                return WpfResources.ResourceManager.GetString(_resourceName);
            }
        }
    }
}
