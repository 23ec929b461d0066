/*
 * Uses the shared builder with no username or password keys, so SetPassword and RemovePassword do
 * nothing and both credential key getters return empty strings.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
	internal sealed class SqliteConnectionBuilder : BaseCredentialConnectionBuilder
	{
		public SqliteConnectionBuilder(ExpressionInfo expressionInfo, IExpressionEvaluatorService eval)
			: base(expressionInfo, eval, new string[] { }, new string[] { })
		{
		}
	}
}
