/*
 * Configures the shared credential builder for SQL Server: "User Id" and "Password" credentials, a
 * SqlConnectionStringBuilder for parsing constant strings, seven advanced properties with
 * defaults, and a synonym map folding alternative key names onto those properties. The
 * save-password flag is turned on when the string carries a password, and credentials are stripped
 * when integrated security is requested.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
	internal sealed class SqlConnectionBuilder : BaseCredentialConnectionBuilder
	{
		private static readonly string[] _usernameKeys = new[]
		{
			"User Id"
		};

		private static readonly string[] _passwordKeys = new[]
		{
			"Password"
		};

		/// <summary>
		/// These defaults are what AdvancedConnectionPropertyValueChanged compares against, so
		/// setting a property back to its default removes the key.
		/// </summary>
		private static readonly AdvancedPropertyInfo[] _advancedProperties =
		{
			new AdvancedPropertyInfo("Trusted_Connection", false, CommonResources.SqlConnectionAdvancedPropertiesTrustedConnectionDescription, typeof(bool)),
			new AdvancedPropertyInfo("Current Language", "", CommonResources.SqlConnectionAdvancedPropertiesCurrentLanguageDescription, typeof(string)),
			new AdvancedPropertyInfo("Network Address", "", CommonResources.SqlConnectionAdvancedPropertiesNetworkAddressDescription, typeof(string)),
			new AdvancedPropertyInfo("Network Library", "", CommonResources.SqlConnectionAdvancedPropertiesNetworkLibraryDescription, typeof(string)),
			new AdvancedPropertyInfo("Packet Size", 8000, CommonResources.SqlConnectionAdvancedPropertiesPacketSizeDescription, typeof(int)),
			new AdvancedPropertyInfo("Application Name", ".Net SqlClient Data Provider", CommonResources.SqlConnectionAdvancedPropertiesApplicationNameDescription, typeof(string)),
			new AdvancedPropertyInfo("Workstation ID", "", CommonResources.SqlConnectionAdvancedPropertiesWorkstationIDDescription, typeof(string)),
		};

		/// <summary>
		/// Keys are synonyms found in connection strings and values are property names; matching
		/// ignores case and surrounding spaces, so "addr" maps to Network Address.
		/// </summary>
		private static readonly IDictionary<string, string> _advancedPropertiesMap = new Dictionary<string, string>()
		{
			{ "Data Source", "Network Address"},
			{ "Server", "Network Address"},
			{ "Address", "Network Address"},
			{ "Addr", "Network Address"},
			{ "Integrated Security", "Trusted_Connection"},
			{ "WSID", "Workstation ID"},
			{ "App", "Application Name"},
			{ "Network", "Network Library"},
			{ "Net", "Network Library"},
		};

		public SqlConnectionBuilder(ExpressionInfo expressionInfo, IExpressionEvaluatorService eval):
			base(expressionInfo, eval, _usernameKeys, _passwordKeys, new SqlConnectionStringBuilder())
		{
			// Runs after the base constructor has parsed the string, so ContainsPassword sees the
			// loaded builder.
			SavePassword = ContainsPassword;
		}

		/// <summary>
		/// Only ever turns the flag on; a string without a password leaves the earlier choice.
		/// </summary>
		protected override void DetectSavePassword()
		{
			if (ContainsPassword)
				SavePassword = true;
			base.DetectSavePassword();
		}

		/// <summary>
		/// Integrated Security of True or SSPI, in any letter case, turns SavePassword off, which
		/// raises ConnectionPropertyChanged, and removes both credential keys before the base
		/// build. Persist Security Info is dropped only when it is False.
		/// </summary>
		public override ExpressionInfo BuildConnectionString()
		{
			if (ConnectionStringBuilder.ContainsKey("Integrated Security"))
			{
				if (ConnectionStringBuilder.GetValueByKey("Integrated Security").ToLower() == "True".ToLower()
					|| ConnectionStringBuilder.GetValueByKey("Integrated Security").ToLower() == "SSPI".ToLower())
				{
					// "Integrated Security=SSPI" must be with out password and user id
					SavePassword = false;
					ConnectionStringBuilder.RemoveKey(GetPasswordKey());
					ConnectionStringBuilder.RemoveKey(GetUsernameKey());
				}
			}
			if (ConnectionStringBuilder.ContainsKey("Persist Security Info") &&
				ConnectionStringBuilder.GetValueByKey("Persist Security Info").ToLower() == "False".ToLower())
			{
				ConnectionStringBuilder.RemoveKey("Persist Security Info");
			}

			return base.BuildConnectionString();
		}

		/// <summary>
		/// True only when the Password key is present with a non-blank value.
		/// </summary>
		private bool ContainsPassword
		{
			get
			{
				if (ConnectionStringBuilder != null)
				{
					if (ConnectionStringBuilder.ContainsKey(GetPasswordKey()))
					{
						return !string.IsNullOrWhiteSpace(ConnectionStringBuilder.GetValueByKey(GetPasswordKey()));
					}
				}
				return false;
			}
		}

		public override IDictionary<string, string> GetAdvancedPropertiesMap()
		{
			return _advancedPropertiesMap;
		}

		public override AdvancedPropertyInfo[] GetAdvancedProperties()
		{
			return _advancedProperties;
		}

		/// <summary>
		/// Matches the first entries of the key arrays above.
		/// </summary>
		public override string GetPasswordKey()
		{
			return "Password";
		}

		public override string GetUsernameKey()
		{
			return "User Id";
		}
	}
}
