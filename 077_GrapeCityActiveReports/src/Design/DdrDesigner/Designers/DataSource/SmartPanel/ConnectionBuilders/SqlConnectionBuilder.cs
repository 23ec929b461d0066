/*
 * Connection builder for SQL Server, built on SqlConnectionStringBuilder. It cleans up credential
 * keys after a connection string is set. It turns key changes into notifications for its named
 * properties and supplies each known key's default text. Its properties read and write keys
 * through the base indexer and UpdateKey.
 */
using System.Data.SqlClient;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
	internal sealed class SqlConnectionBuilder : BaseCredentialsConnectionBuilder
	{
		public SqlConnectionBuilder() : base(new SqlConnectionStringBuilder())
		{
		}

		protected override void OnConnectionStringSet(IConnectionStringBuilder builder)
		{
			// When Integrated Security is "True" or "SSPI" in any letter case, Password and User
			// Id are removed, so explicit credentials are not kept beside integrated
			// authentication.
			if (builder.ContainsKey("Integrated Security"))
			{
				if (string.Equals(builder["Integrated Security"], "True",
								  System.StringComparison.CurrentCultureIgnoreCase) ||
					string.Equals(builder["Integrated Security"], "SSPI",
								  System.StringComparison.CurrentCultureIgnoreCase))
				{
					builder.Remove("Password");
					builder.Remove("User Id");
				}
			}

			// An explicit "False" matches the default returned by GetKeyDefaultValue, so the key
			// is dropped as redundant.
			if (builder.ContainsKey("Persist Security Info") &&
				string.Equals(builder["Persist Security Info"], "False", System.StringComparison.CurrentCultureIgnoreCase))
			{
				builder.Remove("Persist Security Info");
			}
		}

		protected override void OnConnectionPropertyChanged(string propName)
		{
			// Maps a connection-string key to the matching property name, so bindings to
			// DataSource, InitialCatalog or AttachDbFile refresh. Other keys only reach the base
			// notification.
			switch (propName)
			{
				case "Data Source":
					RaisePropertyChanged("DataSource");
					break;
				case "Initial Catalog":
					RaisePropertyChanged("InitialCatalog");
					break;
				case "Initial File Name":
					RaisePropertyChanged("AttachDbFile");
					break;
			}
			base.OnConnectionPropertyChanged(propName);
		}

		protected override string GetKeyDefaultValue(string key)
		{
			// Keys without a specific default, including unknown ones, fall through to the empty
			// string.
			switch (key)
			{
				case "Data Source":
					return string.Empty;
				case "Initial Catalog":
					return string.Empty;
				case "Packet Size":
					return "8000";
				case "Network Address":
					return string.Empty;
				case "Network Library":
					return string.Empty;
				case "Application Name":
					return ".NET SqlClient Data Provider";
				case "Workstation ID":
					return string.Empty;
				case "Persist Security Info":
					return bool.FalseString;
				case "Integrated Security":
					return false.ToString();
				case "Trusted_Connection":
					return false.ToString();
				case "User ID":
					return string.Empty;
				case "Password":
					return string.Empty;
				case "Current Language":
					return string.Empty;
			}
			return string.Empty;
		}

		public string DataSource
		{
			get { return this["Data Source"]; }
			set { UpdateKey(value, "Data Source"); }
		}

		public string InitialCatalog
		{
			get { return this["Initial Catalog"]; }
			set { UpdateKey(value, "Initial Catalog"); }
		}

		public string AttachDbFile
		{
			get { return this["Initial File Name"]; }
			set { UpdateKey(value, "Initial File Name"); }
		}

		public string WorkstationId
		{
			get { return this["Workstation ID"]; }
			set { UpdateKey(value, "Workstation ID"); }
		}
	}
}
