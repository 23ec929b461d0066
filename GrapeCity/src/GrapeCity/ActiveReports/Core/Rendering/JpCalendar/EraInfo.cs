/*
 * Describes one era: its number, the range of instants it covers and its names in several forms,
 * which JapaneseCalendarEx uses to map dates to eras.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.JpCalendar
{
  public sealed class EraInfo : ICloneable
  {
    public EraInfo(int era, DateTime startTime, DateTime endTime, string eraName,
      string abbreviatedEraName, string englishEraName, string symbolEraName)
    {
      Era = era;
      StartTime = startTime;
      EndTime = endTime;
      EraName = eraName;
      AbbreviatedEraName = abbreviatedEraName;
      EnglishEraName = englishEraName;
      SymbolEraName = symbolEraName;
    }

    public int Era { get; private set; }

    public DateTime StartTime { get; private set; }

    public DateTime EndTime { get; private set; }

    public string EraName { get; private set; }

    public string AbbreviatedEraName { get; private set; }

    public string EnglishEraName { get; private set; }

    public string SymbolEraName { get; private set; }

    /// <summary>
    /// Both bounds are inclusive, so a value equal to EndTime still belongs to the era.
    /// </summary>
    public bool IsValid(DateTime dateTime) => dateTime >= StartTime && dateTime <= EndTime;

    public object Clone() => MemberwiseClone();
  }
}
