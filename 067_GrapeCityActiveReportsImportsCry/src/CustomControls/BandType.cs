/*
 * Declares the two band kinds, header and footer.
 */
using System.Security.AccessControl;
using System.Security.Cryptography;


namespace GrapeCity.ActiveReports.Imports.Crystal.CustomControls
{
    internal enum BandType
    {
        HeaderBand,
        FooterBand
    }
}
