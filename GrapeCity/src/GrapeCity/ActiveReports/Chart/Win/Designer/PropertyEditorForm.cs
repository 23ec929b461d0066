/*
 * A sizable tool window that wraps a PropertyGrid. Callers set SelectedObject to show and edit an
 * object's properties. The close button is also the CancelButton, so Escape closes the form too.
 * After InitializeComponent, the constructor applies the default WinForms font and localized
 * caption and button text, replacing the values loaded from resources.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Globalization;

namespace GrapeCity.ActiveReports.Chart.Win.Designer
{
	/// <summary>
	/// Property editor with fixed font
	/// </summary>
	internal class PropertyEditorForm : Form
	{
        private Panel panel1;
        private PropertyGrid propertyGrid1;
        private Controls.FlatButton buttonClose;
        private System.ComponentModel.Container components;

		public PropertyEditorForm()
		{
			InitializeComponent();
		    Font = DefaultFontFactory.DefaultWinFormsFont;
			buttonClose.Text = strings.PropertyEditorCloseButton;
			Text = strings.PropertyEditorCaption;
        }

		/// <summary>
		/// Sets selected object in an associated PropertyGrid Control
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager (typeof(PropertyEditorForm));
            panel1 = new Panel();
            buttonClose = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
            propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            panel1.SuspendLayout();
            SuspendLayout();
            //
            // panel1
            // 
            panel1.AccessibleDescription = resources.GetString("panel1.AccessibleDescription");
            panel1.AccessibleName = resources.GetString("panel1.AccessibleName");
            panel1.Anchor = ((AnchorStyles)(resources.GetObject("panel1.Anchor")));
            panel1.AutoScroll = ((bool)(resources.GetObject("panel1.AutoScroll")));
            panel1.AutoScrollMargin = ((Size)(resources.GetObject("panel1.AutoScrollMargin")));
            panel1.AutoScrollMinSize = ((Size)(resources.GetObject("panel1.AutoScrollMinSize")));
            panel1.BackgroundImage = ((Image)(resources.GetObject("panel1.BackgroundImage")));
            panel1.Controls.Add(buttonClose);
            panel1.Dock = ((DockStyle)(resources.GetObject("panel1.Dock")));
            panel1.Enabled = ((bool)(resources.GetObject("panel1.Enabled")));
            panel1.Font = DefaultFontFactory.DefaultWinFormsFont;
            panel1.ImeMode = ((ImeMode)(resources.GetObject("panel1.ImeMode")));
            panel1.Location = ((System.Drawing.Point)(resources.GetObject("panel1.Location")));
            panel1.Name = "panel1";
            panel1.RightToLeft = ((RightToLeft)(resources.GetObject("panel1.RightToLeft")));
            panel1.Size = ((Size)(resources.GetObject("panel1.Size")));
            panel1.TabIndex = ((int)(resources.GetObject("panel1.TabIndex")));
            panel1.Text = resources.GetString("panel1.Text");
            panel1.Visible = ((bool)(resources.GetObject("panel1.Visible")));
            // 
            // buttonClose
            // 
            buttonClose.AccessibleDescription = resources.GetString("buttonClose.AccessibleDescription");
            buttonClose.AccessibleName = resources.GetString("buttonClose.AccessibleName");
            buttonClose.Anchor = ((AnchorStyles)(resources.GetObject("buttonClose.Anchor")));
            buttonClose.BackgroundImage = ((Image)(resources.GetObject("buttonClose.BackgroundImage")));
            buttonClose.DialogResult = DialogResult.Cancel;
            buttonClose.Dock = ((DockStyle)(resources.GetObject("buttonClose.Dock")));
            buttonClose.Enabled = ((bool)(resources.GetObject("buttonClose.Enabled")));
            buttonClose.FlatStyle = ((FlatStyle)(resources.GetObject("buttonClose.FlatStyle")));
            buttonClose.Font = DefaultFontFactory.DefaultWinFormsFont;
            buttonClose.Image = ((Image)(resources.GetObject("buttonClose.Image")));
            buttonClose.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonClose.ImageAlign")));
            buttonClose.ImageIndex = ((int)(resources.GetObject("buttonClose.ImageIndex")));
            buttonClose.ImeMode = ((ImeMode)(resources.GetObject("buttonClose.ImeMode")));
            buttonClose.Location = ((System.Drawing.Point)(resources.GetObject("buttonClose.Location")));
            buttonClose.Name = "buttonClose";
            buttonClose.RightToLeft = ((RightToLeft)(resources.GetObject("buttonClose.RightToLeft")));
            buttonClose.Size = ((Size)(resources.GetObject("buttonClose.Size")));
            buttonClose.TabIndex = ((int)(resources.GetObject("buttonClose.TabIndex")));
            buttonClose.Text = resources.GetString("buttonClose.Text");
            buttonClose.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonClose.TextAlign")));
            buttonClose.Visible = ((bool)(resources.GetObject("buttonClose.Visible")));
            buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // propertyGrid1
            // 
            propertyGrid1.AccessibleDescription = resources.GetString("propertyGrid1.AccessibleDescription");
            propertyGrid1.AccessibleName = resources.GetString("propertyGrid1.AccessibleName");
            propertyGrid1.Anchor = ((AnchorStyles)(resources.GetObject("propertyGrid1.Anchor")));
            propertyGrid1.BackgroundImage = ((Image)(resources.GetObject("propertyGrid1.BackgroundImage")));
            propertyGrid1.CommandsBackColor = System.Drawing.Color.AliceBlue;
            propertyGrid1.CommandsVisibleIfAvailable = true;
            propertyGrid1.Dock = ((DockStyle)(resources.GetObject("propertyGrid1.Dock")));
            propertyGrid1.Enabled = ((bool)(resources.GetObject("propertyGrid1.Enabled")));
            propertyGrid1.Font = DefaultFontFactory.DefaultWinFormsFont;
            propertyGrid1.HelpBackColor = System.Drawing.Color.AliceBlue;
            propertyGrid1.HelpVisible = ((bool)(resources.GetObject("propertyGrid1.HelpVisible")));
            propertyGrid1.ImeMode = ((ImeMode)(resources.GetObject("propertyGrid1.ImeMode")));
            propertyGrid1.LargeButtons = false;
            propertyGrid1.LineColor = System.Drawing.SystemColors.ScrollBar;
            propertyGrid1.Location = ((System.Drawing.Point)(resources.GetObject("propertyGrid1.Location")));
            propertyGrid1.Name = "propertyGrid1";
            propertyGrid1.RightToLeft = ((RightToLeft)(resources.GetObject("propertyGrid1.RightToLeft")));
            propertyGrid1.Size = ((Size)(resources.GetObject("propertyGrid1.Size")));
            propertyGrid1.TabIndex = ((int)(resources.GetObject("propertyGrid1.TabIndex")));
            propertyGrid1.Text = resources.GetString("propertyGrid1.Text");
            propertyGrid1.ViewBackColor = System.Drawing.SystemColors.Window;
            propertyGrid1.ViewForeColor = System.Drawing.SystemColors.WindowText;
            propertyGrid1.Visible = ((bool)(resources.GetObject("propertyGrid1.Visible")));
            // 
            // PropertyEditorForm
            // 
            AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            AutoScaleDimensions = ((System.Drawing.SizeF)(resources.GetObject("$this.AutoScaleDimensions")));
            AutoScaleBaseSize = ((Size)(resources.GetObject("$this.AutoScaleBaseSize")));
            AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            AutoScrollMargin = ((Size)(resources.GetObject("$this.AutoScrollMargin")));
            AutoScrollMinSize = ((Size)(resources.GetObject("$this.AutoScrollMinSize")));
            BackColor = System.Drawing.Color.AliceBlue;
            BackgroundImage = ((Image)(resources.GetObject("$this.BackgroundImage")));
            CancelButton = buttonClose;
            ClientSize = ((Size)(resources.GetObject("$this.ClientSize")));
            Controls.Add(propertyGrid1);
            Controls.Add(panel1);
            Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            ImeMode = ((ImeMode)(resources.GetObject("$this.ImeMode")));
            Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            MaximumSize = ((Size)(resources.GetObject("$this.MaximumSize")));
            MinimumSize = ((Size)(resources.GetObject("$this.MinimumSize")));
            Name = "PropertyEditorForm";
            RightToLeft = ((RightToLeft)(resources.GetObject("$this.RightToLeft")));
            ShowInTaskbar = false;
            StartPosition = ((FormStartPosition)(resources.GetObject("$this.StartPosition")));
            Text = resources.GetString("$this.Text");
            panel1.ResumeLayout(false);
            ResumeLayout(false);

        }
		#endregion

		#region Private members
		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			// The button's DialogResult only ends a modal dialog, so Close is called explicitly so
			// that the form also closes when shown modeless.
			this.Close();
		}
		#endregion
	}
}
