/*
 * Describes one wizard step: its step button, the Type of form to show, a title returned as
 * Description, whether a preview is available, and the form instance once one is assigned. Only
 * Form can change after construction. Setting it to a control marks the step created, and setting
 * it back to null marks it not created, so IsCreated always follows whether Form is null.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Microsoft.Win32;
using GrapeCity.ActiveReports.Chart.Win.Wizard;
using GrapeCity.ActiveReports.Chart.Win.Designer;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;



namespace GrapeCity.ActiveReports.Chart.Win.GridSelection
{
	internal class WizardStep
	{
		WizardStepButton label;
		Type formType;
		bool isCreated;
		Control form;
		string _description;
		bool _isPreviewAvailable;


        public WizardStep(WizardStepButton labelControl, Type formType, bool isPreviewAvailable, string title)
		{
			this.label = labelControl;
            this.formType = formType;
            this.isCreated = false;
            this.form = null;
            this._description = title;
			this._isPreviewAvailable = isPreviewAvailable;
		}
		public bool IsCreated
		{
			get
			{
				return isCreated;
			}
		}
		public WizardStepButton LabelControl
		{
			get
			{
				return label;
			}
		}
        public Type FormType
		{
			get
			{
				return formType;
			}
		}
		public Control Form
		{
			get
			{
				return form;
			}
			set
			{
				form = value;
				// A null value resets the created flag, so the step can be built again later.
				isCreated = (value != null);
			}
		}
		public string Description
		{
			get
			{
				return _description;
			}
		}

		public bool IsPreviewAvailable
		{
			get
			{
				return _isPreviewAvailable;
			}
		}
	}
}
