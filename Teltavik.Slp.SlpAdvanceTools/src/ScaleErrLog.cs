/*
 * Shows the error logs of the connected scales in a form. A scale pane on the left shows the
 * scales as icons when viewFlg is true, or as a one-column list when it is false, and two detail
 * lists show the selected scale's communication errors and operation errors. Load reads the saved
 * view mode, fetches scale statuses and error logs through m_SlpClient, requests an
 * slpScaleOpReceive operation from the enabled scales that keep a log, fills the lists and starts
 * a ten-second timer that reloads the logs. Each refresh maps the selected index in the pane into
 * m_scaleStsList, then finds the log with the same m_nId in m_aScaleElog. The clear buttons clear
 * logs in the database, and for operation errors they first send INIT_ERRORLOG to the scales; the
 * view mode is saved again when the form closes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// m_SlpClient is a public field that Load reads at once, so it must be assigned before the
	/// form is shown; m_scaleStsList and m_aScaleElog are shared by every refresh and clear
	/// handler.
	/// </summary>
	public class ScaleErrLog : FormEx
	{
		public SlpClient m_SlpClient;
		/// <summary>
		/// Scale statuses in the order the scale pane shows them. A selected index from the pane is
		/// used directly as an index into this list, which is why RefreshScale refills it from the
		/// same pane.
		/// </summary>
		public SlpArrayList m_scaleStsList = new SlpArrayList();

		/// <summary>
		/// Error logs per scale, each with separate comms and operation entry lists and matched to
		/// statuses by m_nId. It stays null until Load fetches it, and the timer replaces it every
		/// tick.
		/// </summary>
		public SlpArrayList m_aScaleElog;

		/// <summary>
		/// True means icon view and IconSelectedIndices, false means list view and
		/// LstSelectedIndices; every handler branches on it. RefreshScaleIcon sets it to true and
		/// RefreshScaleLst sets it to false.
		/// </summary>
		public bool viewFlg;

		/// <summary>
		/// True when the setup contains a WPL5000 system type; the comms clear buttons are then
		/// enabled regardless of clear-log access.
		/// </summary>
		private bool bIncludeWPL5000;

		/// <summary>
		/// Column headings handed to the scale pane's list view; RefreshScaleLst appends the
		/// entries of aHead to it on each call.
		/// </summary>
		public System.Collections.ArrayList aColHead = new System.Collections.ArrayList();
		/// <summary>
		/// Holds a single width, which Load sets to the pane width minus 4.
		/// </summary>
		private System.Collections.ArrayList aColHeadWidth = new System.Collections.ArrayList();
		/// <summary>
		/// A single heading taken from resources, so the list view of the scale pane has one
		/// column, which holds scale names.
		/// </summary>
		public string[] aHead = {Resource.ResourceManage.GetString("columnHead0")};

		/// <summary>
		/// The title without the database-name suffix, kept so that the timer can rebuild "title -
		/// DB name" instead of appending to the text again.
		/// </summary>
		string thisTitle = "";

		/// <summary>
		/// A flag despite its name: true when the client supports CLEAR_ELOG. It stays true until
		/// Load queries the client, so the first RefreshEnable in Load runs as if access were
		/// granted.
		/// </summary>
		public bool nAccessLevel = true;

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.Splitter splitter3;
		private UI.WinControls.ButtonEx buttonClearAllCommError;
		private UI.WinControls.ButtonEx buttonClearAllOperationError;
		private ScaleStatusControlIView listViewScale;
		private UI.WinControls.LabelEx label1;
		private UI.WinControls.ListViewEx listCommsErrors;
		private System.Windows.Forms.ColumnHeader columnHeader8;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private UI.WinControls.LabelEx label2;
		private UI.WinControls.ListViewEx listScaleErrors;
		private System.Windows.Forms.ColumnHeader columnHeader9;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.ColumnHeader columnHeader7;
		private System.Windows.Forms.ColumnHeader columnHeader10;

		/// <summary>
		/// Drives the periodic log reload. Load configures and starts it, and the Closed handler
		/// disables it.
		/// </summary>
		private System.Windows.Forms.Timer tm = new System.Windows.Forms.Timer();

       private Teltavik.Slp.UI.WinControls.ButtonEx buttonClearOneComm;
       private Teltavik.Slp.UI.WinControls.ButtonEx buttonClearOneOper;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Heading texts for label2. The AC3000 text comes from resources; the standard text is the
		/// designer text that Load captures before RefreshOpErrors first writes label2.
		/// </summary>
		private string m_sAc3000ScaleOpErrorsText = "";
		private string m_sStdScaleOpErrorsText = "";

		/// <summary>
		/// Builds the controls, then localizes them. The designer texts of the controls and of both
		/// error-list columns are used as resource keys.
		/// </summary>
		public ScaleErrLog()
		{
			InitializeComponent();

			// Change Control Text
			Resource.ResourceManage.ChangeControlText(Controls);

			// Set Listview Columns
			foreach(System.Windows.Forms.ColumnHeader iColumnHeader in listCommsErrors.Columns)
			{
				// For example, the designer text "Last Occurred" is the key looked up, and the
				// returned string replaces it.
				iColumnHeader.Text = Resource.ResourceManage.GetString(iColumnHeader.Text);
			}

			foreach(System.Windows.Forms.ColumnHeader iColumnHeader in listScaleErrors.Columns)
			{
				iColumnHeader.Text = Resource.ResourceManage.GetString(iColumnHeader.Text);
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コード

        /// <summary>
        /// Lays out the form. The button panel docks to the bottom, the splitters and the scale
        /// pane sit at the sides, the two headings and the comms list stack at the top, and the
        /// operation list fills the remaining space. Docking runs in reverse of the Controls.Add
        /// order, so reordering those calls changes the layout. The "Plu No." column starts at
        /// width 0 and is widened in Load only when a WCL scale is present.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScaleErrLog));
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonClearOneOper = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.buttonClearOneComm = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.buttonClearAllOperationError = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.buttonClearAllCommError = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.splitter3 = new System.Windows.Forms.Splitter();
            this.listViewScale = new Teltavik.Slp.SlpAdvanceTools.ScaleStatusControlIView();
            this.label1 = new Teltavik.Slp.UI.WinControls.LabelEx();
            this.listCommsErrors = new Teltavik.Slp.UI.WinControls.ListViewEx();
            this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.label2 = new Teltavik.Slp.UI.WinControls.LabelEx();
            this.listScaleErrors = new Teltavik.Slp.UI.WinControls.ListViewEx();
            this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panel1.Controls.Add(this.buttonClearOneOper);
            this.panel1.Controls.Add(this.buttonClearOneComm);
            this.panel1.Controls.Add(this.buttonClearAllOperationError);
            this.panel1.Controls.Add(this.buttonClearAllCommError);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.panel1.Location = new System.Drawing.Point(0, 420);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(944, 51);
            this.panel1.TabIndex = 0;
            // 
            // buttonClearOneOper
            // 
            this.buttonClearOneOper.BackImage = null;
            this.buttonClearOneOper.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.DeleteOperatorError;
            this.buttonClearOneOper.Font = new System.Drawing.Font("Tahoma", 9F);
            this.buttonClearOneOper.Image = ((System.Drawing.Image)(resources.GetObject("buttonClearOneOper.Image")));
            this.buttonClearOneOper.Location = new System.Drawing.Point(346, 9);
            this.buttonClearOneOper.Name = "buttonClearOneOper";
            this.buttonClearOneOper.Size = new System.Drawing.Size(62, 30);
            this.buttonClearOneOper.TabIndex = 8;
            this.buttonClearOneOper.Text = "Clear Selected Scale O&per. Error";
            this.buttonClearOneOper.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonClearOneOper.UseVisualStyleBackColor = false;
            this.buttonClearOneOper.Click += new System.EventHandler(this.menuClearOp_Click);
            // 
            // buttonClearOneComm
            // 
            this.buttonClearOneComm.BackImage = null;
            this.buttonClearOneComm.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.DeleteCommsError;
            this.buttonClearOneComm.Font = new System.Drawing.Font("Tahoma", 9F);
            this.buttonClearOneComm.Image = ((System.Drawing.Image)(resources.GetObject("buttonClearOneComm.Image")));
            this.buttonClearOneComm.Location = new System.Drawing.Point(169, 9);
            this.buttonClearOneComm.Name = "buttonClearOneComm";
            this.buttonClearOneComm.Size = new System.Drawing.Size(62, 30);
            this.buttonClearOneComm.TabIndex = 7;
            this.buttonClearOneComm.Text = "Clear Selected Scale &Comms Error";
            this.buttonClearOneComm.UseVisualStyleBackColor = false;
            this.buttonClearOneComm.Click += new System.EventHandler(this.menuClearComms_Click);
            // 
            // buttonClearAllOperationError
            // 
            this.buttonClearAllOperationError.BackImage = null;
            this.buttonClearAllOperationError.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.DeleteAllOpError;
            this.buttonClearAllOperationError.Font = new System.Drawing.Font("Tahoma", 9F);
            this.buttonClearAllOperationError.Image = ((System.Drawing.Image)(resources.GetObject("buttonClearAllOperationError.Image")));
            this.buttonClearAllOperationError.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonClearAllOperationError.Location = new System.Drawing.Point(700, 9);
            this.buttonClearAllOperationError.Name = "buttonClearAllOperationError";
            this.buttonClearAllOperationError.Size = new System.Drawing.Size(62, 30);
            this.buttonClearAllOperationError.TabIndex = 6;
            this.buttonClearAllOperationError.Text = "Clear All  Scales &Oper. Errors";
            this.buttonClearAllOperationError.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonClearAllOperationError.UseVisualStyleBackColor = false;
            this.buttonClearAllOperationError.Click += new System.EventHandler(this.menuClearOpAll_Click);
            // 
            // buttonClearAllCommError
            // 
            this.buttonClearAllCommError.BackImage = null;
            this.buttonClearAllCommError.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.DeleteAllCommsError;
            this.buttonClearAllCommError.Font = new System.Drawing.Font("Tahoma", 9F);
            this.buttonClearAllCommError.Image = ((System.Drawing.Image)(resources.GetObject("buttonClearAllCommError.Image")));
            this.buttonClearAllCommError.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonClearAllCommError.Location = new System.Drawing.Point(523, 9);
            this.buttonClearAllCommError.Name = "buttonClearAllCommError";
            this.buttonClearAllCommError.Size = new System.Drawing.Size(62, 30);
            this.buttonClearAllCommError.TabIndex = 5;
            this.buttonClearAllCommError.Text = "Clear All Scales Co&mms Errors";
            this.buttonClearAllCommError.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonClearAllCommError.UseVisualStyleBackColor = false;
            this.buttonClearAllCommError.Click += new System.EventHandler(this.menuClearCommsAll_Click);
            // 
            // splitter1
            // 
            this.splitter1.Cursor = System.Windows.Forms.Cursors.Default;
            this.splitter1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.splitter1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.splitter1.Location = new System.Drawing.Point(0, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(14, 420);
            this.splitter1.TabIndex = 2;
            this.splitter1.TabStop = false;
            // 
            // splitter2
            // 
            this.splitter2.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.splitter2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.splitter2.Location = new System.Drawing.Point(14, 0);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(930, 7);
            this.splitter2.TabIndex = 5;
            this.splitter2.TabStop = false;
            // 
            // splitter3
            // 
            this.splitter3.Cursor = System.Windows.Forms.Cursors.Default;
            this.splitter3.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.splitter3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.splitter3.Location = new System.Drawing.Point(930, 7);
            this.splitter3.Name = "splitter3";
            this.splitter3.Size = new System.Drawing.Size(14, 413);
            this.splitter3.TabIndex = 24;
            this.splitter3.TabStop = false;
            // 
            // listViewScale
            // 
            this.listViewScale.AutoScroll = true;
            this.listViewScale.Dock = System.Windows.Forms.DockStyle.Left;
            this.listViewScale.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.listViewScale.GridLines = false;
            this.listViewScale.Location = new System.Drawing.Point(14, 7);
            this.listViewScale.MultiSelect = false;
            this.listViewScale.Name = "listViewScale";
            this.listViewScale.Size = new System.Drawing.Size(244, 413);
            this.listViewScale.TabIndex = 15;
            this.listViewScale.Click += new System.EventHandler(this.listViewScale_Click);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.RoyalBlue;
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.label1.Text = "Scale Communication Errors";
            this.label1.BaseColor = System.Drawing.Color.MidnightBlue;
            this.label1.KeynoteColor = System.Drawing.Color.MidnightBlue;
            this.label1.HighlightColor = System.Drawing.Color.AliceBlue;
            this.label1.ImageSize = new System.Drawing.Size(0, 0);
            this.label1.DrawPattern = Teltavik.Slp.UI.WinControls.LabelBase.DrawPatterns.Gradation5;
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(258, 7);
            this.label1.Name = "label1";
            this.label1.NormalMessage = null; 
            this.label1.Size = new System.Drawing.Size(672, 20);
            this.label1.TabIndex = 16;
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // listCommsErrors
            // 
            this.listCommsErrors.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader8,
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            this.listCommsErrors.Dock = System.Windows.Forms.DockStyle.Top;
            this.listCommsErrors.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.listCommsErrors.HideSelection = false;
            this.listCommsErrors.Location = new System.Drawing.Point(258, 27);
            this.listCommsErrors.Name = "listCommsErrors";
            this.listCommsErrors.Size = new System.Drawing.Size(672, 191);
            this.listCommsErrors.TabIndex = 17;
            this.listCommsErrors.UseCompatibleStateImageBehavior = false;
            this.listCommsErrors.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader8
            // 
            this.columnHeader8.Text = "Code";
            this.columnHeader8.Width = 73;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Last Occurred";
            this.columnHeader1.Width = 150;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Count";
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Data";
            this.columnHeader3.Width = 124;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Description";
            this.columnHeader4.Width = 399;

            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.RoyalBlue;
            this.label2.ForeColor = System.Drawing.SystemColors.Window;
            this.label2.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.label2.Text = "Scale Operation Errors";
            this.label2.BaseColor = System.Drawing.Color.MidnightBlue;
            this.label2.KeynoteColor = System.Drawing.Color.MidnightBlue;
            this.label2.HighlightColor = System.Drawing.Color.AliceBlue;
            this.label2.ImageSize = new System.Drawing.Size(0, 0);
            this.label2.DrawPattern = Teltavik.Slp.UI.WinControls.LabelBase.DrawPatterns.Gradation5;

            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Location = new System.Drawing.Point(258, 218);
            this.label2.Name = "label2";
            this.label2.NormalMessage = null;
            this.label2.Size = new System.Drawing.Size(672, 20);
            this.label2.TabIndex = 18;
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // listScaleErrors
            // 
            this.listScaleErrors.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader9,
            this.columnHeader5,
            this.columnHeader6,
            this.columnHeader10,
            this.columnHeader7});
            this.listScaleErrors.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listScaleErrors.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.listScaleErrors.HideSelection = false;
            this.listScaleErrors.Location = new System.Drawing.Point(258, 238);
            this.listScaleErrors.Name = "listScaleErrors";
            this.listScaleErrors.Size = new System.Drawing.Size(672, 182);
            this.listScaleErrors.TabIndex = 23;
            this.listScaleErrors.UseCompatibleStateImageBehavior = false;
            this.listScaleErrors.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader9
            // 
            this.columnHeader9.Text = "Code";
            this.columnHeader9.Width = 45;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Last Occurred";
            this.columnHeader5.Width = 150;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "Count";
            // 
            // columnHeader10
            // 
            this.columnHeader10.Text = "Plu No.";
            this.columnHeader10.Width = 0;
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "Description";
            this.columnHeader7.Width = 458;
            // 
            // ScaleErrLog
            // 
			this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(944, 471);
            this.Controls.Add(this.listScaleErrors);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.listCommsErrors);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.listViewScale);
            this.Controls.Add(this.splitter3);
            this.Controls.Add(this.splitter2);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panel1);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = new System.Drawing.Point(5, 20);
            this.MaximizeBox = false;
            this.Name = "ScaleErrLog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Scale Error Log";
            this.Activated += new System.EventHandler(this.ScaleErrLog_Activated);
            this.Closed += new System.EventHandler(this.ScaleErrLog_Closed);
            this.Load += new System.EventHandler(this.ScaleErrorLog_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

		/// <summary>
		/// アイコン・リスト真偽値
		/// </summary>
		public void RefreshScaleIcon()
		{
			// Redraws the pane's icons and marks icon mode as the current mode, which all later
			// handlers use to choose their selection source.
			listViewScale.RefreshScaleStatusIcon();
			viewFlg=true;
		}

		// ***＜v8.04-90＞***
		/// <summary>
		/// アイコン・リストビュー　リストに表示
		/// </summary>
		public void RefreshScaleLst()
		{
			// Builds a grid with one row per scale and one column per aHead entry; only column 0,
			// the scale name, is filled.
			int nHeadIdx=aHead.Length;
			foreach(string sHead in aHead)
				aColHead.Add(sHead);

			string[,] aSubItem = new string[m_scaleStsList.Count, nHeadIdx];

			int nRowIdx = 0;
			for(nRowIdx=0; nRowIdx<m_scaleStsList.Count; nRowIdx++)
			{
				// A failed cast for a row is ignored, and that row's cell stays null.
				try
				{
					SlpScaleSts Sts=(SlpScaleSts)m_scaleStsList[nRowIdx];
					aSubItem[nRowIdx,0]=Sts.m_sName;
				}
				catch{}
			}
			listViewScale.RefreshScaleStatusLst(nHeadIdx,aColHead,aSubItem,0,0);
			// Marks list mode as the current mode.
			viewFlg=false;
		}

		/// <summary>
		/// Commsへのエラーコード・リストを表示。
		/// </summary>
		void RefreshCommsErrors()
		{
			// Both branches build the rows the same way and differ only in where the selected
			// index comes from. With zero or several scales selected, the method returns before
			// Clear, so the previous rows stay on screen.
			if(viewFlg)
			{ 
				if(listViewScale.IconSelectedIndices.Count!=1)
					return;
				try
				{
					// One array is reused for every row. ListViewItem builds its sub-items from
					// the strings when it is constructed, so later rows do not alter rows already
					// added.
					string[] aStr = new string[5];
					listCommsErrors.Items.Clear();
					// Every log whose id matches contributes rows; the search over m_aScaleElog is
					// linear and does not stop at the first match.
					SlpScaleSts Sts=(SlpScaleSts)m_scaleStsList[listViewScale.IconSelectedIndices[0]];
					foreach(SlpScaleElog elog in m_aScaleElog)
					{
						if(elog.m_nId==Sts.m_nId)
						{
							foreach(SlpScaleElogEntry logentry in elog.m_aCommsErrors)
							{
								aStr[0]= logentry.m_nErrorId.ToString();
								// Date and time in the current culture's short formats, joined by
								// a space.
								aStr[1]= logentry.m_dtLastEvent.ToShortDateString()
									+" "+logentry.m_dtLastEvent.ToShortTimeString();
								aStr[2]= logentry.m_nCount.ToString();
								// Table ids of 200 and above are not database tables. The code
								// subtracts 200 and uses the name of that SlpNonDbScaleOp value as
								// a resource key, so id 203 yields the name of enum value 3. Ids
								// below 200 are named as product or data tables, depending on
								// m_bIsProdTable.
								if(logentry.m_nTableId >= 200)
								{
									//Used in Counter Data test & System Clock read/setting & Prod.No. update
									aStr[3]= Resource.ResourceManage.GetString((Enum.GetName(typeof(SlpNonDbScaleOp),
										(logentry.m_nTableId - 200))));
								}
								else if(logentry.m_bIsProdTable)
								{
									aStr[3]= SlpUtils.GetSlpProdTableName((SlpProdTableId)(logentry.m_nTableId));
								}
								else
								{
									aStr[3]= SlpUtils.GetSlpDataTableName((SlpDataTableId)(logentry.m_nTableId));
								}
								aStr[4]= SlpUtils.GetScaleCommsErrorString(logentry.m_nErrorId);
								// A nonzero item id is appended to the description through the
								// CommsErrorInvalidColumnId format string.
								if(logentry.m_nErrorItemId!=0)
								{
									aStr[4]+=string.Format(Resource.ResourceManage.GetString("CommsErrorInvalidColumnId"), logentry.m_nErrorItemId.ToString());
								}
								listCommsErrors.Items.Add(new ListViewItem(aStr));
							}
						}
					}
				}
				catch(Exception ex)
				{
					// Any exception in the fill is logged and shown as InternalSoftError instead
					// of leaving the event handler. This includes one thrown by a null
					// m_aScaleElog.
					SlpClient.m_EventLog.LogException(ex);
					ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
				}
			}
			else
			{
				// List-view branch: the same fill, indexed by LstSelectedIndices.
				if(listViewScale.LstSelectedIndices.Count!=1)
					return;
				try
				{
					string[] aStr = new string[5];
					listCommsErrors.Items.Clear();
					SlpScaleSts Sts=(SlpScaleSts)m_scaleStsList[listViewScale.LstSelectedIndices[0]];
					foreach(SlpScaleElog elog in m_aScaleElog)
					{
						if(elog.m_nId==Sts.m_nId)
						{
							foreach(SlpScaleElogEntry logentry in elog.m_aCommsErrors)
							{
								aStr[0]= logentry.m_nErrorId.ToString();
								aStr[1]= logentry.m_dtLastEvent.ToShortDateString()
									+" "+logentry.m_dtLastEvent.ToShortTimeString();
								aStr[2]= logentry.m_nCount.ToString();
								if(logentry.m_nTableId >= 200)
								{
									aStr[3]= Resource.ResourceManage.GetString((Enum.GetName(typeof(SlpNonDbScaleOp),
										(logentry.m_nTableId - 200))));
								}
								else if(logentry.m_bIsProdTable)
								{
									aStr[3]= SlpUtils.GetSlpProdTableName((SlpProdTableId)(logentry.m_nTableId));
								}
								else
								{
									aStr[3]= SlpUtils.GetSlpDataTableName((SlpDataTableId)(logentry.m_nTableId));
								}
								//OS更新エラー(220) ***1.05***
								if(logentry.m_nTableId == 220)
								{
									// Table id 220 gets its own description texts. Error 16 and
									// error 19 each have a resource string, any other code shows
									// TitleUnknown, and no item-id suffix is added.
									switch(logentry.m_nErrorId)
									{
										case 16: aStr[4]= Resource.ResourceManage.GetString("OSUpdateError16");
											break;
										case 19: aStr[4]= Resource.ResourceManage.GetString("OSUpdateError19");
											break;
										default: aStr[4]= Resource.ResourceManage.GetString("TitleUnknown");
											break;
									}
								}
								else
                                { 
									aStr[4]= SlpUtils.GetScaleCommsErrorString(logentry.m_nErrorId);
									if(logentry.m_nErrorItemId!=0)
									{
										aStr[4]+=string.Format(Resource.ResourceManage.GetString("CommsErrorInvalidColumnId"), logentry.m_nErrorItemId.ToString());
									}
								}
								listCommsErrors.Items.Add(new ListViewItem(aStr));
							}
						}
					}
				}
				catch(Exception ex)
				{
					SlpClient.m_EventLog.LogException(ex);
					ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
				}
			}
		}

		// According to the type, call scale status
		/// <summary>
		/// Display oparation error code at list view.
		/// </summary>
		void RefreshOpErrors()
		{
			// Before filling, the layout is reset to two panes and then adjusted to the model of
			// the selected scale. An early return for a model therefore leaves the layout that
			// model needs.
			if(viewFlg)
			{ 
				if(listViewScale.IconSelectedIndices.Count!=1)
					return;
				try
				{
					string[] aStr = new string[5];
					listScaleErrors.Items.Clear();
					SlpScaleSts Sts=(SlpScaleSts)m_scaleStsList[listViewScale.IconSelectedIndices[0]];

					//Sigel Stand Mode
					label2.Visible = true;
					listScaleErrors.Visible = true;
					// Restores the designer size and top docking. Each Anchor write replaces the
					// previous one, and the Dock assignment that follows governs positioning.
					listCommsErrors.Size = new System.Drawing.Size(672,191);
					listCommsErrors.Anchor = AnchorStyles.None;
					listCommsErrors.Anchor = AnchorStyles.Top;//
					listCommsErrors.Anchor = AnchorStyles.Left;//
					listCommsErrors.Dock = DockStyle.Top;

					// AC3030s: the operation pane is hidden, and the comms list fills the space
					// (height 386 instead of 191). The method returns without listing anything.
					if(Sts.m_nModel == SlpScaleModel.AC3030s)
					{
						label2.Visible = false;

						listScaleErrors.Visible = false;
						listCommsErrors.Size = new System.Drawing.Size(672,386);
						listCommsErrors.Anchor = AnchorStyles.Bottom;//
						listCommsErrors.Dock = DockStyle.Fill;//

						return;
					}
					else if(Sts.m_nModel == SlpScaleModel.AC3000)
					{
						// AC3000: only the heading changes. The operation list stays empty because
						// it was cleared above.
						label2.Text = m_sAc3000ScaleOpErrorsText;
						return;
					}
					else
					{
						label2.Text = m_sStdScaleOpErrorsText;
					}
					// The break below stops at the first log with a matching id.
					foreach(SlpScaleElog elog in m_aScaleElog)
					{
						if(elog.m_nId==Sts.m_nId)
						{
							foreach(SlpScaleElogEntry logentry in elog.m_aScaleErrors)
							{
								// WCL models show the full timestamp, the entry's table id in the
								// "Plu No." column and the message stored in the entry. Other
								// models show only the date, and their description is looked up by
								// error code.
								if((Sts.m_nModel == SlpScaleModel.WCL2011) ||
									(Sts.m_nModel == SlpScaleModel.WCL2151) ||
									(Sts.m_nModel == SlpScaleModel.WCL2311) ||
									(Sts.m_nModel == SlpScaleModel.WCL3311) ||
									(Sts.m_nModel == SlpScaleModel.WCL3411) ||
									(Sts.m_nModel == SlpScaleModel.WCL3610))
								{
									aStr[0]= logentry.m_nErrorId.ToString();
									aStr[1]= logentry.m_dtLastEvent.ToString();
									aStr[2]= logentry.m_nCount.ToString();
									aStr[3]= logentry.m_nTableId.ToString();
									aStr[4]= logentry.m_sErrorMsg;
									listScaleErrors.Items.Add(new ListViewItem(aStr));
								}
								else
								{
									aStr[0]= logentry.m_nErrorId.ToString();
									aStr[1]= logentry.m_dtLastEvent.ToShortDateString();
									aStr[2]= logentry.m_nCount.ToString();
									aStr[4]= SlpUtils.GetScaleErrorString(logentry.m_nErrorId);
									listScaleErrors.Items.Add(new ListViewItem(aStr));
								}
								
							}
							break;
						}
					}
				}
				catch(Exception ex)
				{
					SlpClient.m_EventLog.LogException(ex);
					ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
				}
			}
			else
			{
				// List-view branch. It runs the same steps as the icon branch, with the anchor
				// reset done before the visibility reset.
				if(listViewScale.LstSelectedIndices.Count!=1)
					return;
				try
				{
					string[] aStr = new string[5];
					listScaleErrors.Items.Clear();
					SlpScaleSts Sts=(SlpScaleSts)m_scaleStsList[listViewScale.LstSelectedIndices[0]];
					listCommsErrors.Anchor = AnchorStyles.None;
					listCommsErrors.Anchor = AnchorStyles.Top;//
					listCommsErrors.Anchor = AnchorStyles.Left;//
					listCommsErrors.Dock = DockStyle.Top;

					//Sigel Stand Mode
					label2.Visible = true;
					listScaleErrors.Visible = true;
					listCommsErrors.Size = new System.Drawing.Size(672,191);
					if(Sts.m_nModel == SlpScaleModel.AC3030s)
					{
						label2.Visible = false;

						listScaleErrors.Visible = false;
						listCommsErrors.Size = new System.Drawing.Size(672,386);
						listCommsErrors.Anchor = AnchorStyles.Bottom;//
						listCommsErrors.Dock = DockStyle.Fill;//

						return;
					}
					else if(Sts.m_nModel == SlpScaleModel.AC3000)
					{
						label2.Text = m_sAc3000ScaleOpErrorsText;
						return;
					}
					else
					{
						label2.Text = m_sStdScaleOpErrorsText;
					}

					foreach(SlpScaleElog elog in m_aScaleElog)
					{
						if(elog.m_nId==Sts.m_nId)
						{
							foreach(SlpScaleElogEntry logentry in elog.m_aScaleErrors)
							{
								if((Sts.m_nModel == SlpScaleModel.WCL2011) ||
									(Sts.m_nModel == SlpScaleModel.WCL2151) ||
									(Sts.m_nModel == SlpScaleModel.WCL2311) ||
									(Sts.m_nModel == SlpScaleModel.WCL3311) ||
									(Sts.m_nModel == SlpScaleModel.WCL3411) ||
									(Sts.m_nModel == SlpScaleModel.WCL3610))
								{
									aStr[0]= logentry.m_nErrorId.ToString();
									aStr[1]= logentry.m_dtLastEvent.ToString();
									aStr[2]= logentry.m_nCount.ToString();
									aStr[3]= logentry.m_nTableId.ToString();
									aStr[4]= logentry.m_sErrorMsg;
									listScaleErrors.Items.Add(new ListViewItem(aStr));
								}
								else
								{
									aStr[0]= logentry.m_nErrorId.ToString();
									aStr[1]= logentry.m_dtLastEvent.ToShortDateString();
									aStr[2]= logentry.m_nCount.ToString();
									aStr[4]= SlpUtils.GetScaleErrorString(logentry.m_nErrorId);
									listScaleErrors.Items.Add(new ListViewItem(aStr));
								}
								
		
							}
							break;
						}
					}
				}
				catch(Exception ex)
				{
					SlpClient.m_EventLog.LogException(ex);
					ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
				}
			}
		}

		// Check if scale supports error log or not
		public static bool IsScaleSupportsElog(SlpScaleModel nModel)
		{
			// Returns false for AC3000, Network, FTP, MONO and AC3030s, and true for every other
			// model value.
			return nModel != SlpScaleModel.AC3000 &&  
				nModel != SlpScaleModel.Network &&
				nModel != SlpScaleModel.FTP &&
				nModel != SlpScaleModel.MONO &&
				nModel != SlpScaleModel.AC3030s;
		}

		/// <summary>
		/// Clear All button.
		/// </summary>
		private void RefreshEnable()
		{
			// Recomputes three of the four clear buttons from the current selection.
			// buttonClearAllCommError keeps the state that Load gave it.
			if(viewFlg)
			{
				SlpScaleSts Sts=null;
				// The first selected index is used whenever any scale is selected, not only when
				// exactly one is.
				if(listViewScale.IconSelectedIndices.Count!=0)
					Sts=(SlpScaleSts)m_scaleStsList[listViewScale.IconSelectedIndices[0]];

				//If at least one scale is enabled, than enable "Clear All Scales.." menu.
				bool bEnableForAllScale = false;
				foreach(SlpScaleSts aScaleSts in m_scaleStsList)
				{
					if(aScaleSts.m_bIsEnabled &&
						IsScaleSupportsElog(aScaleSts.m_nModel))
					{
						bEnableForAllScale = true;
						break;
					}
				}

				// With access, clearing one scale's comms errors needs a selection, and clearing
				// one scale's operation errors needs a selected scale that keeps a log. Clearing
				// all operation errors also needs at least one enabled scale with a log. For
				// example, selecting an AC3000 disables both operation buttons even when an
				// enabled WCL2011 exists.
				if(nAccessLevel)
				{
					buttonClearOneComm.Enabled = (Sts!=null);
					buttonClearAllOperationError.Enabled = bEnableForAllScale &&
						(Sts!=null)  && 
						IsScaleSupportsElog(Sts.m_nModel);
					buttonClearOneOper.Enabled = (Sts!=null) && 
						IsScaleSupportsElog(Sts.m_nModel);
				}
				else
				{
					buttonClearOneComm.Enabled = false;
					buttonClearAllOperationError.Enabled = false;
					buttonClearOneOper.Enabled = false;
				}

				//WPL5000 Special
				if(bIncludeWPL5000)
				{
					// This is applied after the access check, so with a WPL5000 in the setup the
					// single comms clear follows the selection even without CLEAR_ELOG access.
					buttonClearOneComm.Enabled = (Sts!=null);
				}
			}
			else
			{
				// List-view branch, with the same rules applied to LstSelectedIndices.
				SlpScaleSts Sts=null;
				if(listViewScale.LstSelectedIndices.Count!=0)
					Sts=(SlpScaleSts)m_scaleStsList[listViewScale.LstSelectedIndices[0]];
				//If at least one scale is enabled, than enable "Clear All Scales.." menu.
				bool bEnableForAllScale = false;
				foreach(SlpScaleSts aScaleSts in m_scaleStsList)
				{
					if(aScaleSts.m_bIsEnabled &&
						IsScaleSupportsElog(aScaleSts.m_nModel))
					{
						bEnableForAllScale = true;
						break;
					}
				}

				if(nAccessLevel)
				{
					buttonClearOneComm.Enabled = (Sts!=null);
					buttonClearAllOperationError.Enabled = bEnableForAllScale &&
						(Sts!=null) &&
						IsScaleSupportsElog(Sts.m_nModel);
					buttonClearOneOper.Enabled = (Sts!=null) && 
						IsScaleSupportsElog(Sts.m_nModel);
				}
				else
				{
					buttonClearOneComm.Enabled = false;
					buttonClearAllOperationError.Enabled = false;
					buttonClearOneOper.Enabled = false;
				}

				//WPL5000 Special
				if(bIncludeWPL5000)
				{
					buttonClearOneComm.Enabled = (Sts!=null);
				}
			}
		}

		/// <summary>
		/// リストビュー全体
		/// </summary>
		public void RefreshScale()
		{
			// Replaces m_scaleStsList with the pane's current list, then redraws in the current
			// mode. This keeps the selected indices and the status list aligned.
			listViewScale.GetScaleList(out m_scaleStsList);

            if (viewFlg)
			{
				RefreshScaleIcon();
			}
			else
			{
				RefreshScaleLst();
			}
		}

		// Add operation support
		private void ScaleErrorLog_Load(object sender, System.EventArgs e)
		{
            // ***＜v8.04-90＞***
            if (m_SlpClient.GetUserProperty("ScaleErrorLogViewFlg") == "Y")
			{
				// Only the exact value "Y" selects icon view; any other value falls through to
				// list view.
				viewFlg=true;
			}
			else //null or "N"
			{
				viewFlg=false;
			}

			// The pane needs the client before it can return the scale list.
			listViewScale.m_SlpClient=m_SlpClient;
			listViewScale.GetScaleList(out m_scaleStsList);

			// ***＜v8.01-35＞***
			// Get ListView width
			Size list_size = listViewScale.Size;
			// One column sized to fit the pane: a pane width of 244 gives a column width of 240.
			int nWidth=list_size.Width - 4;
			aColHeadWidth.Add(nWidth);
			
			listViewScale.SetColWidths(aColHeadWidth);

			SlpArrayList aIds = new SlpArrayList();
			SlpArrayList aCmds = new SlpArrayList();

			// "Plu No." of Error list is visible on label check scales
			foreach(SlpScaleSts aScaleSts in m_scaleStsList)
			{
				if((aScaleSts.m_nModel == SlpScaleModel.WCL2011 ) || //wclの場合
					(aScaleSts.m_nModel == SlpScaleModel.WCL2151 ) || // plu no. shoud be printed.
					(aScaleSts.m_nModel == SlpScaleModel.WCL2311 ) ||
					(aScaleSts.m_nModel == SlpScaleModel.WCL3311 ) ||
					(aScaleSts.m_nModel == SlpScaleModel.WCL3411 ) ||
					(aScaleSts.m_nModel == SlpScaleModel.WCL3610))
				{
					// A single WCL scale anywhere in the list widens the "Plu No." column to 60
					// for the whole form.
					columnHeader10.Width=60;
				}
			}
			
			foreach(SlpScaleSts aScaleSts in m_scaleStsList)
			{
				// Support for new models
				if(aScaleSts.m_bIsEnabled && ScaleErrLog.IsScaleSupportsElog(aScaleSts.m_nModel))
				{
					// Only enabled scales that keep a log are asked to report their error counts.
					aIds.Add(aScaleSts.m_nId);
				}
			}

			if(aIds.Count>0)
			{
				// Get current scale error count
				aCmds.Add(new SlpScaleCmd(SlpScaleOp.slpScaleOpReceive, 2, 0L, 0L));

				int nRequestId;
				// The request id is not used after this call.
				m_SlpClient.RequestScaleOp(aIds, aCmds, out nRequestId);
			}
			
			// Load fresh scale error log lists from the database
			m_SlpClient.GetScaleElogList(out m_aScaleElog);

			// Get the scale status and comms status lists
			RefreshScale();

			// Must come after RefreshScale and before RefreshOpErrors, which overwrites
			// label2.Text. Reversing the order would store the heading after it was replaced, or
			// an empty string.
			m_sStdScaleOpErrorsText = label2.Text;
			m_sAc3000ScaleOpErrorsText = Teltavik.Slp.Resource.ResourceManage.GetString("TitleAc3000ScaleOpErrors");

			// Show the comms and ops logs for the first scale in the list
			RefreshCommsErrors();
			RefreshOpErrors();

			// Enable/disable button according to the "EnableElog" select box
			RefreshEnable();

			// Support for "Clear Logs" operation and "Clear All Logs" 
			// operation for standalone and module security.
			nAccessLevel=m_SlpClient.IsOperationSupported(SlpOperationId.CLEAR_ELOG);
			// These settings overwrite the states RefreshEnable just computed, including the
			// all-comms button. They remain until a click on the scale pane calls RefreshEnable
			// again.
			if(nAccessLevel)
			{
				buttonClearOneComm.Enabled=true; 
				buttonClearOneOper.Enabled=true;
				buttonClearAllCommError.Enabled=true; 
				buttonClearAllOperationError.Enabled=true;
			}
			else
			{
				buttonClearOneComm.Enabled=false;
				buttonClearOneOper.Enabled=false;
				buttonClearAllCommError.Enabled=false;
				buttonClearAllOperationError.Enabled=false;
			}

			//WPL5000試験機関設定
			bIncludeWPL5000=SlpApp.theApp.theSetup.SysTypeExist(SlpScaleModel.WPL5000);
			// With a WPL5000 in the setup, both comms clear buttons are enabled even when access
			// was denied above.
			if(bIncludeWPL5000)
			{
				buttonClearOneComm.Enabled=true; 
				buttonClearAllCommError.Enabled=true; 
			}

			// The timer is disabled while it is configured; 10000 ms gives one tick every ten
			// seconds.
			tm.Enabled =false;
			tm.Interval = 10000;
			tm.Tick +=new EventHandler(timerun);
			tm.Enabled = true;
			// The bare title is saved before the database name is appended, so the timer can
			// rebuild it.
			thisTitle= Text;
			Text+=" - "+m_SlpClient.GetDBName;
		}

		/// <summary>
		/// タイマー設定
		/// </summary>
		void timerun(object sender,EventArgs e)
		{
			// Each tick fetches the whole log list again and redraws both detail lists for the
			// current selection. The scale pane and the button states are not refreshed here.
			m_SlpClient.GetScaleElogList(out m_aScaleElog);
			// The title is rebuilt from the saved base text rather than appended to, so the suffix
			// appears only once.
			Text=thisTitle+" - "+m_SlpClient.GetDBName;
			RefreshCommsErrors();
			RefreshOpErrors();
		}

		private void menuClearCommsAll_Click(object sender, System.EventArgs e)
		{
			// ***＜v8.01-35＞***
			if(viewFlg)
			{
				// A scale id of -1 is passed, as in every all-scales clear in this form. Setting
				// only the first flag selects comms errors; the operation clears set the second
				// flag instead.
				SlpErrCode nRtn=m_SlpClient.ClearScaleElog(-1, true, false, false);
				if(nRtn==SlpErrCode.ERR_NONE)
				{
					// Update the item lists to reflect the change
					foreach(SlpScaleElog aElog in m_aScaleElog)
					{
						// The local lists are emptied to match the database without fetching them
						// again. Alarm flags are reset so the redraw shows no alarm state.
						aElog.m_aCommsErrors.Clear();
					}
					foreach(SlpScaleSts aSts in m_scaleStsList)
					{
						aSts.m_bHasAlarm=false;
					}
					RefreshScaleIcon();
					RefreshCommsErrors();
				}
				else
				{
					ClientUtils.ShowErrorMessage(nRtn);
				}

				//Log Mod	
				for(int nStsId = 0; nStsId < listViewScale.m_scaleStsListIcon.Count; nStsId++)
				{
					SlpScaleSts Sts=(SlpScaleSts)listViewScale.m_scaleStsListIcon[nStsId];
					string strScaleLog;
					strScaleLog = "Cleared error log on scale \"";
					strScaleLog = strScaleLog + Sts.m_sName.ToString() + "\" ";
					strScaleLog = strScaleLog + "(ID=" + Sts.m_nId.ToString() + ")";
					SlpClient.m_EventLog.LogAppEvent(0, strScaleLog);
				}
			}
			else
			{
				SlpErrCode nRtn=m_SlpClient.ClearScaleElog(-1, true, false, false);
				if(nRtn==SlpErrCode.ERR_NONE)
				{
					// Update the item lists to reflect the change
					foreach(SlpScaleElog aElog in m_aScaleElog)
					{
						aElog.m_aCommsErrors.Clear();
					}
					foreach(SlpScaleSts aSts in m_scaleStsList)
					{
						aSts.m_bHasAlarm=false;
					}
					RefreshScaleLst();
					RefreshCommsErrors();
				}
				else
				{
					ClientUtils.ShowErrorMessage(nRtn);
				}
				//Log Mod	
				for(int nStsId = 0; nStsId < listViewScale.m_scaleStsListLst.Count; nStsId++)
				{
					SlpScaleSts Sts=(SlpScaleSts)listViewScale.m_scaleStsListLst[nStsId];
					string strScaleLog;
					strScaleLog = "Cleared error log on scale \"";
					strScaleLog = strScaleLog + Sts.m_sName.ToString() + "\" ";
					strScaleLog = strScaleLog + "(ID=" + Sts.m_nId.ToString() + ")";
					SlpClient.m_EventLog.LogAppEvent(0, strScaleLog);
				}
			}
		}

		private void menuClearComms_Click(object sender, System.EventArgs e)
		{
			// ***＜v8.01-35＞***
			if(viewFlg)
			{ 
				if(listViewScale.IconSelectedIndices.Count!=1)
					return;
				// The event is logged before the result is checked, so an attempted clear is
				// recorded even when it fails.
				SlpScaleSts Sts=(SlpScaleSts)m_scaleStsList[listViewScale.IconSelectedIndices[0]];
				SlpErrCode nRtn=m_SlpClient.ClearScaleElog(Sts.m_nId, true, false, false);
				//Log Mod	
				string strScaleLog;
				strScaleLog = "Cleared error log on scale \"";
				strScaleLog = strScaleLog + Sts.m_sName.ToString() + "\" ";
				strScaleLog = strScaleLog + "(ID=" + Sts.m_nId.ToString() + ")";
				SlpClient.m_EventLog.LogAppEvent(0, strScaleLog);
				
				if(nRtn==SlpErrCode.ERR_NONE)
				{
					// Update the item lists to reflect the change
					foreach(SlpScaleElog elog in m_aScaleElog)
					{
						// The alarm flag and the view are updated only if a log with this id
						// exists locally. Otherwise the screen stays unchanged until the next
						// timer tick reloads the logs.
						if(elog.m_nId==Sts.m_nId)		//FULLID
						{
							Sts.m_bHasAlarm=false;
							elog.m_aCommsErrors.Clear();
							RefreshScaleIcon();
							RefreshCommsErrors();
							return;
						}
					}
				}
				else
				{
					ClientUtils.ShowErrorMessage(nRtn);
					return;
				}
			}
			else
			{
				if(listViewScale.LstSelectedIndices.Count!=1)
					return;
				// List-view branch. It runs the same steps, and on failure it shows the error
				// without an explicit return.
				SlpScaleSts Sts=(SlpScaleSts)m_scaleStsList[listViewScale.LstSelectedIndices[0]];
				SlpErrCode nRtn=m_SlpClient.ClearScaleElog(Sts.m_nId, true, false, false);
				string strScaleLog;
				strScaleLog = "Cleared error log on scale \"";
				strScaleLog = strScaleLog + Sts.m_sName.ToString() + "\" ";
				strScaleLog = strScaleLog + "(ID=" + Sts.m_nId.ToString() + ")";
				SlpClient.m_EventLog.LogAppEvent(0, strScaleLog);
				
				if(nRtn==SlpErrCode.ERR_NONE)
				{
					// Update the item lists to reflect the change
					foreach(SlpScaleElog elog in m_aScaleElog)
					{
						if(elog.m_nId==Sts.m_nId)		//FULLID
						{
							Sts.m_bHasAlarm=false;
							elog.m_aCommsErrors.Clear();
							RefreshScaleLst();
							RefreshCommsErrors();
							return;
						}
					}
				}
				else
				{
					ClientUtils.ShowErrorMessage(nRtn);
				}
			}
		}

		private void menuClearOpAll_Click(object sender, System.EventArgs e)
		{
			// ***＜v8.01-35＞***
			int requestId;
			// The same INIT_ERRORLOG command goes to every scale chosen below.
			SlpArrayList cmds = new SlpArrayList();
			// Clear error log of scale
			cmds.Add(new SlpScaleCmd(SlpScaleOp.INIT_ERRORLOG, 2, 0L, 0L));

			// Clear operation error logs for the enabled scales
			SlpArrayList physicalIds = new SlpArrayList();
			for(int nStsIdx = 0; nStsIdx < m_scaleStsList.Count; nStsIdx++)
			{
				if(((SlpScaleSts)(m_scaleStsList[nStsIdx])).m_bIsEnabled)	 
				{	//Enabled?
					// This filter excludes only MONO and Network, so enabled AC3000, FTP and
					// AC3030s scales, which IsScaleSupportsElog rejects, still receive the
					// command.
					if(((SlpScaleSts)(m_scaleStsList[nStsIdx])).m_nModel != SlpScaleModel.MONO &&
						((SlpScaleSts)(m_scaleStsList[nStsIdx])).m_nModel != SlpScaleModel.Network)
					{
						physicalIds.Add(((SlpScaleSts)(m_scaleStsList[nStsIdx])).m_nId);
					}
				}
			}
			
			//Send command
			if(m_SlpClient.RequestScaleOp(physicalIds, cmds, out requestId)==SlpErrCode.ERR_NONE)
			{
				// Show progress dialog
				new ScaleCommsProgress() { m_nRequestId = requestId, m_SlpClient = m_SlpClient }.ShowDialog();
			}
			// Clear operation error logs regardless of command success or not
			// Clear error log from database
			SlpErrCode nRtn=m_SlpClient.ClearScaleElog(-1, false, true, false);
			// On success, every local operation list is emptied. The scale pane is not redrawn
			// because operation clears do not touch m_bHasAlarm.
			if(nRtn==SlpErrCode.ERR_NONE)
			{
				// Update the item lists to reflect the change
				foreach(SlpScaleElog elog in m_aScaleElog)
				{
					elog.m_aScaleErrors.Clear();
				}
				RefreshOpErrors();
			}
			else
			{
				ClientUtils.ShowErrorMessage(nRtn);
			}

			//Log Mod
			if(viewFlg)
			{	
				// Writes one event per scale in the list that matches the current view mode,
				// whatever the outcomes above.
				for(int nStsId = 0; nStsId < listViewScale.m_scaleStsListIcon.Count; nStsId++)
				{
					SlpScaleSts Sts=(SlpScaleSts)listViewScale.m_scaleStsListIcon[nStsId];
					string strScaleLog;
					strScaleLog = "Cleared error log on scale \"";
					strScaleLog = strScaleLog + Sts.m_sName.ToString() + "\" ";
					strScaleLog = strScaleLog + "(ID=" + Sts.m_nId.ToString() + ")";
					SlpClient.m_EventLog.LogAppEvent(0, strScaleLog);
				}
			}
			else
			{
				for(int nStsId = 0; nStsId < listViewScale.m_scaleStsListLst.Count; nStsId++)
				{
					SlpScaleSts Sts=(SlpScaleSts)listViewScale.m_scaleStsListLst[nStsId];
					string strScaleLog;
					strScaleLog = "Cleared error log on scale \"";
					strScaleLog = strScaleLog + Sts.m_sName.ToString() + "\" ";
					strScaleLog = strScaleLog + "(ID=" + Sts.m_nId.ToString() + ")";
					SlpClient.m_EventLog.LogAppEvent(0, strScaleLog);
				}
			}
		}

		private void menuClearOp_Click(object sender, System.EventArgs e)
		{
			// ***＜v8.01-35＞***
			if(viewFlg)
			{ 
				if(listViewScale.IconSelectedIndices.Count!=1)
					return;
				SlpScaleSts Sts=(SlpScaleSts)m_scaleStsList[listViewScale.IconSelectedIndices[0]];

				// Sends INIT_ERRORLOG to the selected scale only. The progress dialog is modal, so
				// the database clear below waits until it closes.
				int requestId;
				SlpArrayList aIds = new SlpArrayList();
				SlpArrayList aCmds = new SlpArrayList();
				SlpScaleCmd aCmd = new SlpScaleCmd(SlpScaleOp.INIT_ERRORLOG, 2, 0L, 0L);


				aCmds.Add(aCmd);

				aIds.Add(Sts.m_nId);
				if(m_SlpClient.RequestScaleOp(aIds, aCmds, out requestId)==SlpErrCode.ERR_NONE)
				{
					// Show progress dialog
					new ScaleCommsProgress() { m_nRequestId = requestId, m_SlpClient = m_SlpClient }.ShowDialog();
				}
				
				//Log Mod	
				string strScaleLog;
				strScaleLog = "Cleared error log on scale \"";
				strScaleLog = strScaleLog + Sts.m_sName.ToString() + "\" ";
				strScaleLog = strScaleLog + "(ID=" + Sts.m_nId.ToString() + ")";
				SlpClient.m_EventLog.LogAppEvent(0, strScaleLog);
		
				// Clears only this scale's operation entries in the database. It runs whether or
				// not the scale command succeeded.
				SlpErrCode nRtn=m_SlpClient.ClearScaleElog(Sts.m_nId, false, true, false);
				
				if(nRtn==SlpErrCode.ERR_NONE)
				{
					// Update the item lists to reflect the change
					foreach(SlpScaleElog elog in m_aScaleElog)
					{
						if(elog.m_nId==Sts.m_nId)		//FULLID
						{
							// Only operation entries are cleared locally; comms entries and the
							// alarm flag stay as they are.
							elog.m_aScaleErrors.Clear();
							RefreshOpErrors();
							return;
						}
					}
				}
				else
				{
					ClientUtils.ShowErrorMessage(nRtn);
					return;
				}
			}
			else
			{
				if(listViewScale.LstSelectedIndices.Count!=1)
					return;
				// List-view branch with the same sequence: scale command, event, database clear,
				// local update.
				SlpScaleSts Sts=(SlpScaleSts)m_scaleStsList[listViewScale.LstSelectedIndices[0]];

				int requestId;
				SlpArrayList aIds = new SlpArrayList();
				SlpArrayList aCmds = new SlpArrayList();
				SlpScaleCmd aCmd = new SlpScaleCmd(SlpScaleOp.INIT_ERRORLOG, 2, 0L, 0L);


				aCmds.Add(aCmd);

				aIds.Add(Sts.m_nId);
				if(m_SlpClient.RequestScaleOp(aIds, aCmds, out requestId)==SlpErrCode.ERR_NONE)
				{
					// Show progress dialog
					new ScaleCommsProgress() { m_nRequestId = requestId, m_SlpClient = m_SlpClient }.ShowDialog();
				}
				
				//Log Mod	
				string strScaleLog;
				strScaleLog = "Cleared error log on scale \"";
				strScaleLog = strScaleLog + Sts.m_sName.ToString() + "\" ";
				strScaleLog = strScaleLog + "(ID=" + Sts.m_nId.ToString() + ")";
				SlpClient.m_EventLog.LogAppEvent(0, strScaleLog);
		
				SlpErrCode nRtn=m_SlpClient.ClearScaleElog(Sts.m_nId, false, true, false);
				
				if(nRtn==SlpErrCode.ERR_NONE)
				{
					// Update the item lists to reflect the change
					foreach(SlpScaleElog elog in m_aScaleElog)
					{
						if(elog.m_nId==Sts.m_nId)		//FULLID
						{
							elog.m_aScaleErrors.Clear();
							RefreshOpErrors();
							return;
						}
					}
				}
				else
				{
					ClientUtils.ShowErrorMessage(nRtn);
				}
			}
		}

		private void menuClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void listViewScale_Click(object sender, EventArgs e)
		{
			// The detail lists are refreshed first and the button states last, all from the new
			// selection.
			RefreshCommsErrors();
			RefreshOpErrors();
			RefreshEnable();
		}

		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void ScaleErrLog_Activated(object sender, System.EventArgs e)
		{ 
			// Remedy for Treeview click changes active form.
			ConfigManager ParentConfigM = (ConfigManager)(ParentForm);
			// Casts ParentForm to ConfigManager, so a parent of any other type throws here.
			// viewFlg is passed along so the toolbar matches the pane mode.
			ScaleStatusMonitor.DoActiveMenuToolBar(viewFlg, ref ParentConfigM, m_SlpClient);
		}

		private void ScaleErrLog_Closed(object sender, System.EventArgs e)
		{
			// ***＜v8.04-90＞***
			if(viewFlg)
			{
				// Saves the view mode that the next Load reads back.
				m_SlpClient.SetUserProperty("ScaleErrorLogViewFlg", "Y");
			}
			else
			{
				m_SlpClient.SetUserProperty("ScaleErrorLogViewFlg", "N");
			}
			// Disabling the timer stops further reloads on the closed form.
			tm.Enabled =false;
		}
		#endregion
	}
}
