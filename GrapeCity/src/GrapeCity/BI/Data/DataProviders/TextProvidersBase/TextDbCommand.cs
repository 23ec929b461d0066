/*
 * Abstract DbCommand base for providers whose data comes from text rather than a server. It stores
 * the command text, command type, connection and row-source settings, and answers parameter,
 * transaction, scalar and non-query requests by throwing. Subclasses supply ExecuteDbDataReader,
 * which is where the text becomes rows.
 */
using System;
using System.Data;
using System.Data.Common;

namespace GrapeCity.BI.Data.DataProviders.TextProvidersBase
{
    public abstract class TextDbCommand : DbCommand
	{
		private string				commandText	= String.Empty;
		private CommandType			commandType;
		private DbConnection		dbConnection;
		private UpdateRowSource		updateRowSource;
		private bool				designVisible;

		public TextDbCommand()
		{
			CommandType			= CommandType.Text;
		}
		
		public override object ExecuteScalar()
		{
			throw new NotImplementedException();
		}
		
		public override void Prepare()
		{
			throw new NotImplementedException();
		}

		public override string CommandText
		{
			get{ return commandText;  }
			// Null is stored as an empty string, so the getter never returns null.
			set{ commandText = value ?? String.Empty; }
		}

		public override int CommandTimeout
		{
			// Timeouts do not apply here: the getter always reports 0 and assigned values are
			// discarded.
			get{ return 0;}
			set{}
		}

		public override CommandType CommandType
		{
			get{ return commandType;  }
			set{ commandType = value; }
		}

		protected override DbConnection DbConnection
		{
			get{ return dbConnection;  }
			set{ dbConnection = value; }
		}

		protected override DbParameterCollection DbParameterCollection
		{
			get{ throw new NotSupportedException();  }
		}

		protected override DbTransaction DbTransaction
		{
			get{ throw new NotSupportedException();  }
			set{ throw new NotSupportedException();  }
		}

		public override UpdateRowSource UpdatedRowSource
		{
			get{ return updateRowSource;  }
			set{ updateRowSource = value; }
		}

		protected override DbParameter CreateDbParameter()
		{
			throw new NotSupportedException();
		}

		public override int ExecuteNonQuery()
		{
			throw new NotSupportedException();
		}

		public override void Cancel()
		{
		}

		public override bool DesignTimeVisible
		{
			get{ return designVisible;   }
			set{ designVisible = value;	 }
		}

		/// <summary>
		/// Shared delegate that yields null, available to derived commands.
		/// </summary>
		protected Func<object> nullData = () => null;
	}
}
