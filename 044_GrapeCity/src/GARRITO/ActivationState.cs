namespace GARRITO
{
    /// <summary>
    /// The static activation state.
    /// </summary>
    internal enum ActivationState : int
    {
        /// <summary>
        /// The none.
        /// </summary>
        None = 0,
        /// <summary>
        /// The invalid.
        /// </summary>
        Invalid = 1,
        /// <summary>
        /// The expired.
        /// </summary>
        Expired = 2,
        /// <summary>
        /// The grace period.
        /// </summary>
        GracePeriod = 5,
        /// <summary>
        /// The valid.
        /// </summary>
        Valid = 10
    }
}
