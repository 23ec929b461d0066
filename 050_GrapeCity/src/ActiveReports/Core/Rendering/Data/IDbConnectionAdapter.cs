using System.Data.Common;
using GrapeCity.ActiveReports.Rendering.DataProcessing;

namespace GrapeCity.ActiveReports.Core.Rendering.Data
{
    /// <summary>
    /// Provides the ability to adapt specific connection functionality for a data connection.
    /// </summary>
    public interface IDbConnectionAdapter
    {
        /// <summary>
        /// Returns a value indicating whether the connection supports credentials.
        /// </summary>
        bool IsCredentialsSupported { get; }

        /// <summary>
        /// Sets login credentials.
        /// </summary>
        /// <param name="connection">A connection to set credentials.</param>
        /// <param name="credentials">Login credentials.</param>
        void SetCredentials(DbConnection connection, LoginPasswordCredentials credentials);

        /// <summary>
        /// Returns a value indicating whether the connection supports setting a connection string.
        /// </summary>
        bool IsSetConnectionStringSupported { get; }

        /// <summary>
        /// Sets a connection string.
        /// <remarks>
        /// Any setting should combine in a provider specific way 
        /// with any connection string values set by the designer in the report file
        /// and any credentials set by <see cref="SetCredentials"/>.
        /// </remarks>
        /// </summary>
        /// <param name="connection">A connection to set a connection string.</param>
        /// <param name="connectionString">Connection string to set.</param>
        /// <param name="context">The context with additional information about a connection and the report.</param>
        void SetConnectionString(DbConnection connection, string connectionString, DbConnectionAdapterContext context);
    }
}
