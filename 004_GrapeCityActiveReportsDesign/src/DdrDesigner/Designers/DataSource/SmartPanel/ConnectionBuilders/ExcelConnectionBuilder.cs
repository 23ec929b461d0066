/*
 * Per-key connection string editing over a plain DbConnectionStringBuilder, with no credential
 * properties.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
    internal sealed class ExcelConnectionBuilder : BaseConnectionBuilder
    {
        public ExcelConnectionBuilder() : base(new System.Data.Common.DbConnectionStringBuilder())
        {
        }
    }
}
