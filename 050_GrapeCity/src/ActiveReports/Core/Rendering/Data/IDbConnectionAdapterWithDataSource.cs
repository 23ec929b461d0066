using System;
using System.Data;

namespace GrapeCity.ActiveReports.Core.Rendering.Data
{
    /// <summary>
    /// Provides the ability to adapt specific data source locator functionality for a data connection.
    /// </summary>
    public interface IDbConnectionAdapterWithDataSource
    {
        /// <summary>
        /// Sets a function that is invoked when a data provider requests a locate data source.
        /// </summary>
        /// <param name="command">A connection to set a data source locator.</param>
        /// <param name="func">A data source locator. Returns true if data source was located and failed otherwise.</param>
        /// <returns>
        /// True if a data source locator was set.
        /// False if a data source locator is not supported and should be ignored.
        /// </returns>
        bool SetDataSourceLocator(IDbConnection command, Action<LocateDataSourceArgs> func);
    }
}
