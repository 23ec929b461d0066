/*
 * Builds SQLite connection strings through the base builder over a plain
 * DbConnectionStringBuilder, adding no overrides of its own.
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
