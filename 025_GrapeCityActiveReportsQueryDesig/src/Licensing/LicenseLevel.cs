/*
 * License tiers, ordered from none through the two trials to the full standard and professional
 * levels.
 */
namespace GrapeCity.ActiveReports.QueryDesigner.Licensing
{
    internal enum LicenseLevel
    {
        None,
        StandardTrial,
        ProfessionalTrial,
        Standard,
        Professional
    }
}
