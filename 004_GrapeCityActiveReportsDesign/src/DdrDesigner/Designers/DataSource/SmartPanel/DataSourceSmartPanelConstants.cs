/*
 * Holds the password mask character, the SSPI value for integrated security, and the text forms of
 * true and false.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal static class DataSourceSmartPanelConstants
    {
        public const char PasswordChar = '*';
        public const string IntegrateSecuritySSPI = "SSPI";
        public const string FalseConst = "False";
        public const string TrueConst = "True";
    }
}
