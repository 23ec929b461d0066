namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents the tablix members style. Defines possible styles of the tablix members layout direction.
    /// </summary>
    public enum TablixLayoutDirection
    {
        /// <summary>
        /// Left to right layout direction
        /// </summary>
        LTR,

        /// <summary>
        /// Right to left layout direction.
        /// </summary>
        RTL
    }
}
