using System.Data.Common;
using GrapeCity.ActiveReports.Core.DataProviders.Internal;


namespace GrapeCity.BI.Data.DataProviders.Json
{
    /// <summary>
    /// Represents a set of methods for creating instances of the json database provider implementation of 
    /// the data source classes.
    /// </summary>
    public class JsonDataProviderFactory : DbProviderFactory
    {
        /// <summary>
        /// Gets an instance of the <see cref="DbProviderFactory"/> for json data provider.  This can 
        /// be used to retrieve strongly typed data objects.
        /// </summary>
        public static JsonDataProviderFactory Instance { get; } = new JsonDataProviderFactory();

        /// <summary>
        /// Creates a new instance of a <see cref="DbConnection"/>.
        /// </summary>
        /// <returns>A new instance of <see cref="DbConnection"/>.</returns>
        /// <remarks>
        /// For information on how to configure an ADO.NET application to use an ADO.NET provider, 
        /// see <see href="https://docs.microsoft.com/en-us/dotnet/framework/data/adonet/configuring-an-ado-net-provider">Configuring an ADO.NET Provider</see>.
        /// </remarks>
        public override DbConnection CreateConnection()
        {
            // Each call returns a new, unopened connection with an empty connection string; the
            // shared Instance holds no connection state.
            return new JsonDbConnection();
        }
    }
}
