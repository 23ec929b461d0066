using System.Data.Common;
using GrapeCity.ActiveReports.Core.DataProviders.Adapters;

namespace GrapeCity.BI.Data.DataProviders.Xml
{
    /// <summary>
    /// Represents a set of methods for creating instances of the XmlDataProviderFactory class.
    /// </summary>
    /// <seealso cref="System.Data.Common.DbProviderFactory" />
    public sealed class XmlDataProviderFactory : DbProviderFactory
    {
        /// <summary>
        /// A public parameterless constructor is kept alongside the shared Instance.
        /// </summary>
        public XmlDataProviderFactory() { }
        /// <summary>
        /// Gets the XmlDataProviderFactory singleton instance
        /// </summary>
        public static XmlDataProviderFactory Instance { get; } = new XmlDataProviderFactory();

        ///<summary>
        ///When implemented by classes that derive from these classes, returns a new instance of the provider's class that implements the <see cref="T:System.Data.Common.DbConnection" /> class.
        ///</summary>
        ///
        ///<returns>
        ///A new instance of <see cref="T:System.Data.Common.DbConnection" />.
        ///</returns>
        public override DbConnection CreateConnection()
        {
            // Each call returns a new, unopened connection.
            return new XmlDbConnection();
        }
    }
}
