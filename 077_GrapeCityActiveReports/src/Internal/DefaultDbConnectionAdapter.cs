/*
 * Fallback connection adapter: it refuses credentials and connection-string rewriting, attaches a
 * data-source locator to connections that accept one, and reports whether a command may be cached.
 * Members are virtual where subclasses such as the XML adapter need to opt in.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Data;
using System.Data.Common;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.BI.Data.DataProviders;

namespace GrapeCity.ActiveReports.Internal
{
	internal class DefaultDbConnectionAdapter : Core.Rendering.Data.IDbConnectionAdapter, Core.Rendering.Data.IDbConnectionAdapterWithDataSource, Core.Rendering.Data.IDbCommandAdapterWithCache
	{
		public static readonly DefaultDbConnectionAdapter Instance = new DefaultDbConnectionAdapter();

		[SuppressMessage("Performance", "CA1822:Mark members as static", Justification = "The instance is required as this provided must be inheritable.")]
		public void SetCredentials(DbConnection connection, LoginPasswordCredentials credentials)
		{
			// Callers are meant to check IsCredentialsSupported, which is false here, before
			// calling this.
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public virtual void SetConnectionString(DbConnection connection, string connectionString, Core.Rendering.Data.DbConnectionAdapterContext context)
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public bool IsCredentialsSupported => false;

		/// <inheritdoc />
		public virtual bool IsSetConnectionStringSupported => false;

		/// <inheritdoc />
		public bool SetDataSourceLocator(IDbConnection connection, Action<Core.Rendering.Data.LocateDataSourceArgs> locateDataSource)
		{
			// Copies the provider's locator arguments into the report-side type, runs the caller's
			// callback, and copies data back only if the callback set some, so an unanswered
			// request leaves the provider arguments unchanged.
			void func(LocateDataSourceArgs args)
			{
				var locateDataSourceArgs = new Core.Rendering.Data.LocateDataSourceArgs(args.Name, args.Parameters);

				locateDataSource(locateDataSourceArgs);

				if (locateDataSourceArgs.HasTheDataBeenSet)
					args.SetData(locateDataSourceArgs.Data);
			};

			// Nothing is attached and false is returned when the connection cannot take a locator
			// or no callback was given.
			if (!(connection is IDataSourceLocatorEnabled) || locateDataSource == null)
				return false;

			((IDataSourceLocatorEnabled)connection).LocateDataSource = func;

			return true;
		}

		/// <inheritdoc />
		public bool CanBeCached(IDbCommand command)
		{
			// Only commands of the extended command type can report themselves as cacheable; every
			// other command gives false.
			return command is IExDbCommand && ((IExDbCommand) command).CanBeCached;
		}
	}
}
