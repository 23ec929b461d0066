using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
    /// <summary>
    /// The event arguments passed in the RenderingPage method.
    /// </summary>
    public sealed class RenderingPageEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RenderingPageEventArgs"/> class.
        /// </summary>
        /// <param name="currentPage">The page number.</param>
        public RenderingPageEventArgs(int currentPage)
        {
            // CurrentPage is fixed at construction. Only Cancel can be changed by the handler and
            // then read back by the raiser.
            CurrentPage = currentPage;
        }

        /// <summary>
        /// Get the current page number.
        /// </summary>
        /// <value>The current page.</value>
        public int CurrentPage { get; private set; }

        /// <summary>
        /// Gets or sets whether any paginating should be canceled.
        /// </summary>
        /// <value><c>true</c> if cancel; otherwise, <c>false</c>.</value>
        public bool Cancel { get; set; }
    }
}
