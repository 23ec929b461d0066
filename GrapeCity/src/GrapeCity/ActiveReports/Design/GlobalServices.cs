using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design
{
    /// <summary>
    /// Full implementation of the IServiceProvider.
    /// </summary>
    public sealed class GlobalServices : IServiceProvider, IDisposable
    {
        /// <summary>
        /// Created eagerly by the static initializer, so the services below are registered before
        /// any caller can reach Instance.
        /// </summary>
        private static readonly GlobalServices instance = new GlobalServices();

        private readonly ServiceContainer serviceContainer;

        /// <summary>
        /// Initializes a new services containers instance.
        /// </summary>
        private GlobalServices()
        {
            // Must exist before the AddService calls below, which go straight to this container.
            serviceContainer = new ServiceContainer();

            // Special public services
            AddService(typeof(CoreToolboxService), new CoreToolboxService());
            // Keyed by the concrete toolbox provider type, so lookups must ask for that exact
            // type.
            AddService(typeof(GrapeCity.ActiveReports.Design.Win.Internal.ReportItemToolboxProvider2), new GrapeCity.ActiveReports.Design.Win.Internal.ReportItemToolboxProvider2());
            // The built CoreToolboxService, the rubber band and the explorer ask for this provider.
            AddService(typeof(GrapeCity.ActiveReports.Design.Win.Internal.ToolboxItemProvider), new GrapeCity.ActiveReports.Design.Win.Internal.ToolboxItemProvider());
            AddService(typeof(DesignerCultureService), new DesignerCultureService());
            // Registered under the interface type, so callers ask for
            // IComponentSerializationProvider rather than the concrete class.
            AddService(typeof(IComponentSerializationProvider), new DesignerSerializationProvider());
        }

        /// <summary>
        /// Front end to the single instance of the GlobalServiceProvider
        /// that acts as the GlobalServiceProvider which contains all global reusable services
        /// </summary>
        public static GlobalServices Instance
        {
            get { return instance; }
        }

        #region ServiceContainer

        public object GetService(Type serviceType)
        {
            return serviceContainer.GetService(serviceType);
        }

        public void AddService(Type type, object serviceInstance)
        {
            serviceContainer.AddService(type, serviceInstance);
        }

        /// <summary>
        /// ServiceContainer.AddService throws when the type is already registered, so an existing
        /// entry is removed first.
        /// </summary>
        public void ReplaceOrAddService(Type t, object serviceInstance)
        {
            var service = serviceContainer.GetService(t);
            if (service != null)
            {
                serviceContainer.RemoveService(t);
            }

            serviceContainer.AddService(t, serviceInstance);
        }

        public void RemoveService(Type type)
        {
            serviceContainer.RemoveService(type);
        }

        #endregion ServiceContainer

        #region Finalization Code

        public void Dispose()
        {
            // Disposing the container also disposes the registered service instances that
            // implement IDisposable.
            if (serviceContainer != null) serviceContainer.Dispose();
        }

        #endregion Finalization Code
    }
}
