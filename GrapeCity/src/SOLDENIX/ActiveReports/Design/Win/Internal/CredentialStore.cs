/*
 * Caches user credentials per data source in memory, keyed by the data source name plus its
 * lowercased connection string. Every read, write, removal and full clear takes the same lock, so
 * callers on different threads see a consistent dictionary. A null data source returns null on
 * lookup but throws on set or clear.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class CredentialStore : CredentialsCacheService
	{
		/// <summary>
		/// Key to credentials map; entries persist until ClearCredentials removes one or Clear
		/// empties it.
		/// </summary>
		private readonly Dictionary<string, Credentials> _credentials = new Dictionary<string, Credentials>();
		private readonly object SyncRoot = new object();
		private System.ComponentModel.Design.IDesignerHost? _designerHost;

		/// <summary>
		/// Returns null both for a null data source and for a data source with no stored entry.
		/// </summary>
		public Credentials? GetCredentials(DataSource? dataSource)
		{
			if (dataSource == null)
			{
				return null;
			}
			lock (SyncRoot)
			{
				string key = GetKey(dataSource);
				Credentials credentials;
				if (_credentials.TryGetValue(key, out credentials))
				{
					return credentials;
				}
			}
			return null;
		}

		/// <summary>
		/// Only the connection string is lowercased, so "Sales" with "Server=A" gives
		/// "Sales/server=a", matching "Server=a" but not a data source named "sales".
		/// </summary>
		private string GetKey(DataSource? dataSource)
		{
			return dataSource!.Name + "/" + dataSource.ConnectionProperties.ConnectString.ToString().ToLower();
		}

		public void SetCredentials(DataSource? dataSource, Credentials credentials)
		{
			if (dataSource == null)
			{
				throw new ArgumentNullException(nameof(dataSource));
			}
			lock (SyncRoot)
			{
				string key = GetKey(dataSource);
				// The indexer overwrites any entry already under the same key rather than throwing
				// on duplicates.
				_credentials[key] = credentials;
			}
		}

		public void ClearCredentials(DataSource? dataSource)
		{
			if (dataSource == null)
			{
				throw new ArgumentNullException(nameof(dataSource));
			}
			lock (SyncRoot)
			{
				string key = GetKey(dataSource);
				// Removing a key that is absent has no effect.
				_credentials.Remove(key);
			}
		}

		public void Clear()
		{
			lock (SyncRoot)
			{
				_credentials.Clear();
			}
		}
	}
}
