using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Internal;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
	/// <summary>
	/// Provides methods to obtain data provider factory.
	/// </summary>
	public static class DataProviderFactories
	{
		/// <summary>
		/// Gets data provider factory with the specified <paramref name="providerName"/>.
		/// </summary>
		/// <param name="providerName">The name of the data provider.</param>
		/// <param name="dataProviders">Data provider configurations from report definition or in the app configuration file..</param>
		/// <param name="resourceLocator">ResourceLocator for the specific rendering task.</param>
		/// <returns>The <see cref="DbProviderFactory"/> connection factory.</returns>
		public static DbProviderFactory GetFactory(string providerName, DataProviderInfo[] dataProviders, ResourceLocator resourceLocator = null)
		{
			if (string.IsNullOrEmpty(providerName))
			{
				return null;
			}

			var provider = Get(dataProviders, providerName);
			return provider.InvariantName is null
				? null
				: GetDataProviderFactory(provider, resourceLocator);
		}

		internal static DbProviderFactory GetDataProviderFactory(this DataProviderInfo a, ResourceLocator b = null)
		{
			var c = a.AssemblyQualifiedName;
			if (string.IsNullOrEmpty(c))
			{
				return null;
			}

			var d = Type.GetType(c, true);
			var e = ReflectionExtensions.GetStaticVal<DbProviderFactory>(d, "Instance") ?? Activator.CreateInstance(d, new object[0]) as DbProviderFactory;
			if (e != null)
			{
				return e;
			}

			return null;
		}

		/// <summary>
		/// Returns a provider by name.
		/// </summary>
		/// <param name="dataProviders">An instance of a data providers collection.</param>
		/// <param name="name">A data provider name.</param>
		public static DataProviderInfo Get(this IEnumerable<DataProviderInfo> dataProviders, string name) => dataProviders.FirstOrDefault(a => string.Equals(name, a.InvariantName, StringComparison.InvariantCulture));
	}
}
