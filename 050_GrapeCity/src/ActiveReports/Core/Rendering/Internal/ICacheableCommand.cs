namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface ICacheableCommand
    {
        /// <summary>
        /// This is the property form of IDbCommandAdapterWithCache.CanBeCached, asked of the
        /// command itself instead of through an adapter.
        /// </summary>
        bool CanBeCached { get; }
    }
}
