/*
 * Shows enum values in the property grid as text looked up in the designer's common resources, and
 * parses that text back into enum values. ConvertTo maps a value to its resource string, falling
 * back to the enum name. ConvertFrom uses a per-culture reverse table, built lazily from the same
 * texts, and hands unmatched text to the base enum parsing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// Summary description for ResourceEnumConverter.
    /// </summary>
    /// <exclude/>
    internal class ResourceEnumConverter : EnumConverter
    {
        private readonly ResourceManager _resourceManager;
        /// <summary>
        /// There is one reverse table per culture; it is filled on the first lookup for that
        /// culture and is never rebuilt.
        /// </summary>
        private readonly Dictionary<CultureInfo, LookupTable> _lookupTables = new Dictionary<CultureInfo, LookupTable>();

        public ResourceEnumConverter(Type type)
            : base(type)
        {
            _resourceManager = GrapeCity.ActiveReports.Design.Resources.CommonResources.ResourceManager;
        }

        private LookupTable GetLookupTable(CultureInfo culture)
        {
            if (culture == null)
            {
                culture = CultureInfo.CurrentUICulture;
            }
            LookupTable table;
            if (!_lookupTables.TryGetValue(culture, out table))
            {
                table = new LookupTable();
                foreach (Object enumValue in base.GetStandardValues())
                {
                    string enumText = GetValueText(culture, enumValue);
                    // When two values share a text, the first one listed by the base keeps it, so
                    // that text parses to the earlier value.
                    if (enumText != null && !table.ContainsKey(enumText))
                        table.Add(enumText, enumValue);
                }
                _lookupTables.Add(culture, table);
            }
            return table;
        }

        private string GetValueText(CultureInfo culture, object enumValue)
        {
            string key = enumValue.ToString();
            // A missing resource leaves the enum name as the text: a value named Foo with no
            // resource entry shows and parses as "Foo".
            return _resourceManager.GetString(key, culture) ??
                key;
        }

        private object GetValue(CultureInfo culture, string enumString)
        {
            object result;
            GetLookupTable(culture).TryGetValue(enumString, out result);
            return result;
        }

        public override object ConvertFrom(
            ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                return
                    GetValue(culture, (string)value) ??
                    base.ConvertFrom(context, culture, value);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(
            ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Localized text is used only when both culture and context are supplied; otherwise
            // the base converter formats the value.
            if ((value != null) &&
                (destinationType == typeof(string)) &&
                (culture != null) &&
                (context != null)
                )
            {
                return GetValueText(culture, value);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        private sealed class LookupTable : Dictionary<string, object> { }
    }
}
