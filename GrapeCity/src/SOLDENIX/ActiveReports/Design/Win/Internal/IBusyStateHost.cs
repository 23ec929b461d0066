namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Host of a busy indicator. Callers can use the return value to act only when the state really
    /// changed.
    /// </summary>
    internal interface IBusyStateHost
    {
        /// <summary>
        /// Edit busy state flag.
        /// </summary>
        /// <param name="isInBusyState">New state of busy indicator.</param>
        /// <returns>true in case new busy state is different from previous one.</returns>
        bool SetBusyState(bool isInBusyState);
    }
}
