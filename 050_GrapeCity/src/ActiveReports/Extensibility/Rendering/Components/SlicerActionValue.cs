/*
 * SlicerActionValue holds one slicer change: a name, a Set, Toggle or Reset type and an optional
 * value. GenerateActionKey turns it into a "/slice?type=..&name=..&value=.." action key, and
 * DecodeSlicerInfo reads such a query back into a new instance. WrapValue and ParseValue are the
 * matching encode and decode steps. A marker on each value tells ParseValue which .NET type to
 * rebuild.
 */
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using System;
using System.Globalization;
using System.Linq;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents the value of interactive data slicer.
	/// </summary>
	public sealed class SlicerActionValue
	{
		internal SlicerActionValue(string name, SliceActionType type, object value)
		{
			Name = name;
			Type = type;
			Value = value;
		}

		/// <summary>
		/// Name of the slicer.
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// The type of action: Set, Toggle, Reset.
		/// </summary>
		public SliceActionType Type { get; }

		/// <summary>
		/// New value of the slicer.
		/// </summary>
		public object Value { get; }

	}

	public static class SlicerActionValueExtension
	{
		public static ActionKey GenerateActionKey(this SlicerActionValue x)
		{
			// With a null value the value pair is left out, so decoding gives a null Value.
			if (x.Value != null)
				return $"/slice?type={x.Type}&name={x.Name}&value={WrapValue(x.Value)}";
			else
				return $"/slice?type={x.Type}&name={x.Name}";
		}
		/// <summary>
		/// Strings are quoted and escaped; bool is written as true or false; decimal, double,
		/// float, long and DateTime get the suffixes m, d, f, l and t; int has no marker. For
		/// example, decimal 2.5 becomes "2.5m" and ParseValue returns 2.5m.
		/// </summary>
		private static string WrapValue(object argValue)
		{
			string result;
			if (argValue is string str)
			{
				result = "\"" + Uri.EscapeDataString(str) + "\"";
			}
			else if (argValue is bool b)
			{
				result = b ? "true" : "false";
			}
			else if (argValue is decimal dec)
			{
				result = dec.ToString(CultureInfo.InvariantCulture) + "m";
			}
			else if (argValue is double dbl)
			{
				result = dbl.ToString(CultureInfo.InvariantCulture) + "d";
			}
			else if (argValue is int i)
			{
				result = i.ToString(CultureInfo.InvariantCulture);
			}
			else if (argValue is float flt)
			{
				result = flt.ToString("R", CultureInfo.InvariantCulture) + "f";
			}
			else if (argValue is long lng)
			{
				result = lng.ToString(CultureInfo.InvariantCulture) + "l";
			}
			else if (argValue is DateTime dt)
			{
				// The round-trip "o" format holds ':' and may hold '+', so it is escaped before
				// the 't' suffix is added.
				result = Uri.EscapeDataString(dt.ToString("o", CultureInfo.InvariantCulture)) + "t";
			}
			else
			{
				result = Uri.EscapeDataString(argValue.ToString());
			}
			return result;
		}

		internal static SlicerActionValue DecodeSlicerInfo(string slicerData)
		{
			// Pairs split on '&' or ';'. When a value itself holds '=', its pieces are joined back
			// with '='. A key with nothing after '=' maps to "". Repeated keys are joined with
			// commas, so "name=a&name=b" gives "a,b".
			var keyValues = slicerData.Split(new[] { '&', ';' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(parameter => parameter.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries))
				.GroupBy(parts => parts[0], parts => parts.Length > 2 ? string.Join("=", parts, 1, parts.Length - 1) : (parts.Length > 1 ? parts[1] : ""))
				.ToDictionary(grouping => grouping.Key, grouping => string.Join(",", grouping));
			// A query without a type or name throws from the dictionary lookup; the type is
			// matched case-insensitively.
			var type = keyValues["type"].ToUpperInvariant();
			var name = keyValues["name"];
			object value = null;
			if (keyValues.TryGetValue("value", out string valueRaw))
				value = ParseValue(valueRaw);

			SliceActionType actionType;
			string slicerName = name;
			switch (type)
			{
				case "SET":
					actionType = SliceActionType.Set;
					break;
				case "RESET":
					actionType = SliceActionType.Reset;
					break;
				case "TOGGLE":
					actionType = SliceActionType.Toggle;
					break;
				default:
					throw new ArgumentException("'" + slicerData + "' has no valid type. Should be 'Set', 'Toggle' or 'Reset'.");
			}

			return new SlicerActionValue(slicerName, actionType, value);
		}

		private static object ParseValue(string value)
		{
			// The checks run in order: quotes first, then the literals true and false, then each
			// suffix, and only then a plain int, then a decimal. Text that none of these accept
			// gives null.
			if (value.StartsWith("\"") && value.EndsWith("\""))
			{
				return Uri.UnescapeDataString(value.Substring(1, value.Length - 2));
			}
			if (value.Equals("true"))
				return true;
			if (value.Equals("false"))
				return false;
			if (value.EndsWith("m"))
				return decimal.Parse(value.Substring(0, value.Length - 1), CultureInfo.InvariantCulture);
			if (value.EndsWith("d"))
				return double.Parse(value.Substring(0, value.Length - 1), CultureInfo.InvariantCulture);
			if (value.EndsWith("f"))
				return float.Parse(value.Substring(0, value.Length - 1), CultureInfo.InvariantCulture);
			if (value.EndsWith("l"))
				return long.Parse(value.Substring(0, value.Length - 1), CultureInfo.InvariantCulture);
			// RoundtripKind keeps the DateTimeKind that the "o" format recorded.
			if (value.EndsWith("t"))
				return DateTime.Parse(Uri.UnescapeDataString(value.Substring(0, value.Length - 1)), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			if (int.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var i))
				return i;
			if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var dec))
				return dec;
			return null;
		}
	}
}
