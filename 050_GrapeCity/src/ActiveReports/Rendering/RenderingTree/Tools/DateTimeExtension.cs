/*
 * Maps a date to its calendar quarter and to a quarter label for a few languages.
 */
using GrapeCity.ActiveReports.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Tools
{
public static class DateTimeExtension
{
    /// <summary>
    /// Chooses the label by the culture's two-letter language, e.g. May with a "zh" culture gives
    /// 二季度; a null or unmapped culture gives the bare number, "2".
    /// </summary>
    public static string GetQuarterName(this System.DateTime date, CultureInfo culture = null)
    {
        var quarterNo = GetQuarter(date);
        if (culture != null) 
        {
            if (_quarterNamesMap.ContainsKey(culture.TwoLetterISOLanguageName))
            {
                return _quarterNamesMap[culture.TwoLetterISOLanguageName][quarterNo - 1];
            }
        }

        return quarterNo.ToString();
    }

    /// <summary>
    /// Integer division puts three months in each quarter: January gives 3/3 = 1, March 5/3 = 1,
    /// April 6/3 = 2, December 14/3 = 4.
    /// </summary>
    public static int GetQuarter(this System.DateTime date) => (date.Month + 2) / 3;

    private static readonly Dictionary<string, string[]> _quarterNamesMap = new Dictionary<string, string[]>
    {
        { "en", new string[] { "Q1", "Q2", "Q3", "Q4" }},
        { "ja", new string[] { "Q1", "Q2", "Q3", "Q4" }},
        { "zh", new string[] { "一季度", "二季度", "三季度", "四季度" }},
    };
}
}
