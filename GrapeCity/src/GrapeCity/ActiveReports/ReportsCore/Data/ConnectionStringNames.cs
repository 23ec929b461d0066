namespace GrapeCity.ActiveReports.ReportsCore.Data
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Configuration;
	using System.Reflection;
	using System.ComponentModel;

	/// <summary>
	/// Contains connection strings and provider name stored in web.config or app.config
	/// added by AR DataSource designers
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class ConnectionStringNames
	{
		private static readonly object _mutex = new object();
		/// <summary>
		/// Designer-registered strings live for the whole process until Clear is called.
		/// </summary>
		private static readonly ConnectionStringSettingsCollection _projectConnectionStrings = new ConnectionStringSettingsCollection();
		private static ConnectionStringSettingsCollection _webConnectionStrings;
		/// <summary>
		/// Clears connection string repository
		/// </summary>
		internal static void Clear()
		{
			lock(_mutex)
			{
				_projectConnectionStrings.Clear();
			}
		}

		/// <summary>
		/// Registers a connection string in the repository
		/// </summary>
		internal static void AddConnectionString(ConnectionStringSettings connSet)
		{
			lock(_mutex)
			{
				// Duplicate names are ignored, so the first registration wins.
				if (_projectConnectionStrings[connSet.Name] == null)
				{
					_projectConnectionStrings.Add(connSet);
				}
			}
		}

		/// <summary>
		/// Returns a connection string by its name
		/// </summary>
		public static string GetConnectionString(string name)
		{
			// Lookup order: application config, then designer-registered strings, then web config,
			// each consulted only when the earlier source gives null or empty.
			string connStr = ConfigurationManager.ConnectionStrings[name]?.ConnectionString;
			if (string.IsNullOrEmpty(connStr))
			{
				connStr = _projectConnectionStrings[name]?.ConnectionString;
			}

			// Double-checked lazy load; the web collection is read once per process and never
			// refreshed.
			if (_webConnectionStrings == null)
			{
				lock(_mutex)
				{
					if (_webConnectionStrings == null)
					{
						_webConnectionStrings = GetWebConnectionStrings();
					}
				}
			}
			if (string.IsNullOrEmpty(connStr))
			{
				connStr = _webConnectionStrings[name]?.ConnectionString;
			}
			return connStr;
		}

		/// <summary>
		/// Returns a provider name by its name
		/// </summary>
		public static string GetProviderName(string name)
		{
			string providerName = ConfigurationManager.ConnectionStrings[name]?.ProviderName;
			if (string.IsNullOrEmpty(providerName))
			{
				providerName = _projectConnectionStrings[name]?.ProviderName;
			}

			if (_webConnectionStrings == null)
			{
				lock(_mutex)
				{
					if (_webConnectionStrings == null)
					{
						_webConnectionStrings = GetWebConnectionStrings();
					}
				}
			}
			if (string.IsNullOrEmpty(providerName))
			{
				providerName = _webConnectionStrings[name]?.ProviderName;

			}
			return providerName;
		}

		/// <summary>
		/// Returns all connection strings and provider names defined in web.config or app.config.
		///   If there are multiple configurations which have the same name,
		///   - the first priority is project configuration which is set in designer
		///   - and the second priority is configuration which is set in VS project app.config or web.config
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static IEnumerable<string> AllNames
		{
			get
			{
				// LocalSqlServer is excluded, and a name already in the list hides later entries
				// with the same name.
				var list = ConfigurationManager.ConnectionStrings.Cast<ConnectionStringSettings>().
					Where(x => x.Name != "LocalSqlServer").ToList();
				foreach (ConnectionStringSettings pcs in _projectConnectionStrings)
				{
					if (!list.Any(a => a.Name == pcs.Name))
					{
						list.Add(pcs);
					}
				}
				if (_webConnectionStrings == null)
				{
					lock(_mutex)
					{
						if (_webConnectionStrings == null)
						{
							_webConnectionStrings = GetWebConnectionStrings();
						}
					}
				}
				foreach (ConnectionStringSettings wcs in _webConnectionStrings)
				{
					if (!list.Any(a => a.Name == wcs.Name))
					{
						list.Add(wcs);
					}
				}
				// Names are projected lazily from the list built during this call.
				return list.Select(a => a.Name);
			}
		}

		/// <summary>
		/// We must use reflection to load it, otherwise ar.designer.v8.exe won't start up without System.Configuration assembly
		/// </summary>
		private static ConnectionStringSettingsCollection GetWebConnectionStrings()
		{
			Assembly assembly = null;
			try
			{
				foreach (Assembly tmp in AppDomain.CurrentDomain.GetAssemblies())
				{
					// Only an already loaded System.Web of this exact identity is used, compared
					// without spaces and case-insensitively; the assembly is never loaded here.
					if (tmp != null && tmp.FullName != null && "System.Web,Version=4.0.0.0,Culture=neutral,PublicKeyToken=b03f5f7f11d50a3a".Equals(tmp.FullName.Replace(" ", string.Empty), StringComparison.InvariantCultureIgnoreCase))
					{
						assembly = tmp;
						break;
					}
				}

				if (assembly == null)
				{
					return new ConnectionStringSettingsCollection();
				}

				Type type = assembly.GetType("System.Web.Configuration.WebConfigurationManager");
				if (type == null)
				{
					return new ConnectionStringSettingsCollection();
				}

				var webConnectionStrings = type.GetProperty("ConnectionStrings").GetValue(null, null) as ConnectionStringSettingsCollection;
				if (webConnectionStrings == null)
				{
					return new ConnectionStringSettingsCollection();
				}
				return webConnectionStrings;
			}
			catch(Exception)
			{
				// System.Web is not referenced
			}
			// Any failure yields an empty collection, which is then cached for the rest of the
			// process.
			return new ConnectionStringSettingsCollection();
		}
	}
}
