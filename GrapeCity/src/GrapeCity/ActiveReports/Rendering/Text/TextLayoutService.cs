/*
 * Supplies a culture for text layout and turns values into formatted strings. Each instance holds
 * one culture, taken from its constructor or from the current culture when that is missing or
 * cannot be parsed. GetTextLayoutService returns this instance when the requested language
 * resolves to the same culture, and otherwise builds a new one. Every Format path goes through
 * ApplyFormat, which takes the format string and culture from the style when one is given, makes
 * the culture specific, applies the style calendar and hands off to ValueFormatter.
 * CultureFromLanguage is the shared parser that turns a language tag into a specific culture or
 * null.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Text
{
    /// <summary>
    /// Represents a text layout service.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class TextLayoutService : ITextLayoutService, IFormattingService, IValueFormatter
    {
        /// <summary>
        /// This field is never null after construction, because both constructors fall back to the
        /// current culture.
        /// </summary>
        private readonly CultureInfo _culture;

        /// <summary>
        /// It is read on every access, so it reflects the thread's culture at the moment of the
        /// call.
        /// </summary>
        private static CultureInfo DefaultCulture => CultureInfo.CurrentCulture;

        /// <summary>
        /// Initializes a new instance of the <see cref="TextLayoutService"/> class.
        /// </summary>
        /// <param name="culture">The culture.</param>
        public TextLayoutService(CultureInfo culture)
        {
            _culture = culture ?? DefaultCulture;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextLayoutService"/> class.
        /// </summary>
        /// <param name="language">The language.</param>
        public TextLayoutService(string language)
        {
            // An empty or unrecognized language resolves to null and so falls back to the current
            // culture.
            _culture = CultureFromLanguage(language) ?? DefaultCulture;
        }

        /// <inheritdoc />
        CultureInfo ITextLayoutService.CurrentCulture => _culture;

        /// <inheritdoc />
        ITextLayoutService ITextLayoutService.GetTextLayoutService(IReportItem reportItem)
        {
            if (reportItem == null)
                throw new ArgumentNullException(nameof(reportItem));

            // An item with no style or no language gets this instance unchanged.
            var language = reportItem.Style?.Language;
            if (string.IsNullOrEmpty(language))
                language = null;

            if (!string.IsNullOrEmpty(language))
                return ((ITextLayoutService)this).GetTextLayoutService(language);
            return (ITextLayoutService)this;
        }

        /// <inheritdoc />
        ITextLayoutService ITextLayoutService.GetTextLayoutService(string language)
        {
            var culture = CultureFromLanguage(language) ?? DefaultCulture;
            // The language is resolved first and then compared. For example, a service built for
            // "fr-FR" and asked for "fr" gets back itself, because "fr" becomes the specific
            // fr-FR.
            if (_culture?.Equals(culture) == true)
                return this;
            // The new instance parses the language string again, so an unparsable language yields
            // a service using the current culture.
            return new TextLayoutService(language);
        }

        /// <inheritdoc />
        string IFormattingService.Format(object value, IStyle style) =>
            ApplyFormat(value, style, format: null);

        /// <inheritdoc />
        string IFormattingService.Format(object value, string format) =>
            ApplyFormat(value, style: null, format);

        /// <inheritdoc />
        string IValueFormatter.Format(object value, IStyle style, string format) =>
            ApplyFormat(value, style, format);

        /// <inheritdoc />
        bool ITextLayoutService.GetDigitSubstitution(IStyle style,
            out int lcid, out StringDigitSubstituteEx digitSubstitute) =>
            GetDigitSubstitution(style, _culture, out lcid, out digitSubstitute);

        internal static bool GetDigitSubstitution(IStyle style, CultureInfo culture,
            out int lcid, out StringDigitSubstituteEx digitSubstitute)
        {
            lcid = 0;
            digitSubstitute = StringDigitSubstituteEx.None;
            if (style == null)
                throw new ArgumentNullException(nameof(style));

            var numeralVariant = style.NumeralVariant;
            // A numeral variant of 1 or less means no substitution, so the call returns false with
            // an LCID of 0 and None.
            if (numeralVariant <= 1)
                return false;

            CultureInfo varCulture;
            // Variant 2 always reports the en-US LCID with National substitution. Any higher
            // variant uses Traditional substitution with the culture from NumeralLanguage, then
            // Language, then the service culture.
            if (numeralVariant == 2)
            {
                varCulture = new CultureInfo("en-US", useUserOverride: false);
                digitSubstitute = StringDigitSubstituteEx.National;
            }
            else
            {
                if (!string.IsNullOrEmpty(style.NumeralLanguage))
                    varCulture = CultureFromLanguage(style.NumeralLanguage);
                else if (!string.IsNullOrEmpty(style.Language))
                    varCulture = CultureFromLanguage(style.Language);
                else
                    varCulture = culture;
                digitSubstitute = StringDigitSubstituteEx.Traditional;
            }

            // A language that fails to parse gives null here, so the passed culture and then the
            // current culture supply the LCID.
            lcid = (varCulture ?? culture ?? DefaultCulture).LCID;
            return true;
        }

        private string ApplyFormat(object value, IStyle style, string format)
        {
            if (value == null)
                return string.Empty;

            string formatStr;
            CultureInfo culture;

            if (style != null)
            {
                // An explicit format overrides the style's format only when it is non-empty.
                formatStr = string.IsNullOrEmpty(format) ? style.Format : format;
                culture = CultureFromLanguage(style.Language);
            }
            else
            {
                formatStr = format;
                culture = null;
            }

            // When the style has no usable language, a clone of the service culture is used, so
            // the object passed to the calendar step and the formatter is never _culture itself.
            if (culture == null)
                culture = _culture.Clone() as CultureInfo;
            Debug.Assert(culture != null);

            // This is needed because _culture may be neutral when it came from the CultureInfo
            // constructor. For example, "de" becomes "de-DE".
            if (culture.IsNeutralCulture)
                culture = CultureInfo.CreateSpecificCulture(culture.Name);

            // A calendar is applied only when a style is given.
            if (style != null)
                culture = CultureInfoExt.SetCalendar(culture, style.Calendar);

            return ValueFormatter.ApplyFormat(value, formatStr, culture);
        }

        internal static CultureInfo CultureFromLanguage(string language)
        {
            if (string.IsNullOrEmpty(language))
                return null;

            // An exact name match returns the current culture object itself rather than a fresh
            // instance.
            if (language == DefaultCulture.Name)
                return DefaultCulture;

            CultureInfo culture = null;
            try
            {
                // An unknown name throws CultureNotFoundException, which derives from
                // ArgumentException and is caught below, leaving null. A neutral tag such as "en"
                // becomes "en-US".
                culture = new CultureInfo(language);
                if (culture.IsNeutralCulture)
                    culture = CultureInfo.CreateSpecificCulture(culture.Name);
            }
            catch (ArgumentException)
            {
            }

            return culture;
        }
    }
}
