using System;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>Misc utilities.</summary>
    internal static class UriExtensions
    {
        /// <summary>
        /// Returns the <see cref="System.Uri.LocalPath"/> value if URI is absolute;
        /// otherwise, null.
        /// </summary>
        /// <param name="uri">The uri.</param>
        /// <returns>The path.</returns>
        public static string GetLocalPath(this Uri uri) => uri.IsAbsoluteUri ? uri.LocalPath : null;
    }
}
