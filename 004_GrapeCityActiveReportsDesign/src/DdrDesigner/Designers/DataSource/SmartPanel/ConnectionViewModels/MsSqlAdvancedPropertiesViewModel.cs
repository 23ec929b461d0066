/*
 * Exposes selected SQL Server connection-string keys as typed properties for a property grid,
 * reading them through the SqlConnectionBuilder indexer and writing them with UpdateKey. Bool and
 * int values are converted to text, and a change event is raised only when UpdateKey reports a
 * change. OnConnectionStringSet and NotifyUpdateServer let the owning connection view model
 * refresh the grid after edits made elsewhere.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
	internal class MsSqlAdvancedPropertiesViewModel : ActiveModel
	{
		private readonly SqlConnectionBuilder _builder;
		private readonly MsSqlConnectionViewModel _connectionViewModel;
		public MsSqlAdvancedPropertiesViewModel(SqlConnectionBuilder builder, MsSqlConnectionViewModel connectionViewModel)
		{
			_builder = builder;
			_connectionViewModel = connectionViewModel;
		}

		[DisplayName("Trusted_Connection")]
		[ResourceDescription("SqlConnectionAdvancedPropertiesTrustedConnectionDescription")]
		public bool TrustedConnection
		{
			// Only the exact text "True" counts as set; a missing key or other spelling reads as
			// false, and the setter always writes "True" or "False".
			get => _builder["Trusted_Connection"] == "True";
			set => UpdateKeyWithNotify(value, "Trusted_Connection");
		}

		[DisplayName("Current Language")]
		[ResourceDescription("SqlConnectionAdvancedPropertiesCurrentLanguageDescription")]
		public string CurrentLanguage
		{
			get => _builder["Current Language"];
			set => UpdateKeyWithNotify(value, "Current Language");
		}

		[DisplayName("Network Address")]
		[ResourceDescription("SqlConnectionAdvancedPropertiesNetworkAddressDescription")]
		public string NetworkAddress
		{
			get => _builder["Network Address"];
			set => UpdateKeyWithNotify(value, "Network Address");
		}

		[DisplayName("Network Library")]
		[ResourceDescription("SqlConnectionAdvancedPropertiesNetworkLibraryDescription")]
		public string NetworkLibrary
		{
			get => _builder["Network Library"];
			set => UpdateKeyWithNotify(value, "Network Library");
		}

		[DisplayName("Packet Size")]
		[ResourceDescription("SqlConnectionAdvancedPropertiesPacketSizeDescription")]
		public int PacketSize
		{
			// A missing or non-numeric value shows as 8000; for example, "4096" gives 4096 and an
			// empty value gives 8000.
			get => int.TryParse(_builder["Packet Size"], out var value) ? value : 8000;
			set => UpdateKeyWithNotify(value, "Packet Size");
		}

		[DisplayName("Application Name")]
		[ResourceDescription("SqlConnectionAdvancedPropertiesApplicationNameDescription")]
		public string ApplicationName
		{
			get => _builder["Application Name"];
			set => UpdateKeyWithNotify(value, "Application Name");
		}

		[DisplayName("Workstation ID")]
		[ResourceDescription("SqlConnectionAdvancedPropertiesWorkstationIDDescription")]
		public string WorkstationId
		{
			get => _builder["Workstation ID"];
			set => UpdateKeyWithNotify(value, "Workstation ID");
		}

		/// <summary>
		/// When called from a property setter, propertyName becomes that property's name (for
		/// example "PacketSize" rather than the key "Packet Size"), so the event names the property
		/// the grid binds to.
		/// </summary>
		private void UpdateKeyWithNotify(string newValue, string key, [CallerMemberName] string propertyName = null)
		{
			if (_builder.UpdateKey(newValue, key))
			{
				RaisePropertyChanged(propertyName);
			}
		}

		private void UpdateKeyWithNotify(bool value, string key, [CallerMemberName] string propertyName = null)
		{
			string newValue = value ? "True" : "False";
			// The name is passed on explicitly; otherwise the caller attribute would capture this
			// overload's own name instead of the property's.
			UpdateKeyWithNotify(newValue,key,propertyName);
		}

		private void UpdateKeyWithNotify(int value, string key, [CallerMemberName] string propertyName = null)
		{
			string newValue = value.ToString();
			UpdateKeyWithNotify(newValue, key, propertyName);
		}

		public void OnConnectionStringSet()
		{
			RaisePropertyChanged(nameof(TrustedConnection));
			RaisePropertyChanged(nameof(CurrentLanguage));
			RaisePropertyChanged(nameof(NetworkAddress));
			RaisePropertyChanged(nameof(NetworkLibrary));
			RaisePropertyChanged(nameof(PacketSize));
			RaisePropertyChanged(nameof(ApplicationName));
			RaisePropertyChanged(nameof(WorkstationId));
		}

		/// <summary>
		/// Called by the owning model when the builder's DataSource changes, so the grid re-reads
		/// Network Address.
		/// </summary>
		public void NotifyUpdateServer()
		{
			RaisePropertyChanged(nameof(NetworkAddress));
		}
	}
}
