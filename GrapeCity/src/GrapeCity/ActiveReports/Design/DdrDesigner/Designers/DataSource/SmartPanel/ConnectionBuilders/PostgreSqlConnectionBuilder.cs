/*
 * Sets up the shared credential builder for PostgreSQL strings, accepting two username keys and
 * one password key, with no synonym map; the first entries, "Username" and "Password", are the
 * keys the base writes under.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
	internal sealed class PostgreSqlConnectionBuilder : BaseCredentialConnectionBuilder
	{
		private static readonly string[] _usernameKeys = new[]
		{
			"Username",
			"User Id"
		};

		private static readonly string[] _passwordKeys = new[]
		{
			"Password"
		};

		public PostgreSqlConnectionBuilder(
			ExpressionInfo expressionInfo,
			IExpressionEvaluatorService eval)
			: base(expressionInfo, eval, _usernameKeys, _passwordKeys)
		{
		}
	}
}
