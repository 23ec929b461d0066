/*
 * Tells header bands apart from footer bands with a two-valued enum.
 */
namespace GrapeCity.ActiveReports.Imports.Access.CustomControls
{
    internal enum BandType
    {
        HeaderBand,
        FooterBand
    }
}
