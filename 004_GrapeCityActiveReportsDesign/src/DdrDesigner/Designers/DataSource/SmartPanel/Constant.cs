/*
 * Connection-string key names and boolean text literals shared by the data source smart panel;
 * they are plain strings, so any case-insensitive matching depends on the code that uses them.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal static class Constant
    {
        public const string AttachDbFileKey = "Initial File Name";
        public const string WorkstationIdKey = "Workstation ID";
        public const string DataSourceKey = "Data Source";
        public const string InitialCatalogKey = "Initial Catalog";
        public const string UserIDKey = "User Id";
        public const string PasswordKey = "Password";
        /// <summary>
        /// Database password key used by Jet OLE DB (Access) connection strings, distinct from the
        /// general Password key.
        /// </summary>
        public const string AccessPasswordKey = "Jet OLEDB:Database Password";
        /// <summary>
        /// pwd and uid are alternate spellings of the password and user id keys, so the same
        /// setting may appear under either name.
        /// </summary>
        public const string AlternatePasswordKey = "pwd";
        public const string AlternateUserIDKey = "uid";
        public const string IntegratedSecurityKey = "Integrated Security";
        public const string PersistSecurityInfoKey = "Persist Security Info";
        public const string ProviderKey = "Provider";
        public const string LocationKey = "Location";
        /// <summary>
        /// Booleans are written as text in connection strings; these match TrueConst and FalseConst
        /// in DataSourceSmartPanelConstants.
        /// </summary>
        public const string True = "True";
        public const string False = "False";
    }
}
