namespace GrapeCity.ActiveReports.SetupWizard.Models
{
    /// <summary>
    /// What detection found of the product: absent, present, or a state this setup cannot
    /// install over (a later version, or an old one that must be removed by hand).
    /// </summary>
    internal enum DetectionState
    {
        Absent,
        Present,
        Never
    }
}
