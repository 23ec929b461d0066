using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
    /// <summary>
    /// Raised by smart panel classes to notify about step change.
    /// </summary>
    /// <remarks>Legacy code: in future will be hidden or deleted.</remarks>
    /// <seealso cref="StepChangedEventHandler"/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class StepChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Both steps are read-only, so handlers always see the pair captured when the step
        /// switched.
        /// </summary>
        private readonly WizardStep _oldStep;
        private readonly WizardStep _newStep;

        /// <summary>
        /// Initializes a new instance of the <see cref="StepChangedEventArgs"/> class.
        /// </summary>
        /// <param name="oldStep">Step to switch from.</param>
        /// <param name="newStep">Step to switch to.</param>
        public StepChangedEventArgs(WizardStep oldStep, WizardStep newStep)
        {
            // Stored as given, without null checks.
            _oldStep = oldStep;
            _newStep = newStep;
        }

        /// <summary>
        /// Gets the old current page.
        /// </summary>
        public WizardStep OldStep
        {
            get { return _oldStep; }
        }

        /// <summary>
        /// Gets the current page
        /// </summary>
        public WizardStep NewStep
        {
            get { return _newStep; }
        }
    }
}
