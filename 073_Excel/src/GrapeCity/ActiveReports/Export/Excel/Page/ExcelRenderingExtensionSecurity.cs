/*
 * Holds the Excel export security options and gives them property-grid metadata whose text comes
 * from localized resources. The two attributes keep only a resource key and look up the matching
 * string through ExcelREResources each time their text is read. The security class checks string
 * lengths in its setters and throws ArgumentOutOfRangeException with a resource-formatted message
 * when a limit is exceeded. Password and ReadOnlyRecommended are stored without any checks.
 */
using GrapeCity.ActiveReports.Export.Excel.Page.AssemblyResources;
using System;
using GrapeCity.ActiveReports.Export.Excel.Page.ExcelRe;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Export.Excel.Page
{
    [AttributeUsage(AttributeTargets.Property)]
    internal class ResourceDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// Key into ExcelREResources; resolved on each read of Description, not at construction.
        /// </summary>
        private readonly string _resourceKey;

        public ResourceDescriptionAttribute(string resourceKey)
        {
            _resourceKey = resourceKey;
        }

        /// <summary>
        /// The lookup runs on every read, so a change to ExcelREResources.Culture made after the
        /// attribute exists is still reflected.
        /// </summary>
        public override string Description =>
            ExcelREResources.ResourceManager.GetString(_resourceKey, ExcelREResources.Culture);

    }

    internal sealed class ResourceDisplayNameAttribute : DisplayNameAttribute
    {
        private readonly string _resourceKey;

        public ResourceDisplayNameAttribute(string resourceKey)
        {
            _resourceKey = resourceKey;
        }

        /// <summary>
        /// Resolved on every read against ExcelREResources.Culture, the same way as
        /// ResourceDescriptionAttribute.
        /// </summary>
        public override string DisplayName =>
            ExcelREResources.ResourceManager.GetString(_resourceKey, ExcelREResources.Culture);
    }

    /// <summary>
    /// Exposes settings for <see cref="ExcelRenderingExtension"/>.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ExcelRenderingExtensionSecurity
    {
        private string _writePassword;
        private string _protectedBy;

        /// <summary>
        /// Internal, so code outside this assembly cannot construct an instance with new.
        /// </summary>
        internal ExcelRenderingExtensionSecurity() { }

        /// <summary>
        /// Person or company name of the protected content.
        /// </summary>
        [DefaultValue((string)null)]
        [ResourceDescription("Desc_ProtectedBy")]
        [ResourceDisplayName("ProtectedByName")]
        public string ProtectedBy
        {
            // A stored null reads back as an empty string, so callers of the getter never see
            // null.
            get => _protectedBy ?? "";
            set
            {
                // Null is accepted and clears the value; for example, a 52-character name is
                // stored, while a 53-character name throws.
                if (value != null && value.Length > 52)
                {
                    // The message comes from a resource format string filled with the property
                    // name and its limit.
                    throw new ArgumentOutOfRangeException(nameof(ProtectedBy), string.Format(ExcelREResources.ExcelRE_PropertyLessThanOrEqual, nameof(ProtectedBy), 52));
                }
                _protectedBy = value;
            }
        }

        /// <summary>
        /// Password to use to enable write access to the document.
        /// </summary>
        [PasswordPropertyText(true)]
        [DefaultValue((string)null)]
        [ResourceDescription("Desc_WritePassword")]
        [ResourceDisplayName("WritePasswordName")]
        public string WritePassword
        {
            get => _writePassword;
            set
            {
                // Same rule as ProtectedBy with a limit of 15: null clears the value, 15
                // characters pass, and 16 throw.
                if (value != null && value.Length > 15)
                {
                    throw new ArgumentOutOfRangeException(nameof(WritePassword), string.Format(ExcelREResources.ExcelRE_PropertyLessThanOrEqual, nameof(WritePassword), 15));
                }

                _writePassword = value;
            }
        }

        /// <summary>
        /// Password to use to enable read access to the document.
        /// </summary>
        [PasswordPropertyText(true)]
        [DefaultValue((string)null)]
        [ResourceDescription("Desc_Password")]
        [ResourceDisplayName("PasswordName")]
        public string Password { get; set; }

        /// <summary>
        /// Bool to recommend read only access to the document.
        /// </summary>
        [DefaultValue(false)]
        [ResourceDescription("Desc_ReadOnlyRecommended")]
        [ResourceDisplayName("ReadOnlyRecommendedName")]
        public bool ReadOnlyRecommended { get; set; }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        /// <returns>An empty string.</returns>
        public override string ToString()
        {
            return string.Empty;
        }
    }
}
