/*
 * Lets a culture property be picked by English display name from a fixed list. The constructor
 * builds a name-to-culture map once per converter: a "(default, inherit)" entry mapped to null,
 * plus every specific framework culture except the invariant one. ConvertFrom looks names up in
 * that map and ConvertTo writes them back. The same map supplies the exclusive list of standard
 * values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.AR;

namespace GrapeCity.ActiveReports.Internal
{
    internal sealed class CultureConverter : TypeConverter
    {
        private const string Default = "(default, inherit)";

        /// <summary>
        /// Keys are display names; the null value stands for having no culture of its own.
        /// </summary>
        private readonly Dictionary<string, CultureInfo> _niceNames = new Dictionary<string, CultureInfo>();

        public CultureConverter()
        {
            this._niceNames.Add(Default, null);
            foreach (var culture in GetSortedSpecificCultures())
            {
                this._niceNames.Add(culture.EnglishName, culture);
            }
        }

        private static IEnumerable<CultureInfo> GetSortedSpecificCultures()
        {
            // Keyed by English name, so the cultures come out in alphabetical order of that name.
            var sortedSourceCultures = new SortedList<string, CultureInfo>();
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.FrameworkCultures))
            {
                // Neutral cultures and the invariant culture are left out, so only specific
                // cultures can be chosen.
                if (!culture.IsNeutralCulture && culture.LCID != CultureInfo.InvariantCulture.LCID)
                {
                    sortedSourceCultures.Add(culture.EnglishName, culture);
                }
            }

            return sortedSourceCultures.Values;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
                return true;
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Empty text, non-strings and names not in the map all convert to null, the same result as
        /// choosing the default entry.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object val)
        {
            var name = val as string;
            if (!string.IsNullOrEmpty(name))
            {
                CultureInfo retValue;
                if (this._niceNames.TryGetValue(name, out retValue))
                {
                    if (retValue != null && retValue.IsNeutralCulture)
                    {
                        throw new NotSupportedException(CommonResources.ERROR_INVALID_CULTURE);
                    }

                    return retValue;
                }
            }

            return null;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Null is shown as the default label and a CultureInfo as its English name, which is
            // the key ConvertFrom expects.
            if (value == null && destinationType == typeof(string))
            {
                return Default;
            }

            if (value != null && destinationType == typeof(string))
            {
                if (value is CultureInfo ci) return ci.EnglishName;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(this._niceNames.Values);
        }

        /// <summary>
        /// Marks the list as exclusive, so editors offer only these entries rather than free text.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
