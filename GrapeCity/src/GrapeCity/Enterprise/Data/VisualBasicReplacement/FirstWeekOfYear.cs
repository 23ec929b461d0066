namespace GrapeCity.Enterprise.Data.VisualBasicReplacement
{
    /// <summary>
    /// The first week of the year for the date functions; the values are those of the Visual Basic
    /// runtime. Written from its callers.
    /// </summary>
    public enum FirstWeekOfYear
    {
        System = 0,
        Jan1 = 1,
        FirstFourDays = 2,
        FirstFullWeek = 3
    }
}
