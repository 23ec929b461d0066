/*
 * Presents seven buttons for choosing how a chart picture is placed, and reports the choice. Top,
 * Bottom, Left, Right and Centered sit inside panel1, while Tiled and Stretched sit directly on
 * the control. The constructor tags each button with its PicturePutStyle value, and every button
 * shares one click handler. That handler copies the tag into PictureAlign, raises Picked, and
 * closes the drop-down that hosts the control, if there is one.
 */
using System;

using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Globalization;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	/// <summary>
	/// Summary description for PicturePutPicker.
	/// </summary>
	class PicturePutPicker : UserControl
	{
		private FlatButton buttonLeft;
		private FlatButton buttonRight;
		private Panel panel1;
		private FlatButton buttonTop;
		private FlatButton buttonBottom;
		private FlatButton buttonStretched;
		private FlatButton buttonTiled;
		private FlatButton buttonCentered;
		private ToolTip toolTip1;

        public event EventHandler Picked;

        /// <summary>
        /// Holds Centered until a button is clicked, so a reader of PictureAlign sees Centered if
        /// nothing has been picked yet.
        /// </summary>
        public GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle PictureAlign = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle.Centered;
		private System.ComponentModel.IContainer components;

		public PicturePutPicker()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
			// This runs after InitializeComponent, so it replaces the font that was loaded from
			// resources for the control itself.
			Font = DefaultFontFactory.DefaultWinFormsFont;

			// This must follow InitializeComponent, because the buttons and toolTip1 only exist
			// from that point and their resource text is overwritten here.
			LocalizeComponent();

			// button_Click unboxes Tag as a PicturePutStyle, so any button wired to that handler
			// needs one of these tags.
			buttonBottom.Tag = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle.Bottom;
			buttonTop.Tag = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle.Top;
			buttonLeft.Tag = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle.Left;
			buttonRight.Tag = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle.Right;
			buttonCentered.Tag = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle.Centered;
			buttonStretched.Tag = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle.Stretched;
			buttonTiled.Tag = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle.Tiled;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the components container is released here, and toolTip1 is registered in it.
			if( disposing )
			{
				if(components != null)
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
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PicturePutPicker));
            this.buttonTop = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
            this.buttonBottom = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
            this.buttonLeft = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
            this.buttonRight = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
            this.buttonStretched = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
            this.buttonTiled = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
            this.buttonCentered = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonTop
            // 
            this.buttonTop.AccessibleDescription = resources.GetString("buttonTop.AccessibleDescription");
            this.buttonTop.AccessibleName = resources.GetString("buttonTop.AccessibleName");
            this.buttonTop.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonTop.Anchor")));
            this.buttonTop.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonTop.BackgroundImage")));
            this.buttonTop.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonTop.Dock")));
            this.buttonTop.Enabled = ((bool)(resources.GetObject("buttonTop.Enabled")));
            this.buttonTop.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonTop.FlatStyle")));
            this.buttonTop.Font = GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.DefaultWinFormsFont;
            this.buttonTop.Image = ((System.Drawing.Image)(resources.GetObject("buttonTop.Image")));
            this.buttonTop.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonTop.ImageAlign")));
            this.buttonTop.ImageIndex = ((int)(resources.GetObject("buttonTop.ImageIndex")));
            this.buttonTop.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonTop.ImeMode")));
            this.buttonTop.Location = ((System.Drawing.Point)(resources.GetObject("buttonTop.Location")));
            this.buttonTop.Name = "buttonTop";
            this.buttonTop.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonTop.RightToLeft")));
            this.buttonTop.Size = ((System.Drawing.Size)(resources.GetObject("buttonTop.Size")));
            this.buttonTop.TabIndex = ((int)(resources.GetObject("buttonTop.TabIndex")));
            this.buttonTop.Text = resources.GetString("buttonTop.Text");
            this.buttonTop.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonTop.TextAlign")));
            this.toolTip1.SetToolTip(this.buttonTop, resources.GetString("buttonTop.ToolTip"));
            this.buttonTop.Visible = ((bool)(resources.GetObject("buttonTop.Visible")));
            this.buttonTop.Click += new System.EventHandler(this.button_Click);
            // 
            // buttonBottom
            // 
            this.buttonBottom.AccessibleDescription = resources.GetString("buttonBottom.AccessibleDescription");
            this.buttonBottom.AccessibleName = resources.GetString("buttonBottom.AccessibleName");
            this.buttonBottom.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonBottom.Anchor")));
            this.buttonBottom.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonBottom.BackgroundImage")));
            this.buttonBottom.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonBottom.Dock")));
            this.buttonBottom.Enabled = ((bool)(resources.GetObject("buttonBottom.Enabled")));
            this.buttonBottom.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonBottom.FlatStyle")));
            this.buttonBottom.Font = GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.DefaultWinFormsFont;
            this.buttonBottom.Image = ((System.Drawing.Image)(resources.GetObject("buttonBottom.Image")));
            this.buttonBottom.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonBottom.ImageAlign")));
            this.buttonBottom.ImageIndex = ((int)(resources.GetObject("buttonBottom.ImageIndex")));
            this.buttonBottom.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonBottom.ImeMode")));
            this.buttonBottom.Location = ((System.Drawing.Point)(resources.GetObject("buttonBottom.Location")));
            this.buttonBottom.Name = "buttonBottom";
            this.buttonBottom.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonBottom.RightToLeft")));
            this.buttonBottom.Size = ((System.Drawing.Size)(resources.GetObject("buttonBottom.Size")));
            this.buttonBottom.TabIndex = ((int)(resources.GetObject("buttonBottom.TabIndex")));
            this.buttonBottom.Text = resources.GetString("buttonBottom.Text");
            this.buttonBottom.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonBottom.TextAlign")));
            this.toolTip1.SetToolTip(this.buttonBottom, resources.GetString("buttonBottom.ToolTip"));
            this.buttonBottom.Visible = ((bool)(resources.GetObject("buttonBottom.Visible")));
            this.buttonBottom.Click += new System.EventHandler(this.button_Click);
            // 
            // buttonLeft
            // 
            this.buttonLeft.AccessibleDescription = resources.GetString("buttonLeft.AccessibleDescription");
            this.buttonLeft.AccessibleName = resources.GetString("buttonLeft.AccessibleName");
            this.buttonLeft.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonLeft.Anchor")));
            this.buttonLeft.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonLeft.BackgroundImage")));
            this.buttonLeft.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonLeft.Dock")));
            this.buttonLeft.Enabled = ((bool)(resources.GetObject("buttonLeft.Enabled")));
            this.buttonLeft.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonLeft.FlatStyle")));
            this.buttonLeft.Font = GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.DefaultWinFormsFont;
            this.buttonLeft.Image = ((System.Drawing.Image)(resources.GetObject("buttonLeft.Image")));
            this.buttonLeft.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonLeft.ImageAlign")));
            this.buttonLeft.ImageIndex = ((int)(resources.GetObject("buttonLeft.ImageIndex")));
            this.buttonLeft.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonLeft.ImeMode")));
            this.buttonLeft.Location = ((System.Drawing.Point)(resources.GetObject("buttonLeft.Location")));
            this.buttonLeft.Name = "buttonLeft";
            this.buttonLeft.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonLeft.RightToLeft")));
            this.buttonLeft.Size = ((System.Drawing.Size)(resources.GetObject("buttonLeft.Size")));
            this.buttonLeft.TabIndex = ((int)(resources.GetObject("buttonLeft.TabIndex")));
            this.buttonLeft.Text = resources.GetString("buttonLeft.Text");
            this.buttonLeft.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonLeft.TextAlign")));
            this.toolTip1.SetToolTip(this.buttonLeft, resources.GetString("buttonLeft.ToolTip"));
            this.buttonLeft.Visible = ((bool)(resources.GetObject("buttonLeft.Visible")));
            this.buttonLeft.Click += new System.EventHandler(this.button_Click);
            // 
            // buttonRight
            // 
            this.buttonRight.AccessibleDescription = resources.GetString("buttonRight.AccessibleDescription");
            this.buttonRight.AccessibleName = resources.GetString("buttonRight.AccessibleName");
            this.buttonRight.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonRight.Anchor")));
            this.buttonRight.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonRight.BackgroundImage")));
            this.buttonRight.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonRight.Dock")));
            this.buttonRight.Enabled = ((bool)(resources.GetObject("buttonRight.Enabled")));
            this.buttonRight.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonRight.FlatStyle")));
            this.buttonRight.Font = GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.DefaultWinFormsFont;
            this.buttonRight.Image = ((System.Drawing.Image)(resources.GetObject("buttonRight.Image")));
            this.buttonRight.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonRight.ImageAlign")));
            this.buttonRight.ImageIndex = ((int)(resources.GetObject("buttonRight.ImageIndex")));
            this.buttonRight.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonRight.ImeMode")));
            this.buttonRight.Location = ((System.Drawing.Point)(resources.GetObject("buttonRight.Location")));
            this.buttonRight.Name = "buttonRight";
            this.buttonRight.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonRight.RightToLeft")));
            this.buttonRight.Size = ((System.Drawing.Size)(resources.GetObject("buttonRight.Size")));
            this.buttonRight.TabIndex = ((int)(resources.GetObject("buttonRight.TabIndex")));
            this.buttonRight.Text = resources.GetString("buttonRight.Text");
            this.buttonRight.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonRight.TextAlign")));
            this.toolTip1.SetToolTip(this.buttonRight, resources.GetString("buttonRight.ToolTip"));
            this.buttonRight.Visible = ((bool)(resources.GetObject("buttonRight.Visible")));
            this.buttonRight.Click += new System.EventHandler(this.button_Click);
            // 
            // buttonStretched
            // 
            this.buttonStretched.AccessibleDescription = resources.GetString("buttonStretched.AccessibleDescription");
            this.buttonStretched.AccessibleName = resources.GetString("buttonStretched.AccessibleName");
            this.buttonStretched.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonStretched.Anchor")));
            this.buttonStretched.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonStretched.BackgroundImage")));
            this.buttonStretched.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonStretched.Dock")));
            this.buttonStretched.Enabled = ((bool)(resources.GetObject("buttonStretched.Enabled")));
            this.buttonStretched.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonStretched.FlatStyle")));
            this.buttonStretched.Font = GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.DefaultWinFormsFont;
            this.buttonStretched.Image = ((System.Drawing.Image)(resources.GetObject("buttonStretched.Image")));
            this.buttonStretched.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonStretched.ImageAlign")));
            this.buttonStretched.ImageIndex = ((int)(resources.GetObject("buttonStretched.ImageIndex")));
            this.buttonStretched.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonStretched.ImeMode")));
            this.buttonStretched.Location = ((System.Drawing.Point)(resources.GetObject("buttonStretched.Location")));
            this.buttonStretched.Name = "buttonStretched";
            this.buttonStretched.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonStretched.RightToLeft")));
            this.buttonStretched.Size = ((System.Drawing.Size)(resources.GetObject("buttonStretched.Size")));
            this.buttonStretched.TabIndex = ((int)(resources.GetObject("buttonStretched.TabIndex")));
            this.buttonStretched.Text = resources.GetString("buttonStretched.Text");
            this.buttonStretched.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonStretched.TextAlign")));
            this.toolTip1.SetToolTip(this.buttonStretched, resources.GetString("buttonStretched.ToolTip"));
            this.buttonStretched.Visible = ((bool)(resources.GetObject("buttonStretched.Visible")));
            this.buttonStretched.Click += new System.EventHandler(this.button_Click);
            // 
            // buttonTiled
            // 
            this.buttonTiled.AccessibleDescription = resources.GetString("buttonTiled.AccessibleDescription");
            this.buttonTiled.AccessibleName = resources.GetString("buttonTiled.AccessibleName");
            this.buttonTiled.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonTiled.Anchor")));
            this.buttonTiled.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonTiled.BackgroundImage")));
            this.buttonTiled.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonTiled.Dock")));
            this.buttonTiled.Enabled = ((bool)(resources.GetObject("buttonTiled.Enabled")));
            this.buttonTiled.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonTiled.FlatStyle")));
            this.buttonTiled.Font = GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.DefaultWinFormsFont;
            this.buttonTiled.Image = ((System.Drawing.Image)(resources.GetObject("buttonTiled.Image")));
            this.buttonTiled.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonTiled.ImageAlign")));
            this.buttonTiled.ImageIndex = ((int)(resources.GetObject("buttonTiled.ImageIndex")));
            this.buttonTiled.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonTiled.ImeMode")));
            this.buttonTiled.Location = ((System.Drawing.Point)(resources.GetObject("buttonTiled.Location")));
            this.buttonTiled.Name = "buttonTiled";
            this.buttonTiled.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonTiled.RightToLeft")));
            this.buttonTiled.Size = ((System.Drawing.Size)(resources.GetObject("buttonTiled.Size")));
            this.buttonTiled.TabIndex = ((int)(resources.GetObject("buttonTiled.TabIndex")));
            this.buttonTiled.Text = resources.GetString("buttonTiled.Text");
            this.buttonTiled.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonTiled.TextAlign")));
            this.toolTip1.SetToolTip(this.buttonTiled, resources.GetString("buttonTiled.ToolTip"));
            this.buttonTiled.Visible = ((bool)(resources.GetObject("buttonTiled.Visible")));
            this.buttonTiled.Click += new System.EventHandler(this.button_Click);
            // 
            // buttonCentered
            // 
            this.buttonCentered.AccessibleDescription = resources.GetString("buttonCentered.AccessibleDescription");
            this.buttonCentered.AccessibleName = resources.GetString("buttonCentered.AccessibleName");
            this.buttonCentered.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonCentered.Anchor")));
            this.buttonCentered.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonCentered.BackgroundImage")));
            this.buttonCentered.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonCentered.Dock")));
            this.buttonCentered.Enabled = ((bool)(resources.GetObject("buttonCentered.Enabled")));
            this.buttonCentered.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonCentered.FlatStyle")));
            this.buttonCentered.Font = GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.DefaultWinFormsFont;
            this.buttonCentered.Image = ((System.Drawing.Image)(resources.GetObject("buttonCentered.Image")));
            this.buttonCentered.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonCentered.ImageAlign")));
            this.buttonCentered.ImageIndex = ((int)(resources.GetObject("buttonCentered.ImageIndex")));
            this.buttonCentered.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonCentered.ImeMode")));
            this.buttonCentered.Location = ((System.Drawing.Point)(resources.GetObject("buttonCentered.Location")));
            this.buttonCentered.Name = "buttonCentered";
            this.buttonCentered.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonCentered.RightToLeft")));
            this.buttonCentered.Size = ((System.Drawing.Size)(resources.GetObject("buttonCentered.Size")));
            this.buttonCentered.TabIndex = ((int)(resources.GetObject("buttonCentered.TabIndex")));
            this.buttonCentered.Text = resources.GetString("buttonCentered.Text");
            this.buttonCentered.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonCentered.TextAlign")));
            this.toolTip1.SetToolTip(this.buttonCentered, resources.GetString("buttonCentered.ToolTip"));
            this.buttonCentered.Visible = ((bool)(resources.GetObject("buttonCentered.Visible")));
            this.buttonCentered.Click += new System.EventHandler(this.button_Click);
            // 
            // panel1
            // 
            this.panel1.AccessibleDescription = resources.GetString("panel1.AccessibleDescription");
            this.panel1.AccessibleName = resources.GetString("panel1.AccessibleName");
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("panel1.Anchor")));
            this.panel1.AutoScroll = ((bool)(resources.GetObject("panel1.AutoScroll")));
            this.panel1.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("panel1.AutoScrollMargin")));
            this.panel1.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("panel1.AutoScrollMinSize")));
            this.panel1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel1.BackgroundImage")));
            this.panel1.Controls.Add(this.buttonCentered);
            this.panel1.Controls.Add(this.buttonRight);
            this.panel1.Controls.Add(this.buttonLeft);
            this.panel1.Controls.Add(this.buttonBottom);
            this.panel1.Controls.Add(this.buttonTop);
            this.panel1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("panel1.Dock")));
            this.panel1.Enabled = ((bool)(resources.GetObject("panel1.Enabled")));
            this.panel1.Font = GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.DefaultWinFormsFont;
            this.panel1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("panel1.ImeMode")));
            this.panel1.Location = ((System.Drawing.Point)(resources.GetObject("panel1.Location")));
            this.panel1.Name = "panel1";
            this.panel1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("panel1.RightToLeft")));
            this.panel1.Size = ((System.Drawing.Size)(resources.GetObject("panel1.Size")));
            this.panel1.TabIndex = ((int)(resources.GetObject("panel1.TabIndex")));
            this.panel1.Text = resources.GetString("panel1.Text");
            this.toolTip1.SetToolTip(this.panel1, resources.GetString("panel1.ToolTip"));
            this.panel1.Visible = ((bool)(resources.GetObject("panel1.Visible")));
            // 
            // PicturePutPicker
            // 
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScaleDimensions = ((System.Drawing.SizeF)(resources.GetObject("$this.AutoScaleDimensions")));
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.buttonTiled);
            this.Controls.Add(this.buttonStretched);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "PicturePutPicker";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
            this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Only Tiled and Stretched receive caption text; the five positional buttons get tooltips
        /// alone.
        /// </summary>
        private void LocalizeComponent()
        {
            buttonTiled.Text = strings.PicturePutPickerButtonTiledText;
            buttonStretched.Text = strings.PicturePutPickerButtonStretchedText;
            toolTip1.SetToolTip(buttonBottom, strings.PicturePutPickerButtonBottomToolTip);
            toolTip1.SetToolTip(buttonCentered, strings.PicturePutPickerButtonCenteredToolTip);
            toolTip1.SetToolTip(buttonLeft, strings.PicturePutPickerButtonLeftToolTip);
            toolTip1.SetToolTip(buttonRight, strings.PicturePutPickerButtonRightToolTip);
            toolTip1.SetToolTip(buttonTop, strings.PicturePutPickerButtonTopToolTip);
        }

		
        void button_Click(object sender, System.EventArgs e)
		{
			Button button = sender as Button;
			PictureAlign = (GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle) button.Tag;
            // Picked is raised with null EventArgs, so a handler reads the chosen style from the
            // sender's PictureAlign.
            if(Picked != null)
                Picked(this,null);
            // When the picker is hosted in a drop-down, a pick closes that drop-down right away.
            if(this.Parent is ToolStripDropDown)
                ((ToolStripDropDown)this.Parent).Close();
		}
	}
}
