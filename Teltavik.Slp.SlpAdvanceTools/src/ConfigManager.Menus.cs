/*
 * Handles the main window's menu commands and toolbar state for an MDI form whose children are
 * label editors, library managers and scale tool windows. Most click handlers pass straight to Do…
 * methods, and these work on whichever child is active, so nearly every command first checks
 * ActiveMdiChild's type. Library commands load or save SlpConfigLibrary files and keep each
 * LibraryManager's path and caption in step. Sub-label commands write the active EditLabel's
 * m_aDispSubLabels flags, then repaint the design panel and the sub-label menu and toolbar from
 * those flags. View, toolbar and status-bar toggles set m_bModified, and popup handlers recompute
 * which menu items are enabled or visible each time a menu opens.
 */
namespace Teltavik.Slp.SlpAdvanceTools
{
	using System;
	using System.Collections;
	using System.Diagnostics;
	using System.IO;
	using System.Windows.Forms;
	using System.Data;
    using Teltavik.Slp.Resource;
    using Teltavik.Slp.Setup;
    using Teltavik.Slp.SlpClientTools;
    using Teltavik.Slp.AppLogic;
    using Teltavik.Slp.ScaleDb;
    using Teltavik.Slp.UI.CommandBars;
    using Teltavik.Slp.UI.Menus;

	public partial class ConfigManager : System.Windows.Forms.Form
	{
		/// <summary>
		/// Open Error log window
		/// </summary>
		private void menuErrorLog_Click(object sender, System.EventArgs e)
		{
			DoErrorLog();
		}

		/// <summary>
		/// Open Backup and Restore window
		/// </summary>
		private void menuBackupRestore_Click(object sender, System.EventArgs e)
		{
			DoBackupRestore();
		}

		/// <summary>
		/// Open Edit Label Format window
		/// </summary>
		private void menuEditLblProperty_Click(object sender, System.EventArgs e)
		{
			DoEditLabelProperties();
		}

		/// <summary>
		/// Open Scale program update Window
		/// </summary>
		private void menuScalePrgUpdate_Click(object sender, System.EventArgs e)
		{
			DoProgUpdate();
		}

		/// <summary>
		/// Open Service Journal window
		/// </summary>
		private void menuJournal_Click(object sender, System.EventArgs e)
		{
			DoJournal();
		}

        /// <summary>
        /// Open Remote Operation window
        /// </summary>
        private void menuRemoteOperation_Click(object sender, System.EventArgs e)
        {
            DoRemoteOperation();
        }

		/// <summary>
		/// Change Status of Toolbar
		/// </summary>
		private void menuToolbar_Click(object sender, System.EventArgs e)
		{
			((MenuItem)menuToolbar).Checked = !((MenuItem)menuToolbar).Checked;
			// The new checked state drives both branches below: true shows the fixed set of main
			// toolbar buttons, false hides every item on the bar.
			bool bFlg = ((MenuItem)menuToolbar).Checked;

			// The bar is hidden first, so it always passes through a hidden state before taking
			// the new value, even when that value is true.
			toolBarEx1.Visible = false;
			toolBarEx1.Visible = bFlg;
			if( bFlg )
			{
				toolBarFileOpen.Visible = true;
				toolBarFileSave.Visible = true;
				toolBarCfgLib.Visible = true;
				toolBarSeparator1.Visible = true;
				toolBarCommsStatus.Visible = true;
				toolBarErrLog.Visible = true;
				toolBarBackup.Visible = true;
				toolBarProgUpdate.Visible = true;
				toolBarJournal.Visible = true;
                toolBarSeparator2.Visible = true;
				toolBarNewLabel.Visible = true;
				toolBarEditLabel.Visible = true;
				toolBarListUnit.Visible = true;
				toolBarNewLogo.Visible = true;
				toolBarEditLogo.Visible = true;
				toolBarListLogo.Visible = true;
				toolBarNewTitle.Visible = true;
				toolBarEditTitle.Visible = true;
				toolBarSend.Visible = true;
				toolBarReceive.Visible = true;
			}
			else
			{
				// Hiding walks all items instead of the named list, so any button added to the bar
				// is hidden too.
				foreach (ToolBarItem item in toolBarEx1.Items)
				{
					item.Visible = bFlg;
				}
			}
			// Enabling is recomputed after visibility changes, so buttons that were just shown
			// still respect what the client supports.
			SetToolBarEnabled();
			// The rebar stays visible while either toolbar is shown, and it hides only when both
			// are off.
			reBar1.Visible = toolBarEx1.Visible || toolBarEx2.Visible;
            // The setup button and its separator are shown only on the lite edition, and only when
            // the main toolbar is on.
            if (bFlg && SlpApp.theApp.m_bIsLiteVersion)
            {
                toolBarSeparator3.Visible = true;
                toolBarSetup.Visible = true;
            }
			// Marks the view settings as changed. The other view toggles in this file set the same
			// flag.
			m_bModified = true;
		}

		/// <summary>
		/// Change Status of Sub Label bar
		/// </summary>
		private void menuToolbarSubLabel_Click(object sender, System.EventArgs e)
		{
			((MenuItem)menuToolbarSubLabel).Checked = !((MenuItem)menuToolbarSubLabel).Checked;
			bool bFlg = ((MenuItem)menuToolbarSubLabel).Checked;

			// The bar and each item are set to the same state, so after a toggle every sub-label
			// button is either all shown or all hidden.
			toolBarEx2.Visible = bFlg;
			foreach (ToolBarItem item in toolBarEx2.Items)
			{
				item.Visible = bFlg;
			}
			reBar1.Visible = toolBarEx1.Visible || toolBarEx2.Visible;
			m_bModified = true;

			// Toggling the main toolbar twice brings its checked state back to where it was, but
			// reruns its show, enable and rebar logic so the main bar lays out again beside the
			// changed sub-label bar.
			menuToolbar_Click(menuToolbar, e);
			menuToolbar_Click(menuToolbar, e);
		}

		/// <summary>
		/// Change Status of Status bar
		/// </summary>
		private void menuStatusBar_Click(object sender, System.EventArgs e)
		{
			((MenuItem)menuStatusBar).Checked = !((MenuItem)menuStatusBar).Checked;
			// The status bar follows the menu check directly, with no other layout work.
			statusBar.Visible = ((MenuItem)menuStatusBar).Checked;
			m_bModified = true;
		}

		/// <summary>
		/// Tile all windows horizontal
		/// </summary>
		private void menuTileHorizontal_Click(object sender, System.EventArgs e)
		{
			LayoutMdi(MdiLayout.TileHorizontal);
		}

		/// <summary>
		/// Tile all windows Vertical
		/// </summary>
		private void menuTileVertical_Click(object sender, System.EventArgs e)
		{
			LayoutMdi(MdiLayout.TileVertical);
		}

		/// <summary>
		/// Tile all windows Cascade
		/// </summary>
		private void menuCascade_Click(object sender, System.EventArgs e)
		{
			LayoutMdi(MdiLayout.Cascade);
		}

		/// <summary>
		/// Tile all iconic
		/// </summary>
		private void menuArrangeIcon_Click(object sender, System.EventArgs e)
		{
			LayoutMdi(MdiLayout.ArrangeIcons);
		}

		/// <summary>
		/// Close active window
		/// </summary>
		private void menuClose_Click(object sender, System.EventArgs e)
		{
			try
			{
				// With no active child the command does nothing. Otherwise the child is closed and
				// then disposed.
				Form form = this.ActiveMdiChild;
				if (form == null)
				{
					return;
				}
				form.Close();
                form.Dispose();
			}
			catch (Exception ex)
			{
				// Failures are logged and reported as an internal error, not rethrown, as in the
				// other guarded handlers here.
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError,
					ex.Message);
			}
		}

		/// <summary>
		/// Exit the application
		/// </summary>
		private void menuExit_Click(object sender, System.EventArgs e)
		{
			Close();
			Dispose();
		}

		/// <summary>
		/// Show help file
		/// </summary>
		private void menuIndex_Click(object sender, System.EventArgs e)
		{
			// The lite flag is tested before the silk flag, so if both are set the lite help file
			// and its IndexLite topic open. Each help file is looked up in the application's
			// startup folder.
			if (SlpApp.theApp.m_bIsLiteVersion)
			{
				//SlpAdvanceTools Help file.
				Help.ShowHelp(this, System.Windows.Forms.Application.StartupPath
				+ "\\ScaleLinkPro5LiteHelp.chm", HelpNavigator.Topic, "IndexLite.htm");
			}
			else if (SlpApp.theApp.m_bIsSilkVersion)
			{
				//SlpAdvanceTools Help file.
				Help.ShowHelp(this, System.Windows.Forms.Application.StartupPath
				+ "\\800SeriesSoftwareHelp.chm", HelpNavigator.Topic, "Index.htm");
			}
			else
			{
				//SlpAdvanceTools Help file.
				Help.ShowHelp(this, System.Windows.Forms.Application.StartupPath
				+ "\\ScaleLinkPro5Help.chm", HelpNavigator.Topic, "Index.htm");
			}
		}

		/// <summary>
		/// Open about window
		/// </summary>
		private void menuAbout_Click(object sender, System.EventArgs e)
		{
			try
			{
                // The using block disposes the modal about dialog once it closes.
                using (AboutSetupUtil about = new AboutSetupUtil())
                {
                    about.m_nOpenForm = 2;
                    about.ShowDialog();
                }
			}
			catch (Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError,
					ex.Message);
			}
		}	

		/// <summary>
		/// Refresh Setup
		/// </summary>
		private void menuRefreshSetup_Click(object sender, System.EventArgs e)
		{
			// The client setup is reloaded first, so menus and toolbar are re-enabled against the
			// new capabilities before the setup table is read.
			m_SlpClient.RefreshSetup();
			SetMenuEnabled();
			SetToolBarEnabled();
			DataTable dataTable;
			// If the scale-setup table reports SLPERR_SETUPINITIAL, the user sees that error and
			// the RefreshSetup notification below is skipped.
			SlpErrCode nErrorCode = m_SlpClient.GetTable(SlpDataTableId.SLPDATA_SCALESETUP).Get(out dataTable);
			if (nErrorCode == SlpErrCode.SLPERR_SETUPINITIAL)
			{
				ClientUtils.ShowErrorMessage(nErrorCode);
				return;
			}

			RefreshSetup(this, EventArgs.Empty);
		}


		/// <summary>
		/// Open library file
		/// </summary>
		private void menuOpenLib_Click(object sender, System.EventArgs e)
		{
			DoOpenLibrary();
		}


		/// <summary>
		/// Save Library file
		/// </summary>
		private void menuSaveLib_Click(object sender, System.EventArgs e)
		{
			DoMenuSaveLibrary();
		}

		
		/// <summary>
		/// Save Library file as
		/// </summary>
		private void menuSaveAsLib_Click(object sender, System.EventArgs e)
		{
			// Save As needs an open child window. DoSaveLibrary then checks that it is a
			// LibraryManager and ignores any other kind.
			if (this.ActiveMdiChild == null)
			{
				return;
			}
			using (SaveFileDialog fileDialog = new SaveFileDialog())
			{
				fileDialog.Filter = ResourceManage.GetString("TitleLibraryFilter");
				if (fileDialog.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				string sFileName = fileDialog.FileName;
				// The chosen path becomes the library's path, so later plain saves write to it.
				DoSaveLibrary(sFileName);
			}
		}

		/// <summary>
		/// Runs each time the File menu opens, so the enabled states always match the active child
		/// at that moment.
		/// </summary>
		private void menuItemFile_Popup(object sender, System.EventArgs e)
		{
			LibraryManager manager = null;
			if ((this.ActiveMdiChild != null)
				&& (this.ActiveMdiChild is LibraryManager))
			{
				manager = (LibraryManager)this.ActiveMdiChild;
			}
			// Save As is enabled only for an active LibraryManager when the client can update or
			// add label formats.
			menuSaveAsLib.Enabled = manager != null
				&& (m_SlpClient.IsDataUpdateSupported(SlpDataTableId.LabelFormat)
				|| m_SlpClient.IsDataAddSupported(SlpDataTableId.LabelFormat));
			menuSaveLib.Enabled = menuSaveAsLib.Enabled;
			// Short-circuit evaluation matters here: manager is read only when Save As is enabled,
			// which means manager is not null. Copy-to-master is also disabled when the active
			// library is already the master.
			menuCopyToMaster.Enabled = menuSaveAsLib.Enabled
				&& !manager.m_bMaster;
			// Opening a configuration file needs both the scale operation and update rights on the
			// config-file table.
			menuOpenConfigFile.Enabled = m_SlpClient.IsOperationSupported(SlpOperationId.SLPOPER_SCALEOPENCNFGFILE)
				&& m_SlpClient.IsDataUpdateSupported(SlpDataTableId.SLPDATA_CONFIGFILE);
		}

		/// <summary>
		/// View event logging.
		/// </summary>
		private void menuViewEventLog_Click(object sender, System.EventArgs e)
		{
			DoViewEventLog();
		}

		/// <summary>
		/// View event logging.
		/// </summary>
		private void DoViewEventLog()
		{
			try
			{
				//アプリケーションログファイル
				Process pro = Process.GetCurrentProcess();
				// Source and output paths sit under the work directory's Logs folder. The
				// application log name is prefixed with the current process name.
				string sSrcAppLogFile = SlpApp.theApp.m_sWorkDirectory + "\\";
				sSrcAppLogFile += "Logs" + "\\";
				sSrcAppLogFile += pro.ProcessName + m_sAppLogFile;

				//イベントログファイル
				string sSrcEventLogFile = SlpApp.theApp.m_sWorkDirectory + "\\";
				sSrcEventLogFile += "Logs" + "\\";
				sSrcEventLogFile += m_sEvntLogFile;

				FileStream fsrc = null;
				FileStream fdest = null;
				StreamReader reader = null;
				StreamWriter writer = null;

				string sBuf;

				// The inner try ensures all four streams are closed even when reading fails. A
				// failure is only logged, and the output file is still opened afterwards.
				try
				{
					//既にイベントログファイルがあれば削除
					if (File.Exists(sSrcEventLogFile))
					{
						// Deleting first means the output holds only lines from this run and never
						// appends to an earlier export.
						File.Delete(sSrcEventLogFile);
					}

					fdest = new FileStream(sSrcEventLogFile, FileMode.Create, FileAccess.Write, FileShare.None);
					writer = new StreamWriter(fdest);

					//アプリケーションログファイルを開く
					fsrc = new FileStream(sSrcAppLogFile, FileMode.Open, FileAccess.Read, FileShare.None);
					reader = new StreamReader(fsrc);

					// Peek returns -1 at end of stream, so the loop reads line by line until the
					// source is used up.
					while (reader.Peek() > -1)
					{
						sBuf = reader.ReadLine();
						// A line is copied when it contains any of the four markers after its
						// first character. For example, "x|S..." is copied, but a line that begins
						// with "|G" is not, because IndexOf returns 0 there.
						if (sBuf.IndexOf("|G") > 0
							|| sBuf.IndexOf("|S") > 0
							|| sBuf.IndexOf("|B") > 0
							|| sBuf.IndexOf("|P") > 0)
						{
							writer.WriteLine(sBuf);
						}
					}
				}
				catch (Exception g)
				{
					SlpClient.m_EventLog.LogException(g);
				}
				finally
				{
					if (reader != null)
						reader.Close();
					if (fsrc != null)
						fsrc.Close();
					if (writer != null)
						writer.Close();
					if (fdest != null)
						fdest.Close();
				}
				// イベントログ保存ファイルを開く
				string strExecName = "notepad.exe";
				// If Notepad cannot be started, the exception is discarded silently. The exported
				// file is left on disk.
				try
				{
					System.Diagnostics.Process.Start(strExecName, sSrcEventLogFile);
				}
				catch (Exception)
				{
				}
			}
			catch (Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError,
					ex.Message);
			}
		}

		/// <summary>
		/// To open the Edit label property window.
		/// </summary>
		private void DoEditProperties()
		{
			// Only a label editor has shapes. Any other active child makes this a no-op.
			if (!(this.ActiveMdiChild is EditLabel))
			{
				return;
			}
			// The first selected shape in list order gets the property dialog. If no shape is
			// selected, the label's own properties open instead.
			foreach (Shape shape in ((EditLabel)this.ActiveMdiChild).panelDesign.ShapeList)
			{
				if (shape.SelectFlag)
				{
					((EditLabel)this.ActiveMdiChild).panelDesign.SetShapeProperty(shape);
					return;
				}
			}
			DoEditLabelProperties();
		}

		/// <summary>
		/// To open the library file.
		/// </summary>
        private SlpConfigLibrary LoadLibrary(string sFileName)
		{
			// The archive wraps a read-only stream over the file, and SlpSerialize fills the new
			// library from it. The archive is closed before returning.
			SlpArchive archive = new SlpArchive(new BinaryReader(new FileStream(
				sFileName,FileMode.Open, FileAccess.Read)));

            SlpConfigLibrary configLibrary = new SlpConfigLibrary();

			configLibrary.SlpSerialize(archive);
            archive.Close();

			return configLibrary;
		}

		/// <summary>
		/// To open the library file.
		/// </summary>
		private void DoOpenLibrary()
		{
			try
			{
				// The dialog is disposed before loading, so only the chosen file name is carried
				// out of the using block.
				string sFileName = string.Empty;
				using (OpenFileDialog fileDialog = new OpenFileDialog())
				{
					fileDialog.Filter = ResourceManage.GetString("TitleLibraryFilter");
					if (fileDialog.ShowDialog() != DialogResult.OK)
					{
						return;
					}
					sFileName = fileDialog.FileName;
				}

                SlpConfigLibrary library = this.LoadLibrary(sFileName);
				if (library == null)
				{
					return;
				}
				// A file library opens as a non-master child that keeps its source path, so a
				// later Save writes back to the same file.
				LibraryManager childForm = new LibraryManager();
				childForm.m_SlpClient = m_SlpClient;
				childForm.m_Library = library;
				childForm.m_sLibraryPath = sFileName;
				childForm.m_bMaster = false;
				childForm.Text = ResourceManage.GetString("Library File") + " - " + sFileName;
				childForm.MdiParent = this;
				childForm.Show();
			}
			catch (Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError,
					ex.Message);
			}
		}

		/// <summary>
		/// To open Master library file.
		/// </summary>
		private void DoMasterLibrary()
		{
			try
			{
				// Only one master library window is kept. If one is already open it is brought to
				// the front and no new one is made.
				foreach (Form child in MdiChildren)
				{
					if (child is LibraryManager
						&& ((LibraryManager)child).m_bMaster)
					{
						child.Activate();
						return;
					}
				}
				// The master window gets no path or library here. Its caption is the plain master
				// title with no file name.
				LibraryManager childForm = new LibraryManager();
				childForm.m_SlpClient = m_SlpClient;
				childForm.m_bMaster = true;
				childForm.Text = ResourceManage.GetString("Master Library File");
				childForm.MdiParent = this;
				childForm.Show();
			}
			catch (Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError,
					ex.Message);
			}
		}

		/// <summary>
		/// Save library file
		/// </summary>
		private void DoSaveLibrary(string sFileName)
		{
			Form form = this.ActiveMdiChild;
			if (!(form is LibraryManager))
			{
				return;
			}
			// The path is stored and the caption rebuilt before saving, so the window shows the
			// file it was saved to. Master and ordinary libraries keep their different title
			// prefixes.
			string newText = "";
			LibraryManager manager = (LibraryManager)form;
			manager.m_sLibraryPath = sFileName;
			if (manager.m_bMaster)
			{
				newText = ResourceManage.GetString("Master Library File") + " - " + sFileName;
			}
			else
			{
				newText = ResourceManage.GetString("Library File") + " - " + sFileName;
			}
			manager.Text = newText;
			((LibraryManager)form).SaveLibraryFile();
		}

		/// <summary>
		/// Save library file. (From Toolbar)
		/// </summary>
		private void DoToolBarSaveLibrary()
		{
			// Same conditions as the File menu's Save enabling, so the toolbar cannot save when
			// the menu item would be disabled.
			if (this.ActiveMdiChild != null
				&& this.ActiveMdiChild is LibraryManager
				&& (m_SlpClient.IsDataUpdateSupported(SlpDataTableId.LabelFormat)
				|| m_SlpClient.IsDataAddSupported(SlpDataTableId.LabelFormat)))
			{
				DoMenuSaveLibrary();
			}
		}

		/// <summary>
		/// Save library file. (From Menu)
		/// </summary>
		private void DoMenuSaveLibrary()
		{
			try
			{
				Form form = this.ActiveMdiChild;
				if (!(form is LibraryManager))
				{
					return;
				}
				// A plain save reuses the manager's stored path, which is the opened file or the
				// last Save As target.
				DoSaveLibrary(((LibraryManager)form).m_sLibraryPath);
			}
			catch (Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError,
					ex.Message);
			}
		}
		
		/// <summary>
		/// Click Sub Label Checkbox
		/// </summary>
		private void SubLabel_Click(object sender, System.EventArgs e)
		{
			try
			{
				Form form = this.ActiveMdiChild;
				if (form != null && form is EditLabel)
				{
					// The array is the label format's own flag list, so the writes below change
					// the format's sub-label display state directly.
					bool[] checkList = ((EditLabel)form).m_SlpLabelFormat.m_aDispSubLabels;
					if (sender is MenuItemEx)
					{
						MenuItemEx item = (MenuItemEx)sender;
						// Operation 0 shows all eight sub-labels. Values 1 to 8 show only that
						// one; for example, 3 sets index 2 true and the other seven false. Any
						// other value leaves the flags unchanged.
						int nOperation = Convert.ToInt32(item.Operation);
						switch (nOperation)
						{
							case 0:
								for (int i = 0; i < 8; i++)
								{
									checkList[i] = true;
								}
								// After show-all, the clicked item is unchecked, and the toolbar
								// refresh below sets the buttons from the flags.
								item.Checked = false;
								break;
							case 1:
							case 2:
							case 3:
							case 4:
							case 5:
							case 6:
							case 7:
							case 8:
								for (int i = 0; i < 8; i++)
								{
									if (nOperation == i + 1)
									{
										checkList[i] = true;
									}
									else
									{
										checkList[i] = false;
									}
								}
								break;
						}
						// Toolbar checks are synced only when a menu item raised the event. The
						// panel is repainted for any sender.
						RefreshSubLabelsToolbar();
					}
					((EditLabel)form).panelDesign.RefreshPanelDesignDisp();
				}
			}
			catch (Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError,
					ex.Message);
			}
		}

		/// <summary>
		/// Change ON/OFF the check display of sublabels.
		/// </summary>
		/// <param name="nOperation">Sub label no. 0:ALL selected.</param>
		private void DoSubLabel(int nOperation)
		{
			// Does the same flag update as SubLabel_Click but takes the operation number directly,
			// and then updates the toolbar checks through DoToolBarSubLabelCheck.
			try
			{
				Form form = this.ActiveMdiChild;
				if (form != null && form is EditLabel)
				{
					bool[] checkList = ((EditLabel)form).m_SlpLabelFormat.m_aDispSubLabels;
					switch (nOperation)
					{
						case 0:
							for (int i = 0; i < 8; i++)
							{
								checkList[i] = true;
							}
							break;
						case 1:
						case 2:
						case 3:
						case 4:
						case 5:
						case 6:
						case 7:
						case 8:
							for (int i = 0; i < 8; i++)
							{
								if (nOperation == i + 1)
								{
									checkList[i] = true;
								}
								else
								{
									checkList[i] = false;
								}
							}
							break;
					}
					((EditLabel)form).panelDesign.RefreshPanelDesignDisp();
					DoToolBarSubLabelCheck(nOperation);
				}
			}
			catch (Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError,
					ex.Message);
			}
		}

		/// <summary>
		/// Refresh Sub Label Checkbox
		/// </summary>
		private void RefreshSubLabelsToolbar()
		{
			// The caller must ensure the active child is an EditLabel, because the cast here is
			// not checked.
			bool[] checkList = ((EditLabel)ActiveMdiChild).m_SlpLabelFormat.m_aDispSubLabels;
			foreach (ToolBarItem button in toolBarEx2.Items)
			{
				// Only buttons with index 0 to 7 map to sub-labels. The loop stops at the first
				// item past that, so items after it are never examined.
				if (button.Index > 7)
				{
					return;
				}
				// Checked is written only when it differs from the flag, so buttons already in the
				// right state are left alone.
				if (checkList[button.Index])
				{
					if (!button.Checked)
					{
						button.Checked = true;
					}
				}
				else if (button.Checked)
				{
					button.Checked = false;
				}
			}
		}

		/// <summary>
		/// To open define sub label names window
		/// </summary>
		private void menuSubLabelDefine_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The cast assumes a label editor is active. Any other child throws, and the catch
				// block below reports the exception.
				EditLabel editLabel = (EditLabel)this.ActiveMdiChild;
				using (EditSubLabelNames edit = new EditSubLabelNames())
				{
					edit.m_SlpClient = m_SlpClient;
					edit.m_SlpLabelFormat = editLabel.m_SlpLabelFormat;
					if (edit.ShowDialog() != DialogResult.OK)
					{
						return;
					}
					// The dialog's format is assigned back only after OK. A cancel returns with
					// the editor's format reference unchanged.
					editLabel.m_SlpLabelFormat = edit.m_SlpLabelFormat;
					RefreshSubLabel(editLabel);
				}
			}
			catch (Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError,
					ex.Message);
			}
		}

		/// <summary>
		///Refresh Sublabel Menu and Toolbar-button on main window
		/// </summary>
		/// <param name="form">Label edit window</param>
		private void RefreshSubLabel(EditLabel form)
		{
			bool[] subLabelFlagList = form.m_SlpLabelFormat.m_aDispSubLabels;
			// At least eight flags are needed for the eight menu items. A shorter or missing array
			// leaves every menu item as it was.
			if (subLabelFlagList == null || subLabelFlagList.Length < 8)
			{
				return;
			}
			menuSubLabel1.Checked = subLabelFlagList[0];
			menuSubLabel2.Checked = subLabelFlagList[1];
			menuSubLabel3.Checked = subLabelFlagList[2];
			menuSubLabel4.Checked = subLabelFlagList[3];
			menuSubLabel5.Checked = subLabelFlagList[4];
			menuSubLabel6.Checked = subLabelFlagList[5];
			menuSubLabel7.Checked = subLabelFlagList[6];
			menuSubLabel8.Checked = subLabelFlagList[7];

			string[] subLabelNameList = form.m_SlpLabelFormat.m_aSubLabelNames;
			// Names are applied only after the checks are set. Missing or short name lists stop
			// here, so check marks update but captions and tooltips do not.
			if (subLabelNameList == null || subLabelNameList.Length < 8)
			{
				return;
			}
			menuSubLabel1.Text = subLabelNameList[0];
			menuSubLabel2.Text = subLabelNameList[1];
			menuSubLabel3.Text = subLabelNameList[2];
			menuSubLabel4.Text = subLabelNameList[3];
			menuSubLabel5.Text = subLabelNameList[4];
			menuSubLabel6.Text = subLabelNameList[5];
			menuSubLabel7.Text = subLabelNameList[6];
			menuSubLabel8.Text = subLabelNameList[7];

			// A tooltip is refreshed only when that button's checked state changes, so a renamed
			// sub-label whose state stays the same keeps its old tooltip.
			foreach (ToolBarItem item in toolBarEx2.Items)
			{
				if (item.Index > 7)
				{
					return;
				}
				if (item.Checked != subLabelFlagList[item.Index])
				{
					item.Checked = subLabelFlagList[item.Index];
					item.ToolTip = subLabelNameList[item.Index];
				}
			}
		}

		/// <summary>
		/// Popup View Menu of Main Window
		/// </summary>
		private void menuItemView_Popup(object sender, System.EventArgs e)
		{
			// Sub-label, zoom and grid items appear only for a label editor, and RefreshSubLabel
			// syncs their checks and names each time the menu opens.
			Form form = this.ActiveMdiChild;
			if (form != null && form is EditLabel)
			{
				menuViewSubLabels.Visible = true;
				menuViewSep1.Visible = true;
				RefreshSubLabel((EditLabel)form);
				menuZoom.Visible = true;
				menuGrid.Visible = true;
			}
			else
			{
				menuViewSubLabels.Visible = false;
				menuViewSep1.Visible = false;
				menuZoom.Visible = false;
				menuGrid.Visible = false;
			}

			// The event log item and its separator are always shown, whatever the active child is.
			menuViewEventLog.Visible = true;
			menuViewSep2.Visible = true;

			if (form != null)
			{
				// Icon and list view items appear only for the five tool windows named here. They
				// are hidden when no child is open.
				if (form is ScaleStatusMonitor
					|| form is BackupRestore
					|| form is ScaleErrLog
					|| form is ScaleProgramUpdate
					|| form is ServiceJournal)
				{
					menuIconView.Visible = true;
					menuLstView.Visible = true;
					menuViewSep3.Visible = true;
				}
				else
				{
					menuIconView.Visible = false;
					menuLstView.Visible = false;
					menuViewSep3.Visible = false;
				}
			}
			else
			{
				menuIconView.Visible = false;
				menuLstView.Visible = false;
				menuViewSep3.Visible = false;
			}
		}

		/// <summary>
		/// Delete label format on scale
		/// </summary>
		private void DoDelLabOnScale(SlpScaleModel nModel)
		{
			// A null result from scale selection ends the command before the dialog opens.
			ArrayList arrScales = ClientUtils.SelectScales(m_SlpClient, nModel, false);
			if (arrScales == null)
			{
				return;
			}
			using (DelLabelOrFieldOnScale form = new DelLabelOrFieldOnScale())
			{
				form.m_SlpClient = m_SlpClient;
				// The dialog is set to delete mode with delete-all on, aimed at the label format
				// table for the chosen scales.
				form.m_bIsDelMode = true;
				form.m_bIsDelAll = true;
				form.m_aScales = arrScales;
				form.m_nTableId = SlpDataTableId.LabelFormat;
				form.TitleText = "Specify Label Format Number";
				form.LabelText = "Format No.";
				form.ShowDialog();
			}
		}

		/// <summary>
		/// Delete field title on scale
		/// </summary>
		private void DoDelTitleOnScale(SlpScaleModel nModel)
		{
			ArrayList arrScales = ClientUtils.SelectScales(m_SlpClient, nModel, false);
			if (arrScales == null)
			{
				return;
			}
			using (DelLabelOrFieldOnScale form = new DelLabelOrFieldOnScale())
			{
				form.m_SlpClient = m_SlpClient;
				form.m_bIsDelMode = true;
				form.m_bIsDelAll = true;
				form.m_aScales = arrScales;
				// The same dialog is reused for field titles by pointing it at the FieldTitles
				// table and changing its texts.
				form.m_nTableId = SlpDataTableId.FieldTitles;
				form.TitleText = "Specify Field Titel Number";
				form.LabelText = "Field Titel No.";
				form.ShowDialog();
			}
		}

		/// <summary>
		/// Return the form of Unit list
		/// </summary>
		public EditLabelUnitList GetEditLabelUnitListObj(SlpLabelFormat labelFormat)
		{
			// Matching is by reference to the same SlpLabelFormat object, so each format has at
			// most one unit list found here, and null means none is open.
			foreach (Form form in this.MdiChildren)
			{
				if ((form is EditLabelUnitList)
					&& ((EditLabelUnitList)form).m_labelFormat == labelFormat)
				{
					return (EditLabelUnitList)form;
				}
			}
			return null;
		}
		/// <summary>
		/// Return the form of Edit disabled field
		/// </summary>
		public EditDisabledField GetEditDisabledFieldObj(SlpLabelFormat labelFormat)
		{
			foreach (Form form in this.MdiChildren)
			{
				// Returns the first EditDisabledField child found, or null if there is none.
				if (form is EditDisabledField)
				{
					return (EditDisabledField)form;
				}
			}
			return null;
		}

        /// <summary>
        /// Return the form of Edit label
        /// </summary>
        public EditLabel GetEditLabelObj(SlpLabelFormat labelFormat)
		{
			foreach (Form form in this.MdiChildren)
			{
				// Finds the editor showing exactly this format object. Null means the format is
				// not open for editing.
				if ((form is EditLabel)
					&& ((EditLabel)form).m_SlpLabelFormat == labelFormat)
				{
					return (EditLabel)form;
				}
			}
			return null;
		}

		/// <summary>
		/// Open the unit list window
		/// </summary>
        private void DoOpenUnitListForm()
		{
			try
			{
				// From a label editor, the unit list is tied to that editor's format, editor and
				// library manager.
				if (ActiveMdiChild != null
					&& ActiveMdiChild is EditLabel)
				{
					// An open unit list for the same format is activated instead of making a
					// second one.
					EditLabelUnitList childForm = this.GetEditLabelUnitListObj(
						((EditLabel)ActiveMdiChild).m_SlpLabelFormat);
					if (childForm != null)
					{
						childForm.Activate();
						return;
					}
					childForm = new EditLabelUnitList();
					childForm.m_labelFormat = ((EditLabel)ActiveMdiChild).m_SlpLabelFormat;
					childForm.m_EditLabelForm = (EditLabel)ActiveMdiChild;
					childForm.m_SlpClient = m_SlpClient;
					childForm.m_LibraryManager = ((EditLabel)ActiveMdiChild).m_LibraryManager;
					childForm.MdiParent = this;
					childForm.Show();
				}
				else if (ActiveMdiChild != null
					&& ActiveMdiChild is LibraryManager
					&& m_bufferTreeNode != null
					&& m_bufferTreeNode.Tag is SlpLabelFormat)
				{
					EditLabelUnitList childForm = this.GetEditLabelUnitListObj(
						(SlpLabelFormat)this.m_bufferTreeNode.Tag);
					if (childForm != null)
					{
						childForm.Activate();
						return;
					}
					childForm = new EditLabelUnitList();
					childForm.m_labelFormat = (SlpLabelFormat)this.m_bufferTreeNode.Tag;
					childForm.m_SlpClient = m_SlpClient;
					childForm.m_EditLabelForm = this.GetEditLabelObj((SlpLabelFormat)
						this.m_bufferTreeNode.Tag);
					childForm.m_LibraryManager = (LibraryManager)ActiveMdiChild;
					childForm.MdiParent = this;
					childForm.Show();
				}
			}
			catch (Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError,
					ex.Message);
			}
		}

		/// <summary>
		/// Add optional label settings
		/// </summary>
		private void menuNewLabel_Click(object sender, System.EventArgs e)
		{
			DoAddLabelProperties();
		}

		/// <summary>
		/// Edit label format
		/// </summary>
		private void menuEditLabel_Click(object sender, System.EventArgs e)
		{
			DoEditLabelFormat();
		}

		/// <summary>
		/// Delete label format on scale.
		/// </summary>
		private void menuDelLabOnScale_Click(object sender, System.EventArgs e)
		{
			try
			{
				TreeNode node = null;
				// Only a library window's current tree node can pick the scale model. With any
				// other child or no selection, nothing happens.
				if (this.ActiveMdiChild is LibraryManager)
				{
					node = ((LibraryManager)ActiveMdiChild).treeView1.CurrentNode;
				}
				if (node == null)
				{
					return;
				}
				// Two tag kinds are handled on nodes with image index 3. A label format supplies
				// its own model, while an image-view node takes the model from its parent's tag.
				if (node.ImageIndex == 3)
				{
					if (node.Tag is SlpLabelFormat)
					{
						DoDelLabOnScale(((SlpLabelFormat)node.Tag).m_nModel);
					}
					if (node.Tag is LibraryManager.ViewLibraryImages)
					{
						DoDelLabOnScale((SlpScaleModel)node.Parent.Tag);
					}
				}
			}
			catch (Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError,
					ex.Message);
			}
		}

		/// <summary>
		/// Delete field title on scale.
		/// </summary>
		private void menuDelTitleOnScale_Click(object sender, System.EventArgs e)
		{
			try
			{
				TreeNode node = null;
				if (this.ActiveMdiChild is LibraryManager)
				{
					node = ((LibraryManager)this.ActiveMdiChild).treeView1.CurrentNode;
				}
				if (node == null)
				{
					return;
				}
				// For nodes with image index 6, an image-view node reads the model from its
				// parent. Any other node reads it from its grandparent, which must carry an
				// SlpScaleModel tag for the cast to work.
				if (node.ImageIndex == 6)
				{
					if (node.Tag is LibraryManager.ViewLibraryImages)
					{
						DoDelTitleOnScale((SlpScaleModel)node.Parent.Tag);
					}
					else
					{
						DoDelTitleOnScale((SlpScaleModel)node.Parent.Parent.Tag);
					}
				}
			}
			catch (Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError,
					ex.Message);
			}
		}
	}
}
