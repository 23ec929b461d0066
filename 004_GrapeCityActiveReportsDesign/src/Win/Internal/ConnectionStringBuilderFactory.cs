/*
 * Creates a connection string builder for a provider name. The factory lookup receives only the
 * configured providers whose invariant name matches. When no factory comes back, a plain
 * DbConnectionStringBuilder is returned, so callers never receive null.
 */
using System.Data.Common;
using System.Linq;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ConnectionStringBuilderFactory
	{
		public static DbConnectionStringBuilder Create(string providerName)
		{
			var configuration = GlobalServices.Instance.EnsureConfigurationManager();

			var factory = DataProviderFactories.GetFactory(providerName, configuration.DataProviders
				.Where(x => x.InvariantName == providerName)
				.ToArray());

			return factory?.CreateConnectionStringBuilder() ?? new DbConnectionStringBuilder();
		}
	}
}
