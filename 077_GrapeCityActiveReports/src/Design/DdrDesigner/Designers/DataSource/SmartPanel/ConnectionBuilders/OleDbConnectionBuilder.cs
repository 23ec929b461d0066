/*
 * Edits OLE DB connection strings with OleDbConnectionStringBuilder, adding Provider, Location,
 * Data Source and Initial Catalog properties and password handling that depends on the provider.
 * The password key is the Jet database password key when a loaded string contains it or the
 * provider is set to the Jet or ACE provider, and "Password" otherwise. Changes to the extra keys
 * raise their own notifications; other keys fall through to the credential mappings.
 */
using System.Data.OleDb;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
    internal sealed class OleDbConnectionBuilder : BaseCredentialsConnectionBuilder
    {
        private string _currentPasswordKey = "Password";

        public OleDbConnectionBuilder()
            : base(new OleDbConnectionStringBuilder()){}

        protected override string PasswordKey => _currentPasswordKey;

        protected override void OnConnectionStringSet(IConnectionStringBuilder newBuilder)
        {
            _currentPasswordKey = newBuilder.ContainsKey("Jet OLEDB:Database Password")
                ? "Jet OLEDB:Database Password" 
                : "Password";
        }

        /// <summary>
        /// Key names are matched exactly, so a key with different casing raises no specific
        /// notification.
        /// </summary>
        protected override void OnConnectionPropertyChanged(string key)
        {
            switch (key)
            {
                case "Location":
                    RaisePropertyChanged(nameof(Location));
                    return;
            }
            switch (key)
            {
                case "Data Source":
                    RaisePropertyChanged(nameof(DataSource));
                    return;
            }
            switch (key)
            {
                case "Initial Catalog":
                    RaisePropertyChanged(nameof(InitialCatalog));
                    return;
            }
            switch (key)
            {
                case "Provider":
                    RaisePropertyChanged(nameof(Provider));
                    return;
            }
            base.OnConnectionPropertyChanged(key);
        }

        protected override string GetKeyDefaultValue(string key)
        {
            string defaultValue;
            // Lower-cased, so the default lookup ignores case: writing "9500" to "Jet OLEDB:Max
            // Locks Per File" removes that key instead of storing it.
            switch (key.ToLower())
            {
                case "integrated security":
                    defaultValue = "False";
                    break;
                case "jet oledb:max locks per file":
                    defaultValue = "9500";
                    break;
                default:
                    defaultValue = base.GetKeyDefaultValue(key);
                    break;
            }

            return defaultValue;
        }
        
        public string Provider
        {
            get => this["Provider"];
            set
            {
                // When the provider value is unchanged, nothing else changes.
                if(!UpdateKey(value, "Provider"))
                    return;
                var isJetOrAce = IsJetProvider || IsAceProvider;
                // Removes the password stored under the key that no longer applies to the provider
                // family; the value is not copied to the new key.
                Remove(isJetOrAce ? "Password" : "Jet OLEDB:Database Password");
                _currentPasswordKey = isJetOrAce ? "Jet OLEDB:Database Password" : "Password";
            }
        }

        /// <summary>
        /// Only the Jet 4.0 provider disallows it; ACE and all others allow it.
        /// </summary>
        public bool AllowIntegratedSecurity => !IsJetProvider;

        public string Location
        {
            get => this["Location"];
            set => UpdateKey(value, "Location");
        }

        public string DataSource
        {
            get => this["Data Source"];
            set => UpdateKey(value, "Data Source");
        }

        public string InitialCatalog
        {
            get => this["Initial Catalog"];
            set => UpdateKey(value, "Initial Catalog");
        }

        /// <summary>
        /// Exact, case-sensitive comparison with the provider name.
        /// </summary>
        public bool IsJetProvider => Provider == "Microsoft.Jet.OLEDB.4.0";
        public bool IsAceProvider => Provider == "Microsoft.ACE.OLEDB.12.0";
    }
}
