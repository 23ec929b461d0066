/*
 * Provides a form that hosts one control as drop-down content. AttachControl must be called first;
 * DoDropDown does nothing until a control is attached. A StyleEditorControl is shown modally with
 * the OK panel visible. Any other control is shown modeless, and DoDropDown then pumps messages
 * until the form hides, so it still blocks its caller. The form closes on Tab, Escape, OK,
 * IClosable.OnClose, or, when modeless, on losing activation.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	/// <summary>
	/// Container for drop down content
	/// </summary>
	internal class DropDownHost : Form, GrapeCity.ActiveReports.Chart.Win.Dpi.IClosable
	{
		private System.ComponentModel.Container components;
		private System.Windows.Forms.Panel panelCmds;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton buttonOK;
		/// <summary>
		/// While false, Dispose detaches the hosted control first, so disposing the form does not
		/// also dispose that control.
		/// </summary>
		private bool isComponentDisposable = false;
		/// <summary>
		/// Set only while a modeless drop-down is open, and exposed through HostOwner.
		/// </summary>
		protected IWin32Window hostOwner = null;
		private Control hostedControl = null;

		public DropDownHost()
		{
			InitializeComponent();

			this.BackColor = GrapeCity.ActiveReports.Chart.Win.Dpi.ChartColors.BackColor;
		}

		public System.Windows.Forms.IWin32Window HostOwner
		{
			get { return hostOwner; }
		}

		protected override void Dispose(bool disposing)
		{
			while (disposing)
			{
				while (!isComponentDisposable)
				{
					while (true)
					{
						if (hostedControl != null)
							this.Controls.Remove(hostedControl);

						break;
					}

					break;
				}

				while (true)
				{
					if (components != null)
						components.Dispose();

					break;
				}

				break;
			}

			base.Dispose(disposing);
		}

		public void AttachControl(Control control)
		{
			this.SuspendLayout();
			this.Controls.Add(control);
			// The client size is taken from the control before it is docked to fill, so the form
			// adopts the control's own size.
			ClientSize = control.Size;
			control.Dock = DockStyle.Fill;
			control.Visible = true;
			control.BackColor = GrapeCity.ActiveReports.Chart.Win.Dpi.ChartColors.BackColor;
			this.ResumeLayout(true);

			hostedControl = control;
		}

		public void DoDropDown(IWin32Window owner)
		{
			if (hostedControl == null)
				return;

			// Only the style editor gets the OK button panel and a modal ShowDialog; other content
			// closes by deactivation or keys.
			bool isStyleEditor = (hostedControl is GrapeCity.ActiveReports.Chart.Win.Styling.StyleEditorControl);
			if (isStyleEditor)
			{
				panelCmds.Visible = true;
				ShowDialog(owner);
				return;
			}

			hostOwner = owner;
			Show(owner as System.Windows.Forms.Form);

			// Polls every 10 ms and processes pending messages, so the form stays responsive while
			// this call does not return until it is hidden.
			while (Visible)
			{
				System.Threading.Thread.Sleep(10);
				Application.DoEvents();
			}

			hostOwner = null;
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DropDownHost));
			this.panelCmds = new System.Windows.Forms.Panel();
			this.buttonOK = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
			this.panelCmds.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelCmds
			// 
			this.panelCmds.Controls.Add(this.buttonOK);
			resources.ApplyResources(this.panelCmds, "panelCmds");
			this.panelCmds.Name = "panelCmds";
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// DropDownHost
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.panelCmds);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.KeyPreview = true;
			this.Name = "DropDownHost";
			this.ControlBox = false;
			this.ShowInTaskbar = false;
			this.panelCmds.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		void GrapeCity.ActiveReports.Chart.Win.Dpi.IClosable.OnClose()
		{
			Close();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			while (true)
			{
				base.OnKeyDown(e);
				// Tab and Escape both close the form, ending the wait in DoDropDown.
				switch (e.KeyCode)
				{
					case Keys.Tab:
						Close();
						return;
					case Keys.Escape:
						Close();
						return;
				}
				break;
			}
		}

		protected override void OnDeactivate(EventArgs e)
		{
			while (true)
			{
				base.OnDeactivate(e);
				// A modeless drop-down closes as soon as another window takes focus; a modal one
				// stays open until closed explicitly.
				if (!Modal)
				{
					break;
				}

				return;
			}

			Close();
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
