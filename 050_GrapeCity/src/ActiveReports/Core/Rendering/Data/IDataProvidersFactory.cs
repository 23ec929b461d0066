using System.Data.Common;

namespace GrapeCity.ActiveReports.Core.Rendering.Data
{
    /// <summary>
    /// Provides functions associated with data providers.
    /// </summary>
    public interface IDataProvidersFactory
    {
        /// <summary>
        /// Returns a <see cref="DbProviderFactory"/> associated with the given provider name.
        /// </summary>
        /// <param name="dataProviderName">Data provider name.</param>
        /// <returns>Data provider factory associated with <paramref name="dataProviderName"/>.</returns>
        DbProviderFactory GetFactory(string dataProviderName);

        /// <summary>
        /// Returns a <see cref="IDbConnectionAdapter"/> associated with the given provider name.
        /// </summary>
        /// <param name="dataProviderName">Data provider name.</param>
        /// <returns>Connection adapter associated with <paramref name="dataProviderName"/>.</returns>
        IDbConnectionAdapter GetAdapter(string dataProviderName);
    }
}
