using GrapeCity.ActiveReports.Printing;

namespace GrapeCity.ActiveReports.Win.Internal
{
    internal interface IPrintEventSource
    {
        /// <summary>
        /// GetDelegates returns the subscribers to these events, so a new event must be included
        /// there.
        /// </summary>
        event PrintAbortedEventHandler PrintAborted;
        event PrintProgressEventHandler PrintingProgress;

        /// <summary>
        /// Gets Subscribers to all events exposed by IPrintEventSource.
        /// </summary>
        System.Delegate[] GetDelegates();
    }
}
