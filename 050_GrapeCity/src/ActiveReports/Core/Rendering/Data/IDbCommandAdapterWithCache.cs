using System.Data;

namespace GrapeCity.ActiveReports.Core.Rendering.Data
{
    /// <summary>
    /// Provides the ability to determine whether a command can be cached.
    /// </summary>
    public interface IDbCommandAdapterWithCache
    {
        /// <summary>
        /// Determines whether a command can be cached.
        /// </summary>
        /// <param name="command">Command to check.</param>
        /// <returns>True if a command can be cached; otherwise false.</returns>
        bool CanBeCached(IDbCommand command);
    }
}
