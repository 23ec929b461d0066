/*
 * Edits PostgreSQL connection strings with a generic DbConnectionStringBuilder. After each
 * connection string is set, the user name is read and written under "Username" if the string
 * contains it, otherwise under "User Id"; the password key stays "Password".
 */
using System.Data.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
    internal sealed class PostgreSqlConnectionBuilder : BaseCredentialsConnectionBuilder
    {
        private string _currentUserIdKey = "User Id";

        public PostgreSqlConnectionBuilder()
            : base(new DbConnectionStringBuilder()){ }

        protected override string UserIdKey => _currentUserIdKey;

        protected override void OnConnectionStringSet(IConnectionStringBuilder newBuilder)
        {
            _currentUserIdKey = newBuilder.ContainsKey("Username") ? "Username" : "User Id";
        }
    }
}
