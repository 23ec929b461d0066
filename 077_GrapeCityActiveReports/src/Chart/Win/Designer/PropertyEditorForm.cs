/*
 * A tool-window dialog that shows a PropertyGrid for whatever object the caller assigns through
 * SelectedObject, so its properties can be edited in place. The close button carries
 * DialogResult.Cancel and is also the form's CancelButton, so both Escape and the button close the
 * dialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.Chart.Win.Designer
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	internal class PropertyEditorForm : Form
	{
		private Panel panel1;
		private PropertyGrid propertyGrid1;
		private Controls.FlatButton buttonClose;
		private System.ComponentModel.Container components = null;

		public PropertyEditorForm()
		{
			InitializeComponent();
			this.Font = DefaultFontFactory.DefaultWinFormsFont;
			this.buttonClose.Text = Globalization.strings.PropertyEditorFormButtonCloseText;
			this.Text = Globalization.strings.PropertyEditorFormText;
		}

		/// <summary>
		/// Passes straight through to the grid, and assigning a new object replaces what the grid
		/// displays.
		/// </summary>
		public object SelectedObject
		{
			get
			{
				return propertyGrid1.SelectedObject;
			}
			set
			{
				propertyGrid1.SelectedObject = value;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyEditorForm));
			this.panel1 = new System.Windows.Forms.Panel();
			this.buttonClose = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
			this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.buttonClose);
			this.panel1.Font = DefaultFontFactory.DefaultWinFormsFont;
			this.panel1.Name = "panel1";
			// 
			// buttonClose
			// 
			resources.ApplyResources(this.buttonClose, "buttonClose");
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.Font = DefaultFontFactory.DefaultWinFormsFont;
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// propertyGrid1
			// 
			resources.ApplyResources(this.propertyGrid1, "propertyGrid1");
			this.propertyGrid1.CommandsBackColor = System.Drawing.Color.AliceBlue;
			this.propertyGrid1.CommandsVisibleIfAvailable = true;
			this.propertyGrid1.Font = DefaultFontFactory.DefaultWinFormsFont;
			this.propertyGrid1.HelpBackColor = System.Drawing.Color.AliceBlue;
			this.propertyGrid1.LargeButtons = false;
			this.propertyGrid1.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.propertyGrid1.Name = "propertyGrid1";
			this.propertyGrid1.ViewBackColor = System.Drawing.SystemColors.Window;
			this.propertyGrid1.ViewForeColor = System.Drawing.SystemColors.WindowText;
			// 
			// PropertyEditorForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScaleDimensions = ((System.Drawing.SizeF)(resources.GetObject("$this.AutoScaleDimensions")));
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.buttonClose;
			this.BackColor = System.Drawing.Color.AliceBlue;
			this.Controls.Add(this.propertyGrid1);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "PropertyEditorForm";
			this.ShowInTaskbar = false;
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion 

		private 
			void buttonClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
