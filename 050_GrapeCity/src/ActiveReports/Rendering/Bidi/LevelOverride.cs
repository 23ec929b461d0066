namespace GrapeCity.ActiveReports.Rendering.Bidi
{
    /// <summary>
    /// Defines the object that comprises a resolved level and a directional override status.
    /// </summary>
    public struct LevelOverride
    {
        /// <summary>
        /// Resolved level.
        /// </summary>
        public int Level;

        /// <summary>
        /// Directional override status (embedded character directional types).
        /// </summary>
        public DirectionalOverrideStatus OverrideStatus;

        /// <summary>
        /// Initializes a new instance of the <see cref="LevelOverride"/> structure with the level and override status. 
        /// </summary>
        /// <param name="level">Unsigned integer representing the CFG (Conformance. For the Unicode BIDI algorithm, conformance with UAX#9 includes rules L1 and L2.)
        /// resolved level of a character.</param>
        /// <param name="overrideStatus">See <see cref="DirectionalOverrideStatus"/>.</param>
        public LevelOverride(int level, DirectionalOverrideStatus overrideStatus)
        {
            // Level parity decides direction: odd levels are right-to-left, even levels
            // left-to-right.
            Level = level;
            OverrideStatus = overrideStatus;
        }
    }
}
