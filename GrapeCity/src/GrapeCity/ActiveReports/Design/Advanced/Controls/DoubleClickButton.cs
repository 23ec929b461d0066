using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    using NotSelectableButton = GrapeCity.ActiveReports.Advanced.Win.Controls.NotSelectableButton;
	/// <summary>
	/// Contains a button which lets you generate the double click events.
	/// </summary>
	internal class DoubleClickButton : NotSelectableButton
	{
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// DoubleClickButton constructor. Initializes DoubleClickButton controls.
		/// </summary>
		public DoubleClickButton()
		{
			InitializeComponent();
			// With both styles, a second quick click raises DoubleClick; without
			// StandardDoubleClick it would raise only Click again.
			this.SetStyle(ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, true);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
	}
}
