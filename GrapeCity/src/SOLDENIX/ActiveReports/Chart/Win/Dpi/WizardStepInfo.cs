/*
 * Holds the state for one wizard step: its button, step type, name and optional flag, plus a
 * control that may be attached later.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{
	internal class WizardStepInfo
	{
        /// <summary>
        /// HasControl mirrors whether Control is non-null, and only the Control setter keeps the
        /// two in sync.
        /// </summary>
        public bool HasControl { get { return hasControl; } }
        public GrapeCity.ActiveReports.Chart.Win.Designer.Controls.WizardStepButton StepButton { get { return stepButton; } }
        public System.Type StepType { get { return stepType; } }
		public System.Windows.Forms.Control Control
		{
			get
			{
				return control;
			}

			// Assigning null detaches the control and clears HasControl.
			set
			{
				control = value;
				hasControl = value != null;
			}
		}

		public string StepName
		{
			get
			{
				return stepName;
			}
		}

		public bool IsOptional
		{
			get
			{
				return isOptional;
			}
		}

		/// <summary>
		/// A new step always starts with no control attached.
		/// </summary>
		public WizardStepInfo(GrapeCity.ActiveReports.Chart.Win.Designer.Controls.WizardStepButton stepButton, System.Type stepType, bool isOptional, string stepName)
		{
			this.stepButton = stepButton;
			this.stepType = stepType;
			hasControl = false;
			control = null;
			this.stepName = stepName;
			this.isOptional = isOptional;
		}

		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.WizardStepButton stepButton;
		private System.Type stepType;
		private bool hasControl;
		private System.Windows.Forms.Control control;
		private string stepName;
		private bool isOptional;
	}
}
