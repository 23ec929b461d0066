/*
 * Maps enum values to display text from the printing resource table and maps that text back to
 * values. It keeps one text-to-value table for each culture. ConvertTo returns the resource string
 * for a value, or the value's own name when no resource entry exists. ConvertFrom looks the text
 * up in the table for its culture and hands any text it cannot find to the base enum converter.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace GrapeCity.ActiveReports.Printing
{
    /// <summary>
    /// Converts paper kind <see cref="Enum"/>s from one data type to another using resources.
    /// </summary>
    public class PaperKindResourceEnumConverter : EnumConverter
    {
        private readonly ResourceManager _resourceManager;
        /// <summary>
        /// Each culture's table is built the first time that culture is looked up and is kept for
        /// the life of the converter.
        /// </summary>
        private readonly Dictionary<CultureInfo, ResourceValueLookup> _lookupTables = new Dictionary<CultureInfo, ResourceValueLookup>();

        /// <summary>
        /// Initializes a new instance of the <see cref="PaperKindResourceEnumConverter"/> class for the specified <see cref="Enum"/>.
        /// </summary>
        /// <param name="type">
        /// The <see cref="Type"/> of the <see cref="Enum"/> to convert.
        /// </param>
        public PaperKindResourceEnumConverter(Type type) 
            : base(type)
        {
            _resourceManager = AR.Printing.PrintingResources.ResourceManager;
        }

        private ResourceValueLookup GetLookupTable(CultureInfo culture)
        {
            // A null culture is replaced by the current UI culture, so null and that culture share
            // a single table.
            if (culture == null)
                culture = CultureInfo.CurrentUICulture;

            if (!_lookupTables.TryGetValue(culture, out var lookupTable))
            {
                lookupTable = new ResourceValueLookup();
                foreach (var value in base.GetStandardValues())
                {
                    var valueText = GetValueText(culture, value);
                    // When two values resolve to the same text, only the one enumerated first is
                    // kept, so parsing that text always yields that first value.
                    if (valueText != null && !lookupTable.ContainsKey(valueText))
                    {
                        lookupTable.Add(valueText, value);
                    }
                }
                _lookupTables.Add(culture, lookupTable);
            }
            return lookupTable;
        }

        private string GetValueText(CultureInfo culture, object value)
        {
            var str = value.ToString();
            // With no resource entry, the enum name itself is the display text, so such a value
            // converts the same way as base enum conversion would.
            return _resourceManager.GetString(str, culture) ?? str;
        }

        private object GetValue(CultureInfo culture, string text)
        {
            // On a miss TryGetValue leaves value null, which makes ConvertFrom fall back to base
            // parsing.
            GetLookupTable(culture).TryGetValue(text, out object value);
            return value;
        }

        /// <inheritdoc/>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
                return GetValue(culture, text) ?? base.ConvertFrom(context, culture, value);
            return base.ConvertFrom(context, culture, value);
        }

        /// <inheritdoc/>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Localized text is produced only when both a culture and a context are supplied;
            // otherwise the base converter formats the value.
            if (value != null && destinationType == typeof(string) && culture != null && context != null)
                return GetValueText(culture, value);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        private sealed class ResourceValueLookup : Dictionary<string, object>
        {
        }
    }
}
