/*
 * Names of the editable SQLite connection fields; DataSource is the only one. System.IO is
 * imported, but the Path alias is looked up before imported namespaces, so Path here means the
 * wizard's utility type and not System.IO.Path.
 */
using System.IO;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Constructor;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Model;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.DataSource;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Services;
using Path = GrapeCity.ActiveReports.Design.DataBindingWizard.Utilities.Path;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Messaging.NotificationMessageTypes;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Messaging.NotifyingMessages;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Utilities;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Messaging;
using GrapeCity.BI.Data.DataProviders.Sqlite;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal enum SqliteProperties
    {
        DataSource
    }
}
