namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Measure unit values for the Map Wizard.
    /// </summary>
    public enum MapUnit
    {
        /// <summary>
        /// Percentage is relative; the other members are absolute lengths. Percentage is the zero
        /// value.
        /// </summary>
        Percentage,
        Inch,
        Point,
        Centimeter,
        Millimeter,
        Pica
    }
}
