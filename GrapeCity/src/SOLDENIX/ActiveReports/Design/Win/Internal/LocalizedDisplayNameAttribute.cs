using System;
using System.ComponentModel;
using System.Text;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Represents a display name for a type in a visual designer.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class,
                    AllowMultiple = false,
                    Inherited = false)]
    sealed class LocalizedDisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
    {
        /// <summary>
        /// Holds the key, not the text, so the name is looked up each time it is read and follows
        /// the current UI culture.
        /// </summary>
        readonly string _resourceKey;

        /// <summary>
        /// Creates a new <see cref="LocalizedDisplayNameAttribute"/> instance.
        /// </summary>
        /// <param name="resourceKey">The resource string key.</param>
        public LocalizedDisplayNameAttribute(string resourceKey)
        {
            _resourceKey = resourceKey;
        }

        /// <summary>
        /// Gets the display name for the type.
        /// </summary>
        public override string DisplayName
        {
            // Returns null when the key is missing from the resources, so a wrong key shows an
            // empty name rather than failing.
            get { return Resources.ResourceManager.GetString(_resourceKey); }
        }
    }
}
