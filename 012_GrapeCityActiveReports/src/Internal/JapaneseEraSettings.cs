/*
 * Reads the "GrapeCityEra" configuration section, where each key is an era start date and each
 * value packs the name, abbreviation, symbol and comma-separated shortcuts. It validates every
 * entry and sorts the entries by start date. It then exposes the results as parallel arrays
 * indexed by era position. JapaneseCalendarExtensions consumes these arrays once
 * TryReadingCommonEraSettings has succeeded.
 */
namespace GrapeCity.ActiveReports.Internal;

using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;

internal sealed class JapaneseEraSettings
{
    private const string JAPANESE_COMMON_ERSA_SECTION_NAME = "GrapeCityEra";
    private const string ABBREVIATION_NAME = "Abbreviation";
    private const string SYMBOL_NAME = "Symbol";
    private const string ERANAME_NAME = "Name";
    private const string SHORTCUTS_NAME = "Shortcuts";
    /// <summary>
    /// The four parts are separated by single underscores, so none of them may contain an
    /// underscore.
    /// </summary>
    private const string COMMON_ERA_VALUE_MATCH_REGEX_STR = "^(?<Name>[^_]+)_(?<Abbreviation>[^_]+)_(?<Symbol>[^_]+)_(?<Shortcuts>[^_]+)$";

    #region FIELDS
    /// <summary>
    /// Set only after a successful read; it is true when at least one era entry was found.
    /// </summary>
    public bool IsValid { get; private set; }
    public string[] Names { get; private set; }
    public string[] Abbreviations { get; private set; }
    public string[] Symbols { get; private set; }
    public DateTime[] StartDates { get; private set; }
    public string[][] Shortcuts { get; private set; }
    public int EraCount { get; private set; }
    #endregion FIELDS

    /// <summary>
    /// Returns false with a null error when the section is absent or any other exception occurs;
    /// only configuration-format problems are reported through the error.
    /// </summary>
    public bool TryReadingCommonEraSettings(out Rendering.EraConfigurationException error)
    {
        error = null;
        try
        {
            return ReadingCommonEraSettings();
        }
        catch (Rendering.EraConfigurationException ex)
        {
            error = ex;
        }
        catch
        {
        }
        return false;
    }

    private bool ReadingCommonEraSettings()
    {
        // A missing section, or one not parsed as a NameValueCollection, is not an error, only a
        // false result.
        if (ConfigurationManager.GetSection(JAPANESE_COMMON_ERSA_SECTION_NAME) is not NameValueCollection settings)
        {
            return false;
        }

        var EraValueMatchRegex = new System.Text.RegularExpressions.Regex(
            COMMON_ERA_VALUE_MATCH_REGEX_STR, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline
        );

        int count = settings.Keys.Count;
        int index = 0;

        // 保存变量（这里首先保存起来，等进行过排序之后将其设为正式值传出去）
        DateTime[] startDates = new DateTime[count];
        // Holds each entry's original read position so the name, abbreviation, symbol and shortcut
        // arrays can follow the dates after sorting.
        int[] indexOfStartDates = new int[count];
        string[] names = new string[count];
        string[] abbreviations = new string[count];
        string[] symbols = new string[count];
        string[][] shortcuts = new string[count][];

        foreach (string key in settings.Keys)
        {
            // 相应的值
            string value = settings[key];
            if (!EraValueMatchRegex.IsMatch(value))
            {
                throw Rendering.EraConfigurationException.ValueNotMatchPattern(value);
            }

            var regexMatch = EraValueMatchRegex.Match(value);
            names[index] = regexMatch.Groups[ERANAME_NAME].Value;
            abbreviations[index] = regexMatch.Groups[ABBREVIATION_NAME].Value;
            symbols[index] = regexMatch.Groups[SYMBOL_NAME].Value;
            string shortcutsStr = regexMatch.Groups[SHORTCUTS_NAME].Value;

            // Keys must match "yyyy MM dd" exactly, such as "2019 05 01"; any other form throws.
            if (DateTime.TryParseExact(key, "yyyy MM dd",
                                       DateTimeFormatInfo.InvariantInfo,
                                       DateTimeStyles.None, out var date))
            {
                startDates[index] = date;
            }
            else
            {
                throw Rendering.EraConfigurationException.InvalidStartDateFormat();
            }

            // shortcut的检查是横向的（不跨Era项）
            string[] shortcutArray = shortcutsStr.Split(',');
            // A doubled or trailing comma produces an empty shortcut and throws, naming the
            // offending key.
            foreach (string shortcut in shortcutArray)
            {
                if (string.IsNullOrEmpty(shortcut))
                {
                    throw Rendering.EraConfigurationException.EmptyShortcutKey(key);
                }
            }
            shortcuts[index] = shortcutArray;

            // Stores the current position, then advances it for the next entry.
            indexOfStartDates[index] = index++;
        }

        // Sorting the dates carries the original positions along, so afterwards
        // indexOfStartDates[i] is where the i-th earliest era was read.
        Array.Sort(startDates, indexOfStartDates);

        // 检查StartDates是否存在变换日期纵向上是否有重复
        for (int i = 1; i < count; i++)
        {
            // After sorting, equal dates are adjacent, so one pass over neighbours finds every
            // duplicate.
            if ((startDates[i - 1] == startDates[i]))
            {
                // The names are not reordered yet, so the original positions are used to look up
                // both names.
                throw Rendering.EraConfigurationException.DuplicateStartDates(names[indexOfStartDates[i]], names[indexOfStartDates[i - 1]]);
            }
        }

        // 在StartDateの順で並び変える
        for (int i = 0; i < count; i++)
        {
            // Applies the permutation in place by following cycles, marking finished slots with
            // -1; for example, a permutation of [2,0,1] turns [A,B,C] into [C,B,A] and then into
            // [C,A,B].
            if (indexOfStartDates[i] != -1 && indexOfStartDates[i] != i)
            {
                index = i;
                while (indexOfStartDates[index] != i)
                {
                    object t = names[index];
                    names[index] = names[indexOfStartDates[index]];
                    names[indexOfStartDates[index]] = t as string;

                    t = abbreviations[index];
                    abbreviations[index] = abbreviations[indexOfStartDates[index]];
                    abbreviations[indexOfStartDates[index]] = t as string;

                    t = symbols[index];
                    symbols[index] = symbols[indexOfStartDates[index]];
                    symbols[indexOfStartDates[index]] = t as string;

                    t = shortcuts[index];
                    shortcuts[index] = shortcuts[indexOfStartDates[index]];
                    shortcuts[indexOfStartDates[index]] = t as string[];

                    var tem = index;
                    index = indexOfStartDates[index];
                    indexOfStartDates[tem] = -1;
                }

                // Marks the slot where the cycle closed, which already holds its element.
                indexOfStartDates[index] = -1;
            }
        }

        // 保存变量
        IsValid = names.Length > 0;
        // All five arrays are now in ascending start-date order and share the same indexes.
        EraCount = names.Length;
        Names = names;
        Abbreviations = abbreviations;
        Symbols = symbols;
        StartDates = startDates;
        Shortcuts = shortcuts;
        return true;
    }
}
