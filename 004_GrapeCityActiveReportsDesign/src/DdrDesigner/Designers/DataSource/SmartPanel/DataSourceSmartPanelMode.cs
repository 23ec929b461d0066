/*
 * Two panel modes numbered from 1, so the default value 0 matches neither.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal enum DataSourceSmartPanelMode
    {
        DataSource = 1,
        SharedDataSource = 2
    }
}
