/*
 * Holds one process-wide service container, created in the static constructor and seeded with four
 * designer services, which callers reach through Instance. GetService, AddService and
 * RemoveService pass straight through to that container.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed partial class GlobalServices : IServiceProvider, IDisposable
	{
		static GlobalServices()
		{
			instance = new GlobalServices();
		}

		private GlobalServices() 
		{
			// Registration order matters only for readability; each type key is added once, so a
			// second AddService with the same key would be rejected by ServiceContainer.
			serviceContainer = new ServiceContainer();
			AddService(typeof(CoreToolboxService), new CoreToolboxService());
			AddService(typeof(ApplicationService), new ApplicationService());
			AddService(typeof(DesignerCultureService), new DesignerCultureService());
			AddService(typeof(IComponentSerializationProvider), new DesignerSerializationProvider());
		}
		public static GlobalServices Instance { get { return instance; } }

		public object GetService(Type serviceType)
		{
			return serviceContainer.GetService(serviceType);
		}

		public void AddService(Type type, object serviceInstance)
		{
			serviceContainer.AddService(type, serviceInstance);
		}
		/// <summary>
		/// ServiceContainer.AddService throws when the type is already registered, so the existing
		/// entry is removed first to allow swapping in a new instance.
		/// </summary>
		public void ReplaceOrAddService(Type t, object serviceInstance)
		{
			if (serviceContainer.GetService(t) != null)
				serviceContainer.RemoveService(t);
			serviceContainer.AddService(t, serviceInstance);
		}

		public void RemoveService(Type type)
		{
			serviceContainer.RemoveService(type);
		}

		/// <summary>
		/// Disposing the container disposes the IDisposable services it holds, so the shared
		/// instance is unusable afterwards.
		/// </summary>
		public void Dispose()
		{
			serviceContainer?.Dispose();
		}
	}
}
