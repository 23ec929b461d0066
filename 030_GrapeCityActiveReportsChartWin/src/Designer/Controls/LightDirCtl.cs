/*
 * Edits a chart Light using radio buttons for its type, a track bar for its directional ratio and
 * three spin boxes for its source position, and shows it on a design-mode SharpGraph preview
 * docked in panel1. InitFrom must run first. It clones the given light into _light and pushes its
 * values into the controls, after which every change handler writes its control's value back into
 * _light. While _light is null the handlers do nothing. StoreTo copies the edited light into a
 * chart area, and the OK button closes the hosting drop-down.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Exchange;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.GridSelection;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
    /// <summary>
    /// Summary description for LightDirCtl.
    /// </summary>
    internal sealed class LightDirCtl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Bound for each light source coordinate. The constructor applies it as -10000..10000 to
        /// all three spin boxes, replacing the designer range, whose minimum is the NumericUpDown
        /// default of 0.
        /// </summary>
        private const int MINMAX_XYZ_VALUE = 10000;

        #region Windows Form Designer generated code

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
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private SharpGraph sgrph;
        private System.Windows.Forms.ErrorProvider errorProvider;

        /// <summary>
        /// The light being edited. It stays null until InitFrom runs, so control events raised
        /// during construction are ignored.
        /// </summary>
        private Light _light;
        private Func<System.Drawing.Graphics, GrapeCity.ActiveReports.Chart.Graphics.Canvas> _canvasFactory;

        /// <summary>
        /// Stores the factory and passes it on to the preview graph, which otherwise only received
        /// the field's value as it was when the constructor ran.
        /// </summary>
        internal void SetCanvasFactory(Func<System.Drawing.Graphics, GrapeCity.ActiveReports.Chart.Graphics.Canvas> canvasFactory)
        {
            _canvasFactory = canvasFactory;
            sgrph.SetCanvasFactory(_canvasFactory);
        }

        public LightDirCtl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            this.Font = DefaultFontFactory.DefaultWinFormsFont;
            this.buttonOK.Font = DefaultFontFactory.GetDefaultWinFormsFont(14, FontStyle.Regular);

            LocalizeComponent();

            nudX.Maximum = nudY.Maximum = nudZ.Maximum = MINMAX_XYZ_VALUE;
            nudX.Minimum = nudY.Minimum = nudZ.Minimum = -MINMAX_XYZ_VALUE;
            // The preview graph is created after InitializeComponent and is added to panel1 at the
            // end of the constructor.
            sgrph = new SharpGraph( null );
            sgrph.SetCanvasFactory(_canvasFactory);
            // try to load an initial style
            try 
            {
                // Reads a serialized chart layout for the preview from the assembly resources for
                // the current culture. The reader prohibits DTDs and has no resolver, so the
                // document cannot pull in external entities.
                string xmlStr = new System.Resources.ResourceManager("GrapeCity.ActiveReports.Chart.Win.Designer.ControlData", GetType().Assembly)
                    .GetString("LightDirCtl", System.Globalization.CultureInfo.CurrentCulture);
                var doc = new System.Xml.XmlDocument();
                var fileReaderSettings = new System.Xml.XmlReaderSettings()
                {
                    DtdProcessing = System.Xml.DtdProcessing.Prohibit,
                    XmlResolver = null
                };
                using (var reader = System.Xml.XmlReader.Create(new StringReader(xmlStr), fileReaderSettings))
                {
                    doc.Load(reader);
                }
                Exchange.Persistence.FromXml( sgrph, doc.DocumentElement );
            }
            catch 
            {
                // Any failure while loading keeps the default graph, and at least one chart area
                // is ensured because InitFrom writes to ChartAreas[0].
                if (sgrph.ChartAreas.Count == 0)
                    sgrph.ChartAreas.Add( new ChartArea( true ) );
            }
            sgrph.Cursor = Cursors.Default;
            sgrph.SetDesignMode   ( true               );

            // Layout is suspended while the preview is added and docked to fill panel1.
            panel1.SuspendLayout();
            panel1.Controls.Add( sgrph );
            sgrph.Dock = DockStyle.Fill;
            panel1.ResumeLayout();
        }


        private void LocalizeComponent()
        {
            buttonOK.Text = ResourceStrings.LightDirCtlOk;
            this.label1.Text = ResourceStrings.LightDirCtlX;
            this.label2.Text = ResourceStrings.LightDirCtlY;
            this.label3.Text = ResourceStrings.LightDirCtlZ;
            this.label4.Text = ResourceStrings.LightDirCtlDirectionalLight;
            this.rbAmbient.Text = ResourceStrings.LightDirCtlAmbient;
            this.rbDirectional.Text = ResourceStrings.LightDirCtlDirectional;
            this.rbPoint.Text = ResourceStrings.LightDirCtlPoint;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if(components != null)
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
            this.nudZ.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nudZ.Maximum = new decimal(new int[] {
            10000,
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
            this.nudY.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nudY.Maximum = new decimal(new int[] {
            10000,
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
            this.nudX.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nudX.Maximum = new decimal(new int[] {
            10000,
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
            this.rbPoint.Tag = "FiniteDirectional";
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
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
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
        #endregion

        public void InitFrom(Light light)
        {
            // _light holds the clone that was also assigned to the preview's first chart area, so
            // the caller's Light is not edited. _light is set before the controls, so the change
            // handlers raised by the assignments below already write into it.
            _light = sgrph.ChartAreas[0].Light = (Light)light.Clone();
            // A type outside these three cases leaves the current radio selection as it is.
            switch (light.Type)
            {
                case LightType.Ambient:
                    this.rbAmbient.Checked = true;
                    break;
                case LightType.InfiniteDirectional:
                    this.rbDirectional.Checked = true;
                    break;
                case LightType.FiniteDirectional:
                    this.rbPoint.Checked = true;
                    break;
            }
            // The ratio becomes a track bar position, e.g. 0.5 becomes 50. TrackBar and
            // NumericUpDown throw for values outside their ranges, 0..100 here and -10000..10000
            // below.
            trackBarDirLightRatio.Value = (int)(light.DirectionalRatio * 100);
            // Coordinates are truncated, e.g. 12.7 becomes 12. Each assignment that changes a
            // value rebuilds Source from all three spin boxes, which replaces fractional parts
            // with the truncated values.
            nudX.Value = (int)light.Source.X;
            nudY.Value = (int)light.Source.Y;
            nudZ.Value = (int)light.Source.Z;
        }

        /// <summary>
        /// Assigns a fresh clone so the area and this editor don't share one Light. InitFrom must
        /// have run first, since _light is null before it.
        /// </summary>
        public void StoreTo(ChartArea area)
        {
            area.Light = (Light)_light.Clone();
        }

        /// <summary>
        /// CheckedChanged fires for both the button being cleared and the one being set, so only
        /// the newly checked one acts. Its Tag is parsed as a LightType name, e.g.
        /// "FiniteDirectional" for rbPoint. Choosing Ambient disables the ratio and position
        /// controls, and a failure shows as an error icon on the button.
        /// </summary>
        private void rbLightType_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (_light != null && rb != null && rb.Checked)
            {
                try
                {
                    errorProvider.SetError(sender as Control, string.Empty);
                    _light.Type = (LightType)Enum.Parse(typeof(LightType), (string)(sender as RadioButton).Tag);
                    trackBarDirLightRatio.Enabled = nudX.Enabled = nudY.Enabled = nudZ.Enabled = 
                        !ReferenceEquals(rb, rbAmbient);
                }
                catch(Exception ex)
                {
                    errorProvider.SetError(sender as Control, ex.Message);
                }
            }
        }

        /// <summary>
        /// Shared by all three spin boxes for both ValueChanged and Validated. It always rebuilds
        /// Source from the three current values, e.g. X 100, Y 0, Z -50 gives (100, 0, -50).
        /// </summary>
        private void lightPos_ValueChanged(object sender, EventArgs e)
        {
            if (_light != null)
            {
                try
                {
                    errorProvider.SetError(sender as Control, string.Empty);
                    _light.Source = new Point3d((float)nudX.Value, (float)nudY.Value, (float)nudZ.Value);
                }
                catch (Exception ex)
                {
                    errorProvider.SetError(sender as Control, ex.Message);
                }
            }
        }

        private void trackBarDirLightRatio_ValueChanged(object sender, EventArgs e)
        {
            if (_light != null)
            {
                try
                {
                    errorProvider.SetError(sender as Control, string.Empty);
                    // Maps the 0..100 position to a ratio, e.g. 75 gives 0.75. The float cast
                    // keeps the division from truncating to 0.
                    _light.DirectionalRatio = (float)trackBarDirLightRatio.Value / 100;
                }
                catch (Exception ex)
                {
                    errorProvider.SetError(sender as Control, ex.Message);
                }
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Closes the drop-down only when this control sits directly in a ToolStripDropDown;
            // otherwise the click has no effect.
            ToolStripDropDown toolStrip = this.Parent as ToolStripDropDown;
            if (toolStrip != null)
            {
                toolStrip.Close();
            }
        }
    }
}
