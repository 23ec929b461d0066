/*
 * Answers host package callbacks for the report designer: the debug mode and solution build
 * notifications are accepted and ignored, and the style sheet query returns the names of the style
 * sheets known to the designer's style sheet service.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class PackageIntegration : IVsPackageIntegration
	{
		private readonly IServiceProvider _serviceProvider;
		private IStyleSheetService? _styleSheetService;

		/// <summary>
		/// Looked up on first use and cached; if the lookup yields null, the ??= retries on the
		/// next access.
		/// </summary>
		private IStyleSheetService StyleSheetService => _styleSheetService ??= _serviceProvider.GetService(typeof (IStyleSheetService)) as IStyleSheetService;

		internal PackageIntegration(IServiceProvider serviceProvider)
		{
			_serviceProvider = serviceProvider;
		}

		void IVsPackageIntegration.OnDebugModeChanged(DebugMode value)
		{
		}

		void IVsPackageIntegration.OnSolutionBuilding()
		{
		}

		string[] IVsPackageIntegration.GetStyleSheets()
		{
			// Projects each style sheet to its name, producing a new array on every call.
			return StyleSheetService.StyleSheet.Select(p => p.Name).ToArray();
		}
	}
}
