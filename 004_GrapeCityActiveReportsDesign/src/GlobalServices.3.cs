/*
 * Keeps one process-wide service container, filled once with four built-in designer services, and
 * forwards every lookup, registration, replacement and removal to it.
 */
using System;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using CoreToolboxService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.CoreToolboxService;

namespace GrapeCity.ActiveReports.Design
{
	public sealed class GlobalServices : IServiceProvider, IDisposable
	{
		System.ComponentModel.Design.ServiceContainer serviceContainer;

		#region Singleton implementation

		/// <summary>
		/// Initialized eagerly by the static field initializer, so the four services added in the
		/// constructor exist before the first read of Instance.
		/// </summary>
		static GlobalServices instance = new GlobalServices();

		GlobalServices()
		{
			serviceContainer = new System.ComponentModel.Design.ServiceContainer();
			AddService(typeof(CoreToolboxService), new CoreToolboxService());
			AddService(typeof(GrapeCity.ActiveReports.Design.Win.Internal.InternalService), new GrapeCity.ActiveReports.Design.Win.Internal.InternalService());
			AddService(typeof(DesignerCultureService), new DesignerCultureService());
			AddService(typeof(GrapeCity.ActiveReports.PageReportModel.IComponentSerializationProvider), new GrapeCity.ActiveReports.PageReportModel.DesignerSerializationProvider());
		}

		public static GlobalServices Instance
		{
			get
			{
				return instance;
			}
		}
		#endregion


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
		/// entry is removed first and the new instance always ends up registered.
		/// </summary>
		public void ReplaceOrAddService(Type t, object serviceInstance)
		{
			if (serviceContainer.GetService(t) != null)
			{
				serviceContainer.RemoveService(t);
			}
			serviceContainer.AddService(t, serviceInstance);
		}

		public void RemoveService(Type type)
		{
			serviceContainer.RemoveService(type);
		}

		/// <summary>
		/// Disposing the container also disposes any registered services that implement
		/// IDisposable; Instance still returns this object afterwards.
		/// </summary>
		public void Dispose()
		{
			if (serviceContainer != null)
				serviceContainer.Dispose();
		}
	}
}
