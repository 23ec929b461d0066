using System.Data.Common;
using GrapeCity.ActiveReports.Core.DataProviders.Adapters;

namespace GrapeCity.BI.Data.DataProviders.Json
{
    /// <summary>
    /// <see cref="DbProviderFactory"/> implementation for Json data provider.
    /// </summary>
    public class JsonDataProviderFactory : DbProviderFactory
    {
        /// <summary>
        /// Gets an instance of <see cref="JsonDataProviderFactory"/>.
        /// </summary>
        public static JsonDataProviderFactory Instance { get; } = new JsonDataProviderFactory();

        /// <summary>
        /// Creates a connection to Json data.
        /// </summary>
        /// <returns>A <see cref="DbConnection"/> object.</returns>
        public override DbConnection CreateConnection()
        {
            // Each call returns a new, unopened connection; the factory holds no state.
            return new JsonDbConnection();
        }
    }
}
