/*
 * Connection builder for SQLite that uses a plain DbConnectionStringBuilder and relies wholly on
 * BaseConnectionBuilder for its behavior.
 */
using System.Data.Common;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
	internal sealed class SqliteConnectionBuilder : BaseConnectionBuilder
	{
		public SqliteConnectionBuilder() : base(new DbConnectionStringBuilder())
		{
		}
	}
}
