namespace GrapeCity.Enterprise.Data.VisualBasicReplacement
{
    /// <summary>
    /// The named formats of FormatDateTime; the values are those of the Visual Basic runtime.
    /// Written from its callers.
    /// </summary>
    public enum DateFormat
    {
        GeneralDate = 0,
        LongDate = 1,
        ShortDate = 2,
        LongTime = 3,
        ShortTime = 4
    }
}
