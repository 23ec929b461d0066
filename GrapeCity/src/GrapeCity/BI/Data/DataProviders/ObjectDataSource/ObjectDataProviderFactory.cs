/*
 * Exposes one shared DbProviderFactory instance; its private constructor keeps Instance the only
 * factory, and CreateConnection returns a new ObjectDbConnection on every call.
 */
using System.Data.Common;
using System.Drawing.Design;

namespace GrapeCity.BI.Data.DataProviders.ObjectDataSource
{
    public sealed class ObjectDataProviderFactory : DbProviderFactory
    {
        private ObjectDataProviderFactory()
        {
        }

        public override DbConnection CreateConnection()
        {
            return new GrapeCity.ActiveReports.Core.DataProviders.Internal.ObjectDbConnection();
        }

        public static ObjectDataProviderFactory Instance { get; } = new ObjectDataProviderFactory();
    }
}
