using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Web.Internal
{
    /// <summary>
    /// The category text is looked up in DescResources by the key passed in.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class LocalizedCategoryAttribute : global::System.ComponentModel.CategoryAttribute
    {
        /// <summary>Initialize new instance of <see cref="LocalizedCategoryAttribute"/>.</summary>
        public LocalizedCategoryAttribute(string category)
            : base(category)
        { }

        /// <summary>If the resource will be found - return category from resources.</summary>
        protected override string GetLocalizedString(string category)
        {
            // CategoryAttribute falls back to the key itself when this returns null.
            return DescResources.ResourceManager.GetString(category);
        }
    }

    /// <summary>
    /// The description is looked up on every read, so it follows the current UI culture.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal class LocalizedDescriptionAttribute : global::System.ComponentModel.DescriptionAttribute
    {
        private readonly string _resourceName;

        /// <summary>
        /// Description Attribute.
        /// </summary>
        /// <param name="resourceName">itemName in resources.</param>
        internal LocalizedDescriptionAttribute(string resourceName)
        {
            _resourceName = resourceName;
        }

        /// <summary>If the resource will be found - return description from resources.</summary>
        public override string Description => DescResources.ResourceManager.GetString(_resourceName);
    }
}
