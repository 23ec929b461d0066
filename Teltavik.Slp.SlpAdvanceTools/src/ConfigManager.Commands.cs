/*
 * Command handlers for the ConfigManager MDI parent form. They open or reuse tool windows as MDI
 * children, pass commands for labels, logos and field titles to the active LibraryManager or
 * EditLabel child, and send the selected items to scales. Each child window receives this form's
 * m_SlpClient. Most handlers log an exception through SlpClient.m_EventLog and then show an error
 * message, but the three send handlers only log. At load, menu and toolbar state comes from the
 * general settings and from what the client reports as supported.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;


using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI;
using Teltavik.Slp.UI.CommandBars;
using Teltavik.Slp.UI.Win32;

using BigInt = System.UInt64;

namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// ConfigManager の概要の説明です。
	/// </summary>
	public partial class ConfigManager : System.Windows.Forms.Form
	{
		#region Inner Class

		/// <summary>
		/// Looks for another process with the same name as the current one, maximizes its main
		/// window and brings it to the front. Returns true at the first such process found, and
		/// false when the current process is the only one with that name.
		/// </summary>
		public static bool ShowPrevProcess()
		{
			Process thisProcess = Process.GetCurrentProcess() ;
			Process [] processes = Process.GetProcessesByName(thisProcess.ProcessName) ;
			int thisProcessId = thisProcess.Id ;

			foreach (Process aProcess in processes)
			{
				// The current process's own ID is skipped, so it never counts as the other
				// instance.
				if (aProcess.Id != thisProcessId)
				{
					// found the other process
					WindowsAPI.ShowWindow(aProcess.MainWindowHandle, ShowWindowStyles.SW_SHOWMAXIMIZED);
					WindowsAPI.SetForegroundWindow(aProcess.MainWindowHandle);
					return true ;
				}
			}
			return false ;
		}





		/// <summary>
		/// Maximizes and brings forward the main window of the named process, but only when exactly
		/// one process has that name. With zero or two or more matches nothing is shown and the
		/// method returns false.
		/// </summary>
		public static bool ShowTwinProcess(string strProcessName)
		{
			Process [] processes = Process.GetProcessesByName(strProcessName) ;
			if(processes.Length == 1 )
			{
				foreach (Process aProcess in processes)
				{
					// found the other process
					WindowsAPI.ShowWindow(aProcess.MainWindowHandle, ShowWindowStyles.SW_SHOWMAXIMIZED);
					WindowsAPI.SetForegroundWindow(aProcess.MainWindowHandle);
					return true ;
				}
			}
			return false ;
		}

		#endregion

		/// <summary>
		/// Calls RefreshScale on each open child of the five listed tool types. The is checks are
		/// separate rather than else-if, so each child is tested against every type. Any exception
		/// stops the loop and is swallowed, so the children after it are not refreshed and no
		/// message appears.
		/// </summary>
		public void RefreshChildren(System.Windows.Forms.Form src)
		{
			try
			{
			foreach(Form f in MdiChildren){
				if(f != this){
					if(f is BackupRestore)
						((BackupRestore)f).RefreshScale();
					if(f is ScaleProgramUpdate)
						((ScaleProgramUpdate)f).RefreshScale();
					if(f is ScaleErrLog)
						((ScaleErrLog)f).RefreshScale();
					if(f is ServiceJournal)
						((ServiceJournal)f).RefreshScale();
					if(f is RemoteOperation)
						((RemoteOperation)f).RefreshScale();
				}
			}
			}
			catch
			{;}
		}


		#region Event Handling Functions

		/// <summary>
		/// Startup order matters. RefreshMenuToolBar sets m_SlpClient.m_sTitle, which
		/// GetConfigManagerTitle reads on the later line. The status monitor is opened directly,
		/// without an IsRunning check. Load has no try block, so an exception here propagates out
		/// of the handler.
		/// </summary>
		private void ConfigManager_Load(object sender, System.EventArgs e)
		{
			ToolBarImage();
			RefreshMenuToolBar();
			// Runs menuConfigLib_Click, which goes through DoConfigLib to DoMasterLibrary, so the
			// library window opens before the monitor.
			this.menuConfigLib.PerformClick();
			ScaleStatusMonitor comFormMonitor = new ScaleStatusMonitor();
			comFormMonitor.m_SlpClient = this.m_SlpClient;
			comFormMonitor.MdiParent = this;
			comFormMonitor.Show();
			string sAppStart = ResourceManage.GetString("titleStarting");
			SlpClient.m_EventLog.LogAppEvent(0, sAppStart);
			this.Text = GetConfigManagerTitle();
			this.menuAbout.Text = ResourceManage.GetString(this.menuAbout.Text);
			// In the Lite build, the localized About text set on the line above is replaced by a
			// separate resource key.
			if(SlpApp.theApp.m_bIsLiteVersion)this.menuAbout.Text = ResourceManage.GetString("&About ScaleLink Pro 5 Lite Maintenance Utility");
			// The remote operation menu appears only in the Silk build and is hidden in every
			// other build.
			if(SlpApp.theApp.m_bIsSilkVersion)
				this.menuRemoteOperation.Visible = true;
			else
				this.menuRemoteOperation.Visible = false;
			RefreshEnable();
		}

		/// <summary>
		/// Menu visibility follows the data views the client supports. The method runs at the end
		/// of load and again after the setup utility closes, so changes made there are picked up.
		/// </summary>
		private void RefreshEnable()
		{
			this.menuCassettes.Visible = m_SlpClient.IsDataViewSupported(SlpDataTableId.CassetteSettings);
			this.menuLabelSpec.Visible = m_SlpClient.IsDataViewSupported(SlpDataTableId.MM599_SYSCODE_FAMILY);
		}

		/// <summary>
		/// Maps toolbar items to image list indices. Items 0 to 2 take images 1 to 3. Items 4 to 8
		/// take the image with the same index. Items 10 to 17 take i-1, that is images 9 to 16.
		/// Item 19 takes image 17. Items 3, 9 and 18 get no image here. The second toolbar uses a
		/// different list, SmallimageList, at offset 21: items 0 to 8 take images 21 to 29.
		/// </summary>
		private void ToolBarImage()
		{
			for(int i = 0; i < 3; i++)
				this.toolBarEx1.Items[i].Image = this.SmallimageList1.Images[i+1];
			for(int i = 4; i <  9; i++)	// For Label Property and Delete Label
				this.toolBarEx1.Items[i].Image = this.SmallimageList1.Images[i];
			for(int i = 10; i <  18; i++)	// New File, Edit File
				this.toolBarEx1.Items[i].Image = this.SmallimageList1.Images[i-1];
			this.toolBarEx1.Items[19].Image = this.SmallimageList1.Images[17];

			for(int i = 0; i < 9; i++)
				this.toolBarEx2.Items[i].Image = this.SmallimageList.Images[i + 21];
		}

		/// <summary>
		/// Resets the menus and toolbars to their no-selection state. Visibility and check marks
		/// come from the general settings. Label, logo and title actions start disabled until a
		/// selection enables them elsewhere.
		/// </summary>
		private void RefreshMenuToolBar()
		{
			toolBarEx1.Visible = SlpApp.theApp.theSetup.m_GeneralSettings.m_bToolBarChkSts;

			// When the main toolbar is hidden, every item on it is hidden as well, not just the
			// bar.
			if(toolBarEx1.Visible == false){
				foreach(ToolBarItem itm in this.toolBarEx1.Items){
					itm.Visible = false;
				}
			}

			statusBar.Visible = SlpApp.theApp.theSetup.m_GeneralSettings.m_bStatusBarChkSts;

			menuToolbar.Checked = SlpApp.theApp.theSetup.m_GeneralSettings.m_bToolBarChkSts;
			menuStatusBar.Checked = SlpApp.theApp.theSetup.m_GeneralSettings.m_bStatusBarChkSts;
			// The product-title and all-title menu items are opposite sides of the same setting,
			// so exactly one of them is checked.
			menuProductTitle.Checked = !SlpApp.theApp.theSetup.m_GeneralSettings.m_bAllTitleSts;
			menuAllTitle.Checked = SlpApp.theApp.theSetup.m_GeneralSettings.m_bAllTitleSts;
			this.toolBarNewLabel.Enabled = false;
			this.toolBarEditLabel.Enabled = false;
			this.toolBarListUnit.Enabled = false;
			this.toolBarNewLogo.Enabled = false;
			this.toolBarEditLogo.Enabled = false;
			this.toolBarListLogo.Enabled = false;
			this.toolBarNewTitle.Enabled = false;
			this.toolBarEditTitle.Enabled = false;
			this.toolBarSend.Enabled = false;
			// Receive needs two conditions: the client supports the receive operation, and it
			// supports updating the user report table.
			this.toolBarReceive.Enabled = m_SlpClient.IsOperationSupported(SlpOperationId.SLP_RECEIVE_DATA) &&
				m_SlpClient.IsDataUpdateSupported(SlpDataTableId.MM040_SCALE_USER_REPORT);

			this.toolBarEx2.Visible = SlpApp.theApp.theSetup.m_GeneralSettings.m_bToolBarSubLblChkSts;
			foreach(ToolBarItem itm in this.toolBarEx2.Items){
				itm.Visible = SlpApp.theApp.theSetup.m_GeneralSettings.m_bToolBarSubLblChkSts;
			}
			// The sub-label toolbar and each of its items start disabled, whether or not they are
			// visible.
			this.toolBarEx2.Enabled = false;
			foreach(ToolBarItem itm in this.toolBarEx2.Items){
				itm.Enabled = false;
			}
			this.menuItemEdit.Visible = false;
			this.menuItemLabel.Visible = false;
			this.menuItemInsert.Visible = false;
			this.menuItemLogo.Visible = false;
			this.menuItemTitles.Visible = false;
			this.menuToolbarSubLabel.Checked = SlpApp.theApp.theSetup.m_GeneralSettings.m_bToolBarSubLblChkSts;

			menuSendToScale.Enabled = false;
			menuCommsTab1.Visible = false;
			menuDelLabOnScale.Visible = false;
			menuDelTitleOnScale.Visible = false;
			
			m_SlpClient.m_sTitle = "i-Support";
			System.EventArgs e = new System.EventArgs();
			this.menuToolbar_Click(this.menuToolbar, e);
			this.menuToolbar_Click(this.menuToolbar, e);
			// The rebar stays visible if at least one of the two toolbars is visible.
			this.reBar1.Visible = this.toolBarEx1.Visible || this.toolBarEx2.Visible;
			// This is the non-Lite case: the setup utility menu, its toolbar button and its
			// separator are hidden in every build except Lite.
			if(SlpApp.theApp.m_bIsLiteVersion != true)
			{
				menuSetupUtility.Visible = false;
				toolBarSeparator3.Visible = false;
				toolBarSetup.Visible = false;
			}
			this.menuChangeDb.Visible = m_SlpClient.AllowChangeDb;
			SetMenuEnabled();
		}

		private void SetMenuEnabled()
		{
			this.menuOpenLib.Enabled = true;
			this.menuSaveLib.Enabled = true;
			this.menuSaveAsLib.Enabled = true;
			this.menuCopyToMaster.Enabled = true;
			this.menuOpenConfigFile.Enabled = true;
			this.menuConfigLib.Enabled = true;
		}

		private void SetToolBarEnabled()
		{
			this.toolBarFileOpen.Enabled = true;
			this.toolBarCfgLib.Enabled = true;
		}

		/// <summary>
		/// Opens the scale status monitor as an MDI child. If a child with that name is already
		/// open, IsRunning brings it to the front instead.
		/// </summary>
		public void DoCommsStatus()
		{
			try
			{
				if(IsRunning("ScaleStatusMonitor")) return;
				ScaleStatusMonitor comFormMonitor = new ScaleStatusMonitor();
				comFormMonitor.m_SlpClient = this.m_SlpClient;
				comFormMonitor.MdiParent = this;
				comFormMonitor.Show();
			}
			catch(Exception err)
			{
				SlpClient.m_EventLog.LogException(err);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, err.Message);
			}
		}

		/// <summary>
		/// Edit Disabled Field's Default Area (Constant String, Weight Mode), Based on EditLabel
		/// </summary>
		public void DoEditDisabledField(){

			try
			{
				if(this.ActiveMdiChild != null && this.ActiveMdiChild is EditLabel){
					EditDisabledField efd = this.GetEditDisabledFieldObj(((EditLabel)ActiveMdiChild).m_SlpLabelFormat);

					if(efd != null){
						efd.Activate();
						return;
					}
					using (EditDisabledField comForm = new EditDisabledField())
					{
						comForm.m_EditLabelForm = (EditLabel)ActiveMdiChild;
						comForm.m_SlpClient = this.m_SlpClient;
						comForm.ShowDialog();
					}
				}
			}
			catch(Exception err)
			{
				SlpClient.m_EventLog.LogException(err);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, err.Message);
			}

		}

		/// <summary>
		/// Opens the backup and restore window, or activates the one already open.
		/// </summary>
		public void DoBackupRestore()
		{
			try
			{
				if(IsRunning("BackupRestore")) return;
				BackupRestore brForm = new BackupRestore();
				brForm.m_SlpClient = this.m_SlpClient;
				brForm.MdiParent = this;
				brForm.Show();
			}
			catch(Exception err)
			{
				SlpClient.m_EventLog.LogException(err);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, err.Message);
			}
		}

		/// <summary>
		/// Logo Edit Command
		/// </summary>
		private void DoEditLogo()
		{
			try
			{
				// Only Applicable to a Logo
				if(m_bufferTreeNode.Parent == null || m_bufferTreeNode.Tag is SlpLogo == false)
					return;

				foreach(Form xfrm in this.MdiChildren){

					if(xfrm != null && xfrm is LibraryManager){
						((LibraryManager)xfrm).EditLogo();
					}
				}
			}
			catch(Exception err)
			{
				SlpClient.m_EventLog.LogException(err);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, err.Message);
			}
		}


		/// <summary>
		/// Logo List Edit Command
		/// </summary>
		private void DoShowLogoList()
		{
			try
			{
				if(IsRunning("EditLogoList")) return;
				// Only Applicable to a Logo
				if(m_bufferTreeNode.Parent == null || m_bufferTreeNode.Tag is SlpLogo == false)
					return;

				SlpScaleModel model;

				foreach(Form f in this.MdiChildren){
				
					if(f != null && f is LibraryManager){
						LibraryManager libMgr = (LibraryManager)f;
						// Only the LibraryManager that is the form's active control is used. The
						// model is read from the grandparent of its current node, so the tree is
						// expected to be three levels deep: model above group above logo.
						if(this.ActiveControl == f){
							model = (SlpScaleModel)libMgr.treeView1.CurrentNode.Parent.Parent.Tag;
							using(EditLogoList ell = new EditLogoList()){
								ell.m_nModel = model;
								// The logo list receives the group node, the parent of the
								// buffered logo node, not the logo node itself.
								ell.m_bufferTreeNode = this.m_bufferTreeNode.Parent;
								ell.ShowDialog();
							}
						}
					}
				}
			}
			catch(Exception err)
			{
				SlpClient.m_EventLog.LogException(err);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, err.Message);
			}
		}

		/// <summary>
		/// Edit Label Properties
		/// </summary>
		private void DoEditLabelProperties()
		{
			try
			{
				// Passes the command to every LibraryManager child that is open.
				if(IsRunning("EditLabelProperties")) return;
				foreach(Form f in this.MdiChildren){
				
					if(f != null && f is LibraryManager){
						((LibraryManager)f).EditLabelProperties();
					}
				}
			}
			catch(Exception err)
			{
				SlpClient.m_EventLog.LogException(err);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, err.Message);
			}
		}

		/// <summary>
		/// Add Label Properties
		/// </summary>
		private void DoAddLabelProperties()
		{
			try
			{
				if(IsRunning("AddLabelProperties")) return;
				foreach(Form f in this.MdiChildren){
				
					if(f != null && f is LibraryManager){
						((LibraryManager)f).AddLabelFormat();
					}
				}
			}
			catch(Exception err)
			{
				SlpClient.m_EventLog.LogException(err);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, err.Message);
			}
		}

		/// <summary>
		/// Add Field Title
		/// </summary>
		public void DoAddFieldTitle(){
			try
			{
				if(IsRunning("EditFieldTitle")) return;
				if(this.ActiveMdiChild != null && this.ActiveMdiChild is LibraryManager){
					((LibraryManager)this.ActiveMdiChild).AddFieldTitle();
				}
			}
			catch(Exception err)
			{
				SlpClient.m_EventLog.LogException(err);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, err.Message);
			}
		}

		/// <summary>
		/// Edit Field Title
		/// </summary>
		public void DoEditFieldTitle(){
			try
			{
				if(IsRunning("EditFieldTitle")) return;
				if(this.ActiveMdiChild != null && this.ActiveMdiChild is LibraryManager){
					((LibraryManager)this.ActiveMdiChild).EditFieldTitle();
				}
			}
			catch(Exception err)
			{
				SlpClient.m_EventLog.LogException(err);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, err.Message);
			}
		}

		/// <summary>
		/// Delete Field Titles
		/// </summary>
		public void DoDelFieldTitles(){
			try
			{
				if(this.ActiveMdiChild != null && this.ActiveMdiChild is LibraryManager){
					LibraryManager lbMgr = (LibraryManager)this.ActiveMdiChild;

					// Does nothing when no nodes are selected. Otherwise the whole selection is
					// deleted in one call.
					if(lbMgr.treeView1.SelectedNodes.Count > 0){
						lbMgr.DeleteFieldTitles(lbMgr.treeView1.SelectedNodes, true);
					}
				}

			}
			catch(Exception err)
			{
				SlpClient.m_EventLog.LogException(err);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, err.Message);
			}
		}

		/// <summary>
		/// Label Format Send
		/// </summary>
		private void DoSendCurrentLabels()
		{
			try
			{
				SlpLabelFormat selLabelFormat = null;
				int nFormatNo = -1;
				SlpErrCode errSts = SlpErrCode.OK;
				ArrayList aFormatNo = new ArrayList();

				if(this.ActiveMdiChild is EditLabel){
					selLabelFormat = ((EditLabel)this.ActiveMdiChild).panelDesign.LabelFormat;
					nFormatNo = selLabelFormat.m_Header.m_nFormatNo;
					LibraryManager frmMasLibMgr = GetMasterLibraryManagerForm();
					// With no master library window open, the edited label is neither stored nor
					// sent.
					if(frmMasLibMgr == null)return;
					errSts = frmMasLibMgr.UpdateLabelFormatTable(selLabelFormat.m_nModel, nFormatNo, nFormatNo);
					aFormatNo.Add(nFormatNo);
				}else if(this.ActiveMdiChild is LibraryManager){
					LibraryManager lbMgrMaster = (LibraryManager)this.ActiveMdiChild;
					foreach(TreeNode node in lbMgrMaster.treeView1.SelectedNodes){
						if(node != null && node.Tag is SlpLabelFormat){
							selLabelFormat = (SlpLabelFormat)node.Tag;
							nFormatNo = selLabelFormat.m_Header.m_nFormatNo;
							errSts = lbMgrMaster.UpdateLabelFormatTable(selLabelFormat.m_nModel, nFormatNo, nFormatNo);
							aFormatNo.Add(nFormatNo);
						}
					}
				}
				// errSts holds only the result of the last table update. The model of the last
				// selected format is used for the whole send. When nothing matched, selLabelFormat
				// is still null and nothing is sent.
				if(selLabelFormat == null || errSts != SlpErrCode.OK)return;
				SendCmdToScale(SlpScaleOp.SCALE_CMD_DOWNLOAD, SlpDataTableId.MM040_SCALE_USER_REPORT, aFormatNo, selLabelFormat.m_nModel);
			}
			catch(Exception err)
			{
				SlpClient.m_EventLog.LogException(err);
			}
		}

		/// <summary>
		/// Logo Send
		/// </summary>
		private void DoSendCurrentLogos()
		{
			// Stores each selected logo node in the logo table under its own number, then sends
			// all of them in one download command, using the model of the last logo found.
			try
			{
				SlpLogo selLogo = null;
				int nLogoNo = -1;
				SlpErrCode errSts = SlpErrCode.OK;
				ArrayList aLogoNo = new ArrayList();

				if(this.ActiveMdiChild is LibraryManager){
					LibraryManager lbMgrMaster = (LibraryManager)this.ActiveMdiChild;
					foreach(TreeNode node in lbMgrMaster.treeView1.SelectedNodes){
						if(node != null && node.Tag is SlpLogo){
							selLogo = (SlpLogo)node.Tag;
							nLogoNo = selLogo.m_nLogoNo;
							errSts = lbMgrMaster.UpdateLogoTable(selLogo.m_nModel, nLogoNo, nLogoNo);
							aLogoNo.Add(nLogoNo);
						}
					}
				}
				if(selLogo == null || errSts != SlpErrCode.OK)return;
				SendCmdToScale(SlpScaleOp.SCALE_CMD_DOWNLOAD, SlpDataTableId.Logos, aLogoNo, selLogo.m_nModel);
			}
			catch(Exception err)
			{
				SlpClient.m_EventLog.LogException(err);
			}
		}

		/// <summary>
		/// Title Send
		/// </summary>
		private void DoSendCurrentTitles()
		{
			try
			{
				SlpFieldTitle selTitle = null;
				int nTitleNo = -1;
				SlpErrCode errSts = SlpErrCode.OK;
				ArrayList aTitleNo = new ArrayList();

				if(this.ActiveMdiChild is LibraryManager){
					LibraryManager lbMgrMaster = (LibraryManager)this.ActiveMdiChild;
					foreach(TreeNode node in lbMgrMaster.treeView1.SelectedNodes){
						if(node != null && node.Tag is SlpFieldTitle){
							selTitle = (SlpFieldTitle)node.Tag;
							nTitleNo = selTitle.m_nTitleNo;
							errSts = lbMgrMaster.UpdateFieldTitleTable(selTitle.m_nModel, nTitleNo, nTitleNo);
							// The table update uses the title number as it is, but the send list
							// gets that number plus one. For example, title 4 is updated as 4 and
							// sent as 5.
							aTitleNo.Add(nTitleNo + 1);
						}
					}
				}
				if(selTitle == null || errSts != SlpErrCode.OK)return;
				SendCmdToScale(SlpScaleOp.SCALE_CMD_DOWNLOAD, SlpDataTableId.FieldTitles, aTitleNo, selTitle.m_nModel);
			}
			catch(Exception err)
			{
				SlpClient.m_EventLog.LogException(err);
			}
		}

		/// <summary>
		/// Delete Field Title
		/// </summary>
		public void DoDelFieldTitle(){
			try
			{
				if(this.ActiveMdiChild != null && this.ActiveMdiChild is LibraryManager){
					LibraryManager lbMgr = (LibraryManager)this.ActiveMdiChild;
					
					// Deletes only the tree's current node and ignores any wider multi-selection.
					// DoDelFieldTitles handles the selection case.
					if(lbMgr.treeView1.CurrentNode != null){
						lbMgr.DeleteFieldTitle(lbMgr.treeView1.CurrentNode, true);
					}
				}


			}
			catch(Exception err)
			{
				SlpClient.m_EventLog.LogException(err);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, err.Message);
			}
		}

		/// <summary>
		/// The journal, program update, error log and remote operation handlers all follow the same
		/// pattern. Each activates an existing child by name, or else creates one, parents it here,
		/// hands over the client and shows it.
		/// </summary>
		public void DoJournal()
		{
			try
			{
				if(IsRunning("ServiceJournal")) return;
				ServiceJournal jnlForm = new ServiceJournal();
				jnlForm.MdiParent = this;
				jnlForm.m_SlpClient = this.m_SlpClient;
				jnlForm.Show();
			}
			catch(Exception err)
			{
				SlpClient.m_EventLog.LogException(err);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, err.Message);
			}

		}

		public void DoProgUpdate()
		{
			try
			{
				if(IsRunning("ScaleProgramUpdate")) return;
				ScaleProgramUpdate pupForm = new ScaleProgramUpdate();
				pupForm.MdiParent = this;
				pupForm.m_SlpClient = this.m_SlpClient;
				pupForm.Show();
			}
			catch(Exception err)
			{
				SlpClient.m_EventLog.LogException(err);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, err.Message);
			}
		}

		public void DoErrorLog()
		{
			try
			{
				if(IsRunning("ScaleErrLog")) return;
				ScaleErrLog elogForm = new ScaleErrLog();
				elogForm.MdiParent = this;
				elogForm.m_SlpClient = this.m_SlpClient;
				elogForm.Show();
			}
			catch(Exception err)
			{
				SlpClient.m_EventLog.LogException(err);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, err.Message);
			}
		}

		public void DoRemoteOperation()
		{
			try
			{
				if(IsRunning("RemoteOperation")) return;
				RemoteOperation rmForm = new RemoteOperation();
				rmForm.MdiParent = this;
				rmForm.m_SlpClient = this.m_SlpClient;
				rmForm.Show();
			}
			catch(Exception err)
			{
				SlpClient.m_EventLog.LogException(err);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, err.Message);
			}
		}

		/// <summary>
		/// Save general logo as BMP file
		/// </summary>
		private void DoLogoSaveAsBMP()
		{
			// The dialog asks before overwriting an existing file. Cancelling returns without
			// writing anything.
			using (SaveFileDialog saveFileDialog1 = new SaveFileDialog())
			{
				try
				{
					saveFileDialog1.Filter = "Bitmap Files (*.bmp)|*.bmp|All Files (*.*)|*.*";
					saveFileDialog1.OverwritePrompt = true;

					if (saveFileDialog1.ShowDialog() != DialogResult.OK)
						return;
					
					GetSelectedLogo(saveFileDialog1.FileName);

				}
				catch(Exception err)
				{
					SlpClient.m_EventLog.LogException(err);
					ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, err.Message);
				}
			}
		}
		
		/// <summary>
		/// Assumes the active child is a LibraryManager whose current node holds an SlpLogo. If
		/// not, the cast throws and DoLogoSaveAsBMP reports the error. The bytes from GetImageData
		/// are decoded by Image.FromStream, so they must be in an image format GDI+ recognizes. The
		/// decoded image is then written out as a BMP.
		/// </summary>
		private void GetSelectedLogo(string fileName)
		{
			Form xForm = this.ActiveMdiChild;
			SlpLogo curLogo = new SlpLogo();
			curLogo = (SlpLogo)((LibraryManager)xForm).treeView1.CurrentNode.Tag;
			long lWidthBytes;
			int nStretchBltMode;
			Image img;	

			byte [] data = curLogo.GetImageData(out lWidthBytes, out nStretchBltMode);

			img= Image.FromStream(ConvertByte2Stream(data));

			img.Save(fileName, ImageFormat.Bmp);
			img.Dispose();
		}

		/// <summary>
		/// Wraps the byte array in a memory stream so it can be decoded as an image.
		/// </summary>
		private MemoryStream ConvertByte2Stream(byte [] m_aBitmap)
		{
			return (new MemoryStream(m_aBitmap));
		}

		/// <summary>
		/// Insert Logo Command
		/// </summary>
		private void DoLogoInsertBmp()
		{
			// Adding a logo is passed to the active LibraryManager and is skipped if a child named
			// AddLogo is already open.
			try
			{
				if(IsRunning("AddLogo")) return;
				if(this.ActiveMdiChild != null && this.ActiveMdiChild is LibraryManager){
						((LibraryManager)this.ActiveMdiChild).AddLogo();
				}

			}
			catch(Exception err)
			{
				SlpClient.m_EventLog.LogException(err);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, err.Message);
			}
		}

		private void DoConfigLib()
		{
			DoMasterLibrary();
		}

		/// <summary>
		/// Shows the setup utility modally. It appears in the taskbar only when the client is
		/// running as a remote server.
		/// </summary>
		private void DoSetupUtility()
		{
			try
			{
				if(IsRunning("SetupUtility")) return;
				using (SetupUtility comSetupUtility = new SetupUtility(true))
				{
					comSetupUtility.ShowInTaskbar = m_SlpClient.m_bIsRemoteServer;
					comSetupUtility.m_SlpClient = this.m_SlpClient;
					comSetupUtility.ShowDialog();
				}
			}
			catch(Exception err)
			{
				SlpClient.m_EventLog.LogException(err);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, err.Message);
			}
		}

		private void menuSetupUtility_Click(object sender, System.EventArgs e)
		{
			DoSetupUtility();
			RefreshEnable();
		}

		#endregion

		#region Private function
		/// <summary>
		/// Builds the window caption. It starts from the standard or Lite title resource and
		/// appends the localized client title and then the site name, each separated by a space.
		/// </summary>
		private string GetConfigManagerTitle()
		{
			string strTitle = ResourceManage.GetString("SLP5 title");
			if(SlpApp.theApp.m_bIsLiteVersion)strTitle = ResourceManage.GetString("SLP5 title Lite");
			strTitle += " " + ResourceManage.GetString(m_SlpClient.m_sTitle) + " " + this.m_SlpClient.GetSiteName();
			return strTitle;
		}

		/// <summary>
		/// Matches children by their Name property, not by type. As a side effect it activates the
		/// first match. Callers return when it reports true, so the existing window ends up in
		/// front instead of a second copy being opened.
		/// </summary>
		private bool IsRunning(string sName)
		{
			bool fFind = false;

			foreach ( Form fm in MdiChildren )
			{
				if (fm.Name == sName)
				{
					fFind = true;
					fm.Activate();
					break;
				}
			}
			return fFind;
		}

		/// <summary>
		/// Closes and disposes the first open tool window of the five listed types whose name
		/// differs from sName, then stops, so at most one window is closed per call. The loop walks
		/// an array of the children taken before any window is closed.
		/// </summary>
		private void DoCloseExclusive(string sName)
		{
			Form[] MdiChildren = this.MdiChildren;
			try
			{
				foreach (Form fm in MdiChildren)
				{
					if (fm is ScaleErrLog || 
						fm is BackupRestore ||
						fm is ServiceJournal ||
						fm is ScaleProgramUpdate ||
						fm is RemoteOperation)
					{
						if (fm.Name != sName)
						{
							fm.Close();
							fm.Dispose();
							break;
						}
					}
				}
			}
			catch(Exception err)
			{
				SlpClient.m_EventLog.LogException(err);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, err.Message);
			}

		}
		#endregion

		/// <summary>
		/// Icon view and list view work as a pair, so checking one unchecks the other. The active
		/// child is matched by Name and then cast to its type, so each name must belong to a form
		/// of that type.
		/// </summary>
		private void menuIconView_Click(object sender, System.EventArgs e)
		{
			menuLstView.Checked = false;
			menuIconView.Checked = true;
			Form activeForm = this.ActiveMdiChild;
			if (activeForm == null)
				return;
			try
			{
				switch(activeForm.Name)
				{
					case "ScaleStatusMonitor":
						((ScaleStatusMonitor)activeForm).RefreshScaleIcon();
						break;
					case "BackupRestore":
						((BackupRestore)activeForm).RefreshScaleIcon();
						break;
					case "ScaleProgramUpdate":
						((ScaleProgramUpdate)activeForm).RefreshScaleIcon();
						break;
					case "ServiceJournal":
						((ServiceJournal)activeForm).RefreshScaleIcon();
						break;
					case "ScaleErrLog":
						((ScaleErrLog)activeForm).RefreshScaleIcon();
						break;
				}
			}
			catch(Exception err)
			{
				SlpClient.m_EventLog.LogException(err);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, err.Message);
			}
		}

		private void menuLstView_Click(object sender, System.EventArgs e)
		{
			menuIconView.Checked = false;
			menuLstView.Checked = true;
			Form activeForm = this.ActiveMdiChild;
			if (activeForm == null)
				return;
			try
			{
				// Same name dispatch as the icon view handler, but this one also handles
				// RemoteOperation.
				switch(activeForm.Name)
				{
					case "ScaleStatusMonitor":
						((ScaleStatusMonitor)activeForm).RefreshScaleLst();
						break;
					case "BackupRestore":
						((BackupRestore)activeForm).RefreshScaleLst();
						break;
					case "ScaleProgramUpdate":
						((ScaleProgramUpdate)activeForm).RefreshScaleLst();
						break;
					case "ServiceJournal":
						((ServiceJournal)activeForm).RefreshScaleLst();
						break;
					case "ScaleErrLog":
						((ScaleErrLog)activeForm).RefreshScaleLst();
						break;
					case "RemoteOperation":
						((RemoteOperation)activeForm).RefreshScaleLst();
						break;
				}
			}
			catch(Exception err)
			{
				SlpClient.m_EventLog.LogException(err);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, err.Message);
			}
		}

		private void menuScaleMonitor_Click(object sender, System.EventArgs e)
		{
			DoCommsStatus();
		}

		/// <summary>
		/// Load also runs this handler through PerformClick.
		/// </summary>
		private void menuConfigLib_Click(object sender, System.EventArgs e)
		{
			DoConfigLib();
		}
	}
}
