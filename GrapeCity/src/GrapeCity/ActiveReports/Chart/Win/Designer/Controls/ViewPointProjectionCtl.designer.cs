namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
    partial class ViewPointProjectionCtl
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
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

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

        /// <summary> 
        /// Required method for Designer support - do not modify 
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
            this.panelViewPoint = new FlickerFreePanel();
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
    }
}
