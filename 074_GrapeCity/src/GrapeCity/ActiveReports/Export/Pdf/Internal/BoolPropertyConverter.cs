/*
 * Converts bool values to and from text localized through the PDF export resources, and hands any
 * text it doesn't recognise to the standard BooleanConverter. Text-to-bool lookups go through one
 * table per culture, built on first use and cached on the converter instance. ConvertTo and the
 * tables both take their text from GetValueText, so a value written out in one culture is read
 * back in that same culture.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Export.Pdf.Internal
{
	internal sealed class BoolPropertyConverter : BooleanConverter
	{
		private sealed class LookupTable : Dictionary<string, object>
		{
		}

		/// <summary>
		/// Maps each culture to its text-to-bool table; entries are added once and never removed or
		/// rebuilt.
		/// </summary>
		private readonly Dictionary<CultureInfo, LookupTable> _lookupTables = new Dictionary<CultureInfo, LookupTable>();

		private LookupTable GetLookupTable(CultureInfo culture)
		{
			// A null culture falls back to the current UI culture, so null and the current UI
			// culture share one cache entry.
			if (culture == null)
			{
				culture = CultureInfo.CurrentUICulture;
			}

			LookupTable table;

			if (!_lookupTables.TryGetValue(culture, out table))
			{
				table = new LookupTable();
				string trueValue = GetValueText(culture, true);
				if (trueValue != null)
				{
					table.Add(trueValue, true);
				}
				string falseValue = GetValueText(culture, false);
				if (falseValue != null)
				{
					// Dictionary.Add throws if the false text is identical to the true text for
					// this culture.
					table.Add(falseValue, false);
				}
				_lookupTables.Add(culture, table);
			}

			return table;
		}

		private static string GetValueText(CultureInfo culture, object value)
		{
			// The value is cast to bool, so a non-bool value throws InvalidCastException. The
			// resource key is "True" or "False", and when a culture has no resource the key itself
			// is returned.
			string key = (bool)value ? bool.TrueString : bool.FalseString;
			return Localization.Resources.ResourceManager.GetString(key, culture) ?? key;
		}

		private object GetValue(CultureInfo culture, string text)
		{
			object value;
			// The match uses the dictionary's default comparer, so it is exact and case-sensitive.
			// For example, "true" misses here and falls through to the base converter.
			GetLookupTable(culture).TryGetValue(text, out value);
		    return value;
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
			    // A null result means the text matched neither entry, and the base
			    // BooleanConverter then parses or rejects it.
			    return GetValue(culture, (string) value) ?? base.ConvertFrom(context, culture, value);
			}
		    return base.ConvertFrom(context, culture, value);
		}

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value != null)
            {
                // Only non-null values bound for string get localized text; everything else uses
                // the base conversion.
                if (destinationType == typeof(string))
                    return GetValueText(culture, value);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
	}
}
