/*
 * Wraps the wizard's name service so that it can be used where the INameCreationService interface
 * from the AI data-region converters is expected. CreateName is forwarded unchanged.
 */
using System;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.Services;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common
{
    internal class NameCreationServiceAdapter : INameCreationService
    {
        private IReportWizardNameCreationService _reportWizardNameCreationService;

        public NameCreationServiceAdapter(IReportWizardNameCreationService reportWizardNameCreationService)
        {
            // Rejecting null here is what lets CreateName call the wrapped service without a
            // check.
            _reportWizardNameCreationService = reportWizardNameCreationService ?? throw new ArgumentNullException(nameof(reportWizardNameCreationService));
        }

        public string CreateName(Type controlType)
        {
            return _reportWizardNameCreationService.CreateName(controlType);
        }
    }
}
