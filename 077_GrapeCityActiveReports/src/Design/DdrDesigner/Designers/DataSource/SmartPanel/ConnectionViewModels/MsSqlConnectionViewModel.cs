/*
 * SQL Server connection view model that adds a database selector and an advanced-properties model
 * on top of the credentials view model, all sharing one SqlConnectionBuilder. The constructor
 * links them so that a change to the network address or to the builder's data source re-raises
 * Server. A Trusted_Connection change refreshes the authentication flags of the login view model.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
    using System;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;

    internal class MsSqlConnectionViewModel : ConnectionWithCredentialsViewModel, IConnectionWithAdvancedPropertiesViewModel
    {
        public MsSqlConnectionViewModel(
            SqlConnectionBuilder builder,
            PageReportModel.DataSource dataSource,
            ISqlServerBrowser sqlServerBrowser,
            Action<Action<PageReportModel.DataSource>> setModifierAsync)
            : base(builder, dataSource, setModifierAsync)
        {
            DataBase = new SqlConnectionDataBaseViewModel(builder, this, sqlServerBrowser);
            AdvancedProperties = new MsSqlAdvancedPropertiesViewModel(builder, this);

            AdvancedProperties.Listen(x => x.NetworkAddress, _ =>
            {
                RaisePropertyChanged(nameof(Server));
            });

            AdvancedProperties.Listen(x => x.TrustedConnection, () =>
            {
                LoginPassword.OnTrustedConnectionSet();
            });

            builder.Listen(x => x.DataSource, () =>
            {
                RaisePropertyChanged(nameof(Server));
                AdvancedProperties.NotifyUpdateServer();
            });
        }

        public SqlConnectionDataBaseViewModel DataBase { get; }

        public MsSqlAdvancedPropertiesViewModel AdvancedProperties { get; }

        /// <summary>
        /// The child view models refresh from the new string before the base class handles it.
        /// </summary>
        protected override void OnConnectionStringSet()
        {
            DataBase.OnConnectionStringSet();
            AdvancedProperties.OnConnectionStringSet();
            base.OnConnectionStringSet();
        }

        private SqlConnectionBuilder Builder => (SqlConnectionBuilder)ConnectionBuilder;

        public string? Server
        {
            // Server is the builder's DataSource value, read and written directly.
            get => Builder.DataSource;
            set => Builder.DataSource = value;
        }

        object IConnectionWithAdvancedPropertiesViewModel.AdvancedProperties => AdvancedProperties;
    }
}
