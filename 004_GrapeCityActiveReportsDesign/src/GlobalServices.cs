/*
 * Keeps one shared registry of designer services for the whole process. The single instance is
 * built when the class is first used and wraps a ServiceContainer that already holds four
 * services. Callers look up, add, replace or remove services by type through that instance.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class GlobalServices : IServiceProvider, IDisposable
	{
		private readonly ServiceContainer serviceContainer;

		/// <summary>
		/// Built by the static initializer, so the four default services are registered before any
		/// caller can reach Instance.
		/// </summary>
		private static readonly GlobalServices instance = new GlobalServices();

		private GlobalServices()
		{
			serviceContainer = new ServiceContainer();
			AddService(typeof(CoreToolboxService), new CoreToolboxService());
			AddService(typeof(ToolboxItemProvider), new ToolboxItemProvider());
			AddService(typeof(DesignerCultureService), new DesignerCultureService());
			AddService(typeof(IComponentSerializationProvider), new DesignerSerializationProvider());
		}

		public static GlobalServices Instance
		{
			get
			{
				return instance;
			}
		}

		public object GetService(Type serviceType)
		{
			return serviceContainer.GetService(serviceType);
		}

		/// <summary>
		/// ServiceContainer throws ArgumentException when the type is already registered;
		/// ReplaceOrAddService is the way to overwrite an entry.
		/// </summary>
		public void AddService(Type type, object serviceInstance)
		{
			serviceContainer.AddService(type, serviceInstance);
		}

		/// <summary>
		/// Removes any existing entry first, because AddService on a registered type throws; a type
		/// that is not registered yet is simply added.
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

		public void Dispose()
		{
			if (serviceContainer != null)
			{
				serviceContainer.Dispose();
			}
		}
	}
}
