/*
 * Edits SQL Server-style connection strings on top of a credentials-aware base builder created
 * from the factory's "SQL" builder. When a connection string is set, OnConnectionStringSet drops
 * credentials under integrated security and drops a false Persist Security Info. Key changes are
 * forwarded as property-change notifications for DataSource, InitialCatalog and AttachDbFile.
 * GetKeyDefaultValue supplies the default value for a known key. The string properties read
 * individual keys through the base indexer and write them through UpdateKey.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
    internal sealed class SqlConnectionBuilder : BaseCredentialsConnectionBuilder
    {
        /// <summary>
        /// Creates new instance of SqlConnectionBuilder
        /// </summary>
        public SqlConnectionBuilder() : base(GrapeCity.ActiveReports.Design.Win.Internal.ConnectionStringBuilderFactory.Create("SQL"))
        {
        }

        /// <summary>
        /// Removes credentials under Integrated Security and a false Persist Security Info if necessary
        /// </summary>
        protected override void OnConnectionStringSet(BaseConnectionBuilder.IConnectionStringBuilder connectionStringBuilder)
        {
            // With Integrated Security set to True or SSPI, compared case-insensitively, the
            // explicit Password and User Id entries are removed. Any other value, such as False,
            // leaves them in place.
            if (connectionStringBuilder.ContainsKey("Integrated Security"))
            {
                if (string.Equals(connectionStringBuilder["Integrated Security"], "True", StringComparison.CurrentCultureIgnoreCase)
                    || string.Equals(connectionStringBuilder["Integrated Security"], "SSPI", StringComparison.CurrentCultureIgnoreCase))
                {
                    connectionStringBuilder.Remove("Password");
                    connectionStringBuilder.Remove("User Id");
                }
            }

            // A Persist Security Info of False is removed from the string. False is also what
            // GetKeyDefaultValue returns for this key.
            if (connectionStringBuilder.ContainsKey("Persist Security Info") && string.Equals(
                    connectionStringBuilder["Persist Security Info"], "False",
                    StringComparison.CurrentCultureIgnoreCase))
            {
                connectionStringBuilder.Remove("Persist Security Info");
            }
        }

        protected override void OnConnectionPropertyChanged(string key)
        {
            // Each switch checks one key with case-sensitive matching, and only these three keys
            // raise an extra notification. For example, a change to "Initial Catalog" raises
            // "InitialCatalog". Every key, matched or not, still reaches the base handler
            // afterwards.
            switch (key)
            {
                case "Data Source":
                    RaisePropertyChanged("DataSource");
                    break;
            }

            switch (key)
            {
                case "Initial Catalog":
                    RaisePropertyChanged("InitialCatalog");
                    break;
            }
            switch (key)
            {
                case "Initial File Name":
                    RaisePropertyChanged("AttachDbFile");
                    break;
            }

            base.OnConnectionPropertyChanged(key);
        }

        protected override string GetKeyDefaultValue(string key)
        {
            // Matching is exact and case-sensitive. For example, "Packet Size" gives "8000", while
            // "packet size" or any unlisted key falls through to an empty string.
            switch (key) 
            {
                case "Current Language":
                case "Data Source":
                case "Initial Catalog":
                case "Network Address":
                case "Network Library":
                case "Password":
                case "User ID":
                case "Workstation ID":
                    return string.Empty;
                case "Integrated Security":
                    return "False";
                case "Persist Security Info":
                    return "False";
                case "Trusted_Connection":
                    return "False";
                case "Application Name":
                    return ".NET SqlClient Data Provider";
                case "Packet Size":
                    return "8000";
            }
            return string.Empty;
        }
        public string DataSource
        {
            get
            {
                return this["Data Source"];
            }
            set
            {
                // UpdateKey takes the new value first and the key name second; every setter here
                // uses that order.
                UpdateKey(value, "Data Source");
            }
        }

        public string InitialCatalog
        {
            get
            {
                return this["Initial Catalog"];
            }
            set
            {
                UpdateKey(value, "Initial Catalog");
            }
        }

        /// <summary>
        /// Gets or sets the SqlServer file path.
        /// </summary>
        public string AttachDbFile
        {
            get
            {
                return this["Initial File Name"];
            }
            set
            {
                UpdateKey(value, "Initial File Name");
            }
        }

        /// <summary>
        /// Gets or sets the ID of Workstation.
        /// </summary>
        public string WorkstationId
        {
            get
            {
                return this["Workstation ID"];
            }
            set
            {
                UpdateKey(value, "Workstation ID");
            }
        }
    }
}
