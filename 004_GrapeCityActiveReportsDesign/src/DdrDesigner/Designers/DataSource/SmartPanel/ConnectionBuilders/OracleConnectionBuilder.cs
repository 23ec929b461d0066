/*
 * Credential editing for Oracle connection strings that follows whichever key spellings the loaded
 * string uses. After each connection string is set, the user and password properties switch to UID
 * and PWD when those keys exist, and otherwise to User Id and Password. Edits then update the
 * existing key instead of adding a second one.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
    internal sealed class OracleConnectionBuilder : BaseCredentialsConnectionBuilder
    {
        public OracleConnectionBuilder() : base(new System.Data.Common.DbConnectionStringBuilder())
        {
        }

        private string _currentUserIdKey = "User Id";

        private string _currentPasswordKey = "Password";
        protected override string PasswordKey => _currentPasswordKey;

        protected override string UserIdKey => _currentUserIdKey;

        protected override void OnConnectionStringSet(IConnectionStringBuilder connectionStringBuilder)
        {
            // The verbatim backend reports no keys, so an expression connection string resets both
            // names to User Id and Password.
            _currentUserIdKey = connectionStringBuilder.ContainsKey("UID")
                ? "UID" : "User Id";
            _currentPasswordKey = connectionStringBuilder.ContainsKey("PWD")
                ? "PWD" : "Password";
        }
    }
}
