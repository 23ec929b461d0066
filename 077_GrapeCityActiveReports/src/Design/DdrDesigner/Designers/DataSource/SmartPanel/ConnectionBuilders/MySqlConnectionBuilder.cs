/*
 * Edits MySQL connection strings with a generic DbConnectionStringBuilder and accepts several
 * alias spellings for the user name and password keys. Each time a connection string is set, the
 * first alias found, in array order, becomes the key the credential properties use.
 */
using System.Data.Common;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
    internal sealed class MySqlConnectionBuilder : BaseCredentialsConnectionBuilder
    {
        private static readonly string[] UsernameKeys = {"UserID", "User Id", "Username", "Uid", "User name", "User"};

        private static readonly string[] PasswordKeys = { "Password", "Password1", "pwd", "pwd1" };

        string _currentUserIdKey = "User Id";
        string _currentPasswordKey = "Password";

        public MySqlConnectionBuilder()
            : base(new DbConnectionStringBuilder())
        { }

        protected override string PasswordKey => _currentPasswordKey;
        protected override string UserIdKey => _currentUserIdKey;

        protected override void OnConnectionStringSet(IConnectionStringBuilder newBuilder)
        {
            var currentNativeCs = newBuilder;
            // For "Uid=a;User=b", "Uid" comes before "User" in UsernameKeys, so it is chosen. If
            // none is present, or the no-op builder is current, the default names apply.
            _currentUserIdKey = UsernameKeys.FirstOrDefault(currentNativeCs.ContainsKey) ?? "User Id";
            _currentPasswordKey = PasswordKeys.FirstOrDefault(currentNativeCs.ContainsKey) ?? "Password";
        }
    }
}
