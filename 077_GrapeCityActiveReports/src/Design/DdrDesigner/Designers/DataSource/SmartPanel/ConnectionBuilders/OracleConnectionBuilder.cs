/*
 * Edits Oracle connection strings with a generic DbConnectionStringBuilder. After each connection
 * string is set, the credential properties use "UID" and "PWD" when the string contains them, and
 * "User Id" and "Password" otherwise.
 */
using System.Data.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
    internal sealed class OracleConnectionBuilder : BaseCredentialsConnectionBuilder
    {
        private string _currentUserIdKey = "User Id";
        private string _currentPasswordKey = "Password";

        public OracleConnectionBuilder()
            : base(new DbConnectionStringBuilder()){}

        protected override string PasswordKey => _currentPasswordKey;

        protected override string UserIdKey => _currentUserIdKey;

        protected override void OnConnectionStringSet(IConnectionStringBuilder newBuilder)
        {
            // Each key is chosen on its own, so a string may end up using "UID" together with
            // "Password".
            _currentUserIdKey = newBuilder.ContainsKey("UID") ? "UID" : "User Id";
            _currentPasswordKey = newBuilder.ContainsKey("PWD") ? "PWD" : "Password";
        }
    }
}
