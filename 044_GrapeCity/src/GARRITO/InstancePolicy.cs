namespace GARRITO
{
    /// <summary>
    /// The static instance policy.
    /// </summary>
    internal enum InstancePolicy : int
    {
        /// <summary>
        /// Values are explicit, so stored integers map by number, not by member order.
        /// </summary>
        Hex = 16,
        Hundred = 100,
    }
}
