using System.Collections.Generic;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// Represents result of the method <see cref="ProjectConverter.UpdateProjectReferencesAsync(string, System.Threading.CancellationToken)"/>
    /// </summary>
    public sealed class PackageUpdateResult
    {
        /// <summary>
        /// Initializes new instance of the <see cref="PackageUpdateResult"/> class.
        /// </summary>
        /// <param name="success">Whether the operation was successful.</param>
        /// <param name="errors">Holds errors if any occurred.</param>
        public PackageUpdateResult(bool success, IReadOnlyList<string> errors = null)
        {
            // Success and Errors are not checked against each other, so a successful result may
            // still carry errors.
            Success = success;
            // Errors is never null: a missing list becomes an empty array.
            Errors = errors ?? System.Array.Empty<string>();
        }

        /// <summary>
        /// Gets whether the operation was successful.
        /// </summary>
        public bool Success { get; }

        /// <summary>
        /// Gets errors if any occurred.
        /// </summary>
        public IReadOnlyList<string> Errors { get; }

        /// <summary>
        /// Returns a successful result.
        /// </summary>
        /// <returns>A successful result.</returns>
        public static PackageUpdateResult Ok() => new PackageUpdateResult(true);
    }
}
