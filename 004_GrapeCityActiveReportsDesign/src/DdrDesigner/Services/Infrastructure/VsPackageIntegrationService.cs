/*
 * Implements package integration with empty debug-mode and build callbacks. Style sheet requests
 * get the names from the IStyleSheetService found through the service provider.
 */
using GrapeCity.ActiveReports.Rendering;
using System;
using System.Linq;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
	sealed class VsPackageIntegrationService : IVsPackageIntegration
	{
		private readonly IServiceProvider _serviceProvider;

		private IStyleSheetService _styleSheetService;

		internal VsPackageIntegrationService(IServiceProvider serviceProvider)
		{
			_serviceProvider = serviceProvider;
		}

		void IVsPackageIntegration.OnDebugModeChanged(DebugMode dbgmodeNew)
		{
		}

		void IVsPackageIntegration.OnSolutionBuilding()
		{
		}

		string[] IVsPackageIntegration.GetStyleSheets()
		{
			return StyleSheetService.StyleSheet.Select(s => s.Name).ToArray();
		}

		/// <summary>
		/// The service is looked up on first use. A null result is not cached, so the lookup
		/// repeats until a service is found.
		/// </summary>
		private IStyleSheetService StyleSheetService => _styleSheetService ?? (_styleSheetService = _serviceProvider.GetService(typeof(IStyleSheetService)) as IStyleSheetService);
	}
}
