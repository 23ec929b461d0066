using System.Data;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// Interface to be used by all the query classes to create connection used 
    /// to run query.
    /// </summary>
    internal interface IDbConnectionFactory
    {
        /// <summary>
        /// Query object needs to provide implementation for this method,
        /// which should create a new connection based on the current values
        /// for connection parameters.
        /// </summary>
        /// <returns>a new conn</returns>
        IDbConnection CreateConnection();

        /// <summary>
        /// Creates a command for this query object.
        /// </summary>
        /// <param name="strCommand">useful, when multiple statements, extract one statement on which
        /// command to be created</param>
        /// <param name="conn">connection object currently being used for running the query</param>
        /// <returns>command</returns>
        IDbCommand CreateCommand(string strCommand, IDbConnection conn);

        /// <summary>
        /// connection string to be used to create a connection.
        /// </summary>
        string ConnectionString
        {
            // Changing this affects only connections made later by CreateConnection. Open ones
            // keep their old string.
            get;
            set;
        }

        /// <summary>
        /// default sql statement, which will be used to while using this query object
        /// </summary>
        string CommandText
        {
            // Default statement text. CreateCommand takes its own strCommand, so one of several
            // statements can be picked out.
            get;
            set;
        }

        /// <summary>
        /// timeout used to create command.
        /// </summary>
        int CommandTimeout
        {
            // Unit follows IDbCommand.CommandTimeout, which is seconds. It is applied when
            // commands are created.
            get;
            set;
        }

    }
}
