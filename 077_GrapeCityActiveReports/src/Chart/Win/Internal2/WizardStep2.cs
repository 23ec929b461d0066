using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;

namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{
	//===========================================================================================
	/// <summary>
	/// Provides containter for store data about wizard step.
	/// </summary>
	//===========================================================================================
	internal class WizardStep2
	{
		private WizardStepButton labelControl;
		private Type formType;
		private bool isCreated;
		private Control form;
		private string description;
		private bool isPreviewAvailable;

		public bool IsCreated
		{
			get { return isCreated; }
		}

		public WizardStepButton LabelControl
		{
			get { return labelControl; }
		}

		public Type FormType
		{
			get { return formType; }
		}

		/// <summary>
		/// Setting Form also sets IsCreated. A null form marks the step as not yet created, so the
		/// form can be built again from FormType.
		/// </summary>
		public Control Form
		{
			get { return form; }
			set { isCreated = (form = value) != null; }
		}

		public string Description
		{
			get { return description; }
		}

		public bool IsPreviewAvailable
		{
			get { return isPreviewAvailable; }
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Default constructor for wizard step container.
		/// </summary>
		/// <param name="labelControl">Related control on left-side panel of the wizard</param>
		/// <param name="formType">Type of the child form for this step</param>
		/// <param name="isPreviewAvailable">Indicates whether preview panel is visible</param>
		/// <param name="title">Description of the step</param>
		//-------------------------------------------------------------------------------------
		public WizardStep2(WizardStepButton labelControl, Type formType, bool isPreviewAvailable, string title)
		{
			this.labelControl = labelControl;
			this.formType = formType;
			isCreated = false;
			form = null;
			description = title;
			this.isPreviewAvailable = isPreviewAvailable;
		}
	}
}
