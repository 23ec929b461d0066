using System;

namespace GrapeCity.ActiveReports.Design
{
    /// <summary>
    /// Provides global access to all application services.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class GlobalServices : IServiceProvider, IDisposable
    {
        #region Singleton pattern stuff
        /// <summary>
        /// The instance is created with the type, and its constructor registers the default
        /// services. A second AddService for one of those types throws, so ReplaceOrAddService has
        /// to be used.
        /// </summary>
        static readonly GlobalServices instance = new GlobalServices();

        GlobalServices()
        {
            serviceContainer = new System.ComponentModel.Design.ServiceContainer();
            AddService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.CoreToolboxService),
                new GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.CoreToolboxService());
            AddService(typeof(GrapeCity.ActiveReports.Design.Win.Internal.ActiveReportsServiceKey), new GrapeCity.ActiveReports.Design.Win.Internal.ActiveReportsServiceKey());
            AddService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.DesignerCultureService),
				new GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.DesignerCultureService());
            AddService(typeof(GrapeCity.ActiveReports.PageReportModel.IComponentSerializationProvider),
                new GrapeCity.ActiveReports.PageReportModel.DesignerSerializationProvider());
        }

        /// <summary>
        /// Gets the singleton instance of the class.
        /// </summary>
        public static GlobalServices Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Gets service of given type.
        /// </summary>
        /// <param name="serviceType">Service type to get.</param>
        /// <returns>Service instance.</returns>
        public object GetService(Type serviceType)
        {
            return serviceContainer.GetService(serviceType);
        }
        #endregion

        /// <summary> 
        /// Internal service container. 
        /// </summary>
        readonly System.ComponentModel.Design.ServiceContainer serviceContainer;

        /// <summary>
        /// Adds service to the global container.
        /// </summary>
        /// <param name="type">Service type.</param>
        /// <param name="serviceInstance">Service instance.</param>
        public void AddService(Type type, object serviceInstance)
        {
            serviceContainer.AddService(type, serviceInstance);
        }

        /// <summary>
        /// Replaces or adds new service to global container
        /// </summary>
        /// <param name="t">Service type</param>
        /// <param name="serviceInstance">Service instance</param>
        public void ReplaceOrAddService(Type t, object serviceInstance)
        {
            // When a service is already registered, it is removed first, because
            // ServiceContainer.AddService rejects a type that already has an entry.
            if (serviceContainer.GetService(t) != null)
            {
                serviceContainer.RemoveService(t);
            }

            serviceContainer.AddService(t, serviceInstance);
        }

        /// <summary>
        /// Removes service from the global container
        /// </summary>
        /// <param name="type"></param>
        public void RemoveService(Type type)
        {
            serviceContainer.RemoveService(type);
        }

        /// <summary>
        /// Disposes the global services.
        /// </summary>
        public void Dispose()
        {
            if (serviceContainer != null)
                serviceContainer.Dispose();
        }
    }
}
