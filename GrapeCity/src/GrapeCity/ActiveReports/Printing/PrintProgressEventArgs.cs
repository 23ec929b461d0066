using System;

namespace GrapeCity.ActiveReports.Printing
{
    /// <summary>
    /// Provides data for the <c>PrintProgress</c> event.
    /// </summary>
    public sealed class PrintProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the page number that is being printed.
        /// </summary>
        public int CurrentPage { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintProgressEventArgs"/> class.
        /// </summary>
        /// <param name="currentPage">
        /// The page number that is being printed.
        /// </param>
        public PrintProgressEventArgs(int currentPage)
        {
            CurrentPage = currentPage;
        }
    }

    /// <summary>
    /// Provides data for the <c>PrintingThreadError</c> event.
    /// </summary>
    public class PrintingThreadErrorEventArgs : EventArgs
    {
        /// <summary>
        /// The exception is stored as given. A null value is kept, and Exception then returns null.
        /// </summary>
        private readonly Exception exception;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintingThreadErrorEventArgs"/>
        /// </summary>
        /// <param name="exception">
        /// The <see cref="Exception"/> instance containing the event data.
        /// </param>
        public PrintingThreadErrorEventArgs(Exception exception)
        {
            this.exception = exception;
        }

        /// <summary>
        /// Gets the <see cref="Exception"/> instance containing the event data.
        /// </summary>
        public Exception Exception
        {
            get { return exception; }
        }
    }
}
