/*
 * Lets the user pick a picture placement from seven buttons. The constructor builds the controls
 * from resources, then swaps in localized texts and tooltips, then gives each button a
 * PicturePutStyle Tag. A click copies that Tag into PictureAlign, raises Picked, and closes a
 * hosting ToolStripDropDown.
 */
using GrapeCity.ActiveReports.Chart.Graphics;
using System;
using System.Windows.Forms;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
    class PicturePutPicker: UserControl
    {
		FlatButton buttonLeft;
        FlatButton buttonRight;
        Panel panel1;
        FlatButton buttonTop;
        FlatButton buttonBottom;
        FlatButton buttonStretched;
        FlatButton buttonTiled;
        FlatButton buttonCentered;
        ToolTip toolTip1;
        System.ComponentModel.IContainer components;

        /// <summary>
        /// Raised from button_Click after PictureAlign is updated, with the picker as sender.
        /// </summary>
        public event EventHandler Picked;

		/// <summary>
		/// Stays Centered until a button is clicked.
		/// </summary>
		public PicturePutStyle PictureAlign = PicturePutStyle.Centered;
		public PicturePutPicker()
		{
			InitializeComponent();
            // Replaces the control font that InitializeComponent reads from resources.
            Font = DefaultFontFactory.DefaultWinFormsFont;
            // Runs after InitializeComponent so the localized texts and tooltips replace those
            // loaded from resources.
            LocalizeComponent();
			// Each Tag holds the style that button_Click copies into PictureAlign, so a new button
			// needs its Tag set here.
			buttonBottom.Tag = PicturePutStyle.Bottom;
			buttonTop.Tag = PicturePutStyle.Top;
			buttonLeft.Tag = PicturePutStyle.Left;
			buttonRight.Tag = PicturePutStyle.Right;
			buttonCentered.Tag = PicturePutStyle.Centered;
			buttonStretched.Tag = PicturePutStyle.Stretched;
			buttonTiled.Tag = PicturePutStyle.Tiled;
        }
		/// <summary>
		/// Disposing components also frees toolTip1, which was created inside that container.
		/// </summary>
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
		/// <summary>
		/// Every property comes from this type's resource manager, keyed by
		/// ResourceLoader.LookupData. The five position buttons live in panel1, while Tiled and
		/// Stretched sit directly on the control. Layout is suspended until all controls are added.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            global::System.Resources.ResourceManager resources = new global::System.Resources.ResourceManager(typeof(PicturePutPicker));
            this.buttonTop = new FlatButton();
            this.buttonBottom = new FlatButton();
            this.buttonLeft = new FlatButton();
            this.buttonRight = new FlatButton();
            this.buttonStretched = new FlatButton();
            this.buttonTiled = new FlatButton();
            this.buttonCentered = new FlatButton();
            this.panel1 = new Panel();
            this.toolTip1 = new ToolTip(this.components);
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            this.buttonTop.AccessibleDescription = resources.GetString(ResourceLoader.LookupData(48808));
            this.buttonTop.AccessibleName = resources.GetString(ResourceLoader.LookupData(48870));
            this.buttonTop.Anchor = (global::System.Windows.Forms.AnchorStyles)(resources.GetObject(ResourceLoader.LookupData(48944)));
            this.buttonTop.BackgroundImage = (global::System.Drawing.Image)(resources.GetObject(ResourceLoader.LookupData(48899)));
            this.buttonTop.Dock = (global::System.Windows.Forms.DockStyle)(resources.GetObject(ResourceLoader.LookupData(48962)));
            this.buttonTop.Enabled = ((bool)(resources.GetObject(ResourceLoader.LookupData(49066))));
            this.buttonTop.FlatStyle = (global::System.Windows.Forms.FlatStyle)(resources.GetObject(ResourceLoader.LookupData(49124)));
            this.buttonTop.Font = DefaultFontFactory.DefaultWinFormsFont;
            this.buttonTop.Image = (global::System.Drawing.Image)(resources.GetObject(ResourceLoader.LookupData(49098)));
            this.buttonTop.ImageAlign = (global::System.Drawing.ContentAlignment)(resources.GetObject(ResourceLoader.LookupData(48171)));
            this.buttonTop.ImageIndex = ((int)(resources.GetObject(ResourceLoader.LookupData(48229))));
            this.buttonTop.ImeMode = (global::System.Windows.Forms.ImeMode)(resources.GetObject(ResourceLoader.LookupData(48319)));
            this.buttonTop.Location = ((global::System.Drawing.Point)(resources.GetObject(ResourceLoader.LookupData(48263))));
            this.buttonTop.Name = ResourceLoader.LookupData(48340);
            this.buttonTop.RightToLeft = (global::System.Windows.Forms.RightToLeft)(resources.GetObject(ResourceLoader.LookupData(48439)));
            this.buttonTop.Size = ((global::System.Drawing.Size)(resources.GetObject(ResourceLoader.LookupData(48395))));
            this.buttonTop.TabIndex = ((int)(resources.GetObject(ResourceLoader.LookupData(48506))));
            this.buttonTop.Text = resources.GetString(ResourceLoader.LookupData(48564));
            this.buttonTop.TextAlign = (global::System.Drawing.ContentAlignment)(resources.GetObject(ResourceLoader.LookupData(48530)));
            this.toolTip1.SetToolTip(this.buttonTop, resources.GetString(ResourceLoader.LookupData(48609)));
            this.buttonTop.Visible = ((bool)(resources.GetObject(ResourceLoader.LookupData(47676))));
            this.buttonTop.Click += new System.EventHandler(this.button_Click);
            this.buttonBottom.AccessibleDescription = resources.GetString(ResourceLoader.LookupData(47624));
            this.buttonBottom.AccessibleName = resources.GetString(ResourceLoader.LookupData(47691));
            this.buttonBottom.Anchor = (global::System.Windows.Forms.AnchorStyles)(resources.GetObject(ResourceLoader.LookupData(47748)));
            this.buttonBottom.BackgroundImage = (global::System.Drawing.Image)(resources.GetObject(ResourceLoader.LookupData(47856)));
            this.buttonBottom.Dock = (global::System.Windows.Forms.DockStyle)(resources.GetObject(ResourceLoader.LookupData(47829)));
            this.buttonBottom.Enabled = ((bool)(resources.GetObject(ResourceLoader.LookupData(47815))));
            this.buttonBottom.FlatStyle = (global::System.Windows.Forms.FlatStyle)(resources.GetObject(ResourceLoader.LookupData(47932)));
            this.buttonBottom.Font = DefaultFontFactory.DefaultWinFormsFont;
            this.buttonBottom.Image = (global::System.Drawing.Image)(resources.GetObject(ResourceLoader.LookupData(47875)));
            this.buttonBottom.ImageAlign = (global::System.Drawing.ContentAlignment)(resources.GetObject(ResourceLoader.LookupData(47953)));
            this.buttonBottom.ImageIndex = ((int)(resources.GetObject(ResourceLoader.LookupData(48033))));
            this.buttonBottom.ImeMode = (global::System.Windows.Forms.ImeMode)(resources.GetObject(ResourceLoader.LookupData(48114)));
            this.buttonBottom.Location = ((global::System.Drawing.Point)(resources.GetObject(ResourceLoader.LookupData(48095))));
            this.buttonBottom.Name = ResourceLoader.LookupData(47145);
            this.buttonBottom.RightToLeft = (global::System.Windows.Forms.RightToLeft)(resources.GetObject(ResourceLoader.LookupData(47115)));
            this.buttonBottom.Size = ((global::System.Drawing.Size)(resources.GetObject(ResourceLoader.LookupData(47173))));
            this.buttonBottom.TabIndex = ((int)(resources.GetObject(ResourceLoader.LookupData(47276))));
            this.buttonBottom.Text = resources.GetString(ResourceLoader.LookupData(47358));
            this.buttonBottom.TextAlign = (global::System.Drawing.ContentAlignment)(resources.GetObject(ResourceLoader.LookupData(47296)));
            this.toolTip1.SetToolTip(this.buttonBottom, resources.GetString(ResourceLoader.LookupData(47361)));
            this.buttonBottom.Visible = ((bool)(resources.GetObject(ResourceLoader.LookupData(47449))));
            this.buttonBottom.Click += new System.EventHandler(this.button_Click);
            this.buttonLeft.AccessibleDescription = resources.GetString(ResourceLoader.LookupData(47529));
            this.buttonLeft.AccessibleName = resources.GetString(ResourceLoader.LookupData(47574));
            this.buttonLeft.Anchor = (global::System.Windows.Forms.AnchorStyles)(resources.GetObject(ResourceLoader.LookupData(46632)));
            this.buttonLeft.BackgroundImage = (global::System.Drawing.Image)(resources.GetObject(ResourceLoader.LookupData(46707)));
            this.buttonLeft.Dock = (global::System.Windows.Forms.DockStyle)(resources.GetObject(ResourceLoader.LookupData(46666)));
            this.buttonLeft.Enabled = ((bool)(resources.GetObject(ResourceLoader.LookupData(46727))));
            this.buttonLeft.FlatStyle = (global::System.Windows.Forms.FlatStyle)(resources.GetObject(ResourceLoader.LookupData(46810)));
            this.buttonLeft.Font = DefaultFontFactory.DefaultWinFormsFont;
            this.buttonLeft.Image = (global::System.Drawing.Image)(resources.GetObject(ResourceLoader.LookupData(46891)));
            this.buttonLeft.ImageAlign = (global::System.Drawing.ContentAlignment)(resources.GetObject(ResourceLoader.LookupData(46951)));
            this.buttonLeft.ImageIndex = ((int)(resources.GetObject(ResourceLoader.LookupData(47026))));
            this.buttonLeft.ImeMode = (global::System.Windows.Forms.ImeMode)(resources.GetObject(ResourceLoader.LookupData(46980)));
            this.buttonLeft.Location = ((global::System.Drawing.Point)(resources.GetObject(ResourceLoader.LookupData(47063))));
            this.buttonLeft.Name = ResourceLoader.LookupData(46123);
            this.buttonLeft.RightToLeft = (global::System.Windows.Forms.RightToLeft)(resources.GetObject(ResourceLoader.LookupData(46199)));
            this.buttonLeft.Size = ((global::System.Drawing.Size)(resources.GetObject(ResourceLoader.LookupData(46147))));
            this.buttonLeft.TabIndex = ((int)(resources.GetObject(ResourceLoader.LookupData(46231))));
            this.buttonLeft.Text = resources.GetString(ResourceLoader.LookupData(46311));
            this.buttonLeft.TextAlign = (global::System.Drawing.ContentAlignment)(resources.GetObject(ResourceLoader.LookupData(46284)));
            this.toolTip1.SetToolTip(this.buttonLeft, resources.GetString(ResourceLoader.LookupData(46378)));
            this.buttonLeft.Visible = ((bool)(resources.GetObject(ResourceLoader.LookupData(46460))));
            this.buttonLeft.Click += new System.EventHandler(this.button_Click);
            this.buttonRight.AccessibleDescription = resources.GetString(ResourceLoader.LookupData(46407));
            this.buttonRight.AccessibleName = resources.GetString(ResourceLoader.LookupData(46495));
            this.buttonRight.Anchor = (global::System.Windows.Forms.AnchorStyles)(resources.GetObject(ResourceLoader.LookupData(46560)));
            this.buttonRight.BackgroundImage = (global::System.Drawing.Image)(resources.GetObject(ResourceLoader.LookupData(46534)));
            this.buttonRight.Dock = (global::System.Windows.Forms.DockStyle)(resources.GetObject(ResourceLoader.LookupData(45608)));
            this.buttonRight.Enabled = ((bool)(resources.GetObject(ResourceLoader.LookupData(45576))));
            this.buttonRight.FlatStyle = (global::System.Windows.Forms.FlatStyle)(resources.GetObject(ResourceLoader.LookupData(45672)));
            this.buttonRight.Font = DefaultFontFactory.DefaultWinFormsFont;
            this.buttonRight.Image = (global::System.Drawing.Image)(resources.GetObject(ResourceLoader.LookupData(45744)));
            this.buttonRight.ImageAlign = (global::System.Drawing.ContentAlignment)(resources.GetObject(ResourceLoader.LookupData(45717)));
            this.buttonRight.ImageIndex = ((int)(resources.GetObject(ResourceLoader.LookupData(45708))));
            this.buttonRight.ImeMode = (global::System.Windows.Forms.ImeMode)(resources.GetObject(ResourceLoader.LookupData(45819)));
            this.buttonRight.Location = ((global::System.Drawing.Point)(resources.GetObject(ResourceLoader.LookupData(45783))));
            this.buttonRight.Name = ResourceLoader.LookupData(45772);
            this.buttonRight.RightToLeft = (global::System.Windows.Forms.RightToLeft)(resources.GetObject(ResourceLoader.LookupData(45872)));
            this.buttonRight.Size = ((global::System.Drawing.Size)(resources.GetObject(ResourceLoader.LookupData(45864))));
            this.buttonRight.TabIndex = ((int)(resources.GetObject(ResourceLoader.LookupData(45849))));
            this.buttonRight.Text = resources.GetString(ResourceLoader.LookupData(45942));
            this.buttonRight.TextAlign = (global::System.Drawing.ContentAlignment)(resources.GetObject(ResourceLoader.LookupData(45921)));
            this.toolTip1.SetToolTip(this.buttonRight, resources.GetString(ResourceLoader.LookupData(45919)));
            this.buttonRight.Visible = ((bool)(resources.GetObject(ResourceLoader.LookupData(45899))));
            this.buttonRight.Click += new System.EventHandler(this.button_Click);
            this.buttonStretched.AccessibleDescription = resources.GetString(ResourceLoader.LookupData(45991));
            this.buttonStretched.AccessibleName = resources.GetString(ResourceLoader.LookupData(46050));
            this.buttonStretched.Anchor = (global::System.Windows.Forms.AnchorStyles)(resources.GetObject(ResourceLoader.LookupData(45119)));
            this.buttonStretched.BackgroundImage = (global::System.Drawing.Image)(resources.GetObject(ResourceLoader.LookupData(45060)));
            this.buttonStretched.Dock = (global::System.Windows.Forms.DockStyle)(resources.GetObject(ResourceLoader.LookupData(45156)));
            this.buttonStretched.Enabled = ((bool)(resources.GetObject(ResourceLoader.LookupData(45137))));
            this.buttonStretched.FlatStyle = (global::System.Windows.Forms.FlatStyle)(resources.GetObject(ResourceLoader.LookupData(45243)));
            this.buttonStretched.Font = DefaultFontFactory.DefaultWinFormsFont;
            this.buttonStretched.Image = (global::System.Drawing.Image)(resources.GetObject(ResourceLoader.LookupData(45301)));
            this.buttonStretched.ImageAlign = (global::System.Drawing.ContentAlignment)(resources.GetObject(ResourceLoader.LookupData(45252)));
            this.buttonStretched.ImageIndex = ((int)(resources.GetObject(ResourceLoader.LookupData(45334))));
            this.buttonStretched.ImeMode = (global::System.Windows.Forms.ImeMode)(resources.GetObject(ResourceLoader.LookupData(45437)));
            this.buttonStretched.Location = ((global::System.Drawing.Point)(resources.GetObject(ResourceLoader.LookupData(45380))));
            this.buttonStretched.Name = ResourceLoader.LookupData(45484);
            this.buttonStretched.RightToLeft = (global::System.Windows.Forms.RightToLeft)(resources.GetObject(ResourceLoader.LookupData(45452)));
            this.buttonStretched.Size = ((global::System.Drawing.Size)(resources.GetObject(ResourceLoader.LookupData(45551))));
            this.buttonStretched.TabIndex = ((int)(resources.GetObject(ResourceLoader.LookupData(36407))));
            this.buttonStretched.Text = resources.GetString(ResourceLoader.LookupData(36380));
            this.buttonStretched.TextAlign = (global::System.Drawing.ContentAlignment)(resources.GetObject(ResourceLoader.LookupData(36473)));
            this.toolTip1.SetToolTip(this.buttonStretched, resources.GetString(ResourceLoader.LookupData(36423)));
            this.buttonStretched.Visible = ((bool)(resources.GetObject(ResourceLoader.LookupData(36526))));
            this.buttonStretched.Click += new System.EventHandler(this.button_Click);
            this.buttonTiled.AccessibleDescription = resources.GetString(ResourceLoader.LookupData(36603));
            this.buttonTiled.AccessibleName = resources.GetString(ResourceLoader.LookupData(36659));
            this.buttonTiled.Anchor = (global::System.Windows.Forms.AnchorStyles)(resources.GetObject(ResourceLoader.LookupData(36612)));
            this.buttonTiled.BackgroundImage = (global::System.Drawing.Image)(resources.GetObject(ResourceLoader.LookupData(36711)));
            this.buttonTiled.Dock = (global::System.Windows.Forms.DockStyle)(resources.GetObject(ResourceLoader.LookupData(36687)));
            this.buttonTiled.Enabled = ((bool)(resources.GetObject(ResourceLoader.LookupData(36783))));
            this.buttonTiled.FlatStyle = (global::System.Windows.Forms.FlatStyle)(resources.GetObject(ResourceLoader.LookupData(36744)));
            this.buttonTiled.Font = DefaultFontFactory.DefaultWinFormsFont;
            this.buttonTiled.Image = (global::System.Drawing.Image)(resources.GetObject(ResourceLoader.LookupData(36816)));
            this.buttonTiled.ImageAlign = (global::System.Drawing.ContentAlignment)(resources.GetObject(ResourceLoader.LookupData(35900)));
            this.buttonTiled.ImageIndex = ((int)(resources.GetObject(ResourceLoader.LookupData(35866))));
            this.buttonTiled.ImeMode = (global::System.Windows.Forms.ImeMode)(resources.GetObject(ResourceLoader.LookupData(35937)));
            this.buttonTiled.Location = ((global::System.Drawing.Point)(resources.GetObject(ResourceLoader.LookupData(35908))));
            this.buttonTiled.Name = ResourceLoader.LookupData(36012);
            this.buttonTiled.RightToLeft = (global::System.Windows.Forms.RightToLeft)(resources.GetObject(ResourceLoader.LookupData(35972)));
            this.buttonTiled.Size = ((global::System.Drawing.Size)(resources.GetObject(ResourceLoader.LookupData(36076))));
            this.buttonTiled.TabIndex = ((int)(resources.GetObject(ResourceLoader.LookupData(36033))));
            this.buttonTiled.Text = resources.GetString(ResourceLoader.LookupData(36143));
            this.buttonTiled.TextAlign = (global::System.Drawing.ContentAlignment)(resources.GetObject(ResourceLoader.LookupData(36111)));
            this.toolTip1.SetToolTip(this.buttonTiled, resources.GetString(ResourceLoader.LookupData(36164)));
            this.buttonTiled.Visible = ((bool)(resources.GetObject(ResourceLoader.LookupData(36264))));
            this.buttonTiled.Click += new System.EventHandler(this.button_Click);
            this.buttonCentered.AccessibleDescription = resources.GetString(ResourceLoader.LookupData(36340));
            this.buttonCentered.AccessibleName = resources.GetString(ResourceLoader.LookupData(36295));
            this.buttonCentered.Anchor = (global::System.Windows.Forms.AnchorStyles)(resources.GetObject(ResourceLoader.LookupData(35350)));
            this.buttonCentered.BackgroundImage = (global::System.Drawing.Image)(resources.GetObject(ResourceLoader.LookupData(35453)));
            this.buttonCentered.Dock = (global::System.Windows.Forms.DockStyle)(resources.GetObject(ResourceLoader.LookupData(35406)));
            this.buttonCentered.Enabled = ((bool)(resources.GetObject(ResourceLoader.LookupData(35491))));
            this.buttonCentered.FlatStyle = (global::System.Windows.Forms.FlatStyle)(resources.GetObject(ResourceLoader.LookupData(35575)));
            this.buttonCentered.Font = DefaultFontFactory.DefaultWinFormsFont;
            this.buttonCentered.Image = (global::System.Drawing.Image)(resources.GetObject(ResourceLoader.LookupData(35550)));
            this.buttonCentered.ImageAlign = (global::System.Drawing.ContentAlignment)(resources.GetObject(ResourceLoader.LookupData(35621)));
            this.buttonCentered.ImageIndex = ((int)(resources.GetObject(ResourceLoader.LookupData(35594))));
            this.buttonCentered.ImeMode = (global::System.Windows.Forms.ImeMode)(resources.GetObject(ResourceLoader.LookupData(35648)));
            this.buttonCentered.Location = ((global::System.Drawing.Point)(resources.GetObject(ResourceLoader.LookupData(35732))));
            this.buttonCentered.Name = ResourceLoader.LookupData(35837);
            this.buttonCentered.RightToLeft = (global::System.Windows.Forms.RightToLeft)(resources.GetObject(ResourceLoader.LookupData(35779)));
            this.buttonCentered.Size = ((global::System.Drawing.Size)(resources.GetObject(ResourceLoader.LookupData(34846))));
            this.buttonCentered.TabIndex = ((int)(resources.GetObject(ResourceLoader.LookupData(34938))));
            this.buttonCentered.Text = resources.GetString(ResourceLoader.LookupData(34891));
            this.buttonCentered.TextAlign = (global::System.Drawing.ContentAlignment)(resources.GetObject(ResourceLoader.LookupData(34965)));
            this.toolTip1.SetToolTip(this.buttonCentered, resources.GetString(ResourceLoader.LookupData(35071)));
            this.buttonCentered.Visible = ((bool)(resources.GetObject(ResourceLoader.LookupData(35009))));
            this.buttonCentered.Click += new System.EventHandler(this.button_Click);
            this.panel1.AccessibleDescription = resources.GetString(ResourceLoader.LookupData(35118));
            this.panel1.AccessibleName = resources.GetString(ResourceLoader.LookupData(35186));
            this.panel1.Anchor = (global::System.Windows.Forms.AnchorStyles)(resources.GetObject(ResourceLoader.LookupData(35140)));
            this.panel1.AutoScroll = ((bool)(resources.GetObject(ResourceLoader.LookupData(35238))));
            this.panel1.AutoScrollMargin = ((global::System.Drawing.Size)(resources.GetObject(ResourceLoader.LookupData(35201))));
            this.panel1.AutoScrollMinSize = ((global::System.Drawing.Size)(resources.GetObject(ResourceLoader.LookupData(35307))));
            this.panel1.BackgroundImage = (global::System.Drawing.Image)(resources.GetObject(ResourceLoader.LookupData(35276)));
            this.panel1.Controls.Add(this.buttonCentered);
            this.panel1.Controls.Add(this.buttonRight);
            this.panel1.Controls.Add(this.buttonLeft);
            this.panel1.Controls.Add(this.buttonBottom);
            this.panel1.Controls.Add(this.buttonTop);
            this.panel1.Dock = (global::System.Windows.Forms.DockStyle)(resources.GetObject(ResourceLoader.LookupData(34348)));
            this.panel1.Enabled = ((bool)(resources.GetObject(ResourceLoader.LookupData(34317))));
            this.panel1.Font = DefaultFontFactory.DefaultWinFormsFont;
            this.panel1.ImeMode = (global::System.Windows.Forms.ImeMode)(resources.GetObject(ResourceLoader.LookupData(34402)));
            this.panel1.Location = ((global::System.Drawing.Point)(resources.GetObject(ResourceLoader.LookupData(34371))));
            this.panel1.Name = ResourceLoader.LookupData(34465);
            this.panel1.RightToLeft = (global::System.Windows.Forms.RightToLeft)(resources.GetObject(ResourceLoader.LookupData(34459)));
            this.panel1.Size = ((global::System.Drawing.Size)(resources.GetObject(ResourceLoader.LookupData(34535))));
            this.panel1.TabIndex = ((int)(resources.GetObject(ResourceLoader.LookupData(34511))));
            this.panel1.Text = resources.GetString(ResourceLoader.LookupData(34580));
            this.toolTip1.SetToolTip(this.panel1, resources.GetString(ResourceLoader.LookupData(34674)));
            this.panel1.Visible = ((bool)(resources.GetObject(ResourceLoader.LookupData(34642))));
            this.AccessibleDescription = resources.GetString(ResourceLoader.LookupData(34744));
            this.AccessibleName = resources.GetString(ResourceLoader.LookupData(34804));
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScaleDimensions = ((global::System.Drawing.SizeF)(resources.GetObject(ResourceLoader.LookupData(34783))));
            this.AutoScroll = ((bool)(resources.GetObject(ResourceLoader.LookupData(33831))));
            this.AutoScrollMargin = ((global::System.Drawing.Size)(resources.GetObject(ResourceLoader.LookupData(33819))));
            this.AutoScrollMinSize = ((global::System.Drawing.Size)(resources.GetObject(ResourceLoader.LookupData(33888))));
            this.BackgroundImage = (global::System.Drawing.Image)(resources.GetObject(ResourceLoader.LookupData(33871)));
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.buttonTiled);
            this.Controls.Add(this.buttonStretched);
            this.Enabled = ((bool)(resources.GetObject(ResourceLoader.LookupData(33941))));
            this.Font = ((System.Drawing.Font)(resources.GetObject(ResourceLoader.LookupData(34037))));
            this.ImeMode = (global::System.Windows.Forms.ImeMode)(resources.GetObject(ResourceLoader.LookupData(34019)));
            this.Location = ((global::System.Drawing.Point)(resources.GetObject(ResourceLoader.LookupData(34001))));
            this.Name = ResourceLoader.LookupData(33984);
            this.RightToLeft = (global::System.Windows.Forms.RightToLeft)(resources.GetObject(ResourceLoader.LookupData(34097)));
            this.Size = ((global::System.Drawing.Size)(resources.GetObject(ResourceLoader.LookupData(34083))));
            this.toolTip1.SetToolTip(this, resources.GetString(ResourceLoader.LookupData(34070)));
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Only Tiled and Stretched get new text. The five position buttons get only tooltips, and
        /// everything else keeps its resource value.
        /// </summary>
        private void LocalizeComponent()
        {
            this.buttonTiled.Text = strings.bmyj;
            this.buttonStretched.Text = strings.bmyi;
            this.toolTip1.SetToolTip(this.buttonBottom, strings.bmye);
            this.toolTip1.SetToolTip(this.buttonCentered, strings.bmyf);
            this.toolTip1.SetToolTip(this.buttonLeft, strings.bmyg);
            this.toolTip1.SetToolTip(this.buttonRight, strings.bmyh);
            this.toolTip1.SetToolTip(this.buttonTop, strings.bmyk);
        }

        private void button_Click(object sender, EventArgs e)
        {
            var b = sender as Button;
	     {
		// The cast assumes every button wired to this handler has a PicturePutStyle in Tag, set in
		// the constructor; a handler on an untagged button would throw here.
		this.PictureAlign = (PicturePutStyle)b.Tag;
	     }

		// PictureAlign is already set when listeners run; the args passed are null, not
		// EventArgs.Empty.
		if(Picked!=null)
		Picked(this,null);
		// Closes the host only when shown in a ToolStripDropDown; otherwise the picker stays open.
		if (this.Parent is ToolStripDropDown)
		{
			(this.Parent as ToolStripDropDown).Close();
		}		
        }
    }
}
