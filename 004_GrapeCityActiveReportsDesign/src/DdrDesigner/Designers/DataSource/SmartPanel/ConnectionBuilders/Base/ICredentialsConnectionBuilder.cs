/*
 * Exposes the password, the user id and the integrated-security and persist-security flags as
 * settable properties, with change notification through INotifyPropertyChanged.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base
{
    internal interface ICredentialsConnectionBuilder: INotifyPropertyChanged
    {
        string Password { get; set; }

        string UserId { get; set; }

        bool IntegratedSecurity { get; set; }

        bool PersistenceSecurityInfo { get; set; }
    }
}
