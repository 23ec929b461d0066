/*
 * Reads era definitions from the "GrapeCityEra" configuration section, where each key is a start
 * date in "yyyy MM dd" form and each value is name_abbreviation_symbol_shortcuts. The results are
 * published as parallel arrays ordered by start date. Entries are parsed in key order; the dates
 * are then sorted together with an index array, duplicate dates are rejected, and the other arrays
 * are permuted in place to match. The properties are assigned only after the whole section parses.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Internal
{
	internal sealed class EraSettingsReader
	{
		private const string JAPANESE_COMMON_ERSA_SECTION_NAME = "GrapeCityEra";
		private const string ABBREVIATION_NAME = "Abbreviation";
		private const string SYMBOL_NAME = "Symbol";
		private const string ERANAME_NAME = "Name";
		private const string SHORTCUTS_NAME = "Shortcuts";
		private const string COMMON_ERA_VALUE_MATCH_REGEX_STR = "^(?<Name>[^_]+)_(?<Abbreviation>[^_]+)_(?<Symbol>[^_]+)_(?<Shortcuts>[^_]+)$";

		public bool IsValid { get; private set; }

		public string[] Names { get; private set; }

		public string[] Abbreviations { get; private set; }

		public string[] Symbols { get; private set; }

		public DateTime[] StartDates { get; private set; }

		public string[][] Shortcuts { get; private set; }

		public int EraCount { get; private set; }

		/// <summary>
		/// Returns true only when the section exists and parses; a validation failure returns false
		/// with ex set, while a missing section or any other exception returns false with ex null.
		/// </summary>
		public bool TryReadingCommonEraSettings(out EraConfigurationException ex)
		{
			ex = null;
			try
			{
				return ReadingCommonEraSettings();
			}
			catch (EraConfigurationException e)
			{
				ex = e;
			}
			catch
			{
			}

			return false;
		}

		private bool ReadingCommonEraSettings()
		{
			var setting = ConfigurationManager.GetSection(JAPANESE_COMMON_ERSA_SECTION_NAME) as NameValueCollection;
			if (setting == null)
			{
				return false;
			}

			// Each of the four fields must be non-empty and free of underscores, so "A_B_C_x,y"
			// yields Name A, Abbreviation B, Symbol C and Shortcuts "x,y".
			var regex = new Regex(COMMON_ERA_VALUE_MATCH_REGEX_STR, RegexOptions.IgnoreCase | RegexOptions.Singleline);

			var numberOfEras = setting.Keys.Count;
			var eraIndex = 0;

			var startDates = new DateTime[numberOfEras];
			var indexes = new int[numberOfEras];

			var names = new string[numberOfEras];
			var abbreviations = new string[numberOfEras];
			var symbols = new string[numberOfEras];
			var shortcuts = new string[numberOfEras][];

			foreach (string key in setting.Keys)
			{
				var value = setting[key];
				if (!regex.IsMatch(value))
				{
					throw EraConfigurationException.ValueNotMatchPattern(value);
				}

				var match = regex.Match(value);

				names[eraIndex] = match.Groups[ERANAME_NAME].Value;
				abbreviations[eraIndex] = match.Groups[ABBREVIATION_NAME].Value;
				symbols[eraIndex] = match.Groups[SYMBOL_NAME].Value;
				var shortcutsStr = match.Groups[SHORTCUTS_NAME].Value;

				DateTime startDate;
				if (DateTime.TryParseExact(key, "yyyy MM dd", System.Globalization.DateTimeFormatInfo.InvariantInfo,
					System.Globalization.DateTimeStyles.None, out startDate))
				{
					startDates[eraIndex] = startDate;
				}
				else
				{
					throw EraConfigurationException.InvalidStartDateFormat();
				}

				// A list such as "x,,y" or "x," yields an empty entry and fails with the era's
				// key.
				var shortcutKeys = shortcutsStr.Split(',');
				foreach (var s in shortcutKeys)
				{
					if (string.IsNullOrEmpty(s))
					{
						throw EraConfigurationException.EmptyShortcutKey(key);
					}
				}

				shortcuts[eraIndex] = shortcutKeys;

				// Records the entry's original slot; the post-increment stores the current index
				// before advancing to the next slot.
				indexes[eraIndex] = eraIndex++;
			}

			// Sorting the dates carries the indexes along, so indexes[i] names the original slot
			// of the i-th earliest era; keys 2000 then 1990 give dates [1990, 2000] and indexes
			// [1, 0].
			Array.Sort(startDates, indexes);
			// Equal dates sit next to each other after sorting, so one pass over neighbours finds
			// any duplicate.
			for (var i = 1; i < numberOfEras; i++)
			{
				if (startDates[i - 1] == startDates[i])
				{
					throw EraConfigurationException.DuplicateStartDates(names[indexes[i]], names[indexes[i - 1]]);
				}
			}

			// Applies the sort permutation cycle by cycle, marking slots already placed with -1;
			// with indexes [1, 0], names [A, B] swap once to [B, A].
			for (var i = 0; i < numberOfEras; i++)
			{
				if (indexes[i] != -1 && indexes[i] != i)
				{
					eraIndex = i;
					// Follows the cycle until it comes back to slot i; the last slot of the cycle
					// is marked afterwards.
					while (indexes[eraIndex] != i)
					{
						var t = names[eraIndex];
						names[eraIndex] = names[indexes[eraIndex]];
						names[indexes[eraIndex]] = t;

						t = abbreviations[eraIndex];
						abbreviations[eraIndex] = abbreviations[indexes[eraIndex]];
						abbreviations[indexes[eraIndex]] = t;

						t = symbols[eraIndex];
						symbols[eraIndex] = symbols[indexes[eraIndex]];
						symbols[indexes[eraIndex]] = t;

						var t1 = shortcuts[eraIndex];
						shortcuts[eraIndex] = shortcuts[indexes[eraIndex]];
						shortcuts[indexes[eraIndex]] = t1;

						var k = eraIndex;
						eraIndex = indexes[eraIndex];
						indexes[k] = -1;
					}

					indexes[eraIndex] = -1;
				}
			}

			// An empty section leaves IsValid false and EraCount zero even though the method
			// returns true.
			IsValid = names.Length > 0;
			EraCount = names.Length;

			Names = names;
			Abbreviations = abbreviations;
			Symbols = symbols;
			StartDates = startDates;
			Shortcuts = shortcuts;
			return true;
		}
	}
}
