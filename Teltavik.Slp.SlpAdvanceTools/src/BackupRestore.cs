/*
 * Lets the user pick one scale from a status view (icon or list mode) and back up its setup to a
 * local file, restore a chosen backup file to it, view a backup's record counts, or clear its RAM
 * setup. Every scale operation follows the same path through m_SlpClient: optionally upload a work
 * file to get a server file id, call RequestScaleOp with a one-scale target list and a command
 * list, wait in a modal ScaleCommsProgress dialog, then act only if m_Result is Finished. Backup
 * dates and paths live in the scale's SlpScaleDef inside the shared SlpClient.m_Setup, and
 * m_bModified records that one changed. On close the view mode is saved as a user property and,
 * for a remote server, the changed backup fields are written into the server's ScaleSettings
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpClientTools;
using System.Drawing;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.Utils;
using System.IO;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// Backup, restore and RAM clear of the scale setup.
	/// </summary>
	public class BackupRestore : FormEx
	{
      /// <summary>
      /// Must be assigned before the form loads, because the Load handler reads the database name,
      /// user properties and supported operations through it.
      /// </summary>
      public SlpClient m_SlpClient;

		private ButtonEx buttonBackup;
		private ButtonEx buttonRestore;
		private ButtonEx buttonShowSummary;
		private ButtonEx buttonSelect;
      private System.Windows.Forms.ImageList imageListButton;
      private ButtonEx bottonView;
      private GroupBoxEx groupBox1;
      private GroupBoxEx groupBox2;
      private LabelTitleEx label1;
      private LabelTitleEx label2;
      private LabelTitleEx lableBackUp;
      private System.ComponentModel.IContainer components;
      /// <summary>
      /// True for icon view, false for list view; decides which selected-index collection
      /// GetSelectedScale and DoRefreshFile read, and is saved as "BackupRestoreViewFlg" on close.
      /// </summary>
      private bool viewFlg = false;
      /// <summary>
      /// Path of the backup file last written by a backup or opened by the backup summary button.
      /// </summary>
      private string sOpenFileName = "";
      private ScaleStatusControlIView scaleStatusControlIView;
      /// <summary>
      /// Scale statuses filled by GetScaleList for the eT3x00 model filter; DoRefreshFile and
      /// UpdateSetupBackupRestore index it by position.
      /// </summary>
      private SlpArrayList m_ScaleStsList;
      /// <summary>
      /// Set when a backup or a newly selected restore file changes a scale definition;
      /// UpdateSetupBackupRestore writes back to the server only when it is true.
      /// </summary>
      private bool m_bModified = false;

      /// <summary>
      /// Column headers handed to the list view; RefreshScaleLst appends the entries of aHead to
      /// it.
      /// </summary>
      ArrayList aColHead = new ArrayList();
      /// <summary>
      /// Two localized headers, so the list has two columns, matching the second dimension of the
      /// rows built in RefreshScaleLst.
      /// </summary>
      string[] aHead = { ResourceManage.GetString("Scale"), ResourceManage.GetString("Last Backup") };
      /// <summary>
      /// Holds whether RestoreEnabled is supported; when false the Load handler disables every
      /// action button after the view is filled.
      /// </summary>
      private bool bisShow = true;
      private TextBox txtFold1;
      private TextBox txtFold2;
      private ImageList imageList;
      /// <summary>
      /// Default message for a disabled or disconnected scale; the Load handler replaces it with
      /// the "MsgCannotOper" resource only when it gets past the empty-list return.
      /// </summary>
      private string sErrMess = "Operation unavailable! \r\n" +
       "The selected scale is disabled or not connected.";
      private ButtonEx buttonRamClear;
      private ImageList smallImageList;
      private CheckBoxEx checkBoxSlp3;

      /// <summary>
      /// ChangeControlText runs after InitializeComponent so that the controls it translates
      /// already exist.
      /// </summary>
      public BackupRestore()
      {
         Application.EnableVisualStyles();

         //
         // Required for Windows Form Designer support
         //
         InitializeComponent();
         ResourceManage.ChangeControlText(Controls);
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupRestore));
         this.buttonBackup = new Teltavik.Slp.UI.WinControls.ButtonEx();
         this.imageListButton = new System.Windows.Forms.ImageList(this.components);
         this.buttonRestore = new Teltavik.Slp.UI.WinControls.ButtonEx();
         this.buttonShowSummary = new Teltavik.Slp.UI.WinControls.ButtonEx();
         this.smallImageList = new System.Windows.Forms.ImageList(this.components);
         this.groupBox1 = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
         this.txtFold1 = new System.Windows.Forms.TextBox();
         this.lableBackUp = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
         this.label1 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
         this.groupBox2 = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
         this.label2 = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
         this.checkBoxSlp3 = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
         this.bottonView = new Teltavik.Slp.UI.WinControls.ButtonEx();
         this.buttonSelect = new Teltavik.Slp.UI.WinControls.ButtonEx();
         this.txtFold2 = new System.Windows.Forms.TextBox();
         this.imageList = new System.Windows.Forms.ImageList(this.components);
         this.buttonRamClear = new Teltavik.Slp.UI.WinControls.ButtonEx();
         this.scaleStatusControlIView = new Teltavik.Slp.SlpAdvanceTools.ScaleStatusControlIView();
         this.groupBox1.SuspendLayout();
         this.groupBox2.SuspendLayout();
         this.SuspendLayout();
         // 
         // buttonBackup
         // 
         this.buttonBackup.BackImage = null;
         this.buttonBackup.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.OKEx;
         this.buttonBackup.Image = ((System.Drawing.Image)(resources.GetObject("buttonBackup.Image")));
         this.buttonBackup.ImeMode = System.Windows.Forms.ImeMode.NoControl;
         this.buttonBackup.Location = new System.Drawing.Point(17, 74);
         this.buttonBackup.Name = "buttonBackup";
         this.buttonBackup.Size = new System.Drawing.Size(62, 30);
         this.buttonBackup.TabIndex = 1;
         this.buttonBackup.Text = "&Backup";
         this.buttonBackup.UseVisualStyleBackColor = false;
         this.buttonBackup.Click += new System.EventHandler(this.buttonBackup_Click);
         // 
         // imageListButton
         // 
         this.imageListButton.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListButton.ImageStream")));
         this.imageListButton.TransparentColor = System.Drawing.Color.Transparent;
         this.imageListButton.Images.SetKeyName(0, "");
         this.imageListButton.Images.SetKeyName(1, "");
         // 
         // buttonRestore
         // 
         this.buttonRestore.BackImage = null;
         this.buttonRestore.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.RestoreConfigEx;
         this.buttonRestore.Image = ((System.Drawing.Image)(resources.GetObject("buttonRestore.Image")));
         this.buttonRestore.ImeMode = System.Windows.Forms.ImeMode.NoControl;
         this.buttonRestore.Location = new System.Drawing.Point(17, 74);
         this.buttonRestore.Name = "buttonRestore";
         this.buttonRestore.Size = new System.Drawing.Size(62, 30);
         this.buttonRestore.TabIndex = 3;
         this.buttonRestore.Text = "&Restore";
         this.buttonRestore.UseVisualStyleBackColor = false;
         this.buttonRestore.Click += new System.EventHandler(this.buttonRestore_Click);
         // 
         // buttonShowSummary
         // 
         this.buttonShowSummary.BackImage = null;
         this.buttonShowSummary.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.InfoEx;
         this.buttonShowSummary.Image = ((System.Drawing.Image)(resources.GetObject("buttonShowSummary.Image")));
         this.buttonShowSummary.ImeMode = System.Windows.Forms.ImeMode.NoControl;
         this.buttonShowSummary.Location = new System.Drawing.Point(86, 74);
         this.buttonShowSummary.Name = "buttonShowSummary";
         this.buttonShowSummary.Size = new System.Drawing.Size(62, 30);
         this.buttonShowSummary.TabIndex = 2;
         this.buttonShowSummary.Text = "&View Summary...";
         this.buttonShowSummary.UseVisualStyleBackColor = false;
         this.buttonShowSummary.Click += new System.EventHandler(this.buttonShowSummary_Click);
         // 
         // smallImageList
         // 
         this.smallImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("smallImageList.ImageStream")));
         this.smallImageList.TransparentColor = System.Drawing.Color.Transparent;
         this.smallImageList.Images.SetKeyName(0, "");
         this.smallImageList.Images.SetKeyName(1, "");
         this.smallImageList.Images.SetKeyName(2, "");
         // 
         // groupBox1
         // 
         this.groupBox1.BackColor = System.Drawing.Color.WhiteSmoke;
         this.groupBox1.Controls.Add(this.txtFold1);
         this.groupBox1.Controls.Add(this.lableBackUp);
         this.groupBox1.Controls.Add(this.label1);
         this.groupBox1.Controls.Add(this.buttonBackup);
         this.groupBox1.Controls.Add(this.buttonShowSummary);
         this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
         this.groupBox1.Location = new System.Drawing.Point(382, 12);
         this.groupBox1.Name = "groupBox1";
         this.groupBox1.Size = new System.Drawing.Size(556, 121);
         this.groupBox1.TabIndex = 3;
         this.groupBox1.TabStop = false;
         this.groupBox1.Text = "Backup";
         // 
         // txtFold1
         // 
         this.txtFold1.Enabled = false;
         this.txtFold1.Location = new System.Drawing.Point(11, 44);
         this.txtFold1.Name = "txtFold1";
         this.txtFold1.ReadOnly = true;
         this.txtFold1.Size = new System.Drawing.Size(530, 21);
         this.txtFold1.TabIndex = 9;
         // 
         // lableBackUp
         // 
         this.lableBackUp.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
         this.lableBackUp.ImeMode = System.Windows.Forms.ImeMode.NoControl;
         this.lableBackUp.Location = new System.Drawing.Point(120, 23);
         this.lableBackUp.Name = "lableBackUp";
         this.lableBackUp.Size = new System.Drawing.Size(180, 14);
         this.lableBackUp.TabIndex = 1;
         // 
         // label1
         // 
         this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
         this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
         this.label1.Location = new System.Drawing.Point(11, 22);
         this.label1.Name = "label1";
         this.label1.Size = new System.Drawing.Size(289, 19);
         this.label1.TabIndex = 0;
         this.label1.Text = "Last Backup:";
         // 
         // groupBox2
         // 
         this.groupBox2.BackColor = System.Drawing.Color.WhiteSmoke;
         this.groupBox2.Controls.Add(this.label2);
         this.groupBox2.Controls.Add(this.checkBoxSlp3);
         this.groupBox2.Controls.Add(this.bottonView);
         this.groupBox2.Controls.Add(this.buttonSelect);
         this.groupBox2.Controls.Add(this.txtFold2);
         this.groupBox2.Controls.Add(this.buttonRestore);
         this.groupBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
         this.groupBox2.Location = new System.Drawing.Point(382, 146);
         this.groupBox2.Name = "groupBox2";
         this.groupBox2.Size = new System.Drawing.Size(556, 130);
         this.groupBox2.TabIndex = 4;
         this.groupBox2.TabStop = false;
         this.groupBox2.Text = "Restore";
         // 
         // label2
         // 
         this.label2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
         this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
         this.label2.Location = new System.Drawing.Point(11, 22);
         this.label2.Name = "label2";
         this.label2.Size = new System.Drawing.Size(263, 19);
         this.label2.TabIndex = 1;
         this.label2.Text = "Backup File";
         // 
         // checkBoxSlp3
         // 
         this.checkBoxSlp3.Location = new System.Drawing.Point(130, 21);
         this.checkBoxSlp3.Name = "checkBoxSlp3";
         this.checkBoxSlp3.Size = new System.Drawing.Size(127, 19);
         this.checkBoxSlp3.TabIndex = 11;
         this.checkBoxSlp3.Text = "SLP-3 Backup File";
         this.checkBoxSlp3.UseVisualStyleBackColor = true;
         this.checkBoxSlp3.Visible = false;
         this.checkBoxSlp3.CheckedChanged += new System.EventHandler(this.checkBoxSlp3_CheckedChanged);
         // 
         // bottonView
         // 
         this.bottonView.BackImage = null;
         this.bottonView.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.InfoEx;
         this.bottonView.Image = ((System.Drawing.Image)(resources.GetObject("bottonView.Image")));
         this.bottonView.ImeMode = System.Windows.Forms.ImeMode.NoControl;
         this.bottonView.Location = new System.Drawing.Point(86, 74);
         this.bottonView.Name = "bottonView";
         this.bottonView.Size = new System.Drawing.Size(62, 30);
         this.bottonView.TabIndex = 5;
         this.bottonView.Text = "&View Summary...";
         this.bottonView.UseVisualStyleBackColor = false;
         this.bottonView.Click += new System.EventHandler(this.bottonView_Click);
         // 
         // buttonSelect
         // 
         this.buttonSelect.BackImage = null;
         this.buttonSelect.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.FolderEx;
         this.buttonSelect.Image = ((System.Drawing.Image)(resources.GetObject("buttonSelect.Image")));
         this.buttonSelect.ImeMode = System.Windows.Forms.ImeMode.NoControl;
         this.buttonSelect.Location = new System.Drawing.Point(155, 74);
         this.buttonSelect.Name = "buttonSelect";
         this.buttonSelect.Size = new System.Drawing.Size(62, 30);
         this.buttonSelect.TabIndex = 4;
         this.buttonSelect.Text = "&Select...";
         this.buttonSelect.UseVisualStyleBackColor = false;
         this.buttonSelect.Click += new System.EventHandler(this.buttonSelect_Click);
         // 
         // txtFold2
         // 
         this.txtFold2.Enabled = false;
         this.txtFold2.Location = new System.Drawing.Point(11, 44);
         this.txtFold2.Name = "txtFold2";
         this.txtFold2.ReadOnly = true;
         this.txtFold2.Size = new System.Drawing.Size(530, 21);
         this.txtFold2.TabIndex = 10;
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
         // 
         // buttonRamClear
         // 
         this.buttonRamClear.BackImage = null;
         this.buttonRamClear.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.CancelEx;
         this.buttonRamClear.Image = ((System.Drawing.Image)(resources.GetObject("buttonRamClear.Image")));
         this.buttonRamClear.ImeMode = System.Windows.Forms.ImeMode.NoControl;
         this.buttonRamClear.Location = new System.Drawing.Point(399, 282);
         this.buttonRamClear.Name = "buttonRamClear";
         this.buttonRamClear.Size = new System.Drawing.Size(62, 30);
         this.buttonRamClear.TabIndex = 0;
         this.buttonRamClear.Text = "&Clear RAM Setup on Scale...";
         this.buttonRamClear.UseVisualStyleBackColor = false;
         this.buttonRamClear.Click += new System.EventHandler(this.buttonRamClear_Click);
         // 
         // scaleStatusControlIView
         // 
         this.scaleStatusControlIView.Dock = System.Windows.Forms.DockStyle.Left;
         this.scaleStatusControlIView.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
         this.scaleStatusControlIView.Location = new System.Drawing.Point(0, 0);
         this.scaleStatusControlIView.Name = "scaleStatusControlIView";
         this.scaleStatusControlIView.Size = new System.Drawing.Size(376, 463);
         this.scaleStatusControlIView.TabIndex = 15;
         this.scaleStatusControlIView.Click += new System.EventHandler(this.scaleStatusControlIView_Click);
         // 
         // BackupRestore
         // 
         this.AutoScroll = true;
         this.ClientSize = new System.Drawing.Size(944, 463);
         this.Controls.Add(this.scaleStatusControlIView);
         this.Controls.Add(this.buttonRamClear);
         this.Controls.Add(this.groupBox2);
         this.Controls.Add(this.groupBox1);
         this.Font = new System.Drawing.Font("Tahoma", 9F);
         this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
         this.Location = new System.Drawing.Point(10, 40);
         this.MaximizeBox = false;
         this.Name = "BackupRestore";
         this.ShowInTaskbar = false;
         this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
         this.Text = "BackupRestore";
         this.Load += new System.EventHandler(this.BackupRestore_Load);
         this.Closed += new System.EventHandler(this.BackupRestore_Closed);
         this.Activated += new System.EventHandler(this.BackupRestore_Activated);
         this.groupBox1.ResumeLayout(false);
         this.groupBox1.PerformLayout();
         this.groupBox2.ResumeLayout(false);
         this.groupBox2.PerformLayout();
         this.ResumeLayout(false);

		}
		#endregion

      /// <summary>
      /// Mirrors the SLP-3 checkbox; it is copied into the static SlpScaleBackup.m_bSLP3BackupFile
      /// before a restore or a restore-file summary, so it affects every SlpScaleBackup read after
      /// that.
      /// </summary>
      bool m_bSLP3BackupFile = false;

      /// <summary>
      /// Returns the status of the one scale selected in the active view, read from that view's own
      /// list; returns null when none or more than one item is selected, so every caller treats
      /// null as "do nothing".
      /// </summary>
      private SlpScaleSts GetSelectedScale()
      {
         if (viewFlg)
         {
            if (scaleStatusControlIView.IconSelectedIndices.Count != 1)
               return null;
            else
               return (SlpScaleSts)((ArrayList)scaleStatusControlIView.m_scaleStsListIcon)[scaleStatusControlIView.IconSelectedIndices[0]];
         }

         else
         {
            if (scaleStatusControlIView.LstSelectedIndices.Count != 1)
               return null;
            else
               return (SlpScaleSts)((ArrayList)scaleStatusControlIView.m_scaleStsListLst)[scaleStatusControlIView.LstSelectedIndices[0]];
         }
      }

		/// <summary>
		/// Backs up the selected scale: an empty work file is uploaded, the scale fills it through
		/// a backup command, and the result is downloaded, renamed to the chosen .abk path and
		/// recorded in the scale definition before its summary is shown.
		/// </summary>
		private void buttonBackup_Click(object sender, System.EventArgs e)
		{
			try
			{
            string str;
           
            ArrayList aTarg = new ArrayList();
				SlpScaleSts scaleSts = GetSelectedScale();
				if (scaleSts == null)
					return;

				// Without a setup definition there is nowhere to record the backup, so the click
				// is ignored silently.
				SlpScaleDef scaleDef = SlpClient.m_Setup.m_ScaleSettings.GetScaleDef( scaleSts.m_nId );
            if (scaleDef == null)
               return;

				// Backup needs a live scale; a disconnected or disabled one gets the warning
				// message and no file dialog.
				if (!scaleSts.m_bIsConnected || !scaleSts.m_bIsEnabled)
				{
					MessageBox.Show(sErrMess, Teltavik.Slp.Resource.ResourceManage.GetString( "iView" ), 
						MessageBoxButtons.OK, 
						MessageBoxIcon.Exclamation);
					return;
				}


				aTarg.Add( scaleSts.m_nId );

				string sResultFile = string.Empty;
				// The target path is chosen before any scale traffic, so cancelling here leaves
				// the scale and server untouched.
				using (SaveFileDialog dlgFileSave = new SaveFileDialog())
				{
					dlgFileSave.Filter = ResourceManage.GetString("titleBackupFiles");
					if (dlgFileSave.ShowDialog() != DialogResult.OK )
						return;

					sResultFile = dlgFileSave.FileName;
				}

				// Upload the empty file
				int nWorkFileId;
				ArrayList aCmds = new ArrayList();
				// The work file in the startup folder is created or truncated to zero bytes;
				// uploading it gives the server-side file id that the backup command writes into.
				string sLocalFile = Application.StartupPath + "\\Backup.wrk";
				File.Create(sLocalFile).Close();

				// A zero error code means the upload succeeded; only then is there a work file id
				// to use and later remove.
				SlpErrCode nErrCode = m_SlpClient.SendFileToServer( sLocalFile, out nWorkFileId );
				if (nErrCode == 0)
				{
					// Add a command to perform backup
					SlpScaleCmd backupCmd = new SlpScaleCmd(SlpScaleOp.ScaleBackup, 
						(Int32)SlpScaleCmd.SlpScaleMiscCmd.Backup, 
						nWorkFileId,
						nWorkFileId);
					aCmds.Add( backupCmd );

               int nRequestId;
					nErrCode = m_SlpClient.RequestScaleOp(aTarg, aCmds, out nRequestId );
					if (nErrCode == 0)
					{
                  using (ScaleCommsProgress DlgCommsProgress = new ScaleCommsProgress())
                  {
                     DlgCommsProgress.m_nRequestId = nRequestId;
                     DlgCommsProgress.m_SlpClient = m_SlpClient;
                     // The progress dialog is shown without its progress display for the backup.
                     DlgCommsProgress.IsVisbleProgress = false;
                     DlgCommsProgress.ShowDialog();

                     if (DlgCommsProgress.m_Result == SlpScaleCmdStatus.Finished)
                     {
                        // Only move the file if the command has finished successfully (otherwise the
                        // server task will not get to delete it!)
                        m_SlpClient.GetFileFromServer( nWorkFileId, sLocalFile );

                        MessageBox.Show("Scale backup completed OK", Teltavik.Slp.Resource.ResourceManage.GetString( "iView" ),
                           MessageBoxButtons.OK, MessageBoxIcon.Exclamation );

                       

                        sOpenFileName = sResultFile;
                        // A missing .abk extension is appended, e.g. "D:\bk\shop1" ends in "hop1",
                        // so the path becomes "D:\bk\shop1.abk"; "D:\bk\shop1.abk" is kept as is.
                        if (sOpenFileName.Trim().Substring(sOpenFileName.Length - 4) != ".abk")
                           sOpenFileName = sOpenFileName.Trim() + ".abk";
                        txtFold2.Text = sOpenFileName;

                        // File.Move throws when the destination exists, so an older file at the
                        // chosen path is deleted first.
                        if (File.Exists(sOpenFileName))
                           File.Delete(sOpenFileName);
                        File.Move(sLocalFile, sOpenFileName);

                        

                        // The moved file is looked up by name in its folder so the label shows its
                        // last write time and the top box its full path.
                        System.IO.FileInfo f = new System.IO.FileInfo(sOpenFileName);

                        System.IO.DirectoryInfo dirParent = new System.IO.DirectoryInfo(f.DirectoryName);
                        foreach (System.IO.FileInfo fileMatch in dirParent.GetFiles(f.Name))
                        {
                           lableBackUp.Text = fileMatch.LastWriteTime.ToString();
                           txtFold1.Text = fileMatch.FullName.ToString();

                            
                        }

                        
                        //PUtting into log
                        str = string.Format(ResourceManage.GetString("BackupMessage"), scaleSts.m_sAddress,scaleSts.m_nId,txtFold1.Text);
                        // The log entry uses the "BackupMessage" pattern with the scale address,
                        // scale id and backup path.
                        SlpClient.m_EventLog.LogAppEvent((int)SlpIViewEvent.Backup, str);
                        
                        // The new backup becomes both the last backup and the selected restore
                        // file for this scale, and m_bModified makes the close handler write these
                        // fields back.
                        scaleDef.m_sLastBackup = lableBackUp.Text;
                        scaleDef.m_sFileName = txtFold1.Text;

                        scaleDef.m_sSelectedRestoreFile = scaleDef.m_sFileName;

                        m_bModified = true;

                        // The summary is read back from the newly saved file; if reading fails, no
                        // summary is shown and no error is reported.
                        SlpScaleBackup scaleBackup = new SlpScaleBackup(sOpenFileName, 
               scaleSts.m_nModel);

                        if ( scaleBackup.RefreshBackupSummary() == SlpErrCode.ERR_NONE )
                        {
                           using( BackupSummary dlgBackupSummary = new  BackupSummary() )
                           {
                              dlgBackupSummary.m_aRecCounts = scaleBackup.m_aRecCounts;
                              dlgBackupSummary.m_nModel     = scaleSts.m_nModel;
                              dlgBackupSummary.m_bIsUni3     = scaleSts.m_bUNI_3;
                              dlgBackupSummary.ShowDialog();
                           }
                        }
                     }
                  }
					}
					// The server work file is removed once the upload has succeeded, whether or
					// not the backup request or command completed.
					m_SlpClient.RemoveWorkFile( nWorkFileId );
				}
			}
			catch (System.Exception ex)
			{
				// Any exception is logged and shown as an internal error, so a failed backup never
				// closes the form.
				SlpClient.m_EventLog.LogException( ex );
				ClientUtils.ShowErrorMessage( SlpErrCode.InternalSoftError, ex.Message );
			}
		}


      /// <summary>
      /// Restores the file in the restore box to the selected scale: the file is validated first,
      /// the user picks which parts to restore, the file is uploaded and sent with a restore
      /// command, and a print command follows.
      /// </summary>
      private void buttonRestore_Click(object sender, System.EventArgs e)
      {
         SlpErrCode nErrCode = SlpErrCode.ERR_NONE;
         try
         {
            string str; //used for logging
            SlpScaleSts scaleSts = GetSelectedScale();
            // Unlike backup, no selection, a disconnected scale and a disabled scale all get the
            // same warning.
            if (scaleSts == null || !scaleSts.m_bIsConnected || !scaleSts.m_bIsEnabled)
            {
               MessageBox.Show(sErrMess, Teltavik.Slp.Resource.ResourceManage.GetString("iView"),
                  MessageBoxButtons.OK,
                  MessageBoxIcon.Exclamation);
               return;
            }
            ArrayList aTarg = new ArrayList();
            int nRequestId;
            aTarg.Add(scaleSts.m_nId);

            // The SLP-3 flag is set on the class before reading, so RefreshBackupSummary sees the
            // checkbox state.
            SlpScaleBackup backupFile = new SlpScaleBackup(txtFold2.Text, scaleSts.m_nModel);
            SlpScaleBackup.m_bSLP3BackupFile = m_bSLP3BackupFile;

            // The file is checked before any dialog or scale traffic; a failure reaches the error
            // branches at the end.
            nErrCode = backupFile.RefreshBackupSummary();

            if (nErrCode == SlpErrCode.ERR_NONE)
            {

               // The RestoreScale dialog is given the model and UNI-3 flag; cancelling returns
               // before anything is sent, including the print command.
               using (RestoreScale restoreScale = new RestoreScale())
               {
                  restoreScale.m_nModel = scaleSts.m_nModel;
                  restoreScale.m_bIsUni3 = scaleSts.m_bUNI_3;
                  if (restoreScale.ShowDialog() != DialogResult.OK)
                     return;
                  ArrayList aCheckNum = new ArrayList();
                  aCheckNum = restoreScale.aCheckNum;


                  
                  int nWorkFileId1;
                  
                  ArrayList aRestoreTypes = new ArrayList();
                  // Builds 99 flags where index i is true when the dialog returned i; for checked
                  // numbers {2, 91}, only indexes 2 and 91 are true.
                  for (int i = 0; i < 99; i++)
                  {
                     if (aCheckNum.Contains(i))
                     {
                        aRestoreTypes.Add(true);

                     }
                     else
                     {
                        aRestoreTypes.Add(false);
                     }

                  }
                  // When flag 91 is set, DeleteOnScale is called for TABLE_SSET_2 with 0 before
                  // the restore file is uploaded.
                  if ((bool)aRestoreTypes[91])
                  {
                     int t = 0;
                     m_SlpClient.DeleteOnScale(SlpDataTableId.TABLE_SSET_2, t);

                  }

                 
                  // The backup file itself is uploaded as the work file, and its id is used for
                  // both file arguments of the restore command.
                  if (m_SlpClient.SendFileToServer( txtFold2.Text, out nWorkFileId1 ) == 0)
                  {
                     SlpScaleCmd restoreCmd = new SlpScaleCmd(
                        SlpScaleOp.ScaleMiscCmd,
                        (Int32)SlpScaleCmd.SlpScaleMiscCmd.Restore,
                        nWorkFileId1,
                        nWorkFileId1);

                     // The restore flags travel with the command in m_Tag.
                     restoreCmd.m_Tag = aRestoreTypes;

                     ArrayList aCmds = new ArrayList();
                     aCmds.Add(restoreCmd);

                     nErrCode = m_SlpClient.RequestScaleOp(aTarg, aCmds, out nRequestId);
                     if (nErrCode == 0)
                     {
                        using (ScaleCommsProgress DlgCommsProgress = new ScaleCommsProgress())
                        {
                           DlgCommsProgress.m_nRequestId = nRequestId;
                           DlgCommsProgress.m_nFlg = 0;
                           DlgCommsProgress.m_SlpClient = m_SlpClient;
                           DlgCommsProgress.ShowDialog();

                           // Any result other than Finished leaves the method here, without the
                           // success message, log entry or print command.
                           if (DlgCommsProgress.m_Result != SlpScaleCmdStatus.Finished)
                              return;
                        }

                        MessageBox.Show("Scale restore completed OK", Teltavik.Slp.Resource.ResourceManage.GetString("iView"),
                           MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                        str = string.Format(ResourceManage.GetString("RestoreMessage"), scaleSts.m_sAddress, scaleSts.m_nId, txtFold2.Text);
                        // Restores are logged with the Backup event id, using the "RestoreMessage"
                        // pattern with address, id and file path.
                        SlpClient.m_EventLog.LogAppEvent((int)SlpIViewEvent.Backup, str);
                     }

                     m_SlpClient.RemoveWorkFile(nWorkFileId1);
                  } 
               }

               // A print command goes to the same scale after the restore block whenever the user
               // confirmed the restore dialog, even if the upload or request failed; its result is
               // not checked and no progress is shown.
               ArrayList aCmds1 = new ArrayList();
               int nRequestId1;
               SlpScaleCmd scaleCmd = new SlpScaleCmd(SlpScaleOp.ScaleMiscCmd, (Int32)SlpScaleCmd.SlpScaleMiscCmd.Print, 0, 0);
               aCmds1.Add(scaleCmd);
               
            m_SlpClient.RequestScaleOp(aTarg, aCmds1, out nRequestId1);
            
            }
            else if (nErrCode == SlpErrCode.ERR_FILE_SLP3_BAC_FILE)
               ClientUtils.ShowErrorMessage(nErrCode);
            else
               ClientUtils.ShowErrorMessage( nErrCode, ResourceManage.GetString( "Error opening backup file" ) );
         }
         catch (System.Exception ex)
         {
            SlpClient.m_EventLog.LogException(ex);
            ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, ex.Message);
         }
      }

		/// <summary>
		/// Sets up the form: title, saved view mode, supported operations, the scale list for the
		/// eT3x00 filter, and button states.
		/// </summary>
		private void BackupRestore_Load(object sender, System.EventArgs e)
		{
			try
			{
            this.Text = this.Text + " - " + m_SlpClient.GetDBName;

            m_bSLP3BackupFile = false;

            // Only "Y" selects icon view; any other stored value, or none, selects list view.
            if (m_SlpClient.GetUserProperty("BackupRestoreViewFlg") == "Y")
               viewFlg = true;
            else
               viewFlg = false;

            bisShow = m_SlpClient.IsOperationSupported(SlpOperationId.RestoreEnabled);
            scaleStatusControlIView.m_SlpClient = m_SlpClient;


            List<SlpScaleModel> aModels = new List<SlpScaleModel>();
            aModels.Add(SlpScaleModel.eT3x00);

            scaleStatusControlIView.GetScaleList(out m_ScaleStsList, aModels);

            // The restore button stays off when restores are not supported, even when scales
            // exist.
            if (!m_SlpClient.IsOperationSupported(SlpOperationId.RestoreEnabled))
            {
               buttonRestore.Enabled = false;
            }

            // With no scales every action button is disabled and the method returns, so the view
            // and file boxes are never filled.
            if (m_ScaleStsList.Count <= 0)
            {
               buttonBackup.Enabled = false;
               buttonRamClear.Enabled = false;
               buttonRestore.Enabled = false;
               buttonSelect.Enabled = false;
               buttonShowSummary.Enabled = false;
               bottonView.Enabled = false;
               return;
            }
            else
            {
               // The restore button is left out here because its state depends on support and on
               // the selected scale, which DoRefreshFile sets next.
               buttonBackup.Enabled = true;
               buttonRamClear.Enabled = true;
               buttonSelect.Enabled = true;
               buttonShowSummary.Enabled = true;
               bottonView.Enabled = true;
            }

            // Fills the scale view in the saved mode, then the file boxes for the first selection.
            if (viewFlg)
               RefreshScaleIcon();
            else RefreshScaleLst();

            DoRefreshFile();

            // Runs after DoRefreshFile so that, when restores are unsupported, its enabling of the
            // buttons is overridden.
            if (!bisShow)
            {
               buttonBackup.Enabled = false;
               buttonRamClear.Enabled = false;
               buttonRestore.Enabled = false;
               buttonSelect.Enabled = false;
               buttonShowSummary.Enabled = false;
               bottonView.Enabled = false;
            }

         
            
            sErrMess = ResourceManage.GetString("MsgCannotOper");

         

         }
			catch (System.Exception ex)
			{
				SlpClient.m_EventLog.LogException( ex );
				ClientUtils.ShowErrorMessage( SlpErrCode.InternalSoftError, ex.Message );
			}
		}



      private void buttonClose_Click(object sender, System.EventArgs e)
      {
         Close();
      }

      /// <summary>
      /// Shows the record counts of the last backup file in the top box; the static SLP-3 flag is
      /// not set here, so the value left by the last restore or restore-file summary applies.
      /// </summary>
      private void buttonShowSummary_Click(object sender, System.EventArgs e)
      {
         SlpErrCode nErrCode = SlpErrCode.ERR_NONE;
         try
         {
            SlpScaleSts scaleSts = GetSelectedScale();
               if (scaleSts == null)
                  return;

            sOpenFileName = txtFold1.Text;


            SlpScaleBackup scaleBackup = new SlpScaleBackup(sOpenFileName, 
               scaleSts.m_nModel);

            nErrCode = scaleBackup.RefreshBackupSummary();

            if (nErrCode == SlpErrCode.ERR_NONE)
            {
               using (BackupSummary dlgBackupSummary = new BackupSummary())
               {
                  dlgBackupSummary.m_aRecCounts = scaleBackup.m_aRecCounts;
                  dlgBackupSummary.m_nModel     = scaleSts.m_nModel;
                   dlgBackupSummary.m_bIsUni3    = scaleSts.m_bUNI_3;
                  dlgBackupSummary.ShowDialog();
               }
            }
            else if (nErrCode == SlpErrCode.ERR_FILE_SLP3_BAC_FILE)
            {
               // An SLP-3 backup file error gets its own message instead of the generic open
               // error.
               ClientUtils.ShowErrorMessage(nErrCode);}
            else
            {
               ClientUtils.ShowErrorMessage(nErrCode, ResourceManage.GetString("Error opening backup file"));
            }
           
         }
         catch (System.Exception ex)
         {
            SlpClient.m_EventLog.LogException(ex);
            ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, ex.Message);
         }
      }

		/// <summary>
		/// Lets the user choose a restore file for the selected scale; the file is read and
		/// validated before it replaces the restore box text and the scale's selected restore file.
		/// </summary>
		private void buttonSelect_Click(object sender, System.EventArgs e)
		{
			string sResultFile = string.Empty;
			using (OpenFileDialog dlgFileSelect = new OpenFileDialog())
			{
				dlgFileSelect.Filter = ResourceManage.GetString("titleBackupFiles");
				if (dlgFileSelect.ShowDialog() != DialogResult.OK )
					return;

				sResultFile = dlgFileSelect.FileName;
			}

         SlpScaleSts scaleSts = GetSelectedScale();
         // The file dialog comes first, so with no single scale selected the chosen file is
         // discarded silently.
         if (scaleSts == null)
            return;

         SlpScaleDef scaleDef = SlpClient.m_Setup.m_ScaleSettings.GetScaleDef( scaleSts.m_nId );
         if (scaleDef == null)
               return;
			
			SlpScaleBackup backupFile = new SlpScaleBackup( sResultFile, scaleSts.m_nModel );

         SlpErrCode nErrCode = backupFile.RefreshBackupSummary();
			if (nErrCode != SlpErrCode.ERR_NONE)
			{
            if (nErrCode == SlpErrCode.ERR_FILE_SLP3_BAC_FILE)
					ClientUtils.ShowErrorMessage( nErrCode );
				else
					ClientUtils.ShowErrorMessage( nErrCode, ResourceManage.GetString( "Error opening backup file" ) );

				return;
			}
			txtFold2.Text   = sResultFile;
         // Storing the path in the scale definition and setting m_bModified makes it the restore
         // file shown for this scale later and saved on close.
         scaleDef.m_sSelectedRestoreFile = sResultFile;
         m_bModified = true;
		}

      /// <summary>
      /// Shows the record counts of the file in the restore box, applying the SLP-3 checkbox state
      /// first; every failure, including an SLP-3 error, uses the generic open message.
      /// </summary>
      private void bottonView_Click(object sender, System.EventArgs e)
      {
         SlpErrCode nErrCode = SlpErrCode.ERR_NONE;
         try
         {
            SlpScaleSts scaleSts = GetSelectedScale();
            if (scaleSts == null)
               return;


            SlpScaleBackup scaleBackup = new SlpScaleBackup(txtFold2.Text,
               scaleSts.m_nModel);
            SlpScaleBackup.m_bSLP3BackupFile = m_bSLP3BackupFile;

            nErrCode = scaleBackup.RefreshBackupSummary();

            if (nErrCode == SlpErrCode.ERR_NONE)
            {
               using (BackupSummary dlgBackupSummary = new  BackupSummary())
               {
                  dlgBackupSummary.m_aRecCounts = scaleBackup.m_aRecCounts;
                  dlgBackupSummary.m_nModel     = scaleSts.m_nModel;
                  dlgBackupSummary.m_bIsUni3    = scaleSts.m_bUNI_3;
                  dlgBackupSummary.ShowDialog();
               }
            }
            else
            {
               ClientUtils.ShowErrorMessage(nErrCode, ResourceManage.GetString("Error opening backup file"));
            }
            
         }
         catch (System.Exception ex)
         {
            SlpClient.m_EventLog.LogException(ex);
            ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, ex.Message);
         }
      }

      /// <summary>
      /// Fills the backup and restore boxes from the definition of the scale selected in the active
      /// view, then sets the restore and RAM clear buttons; it is called after loading, refreshing
      /// and every click in the view.
      /// </summary>
      private void DoRefreshFile()
      {
         try
         {
            SlpScaleDef scaleDef = null;
            SlpScaleSts scaleSts = null;
            if (viewFlg)
            {
               // The selected index is applied to m_ScaleStsList, so the list must be in the same
               // order as the view's items; with nothing selected, scaleSts stays null and the
               // boxes are cleared.
               if (scaleStatusControlIView.IconItems.Count != 0 && scaleStatusControlIView.IconSelectedIndices.Count != 0)
                  scaleSts = (SlpScaleSts)((ArrayList)m_ScaleStsList)[scaleStatusControlIView.IconSelectedIndices[0]];


            }
            else
            {
               if (scaleStatusControlIView.LstItems.Count != 0 && scaleStatusControlIView.LstSelectedIndices.Count != 0)
                  scaleSts = (SlpScaleSts)((ArrayList)m_ScaleStsList)[scaleStatusControlIView.LstSelectedIndices[0]];

            }
            if (scaleSts != null)
               scaleDef = SlpClient.m_Setup.m_ScaleSettings.GetScaleDef(scaleSts.m_nId);

            if (scaleDef != null)
            {
               // A scale with no recorded backup shows no backup date or path. An empty restore
               // file falls back to the last backup file.
               if (scaleDef.m_sFileName != "")
               {
                  lableBackUp.Text = scaleDef.m_sLastBackup;
                  txtFold1.Text = scaleDef.m_sFileName;

                  // An empty restore file falls back to the last backup, so a scale that has been
                  // backed up always shows a restore path.
                  if (scaleDef.m_sSelectedRestoreFile == "")
                     scaleDef.m_sSelectedRestoreFile = scaleDef.m_sFileName;
               }
               else
               {
                  lableBackUp.Text = "";
                  txtFold1.Text    = "No backups performed";
               }
               txtFold2.Text = scaleDef.m_sSelectedRestoreFile;

            }
            else
            {
               lableBackUp.Text = "";
               txtFold1.Text    = "No backups performed";
               txtFold2.Text    = "";
            }



            // Restore is enabled for any selected scale when restores are supported, since its
            // click handler checks the connection itself; RAM clear also needs the scale
            // connected, enabled and a Uni7, AC/BC4000 or Net4 model.
            if (scaleSts != null && m_SlpClient.IsOperationSupported(SlpOperationId.RestoreEnabled))
            {
               if (scaleSts.m_bIsConnected && scaleSts.m_bIsEnabled &&
               (SlpUtils.IsUni7(scaleSts.m_nModel) || SlpUtils.IsAcOrBc4000(scaleSts.m_nModel) || SlpUtils.IsNet4Scale(scaleSts.m_nModel)))
               {
                  buttonRamClear.Enabled = true;
                  buttonRestore.Enabled = true;
               }
               else
               {
                  buttonRamClear.Enabled = false;
                  buttonRestore.Enabled = true;
               }
            }
            else
            {
               buttonRestore.Enabled = false;
               buttonRamClear.Enabled = false;
            }
         }

         catch (System.Exception ex)
         {
            ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, ex.Message);
            SlpClient.m_EventLog.LogException(ex);
         }
      }

      /// <summary>
      /// Each click in the scale view refreshes the boxes for the new selection.
      /// </summary>
      private void scaleStatusControlIView_Click(object sender, EventArgs e)
      {
         DoRefreshFile();
      }

      /// <summary>
      /// Refresh Scale Status.
      ///<para>    Void  RefreshScale() </para>
      /// </summary>
      public void RefreshScale()
      {
         // Reloads the scale list, redraws it in the current mode and refreshes the boxes and
         // buttons.
         List<SlpScaleModel> aModels = new List<SlpScaleModel>();
         aModels.Add(SlpScaleModel.eT3x00);
         scaleStatusControlIView.GetScaleList(out m_ScaleStsList, aModels);

         if (viewFlg)
         {
            RefreshScaleIcon();

         }
         else
         {
            RefreshScaleLst();
         }

         DoRefreshFile();
      }

      /// <summary>
      /// Refresh Scale Status by Icon
      ///<para>    Void  RefreshScaleIcon() </para>
      /// </summary>
      public void RefreshScaleIcon()
      {
          // With an empty scale list it returns before redrawing, leaving viewFlg as it was;
          // otherwise it focuses the first icon and switches to icon mode.
          List<SlpScaleModel> aModels = new List<SlpScaleModel>();
          aModels.Add(SlpScaleModel.eT3x00);
         scaleStatusControlIView.GetScaleList(out m_ScaleStsList, aModels);
         if (m_ScaleStsList.Count <= 0)
            return;

         scaleStatusControlIView.RefreshScaleStatusIcon();

         scaleStatusControlIView.IconItems[0].Focused = true;

         viewFlg = true;
      }

      /// <summary>
      /// Refresh Scale Status by Lst.
      ///<para>    Void  RefreshScaleLst() </para>
      /// </summary>
      public void RefreshScaleLst()
      {
          List<SlpScaleModel> aModels = new List<SlpScaleModel>();
          aModels.Add(SlpScaleModel.eT3x00);

         scaleStatusControlIView.GetScaleList(out m_ScaleStsList, aModels);

         // Two columns, one per entry of aHead.
         int nColNum = aHead.Length;

         foreach (string li in aHead)
         {
            aColHead.Add(li);
         }


         // The name column is fixed at 240 pixels and the backup date column takes the rest less
         // 4; at the designer width of 376 that gives 376 - 240 - 4 = 132.
         int nWidth1 = 240;

         int nWidth2 = scaleStatusControlIView.Size.Width - nWidth1 - 4;


         ArrayList aWidth = new ArrayList();

         aWidth.Add(nWidth1);
         aWidth.Add(nWidth2);

         scaleStatusControlIView.SetColWidths(aWidth);
         scaleStatusControlIView.m_SlpClient = m_SlpClient;

         // One row per scale, in list order, so row indexes match the indexes DoRefreshFile
         // applies to m_ScaleStsList.
         string[,] saRows = new string[m_ScaleStsList.Count, nColNum];

         int i = 0;
         try
         {
            for (i = 0; i < m_ScaleStsList.Count; i++)
            {
               SlpScaleSts st = (SlpScaleSts)m_ScaleStsList[i];

               SlpScaleDef scaleDef = SlpClient.m_Setup.m_ScaleSettings.GetScaleDef(st.m_nId);

               // A scale with no setup definition still gets a row, with both cells empty.
               if (scaleDef != null)
               {
                  saRows[i, 0] = scaleDef.m_sName;
                  saRows[i, 1] = scaleDef.m_sLastBackup;
               }
               else
               {
                  saRows[i, 0] = "";
                  saRows[i, 1] = "";
               }

            }


            // The two trailing zeros are passed as they stand to RefreshScaleStatusLst.
            scaleStatusControlIView.RefreshScaleStatusLst(nColNum, aColHead, saRows, 0, 0);

            if (scaleStatusControlIView.IconItems.Count > 0)
               scaleStatusControlIView.IconItems[0].Focused = true;
            viewFlg = false;
         }
         catch (System.Exception ex)
         {
            ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, ex.Message);
            SlpClient.m_EventLog.LogException(ex);
         }
      }

      /// <summary>
      /// Clears RAM setup on the selected scale after a confirmation, sending one to three clear
      /// commands depending on the model in a single request.
      /// </summary>
      private void buttonRamClear_Click(object sender, EventArgs e)
      {
         int nRequestId;

         ArrayList aCmds = new ArrayList();

         SlpScaleCmd scaleCmd = null;
         String strMeMessageLbl = ResourceManage.GetString("SMessageLbl");
         String strMeResultMessLbl = ResourceManage.GetString("sResultMessLbl");
         try
         {
            SlpScaleSts scaleSts = GetSelectedScale();
            ArrayList aTarg = new ArrayList();

            if (scaleSts == null)
               return;

            aTarg.Add(scaleSts.m_nId);

            // Any answer other than OK sends nothing.
            if (MessageBox.Show(strMeMessageLbl, Teltavik.Slp.Resource.ResourceManage.GetString("iView"), MessageBoxButtons.OKCancel) == DialogResult.OK)
            {

               // ClearRam0 is always sent; ClearRam1 is skipped for the five SSPlus models and
               // ClearRam2 only for eT8000_125_3_print. An eUni3SSPlus3_Basic scale gets ClearRam0
               // and ClearRam2; an eT8000_125_3_print scale gets ClearRam0 and ClearRam1.
               scaleCmd = new SlpScaleCmd(SlpScaleOp.ScaleMiscCmd, (Int32)SlpScaleCmd.SlpScaleMiscCmd.ClearRam0, 0, 0);

               aCmds.Add(scaleCmd);

               if (scaleSts.m_nModel != SlpScaleModel.eUni3SSPlus3_Basic &&
                     scaleSts.m_nModel != SlpScaleModel.eUni3SSPlus3_Enhanced &&
                     scaleSts.m_nModel != SlpScaleModel.eT5000SSPlus6_Basic &&
                     scaleSts.m_nModel != SlpScaleModel.eT5000SSPlus6_Enhanced &&
                     scaleSts.m_nModel != SlpScaleModel.eT5000SSPlus6_Professional)
               {
                  scaleCmd = new SlpScaleCmd(SlpScaleOp.ScaleMiscCmd, (Int32)SlpScaleCmd.SlpScaleMiscCmd.ClearRam1, 0, 0);
                  aCmds.Add(scaleCmd);
               }

               if (scaleSts.m_nModel != SlpScaleModel.eT8000_125_3_print)
               {
               scaleCmd = new SlpScaleCmd(SlpScaleOp.ScaleMiscCmd, (Int32)SlpScaleCmd.SlpScaleMiscCmd.ClearRam2, 0, 0);
               aCmds.Add(scaleCmd);
            }
               

            if (m_SlpClient.RequestScaleOp(aTarg, aCmds, out nRequestId) == SlpErrCode.ERR_NONE)
            {
               using (ScaleCommsProgress DlgCommsProgress = new ScaleCommsProgress())
               {
                  DlgCommsProgress.m_nRequestId = nRequestId;
                  DlgCommsProgress.m_SlpClient = m_SlpClient;
                  DlgCommsProgress.ShowDialog();

                  // Only a Finished result gets the success message and the log entry.
                  if (DlgCommsProgress.m_Result != SlpScaleCmdStatus.Finished)
                     return;
               }

               MessageBox.Show(strMeResultMessLbl, Teltavik.Slp.Resource.ResourceManage.GetString("iView"),
                  MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
               string str = string.Format(ResourceManage.GetString("RAMClearMessage"), scaleSts.m_sAddress, scaleSts.m_nId);
               // RAM clears are logged with event id 0, using the "RAMClearMessage" pattern with
               // address and scale id.
               SlpClient.m_EventLog.LogAppEvent(0, str);

            }

         }
         }


         catch (System.Exception ex)
         {
            SlpClient.m_EventLog.LogException(ex);
            ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, ex.Message);
         }
      }

      /// <summary>
      /// Casts ParentForm to ConfigManager, so a parent of any other type makes the cast throw; the
      /// menu and toolbar are then set for the current view mode.
      /// </summary>
      private void BackupRestore_Activated(object sender, EventArgs e)
      {

         ConfigManager frm = (ConfigManager)ParentForm;

         ScaleStatusMonitor.DoActiveMenuToolBar(viewFlg, ref frm, m_SlpClient);
      }

      /// <summary>
      /// Saves the view mode as "Y" or "N", then writes changed backup fields to the server.
      /// </summary>
      private void BackupRestore_Closed(object sender, System.EventArgs e)
      {
          if (viewFlg)
            m_SlpClient.SetUserProperty("BackupRestoreViewFlg", "Y");
          else
            m_SlpClient.SetUserProperty("BackupRestoreViewFlg", "N");

          UpdateSetupBackupRestore();
      }

      /// <summary>
      /// Runs only when a backup field changed and the server is remote. It fetches the server's
      /// ScaleSettings with true as the second argument, copies the last backup, backup file and
      /// restore file of each listed scale into the entry with the same id, puts the object back
      /// and calls LockSetupObject with false; on a fetch error it shows the error and returns
      /// without putting or unlocking.
      /// </summary>
      private void UpdateSetupBackupRestore()
      {
         int i, j;
         bool Result = false; 
         try
         {
            if (m_bModified && m_SlpClient.m_bIsRemoteServer)
            {
               object oSetupObject;
               SlpErrCode nErrCode = m_SlpClient.GetSetupObject(SlpSetupType.ScaleSettings, true, out oSetupObject);
               if (nErrCode != SlpErrCode.ERR_NONE)
               {
                  ClientUtils.ShowErrorMessage(nErrCode);
                  return;
               }

               SlpScaleSettings scaleSettings = (SlpScaleSettings)oSetupObject;

               for (i = 0; i < m_ScaleStsList.Count; i++)
               {
                  SlpScaleSts st = (SlpScaleSts)m_ScaleStsList[i];



                  SlpScaleDef scaleDef = SlpClient.m_Setup.m_ScaleSettings.GetScaleDef(st.m_nId);

                  if (scaleDef != null)
                  {
                     Result = false;
                     // Result stops the search at the first definition with a matching id.
                     for (j = 0; !Result && j < SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Count; j++)
                     {
                        SlpScaleDef scaleDef2 = (SlpScaleDef)scaleSettings.m_aScaleDefs[j];

                        if (scaleDef.m_nId == scaleDef2.m_nId)
                        {
                           scaleDef2.m_sLastBackup = scaleDef.m_sLastBackup;
                           scaleDef2.m_sFileName = scaleDef.m_sFileName;
                           scaleDef2.m_sSelectedRestoreFile = scaleDef.m_sSelectedRestoreFile;
                           Result = true;
                        }
                     }
                  }

               }

               m_SlpClient.PutSetupObject(SlpSetupType.ScaleSettings, scaleSettings);
               m_SlpClient.LockSetupObject(SlpSetupType.ScaleSettings, false);

            }
         }
         catch (System.Exception ex)
         {
            SlpClient.m_EventLog.LogException(ex);
            ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, ex.Message);
         }
      }

      /// <summary>
      /// Only records the checkbox state; it takes effect at the next restore or restore-file
      /// summary.
      /// </summary>
      private void checkBoxSlp3_CheckedChanged(object sender, EventArgs e)
      {
         m_bSLP3BackupFile = checkBoxSlp3.Checked;
      }
	}
}
