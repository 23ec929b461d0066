/*
 * Attributes and a converter resolve property labels, descriptions and enum value text from the
 * resource manager each time they are read, so the text follows the requested or current UI
 * culture. The two attributes store only a resource key, and the converter builds and caches, per
 * culture, a table that maps localized text back to enum values.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Export.Html.DDR;

namespace GrapeCity.ActiveReports.Export.Html.Internal
{
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class LocalizedDescriptionAttribute2 : DescriptionAttribute
    {
        private readonly string _resourceKey;

        public LocalizedDescriptionAttribute2(string resourceKey)
        {
            _resourceKey = resourceKey;
        }

        /// <summary>
        /// The text is not cached: the key is looked up with the current UI culture on every read.
        /// </summary>
        public override string Description => Resources.ResourceManager.GetString(_resourceKey);
    }

    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        private readonly string _resourceKey;

        public LocalizedDisplayNameAttribute(string resourceKey)
        {
            _resourceKey = resourceKey;
        }

        public override string DisplayName => Resources.ResourceManager.GetString(_resourceKey);
    }

    internal sealed class LocalizedEnumConverter : EnumConverter
    {
        /// <summary>
        /// Holds one table per culture, built on first use and then reused for later conversions.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<CultureInfo, System.Collections.Generic.Dictionary<string, object>> _lookupTables =
            new System.Collections.Generic.Dictionary<CultureInfo, System.Collections.Generic.Dictionary<string, object>>();

        public LocalizedEnumConverter(Type type) : base(type) { }

        private System.Collections.Generic.Dictionary<string, object> GetLookupTable(CultureInfo culture)
        {
            // A null culture is replaced first, so the dictionary key is never null and null
            // shares the current culture's table.
            if (culture == null)
                culture = CultureInfo.CurrentUICulture;

            System.Collections.Generic.Dictionary<string, object> table;
            if (!_lookupTables.TryGetValue(culture, out table))
            {
                table = new System.Collections.Generic.Dictionary<string, object>();
                var values = GetStandardValues();
                if (values != null)
                {
                    foreach (var value in values)
                    {
                        var text = GetValueText(culture, value);
                        if (text != null)
                            table.Add(text, value);
                    }
                }
                _lookupTables.Add(culture, table);
            }
            return table;
        }

        private string GetValueText(CultureInfo culture, object value)
        {
            var type = value.GetType();
            // For example, value Galley of an enum named RenderMode gives the key
            // "RenderMode_Galley"; with no matching resource, that key itself is the text.
            var key = string.Format("{0}_{1}", type.Name, value);
            return Resources.ResourceManager.GetString(key, culture) ?? key;
        }

        private object GetValue(CultureInfo culture, string text)
        {
            object value;
            // Unknown text leaves the value null, which ConvertFrom treats as a miss.
            GetLookupTable(culture).TryGetValue(text, out value);
            return value;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Localized text is tried first; if it does not match, the base converter parses the
            // string.
            if (value is string)
                return GetValue(culture, (string)value) ?? base.ConvertFrom(context, culture, value);
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only conversions to string are localized; other targets go to the base converter.
            if (value != null && destinationType == typeof(string))
                return GetValueText(culture, value);
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
