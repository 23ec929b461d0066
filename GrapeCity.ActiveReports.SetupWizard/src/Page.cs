namespace GrapeCity.ActiveReports.SetupWizard
{
    /// <summary>
    /// The wizard's pages, each with its view model in MainViewModel.
    /// </summary>
    internal enum Page
    {
        Initialize,
        Welcome,
        Agreement,
        Options,
        Progress,
        Uninstall,
        Downgrade,
        ManualUninstall,
        Finish
    }
}
