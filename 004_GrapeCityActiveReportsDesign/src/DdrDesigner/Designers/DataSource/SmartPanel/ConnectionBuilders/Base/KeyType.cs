/*
 * Tags a connection key as Default (0), Username or Password.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base
{
    internal enum KeyType
    {
        Default,
        Username,
        Password
    }
}
