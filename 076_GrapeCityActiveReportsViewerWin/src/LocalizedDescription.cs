/*
 * Description attribute whose text is looked up by resource name in the viewer's resources on
 * every read, so it follows the current UI culture.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    [System.AttributeUsage(
        System.AttributeTargets.All)]
    internal class LocalizedDescription : DescriptionAttribute

    {
        private readonly string _resourceName;

        internal LocalizedDescription(string resourceName)
        {
            _resourceName = resourceName;
        }

        public override string Description
        {
            get
            {
                return GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.ResourceManager.GetString(_resourceName);
            }
        }
    }
}
