/*
 * Keeps one static service provider: ConfigureServices builds it from the caller's collection or a
 * new one, and GetService resolves through it, giving null until ConfigureServices has run.
 */
using System;
using Microsoft.VisualStudio.ComponentModelHost;

namespace GrapeCity.ActiveReports.VisualStudio.DI
{
	internal static class DIContainer
	{
		private static SimpleServiceProvider serviceCollection;

		public static void ConfigureServices(IComponentModel model, IServiceCollection collection = null)
		{
			var services = new ServiceCollection();
			if (collection is ServiceCollection existingCollection)
				services = existingCollection;

			// Only the first call registers these defaults; a later call with a fresh collection
			// yields a provider without them.
			if (serviceCollection == null)
			{
				services.AddSingleton<INugetPackageQueryService>(_ => new GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager.NugetPackageQueryService(model));
				services.AddSingleton<IUpdatePackagesTask, Converter.UpdatePackagesTask>();
				services.AddSingleton<IProjectHelper, ProjectHelperAdapter>();
			}
			serviceCollection = new SimpleServiceProvider(services);
		}

		public static T GetService<T>() where T : class
		{
			return serviceCollection?.GetService<T>();
		}
	}
}
