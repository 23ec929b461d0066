namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    /// <summary>
    /// A value of the generic JSON value model that the coders encode to and decode from (strings,
    /// numbers, booleans, null, arrays, property bags, and NullValue for a value left out).
    /// </summary>
    internal interface Value2
    {
    }
}
