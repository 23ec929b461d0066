using System;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Extensions for <see cref="IServiceProvider"/>.
    /// </summary>
    internal static class ServiceProviderExtensions
    {
        /// <summary>
        /// Returns service if exists. Or returns <c>null</c>.
        /// </summary>
        /// <typeparam name="T">Service type.</typeparam>
        /// <param name="provider"><see cref="IServiceProvider"/> instance.</param>
        /// <returns>Specified service, or <c>null</c>.</returns>
        public static T FindService<T>(this IServiceProvider provider) where T : class
        {
            return (provider.GetService(typeof(T)) as T);
        }

        /// <summary>
        /// Returns required service. Exception would be thrown if specified service
        /// is not found.
        /// </summary>
        /// <typeparam name="T">Service type.</typeparam>
        /// <param name="provider"><see cref="IServiceProvider"/> instance.</param>
        /// <returns>Specified service.</returns>
        public static T GetService<T>(this IServiceProvider provider) where T : class
        {
            var service = (provider.GetService(typeof(T)) as T);
            if (service == null)
                throw new Exception("Service of type " + typeof(T).FullName + " was not found.");

            return service;
        }

        /// <summary>
        /// Adds service to <see cref="IServiceContainer"/> if it is not already present.
        /// This method has no effect if service already registered.
        /// </summary>
        /// <typeparam name="T">Service type.</typeparam>
        /// <param name="container">Target <see cref="IServiceContainer"/>.</param>
        /// <param name="factory">Factory for service provider.</param>
        public static void EnsureService<T>(this IServiceContainer container, Func<T> factory)
        {
            // The factory is only invoked when no service of the type is registered, so it is not
            // evaluated needlessly.
            if (container.GetService(typeof(T)) is T)
                return;

            container.AddService(typeof(T), factory());
        }
    }
}
