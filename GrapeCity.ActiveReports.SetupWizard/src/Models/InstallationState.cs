namespace GrapeCity.ActiveReports.SetupWizard.Models
{
    /// <summary>
    /// Where an install, repair or uninstall run stands. The model sets Finished and Canceled;
    /// the main view model reads them as Succeeded and Cancelled.
    /// </summary>
    internal enum InstallationState
    {
        InProgress,
        Canceling,
        Canceled,
        Failed,
        Finished,
        Succeeded = Finished,
        Cancelled = Canceled
    }
}
