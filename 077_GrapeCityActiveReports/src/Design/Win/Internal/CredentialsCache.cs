/*
 * Keeps entered credentials in memory, keyed by connection details, and takes one lock for every
 * read and write. A page-report DataSource is keyed by its name, a slash and its lowercased
 * connect string. A plain connection string or a DbDataSource is keyed by the lowercased
 * connection string alone, so those two forms share entries. Case is ignored only in the
 * connection-string part of a key.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class CredentialsCache : CredentialsCache2
	{
		/// <summary>
		/// Setting credentials again under an existing key replaces the stored entry.
		/// </summary>
		private readonly Dictionary<string, Credentials2> _credentials = new Dictionary<string, Credentials2>();

		private readonly object SyncRoot = new object();

		public Credentials2? GetCredentials(DataSource dataSource)
		{
			// Null or unknown input returns null, while the Set and Clear methods throw on null.
			if (dataSource == null)
			{
				return null;
			}
			lock (SyncRoot)
			{
				if (_credentials.TryGetValue(GetKey(dataSource), out var value))
				{
					return value;
				}
			}
			return null;
		}

		private string GetKey(DataSource dataSource)
		{
			// The name part keeps its case, so two sources differing only in name case get
			// separate entries.
			return dataSource.Name + "/" + dataSource.ConnectionProperties.ConnectString.ToString().ToLower();
		}

		private string GetKey(DbDataSource dataSource)
		{
			return dataSource.ConnectionString.ToString().ToLower();
		}

		public virtual void SetCredentials(DataSource dataSource, Credentials2 credentials)
		{
			if (dataSource == null)
			{
				throw new ArgumentNullException("dataSource");
			}
			lock (SyncRoot)
			{
				_credentials[GetKey(dataSource)] = credentials;
			}
		}

		public void ClearCredentials(DataSource dataSource)
		{
			if (dataSource == null)
			{
				throw new ArgumentNullException("dataSource");
			}
			lock (SyncRoot)
			{
				_credentials.Remove(GetKey(dataSource));
			}
		}

		public void Clear()
		{
			lock (SyncRoot)
			{
				_credentials.Clear();
			}
		}

		public Credentials2? GetCredentials(string connectionString)
		{
			if (connectionString == null)
			{
				return null;
			}
			lock (SyncRoot)
			{
				if (_credentials.TryGetValue(connectionString.ToLower(), out var value))
				{
					return value;
				}
			}
			return null;
		}

		public virtual void SetCredentials(string connectionString, Credentials2 credentials)
		{
			if (connectionString == null)
			{
				throw new ArgumentNullException("connectionString");
			}
			lock (SyncRoot)
			{
				_credentials[connectionString.ToLower()] = credentials;
			}
		}

		public void ClearCredentials(DbDataSource dataSource)
		{
			if (dataSource == null)
			{
				throw new ArgumentNullException("dataSource");
			}
			lock (SyncRoot)
			{
				_credentials.Remove(GetKey(dataSource));
			}
		}
	}
}
