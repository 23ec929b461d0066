using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using System;
using GrapeCity.ActiveReports.Design.AI.ReportFromImage.Exceptions;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Ai;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Analyzer
{
    /// <summary>
    /// Loads an instance of <see cref="IOcrReportImageAnalyzer"/> using the global AI configuration.
    /// </summary>
    internal static class ReportImageAnalyzerLoader
    {
        /// <summary>
        /// Returns null when no global AI configuration exists or when creating the service throws;
        /// callers must handle null.
        /// </summary>
        internal static IOcrReportImageAnalyzer LoadAnalyzer()
        {
            // Load analyzer from the global configuration
            IOcrReportImageAnalyzer analyzer = null;
            // Every exception, including ReportFromImageException, is swallowed here, so a failure
            // looks the same as no analyzer.
            try
            {
                analyzer = AiFactory.FromGlobalConfiguration()?
                    .GetService<IOcrReportImageAnalyzer>();
            }
            catch (ReportFromImageException)
            {
            }
            catch(Exception)
            {
                //Supress on design time.
            }

            return analyzer;
        }
    }
}
