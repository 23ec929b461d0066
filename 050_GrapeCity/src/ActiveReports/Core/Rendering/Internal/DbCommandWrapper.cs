using System.Data;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Data;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Forwards every IDbCommand member to the wrapped command unchanged; the only added behaviour
	/// is the CanBeCached decision.
	/// </summary>
	internal class DbCommandWrapper : IDbCommand, ICacheableCommand
	{
		private readonly IDbCommand _command;
		private readonly IDbCommandAdapterWithCache _cachingAdapter;
		/// <summary>
		/// Matched against the runtime type's short Name, not its full name, so any class with one
		/// of these names in any namespace counts as cacheable.
		/// </summary>
		private static readonly string[] CacheableCommandTypes = { "SqlCommand", "OdbcCommand", "OleDbCommand" };

		/// <summary>
		/// Either argument may be null as far as this constructor goes; a null adapter switches
		/// CanBeCached to the type-name list.
		/// </summary>
		public DbCommandWrapper(IDbCommand dbCommand, IDbCommandAdapterWithCache adapter)
		{
			_command = dbCommand;
			_cachingAdapter = adapter;
		}
		#region IDbCommand members

		/// <summary>
		/// Gets or sets the text command to run against the data source.
		/// </summary>
		public string CommandText
		{
			get => _command.CommandText;
			set => _command.CommandText = value;
		}

		/// <summary>
		/// Gets or sets the wait time before terminating the attempt to 
		/// execute a command and generating an error.
		/// </summary>
		public int CommandTimeout
		{
			get => _command.CommandTimeout;
			set => _command.CommandTimeout = value;
		}

		/// <summary>
		/// Indicates or specifies how the <see cref="CommandText"/> property is interpreted.
		/// </summary>
		public CommandType CommandType
		{
			get => _command.CommandType;
			set => _command.CommandType = value;
		}

		/// <summary>
		/// Gets or sets the <see cref="IDbConnection"/> used by this instance of the <see cref="IDbCommand"/>.
		/// </summary>
		public IDbConnection Connection
		{
			get => _command.Connection;
			set => _command.Connection = value;
		}

		/// <summary>
		/// Gets the <see cref="IDataParameterCollection"/>.
		/// </summary>
		public IDataParameterCollection Parameters => _command.Parameters;

		/// <summary>
		/// Gets or sets the <see cref="IDbTransaction"/> within which the Command object of a .NET Framework data provider executes.
		/// </summary>
		public IDbTransaction Transaction
		{
			get => _command.Transaction;
			set => _command.Transaction = value;
		}

		/// <summary>
		/// Gets or sets how command results are applied to the <see cref="DataRow"/> 
		/// when used by the Update method of the <see cref="IDbDataAdapter"/>
		/// </summary>
		public UpdateRowSource UpdatedRowSource
		{
			get => _command.UpdatedRowSource;
			set => _command.UpdatedRowSource = value;
		}

		/// <summary>
		/// Attempts to cancels the execution of an <see cref="IDbCommand"/>.
		/// </summary>
		public void Cancel()
		{
			_command.Cancel();
		}

		/// <summary>
		/// Creates a new instance of an <see cref="IDbDataParameter"/> object.
		/// </summary>
		/// <returns>An <seealso cref="IDbDataParameter"/> object.</returns>
		public IDbDataParameter CreateParameter()
		{
			return _command.CreateParameter();
		}

		/// <summary>
		/// Executes an SQL statement against the Connection object of a .NET Framework 
		///   data provider, and returns the number of rows affected.
		/// </summary>
		/// <returns>The number of rows affected.</returns>
		public int ExecuteNonQuery()
		{
			return _command.ExecuteNonQuery();
		}

		/// <summary>
		/// Sends the <see cref="CommandText"/> to the <see cref="Connection"/> and builds
		///   an <see cref="IDataReader"/>.
		/// </summary>
		/// <returns>An <see cref="IDataReader"/> object.</returns>
		public IDataReader ExecuteReader()
		{
			return _command.ExecuteReader();
		}

		/// <summary>
		/// Sends the <see cref="CommandText"/> to the <see cref="Connection"/> and builds
		///   an <see cref="IDataReader"/> using one of the <see cref="CommandBehavior"/> values.
		/// </summary>
		/// <param name="behavior">One of the <see cref="CommandBehavior"/> values.</param>
		/// <returns>An <see cref="IDataReader"/> object.</returns>
		public IDataReader ExecuteReader(CommandBehavior behavior)
		{
			return _command.ExecuteReader(behavior);
		}

		/// <summary>
		/// Executes the query, and returns the first column of the first row in the
		///   result set returned by the query. Extra columns or rows are ignored.
		/// </summary>
		/// <returns>The first column of the first row in the result set.</returns>
		public object ExecuteScalar()
		{
			return _command.ExecuteScalar();
		}

		/// <summary>
		/// Creates a prepared (or compiled) version of the command on the data source.
		/// </summary>
		public void Prepare()
		{
			_command.Prepare();
		}

		#endregion IDbCommand members

		/// <summary>
		/// Releases the resources used by the command.
		/// </summary>
		public void Dispose()
		{
			// Disposing the wrapper disposes the wrapped command, so the caller must not use that
			// command afterwards.
			_command.Dispose();
		}


		#region ICacheableCommand members

		/// <summary>
		/// When an adapter is given its answer is final, even for command types outside the list;
		/// otherwise only the listed type names are cacheable and everything else returns false.
		/// </summary>
		public bool CanBeCached
		{
			get
			{
				if (_cachingAdapter != null)
					return _cachingAdapter.CanBeCached(_command);
				else
				{
					// Throws if the wrapped command is null, since GetType is called on it
					// directly.
					var t = _command.GetType();
					if (!CacheableCommandTypes.Contains(t.Name))
						return false;
				}
				return true;
			}
		}
		#endregion // ICacheableCommand members
	}
}
