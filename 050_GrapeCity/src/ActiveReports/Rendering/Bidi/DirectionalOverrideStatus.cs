namespace GrapeCity.ActiveReports.Rendering.Bidi
{
    /// <summary>
    /// Defines possible states of directional override.
    /// </summary>
    public enum DirectionalOverrideStatus
    {
        /// <summary>
        /// When override direction is neutral, unconditional reordering should not be applied.
        /// </summary>
        Neutral = 0,
        /// <summary>
        /// Left-to-right override have to be applied to all subsequent characters.
        /// </summary>
        LeftToRight = 1,
        /// <summary>
        /// Right-to-left override have to be applied to all subsequent characters.
        /// </summary>
        RightToLeft = 2
    }
}
