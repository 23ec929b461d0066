namespace Teltavik.Slp.SlpAdvanceTools
{
    public partial class RemoteDiagnostics1
    {
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoteDiagnostics1));
            this.label1 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.txtScales = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.txtFreeM = new System.Windows.Forms.TextBox();
            this.txtMsize = new System.Windows.Forms.TextBox();
            this.txtProID = new System.Windows.Forms.TextBox();
            this.txtModel = new System.Windows.Forms.TextBox();
            this.label5 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.label4 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.label3 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.label2 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.groupDiagnostics = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
            this.label18 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.lblPeelSensorDistanceMM = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.label16 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.label15 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.txtPeerSensor = new System.Windows.Forms.TextBox();
            this.txtLableSensor = new System.Windows.Forms.TextBox();
            this.txtLabelLen = new System.Windows.Forms.TextBox();
            this.lblPeelSensorDistance = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.label11 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.label10 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.txtLabelCheck = new System.Windows.Forms.TextBox();
            this.txtPrintDensity = new System.Windows.Forms.TextBox();
            this.txtPrintDistance = new System.Windows.Forms.TextBox();
            this.txtHeadR = new System.Windows.Forms.TextBox();
            this.label9 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.label8 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.label7 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.label6 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.btSend = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.btRefresh = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.btClose = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.groupPrintHeadStatus = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
            this.label21 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.label20 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.label19 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.listViewHeadDot = new Teltavik.Slp.UI.WinControls.ListViewEx();
            this.btClear = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.btDump = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.tabPrinterInfo = new Teltavik.Slp.UI.WinControls.TabEx();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.groupPrintHeadStatus2 = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
            this.labelTitleEx2 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx5 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx13 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.listViewHeadDot2 = new Teltavik.Slp.UI.WinControls.ListViewEx();
            this.groupDiagnostics2 = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
            this.labelTitleEx1 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.lblPeelSensorDistanceMM2 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx3 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx4 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.txtPeerSensor2 = new System.Windows.Forms.TextBox();
            this.txtLableSensor2 = new System.Windows.Forms.TextBox();
            this.txtLabelLen2 = new System.Windows.Forms.TextBox();
            this.lblPeelSensorDistance2 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx6 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx7 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.txtLabelCheck2 = new System.Windows.Forms.TextBox();
            this.txtPrintDensity2 = new System.Windows.Forms.TextBox();
            this.txtPrintDistance2 = new System.Windows.Forms.TextBox();
            this.txtHeadR2 = new System.Windows.Forms.TextBox();
            this.labelTitleEx8 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx9 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx10 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx11 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.groupPrintHeadStatus3 = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
            this.labelTitleEx16 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx24 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx27 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.listViewHeadDot3 = new Teltavik.Slp.UI.WinControls.ListViewEx();
            this.groupDiagnostics3 = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
            this.labelTitleEx12 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.lblPeelSensorDistanceMM3 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx14 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx15 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.txtPeerSensor3 = new System.Windows.Forms.TextBox();
            this.txtLableSensor3 = new System.Windows.Forms.TextBox();
            this.txtLabelLen3 = new System.Windows.Forms.TextBox();
            this.lblPeelSensorDistance3 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx17 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx18 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.txtLabelCheck3 = new System.Windows.Forms.TextBox();
            this.txtPrintDensity3 = new System.Windows.Forms.TextBox();
            this.txtPrintDistance3 = new System.Windows.Forms.TextBox();
            this.txtHeadR3 = new System.Windows.Forms.TextBox();
            this.labelTitleEx19 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx20 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx21 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx22 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.groupPrintHeadStatus4 = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
            this.labelTitleEx35 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx38 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx45 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.listViewHeadDot4 = new Teltavik.Slp.UI.WinControls.ListViewEx();
            this.groupDiagnostics4 = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
            this.labelTitleEx23 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.lblPeelSensorDistanceMM4 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx25 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx26 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.txtPeerSensor4 = new System.Windows.Forms.TextBox();
            this.txtLableSensor4 = new System.Windows.Forms.TextBox();
            this.txtLabelLen4 = new System.Windows.Forms.TextBox();
            this.lblPeelSensorDistance4 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx28 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx29 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.txtLabelCheck4 = new System.Windows.Forms.TextBox();
            this.txtPrintDensity4 = new System.Windows.Forms.TextBox();
            this.txtPrintDistance4 = new System.Windows.Forms.TextBox();
            this.txtHeadR4 = new System.Windows.Forms.TextBox();
            this.labelTitleEx30 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx31 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx32 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx33 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.groupPrintHeadStatus5 = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
            this.labelTitleEx46 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx47 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx48 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.listViewHeadDot5 = new Teltavik.Slp.UI.WinControls.ListViewEx();
            this.groupDiagnostics5 = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
            this.labelTitleEx34 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.lblPeelSensorDistanceMM5 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx36 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx37 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.txtPeerSensor5 = new System.Windows.Forms.TextBox();
            this.txtLableSensor5 = new System.Windows.Forms.TextBox();
            this.txtLabelLen5 = new System.Windows.Forms.TextBox();
            this.lblPeelSensorDistance5 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx39 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx40 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.txtLabelCheck5 = new System.Windows.Forms.TextBox();
            this.txtPrintDensity5 = new System.Windows.Forms.TextBox();
            this.txtPrintDistance5 = new System.Windows.Forms.TextBox();
            this.txtHeadR5 = new System.Windows.Forms.TextBox();
            this.labelTitleEx41 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx42 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx43 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.labelTitleEx44 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.panel1.SuspendLayout();
            this.groupDiagnostics.SuspendLayout();
            this.groupPrintHeadStatus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.tabPrinterInfo.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.groupPrintHeadStatus2.SuspendLayout();
            this.groupDiagnostics2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.groupPrintHeadStatus3.SuspendLayout();
            this.groupDiagnostics3.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.groupPrintHeadStatus4.SuspendLayout();
            this.groupDiagnostics4.SuspendLayout();
            this.tabPage5.SuspendLayout();
            this.groupPrintHeadStatus5.SuspendLayout();
            this.groupDiagnostics5.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(9, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(124, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "Scales";
            // 
            // txtScales
            // 
            this.txtScales.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtScales.Location = new System.Drawing.Point(135, 9);
            this.txtScales.Name = "txtScales";
            this.txtScales.ReadOnly = true;
            this.txtScales.Size = new System.Drawing.Size(577, 22);
            this.txtScales.TabIndex = 1;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panel1.Controls.Add(this.txtFreeM);
            this.panel1.Controls.Add(this.txtMsize);
            this.panel1.Controls.Add(this.txtProID);
            this.panel1.Controls.Add(this.txtModel);
            this.panel1.Controls.Add(this.label5);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.panel1.Location = new System.Drawing.Point(8, 39);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(704, 73);
            this.panel1.TabIndex = 2;
            // 
            // txtFreeM
            // 
            this.txtFreeM.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtFreeM.Location = new System.Drawing.Point(532, 39);
            this.txtFreeM.Name = "txtFreeM";
            this.txtFreeM.ReadOnly = true;
            this.txtFreeM.Size = new System.Drawing.Size(110, 21);
            this.txtFreeM.TabIndex = 8;
            // 
            // txtMsize
            // 
            this.txtMsize.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtMsize.Location = new System.Drawing.Point(532, 7);
            this.txtMsize.Name = "txtMsize";
            this.txtMsize.ReadOnly = true;
            this.txtMsize.Size = new System.Drawing.Size(110, 21);
            this.txtMsize.TabIndex = 7;
            // 
            // txtProID
            // 
            this.txtProID.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtProID.Location = new System.Drawing.Point(180, 39);
            this.txtProID.Name = "txtProID";
            this.txtProID.ReadOnly = true;
            this.txtProID.Size = new System.Drawing.Size(110, 21);
            this.txtProID.TabIndex = 6;
            // 
            // txtModel
            // 
            this.txtModel.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtModel.Location = new System.Drawing.Point(180, 7);
            this.txtModel.Name = "txtModel";
            this.txtModel.ReadOnly = true;
            this.txtModel.Size = new System.Drawing.Size(110, 21);
            this.txtModel.TabIndex = 5;
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label5.Location = new System.Drawing.Point(374, 39);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(156, 30);
            this.label5.TabIndex = 4;
            this.label5.Text = "Free Memory";
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label4.Location = new System.Drawing.Point(374, 7);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(156, 30);
            this.label4.TabIndex = 3;
            this.label4.Text = "Memory Size";
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label3.Location = new System.Drawing.Point(16, 39);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(156, 30);
            this.label3.TabIndex = 2;
            this.label3.Text = "Program Version";
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(16, 7);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(156, 30);
            this.label2.TabIndex = 1;
            this.label2.Text = "Model";
            // 
            // groupDiagnostics
            // 
            this.groupDiagnostics.BackColor = System.Drawing.Color.WhiteSmoke;
            this.groupDiagnostics.Controls.Add(this.label18);
            this.groupDiagnostics.Controls.Add(this.lblPeelSensorDistanceMM);
            this.groupDiagnostics.Controls.Add(this.label16);
            this.groupDiagnostics.Controls.Add(this.label15);
            this.groupDiagnostics.Controls.Add(this.txtPeerSensor);
            this.groupDiagnostics.Controls.Add(this.txtLableSensor);
            this.groupDiagnostics.Controls.Add(this.txtLabelLen);
            this.groupDiagnostics.Controls.Add(this.lblPeelSensorDistance);
            this.groupDiagnostics.Controls.Add(this.label11);
            this.groupDiagnostics.Controls.Add(this.label10);
            this.groupDiagnostics.Controls.Add(this.txtLabelCheck);
            this.groupDiagnostics.Controls.Add(this.txtPrintDensity);
            this.groupDiagnostics.Controls.Add(this.txtPrintDistance);
            this.groupDiagnostics.Controls.Add(this.txtHeadR);
            this.groupDiagnostics.Controls.Add(this.label9);
            this.groupDiagnostics.Controls.Add(this.label8);
            this.groupDiagnostics.Controls.Add(this.label7);
            this.groupDiagnostics.Controls.Add(this.label6);
            this.groupDiagnostics.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.groupDiagnostics.Location = new System.Drawing.Point(7, 8);
            this.groupDiagnostics.Name = "groupDiagnostics";
            this.groupDiagnostics.Size = new System.Drawing.Size(687, 154);
            this.groupDiagnostics.TabIndex = 3;
            this.groupDiagnostics.TabStop = false;
            this.groupDiagnostics.Text = "Diagnostics Data";
            // 
            // label18
            // 
            this.label18.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label18.Location = new System.Drawing.Point(263, 57);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(46, 23);
            this.label18.TabIndex = 24;
            this.label18.Text = "km";
            // 
            // lblPeelSensorDistanceMM
            // 
            this.lblPeelSensorDistanceMM.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblPeelSensorDistanceMM.Location = new System.Drawing.Point(633, 121);
            this.lblPeelSensorDistanceMM.Name = "lblPeelSensorDistanceMM";
            this.lblPeelSensorDistanceMM.Size = new System.Drawing.Size(36, 23);
            this.lblPeelSensorDistanceMM.TabIndex = 23;
            this.lblPeelSensorDistanceMM.Text = "mm";
            // 
            // label16
            // 
            this.label16.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label16.Location = new System.Drawing.Point(633, 89);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(36, 23);
            this.label16.TabIndex = 22;
            this.label16.Text = "mm";
            // 
            // label15
            // 
            this.label15.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label15.Location = new System.Drawing.Point(633, 54);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(36, 24);
            this.label15.TabIndex = 21;
            this.label15.Text = "mm";
            // 
            // txtPeerSensor
            // 
            this.txtPeerSensor.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtPeerSensor.Location = new System.Drawing.Point(552, 118);
            this.txtPeerSensor.MaxLength = 4;
            this.txtPeerSensor.Name = "txtPeerSensor";
            this.txtPeerSensor.ReadOnly = true;
            this.txtPeerSensor.Size = new System.Drawing.Size(75, 21);
            this.txtPeerSensor.TabIndex = 17;
            this.txtPeerSensor.Validated += new System.EventHandler(this.txtPeerSensor_Validated);
            this.txtPeerSensor.Validating += new System.ComponentModel.CancelEventHandler(this.txtPeerSensor_Validating);
            // 
            // txtLableSensor
            // 
            this.txtLableSensor.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtLableSensor.Location = new System.Drawing.Point(552, 86);
            this.txtLableSensor.MaxLength = 5;
            this.txtLableSensor.Name = "txtLableSensor";
            this.txtLableSensor.ReadOnly = true;
            this.txtLableSensor.Size = new System.Drawing.Size(75, 21);
            this.txtLableSensor.TabIndex = 16;
            this.txtLableSensor.Validated += new System.EventHandler(this.txtLableSensor_Validated);
            this.txtLableSensor.Validating += new System.ComponentModel.CancelEventHandler(this.txtLableSensor_Validating);
            // 
            // txtLabelLen
            // 
            this.txtLabelLen.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtLabelLen.Location = new System.Drawing.Point(552, 54);
            this.txtLabelLen.MaxLength = 5;
            this.txtLabelLen.Name = "txtLabelLen";
            this.txtLabelLen.ReadOnly = true;
            this.txtLabelLen.Size = new System.Drawing.Size(75, 21);
            this.txtLabelLen.TabIndex = 15;
            this.txtLabelLen.Validated += new System.EventHandler(this.txtLabelLen_Validated);
            this.txtLabelLen.Validating += new System.ComponentModel.CancelEventHandler(this.txtLabelLen_Validating);
            // 
            // lblPeelSensorDistance
            // 
            this.lblPeelSensorDistance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblPeelSensorDistance.Location = new System.Drawing.Point(363, 121);
            this.lblPeelSensorDistance.Name = "lblPeelSensorDistance";
            this.lblPeelSensorDistance.Size = new System.Drawing.Size(156, 30);
            this.lblPeelSensorDistance.TabIndex = 13;
            this.lblPeelSensorDistance.Text = "peel sensor distance";
            // 
            // label11
            // 
            this.label11.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label11.Location = new System.Drawing.Point(363, 89);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(156, 30);
            this.label11.TabIndex = 12;
            this.label11.Text = "label sensor distance";
            // 
            // label10
            // 
            this.label10.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label10.Location = new System.Drawing.Point(363, 54);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(156, 30);
            this.label10.TabIndex = 11;
            this.label10.Text = "label length+Gap";
            // 
            // txtLabelCheck
            // 
            this.txtLabelCheck.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtLabelCheck.Location = new System.Drawing.Point(180, 118);
            this.txtLabelCheck.Name = "txtLabelCheck";
            this.txtLabelCheck.ReadOnly = true;
            this.txtLabelCheck.Size = new System.Drawing.Size(106, 21);
            this.txtLabelCheck.TabIndex = 10;
            // 
            // txtPrintDensity
            // 
            this.txtPrintDensity.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtPrintDensity.Location = new System.Drawing.Point(180, 86);
            this.txtPrintDensity.MaxLength = 1;
            this.txtPrintDensity.Name = "txtPrintDensity";
            this.txtPrintDensity.ReadOnly = true;
            this.txtPrintDensity.Size = new System.Drawing.Size(106, 21);
            this.txtPrintDensity.TabIndex = 9;
            this.txtPrintDensity.Validated += new System.EventHandler(this.txtPrintDensity_Validated);
            this.txtPrintDensity.Validating += new System.ComponentModel.CancelEventHandler(this.txtPrintDensity_Validating);
            // 
            // txtPrintDistance
            // 
            this.txtPrintDistance.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtPrintDistance.Location = new System.Drawing.Point(180, 54);
            this.txtPrintDistance.MaxLength = 4;
            this.txtPrintDistance.Name = "txtPrintDistance";
            this.txtPrintDistance.ReadOnly = true;
            this.txtPrintDistance.Size = new System.Drawing.Size(75, 21);
            this.txtPrintDistance.TabIndex = 8;
            this.txtPrintDistance.Validated += new System.EventHandler(this.txtPrintDistance_Validated);
            this.txtPrintDistance.Validating += new System.ComponentModel.CancelEventHandler(this.txtPrintDistance_Validating);
            // 
            // txtHeadR
            // 
            this.txtHeadR.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtHeadR.Location = new System.Drawing.Point(180, 22);
            this.txtHeadR.MaxLength = 3;
            this.txtHeadR.Name = "txtHeadR";
            this.txtHeadR.ReadOnly = true;
            this.txtHeadR.Size = new System.Drawing.Size(106, 21);
            this.txtHeadR.TabIndex = 7;
            this.txtHeadR.Validated += new System.EventHandler(this.txtHeadR_Validated);
            this.txtHeadR.Validating += new System.ComponentModel.CancelEventHandler(this.txtHeadR_Validating);
            // 
            // label9
            // 
            this.label9.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label9.Location = new System.Drawing.Point(12, 122);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(156, 30);
            this.label9.TabIndex = 6;
            this.label9.Text = "label sensor check";
            // 
            // label8
            // 
            this.label8.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label8.Location = new System.Drawing.Point(12, 84);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(165, 38);
            this.label8.TabIndex = 5;
            this.label8.Text = "Print density(1=Light,9=Dark)";
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label7.Location = new System.Drawing.Point(12, 54);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(156, 30);
            this.label7.TabIndex = 4;
            this.label7.Text = "Print distance";
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label6.Location = new System.Drawing.Point(12, 22);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(156, 30);
            this.label6.TabIndex = 3;
            this.label6.Text = "Head resistance";
            // 
            // btSend
            // 
            this.btSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btSend.BackImage = null;
            this.btSend.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Send;
            this.btSend.Enabled = false;
            this.btSend.Image = ((System.Drawing.Image)(resources.GetObject("btSend.Image")));
            this.btSend.Location = new System.Drawing.Point(71, 512);
            this.btSend.Name = "btSend";
            this.btSend.Size = new System.Drawing.Size(62, 30);
            this.btSend.TabIndex = 4;
            this.btSend.Text = "Send to Scale...";
            this.btSend.UseVisualStyleBackColor = false;
            this.btSend.Click += new System.EventHandler(this.btSend_Click);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "");
            this.imageList.Images.SetKeyName(1, "");
            this.imageList.Images.SetKeyName(2, "");
            this.imageList.Images.SetKeyName(3, "");
            this.imageList.Images.SetKeyName(4, "");
            this.imageList.Images.SetKeyName(5, "");
            // 
            // btRefresh
            // 
            this.btRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btRefresh.BackImage = null;
            this.btRefresh.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.SentRefresh;
            this.btRefresh.Image = ((System.Drawing.Image)(resources.GetObject("btRefresh.Image")));
            this.btRefresh.Location = new System.Drawing.Point(295, 512);
            this.btRefresh.Name = "btRefresh";
            this.btRefresh.Size = new System.Drawing.Size(62, 30);
            this.btRefresh.TabIndex = 6;
            this.btRefresh.Text = "Refresh";
            this.btRefresh.UseVisualStyleBackColor = false;
            this.btRefresh.Click += new System.EventHandler(this.btRefresh_Click);
            // 
            // btClose
            // 
            this.btClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btClose.BackImage = null;
            this.btClose.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Close;
            this.btClose.Image = ((System.Drawing.Image)(resources.GetObject("btClose.Image")));
            this.btClose.Location = new System.Drawing.Point(602, 512);
            this.btClose.Name = "btClose";
            this.btClose.Size = new System.Drawing.Size(62, 30);
            this.btClose.TabIndex = 7;
            this.btClose.Text = "&Close";
            this.btClose.UseVisualStyleBackColor = false;
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // groupPrintHeadStatus
            // 
            this.groupPrintHeadStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
            this.groupPrintHeadStatus.BackColor = System.Drawing.Color.WhiteSmoke;
            this.groupPrintHeadStatus.Controls.Add(this.label21);
            this.groupPrintHeadStatus.Controls.Add(this.label20);
            this.groupPrintHeadStatus.Controls.Add(this.label19);
            this.groupPrintHeadStatus.Controls.Add(this.listViewHeadDot);
            this.groupPrintHeadStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.groupPrintHeadStatus.Location = new System.Drawing.Point(7, 168);
            this.groupPrintHeadStatus.Name = "groupPrintHeadStatus";
            this.groupPrintHeadStatus.Size = new System.Drawing.Size(687, 190);
            this.groupPrintHeadStatus.TabIndex = 8;
            this.groupPrintHeadStatus.TabStop = false;
            this.groupPrintHeadStatus.Text = "Print Head Status";
            // 
            // label21
            // 
            this.label21.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label21.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label21.Image = ((System.Drawing.Image)(resources.GetObject("label21.Image")));
            this.label21.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label21.Location = new System.Drawing.Point(322, 145);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(232, 28);
            this.label21.TabIndex = 10;
            this.label21.Text = "Existing burnt out head";
            this.label21.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label20
            // 
            this.label20.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label20.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label20.Image = ((System.Drawing.Image)(resources.GetObject("label20.Image")));
            this.label20.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label20.Location = new System.Drawing.Point(24, 145);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(262, 28);
            this.label20.TabIndex = 9;
            this.label20.Text = "Newly detecting burnt out head";
            this.label20.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label19
            // 
            this.label19.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label19.Location = new System.Drawing.Point(16, 22);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(672, 21);
            this.label19.TabIndex = 7;
            this.label19.Text = "Burnt out head locations";
            // 
            // listViewHeadDot
            // 
            this.listViewHeadDot.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.listViewHeadDot.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.listViewHeadDot.Location = new System.Drawing.Point(16, 46);
            this.listViewHeadDot.Name = "listViewHeadDot";
            this.listViewHeadDot.Size = new System.Drawing.Size(653, 93);
            this.listViewHeadDot.SmallImageList = this.imageList;
            this.listViewHeadDot.TabIndex = 0;
            this.listViewHeadDot.UseCompatibleStateImageBehavior = false;
            this.listViewHeadDot.View = System.Windows.Forms.View.Details;
            // 
            // btClear
            // 
            this.btClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btClear.BackImage = null;
            this.btClear.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.ProcessStop;
            this.btClear.Image = ((System.Drawing.Image)(resources.GetObject("btClear.Image")));
            this.btClear.Location = new System.Drawing.Point(490, 512);
            this.btClear.Name = "btClear";
            this.btClear.Size = new System.Drawing.Size(62, 30);
            this.btClear.TabIndex = 11;
            this.btClear.Text = "Clear Print Head Status...";
            this.btClear.UseVisualStyleBackColor = false;
            this.btClear.Click += new System.EventHandler(this.btClear_Click);
            // 
            // btDump
            // 
            this.btDump.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btDump.BackImage = null;
            this.btDump.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.SaveNew;
            this.btDump.Image = ((System.Drawing.Image)(resources.GetObject("btDump.Image")));
            this.btDump.Location = new System.Drawing.Point(183, 512);
            this.btDump.Name = "btDump";
            this.btDump.Size = new System.Drawing.Size(62, 30);
            this.btDump.TabIndex = 5;
            this.btDump.Text = "Dump to File...";
            this.btDump.UseVisualStyleBackColor = false;
            this.btDump.Click += new System.EventHandler(this.btDump_Click);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // tabPrinterInfo
            // 
            this.tabPrinterInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.tabPrinterInfo.Controls.Add(this.tabPage1);
            this.tabPrinterInfo.Controls.Add(this.tabPage2);
            this.tabPrinterInfo.Controls.Add(this.tabPage3);
            this.tabPrinterInfo.Controls.Add(this.tabPage4);
            this.tabPrinterInfo.Controls.Add(this.tabPage5);
            this.tabPrinterInfo.Font = new System.Drawing.Font("Tahoma", 9F);
            this.tabPrinterInfo.ItemSize = new System.Drawing.Size(0, 17);
            this.tabPrinterInfo.Location = new System.Drawing.Point(8, 118);
            this.tabPrinterInfo.Name = "tabPrinterInfo";
            this.tabPrinterInfo.SelectedIndex = 0;
            this.tabPrinterInfo.Size = new System.Drawing.Size(708, 388);
            this.tabPrinterInfo.TabIndex = 9;
            // 
            // tabPage1
            // 
            this.tabPage1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.tabPage1.Controls.Add(this.groupPrintHeadStatus);
            this.tabPage1.Controls.Add(this.groupDiagnostics);
            this.tabPage1.Location = new System.Drawing.Point(4, 21);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(700, 363);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "1st Printer";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.BackColor = System.Drawing.Color.WhiteSmoke;
            this.tabPage2.Controls.Add(this.groupPrintHeadStatus2);
            this.tabPage2.Controls.Add(this.groupDiagnostics2);
            this.tabPage2.Location = new System.Drawing.Point(4, 21);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(192, 75);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "2nd Printer";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // groupPrintHeadStatus2
            // 
            this.groupPrintHeadStatus2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.groupPrintHeadStatus2.BackColor = System.Drawing.Color.WhiteSmoke;
            this.groupPrintHeadStatus2.Controls.Add(this.labelTitleEx2);
            this.groupPrintHeadStatus2.Controls.Add(this.labelTitleEx5);
            this.groupPrintHeadStatus2.Controls.Add(this.labelTitleEx13);
            this.groupPrintHeadStatus2.Controls.Add(this.listViewHeadDot2);
            this.groupPrintHeadStatus2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.groupPrintHeadStatus2.Location = new System.Drawing.Point(7, 168);
            this.groupPrintHeadStatus2.Name = "groupPrintHeadStatus2";
            this.groupPrintHeadStatus2.Size = new System.Drawing.Size(687, 0);
            this.groupPrintHeadStatus2.TabIndex = 9;
            this.groupPrintHeadStatus2.TabStop = false;
            this.groupPrintHeadStatus2.Text = "Print Head Status";
            // 
            // labelTitleEx2
            // 
            this.labelTitleEx2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelTitleEx2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx2.Image = ((System.Drawing.Image)(resources.GetObject("labelTitleEx2.Image")));
            this.labelTitleEx2.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelTitleEx2.Location = new System.Drawing.Point(322, -25);
            this.labelTitleEx2.Name = "labelTitleEx2";
            this.labelTitleEx2.Size = new System.Drawing.Size(232, 28);
            this.labelTitleEx2.TabIndex = 10;
            this.labelTitleEx2.Text = "Existing burnt out head";
            this.labelTitleEx2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelTitleEx5
            // 
            this.labelTitleEx5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelTitleEx5.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx5.Image = ((System.Drawing.Image)(resources.GetObject("labelTitleEx5.Image")));
            this.labelTitleEx5.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelTitleEx5.Location = new System.Drawing.Point(24, -25);
            this.labelTitleEx5.Name = "labelTitleEx5";
            this.labelTitleEx5.Size = new System.Drawing.Size(262, 28);
            this.labelTitleEx5.TabIndex = 9;
            this.labelTitleEx5.Text = "Newly detecting burnt out head";
            this.labelTitleEx5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelTitleEx13
            // 
            this.labelTitleEx13.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx13.Location = new System.Drawing.Point(16, 22);
            this.labelTitleEx13.Name = "labelTitleEx13";
            this.labelTitleEx13.Size = new System.Drawing.Size(672, 21);
            this.labelTitleEx13.TabIndex = 7;
            this.labelTitleEx13.Text = "Burnt out head locations";
            // 
            // listViewHeadDot2
            // 
            this.listViewHeadDot2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.listViewHeadDot2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.listViewHeadDot2.Location = new System.Drawing.Point(16, 46);
            this.listViewHeadDot2.Name = "listViewHeadDot2";
            this.listViewHeadDot2.Size = new System.Drawing.Size(653, 0);
            this.listViewHeadDot2.SmallImageList = this.imageList;
            this.listViewHeadDot2.TabIndex = 0;
            this.listViewHeadDot2.UseCompatibleStateImageBehavior = false;
            this.listViewHeadDot2.View = System.Windows.Forms.View.Details;
            // 
            // groupDiagnostics2
            // 
            this.groupDiagnostics2.BackColor = System.Drawing.Color.WhiteSmoke;
            this.groupDiagnostics2.Controls.Add(this.labelTitleEx1);
            this.groupDiagnostics2.Controls.Add(this.lblPeelSensorDistanceMM2);
            this.groupDiagnostics2.Controls.Add(this.labelTitleEx3);
            this.groupDiagnostics2.Controls.Add(this.labelTitleEx4);
            this.groupDiagnostics2.Controls.Add(this.txtPeerSensor2);
            this.groupDiagnostics2.Controls.Add(this.txtLableSensor2);
            this.groupDiagnostics2.Controls.Add(this.txtLabelLen2);
            this.groupDiagnostics2.Controls.Add(this.lblPeelSensorDistance2);
            this.groupDiagnostics2.Controls.Add(this.labelTitleEx6);
            this.groupDiagnostics2.Controls.Add(this.labelTitleEx7);
            this.groupDiagnostics2.Controls.Add(this.txtLabelCheck2);
            this.groupDiagnostics2.Controls.Add(this.txtPrintDensity2);
            this.groupDiagnostics2.Controls.Add(this.txtPrintDistance2);
            this.groupDiagnostics2.Controls.Add(this.txtHeadR2);
            this.groupDiagnostics2.Controls.Add(this.labelTitleEx8);
            this.groupDiagnostics2.Controls.Add(this.labelTitleEx9);
            this.groupDiagnostics2.Controls.Add(this.labelTitleEx10);
            this.groupDiagnostics2.Controls.Add(this.labelTitleEx11);
            this.groupDiagnostics2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.groupDiagnostics2.Location = new System.Drawing.Point(7, 8);
            this.groupDiagnostics2.Name = "groupDiagnostics2";
            this.groupDiagnostics2.Size = new System.Drawing.Size(687, 154);
            this.groupDiagnostics2.TabIndex = 4;
            this.groupDiagnostics2.TabStop = false;
            this.groupDiagnostics2.Text = "Diagnostics Data";
            // 
            // labelTitleEx1
            // 
            this.labelTitleEx1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx1.Location = new System.Drawing.Point(263, 57);
            this.labelTitleEx1.Name = "labelTitleEx1";
            this.labelTitleEx1.Size = new System.Drawing.Size(46, 23);
            this.labelTitleEx1.TabIndex = 24;
            this.labelTitleEx1.Text = "km";
            // 
            // lblPeelSensorDistanceMM2
            // 
            this.lblPeelSensorDistanceMM2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblPeelSensorDistanceMM2.Location = new System.Drawing.Point(633, 121);
            this.lblPeelSensorDistanceMM2.Name = "lblPeelSensorDistanceMM2";
            this.lblPeelSensorDistanceMM2.Size = new System.Drawing.Size(36, 23);
            this.lblPeelSensorDistanceMM2.TabIndex = 23;
            this.lblPeelSensorDistanceMM2.Text = "mm";
            // 
            // labelTitleEx3
            // 
            this.labelTitleEx3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx3.Location = new System.Drawing.Point(633, 89);
            this.labelTitleEx3.Name = "labelTitleEx3";
            this.labelTitleEx3.Size = new System.Drawing.Size(36, 23);
            this.labelTitleEx3.TabIndex = 22;
            this.labelTitleEx3.Text = "mm";
            // 
            // labelTitleEx4
            // 
            this.labelTitleEx4.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx4.Location = new System.Drawing.Point(633, 54);
            this.labelTitleEx4.Name = "labelTitleEx4";
            this.labelTitleEx4.Size = new System.Drawing.Size(36, 24);
            this.labelTitleEx4.TabIndex = 21;
            this.labelTitleEx4.Text = "mm";
            // 
            // txtPeerSensor2
            // 
            this.txtPeerSensor2.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtPeerSensor2.Location = new System.Drawing.Point(552, 118);
            this.txtPeerSensor2.MaxLength = 4;
            this.txtPeerSensor2.Name = "txtPeerSensor2";
            this.txtPeerSensor2.ReadOnly = true;
            this.txtPeerSensor2.Size = new System.Drawing.Size(75, 21);
            this.txtPeerSensor2.TabIndex = 17;
            // 
            // txtLableSensor2
            // 
            this.txtLableSensor2.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtLableSensor2.Location = new System.Drawing.Point(552, 86);
            this.txtLableSensor2.MaxLength = 5;
            this.txtLableSensor2.Name = "txtLableSensor2";
            this.txtLableSensor2.ReadOnly = true;
            this.txtLableSensor2.Size = new System.Drawing.Size(75, 21);
            this.txtLableSensor2.TabIndex = 16;
            // 
            // txtLabelLen2
            // 
            this.txtLabelLen2.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtLabelLen2.Location = new System.Drawing.Point(552, 54);
            this.txtLabelLen2.MaxLength = 5;
            this.txtLabelLen2.Name = "txtLabelLen2";
            this.txtLabelLen2.ReadOnly = true;
            this.txtLabelLen2.Size = new System.Drawing.Size(75, 21);
            this.txtLabelLen2.TabIndex = 15;
            // 
            // lblPeelSensorDistance2
            // 
            this.lblPeelSensorDistance2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblPeelSensorDistance2.Location = new System.Drawing.Point(363, 121);
            this.lblPeelSensorDistance2.Name = "lblPeelSensorDistance2";
            this.lblPeelSensorDistance2.Size = new System.Drawing.Size(156, 30);
            this.lblPeelSensorDistance2.TabIndex = 13;
            this.lblPeelSensorDistance2.Text = "peel sensor distance";
            // 
            // labelTitleEx6
            // 
            this.labelTitleEx6.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx6.Location = new System.Drawing.Point(363, 89);
            this.labelTitleEx6.Name = "labelTitleEx6";
            this.labelTitleEx6.Size = new System.Drawing.Size(156, 30);
            this.labelTitleEx6.TabIndex = 12;
            this.labelTitleEx6.Text = "label sensor distance";
            // 
            // labelTitleEx7
            // 
            this.labelTitleEx7.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx7.Location = new System.Drawing.Point(363, 54);
            this.labelTitleEx7.Name = "labelTitleEx7";
            this.labelTitleEx7.Size = new System.Drawing.Size(156, 30);
            this.labelTitleEx7.TabIndex = 11;
            this.labelTitleEx7.Text = "label length+Gap";
            // 
            // txtLabelCheck2
            // 
            this.txtLabelCheck2.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtLabelCheck2.Location = new System.Drawing.Point(180, 118);
            this.txtLabelCheck2.Name = "txtLabelCheck2";
            this.txtLabelCheck2.ReadOnly = true;
            this.txtLabelCheck2.Size = new System.Drawing.Size(106, 21);
            this.txtLabelCheck2.TabIndex = 10;
            // 
            // txtPrintDensity2
            // 
            this.txtPrintDensity2.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtPrintDensity2.Location = new System.Drawing.Point(180, 86);
            this.txtPrintDensity2.MaxLength = 1;
            this.txtPrintDensity2.Name = "txtPrintDensity2";
            this.txtPrintDensity2.ReadOnly = true;
            this.txtPrintDensity2.Size = new System.Drawing.Size(106, 21);
            this.txtPrintDensity2.TabIndex = 9;
            // 
            // txtPrintDistance2
            // 
            this.txtPrintDistance2.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtPrintDistance2.Location = new System.Drawing.Point(180, 54);
            this.txtPrintDistance2.MaxLength = 4;
            this.txtPrintDistance2.Name = "txtPrintDistance2";
            this.txtPrintDistance2.ReadOnly = true;
            this.txtPrintDistance2.Size = new System.Drawing.Size(75, 21);
            this.txtPrintDistance2.TabIndex = 8;
            // 
            // txtHeadR2
            // 
            this.txtHeadR2.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtHeadR2.Location = new System.Drawing.Point(180, 22);
            this.txtHeadR2.MaxLength = 3;
            this.txtHeadR2.Name = "txtHeadR2";
            this.txtHeadR2.ReadOnly = true;
            this.txtHeadR2.Size = new System.Drawing.Size(106, 21);
            this.txtHeadR2.TabIndex = 7;
            // 
            // labelTitleEx8
            // 
            this.labelTitleEx8.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx8.Location = new System.Drawing.Point(12, 122);
            this.labelTitleEx8.Name = "labelTitleEx8";
            this.labelTitleEx8.Size = new System.Drawing.Size(156, 30);
            this.labelTitleEx8.TabIndex = 6;
            this.labelTitleEx8.Text = "label sensor check";
            // 
            // labelTitleEx9
            // 
            this.labelTitleEx9.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx9.Location = new System.Drawing.Point(12, 84);
            this.labelTitleEx9.Name = "labelTitleEx9";
            this.labelTitleEx9.Size = new System.Drawing.Size(165, 38);
            this.labelTitleEx9.TabIndex = 5;
            this.labelTitleEx9.Text = "Print density(1=Light,9=Dark)";
            // 
            // labelTitleEx10
            // 
            this.labelTitleEx10.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx10.Location = new System.Drawing.Point(12, 54);
            this.labelTitleEx10.Name = "labelTitleEx10";
            this.labelTitleEx10.Size = new System.Drawing.Size(156, 30);
            this.labelTitleEx10.TabIndex = 4;
            this.labelTitleEx10.Text = "Print distance";
            // 
            // labelTitleEx11
            // 
            this.labelTitleEx11.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx11.Location = new System.Drawing.Point(12, 22);
            this.labelTitleEx11.Name = "labelTitleEx11";
            this.labelTitleEx11.Size = new System.Drawing.Size(156, 30);
            this.labelTitleEx11.TabIndex = 3;
            this.labelTitleEx11.Text = "Head resistance";
            // 
            // tabPage3
            // 
            this.tabPage3.BackColor = System.Drawing.Color.WhiteSmoke;
            this.tabPage3.Controls.Add(this.groupPrintHeadStatus3);
            this.tabPage3.Controls.Add(this.groupDiagnostics3);
            this.tabPage3.Location = new System.Drawing.Point(4, 21);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(192, 75);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Bottom Printer";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // groupPrintHeadStatus3
            // 
            this.groupPrintHeadStatus3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.groupPrintHeadStatus3.BackColor = System.Drawing.Color.WhiteSmoke;
            this.groupPrintHeadStatus3.Controls.Add(this.labelTitleEx16);
            this.groupPrintHeadStatus3.Controls.Add(this.labelTitleEx24);
            this.groupPrintHeadStatus3.Controls.Add(this.labelTitleEx27);
            this.groupPrintHeadStatus3.Controls.Add(this.listViewHeadDot3);
            this.groupPrintHeadStatus3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.groupPrintHeadStatus3.Location = new System.Drawing.Point(7, 168);
            this.groupPrintHeadStatus3.Name = "groupPrintHeadStatus3";
            this.groupPrintHeadStatus3.Size = new System.Drawing.Size(687, 0);
            this.groupPrintHeadStatus3.TabIndex = 10;
            this.groupPrintHeadStatus3.TabStop = false;
            this.groupPrintHeadStatus3.Text = "Print Head Status";
            // 
            // labelTitleEx16
            // 
            this.labelTitleEx16.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelTitleEx16.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx16.Image = ((System.Drawing.Image)(resources.GetObject("labelTitleEx16.Image")));
            this.labelTitleEx16.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelTitleEx16.Location = new System.Drawing.Point(322, -25);
            this.labelTitleEx16.Name = "labelTitleEx16";
            this.labelTitleEx16.Size = new System.Drawing.Size(232, 28);
            this.labelTitleEx16.TabIndex = 10;
            this.labelTitleEx16.Text = "Existing burnt out head";
            this.labelTitleEx16.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelTitleEx24
            // 
            this.labelTitleEx24.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelTitleEx24.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx24.Image = ((System.Drawing.Image)(resources.GetObject("labelTitleEx24.Image")));
            this.labelTitleEx24.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelTitleEx24.Location = new System.Drawing.Point(24, -25);
            this.labelTitleEx24.Name = "labelTitleEx24";
            this.labelTitleEx24.Size = new System.Drawing.Size(262, 28);
            this.labelTitleEx24.TabIndex = 9;
            this.labelTitleEx24.Text = "Newly detecting burnt out head";
            this.labelTitleEx24.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelTitleEx27
            // 
            this.labelTitleEx27.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx27.Location = new System.Drawing.Point(16, 22);
            this.labelTitleEx27.Name = "labelTitleEx27";
            this.labelTitleEx27.Size = new System.Drawing.Size(672, 21);
            this.labelTitleEx27.TabIndex = 7;
            this.labelTitleEx27.Text = "Burnt out head locations";
            // 
            // listViewHeadDot3
            // 
            this.listViewHeadDot3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.listViewHeadDot3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.listViewHeadDot3.Location = new System.Drawing.Point(16, 46);
            this.listViewHeadDot3.Name = "listViewHeadDot3";
            this.listViewHeadDot3.Size = new System.Drawing.Size(653, 0);
            this.listViewHeadDot3.SmallImageList = this.imageList;
            this.listViewHeadDot3.TabIndex = 0;
            this.listViewHeadDot3.UseCompatibleStateImageBehavior = false;
            this.listViewHeadDot3.View = System.Windows.Forms.View.Details;
            // 
            // groupDiagnostics3
            // 
            this.groupDiagnostics3.BackColor = System.Drawing.Color.WhiteSmoke;
            this.groupDiagnostics3.Controls.Add(this.labelTitleEx12);
            this.groupDiagnostics3.Controls.Add(this.lblPeelSensorDistanceMM3);
            this.groupDiagnostics3.Controls.Add(this.labelTitleEx14);
            this.groupDiagnostics3.Controls.Add(this.labelTitleEx15);
            this.groupDiagnostics3.Controls.Add(this.txtPeerSensor3);
            this.groupDiagnostics3.Controls.Add(this.txtLableSensor3);
            this.groupDiagnostics3.Controls.Add(this.txtLabelLen3);
            this.groupDiagnostics3.Controls.Add(this.lblPeelSensorDistance3);
            this.groupDiagnostics3.Controls.Add(this.labelTitleEx17);
            this.groupDiagnostics3.Controls.Add(this.labelTitleEx18);
            this.groupDiagnostics3.Controls.Add(this.txtLabelCheck3);
            this.groupDiagnostics3.Controls.Add(this.txtPrintDensity3);
            this.groupDiagnostics3.Controls.Add(this.txtPrintDistance3);
            this.groupDiagnostics3.Controls.Add(this.txtHeadR3);
            this.groupDiagnostics3.Controls.Add(this.labelTitleEx19);
            this.groupDiagnostics3.Controls.Add(this.labelTitleEx20);
            this.groupDiagnostics3.Controls.Add(this.labelTitleEx21);
            this.groupDiagnostics3.Controls.Add(this.labelTitleEx22);
            this.groupDiagnostics3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.groupDiagnostics3.Location = new System.Drawing.Point(7, 8);
            this.groupDiagnostics3.Name = "groupDiagnostics3";
            this.groupDiagnostics3.Size = new System.Drawing.Size(687, 154);
            this.groupDiagnostics3.TabIndex = 5;
            this.groupDiagnostics3.TabStop = false;
            this.groupDiagnostics3.Text = "Diagnostics Data";
            // 
            // labelTitleEx12
            // 
            this.labelTitleEx12.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx12.Location = new System.Drawing.Point(263, 57);
            this.labelTitleEx12.Name = "labelTitleEx12";
            this.labelTitleEx12.Size = new System.Drawing.Size(46, 23);
            this.labelTitleEx12.TabIndex = 24;
            this.labelTitleEx12.Text = "km";
            // 
            // lblPeelSensorDistanceMM3
            // 
            this.lblPeelSensorDistanceMM3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblPeelSensorDistanceMM3.Location = new System.Drawing.Point(633, 121);
            this.lblPeelSensorDistanceMM3.Name = "lblPeelSensorDistanceMM3";
            this.lblPeelSensorDistanceMM3.Size = new System.Drawing.Size(36, 23);
            this.lblPeelSensorDistanceMM3.TabIndex = 23;
            this.lblPeelSensorDistanceMM3.Text = "mm";
            // 
            // labelTitleEx14
            // 
            this.labelTitleEx14.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx14.Location = new System.Drawing.Point(633, 89);
            this.labelTitleEx14.Name = "labelTitleEx14";
            this.labelTitleEx14.Size = new System.Drawing.Size(36, 23);
            this.labelTitleEx14.TabIndex = 22;
            this.labelTitleEx14.Text = "mm";
            // 
            // labelTitleEx15
            // 
            this.labelTitleEx15.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx15.Location = new System.Drawing.Point(633, 54);
            this.labelTitleEx15.Name = "labelTitleEx15";
            this.labelTitleEx15.Size = new System.Drawing.Size(36, 24);
            this.labelTitleEx15.TabIndex = 21;
            this.labelTitleEx15.Text = "mm";
            // 
            // txtPeerSensor3
            // 
            this.txtPeerSensor3.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtPeerSensor3.Location = new System.Drawing.Point(552, 118);
            this.txtPeerSensor3.MaxLength = 4;
            this.txtPeerSensor3.Name = "txtPeerSensor3";
            this.txtPeerSensor3.ReadOnly = true;
            this.txtPeerSensor3.Size = new System.Drawing.Size(75, 21);
            this.txtPeerSensor3.TabIndex = 17;
            // 
            // txtLableSensor3
            // 
            this.txtLableSensor3.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtLableSensor3.Location = new System.Drawing.Point(552, 86);
            this.txtLableSensor3.MaxLength = 5;
            this.txtLableSensor3.Name = "txtLableSensor3";
            this.txtLableSensor3.ReadOnly = true;
            this.txtLableSensor3.Size = new System.Drawing.Size(75, 21);
            this.txtLableSensor3.TabIndex = 16;
            // 
            // txtLabelLen3
            // 
            this.txtLabelLen3.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtLabelLen3.Location = new System.Drawing.Point(552, 54);
            this.txtLabelLen3.MaxLength = 5;
            this.txtLabelLen3.Name = "txtLabelLen3";
            this.txtLabelLen3.ReadOnly = true;
            this.txtLabelLen3.Size = new System.Drawing.Size(75, 21);
            this.txtLabelLen3.TabIndex = 15;
            // 
            // lblPeelSensorDistance3
            // 
            this.lblPeelSensorDistance3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblPeelSensorDistance3.Location = new System.Drawing.Point(363, 121);
            this.lblPeelSensorDistance3.Name = "lblPeelSensorDistance3";
            this.lblPeelSensorDistance3.Size = new System.Drawing.Size(156, 30);
            this.lblPeelSensorDistance3.TabIndex = 13;
            this.lblPeelSensorDistance3.Text = "peel sensor distance";
            // 
            // labelTitleEx17
            // 
            this.labelTitleEx17.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx17.Location = new System.Drawing.Point(363, 89);
            this.labelTitleEx17.Name = "labelTitleEx17";
            this.labelTitleEx17.Size = new System.Drawing.Size(156, 30);
            this.labelTitleEx17.TabIndex = 12;
            this.labelTitleEx17.Text = "label sensor distance";
            // 
            // labelTitleEx18
            // 
            this.labelTitleEx18.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx18.Location = new System.Drawing.Point(363, 54);
            this.labelTitleEx18.Name = "labelTitleEx18";
            this.labelTitleEx18.Size = new System.Drawing.Size(156, 30);
            this.labelTitleEx18.TabIndex = 11;
            this.labelTitleEx18.Text = "label length+Gap";
            // 
            // txtLabelCheck3
            // 
            this.txtLabelCheck3.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtLabelCheck3.Location = new System.Drawing.Point(180, 118);
            this.txtLabelCheck3.Name = "txtLabelCheck3";
            this.txtLabelCheck3.ReadOnly = true;
            this.txtLabelCheck3.Size = new System.Drawing.Size(106, 21);
            this.txtLabelCheck3.TabIndex = 10;
            // 
            // txtPrintDensity3
            // 
            this.txtPrintDensity3.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtPrintDensity3.Location = new System.Drawing.Point(180, 86);
            this.txtPrintDensity3.MaxLength = 1;
            this.txtPrintDensity3.Name = "txtPrintDensity3";
            this.txtPrintDensity3.ReadOnly = true;
            this.txtPrintDensity3.Size = new System.Drawing.Size(106, 21);
            this.txtPrintDensity3.TabIndex = 9;
            // 
            // txtPrintDistance3
            // 
            this.txtPrintDistance3.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtPrintDistance3.Location = new System.Drawing.Point(180, 54);
            this.txtPrintDistance3.MaxLength = 4;
            this.txtPrintDistance3.Name = "txtPrintDistance3";
            this.txtPrintDistance3.ReadOnly = true;
            this.txtPrintDistance3.Size = new System.Drawing.Size(75, 21);
            this.txtPrintDistance3.TabIndex = 8;
            // 
            // txtHeadR3
            // 
            this.txtHeadR3.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtHeadR3.Location = new System.Drawing.Point(180, 22);
            this.txtHeadR3.MaxLength = 3;
            this.txtHeadR3.Name = "txtHeadR3";
            this.txtHeadR3.ReadOnly = true;
            this.txtHeadR3.Size = new System.Drawing.Size(106, 21);
            this.txtHeadR3.TabIndex = 7;
            // 
            // labelTitleEx19
            // 
            this.labelTitleEx19.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx19.Location = new System.Drawing.Point(12, 122);
            this.labelTitleEx19.Name = "labelTitleEx19";
            this.labelTitleEx19.Size = new System.Drawing.Size(156, 30);
            this.labelTitleEx19.TabIndex = 6;
            this.labelTitleEx19.Text = "label sensor check";
            // 
            // labelTitleEx20
            // 
            this.labelTitleEx20.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx20.Location = new System.Drawing.Point(12, 84);
            this.labelTitleEx20.Name = "labelTitleEx20";
            this.labelTitleEx20.Size = new System.Drawing.Size(165, 38);
            this.labelTitleEx20.TabIndex = 5;
            this.labelTitleEx20.Text = "Print density(1=Light,9=Dark)";
            // 
            // labelTitleEx21
            // 
            this.labelTitleEx21.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx21.Location = new System.Drawing.Point(12, 54);
            this.labelTitleEx21.Name = "labelTitleEx21";
            this.labelTitleEx21.Size = new System.Drawing.Size(156, 30);
            this.labelTitleEx21.TabIndex = 4;
            this.labelTitleEx21.Text = "Print distance";
            // 
            // labelTitleEx22
            // 
            this.labelTitleEx22.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx22.Location = new System.Drawing.Point(12, 22);
            this.labelTitleEx22.Name = "labelTitleEx22";
            this.labelTitleEx22.Size = new System.Drawing.Size(156, 30);
            this.labelTitleEx22.TabIndex = 3;
            this.labelTitleEx22.Text = "Head resistance";
            // 
            // tabPage4
            // 
            this.tabPage4.BackColor = System.Drawing.Color.WhiteSmoke;
            this.tabPage4.Controls.Add(this.groupPrintHeadStatus4);
            this.tabPage4.Controls.Add(this.groupDiagnostics4);
            this.tabPage4.Location = new System.Drawing.Point(4, 21);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Size = new System.Drawing.Size(192, 75);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "4th Printer";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // groupPrintHeadStatus4
            // 
            this.groupPrintHeadStatus4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.groupPrintHeadStatus4.BackColor = System.Drawing.Color.WhiteSmoke;
            this.groupPrintHeadStatus4.Controls.Add(this.labelTitleEx35);
            this.groupPrintHeadStatus4.Controls.Add(this.labelTitleEx38);
            this.groupPrintHeadStatus4.Controls.Add(this.labelTitleEx45);
            this.groupPrintHeadStatus4.Controls.Add(this.listViewHeadDot4);
            this.groupPrintHeadStatus4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.groupPrintHeadStatus4.Location = new System.Drawing.Point(7, 168);
            this.groupPrintHeadStatus4.Name = "groupPrintHeadStatus4";
            this.groupPrintHeadStatus4.Size = new System.Drawing.Size(687, 0);
            this.groupPrintHeadStatus4.TabIndex = 10;
            this.groupPrintHeadStatus4.TabStop = false;
            this.groupPrintHeadStatus4.Text = "Print Head Status";
            // 
            // labelTitleEx35
            // 
            this.labelTitleEx35.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelTitleEx35.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx35.Image = ((System.Drawing.Image)(resources.GetObject("labelTitleEx35.Image")));
            this.labelTitleEx35.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelTitleEx35.Location = new System.Drawing.Point(322, -25);
            this.labelTitleEx35.Name = "labelTitleEx35";
            this.labelTitleEx35.Size = new System.Drawing.Size(232, 28);
            this.labelTitleEx35.TabIndex = 10;
            this.labelTitleEx35.Text = "Existing burnt out head";
            this.labelTitleEx35.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelTitleEx38
            // 
            this.labelTitleEx38.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelTitleEx38.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx38.Image = ((System.Drawing.Image)(resources.GetObject("labelTitleEx38.Image")));
            this.labelTitleEx38.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelTitleEx38.Location = new System.Drawing.Point(24, -25);
            this.labelTitleEx38.Name = "labelTitleEx38";
            this.labelTitleEx38.Size = new System.Drawing.Size(262, 28);
            this.labelTitleEx38.TabIndex = 9;
            this.labelTitleEx38.Text = "Newly detecting burnt out head";
            this.labelTitleEx38.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelTitleEx45
            // 
            this.labelTitleEx45.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx45.Location = new System.Drawing.Point(16, 22);
            this.labelTitleEx45.Name = "labelTitleEx45";
            this.labelTitleEx45.Size = new System.Drawing.Size(672, 21);
            this.labelTitleEx45.TabIndex = 7;
            this.labelTitleEx45.Text = "Burnt out head locations";
            // 
            // listViewHeadDot4
            // 
            this.listViewHeadDot4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.listViewHeadDot4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.listViewHeadDot4.Location = new System.Drawing.Point(16, 46);
            this.listViewHeadDot4.Name = "listViewHeadDot4";
            this.listViewHeadDot4.Size = new System.Drawing.Size(653, 0);
            this.listViewHeadDot4.SmallImageList = this.imageList;
            this.listViewHeadDot4.TabIndex = 0;
            this.listViewHeadDot4.UseCompatibleStateImageBehavior = false;
            this.listViewHeadDot4.View = System.Windows.Forms.View.Details;
            // 
            // groupDiagnostics4
            // 
            this.groupDiagnostics4.BackColor = System.Drawing.Color.WhiteSmoke;
            this.groupDiagnostics4.Controls.Add(this.labelTitleEx23);
            this.groupDiagnostics4.Controls.Add(this.lblPeelSensorDistanceMM4);
            this.groupDiagnostics4.Controls.Add(this.labelTitleEx25);
            this.groupDiagnostics4.Controls.Add(this.labelTitleEx26);
            this.groupDiagnostics4.Controls.Add(this.txtPeerSensor4);
            this.groupDiagnostics4.Controls.Add(this.txtLableSensor4);
            this.groupDiagnostics4.Controls.Add(this.txtLabelLen4);
            this.groupDiagnostics4.Controls.Add(this.lblPeelSensorDistance4);
            this.groupDiagnostics4.Controls.Add(this.labelTitleEx28);
            this.groupDiagnostics4.Controls.Add(this.labelTitleEx29);
            this.groupDiagnostics4.Controls.Add(this.txtLabelCheck4);
            this.groupDiagnostics4.Controls.Add(this.txtPrintDensity4);
            this.groupDiagnostics4.Controls.Add(this.txtPrintDistance4);
            this.groupDiagnostics4.Controls.Add(this.txtHeadR4);
            this.groupDiagnostics4.Controls.Add(this.labelTitleEx30);
            this.groupDiagnostics4.Controls.Add(this.labelTitleEx31);
            this.groupDiagnostics4.Controls.Add(this.labelTitleEx32);
            this.groupDiagnostics4.Controls.Add(this.labelTitleEx33);
            this.groupDiagnostics4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.groupDiagnostics4.Location = new System.Drawing.Point(7, 8);
            this.groupDiagnostics4.Name = "groupDiagnostics4";
            this.groupDiagnostics4.Size = new System.Drawing.Size(687, 154);
            this.groupDiagnostics4.TabIndex = 6;
            this.groupDiagnostics4.TabStop = false;
            this.groupDiagnostics4.Text = "Diagnostics Data";
            // 
            // labelTitleEx23
            // 
            this.labelTitleEx23.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx23.Location = new System.Drawing.Point(263, 57);
            this.labelTitleEx23.Name = "labelTitleEx23";
            this.labelTitleEx23.Size = new System.Drawing.Size(46, 23);
            this.labelTitleEx23.TabIndex = 24;
            this.labelTitleEx23.Text = "km";
            // 
            // lblPeelSensorDistanceMM4
            // 
            this.lblPeelSensorDistanceMM4.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblPeelSensorDistanceMM4.Location = new System.Drawing.Point(633, 121);
            this.lblPeelSensorDistanceMM4.Name = "lblPeelSensorDistanceMM4";
            this.lblPeelSensorDistanceMM4.Size = new System.Drawing.Size(36, 23);
            this.lblPeelSensorDistanceMM4.TabIndex = 23;
            this.lblPeelSensorDistanceMM4.Text = "mm";
            // 
            // labelTitleEx25
            // 
            this.labelTitleEx25.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx25.Location = new System.Drawing.Point(633, 89);
            this.labelTitleEx25.Name = "labelTitleEx25";
            this.labelTitleEx25.Size = new System.Drawing.Size(36, 23);
            this.labelTitleEx25.TabIndex = 22;
            this.labelTitleEx25.Text = "mm";
            // 
            // labelTitleEx26
            // 
            this.labelTitleEx26.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx26.Location = new System.Drawing.Point(633, 54);
            this.labelTitleEx26.Name = "labelTitleEx26";
            this.labelTitleEx26.Size = new System.Drawing.Size(36, 24);
            this.labelTitleEx26.TabIndex = 21;
            this.labelTitleEx26.Text = "mm";
            // 
            // txtPeerSensor4
            // 
            this.txtPeerSensor4.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtPeerSensor4.Location = new System.Drawing.Point(552, 118);
            this.txtPeerSensor4.MaxLength = 4;
            this.txtPeerSensor4.Name = "txtPeerSensor4";
            this.txtPeerSensor4.ReadOnly = true;
            this.txtPeerSensor4.Size = new System.Drawing.Size(75, 21);
            this.txtPeerSensor4.TabIndex = 17;
            // 
            // txtLableSensor4
            // 
            this.txtLableSensor4.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtLableSensor4.Location = new System.Drawing.Point(552, 86);
            this.txtLableSensor4.MaxLength = 5;
            this.txtLableSensor4.Name = "txtLableSensor4";
            this.txtLableSensor4.ReadOnly = true;
            this.txtLableSensor4.Size = new System.Drawing.Size(75, 21);
            this.txtLableSensor4.TabIndex = 16;
            // 
            // txtLabelLen4
            // 
            this.txtLabelLen4.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtLabelLen4.Location = new System.Drawing.Point(552, 54);
            this.txtLabelLen4.MaxLength = 5;
            this.txtLabelLen4.Name = "txtLabelLen4";
            this.txtLabelLen4.ReadOnly = true;
            this.txtLabelLen4.Size = new System.Drawing.Size(75, 21);
            this.txtLabelLen4.TabIndex = 15;
            // 
            // lblPeelSensorDistance4
            // 
            this.lblPeelSensorDistance4.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblPeelSensorDistance4.Location = new System.Drawing.Point(363, 121);
            this.lblPeelSensorDistance4.Name = "lblPeelSensorDistance4";
            this.lblPeelSensorDistance4.Size = new System.Drawing.Size(156, 30);
            this.lblPeelSensorDistance4.TabIndex = 13;
            this.lblPeelSensorDistance4.Text = "peel sensor distance";
            // 
            // labelTitleEx28
            // 
            this.labelTitleEx28.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx28.Location = new System.Drawing.Point(363, 89);
            this.labelTitleEx28.Name = "labelTitleEx28";
            this.labelTitleEx28.Size = new System.Drawing.Size(156, 30);
            this.labelTitleEx28.TabIndex = 12;
            this.labelTitleEx28.Text = "label sensor distance";
            // 
            // labelTitleEx29
            // 
            this.labelTitleEx29.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx29.Location = new System.Drawing.Point(363, 54);
            this.labelTitleEx29.Name = "labelTitleEx29";
            this.labelTitleEx29.Size = new System.Drawing.Size(156, 30);
            this.labelTitleEx29.TabIndex = 11;
            this.labelTitleEx29.Text = "label length+Gap";
            // 
            // txtLabelCheck4
            // 
            this.txtLabelCheck4.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtLabelCheck4.Location = new System.Drawing.Point(180, 118);
            this.txtLabelCheck4.Name = "txtLabelCheck4";
            this.txtLabelCheck4.ReadOnly = true;
            this.txtLabelCheck4.Size = new System.Drawing.Size(106, 21);
            this.txtLabelCheck4.TabIndex = 10;
            // 
            // txtPrintDensity4
            // 
            this.txtPrintDensity4.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtPrintDensity4.Location = new System.Drawing.Point(180, 86);
            this.txtPrintDensity4.MaxLength = 1;
            this.txtPrintDensity4.Name = "txtPrintDensity4";
            this.txtPrintDensity4.ReadOnly = true;
            this.txtPrintDensity4.Size = new System.Drawing.Size(106, 21);
            this.txtPrintDensity4.TabIndex = 9;
            // 
            // txtPrintDistance4
            // 
            this.txtPrintDistance4.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtPrintDistance4.Location = new System.Drawing.Point(180, 54);
            this.txtPrintDistance4.MaxLength = 4;
            this.txtPrintDistance4.Name = "txtPrintDistance4";
            this.txtPrintDistance4.ReadOnly = true;
            this.txtPrintDistance4.Size = new System.Drawing.Size(75, 21);
            this.txtPrintDistance4.TabIndex = 8;
            // 
            // txtHeadR4
            // 
            this.txtHeadR4.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtHeadR4.Location = new System.Drawing.Point(180, 22);
            this.txtHeadR4.MaxLength = 3;
            this.txtHeadR4.Name = "txtHeadR4";
            this.txtHeadR4.ReadOnly = true;
            this.txtHeadR4.Size = new System.Drawing.Size(106, 21);
            this.txtHeadR4.TabIndex = 7;
            // 
            // labelTitleEx30
            // 
            this.labelTitleEx30.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx30.Location = new System.Drawing.Point(12, 122);
            this.labelTitleEx30.Name = "labelTitleEx30";
            this.labelTitleEx30.Size = new System.Drawing.Size(156, 30);
            this.labelTitleEx30.TabIndex = 6;
            this.labelTitleEx30.Text = "label sensor check";
            // 
            // labelTitleEx31
            // 
            this.labelTitleEx31.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx31.Location = new System.Drawing.Point(12, 84);
            this.labelTitleEx31.Name = "labelTitleEx31";
            this.labelTitleEx31.Size = new System.Drawing.Size(165, 38);
            this.labelTitleEx31.TabIndex = 5;
            this.labelTitleEx31.Text = "Print density(1=Light,9=Dark)";
            // 
            // labelTitleEx32
            // 
            this.labelTitleEx32.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx32.Location = new System.Drawing.Point(12, 54);
            this.labelTitleEx32.Name = "labelTitleEx32";
            this.labelTitleEx32.Size = new System.Drawing.Size(156, 30);
            this.labelTitleEx32.TabIndex = 4;
            this.labelTitleEx32.Text = "Print distance";
            // 
            // labelTitleEx33
            // 
            this.labelTitleEx33.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx33.Location = new System.Drawing.Point(12, 22);
            this.labelTitleEx33.Name = "labelTitleEx33";
            this.labelTitleEx33.Size = new System.Drawing.Size(156, 30);
            this.labelTitleEx33.TabIndex = 3;
            this.labelTitleEx33.Text = "Head resistance";
            // 
            // tabPage5
            // 
            this.tabPage5.BackColor = System.Drawing.Color.WhiteSmoke;
            this.tabPage5.Controls.Add(this.groupPrintHeadStatus5);
            this.tabPage5.Controls.Add(this.groupDiagnostics5);
            this.tabPage5.Location = new System.Drawing.Point(4, 21);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Size = new System.Drawing.Size(192, 75);
            this.tabPage5.TabIndex = 4;
            this.tabPage5.Text = "External Printer";
            this.tabPage5.UseVisualStyleBackColor = true;
            // 
            // groupPrintHeadStatus5
            // 
            this.groupPrintHeadStatus5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.groupPrintHeadStatus5.BackColor = System.Drawing.Color.WhiteSmoke;
            this.groupPrintHeadStatus5.Controls.Add(this.labelTitleEx46);
            this.groupPrintHeadStatus5.Controls.Add(this.labelTitleEx47);
            this.groupPrintHeadStatus5.Controls.Add(this.labelTitleEx48);
            this.groupPrintHeadStatus5.Controls.Add(this.listViewHeadDot5);
            this.groupPrintHeadStatus5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.groupPrintHeadStatus5.Location = new System.Drawing.Point(7, 168);
            this.groupPrintHeadStatus5.Name = "groupPrintHeadStatus5";
            this.groupPrintHeadStatus5.Size = new System.Drawing.Size(687, 0);
            this.groupPrintHeadStatus5.TabIndex = 10;
            this.groupPrintHeadStatus5.TabStop = false;
            this.groupPrintHeadStatus5.Text = "Print Head Status";
            // 
            // labelTitleEx46
            // 
            this.labelTitleEx46.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelTitleEx46.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx46.Image = ((System.Drawing.Image)(resources.GetObject("labelTitleEx46.Image")));
            this.labelTitleEx46.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelTitleEx46.Location = new System.Drawing.Point(322, -25);
            this.labelTitleEx46.Name = "labelTitleEx46";
            this.labelTitleEx46.Size = new System.Drawing.Size(232, 28);
            this.labelTitleEx46.TabIndex = 10;
            this.labelTitleEx46.Text = "Existing burnt out head";
            this.labelTitleEx46.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelTitleEx47
            // 
            this.labelTitleEx47.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelTitleEx47.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx47.Image = ((System.Drawing.Image)(resources.GetObject("labelTitleEx47.Image")));
            this.labelTitleEx47.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelTitleEx47.Location = new System.Drawing.Point(24, -25);
            this.labelTitleEx47.Name = "labelTitleEx47";
            this.labelTitleEx47.Size = new System.Drawing.Size(262, 28);
            this.labelTitleEx47.TabIndex = 9;
            this.labelTitleEx47.Text = "Newly detecting burnt out head";
            this.labelTitleEx47.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelTitleEx48
            // 
            this.labelTitleEx48.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx48.Location = new System.Drawing.Point(16, 22);
            this.labelTitleEx48.Name = "labelTitleEx48";
            this.labelTitleEx48.Size = new System.Drawing.Size(672, 21);
            this.labelTitleEx48.TabIndex = 7;
            this.labelTitleEx48.Text = "Burnt out head locations";
            // 
            // listViewHeadDot5
            // 
            this.listViewHeadDot5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.listViewHeadDot5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.listViewHeadDot5.Location = new System.Drawing.Point(16, 46);
            this.listViewHeadDot5.Name = "listViewHeadDot5";
            this.listViewHeadDot5.Size = new System.Drawing.Size(653, 0);
            this.listViewHeadDot5.SmallImageList = this.imageList;
            this.listViewHeadDot5.TabIndex = 0;
            this.listViewHeadDot5.UseCompatibleStateImageBehavior = false;
            this.listViewHeadDot5.View = System.Windows.Forms.View.Details;
            // 
            // groupDiagnostics5
            // 
            this.groupDiagnostics5.BackColor = System.Drawing.Color.WhiteSmoke;
            this.groupDiagnostics5.Controls.Add(this.labelTitleEx34);
            this.groupDiagnostics5.Controls.Add(this.lblPeelSensorDistanceMM5);
            this.groupDiagnostics5.Controls.Add(this.labelTitleEx36);
            this.groupDiagnostics5.Controls.Add(this.labelTitleEx37);
            this.groupDiagnostics5.Controls.Add(this.txtPeerSensor5);
            this.groupDiagnostics5.Controls.Add(this.txtLableSensor5);
            this.groupDiagnostics5.Controls.Add(this.txtLabelLen5);
            this.groupDiagnostics5.Controls.Add(this.lblPeelSensorDistance5);
            this.groupDiagnostics5.Controls.Add(this.labelTitleEx39);
            this.groupDiagnostics5.Controls.Add(this.labelTitleEx40);
            this.groupDiagnostics5.Controls.Add(this.txtLabelCheck5);
            this.groupDiagnostics5.Controls.Add(this.txtPrintDensity5);
            this.groupDiagnostics5.Controls.Add(this.txtPrintDistance5);
            this.groupDiagnostics5.Controls.Add(this.txtHeadR5);
            this.groupDiagnostics5.Controls.Add(this.labelTitleEx41);
            this.groupDiagnostics5.Controls.Add(this.labelTitleEx42);
            this.groupDiagnostics5.Controls.Add(this.labelTitleEx43);
            this.groupDiagnostics5.Controls.Add(this.labelTitleEx44);
            this.groupDiagnostics5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.groupDiagnostics5.Location = new System.Drawing.Point(7, 8);
            this.groupDiagnostics5.Name = "groupDiagnostics5";
            this.groupDiagnostics5.Size = new System.Drawing.Size(687, 154);
            this.groupDiagnostics5.TabIndex = 4;
            this.groupDiagnostics5.TabStop = false;
            this.groupDiagnostics5.Text = "Diagnostics Data";
            // 
            // labelTitleEx34
            // 
            this.labelTitleEx34.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx34.Location = new System.Drawing.Point(263, 57);
            this.labelTitleEx34.Name = "labelTitleEx34";
            this.labelTitleEx34.Size = new System.Drawing.Size(46, 23);
            this.labelTitleEx34.TabIndex = 24;
            this.labelTitleEx34.Text = "km";
            // 
            // lblPeelSensorDistanceMM5
            // 
            this.lblPeelSensorDistanceMM5.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblPeelSensorDistanceMM5.Location = new System.Drawing.Point(633, 121);
            this.lblPeelSensorDistanceMM5.Name = "lblPeelSensorDistanceMM5";
            this.lblPeelSensorDistanceMM5.Size = new System.Drawing.Size(36, 23);
            this.lblPeelSensorDistanceMM5.TabIndex = 23;
            this.lblPeelSensorDistanceMM5.Text = "mm";
            // 
            // labelTitleEx36
            // 
            this.labelTitleEx36.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx36.Location = new System.Drawing.Point(633, 89);
            this.labelTitleEx36.Name = "labelTitleEx36";
            this.labelTitleEx36.Size = new System.Drawing.Size(36, 23);
            this.labelTitleEx36.TabIndex = 22;
            this.labelTitleEx36.Text = "mm";
            // 
            // labelTitleEx37
            // 
            this.labelTitleEx37.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx37.Location = new System.Drawing.Point(633, 54);
            this.labelTitleEx37.Name = "labelTitleEx37";
            this.labelTitleEx37.Size = new System.Drawing.Size(36, 24);
            this.labelTitleEx37.TabIndex = 21;
            this.labelTitleEx37.Text = "mm";
            // 
            // txtPeerSensor5
            // 
            this.txtPeerSensor5.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtPeerSensor5.Location = new System.Drawing.Point(552, 118);
            this.txtPeerSensor5.MaxLength = 4;
            this.txtPeerSensor5.Name = "txtPeerSensor5";
            this.txtPeerSensor5.ReadOnly = true;
            this.txtPeerSensor5.Size = new System.Drawing.Size(75, 21);
            this.txtPeerSensor5.TabIndex = 17;
            // 
            // txtLableSensor5
            // 
            this.txtLableSensor5.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtLableSensor5.Location = new System.Drawing.Point(552, 86);
            this.txtLableSensor5.MaxLength = 5;
            this.txtLableSensor5.Name = "txtLableSensor5";
            this.txtLableSensor5.ReadOnly = true;
            this.txtLableSensor5.Size = new System.Drawing.Size(75, 21);
            this.txtLableSensor5.TabIndex = 16;
            // 
            // txtLabelLen5
            // 
            this.txtLabelLen5.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtLabelLen5.Location = new System.Drawing.Point(552, 54);
            this.txtLabelLen5.MaxLength = 5;
            this.txtLabelLen5.Name = "txtLabelLen5";
            this.txtLabelLen5.ReadOnly = true;
            this.txtLabelLen5.Size = new System.Drawing.Size(75, 21);
            this.txtLabelLen5.TabIndex = 15;
            // 
            // lblPeelSensorDistance5
            // 
            this.lblPeelSensorDistance5.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblPeelSensorDistance5.Location = new System.Drawing.Point(363, 121);
            this.lblPeelSensorDistance5.Name = "lblPeelSensorDistance5";
            this.lblPeelSensorDistance5.Size = new System.Drawing.Size(156, 30);
            this.lblPeelSensorDistance5.TabIndex = 13;
            this.lblPeelSensorDistance5.Text = "peel sensor distance";
            // 
            // labelTitleEx39
            // 
            this.labelTitleEx39.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx39.Location = new System.Drawing.Point(363, 89);
            this.labelTitleEx39.Name = "labelTitleEx39";
            this.labelTitleEx39.Size = new System.Drawing.Size(156, 30);
            this.labelTitleEx39.TabIndex = 12;
            this.labelTitleEx39.Text = "label sensor distance";
            // 
            // labelTitleEx40
            // 
            this.labelTitleEx40.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx40.Location = new System.Drawing.Point(363, 54);
            this.labelTitleEx40.Name = "labelTitleEx40";
            this.labelTitleEx40.Size = new System.Drawing.Size(156, 30);
            this.labelTitleEx40.TabIndex = 11;
            this.labelTitleEx40.Text = "label length+Gap";
            // 
            // txtLabelCheck5
            // 
            this.txtLabelCheck5.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtLabelCheck5.Location = new System.Drawing.Point(180, 118);
            this.txtLabelCheck5.Name = "txtLabelCheck5";
            this.txtLabelCheck5.ReadOnly = true;
            this.txtLabelCheck5.Size = new System.Drawing.Size(106, 21);
            this.txtLabelCheck5.TabIndex = 10;
            // 
            // txtPrintDensity5
            // 
            this.txtPrintDensity5.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtPrintDensity5.Location = new System.Drawing.Point(180, 86);
            this.txtPrintDensity5.MaxLength = 1;
            this.txtPrintDensity5.Name = "txtPrintDensity5";
            this.txtPrintDensity5.ReadOnly = true;
            this.txtPrintDensity5.Size = new System.Drawing.Size(106, 21);
            this.txtPrintDensity5.TabIndex = 9;
            // 
            // txtPrintDistance5
            // 
            this.txtPrintDistance5.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtPrintDistance5.Location = new System.Drawing.Point(180, 54);
            this.txtPrintDistance5.MaxLength = 4;
            this.txtPrintDistance5.Name = "txtPrintDistance5";
            this.txtPrintDistance5.ReadOnly = true;
            this.txtPrintDistance5.Size = new System.Drawing.Size(75, 21);
            this.txtPrintDistance5.TabIndex = 8;
            // 
            // txtHeadR5
            // 
            this.txtHeadR5.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.txtHeadR5.Location = new System.Drawing.Point(180, 22);
            this.txtHeadR5.MaxLength = 3;
            this.txtHeadR5.Name = "txtHeadR5";
            this.txtHeadR5.ReadOnly = true;
            this.txtHeadR5.Size = new System.Drawing.Size(106, 21);
            this.txtHeadR5.TabIndex = 7;
            // 
            // labelTitleEx41
            // 
            this.labelTitleEx41.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx41.Location = new System.Drawing.Point(12, 122);
            this.labelTitleEx41.Name = "labelTitleEx41";
            this.labelTitleEx41.Size = new System.Drawing.Size(156, 30);
            this.labelTitleEx41.TabIndex = 6;
            this.labelTitleEx41.Text = "label sensor check";
            // 
            // labelTitleEx42
            // 
            this.labelTitleEx42.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx42.Location = new System.Drawing.Point(12, 84);
            this.labelTitleEx42.Name = "labelTitleEx42";
            this.labelTitleEx42.Size = new System.Drawing.Size(165, 38);
            this.labelTitleEx42.TabIndex = 5;
            this.labelTitleEx42.Text = "Print density(1=Light,9=Dark)";
            // 
            // labelTitleEx43
            // 
            this.labelTitleEx43.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx43.Location = new System.Drawing.Point(12, 54);
            this.labelTitleEx43.Name = "labelTitleEx43";
            this.labelTitleEx43.Size = new System.Drawing.Size(156, 30);
            this.labelTitleEx43.TabIndex = 4;
            this.labelTitleEx43.Text = "Print distance";
            // 
            // labelTitleEx44
            // 
            this.labelTitleEx44.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelTitleEx44.Location = new System.Drawing.Point(12, 22);
            this.labelTitleEx44.Name = "labelTitleEx44";
            this.labelTitleEx44.Size = new System.Drawing.Size(156, 30);
            this.labelTitleEx44.TabIndex = 3;
            this.labelTitleEx44.Text = "Head resistance";
            // 
            // RemoteDiagnostics1
            // 
            this.ClientSize = new System.Drawing.Size(728, 549);
            this.Controls.Add(this.btClear);
            this.Controls.Add(this.btClose);
            this.Controls.Add(this.btRefresh);
            this.Controls.Add(this.btSend);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.txtScales);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btDump);
            this.Controls.Add(this.tabPrinterInfo);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RemoteDiagnostics1";
            this.ShowInTaskbar = false;
            this.Text = "RemoteDiagnostics";
            this.Load += new System.EventHandler(this.RemoteDiagnostics_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.groupDiagnostics.ResumeLayout(false);
            this.groupDiagnostics.PerformLayout();
            this.groupPrintHeadStatus.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.tabPrinterInfo.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.groupPrintHeadStatus2.ResumeLayout(false);
            this.groupDiagnostics2.ResumeLayout(false);
            this.groupDiagnostics2.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.groupPrintHeadStatus3.ResumeLayout(false);
            this.groupDiagnostics3.ResumeLayout(false);
            this.groupDiagnostics3.PerformLayout();
            this.tabPage4.ResumeLayout(false);
            this.groupPrintHeadStatus4.ResumeLayout(false);
            this.groupDiagnostics4.ResumeLayout(false);
            this.groupDiagnostics4.PerformLayout();
            this.tabPage5.ResumeLayout(false);
            this.groupPrintHeadStatus5.ResumeLayout(false);
            this.groupDiagnostics5.ResumeLayout(false);
            this.groupDiagnostics5.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
