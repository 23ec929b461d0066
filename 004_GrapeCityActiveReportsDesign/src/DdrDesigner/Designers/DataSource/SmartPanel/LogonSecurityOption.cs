/*
 * Two logon choices numbered from 1; the default value 0 is neither.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal enum LogonSecurityOption
    {
        IntegratedSecurity = 1,

        UserNameAndPassword = 2
    }
}
