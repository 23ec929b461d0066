using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
	/// <summary>
	/// Provides data for the step changed event.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class StepChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Both steps are stored exactly as passed, with no null check.
		/// </summary>
		private readonly WizardStep _oldStep;
		private readonly WizardStep _newStep;

		/// <summary>
		/// Constructs a new event args container object
		/// </summary>
		/// <param name="oldStep">The old wizard step</param>
		/// <param name="newStep">The new wizard step</param>
		public StepChangedEventArgs(WizardStep oldStep, WizardStep newStep)
		{
			_oldStep = oldStep;
			_newStep = newStep;
		}

		/// <summary>
		/// Returns the current state of the old wizard step.
		/// </summary>
		/// <value>
		/// A <see cref="WizardStep"/> indicating the current state of the old wizard step.
		/// </value>
		public WizardStep OldStep => _oldStep;

		/// <summary>
		/// Returns the current state of the new wizard step.
		/// </summary>
		/// <value>
		/// A <see cref="WizardStep"/> indicating the current state of the new wizard step.
		/// </value>
		public WizardStep NewStep => _newStep;
	}
}
