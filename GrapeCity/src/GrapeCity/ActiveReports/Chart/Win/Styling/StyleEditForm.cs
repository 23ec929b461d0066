/*
 * Shows the style names StyleManager holds for a type, minus the default item, and lets the user
 * delete them. Removing an item only changes the list; the accept button then removes from
 * StyleManager every name missing from the list, and cancel closes without changing anything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Chart.Design;
using GrapeCity.ActiveReports.Chart.Styling;
using GrapeCity.ActiveReports.Chart.Win.Styling;
using GrapeCity.ActiveReports.Chart.Win.Globalization;

namespace GrapeCity.ActiveReports.Chart.Win.Styling
{
	/// <summary>
	/// Summary description for StyleEditForm.
	/// </summary>
	internal sealed class StyleEditForm : Form
	{
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.Button button3;
		private readonly Type type;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private StyleEditForm()
		{
			InitializeComponent();
			// The font is set after InitializeComponent, and the localized strings then replace
			// the texts applied from resources.
			Font = DefaultFontFactory.DefaultWinFormsFont;
			LocalizeComponent();
		}

		private void LocalizeComponent()
		{
			Text = strings.StyleEditForm_Text;
			button1.Text = strings.StyleEditForm_button1;
			button2.Text = strings.StyleEditForm_button2;
			button3.Text = strings.StyleEditForm_button3;
		}

		public StyleEditForm(Type type) : this()
		{
			this.type = type;
			this.listBox1.Items.Clear();
			foreach (object styleName in StyleManager.GetNames(type.Name))
			{
				// Skipping the default item keeps it out of the list, so it can never be removed.
				if (styleName as string == StyleManager.ItemDefault)
					continue;
				this.listBox1.Items.Add(styleName);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StyleEditForm));
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.button3 = new System.Windows.Forms.Button();
			this.SuspendLayout();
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
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Name = "button2";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// listBox1
			// 
			resources.ApplyResources(this.listBox1, "listBox1");
			this.listBox1.Name = "listBox1";
			// 
			// button3
			// 
			resources.ApplyResources(this.button3, "button3");
			this.button3.Name = "button3";
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// StyleEditForm
			// 
			this.AcceptButton = this.button1;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = this.button2;
			this.ControlBox = false;
			this.Controls.Add(this.button3);
			this.Controls.Add(this.listBox1);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StyleEditForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.TopMost = true;
			this.ResumeLayout(false);

		}
		#endregion

		private void button1_Click(object sender, System.EventArgs e)
		{
			// Reads the names again rather than caching them. For example, with names A, B and the
			// default, if the user removed B, only RemoveValue(type, "B") runs.
			var styleNames = StyleManager.GetNames(type.Name);
			foreach (object item in styleNames)
			{
				if (item as string == StyleManager.ItemDefault)
					continue;
				if (!this.listBox1.Items.Contains(item))
					StyleManager.RemoveValue(this.type, (string)item);
			}
			this.Close();
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void button3_Click(object sender, System.EventArgs e)
		{
			// With nothing selected, the click does nothing.
			if (null != this.listBox1.SelectedItem)
				this.listBox1.Items.Remove(this.listBox1.SelectedItem);
		}
	}
}
