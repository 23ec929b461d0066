/*
 * Lists the data source kinds known to the data binding wizard.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard
{
  internal enum DataSources
  {
    MSSQLServer,
    MySQL,
    PostgreSQL,
    SQLite,
    Json,
    XML,
    CSV,
    XLS,
    JsonAPI,
    Object,
    Custom
  }
}
