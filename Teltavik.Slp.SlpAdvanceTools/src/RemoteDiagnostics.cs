/*
 * Shows a modal diagnostics dialog for one scale. It asks the scale for ID, scale, head, memory,
 * program and thermal data through SlpClient, formats the result and shows it on up to five
 * printer pages, and can send edited head-1 thermal values back. Load adapts labels and layout to
 * scaleSts.m_nModel, sets nFlg and the boxes' read-only state, then runs doRequest, getScaleInfo
 * and RefreshThermalConfig, which hands a string array to getMessage; the Refresh button repeats
 * that chain. Send re-reads scaleInfo, overwrites its head-1 thermal fields from the boxes in
 * SetSendData, and sends a write command and a status command to the selected scales. Dump writes
 * the head-1 boxes to a text file and can open it. m_SlpClient, scaleSts and aScales are public
 * and are read from Load on, so they must be set before the form loads, and nfi is one en-US
 * format shared by display, validation and parsing.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Teltavik.Slp.UI.WinControls;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;
using Teltavik.Slp.SlpClientTools;

namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// Remote Diagnostics
	/// </summary>
	public class RemoteDiagnostics : Teltavik.Slp.UI.WinControls.FormEx
	{
		#region member variables
		/// <summary>
		/// Client for every request and support check in this form. Load calls IsOperationSupported
		/// on it, so it must not be null when the form loads.
		/// </summary>
		public SlpClient m_SlpClient;
		/// <summary>
		/// Status of the scale being diagnosed. Its m_nModel picks the layout, the editing rule,
		/// the length and distance formulas, and whether heads 2 to 5 are filled. Its m_nId,
		/// m_sName and m_sAddress feed the shown and logged texts.
		/// </summary>
		public SlpScaleSts scaleSts;
		/// <summary>
		/// Last result of getScaleInfo, or null when that read returned nothing.
		/// RefreshThermalConfig reads it for display, and btSend_Click edits it in place before
		/// sending.
		/// </summary>
		private SlpScaleInfo scaleInfo;
		private LabelTitleEx label1;
		private System.Windows.Forms.Panel panel1;
		private LabelTitleEx label2;
		private LabelTitleEx label3;
		private LabelTitleEx label4;
		private LabelTitleEx label5;
		private System.Windows.Forms.TextBox txtScales;
		private System.Windows.Forms.TextBox txtFreeM;
		private System.Windows.Forms.TextBox txtMsize;
		private System.Windows.Forms.TextBox txtProID;
		private System.Windows.Forms.TextBox txtModel;
		private GroupBoxEx groupBox1;
		private ButtonEx btSend;
		private ButtonEx btDump;
		private ButtonEx btRefresh;
		private ButtonEx btClose;
		/// <summary>
		/// Designer colour of txtHeadR, captured in Load and given to each box that isSendEnabled
		/// makes read-only.
		/// </summary>
		private Color backcolor;
		/// <summary>
		/// Shows an error icon next to a box whose Validating handler cancels. The matching
		/// Validated handler clears it by setting an empty text.
		/// </summary>
		private System.Windows.Forms.ErrorProvider errorProvider1;
		/// <summary>
		/// 1 lets the user edit the head-1 thermal boxes and press Send, 0 makes them read-only.
		/// Load replaces the initial 1 before isSendEnabled reads it.
		/// </summary>
		private int nFlg = 1;
		private LabelTitleEx label6;
		private LabelTitleEx label7;
		private LabelTitleEx label8;
		private LabelTitleEx label9;
		private LabelTitleEx label10;
		private LabelTitleEx label11;
		private System.Windows.Forms.TextBox txtLabelCheck;
		private System.Windows.Forms.TextBox txtPrintDensity;
		private System.Windows.Forms.TextBox txtPrintDistance;
		private System.Windows.Forms.TextBox txtHeadR;
		private System.Windows.Forms.TextBox txtErr;
		private System.Windows.Forms.TextBox txtPeerSensor;
		private System.Windows.Forms.TextBox txtLableSensor;
		private System.Windows.Forms.TextBox txtLabelLen;
		private LabelTitleEx lblErr;
		private LabelTitleEx lblPeelSensorDistance;
		private LabelTitleEx lblDotComment;
		private LabelTitleEx label15;
		private LabelTitleEx label16;
		private LabelTitleEx lblPeelSensorDistanceMM;
		private LabelTitleEx label18;
		/// <summary>
		/// Scales that doRequest asks and that getScaleInfo reads results for. Only the first
		/// result of that read is shown.
		/// </summary>
		public ArrayList aScales = new ArrayList();
		/// <summary>
		/// Resource text shown beside a box whose value is out of range or not a number. It is
		/// looked up when the form object is created.
		/// </summary>
		private string strMess = ResourceManage.GetString("Invalid data value entered");
		/// <summary>
		/// Resource text shown beside a required box that was left empty.
		/// </summary>
		private string strErrMess = ResourceManage.GetString("enter data");
		/// <summary>
		/// en-US number format with user overrides ignored, so parsing and display use '.' for
		/// decimals and ',' for groups on any machine. RefreshThermalConfig and the Validated
		/// handlers change its NumberDecimalDigits, and each of them sets it to 1.
		/// </summary>
		private NumberFormatInfo nfi = new CultureInfo("en-US", false).NumberFormat;
		private System.Windows.Forms.ImageList SmallImageList;
		private System.ComponentModel.IContainer components;
		private TabEx tabPrinterInfo;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.TabPage tabPage4;
		private System.Windows.Forms.TabPage tabPage5;
		private GroupBoxEx groupBoxEx1;
		private LabelTitleEx labelTitleEx1;
		private LabelTitleEx lblPeelSensorDistanceMM2;
		private LabelTitleEx labelTitleEx3;
		private LabelTitleEx labelTitleEx4;
		private LabelTitleEx lblDotComment2;
		private System.Windows.Forms.TextBox txtErr2;
		private System.Windows.Forms.TextBox txtPeerSensor2;
		private System.Windows.Forms.TextBox txtLableSensor2;
		private System.Windows.Forms.TextBox txtLabelLen2;
		private LabelTitleEx lblErr2;
		private LabelTitleEx lblPeelSensorDistance2;
		private LabelTitleEx labelTitleEx8;
		private LabelTitleEx labelTitleEx9;
		private System.Windows.Forms.TextBox txtLabelCheck2;
		private System.Windows.Forms.TextBox txtPrintDensity2;
		private System.Windows.Forms.TextBox txtPrintDistance2;
		private System.Windows.Forms.TextBox txtHeadR2;
		private LabelTitleEx labelTitleEx10;
		private LabelTitleEx labelTitleEx11;
		private LabelTitleEx labelTitleEx12;
		private LabelTitleEx labelTitleEx13;
		private GroupBoxEx groupBoxEx2;
		private LabelTitleEx labelTitleEx14;
		private LabelTitleEx lblPeelSensorDistanceMM3;
		private LabelTitleEx labelTitleEx16;
		private LabelTitleEx labelTitleEx17;
		private LabelTitleEx lblDotComment3;
		private System.Windows.Forms.TextBox txtErr3;
		private System.Windows.Forms.TextBox txtPeerSensor3;
		private System.Windows.Forms.TextBox txtLableSensor3;
		private System.Windows.Forms.TextBox txtLabelLen3;
		private LabelTitleEx lblErr3;
		private LabelTitleEx lblPeelSensorDistance3;
		private LabelTitleEx labelTitleEx21;
		private LabelTitleEx labelTitleEx22;
		private System.Windows.Forms.TextBox txtLabelCheck3;
		private System.Windows.Forms.TextBox txtPrintDensity3;
		private System.Windows.Forms.TextBox txtPrintDistance3;
		private System.Windows.Forms.TextBox txtHeadR3;
		private LabelTitleEx labelTitleEx23;
		private LabelTitleEx labelTitleEx24;
		private LabelTitleEx labelTitleEx25;
		private LabelTitleEx labelTitleEx26;
		private GroupBoxEx groupBoxEx3;
		private LabelTitleEx labelTitleEx27;
		private LabelTitleEx lblPeelSensorDistanceMM4;
		private LabelTitleEx labelTitleEx29;
		private LabelTitleEx labelTitleEx30;
		private LabelTitleEx lblDotComment4;
		private System.Windows.Forms.TextBox txtErr4;
		private System.Windows.Forms.TextBox txtPeerSensor4;
		private System.Windows.Forms.TextBox txtLableSensor4;
		private System.Windows.Forms.TextBox txtLabelLen4;
		private LabelTitleEx lblErr4;
		private LabelTitleEx lblPeelSensorDistance4;
		private LabelTitleEx labelTitleEx34;
		private LabelTitleEx labelTitleEx35;
		private System.Windows.Forms.TextBox txtLabelCheck4;
		private System.Windows.Forms.TextBox txtPrintDensity4;
		private System.Windows.Forms.TextBox txtPrintDistance4;
		private System.Windows.Forms.TextBox txtHeadR4;
		private LabelTitleEx labelTitleEx36;
		private LabelTitleEx labelTitleEx37;
		private LabelTitleEx labelTitleEx38;
		private LabelTitleEx labelTitleEx39;
		private GroupBoxEx groupBoxEx4;
		private LabelTitleEx labelTitleEx40;
		private LabelTitleEx lblPeelSensorDistanceMM5;
		private LabelTitleEx labelTitleEx42;
		private LabelTitleEx labelTitleEx43;
		private LabelTitleEx lblDotComment5;
		private System.Windows.Forms.TextBox txtErr5;
		private System.Windows.Forms.TextBox txtPeerSensor5;
		private System.Windows.Forms.TextBox txtLableSensor5;
		private System.Windows.Forms.TextBox txtLabelLen5;
		private LabelTitleEx lblErr5;
		private LabelTitleEx lblPeelSensorDistance5;
		private LabelTitleEx labelTitleEx47;
		private LabelTitleEx labelTitleEx48;
		private System.Windows.Forms.TextBox txtLabelCheck5;
		private System.Windows.Forms.TextBox txtPrintDensity5;
		private System.Windows.Forms.TextBox txtPrintDistance5;
		private System.Windows.Forms.TextBox txtHeadR5;
		private LabelTitleEx labelTitleEx49;
		private LabelTitleEx labelTitleEx50;
		private LabelTitleEx labelTitleEx51;
		private LabelTitleEx labelTitleEx52;
		/// <summary>
		/// Fixed-order copy of the five printer pages, filled in the constructor. getScaleInfo uses
		/// its index to match each page to an entry of the scale's head status size list.
		/// </summary>
		private List<TabPage> m_TabPageCtrlList = new List<TabPage>();
		#endregion
		/// <summary>
		/// constructor
		/// </summary>
		public RemoteDiagnostics()
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();
			// Localizes the texts of every control before anything else sets them at run time, so
			// texts set later in Load are not overwritten.
			ResourceManage.ChangeControlText(this.Controls);

			// Keeps all five printer pages in a fixed order even after some are removed from the
			// tab control. getScaleInfo removes and re-inserts pages from this list, so the list
			// must be filled before the first refresh.
			this.m_TabPageCtrlList.Add(this.tabPage1);
			this.m_TabPageCtrlList.Add(this.tabPage2);
			this.m_TabPageCtrlList.Add(this.tabPage3);
			this.m_TabPageCtrlList.Add(this.tabPage4);
			// The fifth entry has index 4, so it pairs with the fifth head status size the scale
			// reports.
			this.m_TabPageCtrlList.Add(this.tabPage5);

		}

		/// <summary>
		/// Dispose
		/// </summary>
		/// <param name="disposing">disposing</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				// The image list and the error provider were created with this container, so
				// disposing it releases them.
				components.Dispose();
			}
			// The base Form disposes the child controls, including the buttons and text boxes.
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoteDiagnostics));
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
			this.groupBox1 = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
			this.label18 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.lblPeelSensorDistanceMM = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.label16 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.label15 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.lblDotComment = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.txtErr = new System.Windows.Forms.TextBox();
			this.txtPeerSensor = new System.Windows.Forms.TextBox();
			this.txtLableSensor = new System.Windows.Forms.TextBox();
			this.txtLabelLen = new System.Windows.Forms.TextBox();
			this.lblErr = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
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
			this.SmallImageList = new System.Windows.Forms.ImageList(this.components);
			this.btDump = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.btRefresh = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.btClose = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			this.tabPrinterInfo = new Teltavik.Slp.UI.WinControls.TabEx();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.groupBoxEx1 = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
			this.labelTitleEx1 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.lblPeelSensorDistanceMM2 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx3 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx4 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.lblDotComment2 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.txtErr2 = new System.Windows.Forms.TextBox();
			this.txtPeerSensor2 = new System.Windows.Forms.TextBox();
			this.txtLableSensor2 = new System.Windows.Forms.TextBox();
			this.txtLabelLen2 = new System.Windows.Forms.TextBox();
			this.lblErr2 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.lblPeelSensorDistance2 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx8 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx9 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.txtLabelCheck2 = new System.Windows.Forms.TextBox();
			this.txtPrintDensity2 = new System.Windows.Forms.TextBox();
			this.txtPrintDistance2 = new System.Windows.Forms.TextBox();
			this.txtHeadR2 = new System.Windows.Forms.TextBox();
			this.labelTitleEx10 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx11 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx12 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx13 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.groupBoxEx2 = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
			this.labelTitleEx14 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.lblPeelSensorDistanceMM3 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx16 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx17 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.lblDotComment3 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.txtErr3 = new System.Windows.Forms.TextBox();
			this.txtPeerSensor3 = new System.Windows.Forms.TextBox();
			this.txtLableSensor3 = new System.Windows.Forms.TextBox();
			this.txtLabelLen3 = new System.Windows.Forms.TextBox();
			this.lblErr3 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.lblPeelSensorDistance3 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx21 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx22 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.txtLabelCheck3 = new System.Windows.Forms.TextBox();
			this.txtPrintDensity3 = new System.Windows.Forms.TextBox();
			this.txtPrintDistance3 = new System.Windows.Forms.TextBox();
			this.txtHeadR3 = new System.Windows.Forms.TextBox();
			this.labelTitleEx23 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx24 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx25 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx26 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.groupBoxEx3 = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
			this.labelTitleEx27 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.lblPeelSensorDistanceMM4 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx29 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx30 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.lblDotComment4 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.txtErr4 = new System.Windows.Forms.TextBox();
			this.txtPeerSensor4 = new System.Windows.Forms.TextBox();
			this.txtLableSensor4 = new System.Windows.Forms.TextBox();
			this.txtLabelLen4 = new System.Windows.Forms.TextBox();
			this.lblErr4 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.lblPeelSensorDistance4 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx34 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx35 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.txtLabelCheck4 = new System.Windows.Forms.TextBox();
			this.txtPrintDensity4 = new System.Windows.Forms.TextBox();
			this.txtPrintDistance4 = new System.Windows.Forms.TextBox();
			this.txtHeadR4 = new System.Windows.Forms.TextBox();
			this.labelTitleEx36 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx37 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx38 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx39 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.tabPage5 = new System.Windows.Forms.TabPage();
			this.groupBoxEx4 = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
			this.labelTitleEx40 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.lblPeelSensorDistanceMM5 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx42 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx43 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.lblDotComment5 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.txtErr5 = new System.Windows.Forms.TextBox();
			this.txtPeerSensor5 = new System.Windows.Forms.TextBox();
			this.txtLableSensor5 = new System.Windows.Forms.TextBox();
			this.txtLabelLen5 = new System.Windows.Forms.TextBox();
			this.lblErr5 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.lblPeelSensorDistance5 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx47 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx48 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.txtLabelCheck5 = new System.Windows.Forms.TextBox();
			this.txtPrintDensity5 = new System.Windows.Forms.TextBox();
			this.txtPrintDistance5 = new System.Windows.Forms.TextBox();
			this.txtHeadR5 = new System.Windows.Forms.TextBox();
			this.labelTitleEx49 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx50 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx51 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelTitleEx52 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.panel1.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
			this.tabPrinterInfo.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.groupBoxEx1.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.groupBoxEx2.SuspendLayout();
			this.tabPage4.SuspendLayout();
			this.groupBoxEx3.SuspendLayout();
			this.tabPage5.SuspendLayout();
			this.groupBoxEx4.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(9, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(127, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Scales";
			// 
			// txtScales
			// 
			this.txtScales.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtScales.Location = new System.Drawing.Point(142, 8);
			this.txtScales.Name = "txtScales";
			this.txtScales.ReadOnly = true;
			this.txtScales.Size = new System.Drawing.Size(529, 22);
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
			this.panel1.Location = new System.Drawing.Point(8, 38);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(663, 64);
			this.panel1.TabIndex = 2;
			// 
			// txtFreeM
			// 
			this.txtFreeM.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtFreeM.Location = new System.Drawing.Point(520, 34);
			this.txtFreeM.Name = "txtFreeM";
			this.txtFreeM.ReadOnly = true;
			this.txtFreeM.Size = new System.Drawing.Size(120, 21);
			this.txtFreeM.TabIndex = 8;
			// 
			// txtMsize
			// 
			this.txtMsize.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtMsize.Location = new System.Drawing.Point(520, 8);
			this.txtMsize.Name = "txtMsize";
			this.txtMsize.ReadOnly = true;
			this.txtMsize.Size = new System.Drawing.Size(120, 21);
			this.txtMsize.TabIndex = 7;
			// 
			// txtProID
			// 
			this.txtProID.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtProID.Location = new System.Drawing.Point(162, 35);
			this.txtProID.Name = "txtProID";
			this.txtProID.ReadOnly = true;
			this.txtProID.Size = new System.Drawing.Size(120, 21);
			this.txtProID.TabIndex = 6;
			// 
			// txtModel
			// 
			this.txtModel.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtModel.Location = new System.Drawing.Point(162, 8);
			this.txtModel.Name = "txtModel";
			this.txtModel.ReadOnly = true;
			this.txtModel.Size = new System.Drawing.Size(188, 21);
			this.txtModel.TabIndex = 5;
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label5.Location = new System.Drawing.Point(376, 34);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(140, 23);
			this.label5.TabIndex = 4;
			this.label5.Text = "Free Memory";
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label4.Location = new System.Drawing.Point(376, 10);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(140, 23);
			this.label4.TabIndex = 3;
			this.label4.Text = "Memory Size";
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label3.Location = new System.Drawing.Point(16, 34);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(140, 23);
			this.label3.TabIndex = 2;
			this.label3.Text = "Program Version";
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label2.Location = new System.Drawing.Point(16, 10);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(140, 23);
			this.label2.TabIndex = 1;
			this.label2.Text = "Model";
			// 
			// groupBox1
			// 
			this.groupBox1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.groupBox1.Controls.Add(this.label18);
			this.groupBox1.Controls.Add(this.lblPeelSensorDistanceMM);
			this.groupBox1.Controls.Add(this.label16);
			this.groupBox1.Controls.Add(this.label15);
			this.groupBox1.Controls.Add(this.lblDotComment);
			this.groupBox1.Controls.Add(this.txtErr);
			this.groupBox1.Controls.Add(this.txtPeerSensor);
			this.groupBox1.Controls.Add(this.txtLableSensor);
			this.groupBox1.Controls.Add(this.txtLabelLen);
			this.groupBox1.Controls.Add(this.lblErr);
			this.groupBox1.Controls.Add(this.lblPeelSensorDistance);
			this.groupBox1.Controls.Add(this.label11);
			this.groupBox1.Controls.Add(this.label10);
			this.groupBox1.Controls.Add(this.txtLabelCheck);
			this.groupBox1.Controls.Add(this.txtPrintDensity);
			this.groupBox1.Controls.Add(this.txtPrintDistance);
			this.groupBox1.Controls.Add(this.txtHeadR);
			this.groupBox1.Controls.Add(this.label9);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.groupBox1.Location = new System.Drawing.Point(6, 6);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(648, 222);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Diagnostics Data";
			// 
			// label18
			// 
			this.label18.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label18.Location = new System.Drawing.Point(244, 72);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(36, 23);
			this.label18.TabIndex = 24;
			this.label18.Text = "km";
			// 
			// lblPeelSensorDistanceMM
			// 
			this.lblPeelSensorDistanceMM.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblPeelSensorDistanceMM.Location = new System.Drawing.Point(575, 104);
			this.lblPeelSensorDistanceMM.Name = "lblPeelSensorDistanceMM";
			this.lblPeelSensorDistanceMM.Size = new System.Drawing.Size(41, 23);
			this.lblPeelSensorDistanceMM.TabIndex = 23;
			this.lblPeelSensorDistanceMM.Text = "mm";
			// 
			// label16
			// 
			this.label16.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label16.Location = new System.Drawing.Point(575, 72);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(41, 23);
			this.label16.TabIndex = 22;
			this.label16.Text = "mm";
			// 
			// label15
			// 
			this.label15.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label15.Location = new System.Drawing.Point(575, 40);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(41, 23);
			this.label15.TabIndex = 21;
			this.label15.Text = "mm";
			// 
			// lblDotComment
			// 
			this.lblDotComment.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblDotComment.Location = new System.Drawing.Point(351, 176);
			this.lblDotComment.Name = "lblDotComment";
			this.lblDotComment.Size = new System.Drawing.Size(245, 30);
			this.lblDotComment.TabIndex = 20;
			this.lblDotComment.Text = "(0=All OK,1 to 448=Fault dots)";
			// 
			// txtErr
			// 
			this.txtErr.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtErr.Location = new System.Drawing.Point(500, 136);
			this.txtErr.Name = "txtErr";
			this.txtErr.ReadOnly = true;
			this.txtErr.Size = new System.Drawing.Size(88, 21);
			this.txtErr.TabIndex = 18;
			// 
			// txtPeerSensor
			// 
			this.txtPeerSensor.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtPeerSensor.Location = new System.Drawing.Point(500, 104);
			this.txtPeerSensor.MaxLength = 4;
			this.txtPeerSensor.Name = "txtPeerSensor";
			this.txtPeerSensor.ReadOnly = true;
			this.txtPeerSensor.Size = new System.Drawing.Size(64, 21);
			this.txtPeerSensor.TabIndex = 17;
			this.txtPeerSensor.Validating += new System.ComponentModel.CancelEventHandler(this.txtPeerSensor_Validating);
			this.txtPeerSensor.Validated += new System.EventHandler(this.txtPeerSensor_Validated);
			// 
			// txtLableSensor
			// 
			this.txtLableSensor.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtLableSensor.Location = new System.Drawing.Point(500, 72);
			this.txtLableSensor.MaxLength = 5;
			this.txtLableSensor.Name = "txtLableSensor";
			this.txtLableSensor.ReadOnly = true;
			this.txtLableSensor.Size = new System.Drawing.Size(64, 21);
			this.txtLableSensor.TabIndex = 16;
			this.txtLableSensor.Validating += new System.ComponentModel.CancelEventHandler(this.txtLableSensor_Validating);
			this.txtLableSensor.Validated += new System.EventHandler(this.txtLableSensor_Validated);
			// 
			// txtLabelLen
			// 
			this.txtLabelLen.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtLabelLen.Location = new System.Drawing.Point(500, 40);
			this.txtLabelLen.MaxLength = 5;
			this.txtLabelLen.Name = "txtLabelLen";
			this.txtLabelLen.ReadOnly = true;
			this.txtLabelLen.Size = new System.Drawing.Size(64, 21);
			this.txtLabelLen.TabIndex = 15;
			this.txtLabelLen.Validating += new System.ComponentModel.CancelEventHandler(this.txtLabelLen_Validating);
			this.txtLabelLen.Validated += new System.EventHandler(this.txtLabelLen_Validated);
			// 
			// lblErr
			// 
			this.lblErr.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblErr.Location = new System.Drawing.Point(351, 137);
			this.lblErr.Name = "lblErr";
			this.lblErr.Size = new System.Drawing.Size(147, 30);
			this.lblErr.TabIndex = 14;
			this.lblErr.Text = "No. of burnt out head dots ";
			// 
			// lblPeelSensorDistance
			// 
			this.lblPeelSensorDistance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblPeelSensorDistance.Location = new System.Drawing.Point(351, 104);
			this.lblPeelSensorDistance.Name = "lblPeelSensorDistance";
			this.lblPeelSensorDistance.Size = new System.Drawing.Size(141, 30);
			this.lblPeelSensorDistance.TabIndex = 13;
			this.lblPeelSensorDistance.Text = "peel sensor distance";
			// 
			// label11
			// 
			this.label11.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label11.Location = new System.Drawing.Point(351, 72);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(141, 30);
			this.label11.TabIndex = 12;
			this.label11.Text = "label sensor distance";
			// 
			// label10
			// 
			this.label10.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label10.Location = new System.Drawing.Point(351, 40);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(140, 30);
			this.label10.TabIndex = 11;
			this.label10.Text = "label length+Gap";
			// 
			// txtLabelCheck
			// 
			this.txtLabelCheck.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtLabelCheck.Location = new System.Drawing.Point(178, 136);
			this.txtLabelCheck.Name = "txtLabelCheck";
			this.txtLabelCheck.ReadOnly = true;
			this.txtLabelCheck.Size = new System.Drawing.Size(100, 21);
			this.txtLabelCheck.TabIndex = 10;
			// 
			// txtPrintDensity
			// 
			this.txtPrintDensity.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtPrintDensity.Location = new System.Drawing.Point(178, 104);
			this.txtPrintDensity.MaxLength = 1;
			this.txtPrintDensity.Name = "txtPrintDensity";
			this.txtPrintDensity.ReadOnly = true;
			this.txtPrintDensity.Size = new System.Drawing.Size(100, 21);
			this.txtPrintDensity.TabIndex = 9;
			this.txtPrintDensity.Validating += new System.ComponentModel.CancelEventHandler(this.txtPrintDensity_Validating);
			this.txtPrintDensity.Validated += new System.EventHandler(this.txtPrintDensity_Validated);
			// 
			// txtPrintDistance
			// 
			this.txtPrintDistance.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtPrintDistance.Location = new System.Drawing.Point(178, 72);
			this.txtPrintDistance.MaxLength = 4;
			this.txtPrintDistance.Name = "txtPrintDistance";
			this.txtPrintDistance.ReadOnly = true;
			this.txtPrintDistance.Size = new System.Drawing.Size(56, 21);
			this.txtPrintDistance.TabIndex = 8;
			this.txtPrintDistance.Validating += new System.ComponentModel.CancelEventHandler(this.txtPrintDistance_Validating);
			this.txtPrintDistance.Validated += new System.EventHandler(this.txtPrintDistance_Validated);
			// 
			// txtHeadR
			// 
			this.txtHeadR.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtHeadR.Location = new System.Drawing.Point(178, 40);
			this.txtHeadR.MaxLength = 3;
			this.txtHeadR.Name = "txtHeadR";
			this.txtHeadR.ReadOnly = true;
			this.txtHeadR.Size = new System.Drawing.Size(100, 21);
			this.txtHeadR.TabIndex = 7;
			this.txtHeadR.Validating += new System.ComponentModel.CancelEventHandler(this.txtHeadR_Validating);
			this.txtHeadR.Validated += new System.EventHandler(this.txtHeadR_Validated);
			// 
			// label9
			// 
			this.label9.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label9.Location = new System.Drawing.Point(11, 140);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(156, 30);
			this.label9.TabIndex = 6;
			this.label9.Text = "label sensor check";
			// 
			// label8
			// 
			this.label8.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label8.Location = new System.Drawing.Point(11, 100);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(164, 40);
			this.label8.TabIndex = 5;
			this.label8.Text = "Print density(1=Light,9=Dark)";
			// 
			// label7
			// 
			this.label7.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label7.Location = new System.Drawing.Point(11, 72);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(156, 30);
			this.label7.TabIndex = 4;
			this.label7.Text = "Print distance";
			// 
			// label6
			// 
			this.label6.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label6.Location = new System.Drawing.Point(11, 40);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(156, 30);
			this.label6.TabIndex = 3;
			this.label6.Text = "Head resistance";
			// 
			// btSend
			// 
			this.btSend.BackImage = null;
			this.btSend.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Send;
			this.btSend.Enabled = false;
			this.btSend.Image = ((System.Drawing.Image)(resources.GetObject("btSend.Image")));
			this.btSend.Location = new System.Drawing.Point(48, 374);
			this.btSend.Name = "btSend";
			this.btSend.Size = new System.Drawing.Size(62, 30);
			this.btSend.TabIndex = 4;
			this.btSend.Text = "Send to Scale...";
			this.btSend.UseVisualStyleBackColor = false;
			this.btSend.Click += new System.EventHandler(this.btSend_Click);
			// 
			// SmallImageList
			// 
			this.SmallImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("SmallImageList.ImageStream")));
			this.SmallImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.SmallImageList.Images.SetKeyName(0, "");
			this.SmallImageList.Images.SetKeyName(1, "");
			this.SmallImageList.Images.SetKeyName(2, "");
			this.SmallImageList.Images.SetKeyName(3, "");
			// 
			// btDump
			// 
			this.btDump.BackImage = null;
			this.btDump.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Dump;
			this.btDump.Image = ((System.Drawing.Image)(resources.GetObject("btDump.Image")));
			this.btDump.Location = new System.Drawing.Point(225, 374);
			this.btDump.Name = "btDump";
			this.btDump.Size = new System.Drawing.Size(62, 30);
			this.btDump.TabIndex = 5;
			this.btDump.Text = "Dump to File...";
			this.btDump.UseVisualStyleBackColor = false;
			this.btDump.Click += new System.EventHandler(this.btDump_Click);
			// 
			// btRefresh
			// 
			this.btRefresh.BackImage = null;
			this.btRefresh.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Refresh;
			this.btRefresh.Image = ((System.Drawing.Image)(resources.GetObject("btRefresh.Image")));
			this.btRefresh.Location = new System.Drawing.Point(402, 374);
			this.btRefresh.Name = "btRefresh";
			this.btRefresh.Size = new System.Drawing.Size(62, 30);
			this.btRefresh.TabIndex = 6;
			this.btRefresh.Text = "Refresh";
			this.btRefresh.UseVisualStyleBackColor = false;
			this.btRefresh.Click += new System.EventHandler(this.btRefresh_Click);
			// 
			// btClose
			// 
			this.btClose.BackImage = null;
			this.btClose.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Close;
			this.btClose.Image = ((System.Drawing.Image)(resources.GetObject("btClose.Image")));
			this.btClose.Location = new System.Drawing.Point(579, 374);
			this.btClose.Name = "btClose";
			this.btClose.Size = new System.Drawing.Size(62, 30);
			this.btClose.TabIndex = 7;
			this.btClose.Text = "&Close";
			this.btClose.UseVisualStyleBackColor = false;
			this.btClose.Click += new System.EventHandler(this.btClose_Click);
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			// 
			// tabPrinterInfo
			// 
			this.tabPrinterInfo.Controls.Add(this.tabPage1);
			this.tabPrinterInfo.Controls.Add(this.tabPage2);
			this.tabPrinterInfo.Controls.Add(this.tabPage3);
			this.tabPrinterInfo.Controls.Add(this.tabPage4);
			this.tabPrinterInfo.Controls.Add(this.tabPage5);
			this.tabPrinterInfo.Font = new System.Drawing.Font("Tahoma", 9F);
			this.tabPrinterInfo.ItemSize = new System.Drawing.Size(0, 17);
			this.tabPrinterInfo.Location = new System.Drawing.Point(8, 108);
			this.tabPrinterInfo.Name = "tabPrinterInfo";
			this.tabPrinterInfo.SelectedIndex = 0;
			this.tabPrinterInfo.Size = new System.Drawing.Size(667, 260);
			this.tabPrinterInfo.TabIndex = 8;
			// 
			// tabPage1
			// 
			this.tabPage1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.tabPage1.Controls.Add(this.groupBox1);
			this.tabPage1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.tabPage1.Location = new System.Drawing.Point(4, 21);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage1.Size = new System.Drawing.Size(659, 235);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "1st Printer";
			// 
			// tabPage2
			// 
			this.tabPage2.BackColor = System.Drawing.Color.WhiteSmoke;
			this.tabPage2.Controls.Add(this.groupBoxEx1);
			this.tabPage2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.tabPage2.Location = new System.Drawing.Point(4, 21);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage2.Size = new System.Drawing.Size(192, 75);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "2nd Printer";
			// 
			// groupBoxEx1
			// 
			this.groupBoxEx1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.groupBoxEx1.Controls.Add(this.labelTitleEx1);
			this.groupBoxEx1.Controls.Add(this.lblPeelSensorDistanceMM2);
			this.groupBoxEx1.Controls.Add(this.labelTitleEx3);
			this.groupBoxEx1.Controls.Add(this.labelTitleEx4);
			this.groupBoxEx1.Controls.Add(this.lblDotComment2);
			this.groupBoxEx1.Controls.Add(this.txtErr2);
			this.groupBoxEx1.Controls.Add(this.txtPeerSensor2);
			this.groupBoxEx1.Controls.Add(this.txtLableSensor2);
			this.groupBoxEx1.Controls.Add(this.txtLabelLen2);
			this.groupBoxEx1.Controls.Add(this.lblErr2);
			this.groupBoxEx1.Controls.Add(this.lblPeelSensorDistance2);
			this.groupBoxEx1.Controls.Add(this.labelTitleEx8);
			this.groupBoxEx1.Controls.Add(this.labelTitleEx9);
			this.groupBoxEx1.Controls.Add(this.txtLabelCheck2);
			this.groupBoxEx1.Controls.Add(this.txtPrintDensity2);
			this.groupBoxEx1.Controls.Add(this.txtPrintDistance2);
			this.groupBoxEx1.Controls.Add(this.txtHeadR2);
			this.groupBoxEx1.Controls.Add(this.labelTitleEx10);
			this.groupBoxEx1.Controls.Add(this.labelTitleEx11);
			this.groupBoxEx1.Controls.Add(this.labelTitleEx12);
			this.groupBoxEx1.Controls.Add(this.labelTitleEx13);
			this.groupBoxEx1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.groupBoxEx1.Location = new System.Drawing.Point(6, 6);
			this.groupBoxEx1.Name = "groupBoxEx1";
			this.groupBoxEx1.Size = new System.Drawing.Size(648, 222);
			this.groupBoxEx1.TabIndex = 4;
			this.groupBoxEx1.TabStop = false;
			this.groupBoxEx1.Text = "Diagnostics Data";
			// 
			// labelTitleEx1
			// 
			this.labelTitleEx1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx1.Location = new System.Drawing.Point(244, 72);
			this.labelTitleEx1.Name = "labelTitleEx1";
			this.labelTitleEx1.Size = new System.Drawing.Size(36, 23);
			this.labelTitleEx1.TabIndex = 24;
			this.labelTitleEx1.Text = "km";
			// 
			// lblPeelSensorDistanceMM2
			// 
			this.lblPeelSensorDistanceMM2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblPeelSensorDistanceMM2.Location = new System.Drawing.Point(575, 104);
			this.lblPeelSensorDistanceMM2.Name = "lblPeelSensorDistanceMM2";
			this.lblPeelSensorDistanceMM2.Size = new System.Drawing.Size(41, 23);
			this.lblPeelSensorDistanceMM2.TabIndex = 23;
			this.lblPeelSensorDistanceMM2.Text = "mm";
			// 
			// labelTitleEx3
			// 
			this.labelTitleEx3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx3.Location = new System.Drawing.Point(575, 72);
			this.labelTitleEx3.Name = "labelTitleEx3";
			this.labelTitleEx3.Size = new System.Drawing.Size(41, 23);
			this.labelTitleEx3.TabIndex = 22;
			this.labelTitleEx3.Text = "mm";
			// 
			// labelTitleEx4
			// 
			this.labelTitleEx4.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx4.Location = new System.Drawing.Point(575, 40);
			this.labelTitleEx4.Name = "labelTitleEx4";
			this.labelTitleEx4.Size = new System.Drawing.Size(41, 23);
			this.labelTitleEx4.TabIndex = 21;
			this.labelTitleEx4.Text = "mm";
			// 
			// lblDotComment2
			// 
			this.lblDotComment2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblDotComment2.Location = new System.Drawing.Point(351, 176);
			this.lblDotComment2.Name = "lblDotComment2";
			this.lblDotComment2.Size = new System.Drawing.Size(245, 30);
			this.lblDotComment2.TabIndex = 20;
			this.lblDotComment2.Text = "(0=All OK,1 to 448=Fault dots)";
			// 
			// txtErr2
			// 
			this.txtErr2.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtErr2.Location = new System.Drawing.Point(500, 136);
			this.txtErr2.Name = "txtErr2";
			this.txtErr2.ReadOnly = true;
			this.txtErr2.Size = new System.Drawing.Size(88, 21);
			this.txtErr2.TabIndex = 18;
			// 
			// txtPeerSensor2
			// 
			this.txtPeerSensor2.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtPeerSensor2.Location = new System.Drawing.Point(500, 104);
			this.txtPeerSensor2.MaxLength = 4;
			this.txtPeerSensor2.Name = "txtPeerSensor2";
			this.txtPeerSensor2.ReadOnly = true;
			this.txtPeerSensor2.Size = new System.Drawing.Size(64, 21);
			this.txtPeerSensor2.TabIndex = 17;
			// 
			// txtLableSensor2
			// 
			this.txtLableSensor2.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtLableSensor2.Location = new System.Drawing.Point(500, 72);
			this.txtLableSensor2.MaxLength = 5;
			this.txtLableSensor2.Name = "txtLableSensor2";
			this.txtLableSensor2.ReadOnly = true;
			this.txtLableSensor2.Size = new System.Drawing.Size(64, 21);
			this.txtLableSensor2.TabIndex = 16;
			// 
			// txtLabelLen2
			// 
			this.txtLabelLen2.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtLabelLen2.Location = new System.Drawing.Point(500, 40);
			this.txtLabelLen2.MaxLength = 5;
			this.txtLabelLen2.Name = "txtLabelLen2";
			this.txtLabelLen2.ReadOnly = true;
			this.txtLabelLen2.Size = new System.Drawing.Size(64, 21);
			this.txtLabelLen2.TabIndex = 15;
			// 
			// lblErr2
			// 
			this.lblErr2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblErr2.Location = new System.Drawing.Point(351, 137);
			this.lblErr2.Name = "lblErr2";
			this.lblErr2.Size = new System.Drawing.Size(147, 30);
			this.lblErr2.TabIndex = 14;
			this.lblErr2.Text = "No. of burnt out head dots ";
			// 
			// lblPeelSensorDistance2
			// 
			this.lblPeelSensorDistance2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblPeelSensorDistance2.Location = new System.Drawing.Point(351, 104);
			this.lblPeelSensorDistance2.Name = "lblPeelSensorDistance2";
			this.lblPeelSensorDistance2.Size = new System.Drawing.Size(141, 30);
			this.lblPeelSensorDistance2.TabIndex = 13;
			this.lblPeelSensorDistance2.Text = "peel sensor distance";
			// 
			// labelTitleEx8
			// 
			this.labelTitleEx8.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx8.Location = new System.Drawing.Point(351, 72);
			this.labelTitleEx8.Name = "labelTitleEx8";
			this.labelTitleEx8.Size = new System.Drawing.Size(141, 30);
			this.labelTitleEx8.TabIndex = 12;
			this.labelTitleEx8.Text = "label sensor distance";
			// 
			// labelTitleEx9
			// 
			this.labelTitleEx9.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx9.Location = new System.Drawing.Point(351, 40);
			this.labelTitleEx9.Name = "labelTitleEx9";
			this.labelTitleEx9.Size = new System.Drawing.Size(140, 30);
			this.labelTitleEx9.TabIndex = 11;
			this.labelTitleEx9.Text = "label length+Gap";
			// 
			// txtLabelCheck2
			// 
			this.txtLabelCheck2.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtLabelCheck2.Location = new System.Drawing.Point(178, 136);
			this.txtLabelCheck2.Name = "txtLabelCheck2";
			this.txtLabelCheck2.ReadOnly = true;
			this.txtLabelCheck2.Size = new System.Drawing.Size(100, 21);
			this.txtLabelCheck2.TabIndex = 10;
			// 
			// txtPrintDensity2
			// 
			this.txtPrintDensity2.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtPrintDensity2.Location = new System.Drawing.Point(178, 104);
			this.txtPrintDensity2.MaxLength = 1;
			this.txtPrintDensity2.Name = "txtPrintDensity2";
			this.txtPrintDensity2.ReadOnly = true;
			this.txtPrintDensity2.Size = new System.Drawing.Size(100, 21);
			this.txtPrintDensity2.TabIndex = 9;
			// 
			// txtPrintDistance2
			// 
			this.txtPrintDistance2.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtPrintDistance2.Location = new System.Drawing.Point(178, 72);
			this.txtPrintDistance2.MaxLength = 4;
			this.txtPrintDistance2.Name = "txtPrintDistance2";
			this.txtPrintDistance2.ReadOnly = true;
			this.txtPrintDistance2.Size = new System.Drawing.Size(56, 21);
			this.txtPrintDistance2.TabIndex = 8;
			// 
			// txtHeadR2
			// 
			this.txtHeadR2.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtHeadR2.Location = new System.Drawing.Point(178, 40);
			this.txtHeadR2.MaxLength = 3;
			this.txtHeadR2.Name = "txtHeadR2";
			this.txtHeadR2.ReadOnly = true;
			this.txtHeadR2.Size = new System.Drawing.Size(100, 21);
			this.txtHeadR2.TabIndex = 7;
			// 
			// labelTitleEx10
			// 
			this.labelTitleEx10.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx10.Location = new System.Drawing.Point(11, 140);
			this.labelTitleEx10.Name = "labelTitleEx10";
			this.labelTitleEx10.Size = new System.Drawing.Size(156, 30);
			this.labelTitleEx10.TabIndex = 6;
			this.labelTitleEx10.Text = "label sensor check";
			// 
			// labelTitleEx11
			// 
			this.labelTitleEx11.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx11.Location = new System.Drawing.Point(11, 100);
			this.labelTitleEx11.Name = "labelTitleEx11";
			this.labelTitleEx11.Size = new System.Drawing.Size(164, 40);
			this.labelTitleEx11.TabIndex = 5;
			this.labelTitleEx11.Text = "Print density(1=Light,9=Dark)";
			// 
			// labelTitleEx12
			// 
			this.labelTitleEx12.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx12.Location = new System.Drawing.Point(11, 72);
			this.labelTitleEx12.Name = "labelTitleEx12";
			this.labelTitleEx12.Size = new System.Drawing.Size(156, 30);
			this.labelTitleEx12.TabIndex = 4;
			this.labelTitleEx12.Text = "Print distance";
			// 
			// labelTitleEx13
			// 
			this.labelTitleEx13.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx13.Location = new System.Drawing.Point(11, 40);
			this.labelTitleEx13.Name = "labelTitleEx13";
			this.labelTitleEx13.Size = new System.Drawing.Size(156, 30);
			this.labelTitleEx13.TabIndex = 3;
			this.labelTitleEx13.Text = "Head resistance";
			// 
			// tabPage3
			// 
			this.tabPage3.BackColor = System.Drawing.Color.WhiteSmoke;
			this.tabPage3.Controls.Add(this.groupBoxEx2);
			this.tabPage3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.tabPage3.Location = new System.Drawing.Point(4, 21);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Size = new System.Drawing.Size(192, 75);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "Bottom Printer";
			// 
			// groupBoxEx2
			// 
			this.groupBoxEx2.BackColor = System.Drawing.Color.WhiteSmoke;
			this.groupBoxEx2.Controls.Add(this.labelTitleEx14);
			this.groupBoxEx2.Controls.Add(this.lblPeelSensorDistanceMM3);
			this.groupBoxEx2.Controls.Add(this.labelTitleEx16);
			this.groupBoxEx2.Controls.Add(this.labelTitleEx17);
			this.groupBoxEx2.Controls.Add(this.lblDotComment3);
			this.groupBoxEx2.Controls.Add(this.txtErr3);
			this.groupBoxEx2.Controls.Add(this.txtPeerSensor3);
			this.groupBoxEx2.Controls.Add(this.txtLableSensor3);
			this.groupBoxEx2.Controls.Add(this.txtLabelLen3);
			this.groupBoxEx2.Controls.Add(this.lblErr3);
			this.groupBoxEx2.Controls.Add(this.lblPeelSensorDistance3);
			this.groupBoxEx2.Controls.Add(this.labelTitleEx21);
			this.groupBoxEx2.Controls.Add(this.labelTitleEx22);
			this.groupBoxEx2.Controls.Add(this.txtLabelCheck3);
			this.groupBoxEx2.Controls.Add(this.txtPrintDensity3);
			this.groupBoxEx2.Controls.Add(this.txtPrintDistance3);
			this.groupBoxEx2.Controls.Add(this.txtHeadR3);
			this.groupBoxEx2.Controls.Add(this.labelTitleEx23);
			this.groupBoxEx2.Controls.Add(this.labelTitleEx24);
			this.groupBoxEx2.Controls.Add(this.labelTitleEx25);
			this.groupBoxEx2.Controls.Add(this.labelTitleEx26);
			this.groupBoxEx2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.groupBoxEx2.Location = new System.Drawing.Point(6, 6);
			this.groupBoxEx2.Name = "groupBoxEx2";
			this.groupBoxEx2.Size = new System.Drawing.Size(648, 222);
			this.groupBoxEx2.TabIndex = 4;
			this.groupBoxEx2.TabStop = false;
			this.groupBoxEx2.Text = "Diagnostics Data";
			// 
			// labelTitleEx14
			// 
			this.labelTitleEx14.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx14.Location = new System.Drawing.Point(244, 72);
			this.labelTitleEx14.Name = "labelTitleEx14";
			this.labelTitleEx14.Size = new System.Drawing.Size(36, 23);
			this.labelTitleEx14.TabIndex = 24;
			this.labelTitleEx14.Text = "km";
			// 
			// lblPeelSensorDistanceMM3
			// 
			this.lblPeelSensorDistanceMM3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblPeelSensorDistanceMM3.Location = new System.Drawing.Point(575, 104);
			this.lblPeelSensorDistanceMM3.Name = "lblPeelSensorDistanceMM3";
			this.lblPeelSensorDistanceMM3.Size = new System.Drawing.Size(41, 23);
			this.lblPeelSensorDistanceMM3.TabIndex = 23;
			this.lblPeelSensorDistanceMM3.Text = "mm";
			// 
			// labelTitleEx16
			// 
			this.labelTitleEx16.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx16.Location = new System.Drawing.Point(575, 72);
			this.labelTitleEx16.Name = "labelTitleEx16";
			this.labelTitleEx16.Size = new System.Drawing.Size(41, 23);
			this.labelTitleEx16.TabIndex = 22;
			this.labelTitleEx16.Text = "mm";
			// 
			// labelTitleEx17
			// 
			this.labelTitleEx17.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx17.Location = new System.Drawing.Point(575, 40);
			this.labelTitleEx17.Name = "labelTitleEx17";
			this.labelTitleEx17.Size = new System.Drawing.Size(41, 23);
			this.labelTitleEx17.TabIndex = 21;
			this.labelTitleEx17.Text = "mm";
			// 
			// lblDotComment3
			// 
			this.lblDotComment3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblDotComment3.Location = new System.Drawing.Point(351, 176);
			this.lblDotComment3.Name = "lblDotComment3";
			this.lblDotComment3.Size = new System.Drawing.Size(245, 30);
			this.lblDotComment3.TabIndex = 20;
			this.lblDotComment3.Text = "(0=All OK,1 to 448=Fault dots)";
			// 
			// txtErr3
			// 
			this.txtErr3.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtErr3.Location = new System.Drawing.Point(500, 136);
			this.txtErr3.Name = "txtErr3";
			this.txtErr3.ReadOnly = true;
			this.txtErr3.Size = new System.Drawing.Size(88, 21);
			this.txtErr3.TabIndex = 18;
			// 
			// txtPeerSensor3
			// 
			this.txtPeerSensor3.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtPeerSensor3.Location = new System.Drawing.Point(500, 104);
			this.txtPeerSensor3.MaxLength = 4;
			this.txtPeerSensor3.Name = "txtPeerSensor3";
			this.txtPeerSensor3.ReadOnly = true;
			this.txtPeerSensor3.Size = new System.Drawing.Size(64, 21);
			this.txtPeerSensor3.TabIndex = 17;
			// 
			// txtLableSensor3
			// 
			this.txtLableSensor3.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtLableSensor3.Location = new System.Drawing.Point(500, 72);
			this.txtLableSensor3.MaxLength = 5;
			this.txtLableSensor3.Name = "txtLableSensor3";
			this.txtLableSensor3.ReadOnly = true;
			this.txtLableSensor3.Size = new System.Drawing.Size(64, 21);
			this.txtLableSensor3.TabIndex = 16;
			// 
			// txtLabelLen3
			// 
			this.txtLabelLen3.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtLabelLen3.Location = new System.Drawing.Point(500, 40);
			this.txtLabelLen3.MaxLength = 5;
			this.txtLabelLen3.Name = "txtLabelLen3";
			this.txtLabelLen3.ReadOnly = true;
			this.txtLabelLen3.Size = new System.Drawing.Size(64, 21);
			this.txtLabelLen3.TabIndex = 15;
			// 
			// lblErr3
			// 
			this.lblErr3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblErr3.Location = new System.Drawing.Point(351, 137);
			this.lblErr3.Name = "lblErr3";
			this.lblErr3.Size = new System.Drawing.Size(147, 30);
			this.lblErr3.TabIndex = 14;
			this.lblErr3.Text = "No. of burnt out head dots ";
			// 
			// lblPeelSensorDistance3
			// 
			this.lblPeelSensorDistance3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblPeelSensorDistance3.Location = new System.Drawing.Point(351, 104);
			this.lblPeelSensorDistance3.Name = "lblPeelSensorDistance3";
			this.lblPeelSensorDistance3.Size = new System.Drawing.Size(141, 30);
			this.lblPeelSensorDistance3.TabIndex = 13;
			this.lblPeelSensorDistance3.Text = "peel sensor distance";
			// 
			// labelTitleEx21
			// 
			this.labelTitleEx21.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx21.Location = new System.Drawing.Point(351, 72);
			this.labelTitleEx21.Name = "labelTitleEx21";
			this.labelTitleEx21.Size = new System.Drawing.Size(141, 30);
			this.labelTitleEx21.TabIndex = 12;
			this.labelTitleEx21.Text = "label sensor distance";
			// 
			// labelTitleEx22
			// 
			this.labelTitleEx22.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx22.Location = new System.Drawing.Point(351, 40);
			this.labelTitleEx22.Name = "labelTitleEx22";
			this.labelTitleEx22.Size = new System.Drawing.Size(140, 30);
			this.labelTitleEx22.TabIndex = 11;
			this.labelTitleEx22.Text = "label length+Gap";
			// 
			// txtLabelCheck3
			// 
			this.txtLabelCheck3.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtLabelCheck3.Location = new System.Drawing.Point(178, 136);
			this.txtLabelCheck3.Name = "txtLabelCheck3";
			this.txtLabelCheck3.ReadOnly = true;
			this.txtLabelCheck3.Size = new System.Drawing.Size(100, 21);
			this.txtLabelCheck3.TabIndex = 10;
			// 
			// txtPrintDensity3
			// 
			this.txtPrintDensity3.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtPrintDensity3.Location = new System.Drawing.Point(178, 104);
			this.txtPrintDensity3.MaxLength = 1;
			this.txtPrintDensity3.Name = "txtPrintDensity3";
			this.txtPrintDensity3.ReadOnly = true;
			this.txtPrintDensity3.Size = new System.Drawing.Size(100, 21);
			this.txtPrintDensity3.TabIndex = 9;
			// 
			// txtPrintDistance3
			// 
			this.txtPrintDistance3.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtPrintDistance3.Location = new System.Drawing.Point(178, 72);
			this.txtPrintDistance3.MaxLength = 4;
			this.txtPrintDistance3.Name = "txtPrintDistance3";
			this.txtPrintDistance3.ReadOnly = true;
			this.txtPrintDistance3.Size = new System.Drawing.Size(56, 21);
			this.txtPrintDistance3.TabIndex = 8;
			// 
			// txtHeadR3
			// 
			this.txtHeadR3.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtHeadR3.Location = new System.Drawing.Point(178, 40);
			this.txtHeadR3.MaxLength = 3;
			this.txtHeadR3.Name = "txtHeadR3";
			this.txtHeadR3.ReadOnly = true;
			this.txtHeadR3.Size = new System.Drawing.Size(100, 21);
			this.txtHeadR3.TabIndex = 7;
			// 
			// labelTitleEx23
			// 
			this.labelTitleEx23.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx23.Location = new System.Drawing.Point(11, 140);
			this.labelTitleEx23.Name = "labelTitleEx23";
			this.labelTitleEx23.Size = new System.Drawing.Size(156, 30);
			this.labelTitleEx23.TabIndex = 6;
			this.labelTitleEx23.Text = "label sensor check";
			// 
			// labelTitleEx24
			// 
			this.labelTitleEx24.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx24.Location = new System.Drawing.Point(11, 100);
			this.labelTitleEx24.Name = "labelTitleEx24";
			this.labelTitleEx24.Size = new System.Drawing.Size(164, 40);
			this.labelTitleEx24.TabIndex = 5;
			this.labelTitleEx24.Text = "Print density(1=Light,9=Dark)";
			// 
			// labelTitleEx25
			// 
			this.labelTitleEx25.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx25.Location = new System.Drawing.Point(11, 72);
			this.labelTitleEx25.Name = "labelTitleEx25";
			this.labelTitleEx25.Size = new System.Drawing.Size(156, 30);
			this.labelTitleEx25.TabIndex = 4;
			this.labelTitleEx25.Text = "Print distance";
			// 
			// labelTitleEx26
			// 
			this.labelTitleEx26.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx26.Location = new System.Drawing.Point(11, 40);
			this.labelTitleEx26.Name = "labelTitleEx26";
			this.labelTitleEx26.Size = new System.Drawing.Size(156, 30);
			this.labelTitleEx26.TabIndex = 3;
			this.labelTitleEx26.Text = "Head resistance";
			// 
			// tabPage4
			// 
			this.tabPage4.BackColor = System.Drawing.Color.WhiteSmoke;
			this.tabPage4.Controls.Add(this.groupBoxEx3);
			this.tabPage4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.tabPage4.Location = new System.Drawing.Point(4, 21);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Size = new System.Drawing.Size(192, 75);
			this.tabPage4.TabIndex = 3;
			this.tabPage4.Text = "4th Printer";
			// 
			// groupBoxEx3
			// 
			this.groupBoxEx3.BackColor = System.Drawing.Color.WhiteSmoke;
			this.groupBoxEx3.Controls.Add(this.labelTitleEx27);
			this.groupBoxEx3.Controls.Add(this.lblPeelSensorDistanceMM4);
			this.groupBoxEx3.Controls.Add(this.labelTitleEx29);
			this.groupBoxEx3.Controls.Add(this.labelTitleEx30);
			this.groupBoxEx3.Controls.Add(this.lblDotComment4);
			this.groupBoxEx3.Controls.Add(this.txtErr4);
			this.groupBoxEx3.Controls.Add(this.txtPeerSensor4);
			this.groupBoxEx3.Controls.Add(this.txtLableSensor4);
			this.groupBoxEx3.Controls.Add(this.txtLabelLen4);
			this.groupBoxEx3.Controls.Add(this.lblErr4);
			this.groupBoxEx3.Controls.Add(this.lblPeelSensorDistance4);
			this.groupBoxEx3.Controls.Add(this.labelTitleEx34);
			this.groupBoxEx3.Controls.Add(this.labelTitleEx35);
			this.groupBoxEx3.Controls.Add(this.txtLabelCheck4);
			this.groupBoxEx3.Controls.Add(this.txtPrintDensity4);
			this.groupBoxEx3.Controls.Add(this.txtPrintDistance4);
			this.groupBoxEx3.Controls.Add(this.txtHeadR4);
			this.groupBoxEx3.Controls.Add(this.labelTitleEx36);
			this.groupBoxEx3.Controls.Add(this.labelTitleEx37);
			this.groupBoxEx3.Controls.Add(this.labelTitleEx38);
			this.groupBoxEx3.Controls.Add(this.labelTitleEx39);
			this.groupBoxEx3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.groupBoxEx3.Location = new System.Drawing.Point(6, 6);
			this.groupBoxEx3.Name = "groupBoxEx3";
			this.groupBoxEx3.Size = new System.Drawing.Size(648, 222);
			this.groupBoxEx3.TabIndex = 5;
			this.groupBoxEx3.TabStop = false;
			this.groupBoxEx3.Text = "Diagnostics Data";
			// 
			// labelTitleEx27
			// 
			this.labelTitleEx27.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx27.Location = new System.Drawing.Point(244, 72);
			this.labelTitleEx27.Name = "labelTitleEx27";
			this.labelTitleEx27.Size = new System.Drawing.Size(36, 23);
			this.labelTitleEx27.TabIndex = 24;
			this.labelTitleEx27.Text = "km";
			// 
			// lblPeelSensorDistanceMM4
			// 
			this.lblPeelSensorDistanceMM4.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblPeelSensorDistanceMM4.Location = new System.Drawing.Point(575, 104);
			this.lblPeelSensorDistanceMM4.Name = "lblPeelSensorDistanceMM4";
			this.lblPeelSensorDistanceMM4.Size = new System.Drawing.Size(41, 23);
			this.lblPeelSensorDistanceMM4.TabIndex = 23;
			this.lblPeelSensorDistanceMM4.Text = "mm";
			// 
			// labelTitleEx29
			// 
			this.labelTitleEx29.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx29.Location = new System.Drawing.Point(575, 72);
			this.labelTitleEx29.Name = "labelTitleEx29";
			this.labelTitleEx29.Size = new System.Drawing.Size(41, 23);
			this.labelTitleEx29.TabIndex = 22;
			this.labelTitleEx29.Text = "mm";
			// 
			// labelTitleEx30
			// 
			this.labelTitleEx30.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx30.Location = new System.Drawing.Point(575, 40);
			this.labelTitleEx30.Name = "labelTitleEx30";
			this.labelTitleEx30.Size = new System.Drawing.Size(41, 23);
			this.labelTitleEx30.TabIndex = 21;
			this.labelTitleEx30.Text = "mm";
			// 
			// lblDotComment4
			// 
			this.lblDotComment4.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblDotComment4.Location = new System.Drawing.Point(351, 176);
			this.lblDotComment4.Name = "lblDotComment4";
			this.lblDotComment4.Size = new System.Drawing.Size(245, 30);
			this.lblDotComment4.TabIndex = 20;
			this.lblDotComment4.Text = "(0=All OK,1 to 448=Fault dots)";
			// 
			// txtErr4
			// 
			this.txtErr4.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtErr4.Location = new System.Drawing.Point(500, 136);
			this.txtErr4.Name = "txtErr4";
			this.txtErr4.ReadOnly = true;
			this.txtErr4.Size = new System.Drawing.Size(88, 21);
			this.txtErr4.TabIndex = 18;
			// 
			// txtPeerSensor4
			// 
			this.txtPeerSensor4.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtPeerSensor4.Location = new System.Drawing.Point(500, 104);
			this.txtPeerSensor4.MaxLength = 4;
			this.txtPeerSensor4.Name = "txtPeerSensor4";
			this.txtPeerSensor4.ReadOnly = true;
			this.txtPeerSensor4.Size = new System.Drawing.Size(64, 21);
			this.txtPeerSensor4.TabIndex = 17;
			// 
			// txtLableSensor4
			// 
			this.txtLableSensor4.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtLableSensor4.Location = new System.Drawing.Point(500, 72);
			this.txtLableSensor4.MaxLength = 5;
			this.txtLableSensor4.Name = "txtLableSensor4";
			this.txtLableSensor4.ReadOnly = true;
			this.txtLableSensor4.Size = new System.Drawing.Size(64, 21);
			this.txtLableSensor4.TabIndex = 16;
			// 
			// txtLabelLen4
			// 
			this.txtLabelLen4.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtLabelLen4.Location = new System.Drawing.Point(500, 40);
			this.txtLabelLen4.MaxLength = 5;
			this.txtLabelLen4.Name = "txtLabelLen4";
			this.txtLabelLen4.ReadOnly = true;
			this.txtLabelLen4.Size = new System.Drawing.Size(64, 21);
			this.txtLabelLen4.TabIndex = 15;
			// 
			// lblErr4
			// 
			this.lblErr4.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblErr4.Location = new System.Drawing.Point(351, 137);
			this.lblErr4.Name = "lblErr4";
			this.lblErr4.Size = new System.Drawing.Size(147, 30);
			this.lblErr4.TabIndex = 14;
			this.lblErr4.Text = "No. of burnt out head dots ";
			// 
			// lblPeelSensorDistance4
			// 
			this.lblPeelSensorDistance4.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblPeelSensorDistance4.Location = new System.Drawing.Point(351, 104);
			this.lblPeelSensorDistance4.Name = "lblPeelSensorDistance4";
			this.lblPeelSensorDistance4.Size = new System.Drawing.Size(141, 30);
			this.lblPeelSensorDistance4.TabIndex = 13;
			this.lblPeelSensorDistance4.Text = "peel sensor distance";
			// 
			// labelTitleEx34
			// 
			this.labelTitleEx34.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx34.Location = new System.Drawing.Point(351, 72);
			this.labelTitleEx34.Name = "labelTitleEx34";
			this.labelTitleEx34.Size = new System.Drawing.Size(141, 30);
			this.labelTitleEx34.TabIndex = 12;
			this.labelTitleEx34.Text = "label sensor distance";
			// 
			// labelTitleEx35
			// 
			this.labelTitleEx35.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx35.Location = new System.Drawing.Point(351, 40);
			this.labelTitleEx35.Name = "labelTitleEx35";
			this.labelTitleEx35.Size = new System.Drawing.Size(140, 30);
			this.labelTitleEx35.TabIndex = 11;
			this.labelTitleEx35.Text = "label length+Gap";
			// 
			// txtLabelCheck4
			// 
			this.txtLabelCheck4.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtLabelCheck4.Location = new System.Drawing.Point(178, 136);
			this.txtLabelCheck4.Name = "txtLabelCheck4";
			this.txtLabelCheck4.ReadOnly = true;
			this.txtLabelCheck4.Size = new System.Drawing.Size(100, 21);
			this.txtLabelCheck4.TabIndex = 10;
			// 
			// txtPrintDensity4
			// 
			this.txtPrintDensity4.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtPrintDensity4.Location = new System.Drawing.Point(178, 104);
			this.txtPrintDensity4.MaxLength = 1;
			this.txtPrintDensity4.Name = "txtPrintDensity4";
			this.txtPrintDensity4.ReadOnly = true;
			this.txtPrintDensity4.Size = new System.Drawing.Size(100, 21);
			this.txtPrintDensity4.TabIndex = 9;
			// 
			// txtPrintDistance4
			// 
			this.txtPrintDistance4.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtPrintDistance4.Location = new System.Drawing.Point(178, 72);
			this.txtPrintDistance4.MaxLength = 4;
			this.txtPrintDistance4.Name = "txtPrintDistance4";
			this.txtPrintDistance4.ReadOnly = true;
			this.txtPrintDistance4.Size = new System.Drawing.Size(56, 21);
			this.txtPrintDistance4.TabIndex = 8;
			// 
			// txtHeadR4
			// 
			this.txtHeadR4.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtHeadR4.Location = new System.Drawing.Point(178, 40);
			this.txtHeadR4.MaxLength = 3;
			this.txtHeadR4.Name = "txtHeadR4";
			this.txtHeadR4.ReadOnly = true;
			this.txtHeadR4.Size = new System.Drawing.Size(100, 21);
			this.txtHeadR4.TabIndex = 7;
			// 
			// labelTitleEx36
			// 
			this.labelTitleEx36.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx36.Location = new System.Drawing.Point(11, 140);
			this.labelTitleEx36.Name = "labelTitleEx36";
			this.labelTitleEx36.Size = new System.Drawing.Size(156, 30);
			this.labelTitleEx36.TabIndex = 6;
			this.labelTitleEx36.Text = "label sensor check";
			// 
			// labelTitleEx37
			// 
			this.labelTitleEx37.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx37.Location = new System.Drawing.Point(11, 100);
			this.labelTitleEx37.Name = "labelTitleEx37";
			this.labelTitleEx37.Size = new System.Drawing.Size(164, 40);
			this.labelTitleEx37.TabIndex = 5;
			this.labelTitleEx37.Text = "Print density(1=Light,9=Dark)";
			// 
			// labelTitleEx38
			// 
			this.labelTitleEx38.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx38.Location = new System.Drawing.Point(11, 72);
			this.labelTitleEx38.Name = "labelTitleEx38";
			this.labelTitleEx38.Size = new System.Drawing.Size(156, 30);
			this.labelTitleEx38.TabIndex = 4;
			this.labelTitleEx38.Text = "Print distance";
			// 
			// labelTitleEx39
			// 
			this.labelTitleEx39.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx39.Location = new System.Drawing.Point(11, 40);
			this.labelTitleEx39.Name = "labelTitleEx39";
			this.labelTitleEx39.Size = new System.Drawing.Size(156, 30);
			this.labelTitleEx39.TabIndex = 3;
			this.labelTitleEx39.Text = "Head resistance";
			// 
			// tabPage5
			// 
			this.tabPage5.BackColor = System.Drawing.Color.WhiteSmoke;
			this.tabPage5.Controls.Add(this.groupBoxEx4);
			this.tabPage5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.tabPage5.Location = new System.Drawing.Point(4, 21);
			this.tabPage5.Name = "tabPage5";
			this.tabPage5.Size = new System.Drawing.Size(192, 75);
			this.tabPage5.TabIndex = 4;
			this.tabPage5.Text = "External Printer";
			// 
			// groupBoxEx4
			// 
			this.groupBoxEx4.BackColor = System.Drawing.Color.WhiteSmoke;
			this.groupBoxEx4.Controls.Add(this.labelTitleEx40);
			this.groupBoxEx4.Controls.Add(this.lblPeelSensorDistanceMM5);
			this.groupBoxEx4.Controls.Add(this.labelTitleEx42);
			this.groupBoxEx4.Controls.Add(this.labelTitleEx43);
			this.groupBoxEx4.Controls.Add(this.lblDotComment5);
			this.groupBoxEx4.Controls.Add(this.txtErr5);
			this.groupBoxEx4.Controls.Add(this.txtPeerSensor5);
			this.groupBoxEx4.Controls.Add(this.txtLableSensor5);
			this.groupBoxEx4.Controls.Add(this.txtLabelLen5);
			this.groupBoxEx4.Controls.Add(this.lblErr5);
			this.groupBoxEx4.Controls.Add(this.lblPeelSensorDistance5);
			this.groupBoxEx4.Controls.Add(this.labelTitleEx47);
			this.groupBoxEx4.Controls.Add(this.labelTitleEx48);
			this.groupBoxEx4.Controls.Add(this.txtLabelCheck5);
			this.groupBoxEx4.Controls.Add(this.txtPrintDensity5);
			this.groupBoxEx4.Controls.Add(this.txtPrintDistance5);
			this.groupBoxEx4.Controls.Add(this.txtHeadR5);
			this.groupBoxEx4.Controls.Add(this.labelTitleEx49);
			this.groupBoxEx4.Controls.Add(this.labelTitleEx50);
			this.groupBoxEx4.Controls.Add(this.labelTitleEx51);
			this.groupBoxEx4.Controls.Add(this.labelTitleEx52);
			this.groupBoxEx4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.groupBoxEx4.Location = new System.Drawing.Point(6, 6);
			this.groupBoxEx4.Name = "groupBoxEx4";
			this.groupBoxEx4.Size = new System.Drawing.Size(648, 222);
			this.groupBoxEx4.TabIndex = 6;
			this.groupBoxEx4.TabStop = false;
			this.groupBoxEx4.Text = "Diagnostics Data";
			// 
			// labelTitleEx40
			// 
			this.labelTitleEx40.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx40.Location = new System.Drawing.Point(244, 72);
			this.labelTitleEx40.Name = "labelTitleEx40";
			this.labelTitleEx40.Size = new System.Drawing.Size(36, 23);
			this.labelTitleEx40.TabIndex = 24;
			this.labelTitleEx40.Text = "km";
			// 
			// lblPeelSensorDistanceMM5
			// 
			this.lblPeelSensorDistanceMM5.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblPeelSensorDistanceMM5.Location = new System.Drawing.Point(575, 104);
			this.lblPeelSensorDistanceMM5.Name = "lblPeelSensorDistanceMM5";
			this.lblPeelSensorDistanceMM5.Size = new System.Drawing.Size(41, 23);
			this.lblPeelSensorDistanceMM5.TabIndex = 23;
			this.lblPeelSensorDistanceMM5.Text = "mm";
			// 
			// labelTitleEx42
			// 
			this.labelTitleEx42.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx42.Location = new System.Drawing.Point(575, 72);
			this.labelTitleEx42.Name = "labelTitleEx42";
			this.labelTitleEx42.Size = new System.Drawing.Size(41, 23);
			this.labelTitleEx42.TabIndex = 22;
			this.labelTitleEx42.Text = "mm";
			// 
			// labelTitleEx43
			// 
			this.labelTitleEx43.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx43.Location = new System.Drawing.Point(575, 40);
			this.labelTitleEx43.Name = "labelTitleEx43";
			this.labelTitleEx43.Size = new System.Drawing.Size(41, 23);
			this.labelTitleEx43.TabIndex = 21;
			this.labelTitleEx43.Text = "mm";
			// 
			// lblDotComment5
			// 
			this.lblDotComment5.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblDotComment5.Location = new System.Drawing.Point(351, 176);
			this.lblDotComment5.Name = "lblDotComment5";
			this.lblDotComment5.Size = new System.Drawing.Size(245, 30);
			this.lblDotComment5.TabIndex = 20;
			this.lblDotComment5.Text = "(0=All OK,1 to 448=Fault dots)";
			// 
			// txtErr5
			// 
			this.txtErr5.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtErr5.Location = new System.Drawing.Point(500, 136);
			this.txtErr5.Name = "txtErr5";
			this.txtErr5.ReadOnly = true;
			this.txtErr5.Size = new System.Drawing.Size(88, 21);
			this.txtErr5.TabIndex = 18;
			// 
			// txtPeerSensor5
			// 
			this.txtPeerSensor5.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtPeerSensor5.Location = new System.Drawing.Point(500, 104);
			this.txtPeerSensor5.MaxLength = 4;
			this.txtPeerSensor5.Name = "txtPeerSensor5";
			this.txtPeerSensor5.ReadOnly = true;
			this.txtPeerSensor5.Size = new System.Drawing.Size(64, 21);
			this.txtPeerSensor5.TabIndex = 17;
			// 
			// txtLableSensor5
			// 
			this.txtLableSensor5.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtLableSensor5.Location = new System.Drawing.Point(500, 72);
			this.txtLableSensor5.MaxLength = 5;
			this.txtLableSensor5.Name = "txtLableSensor5";
			this.txtLableSensor5.ReadOnly = true;
			this.txtLableSensor5.Size = new System.Drawing.Size(64, 21);
			this.txtLableSensor5.TabIndex = 16;
			// 
			// txtLabelLen5
			// 
			this.txtLabelLen5.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtLabelLen5.Location = new System.Drawing.Point(500, 40);
			this.txtLabelLen5.MaxLength = 5;
			this.txtLabelLen5.Name = "txtLabelLen5";
			this.txtLabelLen5.ReadOnly = true;
			this.txtLabelLen5.Size = new System.Drawing.Size(64, 21);
			this.txtLabelLen5.TabIndex = 15;
			// 
			// lblErr5
			// 
			this.lblErr5.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblErr5.Location = new System.Drawing.Point(351, 137);
			this.lblErr5.Name = "lblErr5";
			this.lblErr5.Size = new System.Drawing.Size(147, 30);
			this.lblErr5.TabIndex = 14;
			this.lblErr5.Text = "No. of burnt out head dots ";
			// 
			// lblPeelSensorDistance5
			// 
			this.lblPeelSensorDistance5.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblPeelSensorDistance5.Location = new System.Drawing.Point(351, 104);
			this.lblPeelSensorDistance5.Name = "lblPeelSensorDistance5";
			this.lblPeelSensorDistance5.Size = new System.Drawing.Size(141, 30);
			this.lblPeelSensorDistance5.TabIndex = 13;
			this.lblPeelSensorDistance5.Text = "peel sensor distance";
			// 
			// labelTitleEx47
			// 
			this.labelTitleEx47.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx47.Location = new System.Drawing.Point(351, 72);
			this.labelTitleEx47.Name = "labelTitleEx47";
			this.labelTitleEx47.Size = new System.Drawing.Size(141, 30);
			this.labelTitleEx47.TabIndex = 12;
			this.labelTitleEx47.Text = "label sensor distance";
			// 
			// labelTitleEx48
			// 
			this.labelTitleEx48.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx48.Location = new System.Drawing.Point(351, 40);
			this.labelTitleEx48.Name = "labelTitleEx48";
			this.labelTitleEx48.Size = new System.Drawing.Size(140, 30);
			this.labelTitleEx48.TabIndex = 11;
			this.labelTitleEx48.Text = "label length+Gap";
			// 
			// txtLabelCheck5
			// 
			this.txtLabelCheck5.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtLabelCheck5.Location = new System.Drawing.Point(178, 136);
			this.txtLabelCheck5.Name = "txtLabelCheck5";
			this.txtLabelCheck5.ReadOnly = true;
			this.txtLabelCheck5.Size = new System.Drawing.Size(100, 21);
			this.txtLabelCheck5.TabIndex = 10;
			// 
			// txtPrintDensity5
			// 
			this.txtPrintDensity5.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtPrintDensity5.Location = new System.Drawing.Point(178, 104);
			this.txtPrintDensity5.MaxLength = 1;
			this.txtPrintDensity5.Name = "txtPrintDensity5";
			this.txtPrintDensity5.ReadOnly = true;
			this.txtPrintDensity5.Size = new System.Drawing.Size(100, 21);
			this.txtPrintDensity5.TabIndex = 9;
			// 
			// txtPrintDistance5
			// 
			this.txtPrintDistance5.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtPrintDistance5.Location = new System.Drawing.Point(178, 72);
			this.txtPrintDistance5.MaxLength = 4;
			this.txtPrintDistance5.Name = "txtPrintDistance5";
			this.txtPrintDistance5.ReadOnly = true;
			this.txtPrintDistance5.Size = new System.Drawing.Size(56, 21);
			this.txtPrintDistance5.TabIndex = 8;
			// 
			// txtHeadR5
			// 
			this.txtHeadR5.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.txtHeadR5.Location = new System.Drawing.Point(178, 40);
			this.txtHeadR5.MaxLength = 3;
			this.txtHeadR5.Name = "txtHeadR5";
			this.txtHeadR5.ReadOnly = true;
			this.txtHeadR5.Size = new System.Drawing.Size(100, 21);
			this.txtHeadR5.TabIndex = 7;
			// 
			// labelTitleEx49
			// 
			this.labelTitleEx49.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx49.Location = new System.Drawing.Point(11, 140);
			this.labelTitleEx49.Name = "labelTitleEx49";
			this.labelTitleEx49.Size = new System.Drawing.Size(156, 30);
			this.labelTitleEx49.TabIndex = 6;
			this.labelTitleEx49.Text = "label sensor check";
			// 
			// labelTitleEx50
			// 
			this.labelTitleEx50.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx50.Location = new System.Drawing.Point(11, 100);
			this.labelTitleEx50.Name = "labelTitleEx50";
			this.labelTitleEx50.Size = new System.Drawing.Size(164, 40);
			this.labelTitleEx50.TabIndex = 5;
			this.labelTitleEx50.Text = "Print density(1=Light,9=Dark)";
			// 
			// labelTitleEx51
			// 
			this.labelTitleEx51.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx51.Location = new System.Drawing.Point(11, 72);
			this.labelTitleEx51.Name = "labelTitleEx51";
			this.labelTitleEx51.Size = new System.Drawing.Size(156, 30);
			this.labelTitleEx51.TabIndex = 4;
			this.labelTitleEx51.Text = "Print distance";
			// 
			// labelTitleEx52
			// 
			this.labelTitleEx52.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelTitleEx52.Location = new System.Drawing.Point(11, 40);
			this.labelTitleEx52.Name = "labelTitleEx52";
			this.labelTitleEx52.Size = new System.Drawing.Size(156, 30);
			this.labelTitleEx52.TabIndex = 3;
			this.labelTitleEx52.Text = "Head resistance";
			// 
			// RemoteDiagnostics
			// 
			this.ClientSize = new System.Drawing.Size(685, 413);
			this.Controls.Add(this.tabPrinterInfo);
			this.Controls.Add(this.btClose);
			this.Controls.Add(this.btRefresh);
			this.Controls.Add(this.btDump);
			this.Controls.Add(this.btSend);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.txtScales);
			this.Controls.Add(this.label1);
			this.Font = new System.Drawing.Font("Tahoma", 9F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RemoteDiagnostics";
			this.ShowInTaskbar = false;
			this.Text = "RemoteDiagnostics";
			this.Load += new System.EventHandler(this.RemoteDiagnostics_Load);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
			this.tabPrinterInfo.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.groupBoxEx1.ResumeLayout(false);
			this.groupBoxEx1.PerformLayout();
			this.tabPage3.ResumeLayout(false);
			this.groupBoxEx2.ResumeLayout(false);
			this.groupBoxEx2.PerformLayout();
			this.tabPage4.ResumeLayout(false);
			this.groupBoxEx3.ResumeLayout(false);
			this.groupBoxEx3.PerformLayout();
			this.tabPage5.ResumeLayout(false);
			this.groupBoxEx4.ResumeLayout(false);
			this.groupBoxEx4.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Property Access Methods

		/// <summary>
		/// Shows the diagnostic data strings
		/// </summary>
		/// <param name="aStrings">diagnostic data strings</param>
		public void getMessage(string[] aStrings)
		{
			// Indexes must match the slots RefreshThermalConfig fills. A slot left null there
			// shows as an empty box here.
			this.txtScales.Text			= aStrings[(int)SlpScaleInfoItem.SCALE];     //Scales
			// The model text was chosen in RefreshThermalConfig from the model and, for some
			// models, from scale flags or the machine type.
			this.txtModel.Text			= aStrings[(int)SlpScaleInfoItem.MODEL];     //Model
			// Leading white space was already removed from the program version when the slot was
			// filled.
			this.txtProID.Text			= aStrings[(int)SlpScaleInfoItem.PROGID];    //Program Version
			// Memory values arrive with a "KB" suffix, for example "2048KB".
			this.txtMsize.Text			= aStrings[(int)SlpScaleInfoItem.TOTALMEM];  //Memory Size
			this.txtFreeM.Text			= aStrings[(int)SlpScaleInfoItem.FREEMEM];   //Free Memory					
			// Shows the HEADR slot, which comes from m_ThermConfig, not the HEADRESISTANCE slot,
			// which comes from scaleInfo itself.
			this.txtHeadR.Text			= aStrings[(int)SlpScaleInfoItem.HEADR];    //Head Resistance
			// The print distance text is already rounded to one decimal, for example "12.3", and
			// the unit label beside the box reads km.
			this.txtPrintDistance.Text  = aStrings[(int)SlpScaleInfoItem.HEADDIST];  //Print Distance
			// Print density is the raw stored value. The label beside it describes 1 as light and
			// 9 as dark.
			this.txtPrintDensity.Text	= aStrings[(int)SlpScaleInfoItem.DENSITY];   //Print Density
			// Head 1 shows the sensor AD value in the label check box. Heads 2 to 5 read the
			// GAPLEN slot instead, which RefreshThermalConfig fills with that head's sensor AD
			// value.
			this.txtLabelCheck.Text     = aStrings[(int)SlpScaleInfoItem.SENSORAD];//Label Check
			// For the models in RefreshThermalConfig's first list this is label length plus gap.
			// For other models it is the label length alone. Both are in mm with one decimal.
			this.txtLabelLen.Text	    = aStrings[(int)SlpScaleInfoItem.LABELLEN]; //Label Length
			// Sensor distances arrive in mm with one decimal, for example a stored 123 shows as
			// "12.3".
			this.txtLableSensor.Text	= aStrings[(int)SlpScaleInfoItem.LABELSENSOR];//Label Sensor Distance
			this.txtPeerSensor.Text     = aStrings[(int)SlpScaleInfoItem.PEELSENSOR];//Peel Sensor Distance
			// Raw count of faulty head dots. 0 means none, and Load sets the upper bound shown
			// beside it according to the model.
			this.txtErr.Text			= aStrings[(int)SlpScaleInfoItem.ERR];       //No. of burnt out head dots


			// Only TS_11 and TS_16 get heads 2 to 5. For other models the boxes on those pages
			// keep whatever they held before.
			if ((scaleSts.m_nModel == SlpScaleModel.MODEL_TS_11) || (scaleSts.m_nModel == SlpScaleModel.MODEL_TS_16))
			{
				// ch moves each head-1 index to the same item in a later head block, for example
				// HEADR + 8 for head 2. The largest index used is ERR + 32, which must stay below
				// the 52 slots RefreshThermalConfig allocates; otherwise the indexing throws and
				// RefreshThermalConfig's catch logs it.
				int ch = 0;
				//head 2
				ch = 8; //head info parameter group offset
				this.txtHeadR2.Text			= aStrings[(int)SlpScaleInfoItem.HEADR + ch];    //Head Resistance
				this.txtPrintDistance2.Text = aStrings[(int)SlpScaleInfoItem.HEADDIST + ch];  //Print Distance
				this.txtPrintDensity2.Text	= aStrings[(int)SlpScaleInfoItem.DENSITY + ch];   //Print Density
				// This slot holds head 2's sensor AD value, so head 2's label check box shows a
				// number, as head 1's does.
				this.txtLabelCheck2.Text    = aStrings[(int)SlpScaleInfoItem.GAPLEN + ch];//Label Check
				this.txtLabelLen2.Text	    = aStrings[(int)SlpScaleInfoItem.LABELLEN + ch]; //Label Length
				this.txtLableSensor2.Text	= aStrings[(int)SlpScaleInfoItem.LABELSENSOR + ch];//Label Sensor Distance
				this.txtPeerSensor2.Text	= aStrings[(int)SlpScaleInfoItem.PEELSENSOR + ch];//Peel Sensor Distance
				this.txtErr2.Text			= aStrings[(int)SlpScaleInfoItem.ERR + ch];       //No. of burnt out head dots

				//head 3
				ch = 16; //head info parameter group offset
				this.txtHeadR3.Text			= aStrings[(int)SlpScaleInfoItem.HEADR + ch];    //Head Resistance
				this.txtPrintDistance3.Text = aStrings[(int)SlpScaleInfoItem.HEADDIST + ch];  //Print Distance
				this.txtPrintDensity3.Text	= aStrings[(int)SlpScaleInfoItem.DENSITY + ch];   //Print Density
				// Head 3's sensor AD value, placed in its GAPLEN slot by RefreshThermalConfig.
				this.txtLabelCheck3.Text    = aStrings[(int)SlpScaleInfoItem.GAPLEN + ch];//Label Check
				this.txtLabelLen3.Text	    = aStrings[(int)SlpScaleInfoItem.LABELLEN + ch]; //Label Length
				this.txtLableSensor3.Text	= aStrings[(int)SlpScaleInfoItem.LABELSENSOR + ch];//Label Sensor Distance
				this.txtPeerSensor3.Text    = aStrings[(int)SlpScaleInfoItem.PEELSENSOR + ch];//Peel Sensor Distance
				this.txtErr3.Text			= aStrings[(int)SlpScaleInfoItem.ERR + ch];       //No. of burnt out head dots

				//head 4
				ch = 24; //head info parameter group offset
				this.txtHeadR4.Text			= aStrings[(int)SlpScaleInfoItem.HEADR + ch];    //Head Resistance
				this.txtPrintDistance4.Text = aStrings[(int)SlpScaleInfoItem.HEADDIST + ch];  //Print Distance
				this.txtPrintDensity4.Text	= aStrings[(int)SlpScaleInfoItem.DENSITY + ch];   //Print Density
				// Head 4's sensor AD value, read from the GAPLEN slot at offset 24.
				this.txtLabelCheck4.Text    = aStrings[(int)SlpScaleInfoItem.GAPLEN + ch];//Label Check
				this.txtLabelLen4.Text	    = aStrings[(int)SlpScaleInfoItem.LABELLEN + ch]; //Label Length
				this.txtLableSensor4.Text	= aStrings[(int)SlpScaleInfoItem.LABELSENSOR + ch];//Label Sensor Distance
				this.txtPeerSensor4.Text    = aStrings[(int)SlpScaleInfoItem.PEELSENSOR + ch];//Peel Sensor Distance
				this.txtErr4.Text			= aStrings[(int)SlpScaleInfoItem.ERR + ch];       //No. of burnt out head dots

				//head 5
				ch = 32; //head info parameter group offset
				this.txtHeadR5.Text			= aStrings[(int)SlpScaleInfoItem.HEADR + ch];    //Head Resistance
				this.txtPrintDistance5.Text = aStrings[(int)SlpScaleInfoItem.HEADDIST + ch];  //Print Distance
				this.txtPrintDensity5.Text	= aStrings[(int)SlpScaleInfoItem.DENSITY + ch];   //Print Density
				// Head 5's sensor AD value, read from the GAPLEN slot at offset 32.
				this.txtLabelCheck5.Text    = aStrings[(int)SlpScaleInfoItem.GAPLEN + ch];//Label Check
				this.txtLabelLen5.Text      = aStrings[(int)SlpScaleInfoItem.LABELLEN + ch]; //Label Length
				this.txtLableSensor5.Text	= aStrings[(int)SlpScaleInfoItem.LABELSENSOR + ch];//Label Sensor Distance
				this.txtPeerSensor5.Text    = aStrings[(int)SlpScaleInfoItem.PEELSENSOR + ch];//Peel Sensor Distance
				this.txtErr5.Text			= aStrings[(int)SlpScaleInfoItem.ERR + ch];       //No. of burnt out head dots

			}
		}

		/// <summary>
		/// Enables or disables editing and sending of the thermal data
		/// </summary>
		private void isSendEnabled()
		{
			// nFlg 0 means editing is not allowed. Load sets it from operation support and then
			// forces it to 0 for the models it lists.
			if(nFlg == 0)
			{
				// With ReadOnly set, the box rejects typing and its Validating handler returns at
				// once, so no range check can hold focus.
				txtHeadR.ReadOnly = true;
				// backcolor marks the box as not editable and matches its designer look.
				txtHeadR.BackColor = backcolor;

				txtPrintDistance.ReadOnly = true;
				txtPrintDistance.BackColor = backcolor;
				
				txtPrintDensity.ReadOnly = true;
				txtPrintDensity.BackColor = backcolor;
				
				// Label length, label sensor and peel sensor are the length boxes the user could
				// otherwise change.
				txtLabelLen.ReadOnly = true;
				txtLabelLen.BackColor = backcolor;

				txtLableSensor.ReadOnly = true;
				txtLableSensor.BackColor = backcolor;
				
				txtPeerSensor.ReadOnly = true;
				txtPeerSensor.BackColor = backcolor;

				// Send stays disabled whenever the fields are read-only, so SetSendData is only
				// reached with edited values.
				btSend.Enabled = false;
			}
			else
			{
				// The peel sensor field is not part of this branch. It keeps the read-only state
				// and colour it had before.
				txtHeadR.ReadOnly = false;
				// White marks an editable box. The steps after the if put head resistance back to
				// read-only anyway.
				txtHeadR.BackColor = System.Drawing.Color.White;

				txtPrintDistance.ReadOnly = false;
				txtPrintDistance.BackColor = System.Drawing.Color.White;
				
				txtPrintDensity.ReadOnly = false;
				txtPrintDensity.BackColor = System.Drawing.Color.White;
				
				// Label length is one of the values SetSendData parses when Send is pressed.
				txtLabelLen.ReadOnly = false;
				txtLabelLen.BackColor = System.Drawing.Color.White;

				txtLableSensor.ReadOnly = false;
				txtLableSensor.BackColor = System.Drawing.Color.White;
				
				// This is the only place that enables Send, so Send depends on nFlg being 1 after
				// Load.
				btSend.Enabled = true;
			}
			// Runs after either branch, so head resistance and print distance always end up
			// read-only, whatever nFlg is.
			txtHeadR.ReadOnly = true;
			// backcolor is the designer colour captured in Load before this method first runs.
			txtHeadR.BackColor = backcolor;
			// Print distance is forced to read-only like head resistance, so SetSendData sends the
			// shown value converted back to dots. For models on the older formula the box holds a
			// value rounded to 0.1: a read of 5,100,000 dots shows 1.5 and goes back as 5,000,000.
			txtPrintDistance.ReadOnly = true;
			txtPrintDistance.BackColor = backcolor;
		}

		/// <summary>
		/// Dump Click
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">EventArgs</param>
		private void btDump_Click(object sender, System.EventArgs e)
		{
			// The using block disposes the dialog even if writing the file throws.
			using (SaveFileDialog sFileDialog = new SaveFileDialog())
			{
				sFileDialog.Filter = "Text Files(*.txt)|*.txt|All Files(*.*)|*.*";
				// The dialog asks before replacing an existing file. Dump2File then overwrites it
				// without asking again.
				sFileDialog.OverwritePrompt = true;
				// The suggested name is built from the scale name, for example "Scale1_Diag.txt".
				sFileDialog.FileName = scaleSts.m_sName+"_Diag.txt";
				
				// Cancelling the dialog writes nothing.
				if(sFileDialog.ShowDialog() == DialogResult.OK)
				{
					// The file is written before the view prompt, so the prompt only appears after
					// a successful write. An exception here escapes the click handler.
					Dump2File(sFileDialog.FileName);
					// The question text is localized. Answering Yes opens the saved file.
					if(MessageBox.Show(ResourceManage.GetString("Configuration data saved to file. Do you wish to view the file Contents?"),
						SlpApp.theApp.sSoftName,MessageBoxButtons.YesNo,MessageBoxIcon.Exclamation)== DialogResult.Yes)
					{
						// Opens the file in the program associated with its extension.
						ViewFile(sFileDialog.FileName);
					}
				}
			}
		}

		/// <summary>
		/// Writes the diagnostic data of the scale to a text file.
		/// </summary>
		/// <param name="dir">dir</param>
		private void Dump2File(string dir)
		{
			// The array size must equal the number of lines below. An unfilled slot would be
			// written as an empty line.
			string[] dumpText = new string[21];

			// The gap is stored in tenths of a mm, for example 50 becomes 5 mm. It is read from
			// scaleSts.m_ScaleInfo, not from the scaleInfo field shown in the boxes.
			double rs = (double)scaleSts.m_ScaleInfo.m_ThermConfig.m_nGapLen / 10;

			// The first six entries are a heading, the date and the scale line, with blank entries
			// between them.
			dumpText[0] = "       Scale Diagnostic Data";
			dumpText[1] = "       ------------------------";
			dumpText[2] = "";
			// Uses the current culture's date format, so the text differs between machines.
			dumpText[3] = "  Printed: " + DateTime.Now.ToString();
			dumpText[4] = "";
			// txtScales already holds "ID=<id>:<name>", as built by RefreshThermalConfig.
			dumpText[5] = "  Scale:   "+ string.Format("{0}", this.txtScales.Text);
			dumpText[6] = "";                           
			dumpText[7] = "Model:           " + string.Format("{0}",this.txtModel.Text);
			// TrimStart(null) strips any leading white space again before the version is written.
			dumpText[8] = "Program Version: "+ string.Format("{0}",this.txtProID.Text.TrimStart(null));
			dumpText[9] = "Total Memory:    "+ string.Format("{0}",this.txtMsize.Text);
			dumpText[10] = "Free Memory:     "+ string.Format("{0}",this.txtFreeM.Text);
			dumpText[11] = "";
			dumpText[12] = "Thermal Head Data:";
			// Only head 1 is written. Values for heads 2 to 5 never reach the file.
			dumpText[13] = "Head resistance:       "+ string.Format("{0}",this.txtHeadR.Text);
			// The print distance entry carries no unit. The box beside it is labelled km.
			dumpText[14] = "Print distance:        "+ string.Format("{0}",this.txtPrintDistance.Text);
			// Density is written as shown, with the 1 to 9 scale spelled out after it.
			dumpText[15] = "Print density:         "+ string.Format("{0}",this.txtPrintDensity.Text)+"  (1=Light, 9=Dark)";
			// This is head 1's sensor AD value, which getMessage put in the label check box.
			dumpText[16] = "label sensor check:    "+ string.Format("{0}",this.txtLabelCheck.Text);
			// For the models in RefreshThermalConfig's first list the box already includes the
			// gap, so the gap entry below is part of this figure.
			dumpText[17] = "Label length:          "+ string.Format("{0}",this.txtLabelLen.Text) + " mm";
			// rs is formatted with the current culture, not the en-US format of the boxes, so on
			// some machines the decimal mark is a comma, for example "5,5".
			dumpText[18] = "Gap length:            "+ string.Format("{0}",rs) + " mm";
			dumpText[19] = "label sensor distance: "+ string.Format("{0}",this.txtLableSensor.Text) + " mm";
			// The peel sensor distance box is not among the written entries.
			dumpText[20] = "No. of burnt out head dots: "+ string.Format("{0}",txtErr.Text);
			// The StreamWriter replaces any existing file. The save dialog has already asked the
			// user about overwriting.
			using(StreamWriter sWriter = new StreamWriter(dir))
			{
				// Entries are written in array order, one per line, and empty entries become blank
				// lines.
				foreach( string sTemp in dumpText)
				{
					// WriteLine ends each entry with the platform's line break.
					sWriter.WriteLine(sTemp);
				}
			}
		}
		
		/// <summary>
		/// View File
		/// </summary>
		/// <param name="dir">dir</param>
		private void ViewFile(string dir)
		{
			// With UseShellExecute and FileName set to the path, the file opens in the application
			// associated with its extension. The "notepad" passed to the constructor is replaced
			// by the path.
			System.Diagnostics.ProcessStartInfo sipi = new ProcessStartInfo("notepad");
			sipi.FileName = dir; 
			System.Diagnostics.Process newProcess;
			newProcess = new Process();
			// Needed for a document path: without the shell, Start would try to run the text file
			// as a program.
			sipi.UseShellExecute = true;
			newProcess.StartInfo = sipi;
			// Start returns once the viewer is launched. This form does not wait for it.
			newProcess.Start();
		}

		#endregion

		#region Button Methods

		/// <summary>
		/// Close button
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">EventArgs</param>
		private void btClose_Click(object sender, System.EventArgs e)
		{
			// Closes the form. Nothing edited is sent.
			this.Close();
		}

		/// <summary>
		/// Refreash button
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">EventArgs</param>
		private void btRefresh_Click(object sender, System.EventArgs e)
		{
			//refresh the scale sts
			doRequest();

			//get the data again
			getScaleInfo();
			// Order matters: doRequest makes the scale refresh its data, getScaleInfo reads it
			// into scaleInfo, and this line turns it into text.
			RefreshThermalConfig();
		}

		#endregion

		/// <summary>
		/// GUI Display Valid Field
		/// </summary>
		private void RefreshThermalConfig()
		{
			// A failure before getMessage leaves every box unchanged. A failure inside getMessage
			// can leave head 1 updated and later heads not.
			try
			{
				// scaleInfo is null when the last getScaleInfo got no result. In that case the
				// boxes keep their previous text.
				if (scaleInfo != null)
				{

					// 52 slots cover the shared items plus the four extra head blocks at offsets 8
					// to 32.
					string[] aStrings = new string[52];

					// Each dot counts as 3 units, both in the older distance formula and in the
					// constant HEADDISTANCE slot.
					double DotLen = 3;
					// The print distance is counted in dots of DotLen units. Dividing dots * 3 by
					// 10,000,000 gives km, for example 5,000,000 * 3 / 1e7 = 1.5 km.
					double mm2km = 10000000;
					// Divides stored tenths of a mm into mm, for example 605 / 10 = 60.5.
					double mm2cm = 10;
					// Raw head distance of head 1, as reported in m_ThermConfig.
					double hd = (double)this.scaleInfo.m_ThermConfig.m_nHeadDist;
					// Set in one of the two branches below. Only the listed models add the gap.
					double LabelLen = 0;
					if (scaleSts.m_nModel == SlpScaleModel.MODEL_UNI_PRIME
						|| scaleSts.m_nModel == SlpScaleModel.MODEL_UNI_CP
						|| scaleSts.m_nModel == SlpScaleModel.MODEL_DACS
						|| scaleSts.m_nModel == SlpScaleModel.MODEL_TS_14
						|| scaleSts.m_nModel == SlpScaleModel.MODEL_TS_15
						|| scaleSts.m_nModel == SlpScaleModel.MODEL_TS_11
						|| scaleSts.m_nModel == SlpScaleModel.MODEL_TS_16
						)
					{
						// For these models the shown length includes the gap, in tenths of a mm.
						// For example (600 + 50) / 10 = 65.0 mm.
						LabelLen = ((double)this.scaleInfo.m_ThermConfig.m_nLabelLen + (double)this.scaleInfo.m_ThermConfig.m_nGapLen) / mm2cm;
					}
					else
					{
						// Other models show the label length alone, for example 600 / 10 = 60.0
						// mm. The double divisor keeps the fraction.
						LabelLen = this.scaleInfo.m_ThermConfig.m_nLabelLen / mm2cm;
					}
					// For example a stored 123 becomes 12.3 mm.
					double LSensor = this.scaleInfo.m_ThermConfig.m_nLabelSensorDist / mm2cm;
					// The peel sensor distance is formatted even for models whose peel sensor row
					// Load hides.
					double PSensor = this.scaleInfo.m_ThermConfig.m_nPeelSensorDist / mm2cm;

					// Distance to display, rounded to one decimal in both branches.
					double m = 0;
					//DACS600
					if (scaleSts.m_nModel == SlpScaleModel.MODEL_UNI_PRIME
						|| scaleSts.m_nModel == SlpScaleModel.MODEL_UNI_CP
						|| scaleSts.m_nModel == SlpScaleModel.MODEL_DACS
						|| scaleSts.m_nModel == SlpScaleModel.MODEL_TS_14
						|| scaleSts.m_nModel == SlpScaleModel.MODEL_TS_15
						|| scaleSts.m_nModel == SlpScaleModel.MODEL_TS_11
						|| scaleSts.m_nModel == SlpScaleModel.MODEL_TS_16
						)
					{
						// (int)hd / 10000 is integer division, so the remainder is dropped before
						// dividing by 10. For example 1,234,567 becomes 123, which shows as 12.3.
						m = (Math.Round((int)hd / 10000 / mm2cm, 1));
					}
					else
					{
						// The older formula keeps the fraction before rounding, for example
						// 5,100,000 * 3 / 1e7 = 1.53, which rounds to 1.5.
						m = (Math.Round(hd * DotLen / mm2km, 1));
					}

					// nfi is en-US, so "N" with one digit always gives a '.' decimal separator and
					// group commas, for example 1234.5 becomes "1,234.5". The Validated handlers
					// share this instance and also set the digit count.
					nfi.NumberDecimalDigits = 1;
					aStrings[(int)SlpScaleInfoItem.HEADRESISTANCE]	  = String.Format("{0}", this.scaleInfo.m_nHeadResistance); //Head Resistance
					// This slot is a constant (10 * 3 / 1e7, which rounds to 0) and does not
					// depend on scaleInfo. The box shows the HEADDIST slot instead.
					aStrings[(int)SlpScaleInfoItem.HEADDISTANCE]   = String.Format("{0}", Math.Round(mm2cm * DotLen / mm2km, 1)); //Print Distance
					aStrings[(int)SlpScaleInfoItem.HEADDENSITY]   = String.Format("{0}", this.scaleInfo.m_nHeadPrintDensity); //Print Density
					// A bool formats as "True" or "False".
					aStrings[(int)SlpScaleInfoItem.LABELCHECK]  = String.Format("{0}", this.scaleInfo.m_bIsHeadStsValid); //Label Check
					// The head-1 label check box shows this value.
					aStrings[(int)SlpScaleInfoItem.SENSORAD]	  = String.Format("{0}", this.scaleInfo.m_nSensorAD);    //Sensor AD value
					// For example 2048 becomes "2048KB".
					aStrings[(int)SlpScaleInfoItem.TOTALMEM]  = String.Format("{0}KB",this.scaleInfo.m_nTotalMem);   //Total Memory
					aStrings[(int)SlpScaleInfoItem.FREEMEM]   = String.Format("{0}KB",this.scaleInfo.m_nFreeMem);    //Free Memory
					// TrimStart(null) removes leading white space only. It throws if m_sProgID is
					// null, and the catch below then logs the exception and no box is updated.
					aStrings[(int)SlpScaleInfoItem.PROGID]    = String.Format("{0}", this.scaleInfo.m_sProgID.TrimStart(null)); //Program Version
					// For example ID 3 named "Scale1" gives "ID=3:Scale1".
					aStrings[(int)SlpScaleInfoItem.SCALE]	  = String.Format("ID={0}:{1}", this.scaleSts.m_nId, this.scaleSts.m_sName); //scales Info
					if (scaleSts.m_nModel == SlpScaleModel.MODEL_DACS)
					{
						// DACS gets a fixed model text instead of a resource lookup.
						aStrings[(int)SlpScaleInfoItem.MODEL]	  = "SR-2000A/IL-2000SA";    //Model
					}
					else if (scaleSts.m_nModel == SlpScaleModel.MODEL_UNI_PRIME)
					{
						// The flags are tested in this order and the first true one wins. With
						// none set, the text is "UNI7".
						if (scaleSts.m_bUNI_3)
						{
							aStrings[(int)SlpScaleInfoItem.MODEL] = "UNI-3";
						}
						else if (scaleSts.m_bUNI_5)
						{
							aStrings[(int)SlpScaleInfoItem.MODEL] = "UNI-5";
						}
						else if (scaleSts.m_bWM_NANO)
						{
							aStrings[(int)SlpScaleInfoItem.MODEL] = "WM-NANO";
						}
						else
						{
							aStrings[(int)SlpScaleInfoItem.MODEL] = "UNI7";
						}
					}
					else if (scaleSts.m_nModel == SlpScaleModel.MODEL_TS_11)
					{
						//880型Auto同機種差分判別
						if ((int)this.scaleInfo.m_n880AutoMachineType != -1)
						{
							// SlpUtils names any machine type other than -1. A value of -1 falls
							// back to the model's resource name, as for other models.
							aStrings[(int)SlpScaleInfoItem.MODEL] = SlpUtils.Get880AutoMachineTypeName(this.scaleInfo.m_n880AutoMachineType);
						}
						else
						{
							// The enum value's name is the resource key, so a model without a
							// resource entry depends on ResourceManage's fallback.
							aStrings[(int)SlpScaleInfoItem.MODEL] = ResourceManage.GetString(string.Format("{0}", scaleSts.m_nModel));
						}
					}
					else
					{
						aStrings[(int)SlpScaleInfoItem.MODEL] = ResourceManage.GetString(string.Format("{0}", scaleSts.m_nModel));    //Model
					}
					// ID and name also get their own slots, apart from the combined SCALE text.
					aStrings[(int)SlpScaleInfoItem.DEVICEID]	  = String.Format("{0}", this.scaleSts.m_nId);
					aStrings[(int)SlpScaleInfoItem.DEVICENAME]	  = String.Format("{0}", this.scaleSts.m_sName);
					// Head 1's resistance, formatted as stored.
					aStrings[(int)SlpScaleInfoItem.HEADR]	  = String.Format("{0}", this.scaleInfo.m_ThermConfig.m_nHeadResistance); //Head Resistance
					// m is already rounded, so "N" only fixes one decimal and adds group commas,
					// for example 12 becomes "12.0".
					aStrings[(int)SlpScaleInfoItem.HEADDIST]   = String.Format("{0}", m.ToString("N", nfi)); //Print Distance
					aStrings[(int)SlpScaleInfoItem.DENSITY]   = String.Format("{0}", this.scaleInfo.m_ThermConfig.m_nDensity); //Print Density
					// For example 65 becomes "65.0".
					aStrings[(int)SlpScaleInfoItem.LABELLEN]  = String.Format("{0}", LabelLen.ToString("N", nfi)); //Label Length + GAP
					// Head 1's GAPLEN slot keeps the raw gap in tenths of a mm, for example 50.
					// Heads 2 to 5 reuse their GAPLEN slot for the sensor AD value.
					aStrings[(int)SlpScaleInfoItem.GAPLEN]  = String.Format("{0}", this.scaleInfo.m_ThermConfig.m_nGapLen); //GAP Length
					// For example 123 becomes "12.3".
					aStrings[(int)SlpScaleInfoItem.LABELSENSOR]= String.Format("{0}", LSensor.ToString("N", nfi)); //Label Sensor Distance
					aStrings[(int)SlpScaleInfoItem.PEELSENSOR]= String.Format("{0}", PSensor.ToString("N", nfi)); //Peel Sensor Distance
					// Raw count, shown next to the dot range that Load sets.
					aStrings[(int)SlpScaleInfoItem.ERR]		   = String.Format("{0}", this.scaleInfo.m_ThermConfig.m_nHeadErr);  //No. of burnt out head dots


					if ((scaleSts.m_nModel == SlpScaleModel.MODEL_TS_11)
						|| (scaleSts.m_nModel == SlpScaleModel.MODEL_TS_16)
						)
					{
						// Heads 2 to 5 always use the newer distance formula and label length plus
						// gap, matching the TS_11 and TS_16 branch above.
						int ch = 0;
						//head 2
						ch = 8; //head info parameter group offset
						// Head 2 reads m_ThermConfig2 and writes at offset 8. Heads 3 to 5 follow
						// with m_ThermConfig3 to m_ThermConfig5 and offsets 16, 24 and 32.
						aStrings[(int)SlpScaleInfoItem.HEADR + ch] = String.Format("{0}", this.scaleInfo.m_ThermConfig2.m_nHeadResistance); //Head Resistance
						// hd and m are reused for each head, so their head-1 values are gone after
						// this point.
						hd = (double)this.scaleInfo.m_ThermConfig2.m_nHeadDist;
						// Same integer-division formula as head 1 on the listed models, for
						// example 2,500,000 / 10000 = 250, shown as 25.0.
						m = (Math.Round((int)hd / 10000 / mm2cm, 1));
						aStrings[(int)SlpScaleInfoItem.HEADDIST + ch] = String.Format("{0}", m.ToString("N", nfi)); //Print Distance
						aStrings[(int)SlpScaleInfoItem.DENSITY + ch] = String.Format("{0}", this.scaleInfo.m_ThermConfig2.m_nDensity); //Print Density
						// For example (600 + 30) / 10 = 63.0 mm.
						LabelLen = ((double)this.scaleInfo.m_ThermConfig2.m_nLabelLen + (double)this.scaleInfo.m_ThermConfig2.m_nGapLen) / mm2cm;
						aStrings[(int)SlpScaleInfoItem.LABELLEN + ch] = String.Format("{0}", LabelLen.ToString("N", nfi)); //Label Length + GAP
						// The GAPLEN slot of heads 2 to 5 carries the sensor AD value, not a gap
						// length. getMessage shows it as label check.
						aStrings[(int)SlpScaleInfoItem.GAPLEN + ch] = String.Format("{0}", this.scaleInfo.m_nSensorAD2); //Sensor AD value
						// LSensor and PSensor are also reused for each head.
						LSensor = this.scaleInfo.m_ThermConfig2.m_nLabelSensorDist / mm2cm;
						aStrings[(int)SlpScaleInfoItem.LABELSENSOR + ch] = String.Format("{0}", LSensor.ToString("N", nfi)); //Label Sensor Distance
						PSensor = this.scaleInfo.m_ThermConfig2.m_nPeelSensorDist / mm2cm;
						aStrings[(int)SlpScaleInfoItem.PEELSENSOR + ch] = String.Format("{0}", PSensor.ToString("N", nfi)); //Peel Sensor Distance
						// Head 2's faulty dot count. For TS_11 and TS_16, Load gives
						// lblDotComment2 the same range as head 1.
						aStrings[(int)SlpScaleInfoItem.ERR + ch] = String.Format("{0}", this.scaleInfo.m_ThermConfig2.m_nHeadErr);  //No. of burnt out head dots

						//head 3
						ch = 16; //head info parameter group offset
						// Head 3 repeats the head 2 steps with m_ThermConfig3 and offset 16.
						aStrings[(int)SlpScaleInfoItem.HEADR + ch] = String.Format("{0}", this.scaleInfo.m_ThermConfig3.m_nHeadResistance); //Head Resistance
						hd = (double)this.scaleInfo.m_ThermConfig3.m_nHeadDist;
						m = (Math.Round((int)hd / 10000 / mm2cm, 1));
						aStrings[(int)SlpScaleInfoItem.HEADDIST + ch] = String.Format("{0}", m.ToString("N", nfi)); //Print Distance
						aStrings[(int)SlpScaleInfoItem.DENSITY + ch] = String.Format("{0}", this.scaleInfo.m_ThermConfig3.m_nDensity); //Print Density
						LabelLen = ((double)this.scaleInfo.m_ThermConfig3.m_nLabelLen + (double)this.scaleInfo.m_ThermConfig3.m_nGapLen) / mm2cm;
						aStrings[(int)SlpScaleInfoItem.LABELLEN + ch] = String.Format("{0}", LabelLen.ToString("N", nfi)); //Label Length + GAP
						aStrings[(int)SlpScaleInfoItem.GAPLEN + ch] = String.Format("{0}", this.scaleInfo.m_nSensorAD3); //Sensor AD value
						LSensor = this.scaleInfo.m_ThermConfig3.m_nLabelSensorDist / mm2cm;
						aStrings[(int)SlpScaleInfoItem.LABELSENSOR + ch] = String.Format("{0}", LSensor.ToString("N", nfi)); //Label Sensor Distance
						PSensor = this.scaleInfo.m_ThermConfig3.m_nPeelSensorDist / mm2cm;
						aStrings[(int)SlpScaleInfoItem.PEELSENSOR + ch] = String.Format("{0}", PSensor.ToString("N", nfi)); //Peel Sensor Distance
						aStrings[(int)SlpScaleInfoItem.ERR + ch] = String.Format("{0}", this.scaleInfo.m_ThermConfig3.m_nHeadErr);  //No. of burnt out head dots

						//head 4
						ch = 24; //head info parameter group offset
						// Head 4 repeats them with m_ThermConfig4 and offset 24.
						aStrings[(int)SlpScaleInfoItem.HEADR + ch] = String.Format("{0}", this.scaleInfo.m_ThermConfig4.m_nHeadResistance); //Head Resistance
						hd = (double)this.scaleInfo.m_ThermConfig4.m_nHeadDist;
						m = (Math.Round((int)hd / 10000 / mm2cm, 1));
						aStrings[(int)SlpScaleInfoItem.HEADDIST + ch] = String.Format("{0}", m.ToString("N", nfi)); //Print Distance
						aStrings[(int)SlpScaleInfoItem.DENSITY + ch] = String.Format("{0}", this.scaleInfo.m_ThermConfig4.m_nDensity); //Print Density
						LabelLen = ((double)this.scaleInfo.m_ThermConfig4.m_nLabelLen + (double)this.scaleInfo.m_ThermConfig4.m_nGapLen) / mm2cm;
						aStrings[(int)SlpScaleInfoItem.LABELLEN + ch] = String.Format("{0}", LabelLen.ToString("N", nfi)); //Label Length + GAP
						aStrings[(int)SlpScaleInfoItem.GAPLEN + ch] = String.Format("{0}", this.scaleInfo.m_nSensorAD4); //Sensor AD value
						LSensor = this.scaleInfo.m_ThermConfig4.m_nLabelSensorDist / mm2cm;
						aStrings[(int)SlpScaleInfoItem.LABELSENSOR + ch] = String.Format("{0}", LSensor.ToString("N", nfi)); //Label Sensor Distance
						PSensor = this.scaleInfo.m_ThermConfig4.m_nPeelSensorDist / mm2cm;
						aStrings[(int)SlpScaleInfoItem.PEELSENSOR + ch] = String.Format("{0}", PSensor.ToString("N", nfi)); //Peel Sensor Distance
						aStrings[(int)SlpScaleInfoItem.ERR + ch] = String.Format("{0}", this.scaleInfo.m_ThermConfig4.m_nHeadErr);  //No. of burnt out head dots


						//head 5						
						ch = 32; //head info parameter group offset
						// Head 5 uses m_ThermConfig5 and offset 32, the last block of the 52-slot
						// array.
						aStrings[(int)SlpScaleInfoItem.HEADR + ch] = String.Format("{0}", this.scaleInfo.m_ThermConfig5.m_nHeadResistance); //Head Resistance
						hd = (double)this.scaleInfo.m_ThermConfig5.m_nHeadDist;
						m = (Math.Round((int)hd / 10000 / mm2cm, 1));
						aStrings[(int)SlpScaleInfoItem.HEADDIST + ch] = String.Format("{0}", m.ToString("N", nfi)); //Print Distance
						aStrings[(int)SlpScaleInfoItem.DENSITY + ch] = String.Format("{0}", this.scaleInfo.m_ThermConfig5.m_nDensity); //Print Density
						LabelLen = ((double)this.scaleInfo.m_ThermConfig5.m_nLabelLen + (double)this.scaleInfo.m_ThermConfig5.m_nGapLen) / mm2cm;
						aStrings[(int)SlpScaleInfoItem.LABELLEN + ch] = String.Format("{0}", LabelLen.ToString("N", nfi)); //Label Length + GAP
						// Head 5's sensor AD value, shown in its label check box.
						aStrings[(int)SlpScaleInfoItem.GAPLEN + ch] = String.Format("{0}", this.scaleInfo.m_nSensorAD5); //Sensor AD value
						LSensor = this.scaleInfo.m_ThermConfig5.m_nLabelSensorDist / mm2cm;
						aStrings[(int)SlpScaleInfoItem.LABELSENSOR + ch] = String.Format("{0}", LSensor.ToString("N", nfi)); //Label Sensor Distance
						PSensor = this.scaleInfo.m_ThermConfig5.m_nPeelSensorDist / mm2cm;
						aStrings[(int)SlpScaleInfoItem.PEELSENSOR + ch] = String.Format("{0}", PSensor.ToString("N", nfi)); //Peel Sensor Distance
						aStrings[(int)SlpScaleInfoItem.ERR + ch] = String.Format("{0}", this.scaleInfo.m_ThermConfig5.m_nHeadErr);  //No. of burnt out head dots

					}

					// getMessage indexes the array directly. Every slot it reads must be set here,
					// or the box is simply cleared.
					getMessage(aStrings);

				}
			}
			catch (Exception ex)
			{
				// Any failure, including a null field in scaleInfo, is logged. The boxes keep
				// their previous values.
				SlpClient.m_EventLog.LogException(ex);
			}

		}

		/// <summary>
		/// Sets up the displays and buttons
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">EventArgs</param>
		private void RemoteDiagnostics_Load(object sender, System.EventArgs e)
		{
			// Must run before isSendEnabled, which assigns this colour to read-only fields.
			backcolor = this.txtHeadR.BackColor;

			// Only head 1's range text is set here. For TS_11 and TS_16, pages 2 to 5 copy it
			// below.
			if (scaleSts.m_nModel == SlpScaleModel.MODEL_DACS)
			{
				// The range of fault dots depends on the model's head width: 640 for DACS, 960 for
				// the listed TS and UNI_CP models, 448 otherwise.
				this.lblDotComment.Text = "(0=" + ResourceManage.GetString("All OK") + ",1 to 640=" + ResourceManage.GetString("Fault dots") + ")";
			}
			else if ((scaleSts.m_nModel == SlpScaleModel.MODEL_TS_14)
				|| (scaleSts.m_nModel == SlpScaleModel.MODEL_TS_11)
				|| (scaleSts.m_nModel == SlpScaleModel.MODEL_UNI_CP)
				|| (scaleSts.m_nModel == SlpScaleModel.MODEL_TS_15)
				|| (scaleSts.m_nModel == SlpScaleModel.MODEL_TS_16)
				)
			{
				// Localized words around a fixed range of 960.
				this.lblDotComment.Text = "(0=" + ResourceManage.GetString("All OK") + ",1 to 960=" + ResourceManage.GetString("Fault dots") + ")";
			}
			else
			{
				// Range for the models not named above.
				this.lblDotComment.Text = "(0=" + ResourceManage.GetString("All OK") + ",1 to 448=" + ResourceManage.GetString("Fault dots") + ")";
			}
			// Only these two models fill heads 2 to 5, so only they get the copied text.
			if ((scaleSts.m_nModel == SlpScaleModel.MODEL_TS_11)
				|| (scaleSts.m_nModel == SlpScaleModel.MODEL_TS_16)
				)
			{
				// Copies the final text, including its localized words.
				this.lblDotComment2.Text = lblDotComment.Text;
				this.lblDotComment3.Text = lblDotComment.Text;
				this.lblDotComment4.Text = lblDotComment.Text;
				this.lblDotComment5.Text = lblDotComment.Text;
			}
			// Only a client that supports sending thermal configuration can edit. The model check
			// below can still turn editing off.
			if(m_SlpClient.IsOperationSupported(SlpOperationId.OPID_SEND_THERM_CONFIG_DATA) == false)
			{
				// Without support for sending thermal configuration, editing stays off.
				nFlg = 0;
			}
			else
			{
				// Editing is allowed so far. The model list below may still set nFlg to 0.
				nFlg = 1;
			}

			//if DACS or TS-1 disbale the buttons and distance
			if (scaleSts.m_nModel == SlpScaleModel.MODEL_UNI_PRIME
				|| scaleSts.m_nModel == SlpScaleModel.MODEL_UNI_CP
				|| scaleSts.m_nModel == SlpScaleModel.MODEL_TS_14
				|| scaleSts.m_nModel == SlpScaleModel.MODEL_TS_11
				|| scaleSts.m_nModel == SlpScaleModel.MODEL_TS_15
				|| scaleSts.m_nModel == SlpScaleModel.MODEL_TS_16
				)
			{
				//peel sensor invalid
				this.lblPeelSensorDistance.Visible = false;
				// The peel sensor row is hidden for these models and the error row moves up into
				// its place.
				this.txtPeerSensor.Visible = false;
				// The mm unit beside the hidden box is hidden too.
				this.lblPeelSensorDistanceMM.Visible = false;
				// These three moves depend on their order. The dot comment takes the error label's
				// old place before the error label itself moves.
				this.lblDotComment.Location = this.lblErr.Location;
				// The error label moves up to the peel label's place, for example from y 137 to y
				// 104.
				this.lblErr.Location = this.lblPeelSensorDistance.Location;
				// The error box takes the hidden peel box's place, moving from y 136 to y 104.
				this.txtErr.Location = this.txtPeerSensor.Location;
				//２・３・４・外部は非表示
				if ((scaleSts.m_nModel == SlpScaleModel.MODEL_TS_11)
					|| (scaleSts.m_nModel == SlpScaleModel.MODEL_TS_16)
					)
				{
					// The head 1 controls have just been changed, so copying from them keeps pages
					// 2 to 5 laid out the same way.
					this.lblPeelSensorDistance2.Visible = this.lblPeelSensorDistance3.Visible = this.lblPeelSensorDistance4.Visible = this.lblPeelSensorDistance5.Visible = this.lblPeelSensorDistance.Visible;
					// Copies visibility, so pages 2 to 5 hide their peel rows too.
					this.txtPeerSensor2.Visible = this.txtPeerSensor3.Visible = this.txtPeerSensor4.Visible = this.txtPeerSensor5.Visible = this.txtPeerSensor.Visible;
					this.lblPeelSensorDistanceMM2.Visible = this.lblPeelSensorDistanceMM3.Visible = this.lblPeelSensorDistanceMM4.Visible = this.lblPeelSensorDistanceMM5.Visible = this.lblPeelSensorDistanceMM.Visible;
					// The chained assignment gives the four later pages the location head 1 has
					// after its moves.
					this.lblDotComment2.Location = this.lblDotComment3.Location = this.lblDotComment4.Location = this.lblDotComment5.Location = this.lblDotComment.Location;
					this.lblErr2.Location = this.lblErr3.Location = this.lblErr4.Location = this.lblErr5.Location = this.lblErr.Location;
					// The error boxes on pages 2 to 5 line up with head 1's moved box.
					this.txtErr2.Location = this.txtErr3.Location = this.txtErr4.Location = this.txtErr5.Location = this.txtErr.Location;
				}
			}

			//if DACS or TS-1 1 head only
			if (scaleSts.m_nModel == SlpScaleModel.MODEL_DACS
				|| scaleSts.m_nModel == SlpScaleModel.MODEL_UNI_PRIME
				|| scaleSts.m_nModel == SlpScaleModel.MODEL_UNI_CP
				|| scaleSts.m_nModel == SlpScaleModel.MODEL_TS_14
				|| scaleSts.m_nModel == SlpScaleModel.MODEL_TS_11
				|| scaleSts.m_nModel == SlpScaleModel.MODEL_TS_15
				|| scaleSts.m_nModel == SlpScaleModel.MODEL_TS_16
				)
			{

				// Overrides the support check, so these models always open read-only. Dump and
				// refresh are also disabled for them.
				nFlg = 0;

				// Dump is disabled for these models. Their Send is also off, because isSendEnabled
				// sees nFlg as 0.
				btDump.Enabled = false;
				// Refresh is disabled as well, so for these models the data is read once, at load.
				btRefresh.Enabled = false;

			}

			// Must run before the first refresh so the fields' read-only state is set when the
			// Validating handlers check it.
			isSendEnabled();

			//get the scale sts
			doRequest();

			//get the data
			getScaleInfo();
			// Fills the boxes from the freshly read data. Setting Text from code does not raise
			// Validating, so the read-only state set above stays.
			RefreshThermalConfig();

			//If Silk Version then hide the Send & Dump & Refresh Buttons
			if( SlpApp.theApp.m_bIsSilkVersion)
			{
				// Hiding the buttons runs last, so it wins over any Enabled state set earlier.
				btSend.Visible = false;
				btDump.Visible = false;
				// Refresh is hidden too, so the shown data comes from the load-time read.
				btRefresh.Visible = false;
			}
		}
		
		/// <summary>
		/// Send button
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">EventArgs</param>
		private void btSend_Click(object sender, System.EventArgs e)
		{
			// The result is replaced by the dialog's selection. If no selection is needed, the
			// selection is read from the dialog without showing it.
			ArrayList arraySelScales = new ArrayList();

			//Set the scales
			using (SelectScales frm = new SelectScales(m_SlpClient, (int)scaleSts.m_nModel))
			{
				// Cancelling the selection stops before any data is changed or sent.
				if (frm.IsSelectNeeded() && frm.ShowDialog() != DialogResult.OK)
					return;
				arraySelScales = frm.m_SelectScales;
			}

			//get the data again
			getScaleInfo();
			
			// scaleInfo comes from the fresh read just above, and only its thermal fields are
			// overwritten with the box values. If that read returned nothing, nothing is sent.
			if (scaleInfo == null)
				return;
			// SetSendData edits the scaleInfo field in place, so the write command below carries
			// this same object.
			SetSendData(scaleInfo);

			//Add ALL Done message to scales message.
			string sTemp2 = ResourceManage.GetString("Sending thermal configuration data to scale completed OK");

			// Filled by RequestScaleOp and handed to the progress dialog.
			int nRequestId;

			ArrayList arrayScaleCmd = new ArrayList();
			SlpScaleCmd cmd = null;

			//save to flash command
			cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpScaleDataId.THERMAL_CONFIG, 0, 0);
			// The write command carries the edited scaleInfo as its tag. Writing the status
			// afterwards makes the scales report the new state.
			cmd.m_Tag = scaleInfo;
			// Added first, so the write comes before the status command in the list.
			arrayScaleCmd.Add(cmd);

			//refresh status
			cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpScaleDataId.SCALES_STATUS, 0, 0);
			arrayScaleCmd.Add(cmd);

			// The request goes to the scales chosen in the selection, not to aScales.
			if (SlpErrCode.ERR_NONE == m_SlpClient.RequestScaleOp(arraySelScales, arrayScaleCmd, out nRequestId))
			{
				//Show progress bar
				using (ScaleCommsProgress frm = new ScaleCommsProgress())
				{
					// The progress dialog is given the request id and this form's client.
					frm.m_nRequestId = nRequestId;
					frm.m_SlpClient = this.m_SlpClient;
					// Blocks until the progress dialog closes. Its m_Result is read afterwards.
					frm.ShowDialog();
					// If the progress dialog does not end with COMPLETED, the method returns
					// without a message.
					if (frm.m_Result != SlpScaleCmdStatus.Finished)
						return;
				}
				// The log text is formatted with the scale's address and ID, and is written as a
				// general event only after the request finished.
				string sErrMsg = string.Format(ResourceManage.GetString("ThermalHeadMessage"), scaleSts.m_sAddress, scaleSts.m_nId);
				SlpClient.m_EventLog.LogAppEvent((int)SlpIViewEvent.General,sErrMsg);
				// Shown last, with the completion text that was looked up before the request.
				MessageBox.Show(sTemp2, SlpApp.theApp.sSoftName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// SetSendData
		/// </summary>
		/// <param name="scaleInfo">scaleInfo</param>
		private void SetSendData(SlpScaleInfo scaleInfo)
		{
			// Parsing uses en-US, the same format the boxes are shown in. Text
			// that does not parse throws out of the click handler.
			scaleInfo.m_ThermConfig.m_nHeadResistance = int.Parse(txtHeadR.Text, nfi);
			// This is the inverse of the display formula: km * 1e7 / 3 gives dots. For example 1.5
			// becomes 5,000,000.
			scaleInfo.m_ThermConfig.m_nHeadDist = (int)Math.Round((double.Parse(txtPrintDistance.Text, nfi)) * 10000000 / 3.0, 0);
			// byte.Parse throws for values above 255. Validation limits density to 1 through 9.
			scaleInfo.m_ThermConfig.m_nDensity = byte.Parse(txtPrintDensity.Text, nfi);
			// The mm value is stored in tenths, for example 60.5 becomes 605. Unlike the display,
			// no gap is subtracted.
			scaleInfo.m_ThermConfig.m_nLabelLen = (int)Math.Round((double.Parse(txtLabelLen.Text, nfi)) * (10), 0);
			// For example 12.3 becomes 123.
			scaleInfo.m_ThermConfig.m_nLabelSensorDist = (int)Math.Round((double.Parse(txtLableSensor.Text, nfi)) * (10), 0);
			// The peel sensor box is parsed even when Load hides it. Its text is then the value
			// RefreshThermalConfig showed.
			scaleInfo.m_ThermConfig.m_nPeelSensorDist = (int)Math.Round((double.Parse(txtPeerSensor.Text, nfi)) * (10), 0);
			// The model from scaleSts is copied into scaleInfo along with the thermal values.
			scaleInfo.m_nModel = scaleSts.m_nModel;


		}

		/// <summary>
		/// getScaleInfo
		/// </summary>
		private void getScaleInfo()
		{
			// Any exception from the read or from the tab updates is swallowed with no log entry,
			// unlike in RefreshThermalConfig.
			try
			{
				// Cleared first so that, if the read fails, the display code sees null instead of
				// stale data.
				scaleInfo = null;
				// Filled by GetScaleInfoList only when the call succeeds.
				SlpArrayList arrayResults;
				// The count check belongs to this if. An error code or an empty list leaves
				// scaleInfo null.
				if (SlpErrCode.ERR_NONE == m_SlpClient.GetScaleInfoList(aScales, out arrayResults))
					if (arrayResults.Count > 0)
					{
						// Only the first result is used, even if aScales names several scales.
						scaleInfo = (SlpScaleInfo)(arrayResults[0]);
					}
				// Counts only the pages shown so far. Inserting at this index keeps visible pages
				// in the same order as the list.
				int pageCnt = 0;
				// Example: head status sizes [4, 0, 6] show pages 1 and 3 at tab indexes 0 and 1
				// and remove page 2. Pages 4 and 5 are removed because the size list has no
				// entries for them.
				for (int i = 0; i < this.m_TabPageCtrlList.Count; i++)
				{
					// A page is shown only when the scale reports a non-zero head status size at
					// that index. If scaleInfo is null, this throws, the catch swallows it, and
					// the tabs stay as they were.
					if ((scaleInfo.m_aHeadStatusSizeList.Count > i) && (int)scaleInfo.m_aHeadStatusSizeList[i] > 0)
					{
						//表示
						if (!tabPrinterInfo.TabPages.Contains(this.m_TabPageCtrlList[i]))
						{
							// Inserting at pageCnt puts a page back between its neighbours, so the
							// tab order follows the list.
							tabPrinterInfo.TabPages.Insert(pageCnt, this.m_TabPageCtrlList[i]);
						}
						// Counts each page that ends up shown, whether it was already there or was
						// just inserted.
						pageCnt++;
					}
					else
					{
						//非表示
						if (tabPrinterInfo.TabPages.Contains(this.m_TabPageCtrlList[i]))
						{
							// Removed pages stay in m_TabPageCtrlList, so a later refresh can
							// insert them again.
							tabPrinterInfo.TabPages.Remove(this.m_TabPageCtrlList[i]);
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// doRequest
		/// </summary>
		private void doRequest()
		{
			// Set by RequestScaleOp and passed to the progress dialog.
			int nRequestId;

			ArrayList arrayScaleCmd = new ArrayList();
			SlpScaleCmd cmd = null;

			try
			{
				//ID information command
				cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceive, (int)SlpScaleDataId.ID_INFO, 0, 0);
				// The request holds receive commands only: it reads from the scales and writes
				// nothing.
				arrayScaleCmd.Add(cmd);

				//scales Information command
				cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceive, (int)SlpScaleDataId.SCALE_INFO, 0, 0);
				arrayScaleCmd.Add(cmd);

				cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceive, (int)SlpScaleDataId.HEAD_STATUS, 0, 0);
				// Head status supplies the size list that getScaleInfo uses to show or hide pages.
				arrayScaleCmd.Add(cmd);

				cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceive, (int)SlpScaleDataId.MEMORY_INFO, 0, 0);
				arrayScaleCmd.Add(cmd);

				cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceive, (int)SlpScaleDataId.PROGRAM_INFO, 0, 0);
				arrayScaleCmd.Add(cmd);

				//Thermal configger command
				cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceive, (int)SlpScaleDataId.THERMAL_CONFIG, 0, 0);
				// Thermal configuration is the last command and holds the values
				// RefreshThermalConfig formats.
				arrayScaleCmd.Add(cmd);

				// Blocks the UI thread for 3 seconds before sending the request, for these two
				// models only.
				if (scaleSts.m_nModel == SlpScaleModel.MODEL_UNI || scaleSts.m_nModel == SlpScaleModel.UNI7)
				{
					Thread.Sleep(3 * 1000);
				}

				// Any exception while building or sending the request is swallowed. The caller
				// then reads whatever data the client already holds.
				if (SlpErrCode.ERR_NONE == m_SlpClient.RequestScaleOp(this.aScales, arrayScaleCmd, out nRequestId))
				{
					//Show progress bar
					using (ScaleCommsProgress frm = new ScaleCommsProgress())
					{
						frm.m_nRequestId = nRequestId;
						frm.m_SlpClient = this.m_SlpClient;
						// ShowDialog returns when the progress dialog closes. Its result is not
						// checked here, unlike in btSend_Click, so getScaleInfo runs either way.
						frm.ShowDialog();
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Head Resistance
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">EventArgs</param>
		private void txtHeadR_Validated(object sender, System.EventArgs e)
		{
			// Read-only fields skip formatting and keep their text exactly as displayed.
			if (this.txtHeadR.ReadOnly == true) return;
			// Clears the error icon the Validating handler may have set.
			errorProvider1.SetError(this.txtHeadR, "" );
			// True for decimal text, so "12.7" is truncated. An integer string is left as typed.
			if (IsNumeric(this.txtHeadR.Text) == true)
			{
				double dT = (double)double.Parse(this.txtHeadR.Text, nfi);
				// Truncates rather than rounds, for example 12.7 becomes 12.
				this.txtHeadR.Text = String.Format("{0}", (int)dT);
			}
		}

		/// <summary>
		/// Head Resistance
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">CancelEventArgs</param>
		private void txtHeadR_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try 
			{
				// Read-only fields never cancel validation, so they cannot trap focus.
				if (this.txtHeadR.ReadOnly == true) return;
				// Trim makes text made only of spaces count as empty.
				if (this.txtHeadR.Text.Trim() == "")
				{
					e.Cancel = true;
					// Cancelling keeps focus in the box until the user fixes it.
					errorProvider1.SetError(this.txtHeadR, strErrMess);
				}
				else if (double.Parse(this.txtHeadR.Text, nfi) > 999 || double.Parse(this.txtHeadR.Text, nfi) < 0)
				{
					// The allowed range is 0 to 999, which fits the MaxLength of 3.
					e.Cancel = true;
					// Selecting the whole text lets the user type over it at once.
					this.txtHeadR.Select(0,this.txtHeadR.Text.Length);
					errorProvider1.SetError(this.txtHeadR, strMess);
				}
			} 
			catch(Exception ex)
			{				
				// double.Parse throws for text that is not an en-US number, for example "abc", and
				// the exception is logged.
				SlpClient.m_EventLog.LogException(ex);			
				// Shows a localized message without cancelling, so focus can leave the box.
				ClientUtils.ShowErrorMessage(SlpErrCode.ERR_IGNORE, ResourceManage.GetString("MsgValNotNum"));
				// Clearing the text after a parse error means the next validation reports the
				// field as empty.
				this.txtHeadR.Text = "";
			}
		}

		/// <summary>
		/// Print Distance
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">EventArgs</param>
		private void txtPrintDistance_Validated(object sender, System.EventArgs e)
		{
			if (this.txtPrintDistance.ReadOnly == true) return;
			// Clears the error icon before any reformatting.
			errorProvider1.SetError(this.txtPrintDistance, "" );
			// IsNumeric returns false for a plain integer, for example "125". That input is taken
			// as tenths and shown as 12.5.
			if (IsNumeric(this.txtPrintDistance.Text) == false)
			{
				// Only text that parses is reformatted. Other text stays as typed.
				if (IsNumeric2(this.txtPrintDistance.Text) == true)
				{
					// For example "125" / 10 = 12.5.
					double dT = (double)double.Parse(this.txtPrintDistance.Text, nfi) / 10;
					// Resets the shared digit count to 1, the same value RefreshThermalConfig
					// uses.
					nfi.NumberDecimalDigits = 1;
					// "N" with en-US gives "12.5".
					this.txtPrintDistance.Text = String.Format("{0}", dT.ToString("N", nfi));
				}
			}
		}

		/// <summary>
		/// Print Distance
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">CancelEventArgs</param>
		private void txtPrintDistance_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try 
			{
				if (this.txtPrintDistance.ReadOnly == true) return;
				// Empty text is rejected with the "enter data" message.
				if (this.txtPrintDistance.Text.Trim() == "")
				{
					e.Cancel = true;
					errorProvider1.SetError(this.txtPrintDistance, strErrMess);
				}
				else if (IsNumeric(this.txtPrintDistance.Text) == false)
				{
					// Text that is neither decimal nor a whole number, for example "abc", is
					// rejected here without reaching double.Parse below.
					if (IsNumeric2(this.txtPrintDistance.Text) == false)
					{
						e.Cancel = true;
						this.txtPrintDistance.Select(0,this.txtPrintDistance.Text.Length);
						errorProvider1.SetError(this.txtPrintDistance, strMess);
						// Returning skips the range check, which would otherwise parse invalid
						// text.
						return;
					}
					// The integer form is checked in tenths, so "999" gives 99.9, which is the
					// upper limit.
					if (double.Parse(this.txtPrintDistance.Text, nfi) / 10 > 99.9 || double.Parse(this.txtPrintDistance.Text, nfi) / 10 < 0)
					{
						// For example "1000" gives 100.0, which is above the limit.
						e.Cancel = true;
						this.txtPrintDistance.Select(0,this.txtPrintDistance.Text.Length);
						errorProvider1.SetError(this.txtPrintDistance, strMess);
					}
				}
				else if (double.Parse(this.txtPrintDistance.Text, nfi) > 99.9 || double.Parse(this.txtPrintDistance.Text, nfi) < 0)
				{
					// Decimal text is checked as typed, for example "100.5" is rejected and "12.5"
					// is accepted.
					e.Cancel = true;
					this.txtPrintDistance.Select(0,this.txtPrintDistance.Text.Length);
					errorProvider1.SetError(this.txtPrintDistance, strMess);
				}
			} 
			catch(Exception ex)
			{		
				// The exception is logged before the message is shown.
				SlpClient.m_EventLog.LogException(ex);			
				ClientUtils.ShowErrorMessage(SlpErrCode.ERR_IGNORE, ResourceManage.GetString("MsgValNotNum"));
				this.txtPrintDistance.Text = "";
			}
		}

		/// <summary>
		/// Print Density
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">EventArgs</param>
		private void txtPrintDensity_Validated(object sender, System.EventArgs e)
		{
			// Density needs no reformatting, so only the error icon is cleared.
			if (this.txtPrintDensity.ReadOnly == true) return;
			errorProvider1.SetError(this.txtPrintDensity, "" );
		}

		/// <summary>
		/// Print Density
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">CancelEventArgs</param>
		private void txtPrintDensity_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try 
			{
				if (this.txtPrintDensity.ReadOnly == true) return;
				// Empty text also fails this check, so it gets the invalid-value message rather
				// than the "enter data" one.
				if (IsNumeric2(this.txtPrintDensity.Text.Trim()) == false)
				{
					e.Cancel = true;
					this.txtPrintDensity.Select(0,this.txtPrintDensity.Text.Length);
					errorProvider1.SetError(this.txtPrintDensity, strMess);
					return;
				}
				if (this.txtPrintDensity.Text.Trim() == "")
				{
					e.Cancel = true;
					errorProvider1.SetError(this.txtPrintDensity, strErrMess);
				}
				else if (int.Parse(this.txtPrintDensity.Text) > 9 || int.Parse(this.txtPrintDensity.Text) <= 0)
				{
					// With MaxLength 1 the text is a single character, so this rejects "0" and
					// lets the digits 1 to 9 pass.
					e.Cancel = true;
					this.txtPrintDensity.Select(0,this.txtPrintDensity.Text.Length);
					errorProvider1.SetError(this.txtPrintDensity, strMess);
				}
			} 
			catch(Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);			
				ClientUtils.ShowErrorMessage(SlpErrCode.ERR_IGNORE, ResourceManage.GetString("MsgValNotNum"));
				// Clears the box after the error, as the other handlers do.
				this.txtPrintDensity.Text = "";
			}
		}

		/// <summary>
		/// Label Length
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">EventArgs</param>
		private void txtLabelLen_Validated(object sender, System.EventArgs e)
		{
			if (this.txtLabelLen.ReadOnly == true) return;
			errorProvider1.SetError(this.txtLabelLen, "" );
			if (IsNumeric(this.txtLabelLen.Text) == false)
			{
				if (IsNumeric2(this.txtLabelLen.Text) == true)
				{
					// An integer is taken as tenths of a mm, for example "605" becomes 60.5.
					double dT = (double)double.Parse(this.txtLabelLen.Text, nfi) / 10;
					// Resets the shared digit count to 1 before formatting.
					nfi.NumberDecimalDigits = 1;
					// For example 60.5 becomes "60.5".
					this.txtLabelLen.Text = String.Format("{0}", dT.ToString("N", nfi));
				}
			}
		}

		/// <summary>
		/// Label Length
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">CancelEventArgs</param>
		private void txtLabelLen_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try 
			{
				if (this.txtLabelLen.ReadOnly == true) return;
				if (this.txtLabelLen.Text.Trim() == "")
				{
					e.Cancel = true;
					// Shows the "enter data" text beside the box.
					errorProvider1.SetError(this.txtLabelLen, strErrMess);
				}
				else if (IsNumeric(this.txtLabelLen.Text) == false)
				{
					// Text such as "abc" is rejected here.
					if (IsNumeric2(this.txtLabelLen.Text) == false)
					{
						e.Cancel = true;
						this.txtLabelLen.Select(0,this.txtLabelLen.Text.Length);
						errorProvider1.SetError(this.txtLabelLen, strMess);
						return;
					}
					// The limit of 242.5 mm applies to both input forms. As tenths that is 2425,
					// which still fits in the MaxLength of 5.
					if (double.Parse(this.txtLabelLen.Text, nfi) / 10 > 242.5 || double.Parse(this.txtLabelLen.Text, nfi) / 10 < 0)
					{
						// For example "2426" gives 242.6, which is above the limit.
						e.Cancel = true;
						this.txtLabelLen.Select(0,this.txtLabelLen.Text.Length);
						errorProvider1.SetError(this.txtLabelLen, strMess);
					}
				}
				else if (double.Parse(this.txtLabelLen.Text, nfi) > 242.5 || double.Parse(this.txtLabelLen.Text, nfi) < 0)
				{
					// Decimal text is compared as typed, for example "242.6" is rejected.
					e.Cancel = true;
					this.txtLabelLen.Select(0,this.txtLabelLen.Text.Length);
					errorProvider1.SetError(this.txtLabelLen, strMess);
				}
			} 
			catch(Exception ex)
			{				
				SlpClient.m_EventLog.LogException(ex);			
				ClientUtils.ShowErrorMessage(SlpErrCode.ERR_IGNORE, ResourceManage.GetString("MsgValNotNum"));
				// The cleared box is reported as empty on its next validation.
				this.txtLabelLen.Text = "";
			}
		}

		/// <summary>
		/// Label Sensor Disance
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">EventArgs</param>
		private void txtLableSensor_Validated(object sender, System.EventArgs e)
		{
			if (this.txtLableSensor.ReadOnly == true) return;
			// Clears the error icon before reformatting.
			errorProvider1.SetError(this.txtLableSensor, "" );
			if (IsNumeric(this.txtLableSensor.Text) == false)
			{
				if (IsNumeric2(this.txtLableSensor.Text) == true)
				{
					// For example "123" becomes 12.3.
					double dT = (double)double.Parse(this.txtLableSensor.Text, nfi) / 10;
					nfi.NumberDecimalDigits = 1;
					// "N" with en-US and one digit gives "12.3".
					this.txtLableSensor.Text = String.Format("{0}", dT.ToString("N", nfi));
				}
			}
		}

		/// <summary>
		/// Label Sensor Disance
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">CancelEventArgs</param>
		private void txtLableSensor_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try 
			{
				if (this.txtLableSensor.ReadOnly == true) return;
				if (this.txtLableSensor.Text.Trim() == "")
				{
					e.Cancel = true;
					errorProvider1.SetError(this.txtLableSensor, strErrMess);
				}
				else if (IsNumeric(this.txtLableSensor.Text) == false)
				{
					if (IsNumeric2(this.txtLableSensor.Text) == false)
					{
						e.Cancel = true;
						this.txtLableSensor.Select(0,this.txtLableSensor.Text.Length);
						errorProvider1.SetError(this.txtLableSensor, strMess);
						return;
					}
					// The limit is 999.9 mm. An integer of up to 5 digits is read as tenths, for
					// example 9999 becomes 999.9.
					if (double.Parse(this.txtLableSensor.Text, nfi) / 10 > 999.9 || double.Parse(this.txtLableSensor.Text, nfi) / 10 < 0)
					{
						// For example "10000" gives 1000.0, which is above the limit.
						e.Cancel = true;
						this.txtLableSensor.Select(0,this.txtLableSensor.Text.Length);
						errorProvider1.SetError(this.txtLableSensor, strMess);
					}
				}
				else if (double.Parse(this.txtLableSensor.Text, nfi) > 999.9 || double.Parse(this.txtLableSensor.Text, nfi) < 0)
				{
					// Decimal text is compared as typed, for example "1000.5" is rejected, while
					// "999.9" fits the MaxLength of 5 and passes.
					e.Cancel = true;
					this.txtLableSensor.Select(0,this.txtLableSensor.Text.Length);
					errorProvider1.SetError(this.txtLableSensor, strMess);
				}
			} 
			catch(Exception ex)
			{				
				SlpClient.m_EventLog.LogException(ex);			
				ClientUtils.ShowErrorMessage(SlpErrCode.ERR_IGNORE, ResourceManage.GetString("MsgValNotNum"));
				this.txtLableSensor.Text = "";
			}
		}

		/// <summary>
		/// Peel Distance
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">EventArgs</param>
		private void txtPeerSensor_Validated(object sender, System.EventArgs e)
		{
			if (this.txtPeerSensor.ReadOnly == true) return;
			errorProvider1.SetError(this.txtPeerSensor, "" );
			if (IsNumeric(this.txtPeerSensor.Text) == false)
			{
				if (IsNumeric2(this.txtPeerSensor.Text) == true)
				{
					// For example "85" becomes 8.5.
					double dT = (double)double.Parse(this.txtPeerSensor.Text, nfi) / 10;
					nfi.NumberDecimalDigits = 1;
					this.txtPeerSensor.Text = String.Format("{0}", dT.ToString("N", nfi));
				}
			}
		}

		/// <summary>
		/// Peel Distance
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">CancelEventArgs</param>
		private void txtPeerSensor_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try 
			{
				if (this.txtPeerSensor.ReadOnly == true) return;
				if (this.txtPeerSensor.Text.Trim() == "")
				{
					e.Cancel = true;
					errorProvider1.SetError(this.txtPeerSensor, strErrMess);
				}
				else if (IsNumeric(this.txtPeerSensor.Text) == false)
				{
					if (IsNumeric2(this.txtPeerSensor.Text) == false)
					{
						e.Cancel = true;
						this.txtPeerSensor.Select(0,this.txtPeerSensor.Text.Length);
						errorProvider1.SetError(this.txtPeerSensor, strMess);
						return;
					}
					// The limit is 99.9 mm. As tenths, "999" is the highest value that fits in the
					// MaxLength of 4.
					if (double.Parse(this.txtPeerSensor.Text, nfi) / 10 > 99.9 || double.Parse(this.txtPeerSensor.Text, nfi) / 10 < 0)
					{
						// For example "1000", four characters, gives 100.0 and is rejected.
						e.Cancel = true;
						this.txtPeerSensor.Select(0,this.txtPeerSensor.Text.Length);
						errorProvider1.SetError(this.txtPeerSensor, strMess);
					}
				}
				else if (double.Parse(this.txtPeerSensor.Text, nfi) > 99.9 || double.Parse(this.txtPeerSensor.Text, nfi) < 0)
				{
					// Decimal text is compared as typed, for example "99.9" passes and "99.95"
					// cannot be typed within the MaxLength of 4.
					e.Cancel = true;
					this.txtPeerSensor.Select(0,this.txtPeerSensor.Text.Length);
					errorProvider1.SetError(this.txtPeerSensor, strMess);
				}
			} 
			catch(Exception ex)
			{				
				SlpClient.m_EventLog.LogException(ex);			
				ClientUtils.ShowErrorMessage(SlpErrCode.ERR_IGNORE, ResourceManage.GetString("MsgValNotNum"));
				this.txtPeerSensor.Text = "";
			}
		}

		/// <summary>
		/// Numeric
		/// </summary>
		/// <param name="sValue">sValue</param>
		/// <returns>if false=change to integer</returns>
		private bool IsNumeric(String sValue)
		{
			try 
			{
				// Returns true when the value has a fraction, or when its text differs from the
				// plain integer form. For example "12.5" and "012" give true, while "12" gives
				// false. Text that does not parse gives false.
				double val = double.Parse(sValue, nfi);
				// The cast drops the fraction, for example 12.5 becomes 12.
				int iPart = (int)val;
				String sValue2 = String.Format("{0}",iPart);
				double fPart = iPart;
				// A fraction, as in 12.5 against 12, marks the text as decimal.
				if (val != fPart) return true;

				// A trailing ".0" makes the text longer than the integer form, so "12.0" counts as
				// decimal and is not scaled by 10.
				if(sValue.Length == sValue2.Length) return false;
				// Text that parses to a whole number but is written longer also counts as decimal,
				// for example "1,234" parses to 1234 with en-US grouping and is not divided by 10.
				return true;
			} 
			catch 
			{
				// Unparseable text returns false, so callers then try IsNumeric2, which fails too.
				return false;
			}
		}

		/// <summary>
		/// numberic double
		/// </summary>
		/// <param name="sValue">sValue</param>
		/// <returns>if true is numberic</returns>
		private bool IsNumeric2(String sValue)
		{
			try 
			{
				// Any text that parses as an en-US number passes, including a value with a
				// thousands separator. An empty string fails.
				Convert.ToDouble(sValue, nfi);
				// Parsing succeeded. The parsed value itself is not kept.
				return true;
			} 
			catch 
			{
				return false;
			}
		}


	}
}
