/*
 * Modal dialog that asks for a new style name. OK copies the text box into NameFormResult and
 * closes. Cancel sets the result to an empty string, and callers treat an empty string as no name.
 * Validation keeps focus in the text box while it is blank or only whitespace.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Chart.Win.Globalization;

namespace GrapeCity.ActiveReports.Chart.Win.Styling
{
	/// <summary>
	/// Dialog that asks for the name of a new style.
	/// </summary>
	internal sealed class StyleNameForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		/// <summary>
		/// Stays null until one of the two buttons is clicked.
		/// </summary>
		private string myResult;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private System.ComponentModel.IContainer components;

		public string NameFormResult
		{
			get { return myResult; }
		}

		public StyleNameForm()
		{
			
			InitializeComponent();
			// Set after InitializeComponent so it overrides any font applied from resources.
			Font = DefaultFontFactory.DefaultWinFormsFont; 
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StyleNameForm));
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			resources.ApplyResources(this.textBox1, "textBox1");
			this.textBox1.Name = "textBox1";
			this.textBox1.Validating += new System.ComponentModel.CancelEventHandler(this.textBox1_Validating);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// button1
			// 
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			resources.ApplyResources(this.button2, "button2");
			this.button2.CausesValidation = false;
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Name = "button2";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			resources.ApplyResources(this.errorProvider, "errorProvider");
			// 
			// StyleNameForm
			// 
			this.AcceptButton = this.button1;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.button2;
			this.ControlBox = false;
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StyleNameForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void button1_Click(object sender, EventArgs e)
		{
			// The text is returned untrimmed: " Blue " passes validation and comes back with its
			// spaces.
			myResult = textBox1.Text;
			Close();
		}

		private void button2_Click(object sender, EventArgs e)
		{
			// Cancel has CausesValidation off, so it closes even when the box is empty.
			myResult = string.Empty;
			Close();
		}

		private void textBox1_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancelling the event keeps focus in the text box, so a blank or whitespace-only name
			// cannot reach OK.
			if (textBox1.Text.Trim().Length == 0  )
			{
				errorProvider.SetError( sender as Control, string.Format( strings.StyleEditor_EmptyString, textBox1.Text ) );
				e.Cancel = true;
				return;
			}

			// An empty message clears any error icon left by an earlier failed check.
			errorProvider.SetError(sender as Control, string.Empty);
		}
	}
}
