/*
 * Disposable wizard driver. It holds an ordered step list, the current step and a settable step
 * index, a page that is always visible, and Accept. It raises StepChanged.
 */
#nullable disable
using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

public interface IWizardNavigator : IDisposable
{
	IList Steps { get; }

	WizardStep CurrentStep { get; }

	int CurrentStepIndex { get; set; }

	DesignerActionPage AlwaysVisiblePage { get; }

	void Accept();

	event StepChangedEventHandler StepChanged;
}
