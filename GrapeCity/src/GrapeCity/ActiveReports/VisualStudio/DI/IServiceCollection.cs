/*
 * Registers singletons three ways: by a factory given the service provider, by a type with a
 * parameterless constructor, or by instance.
 */
using System;

namespace GrapeCity.ActiveReports.VisualStudio.DI
{
	internal interface IServiceCollection
	{
		void AddSingleton<TService> ( Func<IServiceProvider, TService> factory ) where TService : class;
		void AddSingleton<TService, TImplementation> ( ) where TService : class where TImplementation : TService, new();

		void AddSingleton<TService> ( TService instance ) where TService : class;
	}
}
