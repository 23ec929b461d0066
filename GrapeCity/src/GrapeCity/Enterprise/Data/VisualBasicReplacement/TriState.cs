namespace GrapeCity.Enterprise.Data.VisualBasicReplacement
{
    /// <summary>
    /// A three-way option of the number formatting functions; the values are those of the Visual
    /// Basic runtime, so that Strings hands them on by a cast. Written from its callers.
    /// </summary>
    public enum TriState
    {
        UseDefault = -2,
        True = -1,
        False = 0
    }
}
