namespace GrapeCity.Enterprise.Data.VisualBasicReplacement
{
    /// <summary>
    /// How the string functions compare text; the values are those of the Visual Basic runtime.
    /// Written from its callers.
    /// </summary>
    public enum CompareMethod
    {
        Binary = 0,
        Text = 1
    }
}
