/*
 * Fixes the report wizard's inputs when it is built: whether strings may come from configuration,
 * which data providers are offered, and which report types are available. The get-only properties
 * are set once, but the array and sequence are kept by reference.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal struct ReportWizardOptions
    {
        public ReportWizardOptions(bool allowsStringsFromConfig,
            DataSourceDescriptor[] dataProviders,
            IEnumerable<ReportWizardReportType> reportTypes)
        {
            AllowsStringsFromConfig = allowsStringsFromConfig;
            DataProviders = dataProviders;
            ReportTypes = reportTypes;
        }

        public bool AllowsStringsFromConfig { get; }
        public DataSourceDescriptor[] DataProviders { get; }
        public IEnumerable<ReportWizardReportType> ReportTypes { get; }
    }
}
