/*
 * Edits an Excel connection string with a generic DbConnectionStringBuilder and the base class's
 * default key handling.
 */
using System.Data.Common;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
    internal sealed class ExcelConnectionBuilder : BaseConnectionBuilder
    {
        public ExcelConnectionBuilder()
            :base(new DbConnectionStringBuilder()){}
    }
}
