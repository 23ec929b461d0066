/*
 * Provides one shared DbProviderFactory whose connections are StringDbConnection instances. The
 * private constructor leaves Instance as the only way to reach it.
 */
using System.Data.Common;
using GrapeCity.BI.Data.DataProviders.TextProvidersBase;
using GrapeCity.ActiveReports.Core.DataProviders.Internal;

namespace GrapeCity.BI.Data.DataProviders.Testing
{
	public sealed class TestingDataProviderFactory : DbProviderFactory
	{
		private TestingDataProviderFactory()
		{
		}

        public static TestingDataProviderFactory Instance { get; } = new TestingDataProviderFactory();

		public override DbConnection CreateConnection()
		{
			return new StringDbConnection( );
		}
	}
}
