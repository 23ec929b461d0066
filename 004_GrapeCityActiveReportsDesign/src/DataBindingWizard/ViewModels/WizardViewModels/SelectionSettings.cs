/*
 * Holds the action to run when the user makes a selection and whether only one item may be
 * selected.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardViewModels
{
    using System;

    internal record SelectionSettings(Action SelectionAction, bool IsSingleSelection);
}
