namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    /// <summary>
    /// Simple field, value is a string array.
    /// </summary>
    public interface ISimpleField : IEncodingField
    {
        /// <summary>
        /// The value.
        /// </summary>
        string[] Value { get; }
    }
}
