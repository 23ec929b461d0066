/*
 * Attribute whose Description is looked up from WpfResources by the stored resource name on every
 * read, so it follows the current UI culture at that time.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Wpf
{
    [AttributeUsage(AttributeTargets.All)]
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
                var manager = WpfResources.ResourceManager;
                return manager.GetString(_resourceName);
            }
        }
    }
}
