/*
 * Builds one static service provider for the extension's Visual Studio integration. When no
 * collection is passed, it registers the brokered service broker, the package query service and
 * its NuGet-facing adapter, the project helper, and a fixed list of project update strategies. A
 * collection that is passed in is built exactly as given, with none of these registrations added.
 * ConfigureServices must run before GetService, and each call replaces the provider held from any
 * earlier call.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.ServiceHub.Framework;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.ServiceBroker;
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.VisualStudio;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies;
using GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies.Strategies;
using GrapeCity.ActiveReports.VisualStudio.Threading;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;

namespace GrapeCity.ActiveReports.VisualStudio.Core.DI
{
    static class DIContainer
    {
        /// <summary>
        /// Null until ConfigureServices runs, so GetService called before it fails on this field.
        /// </summary>
        static Microsoft.Extensions.DependencyInjection.ServiceProvider _serviceProvider;

        public static void ConfigureServices(
            IAsyncServiceProvider asyncServiceProvider = null,
            ServiceCollection serviceCollection = null)
        {
            var services = serviceCollection ?? new ServiceCollection();

            if (serviceCollection == null)
            {
                // The factory runs on first resolution only; its result, including null, is then
                // cached as the singleton.
                services.AddSingleton<IServiceBroker>(_ =>
                    {
                        // Without an async provider, for example in a configuration built outside
                        // the shell, the broker resolves to null, and VsPackageQueryService
                        // receives that null.
                        if (asyncServiceProvider == null)
                        {
                            return null;
                        }
                        // Blocks on the joinable task factory until the brokered service container
                        // is fetched; a container that does not cast to IBrokeredServiceContainer
                        // yields a null broker.
                        return ThreadHelper.JoinableTaskFactory.Run(async () =>
                            (await asyncServiceProvider.GetServiceAsync(typeof(SVsBrokeredServiceContainer)) as IBrokeredServiceContainer)
                                ?.GetFullAccessServiceBroker());
                    });

                services.AddSingleton<IPackageQueryService, VsPackageQueryService>();
                // The adapter wraps the same singleton IPackageQueryService instance, so both
                // interfaces share one broker-backed service.
                services.AddSingleton<INugetPackageQueryService>(sp => new LegacyNugetPackageQueryServiceAdapter(sp.GetRequiredService<IPackageQueryService>()));
                services.AddSingleton<IProjectHelper, ProjectHelperAdapter>();

                // The list is created once and shared; enumerating it yields the strategies in the
                // order written here.
                services.AddSingleton<IEnumerable<IProjectUpdateStrategy>>(sp =>
                new List<IProjectUpdateStrategy>
                {
                    new SdkProjectUpdateStrategy(),
                    new LegacyPackageReferenceUpdateStrategy(),
                    new LegacyPackagesConfigUpdateStrategy(),
                    new LegacyWithoutPackagesStrategy(),
                    new WebSiteUpdateStrategy()
                });
            }

            _serviceProvider = services.BuildServiceProvider();
        }

        /// <summary>
        /// Returns null for a type with no registration, rather than throwing.
        /// </summary>
        public static T GetService<T>() where T : class
        {
            return _serviceProvider.GetService<T>();
        }
    }
}
