/*
 * Adds a login/password sub-model to the base connection model. Connection string changes are
 * forwarded to that sub-model, and its Windows authentication choice is stored on the data source
 * whenever the connection string is saved.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
    using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;
    internal class ConnectionWithCredentialsViewModel : BaseConnectionViewModel
    {
        public ConnectionWithCredentialsViewModel(ICredentialsConnectionBuilder connectionStringBuilder, DataSource dataSource, Action<Action<DataSource>> updateDataSourceAction)
            : base((IConnectionBuilder)connectionStringBuilder, dataSource, updateDataSourceAction)
        {
            LoginPassword = new LoginPasswordViewModel(connectionStringBuilder);
        }

        public LoginPasswordViewModel LoginPassword { get; }

        protected override void OnConnectionStringSet()
        {
            // The credentials sub-model is refreshed before the base hook runs.
            LoginPassword.OnConnectionStringSet();
            base.OnConnectionStringSet();
        }

        protected override void OnSave(DataSource item)
        {
            // Sets integrated security on the same item that the base save has just given the new
            // connect string.
            item.ConnectionProperties.IntegratedSecurity = LoginPassword.UseWindowsAuthentication;
            base.OnSave(item);
        }
    }
}
