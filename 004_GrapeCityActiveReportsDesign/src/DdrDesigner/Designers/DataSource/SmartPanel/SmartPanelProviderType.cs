/*
 * Provider kinds that the data source panel distinguishes: thirteen values, from SqlClient (0) to
 * Other (12).
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal enum SmartPanelProviderType
    {
        SqlClient,
        Sqlite,
        OleDb,
        Oracle,
        PostgreSql,
        MySql,
        AnalysisServices,
        Csv,
        Xml,
        Json,
        Odbc,
        Excel,
        Other
    }
}
