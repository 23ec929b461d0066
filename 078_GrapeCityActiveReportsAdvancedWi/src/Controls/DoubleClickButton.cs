/*
 * A button based on NotSelectableButton that turns on standard click and double-click handling, so
 * it raises DoubleClick events; a designer-style components container is created at construction
 * and disposed with the button.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
	internal class DoubleClickButton : NotSelectableButton
	{
		public DoubleClickButton()
		{
			InitializeComponent();
			// Both flags are set together; they have to be applied after InitializeComponent for
			// the control styles to take effect on this instance.
			SetStyle(ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, true);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		#endregion
	}
}
