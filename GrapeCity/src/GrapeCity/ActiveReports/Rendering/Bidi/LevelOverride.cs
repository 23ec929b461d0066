namespace GrapeCity.ActiveReports.Rendering.Bidi
{
    /// <summary>
    /// A struct containing the level and the directional override state. 
    /// </summary>
    public struct LevelOverride
    {
        /// <summary>
        /// The associated level with this level override.
        /// </summary>
        public int Level;

        /// <summary>
        /// The associated directional override with this level override.
        /// </summary>
        public DirectionalOverrideStatus OverrideStatus;

        /// <summary>
        /// Contains the level and the directional override state.
        /// </summary>
        /// <param name="level">The level that should be used.</param>
        /// <param name="overrideStatus">The directional override status.</param>
        public LevelOverride(int level, DirectionalOverrideStatus overrideStatus)
        {
            // Values are stored as given, with no validation of the level.
            Level = level;
            OverrideStatus = overrideStatus;
        }
    }
}
