/*
 * Backs the OLE DB connection editor. Provider, Server and Location are read and written straight
 * through an OleDbConnectionBuilder, which is also shared with the database and advanced-property
 * child view models. The constructor builds the children and subscribes to builder changes, so
 * each edit is reported under this view model's own property names. OnConnectionStringSet
 * refreshes this object and then both children when the whole string is replaced.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Viewer.Common.Model;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
	using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;

	internal class OleDbConnectionViewModel : ConnectionWithCredentialsViewModel, IConnectionWithAdvancedPropertiesViewModel
	{
		private readonly OleDbConnectionBuilder _builder;
		private bool _selectFileButtonVisible;

		public OleDbConnectionViewModel(OleDbConnectionBuilder builder, DataSource dataSource, IOleDbBrowser oleDbBrowser,
			Action<Action<DataSource>> modifyDataSourceFunc)
			: base(builder, dataSource, modifyDataSourceFunc)
		{
			_builder = builder;
			// Windows authentication is offered only when the provider at construction time is not
			// Jet.
			LoginPassword.UseWindowsAuthenticationEnabled = !builder.IsJetProvider;
			DataBase = new OleDbConnectionDataBaseViewModel(builder, this, oleDbBrowser);
			AdvancedProperties = new OleDbAdvancedPropertiesViewModel(builder);

			// The builder's DataSource is surfaced here as Server, so its change is raised again
			// under that name.
			builder.Listen(x => x.DataSource, () => { RaisePropertyChanged(nameof(Server)); });
			builder.Listen(x => x.Location, () => { RaisePropertyChanged(nameof(Location)); });
			// A switch to a Jet provider disables Windows authentication and selects SQL
			// authentication. The file button's visibility is recomputed before Provider is
			// raised, so views that read Provider already see the new visibility.
			builder.Listen(x => x.Provider, () =>
			{
				if (IsJetProvider)
				{
					LoginPassword.UseWindowsAuthenticationEnabled = false;
					LoginPassword.UseSqlAuthentication = true;
				}
				SelectFileButtonVisible = _builder.IsJetProvider || _builder.IsAceProvider;

				RaisePropertyChanged(nameof(Provider));
			});
			// Set here as well because the listener fires only on later provider changes; it is
			// true for Jet or ACE providers.
			SelectFileButtonVisible = _builder.IsJetProvider || _builder.IsAceProvider;
		}

		public OleDbConnectionDataBaseViewModel DataBase { get; }

		public OleDbAdvancedPropertiesViewModel AdvancedProperties { get; }

		object IConnectionWithAdvancedPropertiesViewModel.AdvancedProperties => AdvancedProperties;

		/// <summary>
		/// Base refresh runs first, then this view model's own properties, then the children. The
		/// children read the same builder and would otherwise keep showing values from the old
		/// string.
		/// </summary>
		protected override void OnConnectionStringSet()
		{
			base.OnConnectionStringSet();
			RaisePropertyChanged(nameof(Server));
			RaisePropertyChanged(nameof(Provider));
			RaisePropertyChanged(nameof(Location));
			SelectFileButtonVisible = _builder.IsJetProvider || _builder.IsAceProvider;
		    AdvancedProperties.OnConnectionStringSet();
		    DataBase.OnConnectionStringSet();
		}

		public bool SelectFileButtonVisible
		{
			get => _selectFileButtonVisible;
            set
			{
				// Equal values return early, so repeated recomputation from the listener and the
				// refresh raises no redundant notifications.
				if (value == _selectFileButtonVisible)
					return;
				_selectFileButtonVisible = value;
				RaisePropertyChanged(nameof(SelectFileButtonVisible));
			}
		}

		/// <summary>
		/// Provider, Server and Location have no backing fields: the setters write to the builder,
		/// and the builder listeners in the constructor raise the notifications.
		/// </summary>
		public string Provider
		{
			get => _builder.Provider;
			set => _builder.Provider = value;
		}

		public string Server
		{
			get => _builder.DataSource;
			set => _builder.DataSource = value;
		}

		public string Location
		{
			get => _builder.Location;
			set => _builder.Location = value;
		}

		public bool IsJetProvider => _builder.IsJetProvider;
		public bool IsAceProvider => _builder.IsAceProvider;
	}
}
