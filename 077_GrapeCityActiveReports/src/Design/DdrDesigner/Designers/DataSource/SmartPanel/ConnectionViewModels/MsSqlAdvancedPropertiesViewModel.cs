/*
 * Exposes a fixed set of named keys of a SQL connection builder as typed properties with display
 * names and descriptions. Getters read the raw string stored under each key. Every setter goes
 * through an UpdateKeyWithNotify overload, which turns bool and int values into text and raises a
 * change event only when the builder reports that the key was updated. OnConnectionStringSet and
 * NotifyUpdateServer let the owning connection view model refresh bindings after changes made
 * elsewhere.
 */
#nullable enable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    using GrapeCity.Viewer.Common.Model;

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
        [DescriptionResource("SqlConnectionAdvancedPropertiesTrustedConnectionDescription")]
        public bool TrustedConnection
        {
            // Only the exact text "True" reads as true; a missing key or any other spelling reads
            // as false.
            get => _builder["Trusted_Connection"] == "True";
            set => UpdateKeyWithNotify(value, "Trusted_Connection");
        }

        [DisplayName("Current Language")]
        [DescriptionResource("SqlConnectionAdvancedPropertiesCurrentLanguageDescription")]
        public string? CurrentLanguage
        {
            get => _builder["Current Language"];
            set => UpdateKeyWithNotify(value, "Current Language");
        }

        [DisplayName("Network Address")]
        [DescriptionResource("SqlConnectionAdvancedPropertiesNetworkAddressDescription")]
        public string? NetworkAddress
        {
            get => _builder["Network Address"];
            set => UpdateKeyWithNotify(value, "Network Address");
        }

        [DisplayName("Network Library")]
        [DescriptionResource("SqlConnectionAdvancedPropertiesNetworkLibraryDescription")]
        public string? NetworkLibrary
        {
            get => _builder["Network Library"];
            set => UpdateKeyWithNotify(value, "Network Library");
        }

        [DisplayName("Packet Size")]
        [DescriptionResource("SqlConnectionAdvancedPropertiesPacketSizeDescription")]
        public int PacketSize
        {
            // A missing or non-numeric value reads as 8000, e.g. "abc" gives 8000 while "4096"
            // gives 4096.
            get => int.TryParse(_builder["Packet Size"], out var result) ? result : 8000;
            set => UpdateKeyWithNotify(value, "Packet Size");
        }

        [DisplayName("Application Name")]
        [DescriptionResource("SqlConnectionAdvancedPropertiesApplicationNameDescription")]
        public string? ApplicationName
        {
            get => _builder["Application Name"];
            set => UpdateKeyWithNotify(value, "Application Name");
        }

        [DisplayName("Workstation ID")]
        [DescriptionResource("SqlConnectionAdvancedPropertiesWorkstationIDDescription")]
        public string? WorkstationId
        {
            get => _builder["Workstation ID"];
            set => UpdateKeyWithNotify(value, "Workstation ID");
        }

        /// <summary>
        /// CallerMemberName fills propertyName with the calling property, e.g. CurrentLanguage, so
        /// the change event names the property that was edited.
        /// </summary>
        private void UpdateKeyWithNotify(string? value, string keyName, [CallerMemberName] string? propertyName = null)
        {
            if (_builder.UpdateKey(value, keyName))
            {
                RaisePropertyChanged(propertyName);
            }
        }

        private void UpdateKeyWithNotify(bool value, string keyName, [CallerMemberName] string? propertyName = null)
        {
            // propertyName is passed on explicitly; without it the string overload would receive
            // this method's own name.
            var newValue = value ? "True" : "False";
            UpdateKeyWithNotify(newValue, keyName, propertyName);
        }

        private void UpdateKeyWithNotify(int value, string keyName, [CallerMemberName] string? propertyName = null)
        {
            // Example: 4096 is stored under the key as the text "4096".
            var newValue = value.ToString();
            UpdateKeyWithNotify(newValue, keyName, propertyName);
        }

        public void OnConnectionStringSet()
        {
            // Refreshes every property, because a new connection string can change any of these
            // keys.
            RaisePropertyChanged(nameof(TrustedConnection));
            RaisePropertyChanged(nameof(CurrentLanguage));
            RaisePropertyChanged(nameof(NetworkAddress));
            RaisePropertyChanged(nameof(NetworkLibrary));
            RaisePropertyChanged(nameof(PacketSize));
            RaisePropertyChanged(nameof(ApplicationName));
            RaisePropertyChanged(nameof(WorkstationId));
        }

        public void NotifyUpdateServer()
        {
            // Only NetworkAddress is raised here; the owning view model calls this when the
            // builder's data source changes.
            RaisePropertyChanged(nameof(NetworkAddress));
        }
    }
}
