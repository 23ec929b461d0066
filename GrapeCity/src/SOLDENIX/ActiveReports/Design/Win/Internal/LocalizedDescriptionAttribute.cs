using System;
using System.ComponentModel;
using System.Text;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Specifies a description for a property or event.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    sealed class LocalizedDescriptionAttribute : System.ComponentModel.DescriptionAttribute
    {
        /// <summary>
        /// Only the key is stored; the text is resolved on every read so it follows the current UI
        /// culture.
        /// </summary>
        readonly string _resourceKey;

        /// <summary>
        /// Creates a new <see cref="LocalizedDescriptionAttribute"/> instance.
        /// </summary>
        /// <param name="resourceKey">The resource string key.</param>
        public LocalizedDescriptionAttribute(string resourceKey)
        {
            _resourceKey = resourceKey;
        }

        /// <summary>
        /// Gets the description of the member.
        /// </summary>
        public override string Description
        {
            // A key absent from the resources yields null, giving an empty description instead of
            // an exception.
            get { return Resources.ResourceManager.GetString(_resourceKey); }
        }
    }
}
