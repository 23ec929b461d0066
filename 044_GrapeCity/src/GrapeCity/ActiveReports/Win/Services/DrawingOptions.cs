using System;

namespace GrapeCity.ActiveReports.Win.Services
{
    /// <summary>
    /// The drawing options enumeration.
    /// </summary>
    [Flags]
    internal enum DrawingOptions
    {
        /// <summary>
        /// Only draws this Control if the Visible property is true.
        /// </summary>
        PRF_CHECKVISIBLE = 1,
        /// <summary>
        /// Includes the non-client area.
        /// </summary>
        PRF_NONCLIENT = 2,
        /// <summary>
        /// Includes the client area.
        /// </summary>
        PRF_CLIENT = 4,
        /// <summary>
        /// Erases the background if specified. It is more convenient to simply specify a background color.
        /// </summary>
        PRF_ERASEBKGND = 8,
        /// <summary>
        /// Draws all direct children.
        /// </summary>
        PRF_CHILDREN = 16,
        /// <summary>
        /// Draws all owned windows. Normally owned forms are not drawn.
        /// </summary>
        PRF_OWNED = 32
    }
}
