namespace GrapeCity.ActiveReports.SetupWizard.Models
{
    /// <summary>
    /// The action the user chose, planned with the engine's launch action of the same name.
    /// </summary>
    internal enum InstallationPlan
    {
        Install,
        Repair,
        Uninstall
    }
}
