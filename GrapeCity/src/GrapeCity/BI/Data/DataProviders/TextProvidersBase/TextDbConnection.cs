/*
 * Abstract DbConnection base for text-backed providers. Opening and closing only switch an
 * in-memory state flag, with no resource acquired, and Close also disposes the instance.
 * Transactions, database changes and server metadata are not supported.
 */
using System;
using System.Data;
using System.Data.Common;

namespace GrapeCity.BI.Data.DataProviders.TextProvidersBase
{
    public abstract class TextDbConnection : DbConnection
	{
		private ConnectionState		connectionState = ConnectionState.Closed;
		private string				connectionString;

		public override string ConnectionString
		{
			get{ return connectionString;  }
			// Null is stored as an empty string, but before any assignment the getter returns null
			// because the field starts unset.
			set{ connectionString = value ?? String.Empty; }
		}

		public override void Open()
		{
			connectionState = ConnectionState.Open;
		}

		public override void Close()
		{
			connectionState = ConnectionState.Closed;
            this.Dispose();
		}

		public override ConnectionState State => connectionState;
	    public override int ConnectionTimeout => throw new NotImplementedException();
	    public override string Database => throw new NotImplementedException();
	    public override string DataSource => throw new NotImplementedException();
	    public override string ServerVersion => throw new NotImplementedException();

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			throw new NotSupportedException();
		}

		public override void ChangeDatabase(string databaseName)
		{
			throw new NotSupportedException();
		}

		public override DataTable GetSchema()
		{
			// Both schema overloads funnel into the two-argument GetSchema with an empty
			// restrictions array, and this class does not override that overload.
			return GetSchema("MetaDataCollections");
		}
		
		public override DataTable GetSchema(string collectionName)
		{
			return GetSchema( collectionName, Array.Empty<string>() );
		}
	}
}
