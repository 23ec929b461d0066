/*
 * Names of the SQL Server connection fields: Server, DataBase, User and Password, numbered 0 to 3.
 * The alias inside the namespace makes Path mean the wizard's utility Path type.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Enums;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Messaging;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Messaging.NotifyingMessages;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Messaging.NotificationMessageTypes;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Model;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.DataSource;
using GrapeCity.BI.Data.DataProviders.SqlClient;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    using Path = GrapeCity.ActiveReports.Design.DataBindingWizard.Utilities.Path;

    internal enum MsSqlProperties
    {
        Server,
        DataBase,
        User,
        Password
    }
}
