/*
 * Lists the output format choices, implicitly numbered 0 to 2.
 */
namespace GrapeCity.ActiveReports.Imports.Access
{
    internal enum LogFormats
    {
        Rdl,
        RDLX,
        RPX
    }
}
