/*
 * Sets up the credential base builder for ODBC. The only username key is "Uid", the only password
 * key is "Pwd", and an OdbcConnectionStringBuilder parses and composes the connection string.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using System.Data.Odbc;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
  internal sealed class OdbcConnectionBuilder : BaseCredentialConnectionBuilder
  {
    private static readonly string[] _usernameKeys = { "Uid" };
    private static readonly string[] _passwordKeys = { "Pwd" };

    public OdbcConnectionBuilder(ExpressionInfo connectionString, IExpressionEvaluatorService eval)
      : base(connectionString, eval,
        _usernameKeys,
        _passwordKeys,
        new OdbcConnectionStringBuilder())
    {
    }
  }
}
