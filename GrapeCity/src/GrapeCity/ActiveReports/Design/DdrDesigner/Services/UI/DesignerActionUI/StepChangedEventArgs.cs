using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
    /// <summary>
    /// Provides data for a change of the current wizard step.
    /// </summary>
    public sealed class StepChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Either step may be null, as at the start or end of the wizard. Nothing here checks for
        /// it.
        /// </summary>
        private readonly WizardStep _oldStep;
        private readonly WizardStep _newStep;

        /// <summary>
        /// Gets the old step.
        /// </summary>
        public WizardStep OldStep => _oldStep;

        /// <summary>
        /// Gets the new step.
        /// </summary>
        public WizardStep NewStep => _newStep;

        public StepChangedEventArgs(WizardStep oldStep, WizardStep newStep)
        {
            _oldStep = oldStep;
            _newStep = newStep;
        }
    }
}
