/*
 * Bundle of report wizard settings fixed at construction: whether strings from configuration are
 * allowed, the available data providers and the report type options, with no validation.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal struct ReportWizardSettings
    {
        public bool AllowsStringsFromConfig { get; }
        public DataSourceDescriptor[] DataProviders { get; }

        public IEnumerable<ReportWizardOption> ReportOptions { get; }

        public ReportWizardSettings(bool allowsStringsFromConfig,
            DataSourceDescriptor[] dataProviders, 
            IEnumerable<ReportWizardOption> reportOptions)
        {
            AllowsStringsFromConfig = allowsStringsFromConfig;
            DataProviders = dataProviders;
            ReportOptions = reportOptions;
        }
    }
}
