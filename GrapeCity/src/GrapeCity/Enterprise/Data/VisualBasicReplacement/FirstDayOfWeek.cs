namespace GrapeCity.Enterprise.Data.VisualBasicReplacement
{
    /// <summary>
    /// The first day of the week for the date functions; the values are those of the Visual Basic
    /// runtime. Written from its callers.
    /// </summary>
    public enum FirstDayOfWeek
    {
        System = 0,
        Sunday = 1,
        Monday = 2,
        Tuesday = 3,
        Wednesday = 4,
        Thursday = 5,
        Friday = 6,
        Saturday = 7
    }
}
