/*
 * Keys for SQLite properties; DataSource is the only member.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
  internal enum SqliteProperties
  {
    DataSource
  }
}
