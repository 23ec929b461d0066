using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Rendering.Text
{
    /// <summary>
    /// Defines the provider for <see cref="ITextLayoutService"/>.
    /// </summary>
    /// <remarks>
    /// The current language and digit substitution rules are applied for rendering.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class TextLayoutService : ITextLayoutService, Components.Interfaces.IFormattingService, Components.Interfaces.IExtendedFormattingService
    {
        /// <summary>
        /// The report language.
        /// </summary>
        private readonly CultureInfo _culture;

        /// <summary>
        /// Gets the current culture.
        /// </summary>
        internal static CultureInfo DefaultCulture
        {
            get
            {
                // Not to use CultureInfo.InvariantCulture
                return CultureInfo.CurrentCulture;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextLayoutService"/> class
        /// with the specified <see cref="CultureInfo"/> which represents the language to be used by the report.
        /// </summary>
        public TextLayoutService(System.Globalization.CultureInfo culture)
        {
            // A null culture falls back to the thread's current culture at construction time.
            _culture = culture ?? DefaultCulture;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextLayoutService"/> class
        /// with a language name which will be parsed as <see cref="CultureInfo"/>.
        /// </summary>
        /// <param name="language">>The name of the language.</param>
        public TextLayoutService(string language)
        {
            // Unknown, empty or "Inherit" language names fall back to the current culture.
            _culture = CultureFromLanguage(language) ?? DefaultCulture;
        }

        /// <summary>
        /// Gets the current culture.
        /// </summary>
        System.Globalization.CultureInfo ITextLayoutService.CurrentCulture
        {
            get { return _culture; }
        }

        /// <summary>
        /// Gets a culture which will be used to format objects of a specified report item,
        /// with considering the default culture settings of the device culture and the report language.
        /// </summary>
        ITextLayoutService ITextLayoutService.GetTextLayoutService(Extensibility.Rendering.Components.IReportItem reportItem)
        {
            if (reportItem == null)
            {
                throw new ArgumentNullException("reportItem");
            }

            // Get the language of the reportItem
            string language = reportItem.Style != null ? reportItem.Style.Language : null;
            // Empty language is treated like no language, so the item shares this service.
            if (string.IsNullOrEmpty(language))
            {
                language = null;
            }

            if (!string.IsNullOrEmpty(language))
            {
                // A new service is created only when the item's culture differs from this one;
                // otherwise the same instance comes back.
                return ((ITextLayoutService)this).GetTextLayoutService(language);
            }

            ITextLayoutService instance = this;
            return instance;
        }

        /// <summary>
        /// Gets a culture which will be used to format objects with a specified name of language,
        /// with considering the default culture settings of the device culture and the report language.
        /// </summary>
        ITextLayoutService ITextLayoutService.GetTextLayoutService(string language)
        {
            CultureInfo reportItemCulture = CultureFromLanguage(language) ?? DefaultCulture;
            // Equality is by culture, so an equal culture reuses this instance instead of
            // allocating one per item.
            if (_culture != null && _culture.Equals(reportItemCulture))
            {
                return this;
            }

            return new TextLayoutService(language);
        }

        /// <summary>
        /// Formats a specified string value equivalent of an object in the specified style.
        /// </summary>
        /// <param name="value">A value represented as an actual object in the dataset.</param>
        /// <param name="style">A style containing a format string with a predefined format specifier.</param>
        /// <returns>A formatted string equivalent of the specified object.</returns>
        string Components.Interfaces.IFormattingService.Format(object value, Extensibility.Rendering.Components.IStyle style)
        {
            return ApplyFormat(value, style, null);
        }

        /// <summary>
        /// Formats a specified string value equivalent of an object based on a specified format specifier.
        /// </summary>
        /// <param name="value">A value represented as an actual object in the dataset.</param>
        /// <param name="formatSpecifier">A format string with a predefined format specifier.</param>
        /// <returns>A formatted string equivalent of the specified object.</returns>
        string Components.Interfaces.IFormattingService.Format(object value, string formatSpecifier)
        {
            return ApplyFormat(value, null, formatSpecifier);
        }

        /// <summary>
        /// Formats a specified string value equivalent of an object in the specified style.
        /// </summary>
        /// <param name="value">A value represented as an actual object in the dataset.</param>
        /// <param name="style">A style containing a format string with a predefined format specifier.</param>
        /// <param name="formatSpecifier">A format string with a predefined format specifier which overrides
        /// a format specifier defined in the specified style, or a custom format pattern.</param>
        /// <returns>A formatted string equivalent of the specified object.</returns>
        string Components.Interfaces.IExtendedFormattingService.Format(object value, Extensibility.Rendering.Components.IStyle style, string formatSpecifier)
        {
            return ApplyFormat(value, style, formatSpecifier);
        }

        /// <summary>
        /// Gets a digit substitution method used to display numbers in the specified style.
        /// The method determines the native digits of numbers, such as 0 through 9 for the Latin script.
        /// </summary>
        /// <param name="style">The style to get a digit substitution method.</param>
        /// <param name="language">When this method returns, specifies the language equivalent of the substitution method.</param>
        /// <param name="substitute">When this method returns, specifies a value of <see cref="StringDigitSubstituteEx"/>
        /// which displays digits as specified by the report formatting system.</param>
        /// <returns>True if digit substitution is enabled according to a specified numeral variant; otherwise, false.</returns>
        bool ITextLayoutService.GetDigitSubstitution(Extensibility.Rendering.Components.IStyle style, out int language, out StringDigitSubstituteEx substitute)
        {
            return GetDigitSubstitution(style, _culture, out language, out substitute);
        }

        /// <summary>
        /// Gets a digit substitution method used to display numbers in the specified style.
        /// The method determines the native digits of numbers, such as 0 through 9 for the Latin script.
        /// </summary>
        /// <param name="style">The style to get a digit substitution method.</param>
        /// <param name="reportCulture">The culture of the current language of the report.</param>
        /// <param name="language">When this method returns, specifies the language equivalent of the substitution method.</param>
        /// <param name="substitute">When this method returns, specifies a value of <see cref="StringDigitSubstituteEx"/>
        /// which displays digits as specified by the report formatting system.</param>
        /// <returns>True if digit substitution is enabled according to a specified numeral variant; otherwise, false.</returns>
        internal static bool GetDigitSubstitution(Extensibility.Rendering.Components.IStyle style, System.Globalization.CultureInfo reportCulture, out int language, out StringDigitSubstituteEx substitute)
        {
            // Out values are set before the null check so they are defined even when the method
            // throws.
            language = 0;
            substitute = StringDigitSubstituteEx.None;

            if (style == null)
            {
                throw new ArgumentNullException("style");
            }

            int numeralVariant = style.NumeralVariant;
            // No numeral variant is specified
            if (numeralVariant <= 1)
            {
                return false;
            }

            CultureInfo numeralCulture;
            // Numeral variant 2 uses the universal Arabic digits
            if (numeralVariant == 2)
            {
                // We can use en-US because it's culture-insensitive with regard to digits and we only care about digits in this case
                numeralCulture = new System.Globalization.CultureInfo("en-US", false);
                substitute = StringDigitSubstituteEx.National;
            }
            // Other numeral variants use the traditional digits of the numeral language
            else
            {
                // A specified language for digits of the report item which overrides the current language of the report
                if (!string.IsNullOrEmpty(style.NumeralLanguage))
                {
                    // NumeralLanguage wins over Language; an unparsable name yields null and ends
                    // up on the default culture below.
                    numeralCulture = TextLayoutService.CultureFromLanguage(style.NumeralLanguage);
                }
                // The report item inherits a language from the report or explicitly uses the current language of the report.
                else
                {
                    if (!string.IsNullOrEmpty(style.Language))
                    {
                        numeralCulture = TextLayoutService.CultureFromLanguage(style.Language);
                    }
                    // Use the current language of the report
                    else
                    {
                        numeralCulture = reportCulture;
                    }
                }

                substitute = StringDigitSubstituteEx.Traditional;
            }

            // Set a selected culture specific digits to use in the method DrawString on the canvas,
            // which doesn't affect the real culture specific format of the nonnull Label and Value properties (being still in whole report culture specific).
            language = (numeralCulture ?? TextLayoutService.DefaultCulture).LCID;
            return true;
        }

        /// <summary>
        /// Formats a specified object as a string. No exceptions are raised.
        /// </summary>
        /// <param name="value">The object to format.</param>
        /// <param name="style">Specifies a style of the report item.</param>
        /// <param name="formatSpecifier">A standard or custom format string pattern which overrides
        /// applicable format specifiers defined in <paramref name="style"/>.<see cref="Extensibility.Rendering.Components.IStyle.Format"/> and with the same meaning, where applicable,
        /// or null to use a format of the <paramref name="style"/> only if both the <paramref name="style"/> argument is not null
        /// and the <paramref name="style"/>.<see cref="Extensibility.Rendering.Components.IStyle.Format"/> is not empty string or does not otherwise have a value,
        /// otherwise to use the general format pattern and the current culture.</param>
        /// <returns>A string containing the formatted string, empty string on failure.</returns>
        private string ApplyFormat(object value, Extensibility.Rendering.Components.IStyle style, string formatSpecifier)
        {
            if (value == null)
            {
                // Null values format to an empty string, never to "null".
                return string.Empty;
            }

            // A report item explicitly defines the language to use
            string fmt;
            System.Globalization.CultureInfo culture;
            if (style != null)
            {
                // A non-empty formatSpecifier overrides style.Format; an empty one falls back to
                // the style's format.
                fmt = string.IsNullOrEmpty(formatSpecifier) ? style.Format : formatSpecifier;
                culture = CultureFromLanguage(style.Language);
            }
            else
            {
                fmt = formatSpecifier;
                culture = null;
            }

            if (culture == null)
            {
                // Clone the CultureInfo of the report
                culture = _culture.Clone() as CultureInfo;
            }

            // Ensure that the Language property has a specific culture
            if (culture.IsNeutralCulture)
            {
                // Specific culture needed because neutral cultures cannot format numbers and
                // dates.
                culture = CultureInfo.CreateSpecificCulture(culture.Name);
            }

            // Assign what calendar to use
            if (style != null)
            {
                // Calendar is applied only when a style is given; without one the culture's
                // default calendar stays.
                culture = Tools.CultureInfoExt.SetCalendar(culture, style.Calendar);
            }

            return GrapeCity.ActiveReports.Core.Rendering.Internal.FormatHelper.ApplyFormat(value, fmt, culture);
        }

        /// <summary>
        /// Initializes a new instance of the CultureInfo class based on a specified language name
        /// and assigns it to the User Interface and to the calendar to use when formatting dates and times.
        /// </summary>
        /// <param name="languageName">>A string that contains a language name.</param>
        /// <returns>A System.Globalization.CultureInfo object based on the languageName parameter.</returns>
        internal static CultureInfo CultureFromLanguage(string languageName)
        {
            // "Inherit" means the caller's culture applies, so null is returned for the caller's
            // fallback.
            if (string.IsNullOrEmpty(languageName) || languageName == "Inherit")
            {
                return null;
            }

            // Returns the shared current culture instance rather than building an equal one.
            if (languageName == DefaultCulture.Name)
            {
                return DefaultCulture;
            }

            CultureInfo culture = null;
            try
            {
                // Verify languageName: Language string does not conform to RFC 3066.
                culture = new CultureInfo(languageName);

                // Ensure that the Language property has a specific culture
                if (culture.IsNeutralCulture)
                {
                    // Neutral names such as "fr" are widened to a specific culture like the one
                    // ApplyFormat needs.
                    culture = CultureInfo.CreateSpecificCulture(culture.Name);
                }
            }
            catch (ArgumentException)
            {
                // Ignore invalid language names
            }
            // Null when the name was invalid; callers supply their own fallback.
            return culture;
        }
    }
}
