using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Declares interface for model's factory
    /// </summary>
    interface IReportBuilder
    {
        /// Create model for the specified report type
        /// <param name="reportTypeOptions">Report type</param>
        /// <returns>Model</returns>
        Object Build(ReportWizardReportType reportTypeOptions);
    }
}
