/*
 * Converts booleans to and from localized text: the words for true and false are looked up in the
 * assembly's string resources for a culture and fall back to bool.TrueString and bool.FalseString.
 * Parsing uses a per-culture table that is built on first use and cached for the converter's
 * lifetime. Text not found in that table, and every non-string input, falls through to
 * BooleanConverter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Export.Word.Page.AssemblyResources;

namespace GrapeCity.ActiveReports.Export.Word.Page
{
	using Resources = GrapeCity.ActiveReports.Export.Word.Page.AssemblyResources.Resources;

    internal sealed class ResourceBooleanConverter : BooleanConverter
    {
        /// <summary>
        /// Maps each culture to its text-to-bool table; it is a plain Dictionary filled without
        /// locking.
        /// </summary>
        private readonly Dictionary<CultureInfo, LookupTable> _lookupTables =
            new Dictionary<CultureInfo, LookupTable>();

        private sealed class LookupTable : Dictionary<string, object>
        {
        }

        /// <summary>
        /// A null culture means CurrentUICulture, and each culture's table is built only once.
        /// </summary>
        private LookupTable GetLookupTable(CultureInfo culture)
        {
            if (culture == null)
                culture = CultureInfo.CurrentUICulture;

            LookupTable lookupTable;
            if (!_lookupTables.TryGetValue(culture, out lookupTable))
            {
                lookupTable = new LookupTable();
                string trueText = GetValueText(culture, true);
                if (trueText != null)
                    lookupTable.Add(trueText, true);

                string falseText = GetValueText(culture, false);
                if (falseText != null)
                    lookupTable.Add(falseText, false);

                _lookupTables.Add(culture, lookupTable);
            }

            return lookupTable;
        }

        private static string GetValueText(CultureInfo culture, object value)
        {
            // Returns a localized version of the string passed in where the string references a resource
            // first, followed by the actual string itself if not found.

            string text = (bool)value ? bool.TrueString : bool.FalseString;
            // The resource key is the invariant word itself, "True" or "False"; with no resource
            // the word is returned as is.
            return Resources.StringsManager.GetString(text, culture) ?? text;
        }

        private object GetValue(CultureInfo culture, string text)
        {
            object value;
            // On a miss TryGetValue leaves value null, which makes ConvertFrom fall back to the
            // base parser. The key match is exact and case-sensitive.
            GetLookupTable(culture).TryGetValue(text, out value);
            return value;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
                return GetValue(culture, (string)value) ?? base.ConvertFrom(context, culture, value);

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Any non-null value is cast to bool in GetValueText, so a value of another type fails
            // with an InvalidCastException.
            if (value != null && destinationType == typeof(string))
                return GetValueText(culture, value);

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
