using System.ComponentModel;

namespace GrapeCity.ActiveReports.Printing
{
    /// <summary>
    /// Provides additional event data for cancelable print events.
    /// </summary>
    public class PrintEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PrintEventArgs"/> class.
        /// </summary>
        public PrintEventArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintEventArgs"/> class.
        /// </summary>
        /// <param name="printAction">One of the <see cref="PrintAction"/> values.</param>
        public PrintEventArgs(PrintAction printAction)
        {
            // The parameterless constructor leaves PrintAction at its default value.
            PrintAction = printAction;
        }

        /// <summary>
        /// Gets an enumerated for an <see cref="PrintAction"/>.
        /// </summary>
        public PrintAction PrintAction { get; }
    }
}
