/*
 * Credential editing for PostgreSQL connection strings: the user property writes to Username when
 * a loaded string already has that key, and to User Id otherwise; the password key stays Password.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
    internal sealed class PostgreSqlConnectionBuilder : BaseCredentialsConnectionBuilder
    {
        public PostgreSqlConnectionBuilder() : base(new System.Data.Common.DbConnectionStringBuilder())
        {
        }

        private string _currentUserIdKey = "User Id";

        protected override string UserIdKey => _currentUserIdKey;

        protected override void OnConnectionStringSet(IConnectionStringBuilder connectionStringBuilder)
        {
            // Checked again after every connection string set; a verbatim expression always falls
            // back to User Id.
            _currentUserIdKey = connectionStringBuilder.ContainsKey("Username")
                ? "Username" : "User Id";
        }
    }
}
