namespace GrapeCity.Enterprise.Data.VisualBasicReplacement
{
    /// <summary>
    /// The interval of DateAdd, DateDiff and DatePart; the values are those of the Visual Basic
    /// runtime. Written from its callers.
    /// </summary>
    public enum DateInterval
    {
        Year = 0,
        Quarter = 1,
        Month = 2,
        DayOfYear = 3,
        Day = 4,
        WeekOfYear = 5,
        Weekday = 6,
        Hour = 7,
        Minute = 8,
        Second = 9
    }
}
