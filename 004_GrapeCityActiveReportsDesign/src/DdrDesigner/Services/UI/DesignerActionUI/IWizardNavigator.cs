/*
 * Disposable wizard state: an untyped list of steps, a nullable current step with a settable
 * index, an always-visible page, a StepChanged event and Accept.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IWizardNavigator: IDisposable
    {
        IList Steps { get; }

        WizardStep? CurrentStep { get; }

        int CurrentStepIndex { get; set; }

        DesignerActionPage AlwaysVisiblePage { get; }

        event StepChangedEventHandler StepChanged;

        void Accept();
    }
}
