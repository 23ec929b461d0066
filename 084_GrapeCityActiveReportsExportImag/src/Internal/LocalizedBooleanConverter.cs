/*
 * Converts booleans to and from text using the resource strings for true and false, or
 * bool.TrueString and bool.FalseString when a resource is null. Text is turned back into a value
 * through a per-culture table that is built on first use and then cached. Strings not in that
 * table, and any input that is not a string, go to the base BooleanConverter.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Export.Image.Internal
{
	internal sealed class LocalizedBooleanConverter : System.ComponentModel.BooleanConverter
	{
		private readonly Dictionary<CultureInfo, BooleanLookupTable> _lookupTables = new Dictionary<CultureInfo, BooleanLookupTable>();

		/// <summary>
		/// A null culture means the current UI culture. GetValueText ignores its culture argument,
		/// so each cached table holds whatever Resources returned when that table was first built.
		/// </summary>
		private BooleanLookupTable GetLookupTable(CultureInfo culture)
		{
			if (culture == null)
			{
				culture = CultureInfo.CurrentUICulture;
			}
			BooleanLookupTable table;
			if (!this._lookupTables.TryGetValue(culture, out table))
			{
				table = new BooleanLookupTable();
				string valueText = GetValueText(culture, true);
				if (valueText != null)
				{
					table.Add(valueText, true);
				}
				string valueText2 = GetValueText(culture, false);
				if (valueText2 != null)
				{
					table.Add(valueText2, false);
				}
				this._lookupTables.Add(culture, table);
			}
			return table;
		}

		private static string GetValueText(CultureInfo culture, object value)
		{
			// The value must be a boolean, because the cast throws otherwise; ConvertTo passes any
			// non-null value straight here.
			bool boo = (bool)value;
			string invariant = boo ? bool.TrueString : bool.FalseString;
			return GetLocalizedString(boo) ?? invariant;
		}

		private static string GetLocalizedString(bool param)
		{
			return param
				? Resources.True
				: Resources.False;
		}

		private object GetValue(CultureInfo culture, string text)
		{
			object result;
			// On a miss, TryGetValue leaves the result null, and ConvertFrom then falls back to
			// the base converter. Matching uses the dictionary's default case-sensitive comparer.
			this.GetLookupTable(culture).TryGetValue(text, out result);
			return result;
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
				return GetValue(culture, (string)value) ?? base.ConvertFrom(context, culture, value);
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value != null)
			{
				if (destinationType == typeof(string))
				{
					return GetValueText(culture, value);
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		private class BooleanLookupTable : System.Collections.Generic.Dictionary<string, object>
		{
		}
	}
}
