/*
 * Edits a chart area's 3D projection: rotation angles, orthogonal offsets or perspective ratio,
 * and Z depth, with a live SharpGraph preview loaded from an embedded XML resource. InitFrom
 * clones the area's projection into the shared _projection field and the preview's first chart
 * area, and the track bars, numeric boxes, checkbox and mouse drags then edit that object. StoreTo
 * writes a fresh clone and the Z depth back to a caller's area. Horizontal rotation is shown
 * negated on its track bar, while the projection and nudHR share a sign. Until InitFrom runs, the
 * projection handlers return early because _projection is null.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	/// <summary>
	/// Summary description for ViewPointProjectionCtl.
	/// </summary>
	internal sealed class ViewPointProjectionCtl : UserControl // ( se 107812
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private TrackBar trackBarHorizontalRotation;
		private Label labelHorizontalRotation;
		private Label labelVerticalRotation;
		private TrackBar trackBarVerticalRotation;
		private Label label1;
		private Label label2;
		private Label label3;
		private Label label4;
		private Label label5;
		private Label label6;
		private FlickerFreePanel panelViewPoint;
		private FlatNumericUpDown nudZDepth;
		private FlatNumericUpDown nudDY;
		private FlatNumericUpDown nudDX;
		private Label label7;
		private Label label8;
		private Label label9;
		private CheckBox checkBoxOrtogonal;
		private FlatButton buttonOK;
		private Panel panelOrtho;
		private Panel panelPerspective;
		private Label label10;
		private Label label11;
		private Label label13;
		private TrackBar trackBarPerspRatio;
		private FlatNumericUpDown nudPerspRatio;
		private FlatNumericUpDown nudHR;
		private FlatNumericUpDown nudVR;
		private ErrorProvider errorProvider;

		/// <summary>
		/// Assigned in the constructor after InitializeComponent, so it is still null for any
		/// handler fired during designer initialization.
		/// </summary>
		readonly SharpGraph sgrph;
		/// <summary>
		/// True only between a left-button MouseDown and the following MouseUp on the preview.
		/// </summary>
		bool _trackingAngles = false;

		Func<System.Drawing.Graphics, GrapeCity.ActiveReports.Chart.Graphics.Canvas> _canvasFactory;
		/// <summary>
		/// The constructor passes the field while it is still unset, so a factory reaches the
		/// preview only through this method.
		/// </summary>
		internal void SetCanvasFactory(Func<System.Drawing.Graphics, GrapeCity.ActiveReports.Chart.Graphics.Canvas> canvasFactory)
		{
			_canvasFactory = canvasFactory;
			sgrph.SetCanvasFactory(_canvasFactory);
		}
		/// <summary>
		/// The clone set on the preview area in InitFrom; handlers edit it and StoreTo copies it
		/// out.
		/// </summary>
		Projection _projection;
		/// <summary>
		/// Drag deltas are measured from this point, which advances on every tracked move.
		/// </summary>
		Point _lastMousePos = Point.Empty;
		public ViewPointProjectionCtl()
		{
			InitializeComponent();
			nudDX.BringToFront();
			nudDY.BringToFront();	// visibility switching depends on z-order
			labelVerticalRotation.BringToFront();
			nudPerspRatio.BringToFront();
			// se 180992 - setting font to prevent displaying horisontal scrollbar
			this.Font = DefaultFontFactory.DefaultWinFormsFont;
			buttonOK.Font = DefaultFontFactory.GetDefaultWinFormsFont(14);

			LocalizeComponent();
			// Leaves an equal margin above and below the preview, e.g. Height 200 and Top 8 give
			// 184.
			this.panelViewPoint.Height = Height - panelViewPoint.Top * 2;
			// put both panels in the same location - sync is handled in the visibility change events
			panelPerspective.Location = panelOrtho.Location;
			// the nudXX controls are Validated by other controls when using arrow buttons. (event processing order in MS belongs to container, but Mono sends them to the controls)
			this.nudHR.Maximum = this.nudVR.Maximum = 90;
			// The designer code gives both boxes a minimum of 90; this widens them to -90..90 to
			// match the rotation track bars.
			this.nudHR.Minimum = this.nudVR.Minimum = -90;

			sgrph = new SharpGraph(null);
			sgrph.SetCanvasFactory(_canvasFactory);

			try
			{
				// Any failure here, such as a missing resource giving a null string to
				// StringReader, falls to the catch, which ensures one chart area exists because
				// InitFrom and nudZDepth_ValueChanged index ChartAreas[0].
				System.Resources.ResourceManager rmng = new System.Resources.ResourceManager("GrapeCity.ActiveReports.Chart.Win.Designer.ControlData", this.GetType().Assembly );
				string code = rmng.GetString("LightDirCtl",  System.Globalization.CultureInfo.CurrentCulture );
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				var settings = new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Prohibit, XmlResolver = null };
				using (var reader = System.Xml.XmlReader.Create(new StringReader(code), settings))
				{
					doc.Load(reader);
				}
				Persistence.FromXml( sgrph, doc.DocumentElement );
			}
			catch
			{
				if (sgrph.ChartAreas.Count == 0)
					sgrph.ChartAreas.Add( new ChartArea( true ) );
			}
			sgrph.SetDesignMode(true);

			// The size-all cursor marks the preview as draggable; the mouse handlers below turn
			// drags into rotation.
			sgrph.Cursor = Cursors.SizeAll;

			sgrph.MouseDown += new MouseEventHandler(sgrph_MouseDown);
			sgrph.MouseUp += new MouseEventHandler(sgrph_MouseUp);
			sgrph.MouseMove += new MouseEventHandler(sgrph_MouseMove);
			// Layout is suspended so adding and docking the preview is laid out once.
			panelViewPoint.SuspendLayout();
			this.panelViewPoint.Controls.Add(sgrph);
			sgrph.Dock = DockStyle.Fill;
			panelViewPoint.ResumeLayout(true);
		}

		/// <summary>
		/// Runs after InitializeComponent, so these strings replace the texts applied from the form
		/// resources.
		/// </summary>
		private void LocalizeComponent()
		{
			labelHorizontalRotation.Text = ResourceStrings.viewPointProjectionCtlHorizontalRotation;
			labelVerticalRotation.Text = ResourceStrings.viewPointProjectionCtlVerticalRotation;
			label7.Text = ResourceStrings.viewPointProjectionCtlDy1;
			label8.Text = ResourceStrings.viewPointProjectionCtlDx;
			label9.Text = ResourceStrings.viewPointProjectionCtlZdepth;
			checkBoxOrtogonal.Text = ResourceStrings.viewPointProjectionCtlOrtho;
			label11.Text = ResourceStrings.viewPointProjectionCtlPerspRatio;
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GrapeCity.ActiveReports.Chart.Win.Designer.Controls.ViewPointProjectionCtl));
			this.trackBarHorizontalRotation = new TrackBar();
			this.labelHorizontalRotation = new Label();
			this.labelVerticalRotation = new Label();
			this.trackBarVerticalRotation = new TrackBar();
			this.label1 = new Label();
			this.label2 = new Label();
			this.label3 = new Label();
			this.label4 = new Label();
			this.label5 = new Label();
			this.label6 = new Label();
			this.label7 = new Label();
			this.label8 = new Label();
			this.label9 = new Label();
			this.checkBoxOrtogonal = new CheckBox();
			this.panelOrtho = new Panel();
			this.panelPerspective = new Panel();
			this.label13 = new Label();
			this.label10 = new Label();
			this.label11 = new Label();
			this.trackBarPerspRatio = new TrackBar();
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
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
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

		/// <summary>
		/// Setting the numeric boxes fires their ValueChanged handlers, which write the same values
		/// back to _projection because it is already assigned. Setting TrackBar.Value raises no
		/// Scroll, so the last two calls sync nudHR and nudVR explicitly. Values outside a
		/// control's range, such as a rotation beyond ±90 or DX above 3, make the WinForms setter
		/// throw.
		/// </summary>
		public void InitFrom( ChartArea area )
		{
			_projection = sgrph.ChartAreas[0].Projection = (Projection)area.Projection.Clone();
			// A projection rotation of 30 shows as -30 on the track bar and 30 in nudHR.
			trackBarHorizontalRotation.Value = -(int)_projection.HorizontalRotation;
			trackBarVerticalRotation.Value = (int)_projection.VerticalRotation;
			nudDX.Value = (decimal)_projection.ProjectionDX;
			nudDY.Value = (decimal)_projection.ProjectionDY;
			nudZDepth.Value = (decimal)area.ZDepthRatio;
			nudPerspRatio.Value = trackBarPerspRatio.Value = (int)_projection.PerspectiveRatioPct;
			// Changing Checked fires CheckedChanged, but visibility is also set directly below for
			// when Checked already matches and no event fires.
			this.checkBoxOrtogonal.Checked = (_projection.ProjectionType == ProjectionType.Orthogonal);
			this.panelPerspective.Visible = (_projection.ProjectionType == ProjectionType.Perspective);
			this.panelOrtho.Visible = (_projection.ProjectionType == ProjectionType.Orthogonal);
			trackBarRotation_Scroll( trackBarVerticalRotation, new EventArgs() );
			trackBarRotation_Scroll( trackBarHorizontalRotation, new EventArgs() );
		}
		/// <summary>
		/// Stores a clone so later edits in this control do not reach the area; the Z depth comes
		/// from the box.
		/// </summary>
		public void StoreTo( ChartArea area )
		{
			area.Projection = (Projection)_projection.Clone();
			area.ZDepthRatio = (float)nudZDepth.Value;
		}

		/// <summary>
		/// A drag across the full preview width or height equals 180 degrees: on a 300 pixel wide
		/// preview, moving 50 pixels right adds 30 to the track bar, so HorizontalRotation drops by
		/// 30. Results are clamped to ±90 and truncated to int. The zero-size check avoids dividing
		/// by a zero width or height.
		/// </summary>
		private void sgrph_MouseMove(object sender, MouseEventArgs e)
		{
			if(_projection == null || !_trackingAngles)
				return;
			if(this.sgrph.Width == 0 || this.sgrph.Height == 0)
				return;
			float dx = (float)(e.X - _lastMousePos.X) / (float)sgrph.Width;
			float dy = (float)(e.Y - _lastMousePos.Y) / (float)sgrph.Height;
			
			float absHorRot = trackBarHorizontalRotation.Value;
			float absVertRot = trackBarVerticalRotation.Value;
			if(_trackingAngles)
			{				
				absHorRot += (dx * 180.0f);
				absVertRot += (dy * 180.0f);
			}
			trackBarHorizontalRotation.Value = (int)Math.Min( Math.Max( absHorRot, -90 ), 90 );
			trackBarVerticalRotation.Value = (int)Math.Min( Math.Max( absVertRot, -90 ), 90 );
			// These assignments fire the numeric boxes' handlers, which set the same values again.
			nudHR.Value = -trackBarHorizontalRotation.Value;
			nudVR.Value = trackBarVerticalRotation.Value;

			_lastMousePos = new Point( e.X, e.Y );
			_projection.HorizontalRotation = (float) -trackBarHorizontalRotation.Value;
			_projection.VerticalRotation = (float)trackBarVerticalRotation.Value;
		}

		private void sgrph_MouseDown( object sender, MouseEventArgs e)
		{
			// Only the left button starts tracking; the start point is recorded for every button.
			_trackingAngles = (e.Button == MouseButtons.Left);
			_lastMousePos = new Point( e.X, e.Y);
		}

		private void sgrph_MouseUp(object sender, MouseEventArgs e)
		{
			_trackingAngles = false;
		}

		/// <summary>
		/// Closes the host only when the control sits directly in a ToolStripDropDown; otherwise
		/// the click does nothing.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			//FIX c81991
			ToolStripDropDown dd = this.Parent as ToolStripDropDown;
			if (dd != null)
				dd.Close();
		}

		/// <summary>
		/// Shared by both rotation track bars, told apart by sender; a setter exception appears as
		/// an error icon beside the sender.
		/// </summary>
		private void trackBarRotation_Scroll(object sender, EventArgs e)
		{
			if(_projection == null)
				return;
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				TrackBar tb = sender as TrackBar;
				if(tb == this.trackBarHorizontalRotation)
				{
					_projection.HorizontalRotation = (float) -tb.Value;
					nudHR.Value = -tb.Value;
				}
				else if(tb == this.trackBarVerticalRotation)
				{
					_projection.VerticalRotation = (float) tb.Value;
					nudVR.Value = tb.Value;
				}
			}
			catch(Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		/// <summary>
		/// Both panels share one location (set in the constructor), so hiding one and showing the
		/// other swaps them in place.
		/// </summary>
		private void checkBoxOrtogonal_CheckedChanged(object sender, EventArgs e)
		{
			if(_projection == null)
				return;
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				if(checkBoxOrtogonal.Checked)
				{
					_projection.ProjectionType = ProjectionType.Orthogonal;
					//FIX c82202
					this.panelPerspective.Visible = false;
					this.panelOrtho.Visible = true;
				}
				else
				{
					_projection.ProjectionType = ProjectionType.Perspective;
					this.panelOrtho.Visible = false;
					this.panelPerspective.Visible = true;
				}
			}
			catch(Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void nudZDepth_ValueChanged(object sender, EventArgs e)
		{
			// Guards calls that arrive before the constructor assigns sgrph; the value goes to the
			// preview area, and StoreTo reads it from the box.
			if(sgrph == null)
				return;
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				sgrph.ChartAreas[0].ZDepthRatio = (float)nudZDepth.Value;
			}
			catch(Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void nudDX_ValueChanged(object sender, EventArgs e)
		{
			if(_projection == null)
				return;
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				// The designer limits the box to a maximum of 3 in steps of 0.1.
				_projection.ProjectionDX = (float)nudDX.Value;
			}
			catch(Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void nudDY_ValueChanged(object sender, EventArgs e)
		{
			if(_projection == null)
				return;
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				_projection.ProjectionDY = (float)nudDY.Value;
			}
			catch(Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void flatHR_ValueChanged(object sender, EventArgs e)
		{
			if(_projection == null)
				return;
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				// Setting the track bar throws if the negated value is outside -90..90, and the
				// error shows beside the box.
				trackBarHorizontalRotation.Value = (int)(-nudHR.Value);
				_projection.HorizontalRotation = (float)(-trackBarHorizontalRotation.Value);
			}
			catch(Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void flatVR_ValueChanged(object sender, EventArgs e)
		{
			if(_projection == null)
				return;
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				// The int is stored on the track bar, then converted to float for the projection.
				_projection.VerticalRotation = trackBarVerticalRotation.Value = (int)nudVR.Value;
			}
			catch(Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void trackBarPerspRatio_Scroll(object sender, EventArgs e)
		{
			if(_projection == null)
				return;
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				// Setting nudPerspRatio fires its handler, which finds the ratio differing and
				// sets the track bar and ratio to the same value; the inequality checks stop
				// further updates.
				if(_projection.PerspectiveRatioPct != trackBarPerspRatio.Value)
					_projection.PerspectiveRatioPct = (int)(nudPerspRatio.Value = trackBarPerspRatio.Value);
			}
			catch(Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void nudPerspRatio_ValueChanged(object sender, EventArgs e)
		{
			if(_projection == null)
				return;
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				// Setting the track bar value here raises no Scroll, so this handler does not
				// re-enter.
				if(_projection.PerspectiveRatioPct != (int)nudPerspRatio.Value)
					_projection.PerspectiveRatioPct = (trackBarPerspRatio.Value = (int)nudPerspRatio.Value);
			}
			catch(Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}
	}
}
