/*
 * A user control that edits a chart Border through one tool strip: line style, line weight, line
 * color, shadow weight and shadow color controls, plus an optional style picker that applies a
 * template border. AttachObject, or the DisplayedObject setter, stores the border and loads its
 * values into the controls through redisplayObject. While it does so, suppressUpdateData is set,
 * so the change handlers only refresh the controls that depend on each other. After that, each
 * user edit goes through a handler that writes the value into currentData, calls OnObjectChanged
 * on the style picker and repaints the strip.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars
{
    internal class ToolBarBorderStyle : System.Windows.Forms.UserControl, IDisplayedObjectHolder
	{
        private GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.ChooseLineStyleToolBtn chooseLineStyle;
        private GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.ChooseLineWeightToolBtn chooseLineWeight;
        private ToolStrip tbarBorderStyle;
        private ToolStripSeparator tb3Sep1;
        private ToolStripSeparator tb3Sep2;
        private ToolStripSeparator tb3Sep3;
        private ToolStripSeparator tb3Sep4;
        private ToolStripSeparator tb3Sep5;
        private ToolStripSeparator tb3Sep6;
		private GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.StylePickerToolBtn dropDownChooseStyle = new GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.StylePickerToolBtn();
		private GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.ChooseColorToolBtn dropDownChooseColor = new GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.ChooseColorToolBtn();
		private GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.ChooseShadowWeightToolBtn dropDownChooseShadowWeight = new GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.ChooseShadowWeightToolBtn();
		private GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.ChooseColorToolBtn dropDownChooseShadowColor = new GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.ChooseColorToolBtn();
		private ToolStripDropDownButton chooseStyleDropDownButton;
        private ToolStripDropDownButton chooseColorDropDownButton;
        private ToolStripDropDownButton chooseShadowWeightDropDownButton;
        private ToolStripDropDownButton chooseShadowColorDropDownButton;
        private System.ComponentModel.Container components = null;
        private Label labelStyle;
        /// <summary>
        /// The border being edited. Border is a reference type, so the handlers write straight into
        /// the attached object itself.
        /// </summary>
        private Border currentData = new Border();
        /// <summary>
        /// True while AttachObject loads values into the controls, so the handlers it triggers
        /// refresh the dependent controls without writing the values back into currentData.
        /// </summary>
        private bool suppressUpdateData = false;

        public ToolBarBorderStyle() : this(false)
        {
        }

        /// <summary>
        /// Passing true shows the style picker button and its label; otherwise their visibility
        /// stays as the designer resources set it.
        /// </summary>
        public ToolBarBorderStyle(bool isStyleAvailable)
		{
			// Must run first, because every later line uses the controls it creates.
			InitializeComponent();
			Font = DefaultFontFactory.DefaultWinFormsFont;
			tbarBorderStyle.Renderer = new ToolBarRenderer();
			LocalizeComponent();
			dropDownChooseStyle.StyleChanged += new ObjectEventHandler(chooseStyle_StyleChanged);
			chooseStyleDropDownButton.DropDown = dropDownChooseStyle;
            // The control takes the tool strip's height after the resources have sized the strip.
            Height = tbarBorderStyle.Height;
            if (isStyleAvailable)
            {
                IsStyleAvailable = true;
            }
            // The strip gets an image list of 1×16 pixel images; no images are added to it here.
            ImageList btnImages = new System.Windows.Forms.ImageList();
            btnImages.ImageSize = new System.Drawing.Size(1, 16);
            tbarBorderStyle.ImageList = btnImages;
			// Color, shadow color and shadow weight edits come from the controls hosted in these
			// custom drop-downs. Each drop-down is then attached to its tool strip button.
			dropDownChooseColor.Control.Picked += new DesignerEventHandler2(Color_Picked);
			dropDownChooseShadowColor.Control.Picked += new DesignerEventHandler2(ShadowColor_Picked);
			dropDownChooseShadowWeight.Control.SelectedIndexChanged += new System.EventHandler(ShadowWeight_SelectedIndexChanged);
			chooseColorDropDownButton.DropDown = dropDownChooseColor;
			chooseShadowWeightDropDownButton.DropDown = dropDownChooseShadowWeight;
			chooseShadowColorDropDownButton.DropDown = dropDownChooseShadowColor;
		}

		/// <summary>
		/// The tooltips and the label text come from the localized strings resource.
		/// </summary>
		private void LocalizeComponent()
		{
			chooseColorDropDownButton.ToolTipText = strings.bncb;
			labelStyle.Text = strings.bnch;
			chooseLineStyle.ToolTipText = strings.bncc;
			chooseLineWeight.ToolTipText = strings.bncd;
			chooseShadowColorDropDownButton.ToolTipText = strings.bnce;
			chooseShadowWeightDropDownButton.ToolTipText = strings.bncf;
			chooseStyleDropDownButton.ToolTipText = strings.bncg;
		}


        ///<summary>
        ///	Show style selector.
        ///</summary>
        public bool IsStyleAvailable { get { return chooseStyleDropDownButton.Visible; } set { labelStyle.Visible = chooseStyleDropDownButton.Visible = value; } }
        
		///<summary>
		///	Control which object is displayed in the border style toolbar.
		///</summary>
		///<param name="border">
		///	The new Border which will be displayed in the border style toolbar.
		///</param>
		public void AttachObject(Border border)
		{
			// The flag is set before the refresh and cleared after it, so the handlers that
			// redisplayObject runs don't write the displayed values back into the border.
			suppressUpdateData = true;
			currentData = border;
			// A null border disables the whole strip, and the controls keep showing their previous
			// values.
			tbarBorderStyle.Enabled = currentData != null;
			if (currentData != null)
			{
				// The style picker is given the border's type and the border itself before the
				// refresh, and it is notified once the controls have been updated.
				dropDownChooseStyle.ObjectType = border.GetType();
				dropDownChooseStyle.ObjectValue = currentData;
				redisplayObject();
				dropDownChooseStyle.OnObjectChanged();
			}
			tbarBorderStyle.Invalidate();
			suppressUpdateData = false;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object DisplayedObject
		{
			get
			{
				return currentData;
			}
			set
			{
				// Any value that is not a Border becomes null, which disables the strip.
				AttachObject(value as Border);
			}
		}

		private void redisplayObject()
		{
			Border border = currentData;
			// Line values are loaded only when the border has a Line. The shadow values need only
			// the border.
			if (border != null && border.Line != null)
			{
				chooseLineStyle.LineStyle = border.Line.Style;
				chooseLineWeight.Weight = border.Line.Weight;
				dropDownChooseColor.Color = border.Line.Color;
			}
			if (border != null)
			{
				dropDownChooseShadowColor.Color = border.ShadowColor;
				dropDownChooseShadowWeight.ShadowWeight = border.ShadowWeight;
			}
			// The change handlers then run for these items so the dependent state follows the
			// loaded values. Weight and color are enabled only when the style is not None. The
			// shadow-weight drop-down's sample takes the line weight, line color and shadow color.
			foreach (ToolStripItem button in new ToolStripItem[]
			{
				chooseLineStyle,
				chooseLineWeight,
				chooseColorDropDownButton,
				chooseShadowColorDropDownButton
			})
			{
				handleNewButtonValue(button);
			}
		}

		private void copyStyleFrom(Border border)
		{
			// The template's values are copied into the attached border in place, so currentData
			// and its Line stay the same objects.
			if (border != null && border.Line != null)
			{
				currentData.Line.Style = border.Line.Style;
				currentData.Line.Weight = border.Line.Weight;
				currentData.Line.Color = border.Line.Color;
			}
			if (border != null)
			{
				currentData.ShadowColor = border.ShadowColor;
				currentData.ShadowWeight = border.ShadowWeight;
			}
			// This runs without suppression, so the handlers called by redisplayObject write the
			// same values into currentData again. Invalidate(true) also repaints the strip's child
			// controls.
			redisplayObject();
			tbarBorderStyle.Invalidate(true);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only the designer's components container is disposed here.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToolBarBorderStyle));
			this.tbarBorderStyle = new System.Windows.Forms.ToolStrip();
			this.chooseStyleDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
			this.tb3Sep1 = new System.Windows.Forms.ToolStripSeparator();
			this.chooseLineStyle = new GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.ChooseLineStyleToolBtn();
			this.tb3Sep2 = new System.Windows.Forms.ToolStripSeparator();
			this.chooseLineWeight = new GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.ChooseLineWeightToolBtn();
			this.tb3Sep3 = new System.Windows.Forms.ToolStripSeparator();
			this.chooseColorDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
			this.tb3Sep4 = new System.Windows.Forms.ToolStripSeparator();
			this.chooseShadowWeightDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
			this.tb3Sep5 = new System.Windows.Forms.ToolStripSeparator();
			this.chooseShadowColorDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
			this.tb3Sep6 = new System.Windows.Forms.ToolStripSeparator();
			this.labelStyle = new System.Windows.Forms.Label();
			this.tbarBorderStyle.SuspendLayout();
			this.SuspendLayout();
			// 
			// tbarBorderStyle
			// 
			this.tbarBorderStyle.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.chooseStyleDropDownButton,
            this.tb3Sep1,
            this.chooseLineStyle,
            this.tb3Sep2,
            this.chooseLineWeight,
            this.tb3Sep3,
            this.chooseColorDropDownButton,
            this.tb3Sep4,
            this.chooseShadowWeightDropDownButton,
            this.tb3Sep5,
            this.chooseShadowColorDropDownButton,
            this.tb3Sep6});
			resources.ApplyResources(this.tbarBorderStyle, "tbarBorderStyle");
            this.tbarBorderStyle.Name = "tbarBorderStyle";
            this.tbarBorderStyle.Tag = "";
            // 
            // chooseStyleDropDownButton
            // 
            resources.ApplyResources(this.chooseStyleDropDownButton, "chooseStyleDropDownButton");
            this.chooseStyleDropDownButton.Name = "chooseStyleDropDownButton";
            this.chooseStyleDropDownButton.Size = DpiHelper.ScaleSizeToDevice(this.chooseStyleDropDownButton.Size);
            this.chooseStyleDropDownButton.ShowDropDownArrow = false;
            // 
            // tb3Sep1
            // 
            resources.ApplyResources(this.tb3Sep1, "tb3Sep1");
            this.tb3Sep1.Name = "tb3Sep1";
            // 
            // chooseLineStyle
            // 
            resources.ApplyResources(this.chooseLineStyle, "chooseLineStyle");
            this.chooseLineStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.chooseLineStyle.DropDownWidth = 90;
            this.chooseLineStyle.LineStyle = GrapeCity.ActiveReports.Chart.Graphics.LineStyle.None;
            this.chooseLineStyle.Name = "chooseLineStyle";
            this.chooseLineStyle.SelectedIndexChanged += new System.EventHandler(this.chooseLineStyle_SelectedIndexChanged);
            this.chooseLineStyle.Size = DpiHelper.ScaleSizeToDevice(this.chooseLineStyle.Size);
            // 
            // tb3Sep2
            // 
            resources.ApplyResources(this.tb3Sep2, "tb3Sep2");
            this.tb3Sep2.Name = "tb3Sep2";
            // 
            // chooseLineWeight
            // 
            resources.ApplyResources(this.chooseLineWeight, "chooseLineWeight");
            this.chooseLineWeight.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.chooseLineWeight.DropDownWidth = 90;
            this.chooseLineWeight.GdiDashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            this.chooseLineWeight.Name = "chooseLineWeight";
            this.chooseLineWeight.Weight = 1;
            this.chooseLineWeight.SelectedIndexChanged += new System.EventHandler(this.chooseLineWeight_SelectedIndexChanged);
            this.chooseLineWeight.Size = DpiHelper.ScaleSizeToDevice(this.chooseLineWeight.Size);
            // 
            // tb3Sep3
            // 
            resources.ApplyResources(this.tb3Sep3, "tb3Sep3");
            this.tb3Sep3.Name = "tb3Sep3";
            // 
            // chooseColorDropDownButton
            // 
            resources.ApplyResources(this.chooseColorDropDownButton, "chooseColorDropDownButton");
            this.chooseColorDropDownButton.Name = "chooseColorDropDownButton";
            this.chooseColorDropDownButton.Size = DpiHelper.ScaleSizeToDevice(this.chooseColorDropDownButton.Size);
            this.chooseColorDropDownButton.ShowDropDownArrow = false;
            // 
            // tb3Sep4
            // 
            resources.ApplyResources(this.tb3Sep4, "tb3Sep4");
            this.tb3Sep4.Name = "tb3Sep4";
            // 
            // chooseShadowWeightDropDownButton
            // 
            resources.ApplyResources(this.chooseShadowWeightDropDownButton, "chooseShadowWeightDropDownButton");
            this.chooseShadowWeightDropDownButton.Name = "chooseShadowWeightDropDownButton";
            this.chooseShadowWeightDropDownButton.Size = DpiHelper.ScaleSizeToDevice(this.chooseShadowWeightDropDownButton.Size);
            this.chooseShadowWeightDropDownButton.ShowDropDownArrow = false;
            // 
            // tb3Sep5
            // 
            this.tb3Sep5.Name = "tb3Sep5";
            resources.ApplyResources(this.tb3Sep5, "tb3Sep5");
            // 
            // chooseShadowColorDropDownButton
            // 
            resources.ApplyResources(this.chooseShadowColorDropDownButton, "chooseShadowColorDropDownButton");
            this.chooseShadowColorDropDownButton.Name = "chooseShadowColorDropDownButton";
            this.chooseShadowColorDropDownButton.Size = DpiHelper.ScaleSizeToDevice(this.chooseShadowColorDropDownButton.Size);
            this.chooseShadowColorDropDownButton.ShowDropDownArrow = false;
            // 
            // tb3Sep6
            // 
            this.tb3Sep6.Name = "tb3Sep6";
            resources.ApplyResources(this.tb3Sep6, "tb3Sep6");
            // 
            // labelStyle
            // 
            resources.ApplyResources(this.labelStyle, "labelStyle");
            this.labelStyle.Name = "labelStyle";
            // 
            // ToolBarBorderStyle
            // 
            this.Controls.Add(this.tbarBorderStyle);
            this.Controls.Add(this.labelStyle);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.tbarBorderStyle.Size = ((System.Drawing.Size)(resources.GetObject(ResourceLoader.LookupData(33404))));
            this.Size = ((System.Drawing.Size)(resources.GetObject(ResourceLoader.LookupData(33369))));
            this.Name = "ToolBarBorderStyle";
            resources.ApplyResources(this, "$this");
            this.tbarBorderStyle.ResumeLayout(false);
            this.tbarBorderStyle.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void chooseStyle_StyleChanged(object sender, object templateObject)
        {
            // Only style changes from this toolbar's own picker are applied. A template that is
            // not a Border arrives as null, which leaves the border unchanged and only redisplays
            // it.
            if (sender == dropDownChooseStyle)
            {
                copyStyleFrom(templateObject as Border);
            }
        }

        private void handleNewButtonValue(ToolStripItem button)
        {
            // Each handler is called with null arguments, which works because none of them reads
            // sender or e. Items not listed here are ignored.
            if (button == chooseLineStyle) chooseLineStyle_SelectedIndexChanged(null, null);
            else if (button == chooseColorDropDownButton) Color_Picked(null, null);
            else if (button == chooseShadowColorDropDownButton) ShadowColor_Picked(null, null);
            else if (button == chooseLineWeight) chooseLineWeight_SelectedIndexChanged(null, null);
            else if (button == chooseShadowWeightDropDownButton) ShadowWeight_SelectedIndexChanged(null, null);
        }

        private void chooseLineStyle_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // For example, choosing LineStyle.None disables the weight and color buttons. Any
            // other style enables them, and the weight list draws its samples with the matching
            // dash style.
            chooseLineWeight.Enabled = chooseLineStyle.LineStyle != LineStyle.None;
            chooseColorDropDownButton.Enabled = chooseLineStyle.LineStyle != LineStyle.None;
            chooseLineWeight.GdiDashStyle = chooseLineStyle.GdiDashStyle;
            if (!suppressUpdateData)
            {
                currentData.Line.Style = chooseLineStyle.LineStyle;
            }
            dropDownChooseStyle.OnObjectChanged();
            tbarBorderStyle.Invalidate();
        }

        private void chooseLineWeight_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The shadow weight drop-down draws its sample with the current line weight.
            dropDownChooseShadowWeight.SampleLineWeight = chooseLineWeight.Weight;
            if (!suppressUpdateData)
            {
                currentData.Line.Weight = chooseLineWeight.Weight;
            }
            dropDownChooseStyle.OnObjectChanged();
            tbarBorderStyle.Invalidate();
        }

        private void Color_Picked(object sender, ColorPickedEventArgs e)
        {
            // The line color becomes the sample rectangle's color in the shadow weight drop-down.
            dropDownChooseShadowWeight.SampleRectColor = dropDownChooseColor.Color;
            if (!suppressUpdateData)
            {
                currentData.Line.Color = dropDownChooseColor.Color;
            }
            dropDownChooseStyle.OnObjectChanged();
            tbarBorderStyle.Invalidate();
        }

        private void ShadowColor_Picked(object sender, ColorPickedEventArgs e)
        {
            // The shadow color is shown in the shadow weight drop-down's sample.
            dropDownChooseShadowWeight.SampleShadowColor = dropDownChooseShadowColor.Color;
            if (!suppressUpdateData)
            {
                currentData.ShadowColor = dropDownChooseShadowColor.Color;
            }
            dropDownChooseStyle.OnObjectChanged();
            tbarBorderStyle.Invalidate();
        }

        private void ShadowWeight_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Unlike the other handlers, this one updates no sample; it only writes the weight and
            // notifies the style picker.
            if (!suppressUpdateData)
            {
                currentData.ShadowWeight = dropDownChooseShadowWeight.ShadowWeight;
            }
            dropDownChooseStyle.OnObjectChanged();
            tbarBorderStyle.Invalidate();
        }
	}
}
