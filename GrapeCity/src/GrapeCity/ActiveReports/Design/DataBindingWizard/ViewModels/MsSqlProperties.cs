/*
 * Keys for SQL Server connection properties: server, database, user and password.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
  internal enum MsSqlProperties
  {
    Server,
    DataBase,
    User,
    Password
  }
}
