/*
 * Entry point for tablix wizard validation. A null model fails at once; otherwise the result is
 * whatever TablixValuesValidator.ValidateValuesContent returns for the model and source fields.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Tablix;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers.Validators
{
    internal static class TablixWizardModelValidator
    {
        internal static bool Validate(TablixWizardModel model, FieldsSettingsModel sourceFields)
        {
            if (model == null)
                return false;

            return TablixValuesValidator.ValidateValuesContent(model, sourceFields);
        }
    }
}
