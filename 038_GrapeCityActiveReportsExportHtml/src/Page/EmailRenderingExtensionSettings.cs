using System.Collections.Specialized;
using GrapeCity.ActiveReports.Core.Export.Html.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Export.Html.Page
{
    /// <summary>
    /// This class represents the rendering settings of the <see cref="EmailRenderingExtension"/>.
    /// </summary>
    /// <seealso cref="GrapeCity.ActiveReports.Extensibility.Rendering.ISettings" />
    public sealed class EmailRenderingExtensionSettings : ISettings
    {
        /// <summary>
        /// Wraps the core e-mail settings; CoreSettings exposes this same instance, not a copy.
        /// </summary>
        private readonly EmailSettings _settings = new EmailSettings();

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailRenderingExtensionSettings"/> class.
        /// </summary>
        public EmailRenderingExtensionSettings()
        {
            // Mail message output is part of every default.
            _settings.MailMessageOutput = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailRenderingExtensionSettings"/> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public EmailRenderingExtensionSettings(NameValueCollection settings) : this()
        {
            ((ISettings)_settings).ApplySettings(settings);
            // Set again after applying the collection, so a caller's value for this key can never
            // switch mail output off.
            _settings.MailMessageOutput = true;
        }

        /// <summary>
        /// Both ISettings members delegate to the core settings, so the keys read and written are
        /// the core settings' keys.
        /// </summary>
        NameValueCollection ISettings.GetSettings() => ((ISettings)_settings).GetSettings();

        void ISettings.ApplySettings(NameValueCollection settings) => ((ISettings)_settings).ApplySettings(settings);

        internal EmailSettings CoreSettings => _settings;
    }
}
