/*
 * Provides a designer description by looking up the given resource name in AdvancedResources each
 * time Description is read, rather than storing a fixed string.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace GrapeCity.ActiveReports.Advanced.Win.Internal
{
    [AttributeUsage(AttributeTargets.All)]
    internal class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly string _resourceName;

        internal LocalizedDescriptionAttribute(string resourceName)
        {
            _resourceName = resourceName;
        }

        public override string Description
        {
            get
            {
                return Resources.AdvancedResources.ResourceManager.GetString(_resourceName);
            }
        }
    }
}
