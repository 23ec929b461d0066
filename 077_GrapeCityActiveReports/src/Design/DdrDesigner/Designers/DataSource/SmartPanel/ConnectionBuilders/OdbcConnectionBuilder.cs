/*
 * Edits ODBC connection strings through OdbcConnectionStringBuilder, with the credential
 * properties mapped to the "Uid" and "Pwd" keys.
 */
using System.Data.Odbc;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
    internal sealed class OdbcConnectionBuilder : BaseCredentialsConnectionBuilder
    {
        public OdbcConnectionBuilder()
            :base(new OdbcConnectionStringBuilder()){ }

        protected override string PasswordKey => "Pwd";
        protected override string UserIdKey => "Uid";
    }
}
