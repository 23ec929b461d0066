/*
 * Credential editing for ODBC connection strings, using the factory builder for "ODBC" and the
 * ODBC key names Uid and Pwd for the user and password properties.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
    internal sealed class OdbcConnectionBuilder : BaseCredentialsConnectionBuilder
    {
        public OdbcConnectionBuilder() : base(ConnectionStringBuilderFactory.Create("ODBC"))
        {
        }

        protected override string PasswordKey => "Pwd";
        protected override string UserIdKey => "Uid";
    }
}
