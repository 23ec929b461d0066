using System;
using GrapeCity.ActiveReports.Configuration;
// The designer's configuration is Design.Configuration's (it holds the wizard's data source types and
// implements the built IDesignConfiguration); DdrDesigner.Designers holds an older version of it.
using DesignReportingConfiguration = GrapeCity.ActiveReports.Design.Configuration.DesignReportingConfiguration;

namespace GrapeCity.ActiveReports.Design.Tools
{
	/// <summary>
	/// The designer's shared configuration services (written from their callers, about 20 designers, the
	/// report service providers and the Designer control; declared in no file of the tree): each call returns
	/// the instance already registered in the global services, or creates it from the configuration
	/// provider (the one the given service provider offers, else the global one, else the default, which
	/// reads ActiveReports.config and is registered as the global one, as the designer's preview registers
	/// it: the AI providers' lookup, AiFactory.FromGlobalConfiguration, reads the global one) and registers it.
	/// </summary>
	internal static class GlobalServicesExtensions
	{
		public static IConfigurationManager EnsureConfigurationManager(this GlobalServices services, IServiceProvider serviceProvider = null)
		{
			if (services.GetService(typeof(IConfigurationManager)) is IConfigurationManager existing)
			{
				return existing;
			}

			var configurationManager = new ReportingConfiguration(GetConfigurationProvider(services, serviceProvider));
			services.ReplaceOrAddService(typeof(IConfigurationManager), configurationManager);
			return configurationManager;
		}

		public static DesignReportingConfiguration EnsureDesignConfiguration(this GlobalServices services, IServiceProvider serviceProvider = null)
		{
			if (services.GetService(typeof(DesignReportingConfiguration)) is DesignReportingConfiguration existing)
			{
				return existing;
			}

			var configuration = new DesignReportingConfiguration(services.EnsureConfigurationManager(serviceProvider), GetConfigurationProvider(services, serviceProvider));
			services.ReplaceOrAddService(typeof(DesignReportingConfiguration), configuration);
			return configuration;
		}

		private static IConfigurationProvider GetConfigurationProvider(GlobalServices services, IServiceProvider serviceProvider)
		{
			var provider = serviceProvider?.GetService(typeof(IConfigurationProvider)) as IConfigurationProvider
				?? services.GetService(typeof(IConfigurationProvider)) as IConfigurationProvider;
			if (provider == null)
			{
				provider = new DefaultConfigurationProvider();
				services.AddService(typeof(IConfigurationProvider), provider);
			}
			return provider;
		}
	}
}
