/*
 * Adds login and password handling to the base connection view model, using the same credentials
 * builder.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using System;
using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
    internal class ConnectionWithCredentialsViewModel : BaseConnectionViewModel
    {
        public ConnectionWithCredentialsViewModel(ICredentialsConnectionBuilder builder, DataSource dataSource, Action<Action<DataSource>> updateDataSourceAction)
           :base(builder, dataSource, updateDataSourceAction)
        {
            this.LoginPassword = new LoginPasswordViewModel(builder);
        }

        public LoginPasswordViewModel LoginPassword { get; }

        /// <summary>
        /// The login model hears about a new connection string before the base hook runs.
        /// </summary>
        protected override void OnConnectionStringSet()
        {
            this.LoginPassword.OnConnectionStringSet();
            base.OnConnectionStringSet();
        }

        protected override void OnSave(DataSource dataSource)
        {
            // IntegratedSecurity comes from the login model's Windows authentication choice and is
            // written in the same update as ConnectString.
            dataSource.ConnectionProperties.IntegratedSecurity = this.LoginPassword.UseWindowsAuthentication;
            base.OnSave(dataSource);
        }
    }
}
