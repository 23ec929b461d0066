namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	partial class LightDirCtl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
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
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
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
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private SharpGraph sgrph;
		private System.Windows.Forms.ErrorProvider errorProvider;
	}
}
