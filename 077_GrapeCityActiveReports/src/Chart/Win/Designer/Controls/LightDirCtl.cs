/*
 * Edits a chart light in a small panel: radio buttons pick the light type, three numeric fields
 * set the source position and a track bar sets the directional ratio. A SharpGraph preview is
 * built from chart settings stored as an XML resource string; if loading fails, it falls back to
 * an empty chart area. InitFrom must run before anything else, because it clones the given light
 * into the preview's first area and into _light. Every handler edits _light, and StoreTo copies it
 * back out; until InitFrom runs, the handlers do nothing. The OK button only closes a
 * ToolStripDropDown that hosts the control.
 */
using System;
using System.Drawing; 
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Exchange;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Internal2;
using System.Resources;
using System.IO;
using GrapeCity.ActiveReports.Chart;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	internal sealed class LightDirCtl : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// Bound for each coordinate field, applied as both +10000 and -10000.
        /// </summary>
        private const int MINMAX_XYZ_VALUE = 10000;

		#region Declarations
		readonly static ResourceManager ResMgr = new ResourceManager(
			"GrapeCity.ActiveReports.Chart.Win.Designer.ControlData", 
			typeof(LightDirCtl).Assembly);

		private FlatNumericUpDown nudZ;
		private FlatNumericUpDown nudY;
		private FlatNumericUpDown nudX;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton rbAmbient;
		private System.Windows.Forms.RadioButton rbDirectional;
		private System.Windows.Forms.RadioButton rbPoint;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TrackBar trackBarDirLightRatio;
		private FlatButton buttonOK;
		private System.Windows.Forms.Panel panel1;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private SharpGraph sgrph;
		private System.Windows.Forms.ErrorProvider errorProvider;

		private Light _light;

        /// <summary>
        /// Stays null until SetCanvasFactory is called, so the preview created in the constructor
        /// first receives null.
        /// </summary>
        private Func<System.Drawing.Graphics, GrapeCity.ActiveReports.Chart.Graphics.Canvas> _canvasFactory = null;

        internal void SetCanvasFactory(Func<System.Drawing.Graphics, GrapeCity.ActiveReports.Chart.Graphics.Canvas> canvasFactory)
        {
            _canvasFactory = canvasFactory;
            if (this.sgrph != null)
            {
                this.sgrph.SetCanvasFactory(canvasFactory);
            }
        }
        #endregion //Declarations

        #region Constructors

		public LightDirCtl()
		{
			InitializeComponent();

			this.Font = DefaultFontFactory.DefaultWinFormsFont;

			LocalizeComponent();

            // InitializeComponent sets only Maximum, so the minimum is widened here to allow
            // negative coordinates.
            nudX.Maximum = nudY.Maximum = nudZ.Maximum = +MINMAX_XYZ_VALUE;
            nudX.Minimum = nudY.Minimum = nudZ.Minimum = -MINMAX_XYZ_VALUE;

			this.sgrph = new SharpGraph(null);
            this.sgrph.SetCanvasFactory(this._canvasFactory);
			try
			{
                string StrSCart3D = null;
				//Read the chart settings from the resource
                StrSCart3D = ResMgr.GetString("LightDirCtl", System.Globalization.CultureInfo.CurrentCulture);
                
				// A missing resource string makes the StringReader throw, which lands in the catch
				// below like any parse failure.
				XmlDocument xdoc = new XmlDocument();
                // The resource XML is parsed without DTD processing and without an external
                // resolver.
                XmlReaderSettings xmlReaderSettings = new XmlReaderSettings()
                {
                    DtdProcessing = DtdProcessing.Prohibit,
                    XmlResolver = null
                };
                using (var reader = XmlReader.Create(new StringReader(StrSCart3D), xmlReaderSettings))
				{
					xdoc.Load(reader);
				}

				//Apply settings to the chart
				Persistence.FromXml(this.sgrph, xdoc.DocumentElement);
			}
			catch (System.Exception)
			{
				// The preview needs at least one chart area because InitFrom writes to
				// ChartAreas[0].
				if (this.sgrph.ChartAreas.Count == 0)
				{
					this.sgrph.ChartAreas.Add(new ChartArea(true));
				}
			}
			this.sgrph.Cursor = Cursors.Default;
			this.sgrph.SetDesignMode(true); // designer mode is on
			this.panel1.SuspendLayout();
			this.panel1.Controls.Add(this.sgrph);
			this.sgrph.Dock = DockStyle.Fill;
			this.panel1.ResumeLayout(true);
		}

		private void LocalizeComponent()
		{
			this.buttonOK.Text = strings.LightDirCtlButtonOKText;
			this.label1.Text = strings.LightDirCtlLabel1Text;
			this.label2.Text = strings.LightDirCtlLabel2Text;
			this.label3.Text = strings.LightDirCtlLabel3Text;
			this.label4.Text = strings.LightDirCtlLabel4Text;
			this.rbAmbient.Text = strings.LightDirCtlRbAmbientText;
			this.rbDirectional.Text = strings.LightDirCtlRbDirectionalText;
			this.rbPoint.Text = strings.LightDirCtlRbPointText;
		}
		#endregion

		#region Dispose

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}
		#endregion

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LightDirCtl));
			this.nudZ = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown();
			this.nudY = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown();
			this.nudX = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.rbAmbient = new System.Windows.Forms.RadioButton();
			this.rbDirectional = new System.Windows.Forms.RadioButton();
			this.rbPoint = new System.Windows.Forms.RadioButton();
			this.trackBarDirLightRatio = new System.Windows.Forms.TrackBar();
			this.label4 = new System.Windows.Forms.Label();
			this.buttonOK = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.nudZ)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudY)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudX)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarDirLightRatio)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// nudZ
			// 
			resources.ApplyResources(this.nudZ, "nudZ");
			this.nudZ.Increment = new System.Decimal(new int[] {
            10,
            0,
            0,
            0});
			this.nudZ.Maximum = new System.Decimal(new int[] {
            MINMAX_XYZ_VALUE,
            0,
            0,
            0});
			this.nudZ.Name = "nudZ";
			this.nudZ.ValueChanged += new System.EventHandler(this.lightPos_ValueChanged);
			this.nudZ.Validated += new System.EventHandler(this.lightPos_ValueChanged);
			// 
			// nudY
			// 
			resources.ApplyResources(this.nudY, "nudY");
			this.nudY.Increment = new System.Decimal(new int[] {
            10,
            0,
            0,
            0});
			this.nudY.Maximum = new System.Decimal(new int[] {
            MINMAX_XYZ_VALUE,
            0,
            0,
            0});
			this.nudY.Name = "nudY";
			this.nudY.ValueChanged += new System.EventHandler(this.lightPos_ValueChanged);
			this.nudY.Validated += new System.EventHandler(this.lightPos_ValueChanged);
			// 
			// nudX
			// 
			resources.ApplyResources(this.nudX, "nudX");
			this.nudX.Increment = new System.Decimal(new int[] {
            10,
            0,
            0,
            0});
			this.nudX.Maximum = new System.Decimal(new int[] {
            MINMAX_XYZ_VALUE,
            0,
            0,
            0});
			this.nudX.Name = "nudX";
			this.nudX.ValueChanged += new System.EventHandler(this.lightPos_ValueChanged);
			this.nudX.Validated += new System.EventHandler(this.lightPos_ValueChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// rbAmbient
			// 
			this.rbAmbient.Checked = true;
			resources.ApplyResources(this.rbAmbient, "rbAmbient");
			this.rbAmbient.Name = "rbAmbient";
			this.rbAmbient.TabStop = true;
			this.rbAmbient.Tag = "Ambient";
			this.rbAmbient.CheckedChanged += new System.EventHandler(this.rbLightType_CheckedChanged);
			// 
			// rbDirectional
			// 
			resources.ApplyResources(this.rbDirectional, "rbDirectional");
			this.rbDirectional.Name = "rbDirectional";
			this.rbDirectional.Tag = "InfiniteDirectional";
			this.rbDirectional.CheckedChanged += new System.EventHandler(this.rbLightType_CheckedChanged);
			// 
			// rbPoint
			// 
			resources.ApplyResources(this.rbPoint, "rbPoint");
			this.rbPoint.Name = "rbPoint";
			this.rbPoint.Tag = "Directional";
			this.rbPoint.CheckedChanged += new System.EventHandler(this.rbLightType_CheckedChanged);
			// 
			// trackBarDirLightRatio
			// 
			resources.ApplyResources(this.trackBarDirLightRatio, "trackBarDirLightRatio");
			this.trackBarDirLightRatio.LargeChange = 10;
			this.trackBarDirLightRatio.Maximum = 100;
			this.trackBarDirLightRatio.Name = "trackBarDirLightRatio";
			this.trackBarDirLightRatio.SmallChange = 5;
			this.trackBarDirLightRatio.TickFrequency = 10;
			this.trackBarDirLightRatio.Value = 50;
			this.trackBarDirLightRatio.ValueChanged += new System.EventHandler(this.trackBarDirLightRatio_ValueChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			resources.ApplyResources(this.errorProvider, "errorProvider");
			// 
			// LightDirCtl
			// 
			resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.label5);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.trackBarDirLightRatio);
			this.Controls.Add(this.rbAmbient);
			this.Controls.Add(this.nudZ);
			this.Controls.Add(this.nudY);
			this.Controls.Add(this.nudX);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.rbDirectional);
			this.Controls.Add(this.rbPoint);
			this.Controls.Add(this.label6);
			this.Name = "LightDirCtl";
			((System.ComponentModel.ISupportInitialize)(this.nudZ)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudY)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudX)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarDirLightRatio)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Initialization and Updates
		/// <summary>
		/// The same clone is handed to the preview's first area and kept in _light, so later edits
		/// here do not touch the caller's light object.
		/// </summary>
		public void InitFrom(Light light)
		{
			// cloning light source
			_light = this.sgrph.ChartAreas[0].Light = (Light)light.Clone();
			switch(light.Type)
			{
				case LightType.Ambient:
					this.rbAmbient.Checked = true;
					break;
				case LightType.InfiniteDirectional:
					this.rbDirectional.Checked = true;
					break;
				case LightType.Directional:
					this.rbPoint.Checked = true;
					break;
			}
			// Setting these controls fires their handlers, which now see _light and rewrite it
			// from the control values. For example, a ratio of 0.375 shows as 37 and, if the bar's
			// value changes, comes back as 0.37. A ratio above 1 or a coordinate beyond ±10000
			// lies outside the control range, and the assignment throws.
			this.trackBarDirLightRatio.Value = (int)(light.DirectionalRatio * 100);
            // Each field change rebuilds Source from all three fields, so between these lines
            // Source briefly mixes new and old coordinates, all truncated to whole numbers.
            this.nudX.Value = (int)light.Source.X;
            this.nudY.Value = (int)light.Source.Y;
            this.nudZ.Value = (int)light.Source.Z;
		}

		/// <summary>
		/// Gives the area its own copy, so further edits in this control do not reach it; calling
		/// this before InitFrom fails because _light is still null.
		/// </summary>
		public void StoreTo(ChartArea area)
		{
			// cloning light source back to area
			area.Light = (Light)_light.Clone();
		}
		#endregion //Initialization and Updates

		#region Event handlers

		private void rbLightType_CheckedChanged(object sender, System.EventArgs e)
		{
			RadioButton rb = sender as RadioButton;
			if (this._light == null) return;
			// Unchecking also fires CheckedChanged; only the newly checked button is acted on.
			if (rb == null || !rb.Checked) return;
			try
			{
				errorProvider.SetError(sender as Control, String.Empty);
				// Each button's Tag holds a LightType name: "Ambient", "InfiniteDirectional", or
				// "Directional" for rbPoint.
				this._light.Type = (LightType)Enum.Parse(typeof(LightType), (string)(sender as RadioButton).Tag);
				// Position and ratio stay disabled while the light is ambient.
				this.trackBarDirLightRatio.Enabled = nudX.Enabled = nudY.Enabled = nudZ.Enabled = (rb != this.rbAmbient);
			}
			catch (Exception ex)
			{
				// A failure is shown next to the sending control instead of propagating; the
				// SetError call above clears any earlier message on success.
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void lightPos_ValueChanged(object sender, System.EventArgs e)
		{
			if (this._light == null) return;
			try
			{
				errorProvider.SetError(sender as Control, String.Empty);
				this._light.Source = new Graphics.Point3d((float)this.nudX.Value, (float)this.nudY.Value, (float)this.nudZ.Value);
			}
			catch (Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void trackBarDirLightRatio_ValueChanged(object sender, System.EventArgs e)
		{
			if (this._light == null) return;
			try
			{
				errorProvider.SetError(sender as Control, String.Empty);
				// The 0–100 track value maps to a 0–1 ratio, e.g. 50 gives 0.5.
				this._light.DirectionalRatio = trackBarDirLightRatio.Value / 100f;
			}
			catch (Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Outside a drop-down, the button does nothing.
			ToolStripDropDown tsdd = this.Parent as ToolStripDropDown;
			if (tsdd != null)
			{
				tsdd.Close();
			}
		}
		#endregion //Event handlers
    }
}
