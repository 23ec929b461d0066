/*
 * Shows a list of scales and lets the user read a program from one scale, push firmware or
 * application updates to one scale or to every connected, enabled scale of the selected scale's
 * model, and open an OS update dialog. The list view shows either icons or a detail list, as
 * chosen by viewFlg; GetSelectedScale reads the matching selection, and the view choice is stored
 * as a user property on close and restored on load. DoFwUpdate picks a transport by model: an FTP
 * folder for SR2000, a three-step mode sequence for UNI7, packed byte records for the Net4 group,
 * or a file uploaded to the server for everything else. After any transport succeeds it re-reads
 * scale status through DoRequest, refreshes the list and appends service journal entries to the
 * in-memory scale definitions before UpdateServiceJournal stores them. Application updates take a
 * similar route through DoAppsUpdate and UpdateServiceJournalForUpdateApps.
 */
using System; 
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;	

using Teltavik.Slp.AppLogic;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI;
using Teltavik.Slp.Utils;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// Activated and RefreshScale cast ParentForm to ConfigManager, so this form only works as a
	/// child of a ConfigManager window; any other parent makes those casts throw.
	/// </summary>
	public class ScaleProgramUpdate : FormEx
	{
		/// <summary>
		/// Holds the status objects filled by listViewScale.GetScaleList, and each refresh replaces
		/// it through that out parameter. The update-all handlers filter it by model, and the
		/// journal code searches it by m_nId after an update to get the new program ID.
		/// </summary>
		public Setup.SlpArrayList m_scaleStsList = new Setup.SlpArrayList();
		public Setup.SlpUser m_User = new Setup.SlpUser();
		#region ----------	Member variable ------------

		/// <summary>
		/// Must be assigned before the form loads, because Load hands it to the list view and reads
		/// the view property from it straight away.
		/// </summary>
		public AppLogic.SlpClient m_SlpClient;
		private System.Windows.Forms.Splitter splitter1;
		private Teltavik.Slp.UI.WinControls.LabelTitleEx labelCurrentScaleIP;
		private Teltavik.Slp.UI.WinControls.LabelTitleEx labelCurrentProgID;
		private Teltavik.Slp.UI.WinControls.ButtonEx buttonGetProg;
		private Teltavik.Slp.UI.WinControls.ButtonEx buttonUpdateProgOne;
		private Teltavik.Slp.UI.WinControls.ButtonEx buttonUpdateProgAll;
		private Teltavik.Slp.UI.WinControls.LabelTitleEx labelDisplay;
		private Panel panelButton;
		private LabelTitleEx lblCurrentProgId;
		private IContainer components;
		private ImageList imageListButton;
		private LabelTitleEx lblScaleName;
		private Panel panelUpdateApp;
		private ButtonEx buttonUpdateAppAll;
		private ButtonEx buttonUpdateAppOne;
		private Panel panelUpdateOS;
		private ButtonEx buttonUpdateOS;
		/// <summary>
		/// Is not null only while the OS update dialog is open: buttonUpdateOS_Click sets it and
		/// clears it in its finally block. During that time RefreshScale also refreshes the dialog.
		/// </summary>
		private ScaleOSUpdate m_dlgOSUpdate = null;
		/// <summary>
		/// True means icon view and false means detail list. It decides which selection and which
		/// status list GetSelectedScale and buttonGetProg_Click read. RefreshScaleIcon and
		/// RefreshScaleLst set it, and it is saved as "Y" or "N" on close.
		/// </summary>
		public bool viewFlg;
		private bool m_bModified;
		private ScaleStatusControlIView listViewScale;       // Scale status output list
		/// <summary>
		/// Column widths in pixels, added once in Load, in the same column order as aHead.
		/// </summary>
		private ArrayList aColHeadWidth = new ArrayList();
		/// <summary>
		/// Header texts that RefreshScaleLst passes to the list view; that method appends the
		/// entries of aHead to this list.
		/// </summary>
		public ArrayList aColHead = new ArrayList();
		/// <summary>
		/// Four column headers whose order matches the cells RefreshScaleLst fills: name, scale ID,
		/// status ID and program ID.
		/// </summary>
		public string[] aHead = new string[] {
			Teltavik.Slp.Resource.ResourceManage.GetString("columnHead0"),
			Teltavik.Slp.Resource.ResourceManage.GetString("columnHead3"),
			Teltavik.Slp.Resource.ResourceManage.GetString("columnHead4"),
			Teltavik.Slp.Resource.ResourceManage.GetString("columnHead2")
		};
		#endregion

		/// <summary>
		/// Visual styles are turned on before the controls are created so the controls pick them
		/// up. ChangeControlText runs after InitializeComponent so it replaces the designer texts
		/// of controls that already exist with localized text.
		/// </summary>
		public ScaleProgramUpdate()
		{
            System.Windows.Forms.Application.EnableVisualStyles();
            InitializeComponent();
            Teltavik.Slp.Resource.ResourceManage.ChangeControlText(this.Controls);
        }

		/// <summary>
		/// Disposes the designer container, which owns the button image list created with it.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScaleProgramUpdate));
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.labelCurrentScaleIP = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.labelCurrentProgID = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.panelButton = new System.Windows.Forms.Panel();
			this.buttonUpdateProgAll = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.buttonUpdateProgOne = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.buttonGetProg = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.imageListButton = new System.Windows.Forms.ImageList(this.components);
			this.labelDisplay = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.listViewScale = new Teltavik.Slp.SlpAdvanceTools.ScaleStatusControlIView();
			this.lblCurrentProgId = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.lblScaleName = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.panelUpdateApp = new System.Windows.Forms.Panel();
			this.buttonUpdateAppAll = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.buttonUpdateAppOne = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.panelUpdateOS = new System.Windows.Forms.Panel();
			this.buttonUpdateOS = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.panelButton.SuspendLayout();
			this.panelUpdateApp.SuspendLayout();
			this.panelUpdateOS.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitter1
			// 
			this.splitter1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.splitter1.Location = new System.Drawing.Point(0, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(2, 463);
			this.splitter1.TabIndex = 10;
			this.splitter1.TabStop = false;
			// 
			// labelCurrentScaleIP
			// 
			this.labelCurrentScaleIP.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCurrentScaleIP.Location = new System.Drawing.Point(504, 9);
			this.labelCurrentScaleIP.Name = "labelCurrentScaleIP";
			this.labelCurrentScaleIP.Size = new System.Drawing.Size(428, 21);
			this.labelCurrentScaleIP.TabIndex = 1;
			// 
			// labelCurrentProgID
			// 
			this.labelCurrentProgID.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelCurrentProgID.Location = new System.Drawing.Point(504, 41);
			this.labelCurrentProgID.Name = "labelCurrentProgID";
			this.labelCurrentProgID.Size = new System.Drawing.Size(218, 21);
			this.labelCurrentProgID.TabIndex = 2;
			this.labelCurrentProgID.Text = "Current Progam ID";
			// 
			// panelButton
			// 
			this.panelButton.BackColor = System.Drawing.Color.WhiteSmoke;
			this.panelButton.Controls.Add(this.buttonUpdateProgAll);
			this.panelButton.Controls.Add(this.buttonUpdateProgOne);
			this.panelButton.Controls.Add(this.buttonGetProg);
			this.panelButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.panelButton.Location = new System.Drawing.Point(507, 126);
			this.panelButton.Name = "panelButton";
			this.panelButton.Size = new System.Drawing.Size(368, 52);
			this.panelButton.TabIndex = 11;
			// 
			// buttonUpdateProgAll
			// 
			this.buttonUpdateProgAll.BackImage = null;
			this.buttonUpdateProgAll.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Button203;
			this.buttonUpdateProgAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonUpdateProgAll.Image = ((System.Drawing.Image)(resources.GetObject("buttonUpdateProgAll.Image")));
			this.buttonUpdateProgAll.Location = new System.Drawing.Point(245, 14);
			this.buttonUpdateProgAll.Name = "buttonUpdateProgAll";
			this.buttonUpdateProgAll.Size = new System.Drawing.Size(62, 30);
			this.buttonUpdateProgAll.TabIndex = 10;
			this.buttonUpdateProgAll.Text = "Update Prog. on &All Scales";
			this.buttonUpdateProgAll.UseVisualStyleBackColor = false;
			this.buttonUpdateProgAll.Click += new System.EventHandler(this.buttonUpdateProgAll_Click);
			// 
			// buttonUpdateProgOne
			// 
			this.buttonUpdateProgOne.BackImage = null;
			this.buttonUpdateProgOne.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Button204;
			this.buttonUpdateProgOne.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonUpdateProgOne.Image = ((System.Drawing.Image)(resources.GetObject("buttonUpdateProgOne.Image")));
			this.buttonUpdateProgOne.Location = new System.Drawing.Point(126, 14);
			this.buttonUpdateProgOne.Name = "buttonUpdateProgOne";
			this.buttonUpdateProgOne.Size = new System.Drawing.Size(62, 30);
			this.buttonUpdateProgOne.TabIndex = 9;
			this.buttonUpdateProgOne.Text = "&Update Prog. on Scale         ";
			this.buttonUpdateProgOne.UseVisualStyleBackColor = false;
			this.buttonUpdateProgOne.Click += new System.EventHandler(this.buttonUpdateProgOne_Click);
			// 
			// buttonGetProg
			// 
			this.buttonGetProg.BackImage = null;
			this.buttonGetProg.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Button90;
			this.buttonGetProg.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonGetProg.Image = ((System.Drawing.Image)(resources.GetObject("buttonGetProg.Image")));
			this.buttonGetProg.Location = new System.Drawing.Point(8, 14);
			this.buttonGetProg.Name = "buttonGetProg";
			this.buttonGetProg.Size = new System.Drawing.Size(62, 30);
			this.buttonGetProg.TabIndex = 8;
			this.buttonGetProg.Text = "&Get Prog. from Scale              ";
			this.buttonGetProg.UseVisualStyleBackColor = false;
			this.buttonGetProg.Click += new System.EventHandler(this.buttonGetProg_Click);
			// 
			// imageListButton
			// 
			this.imageListButton.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListButton.ImageStream")));
			this.imageListButton.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListButton.Images.SetKeyName(0, "");
			this.imageListButton.Images.SetKeyName(1, "");
			this.imageListButton.Images.SetKeyName(2, "");
			// 
			// labelDisplay
			// 
			this.labelDisplay.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.labelDisplay.Location = new System.Drawing.Point(504, 73);
			this.labelDisplay.Name = "labelDisplay";
			this.labelDisplay.Size = new System.Drawing.Size(428, 25);
			this.labelDisplay.TabIndex = 12;
			this.labelDisplay.Visible = false;
			// 
			// listViewScale
			// 
			this.listViewScale.Dock = System.Windows.Forms.DockStyle.Left;
			this.listViewScale.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.listViewScale.GridLines = false;
			this.listViewScale.Location = new System.Drawing.Point(2, 0);
			this.listViewScale.MultiSelect = false;
			this.listViewScale.Name = "listViewScale";
			this.listViewScale.Size = new System.Drawing.Size(499, 463);
			this.listViewScale.TabIndex = 13;
			this.listViewScale.Click += new System.EventHandler(this.listViewScale_Click);
			// 
			// lblCurrentProgId
			// 
			this.lblCurrentProgId.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblCurrentProgId.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblCurrentProgId.Location = new System.Drawing.Point(728, 41);
			this.lblCurrentProgId.Name = "lblCurrentProgId";
			this.lblCurrentProgId.Size = new System.Drawing.Size(83, 18);
			this.lblCurrentProgId.TabIndex = 14;
			// 
			// lblScaleName
			// 
			this.lblScaleName.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblScaleName.Location = new System.Drawing.Point(507, 98);
			this.lblScaleName.Name = "lblScaleName";
			this.lblScaleName.Size = new System.Drawing.Size(368, 25);
			this.lblScaleName.TabIndex = 15;
			// 
			// panelUpdateApp
			// 
			this.panelUpdateApp.Controls.Add(this.buttonUpdateAppAll);
			this.panelUpdateApp.Controls.Add(this.buttonUpdateAppOne);
			this.panelUpdateApp.Location = new System.Drawing.Point(507, 184);
			this.panelUpdateApp.Name = "panelUpdateApp";
			this.panelUpdateApp.Size = new System.Drawing.Size(368, 43);
			this.panelUpdateApp.TabIndex = 16;
			// 
			// buttonUpdateAppAll
			// 
			this.buttonUpdateAppAll.BackImage = null;
			this.buttonUpdateAppAll.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Button251;
			this.buttonUpdateAppAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonUpdateAppAll.Image = ((System.Drawing.Image)(resources.GetObject("buttonUpdateAppAll.Image")));
			this.buttonUpdateAppAll.ImageSize = new System.Drawing.Size(62, 30);
			this.buttonUpdateAppAll.Location = new System.Drawing.Point(245, 3);
			this.buttonUpdateAppAll.Name = "buttonUpdateAppAll";
			this.buttonUpdateAppAll.Size = new System.Drawing.Size(62, 30);
			this.buttonUpdateAppAll.TabIndex = 12;
			this.buttonUpdateAppAll.Text = "Update App on All Scales";
			this.buttonUpdateAppAll.UseVisualStyleBackColor = false;
			this.buttonUpdateAppAll.Click += new System.EventHandler(this.buttonUpdateAppAll_Click);
			// 
			// buttonUpdateAppOne
			// 
			this.buttonUpdateAppOne.BackImage = null;
			this.buttonUpdateAppOne.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Button250;
			this.buttonUpdateAppOne.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonUpdateAppOne.Image = ((System.Drawing.Image)(resources.GetObject("buttonUpdateAppOne.Image")));
			this.buttonUpdateAppOne.ImageSize = new System.Drawing.Size(62, 30);
			this.buttonUpdateAppOne.Location = new System.Drawing.Point(126, 3);
			this.buttonUpdateAppOne.Name = "buttonUpdateAppOne";
			this.buttonUpdateAppOne.Size = new System.Drawing.Size(62, 30);
			this.buttonUpdateAppOne.TabIndex = 11;
			this.buttonUpdateAppOne.Text = "Update App on Scale";
			this.buttonUpdateAppOne.UseVisualStyleBackColor = false;
			this.buttonUpdateAppOne.Click += new System.EventHandler(this.buttonUpdateAppOne_Click);
			// 
			// panelUpdateOS
			// 
			this.panelUpdateOS.Controls.Add(this.buttonUpdateOS);
			this.panelUpdateOS.Location = new System.Drawing.Point(507, 233);
			this.panelUpdateOS.Name = "panelUpdateOS";
			this.panelUpdateOS.Size = new System.Drawing.Size(368, 43);
			this.panelUpdateOS.TabIndex = 17;
			// 
			// buttonUpdateOS
			// 
			this.buttonUpdateOS.BackImage = null;
			this.buttonUpdateOS.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Button252;
			this.buttonUpdateOS.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonUpdateOS.Image = ((System.Drawing.Image)(resources.GetObject("buttonUpdateOS.Image")));
			this.buttonUpdateOS.ImageSize = new System.Drawing.Size(62, 30);
			this.buttonUpdateOS.Location = new System.Drawing.Point(126, 3);
			this.buttonUpdateOS.Name = "buttonUpdateOS";
			this.buttonUpdateOS.Size = new System.Drawing.Size(62, 30);
			this.buttonUpdateOS.TabIndex = 11;
			this.buttonUpdateOS.Text = "Update OS on Scale";
			this.buttonUpdateOS.UseVisualStyleBackColor = false;
			this.buttonUpdateOS.Click += new System.EventHandler(this.buttonUpdateOS_Click);
			// 
			// ScaleProgramUpdate
			// 
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(944, 463);
			this.Controls.Add(this.panelUpdateOS);
			this.Controls.Add(this.panelUpdateApp);
			this.Controls.Add(this.lblScaleName);
			this.Controls.Add(this.lblCurrentProgId);
			this.Controls.Add(this.listViewScale);
			this.Controls.Add(this.labelDisplay);
			this.Controls.Add(this.panelButton);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.labelCurrentProgID);
			this.Controls.Add(this.labelCurrentScaleIP);
			this.Font = new System.Drawing.Font("Tahoma", 9F);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = new System.Drawing.Point(15, 60);
			this.MaximizeBox = false;
			this.Name = "ScaleProgramUpdate";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Scale Program Update";
			this.Load += new System.EventHandler(this.ScaleProgramUpdate_Load);
			this.Closed += new System.EventHandler(this.ScaleProgramUpdate_Closed);
			this.Activated += new System.EventHandler(this.ScaleProgramUpdate_Activated);
			this.panelButton.ResumeLayout(false);
			this.panelUpdateApp.ResumeLayout(false);
			this.panelUpdateOS.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		
		/// <summary>
		/// The order matters here: the list view needs the client before GetScaleList, and viewFlg
		/// must be read before RefreshScale so the saved view is drawn and not the default.
		/// </summary>
		private void ScaleProgramUpdate_Load(object sender, System.EventArgs e)
		{
			this.listViewScale.m_SlpClient = m_SlpClient;
			// Loads the scale statuses into m_scaleStsList; RefreshScale calls the same method
			// again just below.
			listViewScale.GetScaleList(out this.m_scaleStsList, new List<SlpScaleModel>() { SlpScaleModel.TOTALCHECKWEIGHER });

			// Any stored value other than "Y", including a missing property, gives the detail list
			// view.
			if (m_SlpClient.GetUserProperty("ScaleProgramUpdateViewFlg") == "Y")
			{
				viewFlg = true;
			}
			else
			{
				viewFlg = false;
			}

			// Widths for the columns of aHead: name 240, ID 35, status 110, program ID 110.
			this.aColHeadWidth.Add((System.Int32)240);
			this.aColHeadWidth.Add((System.Int32)35);
			this.aColHeadWidth.Add((System.Int32)110);
			this.aColHeadWidth.Add((System.Int32)110);
			
			this.listViewScale.SetColWidths(aColHeadWidth);

			// Draws the list in the chosen view. DoRefreshIP then sets the buttons and labels for
			// the current selection; with nothing selected it disables the program and application
			// buttons.
			RefreshScale();

			DoRefreshIP();
			listViewScale.Focus();
			// These button captions are read from resources again after the constructor has
			// already localized the control texts.
			buttonGetProg.Text = Teltavik.Slp.Resource.ResourceManage.GetString("btnGetProg");
			buttonUpdateProgOne.Text = Teltavik.Slp.Resource.ResourceManage.GetString("btnUpdateProgOne");
			buttonUpdateProgAll.Text = Teltavik.Slp.Resource.ResourceManage.GetString("btnUpdateProgAll");
			
			// Text with db name
			this.Text = this.Text + " - " + m_SlpClient.GetDBName;

            // Get Prog. from scale cannot be used in the Silk version.
            if (SlpApp.theApp.m_bIsSilkVersion)
            {
                buttonGetProg.Visible = false;
            }
		}
		
		/// <summary>
		/// Shows an OK-only message box with the shared caption resource and the given icon.
		/// </summary>
		private void ShowMessage(string sMsg, MessageBoxIcon icon)
		{
			MessageBox.Show(sMsg, Resource.ResourceManage.GetString("MsgCaption"), MessageBoxButtons.OK, icon);
		}

		/// <summary>
		/// Reads the program of one connected scale into a file the user picks. An empty work file
		/// is uploaded only to get a server file ID, the scale is told to put its file into that
		/// ID, and the result is downloaded over the work file and moved to the chosen path. The
		/// two branches differ only in the selection list they read, whether the progress bar
		/// shows, and which view they redraw.
		/// </summary>
		private void buttonGetProg_Click(object sender, System.EventArgs e)
		{
			// Error reporting
			SlpErrCode err = SlpErrCode.SCALE_NOT_FOUND;
			
			// Returns with no message when zero or several scales are selected.
			SlpScaleSts sts = GetSelectedScale();
			if (sts == null)
				return;

			// SR2000 scales are refused before any file dialog opens.
			if (sts.m_nModel == SlpScaleModel.SR2000)
			{
				ShowMessage(Utils.SlpUtils.GetErrorMessage(SlpErrCode.CLIENT_FUNCTION_INVALID_SELECTION), MessageBoxIcon.Warning);
				return;
			}

			if (!viewFlg)
			{
				try
				{
					ArrayList aSelectedScales = new ArrayList();
			
					// Checks the detail list's selection count again directly, because the code
					// below indexes that list on its own.
					if (listViewScale.LstSelectedIndices.Count != 1)
						return;

					int nCur = listViewScale.LstSelectedIndices[0];
				
					// An offline scale gets the cannot-operate warning and nothing is uploaded.
					if (!((SlpScaleSts)listViewScale.m_scaleStsListLst[nCur]).m_bIsConnected)
					{
						string sMsg = Resource.ResourceManage.GetString("MsgCannotOper");
						ShowMessage(sMsg, MessageBoxIcon.Warning);
						return;
					}

					sts = (SlpScaleSts)listViewScale.m_scaleStsListLst[nCur];
					// RequestScaleOp receives scale IDs here, not status objects.
					aSelectedScales.Add(sts.m_nId);

					// Popup file dialog box to select the file to save the program in
					SaveFileDialog fd = new SaveFileDialog();
					fd.Filter = "Program files (*.bin)|*.bin|All files (*.*)|*.*";
					if (fd.ShowDialog() != DialogResult.OK)
						return;
			
					int uploadFileId;
					int requestId;
					ArrayList aCmdsToSend = new ArrayList();
					
					// The work file has a fixed name in the application start folder. File.Create
					// empties any old copy, and Close releases the handle so the upload, the
					// download and File.Move can open the file.
					string wrkFile = System.Windows.Forms.Application.StartupPath + "\\Prog.wrk";
					File.Create(wrkFile).Close();
					// Upload dummy file without data
					err = m_SlpClient.SendFileToServer(wrkFile, out uploadFileId);
					if (err == SlpErrCode.OK)
					{
						SlpScaleCmd p2 = new SlpScaleCmd(SlpScaleOp.GET_FILE_FROM_SCALE, (int)SlpScaleFileType.GENERAL_FILE, uploadFileId, uploadFileId);
						aCmdsToSend.Add(p2);
					
						// If the request is refused, no progress dialog or message appears, and
						// the server file is still removed below.
						if (m_SlpClient.RequestScaleOp(aSelectedScales, aCmdsToSend, out requestId) == SlpErrCode.OK)
						{
							ScaleCommsProgress progDlg = new ScaleCommsProgress();
							progDlg.m_nRequestId = requestId;
							progDlg.m_SlpClient = m_SlpClient;
							// Only this branch hides the progress bar; the icon branch keeps the
							// dialog's default.
							progDlg.IsVisbleProgress = false;
							progDlg.ShowDialog();
							
							// Download file from server if success
							if (progDlg.m_Result == SlpScaleCmdStatus.Finished)
							{
								// The download overwrites the local work file. The old target is
								// deleted first because File.Move throws when the destination
								// already exists.
								m_SlpClient.GetFileFromServer(uploadFileId, wrkFile);
								ShowMessage(Resource.ResourceManage.GetString("MsgReceiveOK"), MessageBoxIcon.Information);
								// Move downloaded file 
								if (File.Exists(fd.FileName))
								{ File.Delete(fd.FileName); }
								File.Move(wrkFile, fd.FileName);
							}
						}
						// Removes the server-side file whenever the upload succeeded, whether or
						// not the scale transfer finished.
						m_SlpClient.RemoveWorkFile(uploadFileId);
					}
		
					RefreshScaleLst();
					
					// The journal line is logged as event type 3 even if the transfer was refused
					// or not finished, as long as nothing threw.
					string sJournal = "";
					sJournal += "Read program from scale ";
					sJournal += "\"" + sts.m_sName + "\" ";
					sJournal += "(ID=" + sts.m_nId.ToString() + ") ";
					sJournal += "and save in file: ";
					sJournal += fd.FileName.ToString();
					SlpClient.m_EventLog.LogAppEvent(3, sJournal);
				}
				catch (Exception exc)
				{
					// File, dialog and client exceptions are all logged and shown as a scale
					// connection error.
					SlpClient.m_EventLog.LogException(exc);
					ClientUtils.ShowErrorMessage(SlpErrCode.ScaleConnectError, exc.Message);
				}
			}
			else
			{
				// Same sequence as the list branch, but it reads the icon view's selection and
				// status list and redraws the icon view at the end.
				try
				{
					ArrayList aSelectedScales = new ArrayList();
			
					if (listViewScale.IconSelectedIndices.Count != 1)
						return;

					// Check if selected scale is online
					int nCur = listViewScale.IconSelectedIndices[0];
					// An offline scale is rejected before the save dialog opens.
					if (!((SlpScaleSts)listViewScale.m_scaleStsListIcon[nCur]).m_bIsConnected)
					{
						ShowMessage(Resource.ResourceManage.GetString("MsgCannotOper"), MessageBoxIcon.Warning);
						return;
					}
							
					sts = (SlpScaleSts)listViewScale.m_scaleStsListIcon[nCur];
					aSelectedScales.Add(sts.m_nId);
				
					// Popup file dialog box to select the file to save the program in
					SaveFileDialog fd = new SaveFileDialog();
					fd.Filter = "Program files (*.bin)|*.bin|All files (*.*)|*.*";
					if (fd.ShowDialog() != DialogResult.OK)
						return;
			
					int uploadFileId;
					int requestId;
					ArrayList aCmdsToSend = new ArrayList();
					
					string wrkFile = System.Windows.Forms.Application.StartupPath + "\\Prog.wrk";
					File.Create(wrkFile).Close();
					// Upload dummy file without data
					err = m_SlpClient.SendFileToServer(wrkFile, out uploadFileId);
					if (err == SlpErrCode.OK)
					{
						SlpScaleCmd p2 = new SlpScaleCmd(SlpScaleOp.GET_FILE_FROM_SCALE, (int)SlpScaleFileType.GENERAL_FILE, uploadFileId, uploadFileId);
						aCmdsToSend.Add(p2);
					
						if (m_SlpClient.RequestScaleOp(aSelectedScales, aCmdsToSend, out requestId) == SlpErrCode.OK)
						{
							ScaleCommsProgress progDlg = new ScaleCommsProgress();
							progDlg.m_nRequestId = requestId;
							progDlg.m_SlpClient = m_SlpClient;
							// The progress bar keeps its default visibility in this branch.
							progDlg.ShowDialog();
							
							// Download file from server if success
							if (progDlg.m_Result == SlpScaleCmdStatus.Finished)
							{
								m_SlpClient.GetFileFromServer(uploadFileId, wrkFile);
								ShowMessage(Resource.ResourceManage.GetString("MsgReceiveOK"), MessageBoxIcon.Information);
								// Move downloaded file 
								if (File.Exists(fd.FileName))
								{ File.Delete(fd.FileName); }
								File.Move(wrkFile, fd.FileName);
							}
						}
						m_SlpClient.RemoveWorkFile(uploadFileId);
					}
		
					RefreshScaleIcon();
					
					string sJournal = "";
					sJournal += "Read program from scale ";
					sJournal += "\"" + sts.m_sName + "\" ";
					sJournal += "(ID=" + sts.m_nId.ToString() + ") ";
					sJournal += "and save in file: ";
					sJournal += fd.FileName.ToString();
					SlpClient.m_EventLog.LogAppEvent(3, sJournal);
				}
				catch (Exception exc)
				{
					SlpClient.m_EventLog.LogException(exc);
					ClientUtils.ShowErrorMessage(SlpErrCode.ScaleConnectError, exc.Message);
				}
			}
		}
		
		/// <summary>
		/// Returns the status object at the single selected index of whichever view viewFlg names.
		/// It returns null when zero or several items are selected, or when the index lies past the
		/// end of the status list. For example, row 2 selected with five statuses gives entry 2,
		/// and row 5 gives null.
		/// </summary>
		private SlpScaleSts GetSelectedScale()
		{
			int nCur;

			if (viewFlg)
			{
				if (listViewScale.IconSelectedIndices.Count != 1)
					return null;

				nCur = listViewScale.IconSelectedIndices[0];
			
				if (nCur < listViewScale.m_scaleStsListIcon.Count)
				{
					return (SlpScaleSts)listViewScale.m_scaleStsListIcon[nCur];
				}
			}
			else
			{
				if (listViewScale.LstSelectedIndices.Count != 1)
					return null;

				nCur = listViewScale.LstSelectedIndices[0];
			
				if (nCur < listViewScale.m_scaleStsListLst.Count)
				{
					return (SlpScaleSts)listViewScale.m_scaleStsListLst[nCur];
				}
			}

			return null;
		}
		

		/// <summary>
		/// Updates only the selected scale, and only when it is both connected and enabled. The
		/// status object is passed, not just the ID, because DoFwUpdate needs its model, name and
		/// program ID. DoRefreshIP then redraws the labels with the new data.
		/// </summary>
		private void buttonUpdateProgOne_Click(object sender, System.EventArgs e)
		{
			ArrayList aSelectedScales = new ArrayList(); // by Scale ID list

			SlpScaleSts sts = GetSelectedScale();

			if (sts == null)
				return;

			if (!sts.m_bIsConnected || !sts.m_bIsEnabled)
			{
				ShowMessage(Resource.ResourceManage.GetString("MsgCannotOper"), MessageBoxIcon.Warning);
				return;
			}
			aSelectedScales.Add(sts);

			this.DoFwUpdate(aSelectedScales);
		
			// Re-read status of all scales
			this.DoRefreshIP();
		}
		
		/// <summary>
		/// Gathers every connected, enabled scale in m_scaleStsList whose model matches the
		/// selected one, even if the selected scale itself is offline. For example, a selected
		/// offline UNI7 with two online UNI7 scales updates those two. An empty set shows the
		/// cannot-operate warning. Unlike the single-scale handler, it does not call DoRefreshIP
		/// afterwards.
		/// </summary>
		private void buttonUpdateProgAll_Click(object sender, System.EventArgs e)
		{
			ArrayList aSelectedScales = new ArrayList();

			SlpScaleSts sts = GetSelectedScale();

			if (sts == null)
				return;

			for (int i = 0; i < m_scaleStsList.Count; i++)
			{
				SlpScaleSts stspg = (SlpScaleSts)m_scaleStsList[i];
				if (stspg.m_bIsConnected && stspg.m_bIsEnabled && stspg.m_nModel == sts.m_nModel)
				{
					aSelectedScales.Add(stspg);
				}
			}

			if (aSelectedScales.Count > 0)
			{
				this.DoFwUpdate(aSelectedScales);
			}
			else
			{
				ShowMessage(Resource.ResourceManage.GetString("MsgCannotOper"), MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// The user picks any file inside the firmware folder and only its folder path is used.
		/// FtpCommsProgress carries out the transfer and its m_nResult becomes the return code.
		/// sFolder is returned so the journal can name it.
		/// </summary>
		private SlpErrCode DoFwUpdateFtp(ArrayList aScales, out string sFolder)
		{
			sFolder = "";
			
			// Select Foldere for Firmware
			OpenFileDialog fd = new OpenFileDialog();
			fd.CheckPathExists = true;
			fd.Title = Resource.ResourceManage.GetString("MsgSelFirmwareFolder");
			fd.Filter = "Program files (*.*)|*.*";
			if (fd.ShowDialog() != DialogResult.OK)
				return SlpErrCode.UserCancel;
			
			sFolder = SlpUtils.GetFolderNameFromPath(fd.FileName);
			// A folder that no longer exists is reported here and its error code is returned, so
			// DoFwUpdate shows the error a second time.
			if (!Directory.Exists(sFolder))
			{
				ShowMessage(Utils.SlpUtils.GetErrorMessage(SlpErrCode.SCALE_FTPFLDR_NOTFOUND), MessageBoxIcon.Warning);
				return SlpErrCode.SCALE_FTPFLDR_NOTFOUND;
			}
			
			// Start updating firmware
			FtpCommsProgress ftpProgDlg = new FtpCommsProgress();
			ftpProgDlg.m_aScales = aScales;
			ftpProgDlg.m_sFolder = sFolder;
			ftpProgDlg.m_bIsSr2000 = true;
			ftpProgDlg.m_SlpClient = m_SlpClient;
			ftpProgDlg.ShowDialog();
			return ftpProgDlg.m_nResult;
		}

		/// <summary>
		/// Sends three FIRMWARE_UPDATE requests in order: switch to FTP mode, open the FTP
		/// connection, then switch to service mode. Each step waits on its own progress dialog and
		/// the method stops at the first step that does not finish. No file is chosen here, so
		/// sFolder stays empty and the journal's file name is blank. A refused request for the
		/// first or second step returns that request's error code directly.
		/// </summary>
		private SlpErrCode DoFwUpdateFtpUni7( ArrayList aScales, out string sFolder )
		{
			sFolder = "";

			int nRequestId = 0;
			SlpErrCode err = SlpErrCode.OK;

			ArrayList aCmdsToSend = new ArrayList();

			// Change scale mode to FTP
			SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.FIRMWARE_UPDATE, (int)SlpDataGrpId.UNSPECIFIED_DATA, 0, 0);
			// The mode or connect type travels in m_Tag; the numeric command arguments are zero
			// for every step.
			cmd.m_Tag = (int)SlpScaleMode.FTP;
			aCmdsToSend.Add(cmd);

			err = m_SlpClient.RequestScaleOp(aScales, aCmdsToSend, out nRequestId);
			if (err == SlpErrCode.OK)
			{
				ScaleCommsProgress progDlg = new ScaleCommsProgress();
				progDlg.m_nRequestId = nRequestId;
				progDlg.m_SlpClient = m_SlpClient;
				progDlg.ShowDialog();

				if (progDlg.m_Result != SlpScaleCmdStatus.Finished)
				{
					return SlpErrCode.UNI_CHANGE_OP_MODE_FAILED;
				}


				// Start FTP connection
				aCmdsToSend.Clear();
				SlpScaleCmd cmd2 = new SlpScaleCmd(SlpScaleOp.FIRMWARE_UPDATE, (int)SlpDataGrpId.UNSPECIFIED_DATA, 0, 0);
				cmd2.m_Tag = (int)SlpScaleFtpConnectMode.SLP;
				aCmdsToSend.Add(cmd2);

				err = m_SlpClient.RequestScaleOp(aScales, aCmdsToSend, out nRequestId);
				if (err == SlpErrCode.OK)
				{
					ScaleCommsProgress progDlg2 = new ScaleCommsProgress();
					progDlg2.m_nRequestId = nRequestId;
					progDlg2.m_SlpClient = m_SlpClient;
					// Only the connection step runs the progress dialog with m_bFtpComms set.
					progDlg2.m_bFtpComms = true;
					progDlg2.ShowDialog();

					if (progDlg2.m_Result != SlpScaleCmdStatus.Finished)
					{
						// A status still Executing when the dialog closes maps to UNI_FTP_BUSY;
						// any other status that is not Finished maps to a mode-change failure.
						if (progDlg2.m_Result == SlpScaleCmdStatus.Executing)
						{
							return SlpErrCode.UNI_FTP_BUSY;
						}
						else
						{
							return SlpErrCode.UNI_CHANGE_OP_MODE_FAILED;
						}
					}

					// Change scale mode for Servicemen
					aCmdsToSend.Clear();
					SlpScaleCmd cmd3 = new SlpScaleCmd(SlpScaleOp.FIRMWARE_UPDATE, (int)SlpDataGrpId.UNSPECIFIED_DATA, 0, 0);
					cmd3.m_Tag = (int)SlpScaleMode.SERVICEMAN;
					aCmdsToSend.Add(cmd3);

					err = m_SlpClient.RequestScaleOp(aScales, aCmdsToSend, out nRequestId);
					ScaleCommsProgress progDlg3 = new ScaleCommsProgress();
					progDlg3.m_nRequestId = nRequestId;
					progDlg3.m_SlpClient = m_SlpClient;
					progDlg3.ShowDialog();

					if (progDlg3.m_Result != SlpScaleCmdStatus.Finished)
					{
						return SlpErrCode.UNI_CHANGE_OP_MODE_FAILED;
					}
				}
			}

			return err;
		}
		
		/// <summary>
		/// Sends a Net4-group firmware package. The chosen file is unpacked into a random temporary
		/// folder and an info file is found in it. A record is built for the info file and then one
		/// for each file it lists, and all records go as m_Tag of one FIRMWARE_UPDATE command. The
		/// temporary folder is deleted in the outer finally whatever happens.
		/// </summary>
		private SlpErrCode DoFwUpdateNet4(ArrayList aScales, SlpScaleModel nModel, out string sZipFile)
		{
			SlpErrCode err = SlpErrCode.OK;
			sZipFile = "";
			
			ArrayList bytelist = new ArrayList();
			string temppath = "";
			
			OpenFileDialog fd = new OpenFileDialog();
			// WM_AI_NAO and MICRO2 accept any file; other models see only .zip files.
			if (nModel == SlpScaleModel.WM_AI_NAO || nModel == SlpScaleModel.MICRO2)
			{
				fd.Filter = "All Files(*.*)|*.*";
			} else
			{
				fd.Filter = "Program files (*.zip)|*.zip";
			}
			if (fd.ShowDialog() != DialogResult.OK)
				return SlpErrCode.UserCancel;
			
			long length = 0;
			try 
			{
				// If the file cannot be opened, length stays 0 and passes the size check below.
				Stream fdstream = fd.OpenFile();
				length = fdstream.Length;
				fdstream.Close();
			}
			catch {}
			
			// The limit is 101376 × 1024 = 103,809,024 bytes. A 100 MiB file (104,857,600 bytes)
			// is larger and is rejected. The rejection returns UserCancel, so DoFwUpdate shows no
			// further message.
			if (length > 101376 * 1024)
			{
				string sMsg = Resource.ResourceManage.GetString("MsgMustNotBeBoot");
				string sCaption = Resource.ResourceManage.GetString("MsgCaption");
				MessageBoxButtons buttons = MessageBoxButtons.OK;
				MessageBox.Show(sMsg, sCaption, buttons, MessageBoxIcon.Warning);
				return SlpErrCode.UserCancel;
			}

			// The file path is kept only after the checks pass; DoFwUpdate writes it into the
			// journal.
			sZipFile = fd.FileName;
			int requestId = 0;
			ArrayList aCmdsToSend = new ArrayList();
			
			try
			{
				//Uncompress zip file into temppath
				temppath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
				string fileName = Path.GetFileName(sZipFile);
				string ext = Path.GetExtension(sZipFile);

                // Only a .zip, or an extensionless file for WM_AI_NAO/MICRO2, is unpacked into the
                // temporary folder. For any other file the folder is not created, and GetFiles below
                // throws into the outer catch, giving SCALE_CONNECTION_FAILED.
                if (ext.ToUpper() == ".ZIP" || (ext.ToUpper() == "" && (nModel == SlpScaleModel.WM_AI_NAO || nModel == SlpScaleModel.MICRO2)))
                {
                    if (!Directory.Exists(temppath))
                    {
                        Directory.CreateDirectory(temppath);
                    }
                    SlpUtils.ZipToFile(sZipFile, temppath);
                }
				
				// If the file was not unpacked, the folder does not exist and GetFiles throws into
				// the outer catch.
				DirectoryInfo dir = new DirectoryInfo(temppath);
				FileInfo[] files = dir.GetFiles();
				
				string psinf = "";
				string sinfname = "";
				
				// In builds that are not Silk or Lite, WM_AI_NAO and MICRO2 packages are led by a
				// .IF2 file; every other case looks for .INF. The first match in directory order
				// wins.
				if (!SlpApp.theApp.m_bIsSilkVersion && !SlpApp.theApp.m_bIsLiteVersion
					&& (nModel == SlpScaleModel.WM_AI_NAO || nModel == SlpScaleModel.MICRO2))
				{
					foreach (FileInfo ifile in files)
					{
						if (ifile.Extension.ToUpper() == ".IF2")
						{
							psinf = ifile.FullName;
							sinfname = ifile.Name;
							break;
						}
					}
				}
				else
				{
					foreach (FileInfo ifile in files)
					{
						if (ifile.Extension.ToUpper() == ".INF")
						{
							psinf = ifile.FullName;
							sinfname = ifile.Name;
							break;
						}
					}
				}
				
				// Read soft.inf
				FileStream stream = null;
				StreamReader read = null;
				ArrayList filelist = new ArrayList();
				
				string inputtext;
				
				// Write command id grp patern
				byte[] cmdId = GetIdByte();
				// Each record is prefix, ASCII file name, comma, zero filler so that these parts
				// total 128 bytes, file data, then CR LF. With the 23-byte prefix and an
				// 8-character name the filler is 128 − 23 − 8 − 1 = 96. A name longer than 104
				// bytes makes the length negative, the array allocation throws, and the outer
				// catch returns ScaleConnectError.
				byte[] fileName2 = System.Text.Encoding.ASCII.GetBytes(sinfname);
				int length2 = 128 - cmdId.Length - fileName2.Length - 1;
				byte[] filler = new byte[length2];
				for (int i = 0; i < filler.Length; i++)
					filler[i] = 0;
			
				byte[] data = Utils.SlpUtils.GetByteFromFile(psinf);
				byte[] bytes = new byte[cmdId.Length + fileName2.Length + 1 + data.Length + 2 + length2];
				GetFullByte(cmdId, filler, fileName2, data, ref bytes);
				bytelist.Add(bytes);
				
				try
				{
					stream = new FileStream(psinf, FileMode.Open, FileAccess.Read, FileShare.Read);
					// The info file is decoded with the encoding tied to the configured country
					// version.
					System.Text.Encoding enc = Utils.SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
					read = new StreamReader(stream, enc);

					// The first line is read and dropped before the loop; every later line counts
					// as a file entry.
					inputtext = read.ReadLine();
					string[] s;
					string delm = ",";
													
					while ((inputtext = read.ReadLine()) != null)
					{
						// Only the first comma-separated field of each line is used, as the file
						// name.
						s = inputtext.Split(delm.ToCharArray());
					
						//Append .zip extension and rename file to prevent communication error
						if (nModel == SlpScaleModel.WM_AI_NAO || nModel == SlpScaleModel.MICRO2)
						{
							// A listed name with no extension is renamed on disk and in the list
							// to name plus ".zip", for example "APP" to "APP.zip". The rename is
							// skipped if "APP.zip" already exists.
							if (String.IsNullOrEmpty(Path.GetExtension(s[0])))
							{
								string path = Path.Combine(temppath, s[0]);
								if (File.Exists(path) && !File.Exists(path + ".zip"))
								{
									File.Move(path, path + ".zip");
									s[0] += ".zip";
								}
							}
						}
						filelist.Add(s[0]);
					}
				}
				catch
				{
					// Any error while reading the info file ends the update with
					// ScaleConnectError; the outer finally still removes the temporary folder.
					return SlpErrCode.ScaleConnectError;
				}
				finally
				{
					if (read != null)
						read.Close();
					if (stream != null)
						stream.Close();
				}
				
				// Get data command
				byte[] cmdId2 = GetIdByte();
				// Records follow the order of the info file. Names are matched to files
				// case-sensitively, and a listed file that is missing is skipped with no error.
				for (int i = 0; i < filelist.Count; i++)
				{
					foreach (FileInfo ifile in dir.GetFiles())
					{
						if (ifile.Name == filelist[i].ToString())
						{
							byte[] fileName2FW = System.Text.Encoding.ASCII.GetBytes(ifile.Name);
							byte[] filler2 = new byte[128 - cmdId2.Length - fileName2FW.Length - 1];
							for (int j = 0; j < filler2.Length; j++)
								filler2[j] = 0;
						
							byte[] data2 = Utils.SlpUtils.GetByteFromFile(ifile.FullName);
							byte[] bytes2 = new byte[cmdId2.Length + fileName2FW.Length + 1 + data2.Length + 2 + filler2.Length];
							
							GetFullByte(cmdId2, filler2, fileName2FW, data2, ref bytes2);
							bytelist.Add(bytes2);

							break;
						}
					}
				}
				
				// err has not changed since it was initialized, so this block always runs when it
				// is reached.
				if (err == SlpErrCode.OK)
				{
					SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.FIRMWARE_UPDATE, (int)SlpDataGrpId.UNSPECIFIED_DATA, 0, 0);
					cmd.m_Tag = bytelist;
					aCmdsToSend.Add(cmd);
					err = m_SlpClient.RequestScaleOp(aScales, aCmdsToSend, out requestId);
				}
				
				if (err == SlpErrCode.OK)
				{
					// The progress dialog is disposed by using. Finished maps to OK, Cancelled to
					// UserCancel and every other status to SCALE_ERROR.
					using (ScaleCommsProgress progDlg = new ScaleCommsProgress())
					{
						progDlg.m_nRequestId = requestId;
						progDlg.m_SlpClient = m_SlpClient;
						progDlg.ShowDialog();
			
						switch (progDlg.m_Result)
						{
							case SlpScaleCmdStatus.Finished:
								err = SlpErrCode.OK;
								break;
							case SlpScaleCmdStatus.Cancelled:
								err = SlpErrCode.UserCancel;
								break;
							default:
								err = SlpErrCode.SCALE_ERROR;
								break;
						}
		
					}
				}
			}
			catch (Exception exc)
			{
				// Unpacking, file and request exceptions are all logged and returned as a scale
				// connection error.
				err = SlpErrCode.ScaleConnectError;
				SlpClient.m_EventLog.LogException(exc);
			}
			finally
			{
				// delete temppath
				if (Directory.Exists(temppath))
					Directory.Delete(temppath, true);
			}

			return err;
		}
		
		/// <summary>
		/// Returns a new 23-byte prefix array on each call; the caller writes it at the start of
		/// every Net4 firmware record.
		/// </summary>
		private byte[] GetIdByte()
		{
			return new byte[] { 0x3A,0x34,0x32,0x39,0x39,0x2C,0x3A,0x34,0x33,0x30,0x30,0x2C,0x3A,0x34,0x33,0x30,0x32,0x0D,0x0A,0x31,0x2C,0x31,0x2C};
		}
		
		/// <summary>
		/// Writes the fields into the caller's array in this order: prefix, name, comma, filler,
		/// data, CR, LF. sFull must be exactly the sum of all lengths plus 3. With a 23-byte
		/// prefix, an 8-byte name, 96 bytes of filler and 10 bytes of data, the comma sits at 31,
		/// the filler at 32–127, the data at 128–137, CR at 138 and LF at 139. The filler therefore
		/// always makes the data start at offset 128.
		/// </summary>
		private void GetFullByte(byte[] sId, byte[] filler, byte[] sPath, byte[] sFile, ref byte[] sFull)
		{
			for (int i = 0; i < sId.Length; i++)
				sFull[i] = sId[i];
			for (int i = 0; i < sPath.Length; i++)
				sFull[sId.Length + i] = sPath[i];
			sFull[sId.Length + sPath.Length] = (byte)0x2C;
			for (int i = 0; i < filler.Length; i++)
				sFull[sId.Length + sPath.Length + 1 + i] = filler[i];
			for (int i = 0; i < sFile.Length; i++)
				sFull[sId.Length + sPath.Length + filler.Length + 1 + i] = sFile[i];
			sFull[sId.Length + sPath.Length + sFile.Length + filler.Length + 1] = (byte)0x0D;
			sFull[sId.Length + sPath.Length + sFile.Length + filler.Length + 2] = (byte)0x0A;
		}
		
		/// <summary>
		/// Uploads a firmware file to the server, sends a FIRMWARE_UPDATE command naming the
		/// uploaded file's ID, waits on the progress dialog, and removes the server copy
		/// afterwards.
		/// </summary>
		private SlpErrCode DoFwUpdateSocket(ArrayList aScales, out string sFwFile)
		{
			SlpErrCode err = SlpErrCode.OK;
			sFwFile = "";
			// Popup file dialog box to select firmware update file
			OpenFileDialog fd = new OpenFileDialog();
			fd.FileName = "Appl.bin";
			fd.Filter = "Program files (*.bin)|*.bin|All files (*.*)|*.*";
			if (fd.ShowDialog() != DialogResult.OK)
				return SlpErrCode.UserCancel;
			
			long length = 0;
			try 
			{
				Stream fdstream = fd.OpenFile();
				length = fdstream.Length;
				fdstream.Close();
			}
			catch {}
			
			// Files smaller than 400000 bytes are refused; a file that cannot be opened measures 0
			// and is refused too. A 350,000-byte file gets the warning and returns UserCancel.
			if (length< 400000)
			{
				string sMsg = Resource.ResourceManage.GetString("MsgMustNotBeBoot");
				string sCaption = Resource.ResourceManage.GetString("MsgCaption");
				MessageBoxButtons buttons = MessageBoxButtons.OK;
				MessageBox.Show(sMsg, sCaption, buttons, MessageBoxIcon.Warning);
				return SlpErrCode.UserCancel;
			}

			sFwFile = fd.FileName;
			int uploadFileId;
			int requestId = 0;
			ArrayList aCmdsToSend = new ArrayList();
			
			try
			{
				// Upload firmware update file from Client to the SLP Server temporary file
				err = m_SlpClient.SendFileToServer(fd.FileName, out uploadFileId);
				// Update firmware using the update file 
				if (err == SlpErrCode.OK)
				{
					SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.FIRMWARE_UPDATE, (int)SlpDataGrpId.UNSPECIFIED_DATA, uploadFileId, uploadFileId);
					aCmdsToSend.Add(cmd);
					// The command is only sent when the upload succeeded.
					err = m_SlpClient.RequestScaleOp(aScales, aCmdsToSend, out requestId);
				}
				
				if (err == SlpErrCode.OK)
				{
					ScaleCommsProgress progDlg = new ScaleCommsProgress();
					progDlg.m_nRequestId = requestId;
					progDlg.m_SlpClient = m_SlpClient;
					progDlg.ShowDialog();
		
					switch (progDlg.m_Result)
					{
						case SlpScaleCmdStatus.Finished:
							err = SlpErrCode.OK;
							break;
						case SlpScaleCmdStatus.Cancelled:
							err = SlpErrCode.UserCancel;
							break;
						default:
							err = SlpErrCode.SCALE_ERROR;
							break;
					}
				}
		
				// Remove uploaded file from server
				m_SlpClient.RemoveWorkFile(uploadFileId);
			}
			catch (Exception exc)
			{
				err = SlpErrCode.ScaleConnectError;
				SlpClient.m_EventLog.LogException(exc);
			}

			return err;
		}
		
		/// <summary>
		/// Confirms with the user, sorts the scales by model, runs the matching transport, and on
		/// success logs the update, re-reads status and adds a service journal entry for each
		/// scale. The checks run SR2000, then UNI7, then Net4, then socket, so in a mixed list the
		/// earliest group found decides the transport. After the sorting loop, sts is the last
		/// scale in the list, and its model is what DoFwUpdateNet4 receives.
		/// </summary>
		private void DoFwUpdate(System.Collections.ArrayList aScaleSts)
		{
			SlpErrCode err = SlpErrCode.OK;
			string sFwFile = "";
			ArrayList aSelectedScales = new ArrayList(); // by Scale ID list
			ArrayList aSelectedModel = new ArrayList();
			bool bIsSr2000 = false;
			bool bIsUni7 = false;

			bool bIsNet4 = false;
			
			SlpScaleSts sts = new SlpScaleSts();

			bool bHasSr2000 = false;

			try
			{
				// Check whether a confirmation is needed
				for (int i = 0;i < aScaleSts.Count;i++)
				{
					sts = (SlpScaleSts)aScaleSts[i];

					if (sts.m_nModel == SlpScaleModel.SR2000)
					{
						bHasSr2000 = true;
						break;
					}
				}

				// Scales other than SR2000 skip this extra confirmation; the general warning below
				// is shown for every update.
				if (bHasSr2000 &&
					MessageBox.Show(Resource.ResourceManage.GetString("MsgUpdateConfirm"),
					Resource.ResourceManage.GetString(
					"MsgCaption"),
					MessageBoxButtons.OKCancel,
					MessageBoxIcon.None) == DialogResult.Cancel)
				{
					return;
				}

				if (MessageBox.Show(Resource.ResourceManage.GetString("MsgUpdateWarning"),
					Resource.ResourceManage.GetString("MsgCaption"),
					MessageBoxButtons.OKCancel,
					MessageBoxIcon.Warning) == DialogResult.Cancel)
				{
					return;
				}


				for (int i=0;i<aScaleSts.Count;i++)
				{
					sts = (SlpScaleSts)aScaleSts[i];
					// The transports and DoRequest take scale IDs, while aScaleSts keeps the
					// status objects for names and models.
					aSelectedScales.Add(sts.m_nId);
					if (sts.m_nModel == SlpScaleModel.SR2000)
					{
						bIsSr2000 = true;
					}
					else if (sts.m_nModel == SlpScaleModel.UNI7)
					{
						bIsUni7 = true;
					}
					else if (sts.m_nModel == SlpScaleModel.UNI7NANO || sts.m_nModel == SlpScaleModel.WMAI
								|| sts.m_nModel == SlpScaleModel.NANOAI || sts.m_nModel == SlpScaleModel.WM_AI_NAO
								|| sts.m_nModel == SlpScaleModel.MICRO2)
					{
						bIsNet4 = true;
					}
					
					// Keeps each scale's program ID from before the update, in the same order as
					// aScaleSts, so the journal detail can show the old ID next to the new one.
					if (sts.m_ScaleInfo.m_sProgID != null)
					{
						aSelectedModel.Add(sts.m_ScaleInfo.m_sProgID.ToString().Trim());
					}
					else
					{
						aSelectedModel.Add("");
					}
				}

				SlpClient.m_EventLog.LogMessage(@"Start firmware update");

				// Indirect Ftp Connection
				if (bIsSr2000)
				{
					err = DoFwUpdateFtp(aSelectedScales, out sFwFile);
				}
				else if (bIsUni7)
				{
					err = DoFwUpdateFtpUni7(aSelectedScales, out sFwFile);
				}
				else if (bIsNet4)
				{
					err = DoFwUpdateNet4(aSelectedScales, sts.m_nModel, out sFwFile);
				}

				// Direct Socket Connection
				else
				{
					err = DoFwUpdateSocket(aSelectedScales, out sFwFile);
				}
				
				// A cancel from any step returns quietly, with no error box.
				if (err == SlpErrCode.UserCancel)
				{
					return;
				}
				else if (err == SlpErrCode.OK)
				{
					if (bIsSr2000)
					{
						ShowMessage(Resource.ResourceManage.GetString("MsgUpdateSuccessSr"), MessageBoxIcon.Information);
					}
					else if (bIsUni7)
					{
						ShowMessage(Resource.ResourceManage.GetString("MsgUpdateSuccessUni7"), MessageBoxIcon.Information);
					}
					else if (bIsNet4)
					{
						ShowMessage(Resource.ResourceManage.GetString("MsgUpdateSuccessNet4"), MessageBoxIcon.Information);
					}
					else {
						ShowMessage(Resource.ResourceManage.GetString("MsgUpdateSuccess"), MessageBoxIcon.Information);
					}
					
					string sJournal = "";
					for (int i=0;i<aScaleSts.Count;i++)
					{
						sts = (SlpScaleSts) aScaleSts[i];
						sJournal += "Updated program on scale \"";
						sJournal += sts.m_sName.ToString() + "\" (ID=";
						sJournal += sts.m_nId.ToString() + ") ";
						sJournal += "from file: ";
						sJournal += sFwFile;
						SlpClient.m_EventLog.LogAppEvent(3, sJournal);
					}

					// The wait cursor covers DoRequest, which blocks the UI thread for several
					// seconds of sleeps.
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
					
					// Re-read program ID of the selected scales
					int requestId;
					// Returns 0 when the status read finished and -1 otherwise. It also calls
					// RefreshScale, and the list is read once more on the next line.
					requestId = DoRequest(aSelectedScales);
					listViewScale.GetScaleList( out this.m_scaleStsList, new List<SlpScaleModel>() { SlpScaleModel.TOTALCHECKWEIGHER });
					if (viewFlg)
						RefreshScaleIcon();
					else
						RefreshScaleLst();

					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

					// Update Service Journal Note
					for (int i = 0; i < aScaleSts.Count; i++)
					{
						// Finds the freshly read status by ID so the journal shows the new program
						// ID; if no match is found, sts keeps the value from the previous pass.
						for (int j = 0; j < this.m_scaleStsList.Count; j++)
						{
							if (((SlpScaleSts)aScaleSts[i]).m_nId == (this.m_scaleStsList[j] as SlpScaleSts).m_nId)
							{
								sts = (SlpScaleSts)this.m_scaleStsList[j];
								break;
							}
						}

						// Entries go into the in-memory setup definitions. Each new entry's ID is
						// the current entry count, so a scale with 3 entries gets ID 3.
						SlpScaleDef sdef = SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef(sts.m_nId);

						SlpServiceJournalEntry entryFw = new SlpServiceJournalEntry();
						entryFw.m_nJournalId = sdef.m_ServiceJournal.m_aJournalEntries.Count;
						entryFw.m_dtDateTime = DateTime.Now;
						entryFw.m_sServicePerson = "";
						entryFw.m_sDetails = "";
						string sProgId = "";
						entryFw.m_sSummary = Resource.ResourceManage.GetString("MsgFwJournalSummary");

						// The detail text is filled only when the status re-read succeeded, or
						// always for Net4 scales; otherwise it stays empty.
						if (requestId > -1 || bIsNet4)
						{
							if (!bIsNet4 && (sts.m_ScaleInfo.m_sProgID != null))
							{
								sProgId = sts.m_ScaleInfo.m_sProgID.ToString().Trim();
								entryFw.m_sSummary += " (->[" + sProgId + "])";
							}

							if (bIsNet4 && i < aSelectedModel.Count)
							{
								entryFw.m_sDetails = Resource.ResourceManage.GetString("MsgFwJournalDetailNet4");
							}
							else if ((!bIsSr2000 || !bIsUni7) && i < aSelectedModel.Count)
							{
								entryFw.m_sDetails = String.Format(Resource.ResourceManage.GetString("MsgFwJournalDetail"), (string)aSelectedModel[i], sProgId);
							}
							else
							{
								entryFw.m_sDetails = Resource.ResourceManage.GetString("MsgFwJournalDetailSr") + sFwFile;
							}
						}

						sdef.m_ServiceJournal.m_aJournalEntries.Add(entryFw);
					}
					// A failure to store the journal becomes err and is shown by the error box
					// below.
					err = m_SlpClient.UpdateServiceJournal();
				}
			}
			catch (Exception exc)
			{
				SlpClient.m_EventLog.LogException(exc);
				ClientUtils.ShowErrorMessage(SlpErrCode.ScaleConnectError, exc.Message);
			}

			// Show the error messege
			if (err != SlpErrCode.OK)
			{
				ClientUtils.ShowErrorMessage(err);
			}
		}

		private void listViewScale_Click(object sender, System.EventArgs e)
		{
			// Each click updates the labels and button states for the new selection.
			DoRefreshIP();
		}

		#region ----------	Method ------------

		/// <summary>
		/// While the OS update dialog is open, it is refreshed first, using the ConfigManager
		/// parent's test-link flag. Then the status list is read again and drawn in the current
		/// view.
		/// </summary>
		public void RefreshScale()
		{
			if (this.m_dlgOSUpdate != null)
			{
				m_dlgOSUpdate.m_bDoTestLink = ((ConfigManager)this.ParentForm).m_bIsTestLink;
				m_dlgOSUpdate.RefreshScale();
			}

			this.listViewScale.GetScaleList(out this.m_scaleStsList, new List<SlpScaleModel>() { SlpScaleModel.TOTALCHECKWEIGHER });

			//Status list output.
			if(viewFlg)
				RefreshScaleIcon();
			else
				RefreshScaleLst();
		}

		public void RefreshScaleIcon()
		{
			// The icon view draws from the list view's own data; setting viewFlg here keeps later
			// selection reads on the icon view.
			listViewScale.RefreshScaleStatusIcon();	
			viewFlg = true;
		}

		/// <summary>
		/// Builds a grid of one row per status and four columns: setup name, setup ID, status ID,
		/// and the trimmed program ID or empty text. An exception on a row is swallowed, which
		/// leaves that row's remaining cells null.
		/// </summary>
		public void RefreshScaleLst()
		{
			int nColCount = aHead.Length;
			foreach(string s in aHead){
				this.aColHead.Add(s);
			}
			string[,] str = new string[m_scaleStsList.Count, nColCount];

			// Set the status display item to the list view
			int i;
			for(i = 0; i < m_scaleStsList.Count; i++)
			{
				try
				{
					SlpScaleSts scaleSts = (SlpScaleSts)m_scaleStsList[i];
					// Name and ID come from the setup definition found by the status ID, not from
					// the status object.
					SlpScaleDef scaleDef = Teltavik.Slp.AppLogic.SlpClient.m_Setup.m_ScaleSettings.GetScaleDef(scaleSts.m_nId);

					// List status
					str[i, 0] = scaleDef.m_sName;
					str[i, 1] = scaleDef.m_nId.ToString();
					str[i, 2] = scaleSts.m_nStatusId.ToString();

					// Display program id
					if (scaleSts.m_ScaleInfo.m_sProgID == null)
					{
						str[i, 3] = "";
					}
					else
					{
						str[i, 3] = scaleSts.m_ScaleInfo.m_sProgID.ToString().Trim();
					}
				}
				catch
				{
				}
			}

			listViewScale.RefreshScaleStatusLst(nColCount, aColHead, str, 2, 0);
			viewFlg = false;
		}
		
		/// <summary>
		/// Sets the visibility, enabled state and captions of the controls for the selected scale's
		/// model and for the operations the client supports. With nothing selected, five buttons
		/// are disabled and the labels keep their old text.
		/// </summary>
		public void DoRefreshIP()
		{
			bool bSupportedFWUpdate = m_SlpClient.IsOperationSupported(Setup.SlpOperationId.IL_SR_SCALE_FW_UPDATE);
			bool bSupportedOsUpdate = m_SlpClient.IsOperationSupported(Setup.SlpOperationId.REMOTE_UPDATE);
			bool bSupportedAppUpdate = m_SlpClient.IsOperationSupported(Setup.SlpOperationId.SCALE_APP_FILE_OPERATION);
			SlpScaleSts sts = GetSelectedScale();
			if (sts == null)
			{
				buttonUpdateProgOne.Enabled = false;
				buttonUpdateProgAll.Enabled = false;
				buttonGetProg.Enabled = false;
				buttonUpdateAppOne.Enabled = false;
				buttonUpdateAppAll.Enabled = false;
		
				return;
			}

			buttonUpdateProgOne.Enabled = true;
			buttonUpdateProgAll.Enabled = true;
			buttonGetProg.Enabled = true;
			
			// set to visible default
			lblCurrentProgId.Visible = true;
			labelCurrentProgID.Visible = true;
						
			// set to panel visible default
			panelButton.Visible = true;
			labelDisplay.Visible = true;
			
			// A missing scale info or program ID hides both program ID labels.
			if (sts.m_ScaleInfo == null || sts.m_ScaleInfo.m_sProgID == null)
			{
				labelCurrentProgID.Visible = false;
				lblCurrentProgId.Visible = false;
			}
			else
			{
				labelCurrentProgID.Visible = true;
				lblCurrentProgId.Visible = true;
				lblCurrentProgId.Text = sts.m_ScaleInfo.m_sProgID.ToString().Trim();
			}		
			
			labelCurrentScaleIP.Text = sts.m_sName;

			// EMZ and total checkweighers hide the program buttons and show the display message
			// instead.
			if (sts.m_nModel == SlpScaleModel.EMZ)
			{
				panelButton.Visible = false;
				labelDisplay.Visible = true;
				labelDisplay.Text = Resource.ResourceManage.GetString("lblDisplay");
			}
			else if (sts.m_nModel == SlpScaleModel.SMARTPACK)
			{	
				// SMARTPACK keeps the panel visible but disables all three program buttons.
				buttonUpdateProgOne.Enabled = false;
				buttonUpdateProgAll.Enabled = false;
				buttonGetProg.Enabled = false;
			}
			else if (SlpUtils.IsSR2000Uni7(sts.m_nModel))
			{	
				panelButton.Visible = true;
				labelDisplay.Visible = false;
				buttonUpdateProgOne.Enabled = bSupportedFWUpdate;
				buttonUpdateProgAll.Enabled = bSupportedFWUpdate;
				buttonGetProg.Enabled = false;
				if (SlpUtils.IsUni7(sts.m_nModel))
				{
					// The first flag set wins, in the order UNI_3, UNI_5, WM_NANO; with none set
					// the label shows UNI7.
					if(sts.m_bUNI_3)
					{
						lblScaleName.Text = Resource.ResourceManage.GetString("UNI-3");
					} else if (sts.m_bUNI_5)
					{
						lblScaleName.Text = Resource.ResourceManage.GetString("UNI-5");
					} else if (sts.m_bWM_NANO)
					{
						lblScaleName.Text = Resource.ResourceManage.GetString("WM-NANO");
					}
					else {
						lblScaleName.Text = Resource.ResourceManage.GetString("UNI7");
					}
				}
				else
				{
					lblScaleName.Text = Resource.ResourceManage.GetString("SR-2000A/IL-2000SA");
				}
			}
			else if (sts.m_nModel == SlpScaleModel.TOTALCHECKWEIGHER)
			{
				panelButton.Visible = false;
				labelDisplay.Visible = true;
				labelDisplay.Text = Resource.ResourceManage.GetString("lblDisplay");
			}
			else if (sts.m_nModel == SlpScaleModel.UNI7NANO || sts.m_nModel == SlpScaleModel.WMAI || sts.m_nModel == SlpScaleModel.NANOAI || sts.m_nModel == SlpScaleModel.WM_AI_NAO || sts.m_nModel == SlpScaleModel.MICRO2)
			{
				// The Net4 group is handled like SR2000 and UNI7: update buttons follow firmware
				// support and getting the program is disabled.
				panelButton.Visible = true;
				labelDisplay.Visible = false;
				buttonUpdateProgOne.Enabled = bSupportedFWUpdate;
				buttonUpdateProgAll.Enabled = bSupportedFWUpdate;
				buttonGetProg.Enabled = false;
				if (sts.m_nModel == SlpScaleModel.UNI7NANO)
				{
					lblScaleName.Text = Resource.ResourceManage.GetString("UNI9");
				}
				else if (sts.m_nModel == SlpScaleModel.NANOAI)
				{
					lblScaleName.Text = Resource.ResourceManage.GetString("UNI8");
				}
				else if (sts.m_nModel == SlpScaleModel.WM_AI_NAO)
				{
					lblScaleName.Text = Resource.ResourceManage.GetString("UNI10");
				}
				else if (sts.m_nModel == SlpScaleModel.MICRO2)
				{
					lblScaleName.Text = Resource.ResourceManage.GetString("WMMICRO");
				}
				else
				{
					lblScaleName.Text = Resource.ResourceManage.GetString("WMAI");
				}
			}
			else
			{
				// Every other model enables all three program buttons only when firmware-update
				// support is present.
				panelButton.Visible = true;
				labelDisplay.Visible = false;
				buttonUpdateProgOne.Enabled = bSupportedFWUpdate;
				buttonUpdateProgAll.Enabled = bSupportedFWUpdate;
				buttonGetProg.Enabled = bSupportedFWUpdate;
			}


			// Names the models the chain above did not label. For a model that neither chain
			// names, lblScaleName keeps the text left by the previous selection.
			if (sts.m_nModel == SlpScaleModel.EMZ)
			{
				lblScaleName.Text = Resource.ResourceManage.GetString("EMZ(OMNI,WM4000)");
			}
			else if (sts.m_nModel == SlpScaleModel.SMARTPACK)
			{
				lblScaleName.Text = Resource.ResourceManage.GetString("AC3000");
			}
			else if (sts.m_nModel == SlpScaleModel.SMARTSCALE)
			{
				lblScaleName.Text = Resource.ResourceManage.GetString("AC4000");
			}
			else if (sts.m_nModel == SlpScaleModel.BC4000)
			{
				lblScaleName.Text = Resource.ResourceManage.GetString("BC4000");
			}
			else if (sts.m_nModel == SlpScaleModel.WPL5000)
			{
				lblScaleName.Text = Resource.ResourceManage.GetString("WPL5000/FDP-EMZ");
			}
			else if (sts.m_nModel == SlpScaleModel.SMARTPACK2)
			{
				lblScaleName.Text = Resource.ResourceManage.GetString("AC4000XT");
			}

			// The OS button depends only on operation support, not on the model or the selection.
			buttonUpdateOS.Visible = bSupportedOsUpdate;

			// Update APP  Function
			if (bSupportedAppUpdate)
			{
				// Enabled for Net4 scales first. Outside the Lite and Silk builds this is narrowed
				// below, so only WM_AI_NAO and MICRO2 can update applications.
				buttonUpdateAppOne.Enabled = Teltavik.Slp.Utils.SlpUtils.IsNet4Scale(sts.m_nModel);
				buttonUpdateAppAll.Enabled = Teltavik.Slp.Utils.SlpUtils.IsNet4Scale(sts.m_nModel);
				
				buttonUpdateAppOne.Visible = true;
				buttonUpdateAppAll.Visible = true;

				if (!SlpApp.theApp.m_bIsLiteVersion && !SlpApp.theApp.m_bIsSilkVersion)
				{
					buttonUpdateAppOne.Enabled = (sts.m_nModel == SlpScaleModel.WM_AI_NAO) || (sts.m_nModel == SlpScaleModel.MICRO2);
					buttonUpdateAppAll.Enabled = (sts.m_nModel == SlpScaleModel.WM_AI_NAO) || (sts.m_nModel == SlpScaleModel.MICRO2);
				}
			}
			else
			{
				// Without application-file support both buttons are hidden, not just disabled.
				buttonUpdateAppOne.Visible = false;
				buttonUpdateAppAll.Visible = false;
			}
		
		}

		/// <summary>
		/// Asks the scales for an SR2000_STATUS file, waits 4 seconds, then polls every 2 seconds
		/// until the 7-second timer runs out or the status leaves Executing and None. Returns 0
		/// when the request finished, -1 otherwise, and -2 for an empty list. RefreshScale runs
		/// whether the read succeeded or not.
		/// </summary>
		public int DoRequest(ArrayList aScales)
		{
			int reqId = -1;

			ArrayList aCmdsToSend = new ArrayList(); // SlpScaleCmd list to request

			SlpScaleCmd cmd = null;
			SlpErrCode err = SlpErrCode.OK;
			SlpErrCode complete_err = SlpErrCode.OK;
			SlpScaleCmdStatus status = SlpScaleCmdStatus.Executing;
			int stepsCompleted = 0;
			Hashtable htParams = new Hashtable();
			Hashtable htMessages = new Hashtable();
			Hashtable htResponse = new Hashtable();
			int nSleep = 0;

			if (aScales.Count > 0)
			{
				aCmdsToSend = new ArrayList();
				cmd = new SlpScaleCmd(SlpScaleOp.GET_FILE_FROM_SCALE, (int)SlpDataGrpId.SR2000_STATUS, 0, 0);
				aCmdsToSend.Add(cmd);

				if (m_SlpClient.RequestScaleOp(aScales, aCmdsToSend, out reqId) == SlpErrCode.OK)
				{
					// Wait for response
					System.Threading.Thread.Sleep(4 * 1000);
					SlpTimer timerGetStatus = new SlpTimer(7 * 1000);
					while (!timerGetStatus.IsTimedOut() && (status == SlpScaleCmdStatus.Executing || status == SlpScaleCmdStatus.None))
					{
						nSleep++;
						err = m_SlpClient.GetScaleOpStatus(reqId, out status, out complete_err, out stepsCompleted, out htParams, out htMessages, out htResponse);
						System.Threading.Thread.Sleep(2 * 1000);
					}
				}

				RefreshScale();

				// A refused request leaves status at Executing, so the method returns -1.
				if (err == SlpErrCode.OK && status == SlpScaleCmdStatus.Finished)
					return 0;
				else
					return -1;
			}

			return -2;
		}
		#endregion

		private void ScaleProgramUpdate_Activated(object sender, System.EventArgs e)
		{
			
			ConfigManager prop = (ConfigManager)this.ParentForm;
			// Updates the parent's menu and toolbar to match the current view mode.
			ScaleStatusMonitor.DoActiveMenuToolBar(viewFlg, ref prop, m_SlpClient);
		}

		/// <summary>
		/// Saves the view mode before writing any pending service journal changes to the server.
		/// </summary>
		private void ScaleProgramUpdate_Closed(object sender, System.EventArgs e)
		{
			if (viewFlg)
			{
				m_SlpClient.SetUserProperty("ScaleProgramUpdateViewFlg", "Y");
			}
			else
			{
				m_SlpClient.SetUserProperty("ScaleProgramUpdateViewFlg", "N");
			}

			UpdateSetupServiceJournal();
		}

		/// <summary>
		/// Runs only when m_bModified is set and the server is remote. It fetches the newest scale
		/// settings, with a second argument of true that is later released by LockSetupObject(…,
		/// false). It then copies the local journal lists into the matching definitions by ID and
		/// puts the settings back, so other settings on the server are kept.
		/// </summary>
		private void UpdateSetupServiceJournal()
		{
			int nI;
			int nJ;
			bool bFound = false;

			try
			{
				if (m_bModified && m_SlpClient.m_bIsRemoteServer)
				{
					// Get most up to date scaleSettings - we don't want to overwrite other settings
					SlpScaleSettings scaleSettings;
					object oRec;
					SlpErrCode err = m_SlpClient.GetSetupObject(SlpSetupType.ScaleSettings, true, out oRec);
					if (err != SlpErrCode.OK)
					{
						// If the fetch fails, the error is shown and nothing is written or
						// unlocked.
						ClientUtils.ShowErrorMessage(err);
						return;
					}
					scaleSettings = (SlpScaleSettings)oRec;

					// Update service journal for each scale
					for (nI = 0; nI < this.m_scaleStsList.Count; nI++)
					{
						SlpScaleDef scaleDefNew = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[nI];

						bFound = false;
						for (nJ = 0; (!bFound && (nJ < SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Count)); nJ++)
						{
							SlpScaleDef scaleDef = (SlpScaleDef)scaleSettings.m_aScaleDefs[nJ];
							if (scaleDef.m_nId == scaleDefNew.m_nId)
							{
								// Save new service journal entries to current scale settings
								scaleDef.m_ServiceJournal.m_aJournalEntries = scaleDefNew.m_ServiceJournal.m_aJournalEntries;
								bFound = true;
							}
						}
					}

					// Upate service journal to server
					m_SlpClient.PutSetupObject(SlpSetupType.ScaleSettings, scaleSettings);
					// Release lock
					m_SlpClient.LockSetupObject(SlpSetupType.ScaleSettings, false);
				}
			}
			catch (Exception exc)
			{
				SlpClient.m_EventLog.LogException(exc);
				ClientUtils.ShowErrorMessage(SlpErrCode.ScaleConnectError, exc.Message);
			}
		}

		/// <summary>
		/// Update application file to specified scale
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonUpdateAppOne_Click(object sender, EventArgs e)
		{
			// The status object goes to the journal method; DoAppsUpdate needs only the ID.
			ArrayList aSelectedScales = new ArrayList(); // by Scale ID list

			SlpScaleSts sts = GetSelectedScale();

			if (sts == null)
				return;

			if (sts.m_bIsConnected && sts.m_bIsEnabled)
			{
				aSelectedScales.Add(sts);

				ArrayList aScaleIDs = new ArrayList();
				aScaleIDs.Add(sts.m_nId);

				List<string> appList;
				if (DoAppsUpdate(aScaleIDs, out appList) == SlpErrCode.OK)
				{
					ShowMessage(Resource.ResourceManage.GetString("MsgUpdateAppSuccess"), MessageBoxIcon.Information);
					UpdateServiceJournalForUpdateApps(aSelectedScales, appList);
				}
			}
			else
			{
				ShowMessage(Resource.ResourceManage.GetString("MsgCannotOper"), MessageBoxIcon.Warning);
			}
		}

		private void buttonUpdateAppAll_Click(object sender, EventArgs e)
		{
			ArrayList aSelectedScales = new ArrayList();
			// Despite its name, this list holds scale IDs, which DoAppsUpdate passes to
			// RequestScaleOp.
			ArrayList aScaleMacs = new ArrayList();

			SlpScaleSts sts = GetSelectedScale();
			if (sts == null)
				return;

			// Same filter as the firmware update-all handler: connected, enabled and the same
			// model as the selection.
			for (int i = 0; i < this.m_scaleStsList.Count; i++)
			{
				SlpScaleSts sts2 = (SlpScaleSts)this.m_scaleStsList[i];
				if (sts2.m_bIsConnected && sts2.m_bIsEnabled && sts2.m_nModel == sts.m_nModel)
				{
					aSelectedScales.Add(sts2);
					aScaleMacs.Add(sts2.m_nId);
				}
			}

			if (aSelectedScales.Count > 0)
			{
				List<string> appList;
				if (DoAppsUpdate(aScaleMacs, out appList) == SlpErrCode.OK)
				{
					ShowMessage(Resource.ResourceManage.GetString("MsgUpdateAppSuccess"), MessageBoxIcon.Information);
					UpdateServiceJournalForUpdateApps(aSelectedScales, appList);
				}
			}
			else
			{
				ShowMessage(Resource.ResourceManage.GetString("MsgCannotOper"), MessageBoxIcon.Warning);
			}

		}

		private void buttonUpdateOS_Click(object sender, EventArgs e)
		{
			// The dialog is kept in a field while it is shown modally so RefreshScale can refresh
			// it; finally disposes it and clears the field, even after an exception.
			m_dlgOSUpdate = new ScaleOSUpdate();
			try
			{
				m_dlgOSUpdate.m_SlpClient = m_SlpClient;
				m_dlgOSUpdate.ShowDialog();
			}
			catch (Exception exc)
			{
				SlpClient.m_EventLog.LogException(exc);
				ClientUtils.ShowErrorMessage(SlpErrCode.ScaleConnectError, exc.Message);
			}
			finally
			{
				m_dlgOSUpdate.Dispose();
				m_dlgOSUpdate = null;
			}

		}

		/// <summary>
		/// Lets the user pick applications and sends them as a single FIRMWARE.INF record in an
		/// UPDATE_APPS command. No selection, including closing the dialog without OK, returns
		/// UserCancel, and the caller then shows nothing.
		/// </summary>
		private SlpErrCode DoAppsUpdate(ArrayList aScaleIds, out List<string> sAppList)
		{
			SlpErrCode err = SlpErrCode.OK;
			sAppList = new List<string>();

			using (SelectUpdateApp form = new SelectUpdateApp())
			{
				if (form.ShowDialog() == DialogResult.OK)
				{
					sAppList = form.m_UpdateAppList;
				}
			}

			// If no application is chosen, do nothing
			if (sAppList.Count > 0)
			{
				try
				{
					SlpClient.m_EventLog.LogMessage(String.Format(@"Start applications update (Target: {0})", String.Join(", ", sAppList.ToArray())));

					// Create filename byte
					byte[] cmdId = GetIdByteForFirmwareUpdateTarget();
					// The prefix is 26 bytes and "FIRMWARE.INF" is 12, so the filler is 128 − 26 −
					// 12 − 1 = 89 bytes.
					byte[] fileName = System.Text.Encoding.ASCII.GetBytes("FIRMWARE.INF");
					int length2 = 128 - cmdId.Length - fileName.Length - 1;
					byte[] filler = new byte[length2];
					for (int i = 0; i < filler.Length; i++)
						filler[i] = 0;

					// Create application list text
					string appListStr = String.Join(System.Environment.NewLine, sAppList.ToArray());

					// Create Byte
					byte[] appListdata = System.Text.Encoding.UTF8.GetBytes(appListStr);
					// The record data is the application names joined by new lines and encoded as
					// UTF-8. With names "A" and "B" the data is 4 bytes and the record is 130 + 4
					// = 134 bytes.
					byte[] bytes = new byte[cmdId.Length + fileName.Length + 1 + appListdata.Length + 2 + length2];
					GetFullByte(cmdId, filler, fileName, appListdata, ref bytes);
					ArrayList bytelist = new ArrayList();
					bytelist.Add(bytes);

					// Send SlpScaleCmd
					int requestId = 0;
					ArrayList aCmdsToSend = new ArrayList();
					SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.FIRMWARE_UPDATE, (int)SlpDataGrpId.UPDATE_APPS, 0, 0);
					cmd.m_Tag = bytelist;
					aCmdsToSend.Add(cmd);
					err = m_SlpClient.RequestScaleOp(aScaleIds, aCmdsToSend, out requestId);

					if (err == SlpErrCode.OK)
					{
						using (ScaleCommsProgress progDlg = new ScaleCommsProgress())
						{
							progDlg.m_nRequestId = requestId;
							progDlg.m_SlpClient = m_SlpClient;
							progDlg.ShowDialog();


							// Finished maps to OK, Cancelled to UserCancel and every other status
							// to SCALE_ERROR.
							switch (progDlg.m_Result)
							{
								case SlpScaleCmdStatus.Finished:
									err = SlpErrCode.OK;
									break;
								case SlpScaleCmdStatus.Cancelled:
									err = SlpErrCode.UserCancel;
									break;
								default:
									err = SlpErrCode.SCALE_ERROR;
									break;
							}
						}
					}
				}
				catch (Exception exc)
				{
					err = SlpErrCode.ScaleConnectError;
					SlpClient.m_EventLog.LogException(exc);
				}
			}
			else
			{
				err = SlpErrCode.UserCancel;
			}

			return err;
		}

		private byte[] GetIdByteForFirmwareUpdateTarget()
		{
			// ":30298,:30299,:30300\r\n1,1,"
			return new byte[] { 0x3A,0x33,0x30,0x32,0x39,0x38,0x2C,0x3A,0x33,0x30,0x32,0x39,0x39,0x2C,0x3A,0x33,0x30,0x33,0x30,0x30,0x0D,0x0A,0x31,0x2C,0x31,0x2C };
		}

		/// <summary>
		/// Logs one event per scale, re-reads status through DoRequest, refreshes the list, and
		/// adds one journal entry per scale to the in-memory setup. The application detail is
		/// filled only when the status read returned 0. UpdateServiceJournal then stores the
		/// entries.
		/// </summary>
		private void UpdateServiceJournalForUpdateApps(ArrayList aScales, List<string> sAppList)
		{
			SlpScaleSts sts = null;

			// Update Service Journal Note
			string sJournal = "";
			for (int j = 0; j < aScales.Count; j++)
			{
				sts = (SlpScaleSts)aScales[j];
				sJournal += "Updated application on scale \"";
				sJournal += sts.m_sName.ToString() + "\" (ID=";
				sJournal += sts.m_nId.ToString() + ") ";
				sJournal += "Target Apps: ";
				sJournal += String.Join(", ", sAppList.ToArray());
				// sJournal is not reset between scales, so each logged line also repeats the text
				// logged for the scales before it.
				SlpClient.m_EventLog.LogAppEvent(3, sJournal);
			}


			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

			// Re-read program ID of the selected scales
			int requestId = DoRequest(aScales);

			// DoRequest has already called RefreshScale, so the list is redrawn twice here.
			RefreshScale();

			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

			for (int i = 0; i < aScales.Count; i++)
			{

				for (int j = 0; j < this.m_scaleStsList.Count; j++)
				{
					// If no refreshed status matches the ID, sts keeps the previous scale's value.
					if (((SlpScaleSts)aScales[i]).m_nId == (this.m_scaleStsList[j] as SlpScaleSts).m_nId)
					{
						sts = (SlpScaleSts)this.m_scaleStsList[j];
						break;
					}
				}

				SlpScaleDef sdef = SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef(sts.m_nId);

				// Update Service Journal
				SlpServiceJournalEntry entry = new SlpServiceJournalEntry();
				// Journal IDs are assigned by count, so a scale with 5 entries gets ID 5.
				entry.m_nJournalId = sdef.m_ServiceJournal.m_aJournalEntries.Count;
				entry.m_dtDateTime = DateTime.Now;
				entry.m_sServicePerson = "";
				entry.m_sDetails = "";
				entry.m_sSummary = Resource.ResourceManage.GetString("MsgAppJournalSummary");
				if (requestId == 0)
				{
					entry.m_sDetails = String.Format(Resource.ResourceManage.GetString("MsgAppJournalDetail"), String.Join(", ", sAppList.ToArray()));
				}
				sdef.m_ServiceJournal.m_aJournalEntries.Add(entry);
			}

			// Update in the DB
			m_SlpClient.UpdateServiceJournal();
		}
	}
}
