/*
 * Enum converter that shows values as localized text from CommonResources and parses that text
 * back. GetValueText uses the value's name as the resource key and falls back to the name itself.
 * Parsing goes through a per-culture reverse table that GetLookupTable builds on first use, and
 * text not in the table is passed to the base EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Converts enum values to localized strings and vice versa.
	/// </summary>
	internal class ResourceEnumConverter : EnumConverter
	{
		private readonly ResourceManager _resourceManager;
		/// <summary>
		/// One text-to-value table per culture, filled on first lookup and kept for the converter's
		/// lifetime.
		/// </summary>
		private readonly Dictionary<CultureInfo, LookupTable> _lookupTables = new Dictionary<CultureInfo, LookupTable>();

		private sealed class LookupTable : Dictionary<string, object>
		{
		}

		public ResourceEnumConverter(Type enumType) : base(enumType)
		{
			_resourceManager = CommonResources.ResourceManager;
		}

		/// <summary>
		/// A null culture means the current UI culture, so tables are keyed by the culture actually
		/// used.
		/// </summary>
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
				foreach (var val in base.GetStandardValues())
				{
					string strVal = GetValueText(culture, val);
					if (strVal != null)
					{
						// If two values localize to the same text, the first one enumerated keeps
						// the entry and later ones cannot be parsed from that text.
						if (!table.ContainsKey(strVal))
							table.Add(strVal, val);
					}
				}
				_lookupTables.Add(culture, table);
			}
			return table;
		}

		private string GetValueText(CultureInfo culture, object value)
		{
			var code = value.ToString();
			// A missing resource yields the enum name, so untranslated values are still shown and
			// parsed by name.
			return _resourceManager.GetString(code, culture)  ?? code;
		}

		private object GetValue(CultureInfo culture, string text)
		{
			GetLookupTable(culture).TryGetValue(text, out var value);
			return value;
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				// Text that is not in the table falls through to the base converter's parsing.
				return GetValue(culture, (string) value) ?? base.ConvertFrom(context, culture, value);
			}
			else
			{
				return base.ConvertFrom(context, culture, value);
			}
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value != null)
			{ 
				if (destinationType == typeof(string))
				{
					// Localized text is returned only when both culture and context are non-null;
					// otherwise the base converter formats the value.
					if (culture != null)
					{
						if (context != null)
						{
							return GetValueText(culture, value);
						}
					}
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
