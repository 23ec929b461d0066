/*
 * Implements the Visual Studio package hooks for the designer. Debug mode changes and solution
 * builds are ignored. GetStyleSheets returns the names of the style sheets from the
 * IStyleSheetService found in the service provider.
 */
using GrapeCity.ActiveReports.Rendering;
using System;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using System.Drawing.Design;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class VsPackageIntegration : IVsPackageIntegration
    {
        private readonly IServiceProvider _serviceProvider;
        private IStyleSheetService _styleSheetService;

        /// <summary>
        /// The service is looked up on first use and cached. A null result is not kept, so the
        /// lookup repeats until the service is found.
        /// </summary>
        private IStyleSheetService StyleSheetService => _styleSheetService ?? (_styleSheetService = _serviceProvider.GetService(typeof(IStyleSheetService)) as IStyleSheetService);

        internal VsPackageIntegration(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        void IVsPackageIntegration.OnDebugModeChanged(DebugMode dbgmodeNew)
        {
            return;
        }

        void IVsPackageIntegration.OnSolutionBuilding()
        {
            return;
        }

        string[] IVsPackageIntegration.GetStyleSheets()
        {
            // Needs the service to be present; the names come back in the order the StyleSheet
            // collection yields them.
            return StyleSheetService.StyleSheet.Select(s => s.Name).ToArray();
        }
    }
}
