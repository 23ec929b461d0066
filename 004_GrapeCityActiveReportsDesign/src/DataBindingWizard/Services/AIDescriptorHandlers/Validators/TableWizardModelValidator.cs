/*
 * Entry point for table wizard validation. It rejects a null model, then hands every other check
 * to TableValuesValidator.ValidateValuesContent with the same source fields.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers.Validators
{
    internal static class TableWizardModelValidator
    {
        internal static bool Validate(TableWizardModel model, FieldsSettingsModel sourceFields)
        {
            if (model == null)
                return false;

            return TableValuesValidator.ValidateValuesContent(model, sourceFields);
        }
    }
}
