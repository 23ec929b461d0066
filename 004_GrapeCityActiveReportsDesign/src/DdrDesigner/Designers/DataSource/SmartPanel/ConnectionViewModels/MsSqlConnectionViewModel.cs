/*
 * Connection view model for SQL Server that wraps a SqlConnectionBuilder with a database model and
 * an advanced-properties grid model, and wires change notifications among them. Server maps to the
 * builder's DataSource. Editing Network Address in the grid refreshes Server, a DataSource change
 * refreshes both Server and the grid's Network Address, and TrustedConnection edits refresh the
 * login model's authentication mode.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
	internal class MsSqlConnectionViewModel : ConnectionWithCredentialsViewModel, IConnectionWithAdvancedPropertiesViewModel
	{
		public MsSqlConnectionViewModel(SqlConnectionBuilder builder, PageReportModel.DataSource dataSource, ISqlServerBrowser sqlServerBrowser, Action<Action<PageReportModel.DataSource>> update)
			: base(builder, dataSource, update)
		{
			DataBase = new SqlConnectionDataBaseViewModel(builder, this, sqlServerBrowser);
			AdvancedProperties = new MsSqlAdvancedPropertiesViewModel(builder, this);

			AdvancedProperties.Listen(x => x.NetworkAddress, (MsSqlAdvancedPropertiesViewModel _) =>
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
		/// The database and grid models reload from the new string before the base handling runs.
		/// </summary>
		protected override void OnConnectionStringSet()
		{
			DataBase.OnConnectionStringSet();
			AdvancedProperties.OnConnectionStringSet();
			base.OnConnectionStringSet();
		}

		private SqlConnectionBuilder Builder => (SqlConnectionBuilder)ConnectionBuilder;

		public string Server
		{
			get => Builder.DataSource;
			set => Builder.DataSource = value;
		}

		/// <summary>
		/// The interface exposes the grid model only as an object.
		/// </summary>
		object IConnectionWithAdvancedPropertiesViewModel.AdvancedProperties { get => AdvancedProperties; }
	}
}
