/*
 * Keeps one ServiceContainer of singletons for the designer. Without an argument it builds one
 * instance of each implementation and stores it under its service type, filling every constructor
 * parameter from services already stored. With a container passed in, it only looks services up
 * there. Lookups, including those made for constructor parameters, throw InvalidOperationException
 * instead of returning null.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Tools
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class DIContainer : IDIContainer
	{
		private readonly ServiceContainer _serviceContainer = new ServiceContainer();

		public DIContainer(ServiceContainer serviceCollection = null)
		{
			if(serviceCollection == null)
			{
				serviceCollection = new ServiceContainer();
				// Each type can depend only on services registered on the lines above it, so
				// reordering these calls can make construction throw.
				ConfigureServices(serviceCollection);
			}
			else
			{
				_serviceContainer = serviceCollection;
			}
		}

		private void ConfigureServices(ServiceContainer services)
		{
			Register<IUIThreadInvokerFactory, UIThreadInvokerFactory>();
			Register<IMessageBoxService, MessageBoxService>();
			Register<ICredentialValidator, CredentialsValidator>();
			Register<ICredentialPromptService, CredentialPromptDialog>();
			Register<CredentialsCache2, CredentialsCache>();
			Register<CredentialsService, CredentialsResolver>();
		}

		private void Register<TInterface, TImplementation>()
			where TImplementation : class
		{
			// The instance is created once, at registration, and every later lookup returns this
			// same object.
			var implementationInstance = Activator.CreateInstance(typeof(TImplementation), ResolveConstructorParameters(typeof(TImplementation)));
			
			_serviceContainer.AddService(typeof(TInterface), implementationInstance);
		}

		private object[] ResolveConstructorParameters(Type type)
		{
			// Only the first public constructor that reflection returns is used, and a type with
			// none throws.
			var ctor = type.GetConstructors().FirstOrDefault();
			if(ctor == null)
				throw new InvalidOperationException($"No public constructor found for {type}");

			var parameters = ctor.GetParameters();
			if(parameters.Length == 0)
				return Array.Empty<object>();

			return parameters.Select(param => GetRequiredService(param.ParameterType)).ToArray();
		}

		public T GetRequiredService<T>() where T : class
		{
			return (T)GetRequiredService(typeof(T));
		}

		private object GetRequiredService(Type type)
		{
			object service = _serviceContainer.GetService(type);
			if(service != null)
				return service;
			throw new InvalidOperationException($"Service {type} is not registered.");
		}
	}
}
