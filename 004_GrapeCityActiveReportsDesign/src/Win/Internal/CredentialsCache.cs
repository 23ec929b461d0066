using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Default implementation of <see cref="CredentialsCacheService"/>.
	/// </summary>
	internal class CredentialsCache : CredentialsCacheService
	{
		/// <summary>
		/// Credentials keyed by data source and by connection string share one dictionary, guarded
		/// by SyncRoot.
		/// </summary>
		private readonly Dictionary<string, DataSourceCredentials> _credentials = new Dictionary<string, DataSourceCredentials>();
		private readonly object SyncRoot = new object();
		/// <summary>
		/// Gets credentials for the supplied data source.
		/// </summary>
		/// <param name="dataSource">The data source to get credentials for.</param>
		/// <returns>Database credentials previously supplied for the data source or <c>null</c>.</returns>
		public DataSourceCredentials? GetCredentials(DataSource dataSource)
		{
			if (dataSource == null)
				return null;
			lock (SyncRoot)
			{
				var key = GetKey(dataSource);
				if (_credentials.TryGetValue(key, out var result))
					return result;
			}

			return null;
		}

		private string GetKey(DataSource dataSource)
		{
			// Key is the name plus the lower-cased connect string. Example: "Sales" with
			// "Server=A" becomes "Sales/server=a", so case changes in the connect string still
			// match.
			return dataSource.Name + "/" + dataSource.ConnectionProperties.ConnectString.ToString().ToLower();
		}

		private string GetKey(DbDataSource dataSource)
		{
			// Matches the key that the connection string overloads use, so clearing by
			// DbDataSource removes what SetCredentials stored for the same string.
			return dataSource.ConnectionString.ToString().ToLower();
		}

		/// <summary>
		/// Stores the credentials for the supplied data source.
		/// </summary>
		/// <param name="dataSource">The data source for which to store the credentials.</param>
		/// <param name="credentials">The credentials to store.</param>
		public virtual void SetCredentials(DataSource dataSource, DataSourceCredentials credentials)
		{
			// Reads return null for null input, while writes and clears throw.
			if (dataSource == null)
				throw new ArgumentNullException(nameof(dataSource));
			lock (SyncRoot)
			{
				var key = GetKey(dataSource);
				_credentials[key] = credentials;
			}
		}

		/// <summary>
		/// Clears the credentials stored for the supplied data source.
		/// </summary>
		/// <param name="dataSource">The data source for which to clear the credentials.</param>
		public void ClearCredentials(DataSource dataSource)
		{
			if (dataSource == null)
				throw new ArgumentNullException(nameof(dataSource));
			lock (SyncRoot)
			{
				var key = GetKey(dataSource);
				_credentials.Remove(key);
			}
		}

		/// <summary>
		/// Removes any cached data.
		/// </summary>
		public void Clear()
		{
			lock (SyncRoot)
			{
				_credentials.Clear();
			}
		}

		/// <summary>
		/// Gets credentials for the supplied connection string.
		/// </summary>
		/// <param name="connectionString">The connection string for which to get the credentials.</param>
		/// <returns>Database credentials previously supplied for the connection string or <c>null</c>.</returns>
		public DataSourceCredentials? GetCredentials(string connectionString)
		{
			if (connectionString == null)
				return null;
			lock (SyncRoot)
			{
				// Lower-cased so lookups ignore case, the same way the stored keys were.
				var key = connectionString.ToLower();
				if (_credentials.TryGetValue(key, out var result))
					return result;
			}

			return null;
		}

		/// <summary>
		/// Stores the credentials for the supplied connection string.
		/// </summary>
		/// <param name="connectionString">The connection string for which to store the credentials.</param>
		/// <param name="credentials">The credentials to store.</param>
		public virtual void SetCredentials(string connectionString, DataSourceCredentials credentials)
		{
			if (connectionString == null)
				throw new ArgumentNullException(nameof(connectionString));
			lock (SyncRoot)
			{
				var key = connectionString.ToLower();
				_credentials[key] = credentials;
			}
		}

		/// <summary>
		/// Clears the credentials cached for the supplied connection string.
		/// </summary>
		/// <param name="dataSource">The connection srting for which to clear the credentials.</param>
		public void ClearCredentials(DbDataSource dataSource)
		{
			if (dataSource == null)
				throw new ArgumentNullException(nameof(dataSource));
			lock (SyncRoot)
			{
				var key = GetKey(dataSource);
				_credentials.Remove(key);
			}
		}
	}
}
