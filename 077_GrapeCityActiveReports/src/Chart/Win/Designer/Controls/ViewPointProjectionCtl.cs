/*
 * A drop-down editor for a chart area's 3D view. InitFrom loads a clone of the area's projection
 * into the controls and into a preview chart. The track bars, numeric boxes, checkbox and mouse
 * drags on the preview then edit that clone, and StoreTo writes a fresh clone plus the z-depth
 * ratio back to an area. The projection handlers return early until InitFrom has set _projection,
 * so InitFrom must run before editing and before StoreTo. Exceptions thrown while a value is
 * applied are shown beside the control that raised the event and do not propagate.
 */
using ProjectionType = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.ProjectionType;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Xml;
	using System.ComponentModel;
	using System.Reflection;
	using System.Text;

	using GrapeCity.ActiveReports.Chart.Exchange;
	using GrapeCity.ActiveReports.Chart.Graphics;
	using GrapeCity.ActiveReports.Chart.Win.Globalization;

	internal sealed class ViewPointProjectionCtl : System.Windows.Forms.UserControl
	{
		#region Controls

		private System.Windows.Forms.TrackBar trackBarHorizontalRotation;
		private System.Windows.Forms.Label labelHorizontalRotation;
		private System.Windows.Forms.Label labelVerticalRotation;
		private System.Windows.Forms.TrackBar trackBarVerticalRotation;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private FlickerFreePanel panelViewPoint;
		private FlatNumericUpDown nudZDepth;
		private FlatNumericUpDown nudDY;
		private FlatNumericUpDown nudDX;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.CheckBox checkBoxOrtogonal;
		private FlatButton buttonOK;
		private System.Windows.Forms.Panel panelOrtho;
		private System.Windows.Forms.Panel panelPerspective;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.TrackBar trackBarPerspRatio;
		private FlatNumericUpDown nudPerspRatio;
		private FlatNumericUpDown nudHR;
		private FlatNumericUpDown nudVR;
		private System.Windows.Forms.ErrorProvider errorProvider;

		#endregion

		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Preview chart. Handlers and InitFrom index its first chart area, so at least one area
		/// must exist once construction ends.
		/// </summary>
		private readonly SharpGraph sgrph;
		/// <summary>
		/// Position at the last press or move; each drag delta is measured from it.
		/// </summary>
		private Point _lastMousePos = Point.Empty;
		/// <summary>
		/// True only between a left-button press on the preview and the next release.
		/// </summary>
		private bool _trackingAngles = false;
		private Func<Graphics, GrapeCity.ActiveReports.Chart.Graphics.Canvas> _canvasFactory;
		/// <summary>
		/// Working copy under edit. It is null until InitFrom runs, and most handlers use that as
		/// their guard.
		/// </summary>
		private Projection _projection = null;

		/// <summary>
		/// The constructor hands the preview this field while it is still null, so the preview
		/// receives a real factory only once this method is called.
		/// </summary>
		internal void SetCanvasFactory(Func<Graphics, GrapeCity.ActiveReports.Chart.Graphics.Canvas> canvasFactory)
		{
			_canvasFactory = canvasFactory;
			sgrph.SetCanvasFactory(_canvasFactory);
		}

		public ViewPointProjectionCtl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.nudDX.BringToFront();
			this.nudDY.BringToFront();
			this.labelVerticalRotation.BringToFront();
			this.nudPerspRatio.BringToFront();
			Font = DefaultFontFactory.DefaultWinFormsFont;
			LocalizeComponent();

			// Gives the preview panel equal margins above and below. For example, a control 200
			// high with the panel at top 10 yields a panel 180 high.
			panelViewPoint.Height = Height - panelViewPoint.Top * 2;

			// The two option panels share one spot; the projection type decides which one is
			// visible.
			panelPerspective.Location = panelOrtho.Location;
			// Widens the rotation boxes to the track bars' -90..90 range, because the designer
			// code sets both bounds to 90.
			nudHR.Maximum = nudVR.Maximum = 90;
			nudHR.Minimum = nudVR.Minimum = -90;

			// Created after InitializeComponent, so value-changed events raised during designer
			// setup find sgrph or _projection null and do nothing.
			sgrph = new SharpGraph(null);
			sgrph.SetCanvasFactory(_canvasFactory);

			// Load default light direction from resources:
			try
			{
				// The resource string is parsed as XML with DTDs prohibited and no resolver, then
				// loaded into the preview chart.
				string LutronDef = new System.Resources.ResourceManager(
					"GrapeCity.ActiveReports.Chart.Win.Designer.ControlData",
					this.GetType().Assembly).GetString("LightDirCtl", System.Globalization.CultureInfo.CurrentCulture);
				XmlDocument xd = new XmlDocument();
				XmlReaderSettings settins = new XmlReaderSettings
				{
					DtdProcessing = DtdProcessing.Prohibit,
					XmlResolver = null
				};
				using (XmlReader tr = XmlReader.Create(new System.IO.StringReader(LutronDef), settins))
				{
					xd.Load(tr);
				}
				Persistence.FromXml(sgrph, xd.DocumentElement);
			}
			catch
			{
				// Whatever fails while reading or loading, the preview still needs one area
				// because later code indexes ChartAreas[0].
				if(sgrph.ChartAreas.Count == 0)	// No chart area loaded
					sgrph.ChartAreas.Add(new ChartArea(true));
			}
			sgrph.SetDesignMode(true);

			sgrph.Cursor = Cursors.SizeAll;
			// Dragging on the preview rotates the view through the three mouse handlers.
			sgrph.MouseDown += new MouseEventHandler(sgrph_MouseDown);
			sgrph.MouseUp += new MouseEventHandler(sgrph_MouseUp);
			sgrph.MouseMove += new MouseEventHandler(sgrph_MouseMove);

			panelViewPoint.SuspendLayout();
			panelViewPoint.Controls.Add(sgrph);
			sgrph.Dock = DockStyle.Fill;
			panelViewPoint.ResumeLayout(true);
		}

		private void LocalizeComponent()
		{
			this.labelHorizontalRotation.Text = strings.ViewPointProjectionCtlLabelHorizontalRotationText;
			this.labelVerticalRotation.Text = strings.ViewPointProjectionCtlLabelVerticalRotationText;
			this.label7.Text = strings.ViewPointProjectionCtlLabel7Text;
			this.label8.Text = strings.ViewPointProjectionCtlLabel8Text;
			this.label9.Text = strings.ViewPointProjectionCtlLabel9Text;
			this.checkBoxOrtogonal.Text = strings.ViewPointProjectionCtlCheckBoxOrtogonalText;
			this.label11.Text = strings.ViewPointProjectionCtlLabel11Text;
		}

		/// <summary>
		/// Clean up any resources being used.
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support -- do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewPointProjectionCtl));
			this.trackBarHorizontalRotation = new System.Windows.Forms.TrackBar();
			this.labelHorizontalRotation = new System.Windows.Forms.Label();
			this.labelVerticalRotation = new System.Windows.Forms.Label();
			this.trackBarVerticalRotation = new System.Windows.Forms.TrackBar();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.checkBoxOrtogonal = new System.Windows.Forms.CheckBox();
			this.panelOrtho = new System.Windows.Forms.Panel();
			this.panelPerspective = new System.Windows.Forms.Panel();
			this.label13 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.trackBarPerspRatio = new System.Windows.Forms.TrackBar();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.nudDX = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown();
            this.nudDY = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown();
            this.nudVR = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown();
            this.nudHR = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown();
            this.nudZDepth = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown();
            this.buttonOK = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
            this.panelViewPoint = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlickerFreePanel();
            this.nudPerspRatio = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarHorizontalRotation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarVerticalRotation)).BeginInit();
            this.panelOrtho.SuspendLayout();
            this.panelPerspective.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarPerspRatio)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudDX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudDY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudVR)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudHR)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudZDepth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudPerspRatio)).BeginInit();
            this.SuspendLayout();
            // 
            // trackBarHorizontalRotation
            // 
            resources.ApplyResources(this.trackBarHorizontalRotation, "trackBarHorizontalRotation");
            this.trackBarHorizontalRotation.LargeChange = 15;
            this.trackBarHorizontalRotation.Maximum = 90;
            this.trackBarHorizontalRotation.Minimum = -90;
            this.trackBarHorizontalRotation.Name = "trackBarHorizontalRotation";
            this.trackBarHorizontalRotation.SmallChange = 5;
            this.trackBarHorizontalRotation.TickFrequency = 15;
            this.trackBarHorizontalRotation.Scroll += new System.EventHandler(this.trackBarRotation_Scroll);
            // 
            // labelHorizontalRotation
            // 
            resources.ApplyResources(this.labelHorizontalRotation, "labelHorizontalRotation");
            this.labelHorizontalRotation.Name = "labelHorizontalRotation";
            // 
            // labelVerticalRotation
            // 
            resources.ApplyResources(this.labelVerticalRotation, "labelVerticalRotation");
            this.labelVerticalRotation.Name = "labelVerticalRotation";
            // 
            // trackBarVerticalRotation
            // 
            resources.ApplyResources(this.trackBarVerticalRotation, "trackBarVerticalRotation");
            this.trackBarVerticalRotation.LargeChange = 15;
            this.trackBarVerticalRotation.Maximum = 90;
            this.trackBarVerticalRotation.Minimum = -90;
            this.trackBarVerticalRotation.Name = "trackBarVerticalRotation";
            this.trackBarVerticalRotation.SmallChange = 5;
            this.trackBarVerticalRotation.TickFrequency = 15;
            this.trackBarVerticalRotation.Scroll += new System.EventHandler(this.trackBarRotation_Scroll);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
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
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // checkBoxOrtogonal
            // 
            this.checkBoxOrtogonal.Checked = true;
            this.checkBoxOrtogonal.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxOrtogonal, "checkBoxOrtogonal");
            this.checkBoxOrtogonal.Name = "checkBoxOrtogonal";
            this.checkBoxOrtogonal.CheckedChanged += new System.EventHandler(this.checkBoxOrtogonal_CheckedChanged);
            // 
            // panelOrtho
            // 
            this.panelOrtho.Controls.Add(this.label7);
            this.panelOrtho.Controls.Add(this.nudDX);
            this.panelOrtho.Controls.Add(this.label8);
            this.panelOrtho.Controls.Add(this.nudDY);
            resources.ApplyResources(this.panelOrtho, "panelOrtho");
            this.panelOrtho.Name = "panelOrtho";
            // 
            // panelPerspective
            // 
            this.panelPerspective.BackColor = System.Drawing.SystemColors.Control;
            this.panelPerspective.Controls.Add(this.label13);
            this.panelPerspective.Controls.Add(this.label10);
            this.panelPerspective.Controls.Add(this.label11);
            this.panelPerspective.Controls.Add(this.nudPerspRatio);
            this.panelPerspective.Controls.Add(this.trackBarPerspRatio);
            resources.ApplyResources(this.panelPerspective, "panelPerspective");
            this.panelPerspective.Name = "panelPerspective";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // trackBarPerspRatio
            // 
            resources.ApplyResources(this.trackBarPerspRatio, "trackBarPerspRatio");
            this.trackBarPerspRatio.Maximum = 100;
            this.trackBarPerspRatio.Name = "trackBarPerspRatio";
            this.trackBarPerspRatio.SmallChange = 5;
            this.trackBarPerspRatio.TickFrequency = 15;
            this.trackBarPerspRatio.Scroll += new System.EventHandler(this.trackBarPerspRatio_Scroll);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            resources.ApplyResources(this.errorProvider, "errorProvider");
            // 
            // nudDX
            // 
            this.nudDX.DecimalPlaces = 2;
            this.nudDX.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            resources.ApplyResources(this.nudDX, "nudDX");
            this.nudDX.Maximum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.nudDX.Name = "nudDX";
            this.nudDX.ValueChanged += new System.EventHandler(this.nudDX_ValueChanged);
            this.nudDX.Validated += new System.EventHandler(this.nudDX_ValueChanged);
            // 
            // nudDY
            // 
            this.nudDY.DecimalPlaces = 2;
            this.nudDY.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            resources.ApplyResources(this.nudDY, "nudDY");
            this.nudDY.Maximum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.nudDY.Name = "nudDY";
            this.nudDY.ValueChanged += new System.EventHandler(this.nudDY_ValueChanged);
            this.nudDY.Validated += new System.EventHandler(this.nudDY_ValueChanged);
            // 
            // nudVR
            // 
            resources.ApplyResources(this.nudVR, "nudVR");
            this.nudVR.Maximum = new decimal(new int[] {
            90,
            0,
            0,
            0});
            this.nudVR.Minimum = new decimal(new int[] {
            90,
            0,
            0,
            0});
            this.nudVR.Name = "nudVR";
            this.nudVR.Value = new decimal(new int[] {
            90,
            0,
            0,
            0});
            this.nudVR.ValueChanged += new System.EventHandler(this.flatVR_ValueChanged);
            this.nudVR.Validated += new System.EventHandler(this.flatVR_ValueChanged);
            // 
            // nudHR
            // 
            resources.ApplyResources(this.nudHR, "nudHR");
            this.nudHR.Maximum = new decimal(new int[] {
            90,
            0,
            0,
            0});
            this.nudHR.Minimum = new decimal(new int[] {
            90,
            0,
            0,
            0});
            this.nudHR.Name = "nudHR";
            this.nudHR.Value = new decimal(new int[] {
            90,
            0,
            0,
            0});
            this.nudHR.ValueChanged += new System.EventHandler(this.flatHR_ValueChanged);
            this.nudHR.Validated += new System.EventHandler(this.flatHR_ValueChanged);
            // 
            // nudZDepth
            // 
            this.nudZDepth.DecimalPlaces = 2;
            this.nudZDepth.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            resources.ApplyResources(this.nudZDepth, "nudZDepth");
            this.nudZDepth.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudZDepth.Name = "nudZDepth";
            this.nudZDepth.ValueChanged += new System.EventHandler(this.nudZDepth_ValueChanged);
            this.nudZDepth.Validated += new System.EventHandler(this.nudZDepth_ValueChanged);
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // panelViewPoint
            // 
            this.panelViewPoint.BackColor = System.Drawing.Color.Transparent;
            this.panelViewPoint.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelViewPoint.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.panelViewPoint, "panelViewPoint");
            this.panelViewPoint.Name = "panelViewPoint";
            // 
            // nudPerspRatio
            // 
            resources.ApplyResources(this.nudPerspRatio, "nudPerspRatio");
            this.nudPerspRatio.Name = "nudPerspRatio";
            this.nudPerspRatio.ValueChanged += new System.EventHandler(this.nudPerspRatio_ValueChanged);
            this.nudPerspRatio.Validated += new System.EventHandler(this.nudPerspRatio_ValueChanged);
            // 
            // ViewPointProjectionCtl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panelOrtho);
            this.Controls.Add(this.nudVR);
            this.Controls.Add(this.nudHR);
            this.Controls.Add(this.checkBoxOrtogonal);
            this.Controls.Add(this.nudZDepth);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelHorizontalRotation);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.panelViewPoint);
            this.Controls.Add(this.labelVerticalRotation);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.trackBarVerticalRotation);
            this.Controls.Add(this.trackBarHorizontalRotation);
            this.Controls.Add(this.panelPerspective);
            this.Name = "ViewPointProjectionCtl";
            ((System.ComponentModel.ISupportInitialize)(this.trackBarHorizontalRotation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarVerticalRotation)).EndInit();
            this.panelOrtho.ResumeLayout(false);
            this.panelPerspective.ResumeLayout(false);
            this.panelPerspective.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarPerspRatio)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudDX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudDY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudVR)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudHR)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudZDepth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudPerspRatio)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		public void InitFrom(ChartArea area)
		{
			// The same clone is assigned to the preview's first area and to _projection, and later
			// handlers edit _projection.
			sgrph.ChartAreas[0].Projection = _projection = (Projection)area.Projection.Clone();

			// The horizontal bar shows the angle negated. HorizontalRotation 30 puts the bar at
			// -30, while nudHR shows 30. A value outside a control's range makes the assignment
			// throw.
			trackBarHorizontalRotation.Value = -(int)_projection.HorizontalRotation;
			trackBarVerticalRotation.Value = (int)_projection.VerticalRotation;
			nudDX.Value = (decimal)_projection.ProjectionDX;
			nudDY.Value = (decimal)_projection.ProjectionDY;
			nudZDepth.Value = (decimal)area.ZDepthRatio;
			// The bar is set first and its value is copied into the box, so both show the same
			// whole percentage.
			nudPerspRatio.Value = (trackBarPerspRatio.Value = (int)_projection.PerspectiveRatioPct);

			checkBoxOrtogonal.Checked = _projection.ProjectionType == ProjectionType.Orthogonal;
			panelPerspective.Visible = _projection.ProjectionType == ProjectionType.Perspective;
			panelOrtho.Visible = _projection.ProjectionType == ProjectionType.Orthogonal;
			// Setting a track bar's Value from code raises no Scroll event, so the handler is
			// called directly to copy both angles into nudHR and nudVR.
			trackBarRotation_Scroll(trackBarVerticalRotation, new EventArgs());
			trackBarRotation_Scroll(trackBarHorizontalRotation, new EventArgs());
		}

		/// <summary>
		/// Gives the area its own clone rather than _projection itself. This throws if InitFrom has
		/// not run.
		/// </summary>
		public void StoreTo(ChartArea area)
		{
			area.Projection = (Projection)_projection.Clone();
			area.ZDepthRatio = (float)nudZDepth.Value;
		}

		/// <summary>
		/// Converts drag distance to degrees, with the full preview width or height mapping to 180.
		/// For a preview 200 wide, a drag 50 px to the right gives fdx = 0.25, which adds 45 to the
		/// horizontal bar. Results are clamped to -90..90 and truncated to int.
		/// </summary>
		private void sgrph_MouseMove(Object sender, MouseEventArgs e)
		{
			if(_projection == null)
				return ;
			if (!_trackingAngles)
				return ;
			if(sgrph.Width==0 || sgrph.Height==0)
				return;
			float fdx = ((float)(e.X - _lastMousePos.X))/(float)sgrph.Width;
			float fdy = ((float)(e.Y - _lastMousePos.Y))/(float)sgrph.Height;

			float first = trackBarHorizontalRotation.Value;
			float second = trackBarVerticalRotation.Value;
			if(_trackingAngles)
			{
				first	 += fdx * 180;
				second += fdy * 180;
			}
			trackBarHorizontalRotation.Value = (int)(Math.Min(Math.Max(first,-90),90));
			trackBarVerticalRotation.Value   = (int)(Math.Min(Math.Max(second,-90),90));
			// Setting the boxes raises their ValueChanged handlers, which write the same angles
			// back to the bars and the projection.
			nudHR.Value = -trackBarHorizontalRotation.Value;
			nudVR.Value = trackBarVerticalRotation.Value;
			// Moves the reference point so the next move adds only its own delta.
			_lastMousePos = new Point( e.X, e.Y );

			// and apply it!
            _projection.HorizontalRotation = -trackBarHorizontalRotation.Value;
			_projection.VerticalRotation = trackBarVerticalRotation.Value;
		}

		private void sgrph_MouseDown(Object sender, MouseEventArgs e)
		{
			// Only the left button starts a drag; any other button clears tracking.
			_trackingAngles = e.Button == MouseButtons.Left;
			_lastMousePos = new Point( e.X, e.Y );
		}

		private void sgrph_MouseUp(Object sender, MouseEventArgs e)
		{
			_trackingAngles = false;
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// Closes the hosting drop-down when there is one; otherwise the click does nothing.
			ToolStripDropDown drp = Parent as ToolStripDropDown;
			if (drp != null)
				drp.Close();
		}

		/// <summary>
		/// Both rotation bars share this handler, and the sender decides which angle is written. It
		/// clears any earlier error first, then on failure shows the exception message beside the
		/// bar.
		/// </summary>
		private void trackBarRotation_Scroll(object sender, EventArgs e)
		{
			if (_projection == null)
				return;
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				var trackBar = sender as TrackBar;
				if (trackBar == trackBarHorizontalRotation)
				{
					// Negated so the box and the projection agree while the bar runs the other
					// way.
					_projection.HorizontalRotation = -trackBar.Value;
					nudHR.Value = -trackBar.Value;
				}
				else if (trackBar == trackBarVerticalRotation)
				{
					_projection.VerticalRotation = trackBar.Value;
					nudVR.Value = trackBar.Value;
				}
			}
			catch (Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void checkBoxOrtogonal_CheckedChanged(object sender, EventArgs e)
		{
			if (_projection == null)
				return;
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				// Swaps the visible option panel: offsets for orthogonal, ratio for perspective.
				if (checkBoxOrtogonal.Checked)
				{
					_projection.ProjectionType = ProjectionType.Orthogonal;
					panelPerspective.Visible = false;
					panelOrtho.Visible = true;
				}
				else
				{
					_projection.ProjectionType = ProjectionType.Perspective;
					panelOrtho.Visible = false;
					panelPerspective.Visible = true;
				}
			}
			catch (Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void nudZDepth_ValueChanged(object sender, System.EventArgs e)
		{
			// Guards on the preview rather than _projection because this value goes to the
			// preview's area. It reaches the edited area only through StoreTo.
			if (sgrph == null)
				return;
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				sgrph.ChartAreas[0].ZDepthRatio = (float)nudZDepth.Value;
			}
			catch (Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void nudDX_ValueChanged(object sender, EventArgs e)
		{
			if (_projection == null)
				return;
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				_projection.ProjectionDX = (float)nudDX.Value;
			}
			catch (Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void nudDY_ValueChanged(object sender, EventArgs e)
		{
			if (_projection == null)
				return;
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				_projection.ProjectionDY = (float)nudDY.Value;
			}
			catch (Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void flatHR_ValueChanged(object sender, EventArgs e)
		{
			if (_projection == null)
				return;
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				// The box holds the angle and the bar holds its negation. A box value of 20 puts
				// the bar at -20 and HorizontalRotation back at 20.
				trackBarHorizontalRotation.Value = (int)-nudHR.Value;
				_projection.HorizontalRotation = -trackBarHorizontalRotation.Value;
			}
			catch (Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void flatVR_ValueChanged(object sender, EventArgs e)
		{
			if (_projection == null)
				return;
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				// The vertical angle is not negated, so box, bar and projection all hold the same
				// number.
				_projection.VerticalRotation = trackBarVerticalRotation.Value = (int)nudVR.Value;
			}
			catch (Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void trackBarPerspRatio_Scroll(object sender, EventArgs e)
		{
			if (_projection == null)
				return;
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				// Writes only when the ratio differs. The box is set first, which raises
				// nudPerspRatio_ValueChanged before this line assigns the projection.
				if (_projection.PerspectiveRatioPct != trackBarPerspRatio.Value)
					_projection.PerspectiveRatioPct = (int)(nudPerspRatio.Value = trackBarPerspRatio.Value);
			}
			catch (Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void nudPerspRatio_ValueChanged(object sender, EventArgs e)
		{
			if (_projection == null)
				return;
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				// The box value is truncated to int before it is compared and copied to the bar,
				// whose range is 0..100.
				if(_projection.PerspectiveRatioPct != (int)nudPerspRatio.Value)
					_projection.PerspectiveRatioPct = (trackBarPerspRatio.Value = (int)nudPerspRatio.Value);
			}
			catch (Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}
	}
}
