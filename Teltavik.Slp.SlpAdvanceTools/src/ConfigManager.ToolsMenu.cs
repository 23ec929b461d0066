/*
 * Handles the tools and view menu commands of the MDI configuration window: importing field titles
 * from a text file into the active library window, switching between product-only and all-title
 * display, opening scale configuration files, copying a library into a master window, opening the
 * cassette and label specification lists, and changing database. Most handlers check
 * ActiveMdiChild and act only when it is a LibraryManager or an EditLabel. The title toggles set
 * m_bModified, and UpdateCheckedStatus, run when the window closes, writes the menu check states
 * either to the remote server or to the local in-memory general settings. Failures in most
 * handlers are logged to the event log and shown as an internal error.
 */
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.UI.CommandBars;
using Teltavik.Slp.UI.Menus;
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace Teltavik.Slp.SlpAdvanceTools
{
    public partial class ConfigManager : Form
    {
        /// <summary>
        /// Reads a text file of lines in the form number,text and hands the resulting SlpFieldTitle
        /// list to the active LibraryManager for the scale model found above the selected tree
        /// node. Only the first comma splits a line, so "3,a,b" keeps "a,b" as the title text. A
        /// line with no comma, or with a prefix that is not a number, throws, and the catch at the
        /// end logs and reports it.
        /// </summary>
        void DoImportTitle()
        {
            try
            {
                TreeNode theNode = null;
                if (ActiveMdiChild is LibraryManager)
                    theNode = (ActiveMdiChild as LibraryManager).treeView1.CurrentNode;
                if (theNode != null)
                {
                    // Import runs only when the selected node's ImageIndex is 6; any other node
                    // makes the command do nothing.
                    if (theNode.ImageIndex == 6)
                    {
                        string sFileName = string.Empty;
                        using (OpenFileDialog dlg = new OpenFileDialog())
                        {
                            dlg.RestoreDirectory = true;
                            dlg.Filter = "Setup files (*.txt)|*.txt|All files (*.*)|*.*";
                            // Cancelling the dialog, or a file name that is all blanks, ends the
                            // import before any file is opened.
                            if (dlg.ShowDialog() != DialogResult.OK || dlg.FileName.Trim() == "")
                                return;
                            sFileName = dlg.FileName;
                        }
                        Cursor.Current = Cursors.WaitCursor;

                        SlpScaleModel nModel = SlpScaleModel.SLPID_MODEL_UNKNOWN;

                        // The scale model is on the parent's Tag for a ViewLibraryImages node and
                        // on the grandparent's Tag otherwise; a Tag that is not a SlpScaleModel
                        // throws InvalidCastException, which the catch handles.
                        if (theNode.Tag is LibraryManager.ViewLibraryImages)
                            nModel = (SlpScaleModel)theNode.Parent.Tag;
                        else
                            nModel = (SlpScaleModel)theNode.Parent.Parent.Tag;

                        // An unknown model stops the import before the file is read.
                        if (nModel == SlpScaleModel.SLPID_MODEL_UNKNOWN)
                            return;

                        FileStream fs = new FileStream(sFileName, FileMode.Open, FileAccess.Read);
                        StreamReader sr = new StreamReader(fs);
                        string line = "";
                        ArrayList a = new ArrayList();

                        while ((line = sr.ReadLine()) != null)
                        {
                            int nIndex = 0;
                            nIndex = line.IndexOf(",");
                            SlpFieldTitle oTitle = new SlpFieldTitle();
                            // Numbers in the file are one-based and are stored zero-based: the
                            // line "3,Price" gives m_nTitleNo 2 and m_strTitleText "Price".
                            oTitle.m_nTitleNo = Convert.ToInt32(line.Substring(0, nIndex)) - 1;
                            oTitle.m_strTitleText = line.Substring(nIndex + 1, line.Length - nIndex - 1);
                            oTitle.m_nModel = nModel;

                            a.Add(oTitle);
                        }

                        // The whole file is parsed before ImportTitles is called. A malformed line
                        // anywhere throws out of the loop, so ImportTitles is never reached and
                        // the library receives none of the titles.
                        sr.Close();
                        fs.Close();

                        (ActiveMdiChild as LibraryManager).ImportTitles(a, nModel);

                        Cursor.Current = Cursors.Default;
                    }
                }
            }
            catch (Exception e)
            {
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, e.Message);
            }	
        }

        /// <summary>
        /// Switches the title display to product titles only. The early return on an already
        /// checked item stops repeat clicks from marking the settings as modified. Otherwise the
        /// two title items stay mutually exclusive, the global setting changes at once, and an
        /// active LibraryManager refreshes its titles for the scale model of its current tree node.
        /// m_bModified lets UpdateCheckedStatus keep the choice when the window closes.
        /// </summary>
        void menuProductTitle_Click(object sender, EventArgs e)
        {
            try
            {
                if (menuProductTitle.Checked)
                    return;
                menuAllTitle.Checked = false;
                menuProductTitle.Checked = true;
                m_bModified = true;
                SlpApp.theApp.theSetup.m_GeneralSettings.m_bAllTitleSts = false;
                if (ActiveMdiChild != null)
                {
                    if (ActiveMdiChild is LibraryManager)
                    {
                        LibraryManager theLibraryManager = ActiveMdiChild as LibraryManager;
                        theLibraryManager.m_bShowAllTitles = false;
                        SlpScaleModel nModel = theLibraryManager.GetNodeScaleModel(theLibraryManager.treeView1.CurrentNode);
                        theLibraryManager.RefreshTitleDisplay(nModel);
                    }
                }
            }
            catch (Exception exp)
            {
                SlpClient.m_EventLog.LogException(exp);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, exp.Message);
            }
        }

        /// <summary>
        /// Counterpart of menuProductTitle_Click that selects all titles. The two handlers must
        /// stay in step, so that checking one item always unchecks the other.
        /// </summary>
        void menuAllTitle_Click(object sender, EventArgs e)
        {
            try
            {
                if (menuAllTitle.Checked)
                    return;
                menuProductTitle.Checked = false;
                menuAllTitle.Checked = true;
                m_bModified = true;
                SlpApp.theApp.theSetup.m_GeneralSettings.m_bAllTitleSts = true;
                if (ActiveMdiChild != null)
                {
                    if (ActiveMdiChild is LibraryManager)
                    {
                        LibraryManager theLibraryManager = ActiveMdiChild as LibraryManager;
                        theLibraryManager.m_bShowAllTitles = true;
                        SlpScaleModel nModel = theLibraryManager.GetNodeScaleModel(theLibraryManager.treeView1.CurrentNode);
                        theLibraryManager.RefreshTitleDisplay(nModel);
                    }
                }
            }
            catch (Exception exp)
            {
                SlpClient.m_EventLog.LogException(exp);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, exp.Message);
            }
        }

        /// <summary>
        /// Enables every item under Insert only while an EditLabel window is active and disables
        /// them otherwise. This is recomputed each time the menu opens.
        /// </summary>
        void menuItemInsert_Popup(object sender, EventArgs e)
        {
            if (ActiveMdiChild != null && ActiveMdiChild is EditLabel)
            {
                foreach (MenuItem menu in menuItemInsert.MenuItems)
                    menu.Enabled = true;
            }
            else
            {
                foreach (MenuItem menu in menuItemInsert.MenuItems)
                    menu.Enabled = false;
            }
        }

        void menuSaveBMP_Click(object sender, EventArgs e)
        {
            DoLogoSaveAsBMP();
        }

        /// <summary>
        /// Tries the file first as an AP/SGx configuration and, if that attempt throws, as a UNI7
        /// configuration. bResult is true when the latest attempt failed, so the error box appears
        /// only when both attempts throw.
        /// </summary>
        void menuOpenConfigFile_Click(object sender, EventArgs e)
        {
            bool bResult = false;
            string sFileName = string.Empty;

            #region Open File for Configuration

            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.RestoreDirectory = true;
                dlg.Filter = "Config files (*.cfg)|*.cfg|All files (*.*)|*.*";
                if (dlg.ShowDialog() != DialogResult.OK || dlg.FileName.Trim() == "")
                    return;
                sFileName = dlg.FileName;
            }

            #endregion

            #region Open AP and SGx(including SX) Configuration File

            // Any exception in this block, whether from loading or from the dialog while it is
            // shown, sends control to the UNI7 attempt.
            try
            {
                SlpScaleConfig oScaleConfig = DoLoadConfigDataFromFile(sFileName);
                if (oScaleConfig == null)
                    throw new Exception(ResourceManage.GetString("LoadConfigDataFileFailed"));

                using (ScaleConfigDialog scaleConfigDialog = new ScaleConfigDialog())
                {
                    scaleConfigDialog.m_SlpClient = m_SlpClient;
                    scaleConfigDialog.m_ScaleConfig = oScaleConfig;
                    scaleConfigDialog.ShowDialog();
                    bResult = false;
                }
            }
            catch
            {
                bResult = true;
            }

            #endregion

            #region Open UNI7 Configuration File

            //if SGx file loaded failed, open Uni7 configuration file
            if (bResult)
            {
                try
                {
                    SlpScaleUni7Config oScaleUni7Config = DoLoadUni7ConfigDataFromFile(sFileName);
                    if (oScaleUni7Config == null)
                        throw new Exception(ResourceManage.GetString("LoadConfigDataFileFailed"));

                    using (ScaleUni7ConfigDialog scaleUni7ConfigDialog = new ScaleUni7ConfigDialog())
                    {
                        scaleUni7ConfigDialog.m_SlpClient = m_SlpClient;
                        scaleUni7ConfigDialog.m_ScaleConfig = oScaleUni7Config;
                        scaleUni7ConfigDialog.ShowDialog();
                        bResult = false;
                    }
                }
                catch
                {
                    bResult = true;
                }
            }
            #endregion

            #region Open File Failed

            if (bResult)
            {
                MessageBox.Show(ResourceManage.GetString("LoadConfigDataFileFailed"), SlpApp.theApp.sSoftName,
                                 MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            #endregion
        }

        /// <summary>
        /// Loading is done by the SlpScaleConfig constructor. An exception it throws reaches
        /// menuOpenConfigFile_Click, which then tries the UNI7 format.
        /// </summary>
        SlpScaleConfig DoLoadConfigDataFromFile(string sFileName)
        {
            SlpScaleConfig cfg = new SlpScaleConfig(sFileName);
            return cfg;
        }

        /// <summary>
        /// Same as DoLoadConfigDataFromFile, but for the UNI7 format. A throw here ends in the
        /// load-failed message box.
        /// </summary>
        SlpScaleUni7Config DoLoadUni7ConfigDataFromFile(string sFileName)
        {
            SlpScaleUni7Config cfg = new SlpScaleUni7Config(sFileName);
            return cfg;
        }

        /// <summary>
        /// Saves the menu check states when the window closes.
        /// </summary>
        void ConfigManager_Closed(object sender, EventArgs e)
        {
            UpdateCheckedStatus();
        }

        /// <summary>
        /// Writes the toolbar, sub-label toolbar, status bar and all-title check states into the
        /// general settings, but only if m_bModified is set. With a remote server, the settings
        /// object is fetched from the server, updated and put back; a failed fetch shows the error
        /// and skips the write. Otherwise the in-memory SlpApp settings are updated directly.
        /// </summary>
        void UpdateCheckedStatus()
        {
            try
            {
                if (m_bModified && m_SlpClient.m_bIsRemoteServer)
                {
                    object oo;
                    SlpErrCode nErrCode = m_SlpClient.GetSetupObject(SlpSetupType.GeneralSettings, true, out oo);
                    if (nErrCode != SlpErrCode.OK)
                    {
                        ClientUtils.ShowErrorMessage(nErrCode);
                        return;
                    }
                    SlpGeneralSetup theGeneralSettings = (SlpGeneralSetup)oo;
                    theGeneralSettings.m_bToolBarChkSts = menuToolbar.Checked;
                    theGeneralSettings.m_bToolBarSubLblChkSts = menuToolbarSubLabel.Checked;
                    theGeneralSettings.m_bStatusBarChkSts = menuStatusBar.Checked;
                    theGeneralSettings.m_bAllTitleSts = menuAllTitle.Checked;
                    m_SlpClient.PutSetupObject(SlpSetupType.GeneralSettings, theGeneralSettings);
                    m_SlpClient.LockSetupObject(SlpSetupType.GeneralSettings, false);
                }
                else if (m_bModified && !m_SlpClient.m_bIsRemoteServer)
                {
                    SlpApp.theApp.theSetup.m_GeneralSettings.m_bToolBarChkSts = menuToolbar.Checked;
                    SlpApp.theApp.theSetup.m_GeneralSettings.m_bToolBarSubLblChkSts = menuToolbarSubLabel.Checked;
                    SlpApp.theApp.theSetup.m_GeneralSettings.m_bStatusBarChkSts = menuStatusBar.Checked;
                    SlpApp.theApp.theSetup.m_GeneralSettings.m_bAllTitleSts = menuAllTitle.Checked;
                }
            }
            catch (Exception e)
            {
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, e.Message);
            }
        }

        /// <summary>
        /// Only with a local server does the Setup Utility item follow the enabled state of the
        /// setup toolbar button. With a remote server its state is left as it was.
        /// </summary>
        void menuItemTools_Popup(object sender, EventArgs e)
        {
            if (!m_SlpClient.m_bIsRemoteServer)
                menuSetupUtility.Enabled = toolBarSetup.Enabled;
        }

        /// <summary>
        /// Copies the active library window into the master library window. The first other
        /// LibraryManager flagged m_bMaster receives the data through CopyFromLibrary. If there is
        /// none, a new master window is created, handed the active window's m_Library directly and
        /// titled from resources. Nothing happens unless the active child is a LibraryManager.
        /// </summary>
        void menuCopyToMaster_Click(object sender, EventArgs e)
        {
            LibraryManager theChild = null;
            if (ActiveMdiChild != null)
            {
                if (ActiveMdiChild is LibraryManager)
                    theChild = ActiveMdiChild as LibraryManager;
            }
            if (theChild == null)
                return;

            // find master file and copy to it
            foreach (Form child in MdiChildren)
            {
                if (child != null && child != theChild
                    && child is LibraryManager && (child as LibraryManager).m_bMaster)
                {
                    (child as LibraryManager).CopyFromLibrary(theChild.m_Library);
                    return;
                }
            }

            // master file not exists, create one
            LibraryManager theMasterChild = new LibraryManager();
            theMasterChild.m_SlpClient = m_SlpClient;
            theMasterChild.m_bMaster = true;
            theMasterChild.m_Library = theChild.m_Library;
            theMasterChild.Text = ResourceManage.GetString("Master Library File");
            theMasterChild.MdiParent = this;
            theMasterChild.Show();
        }

        /// <summary>
        /// Opens the cassette list only if fetching the CassetteSettings table returns OK. On any
        /// other code the form is disposed without being shown.
        /// </summary>
        void menuCassettes_Click(object sender, EventArgs e)
        {
            try
            {
                DataTable dataTable = null;
                using (CassetteListForm f = new CassetteListForm())
                {
                    f.m_SlpClient = m_SlpClient;
                    f.m_tableCassettesGroup = m_SlpClient.GetTable(SlpDataTableId.CassetteSettings);
                    if (f.m_tableCassettesGroup.Get(out dataTable) == SlpErrCode.OK)
                    {
                        f.m_datatableCassetteGroup = dataTable;
                        f.ShowDialog();
                    }
                }
            }
            catch (Exception exp)
            {
                SlpClient.m_EventLog.LogException(exp);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, exp.Message);
            }
        }

        void menuLabelSpec_Click(object sender, EventArgs e)
        {
            try
            {
                using (LabelSpecificationsListForm f = new LabelSpecificationsListForm())
                {
                    // instanciate a table object with the appropriate table ID
                    f.m_SlpClient = m_SlpClient;
                    f.m_table = m_SlpClient.GetTable(SlpDataTableId.LabelSpecificationSettings);

                    // retrieve the list of label specifications from the database server
                    // and store it in a DataTable object
                    DataTable dataTable;
                    // A failed fetch returns at once; the using block still disposes the form.
                    if (f.m_table.Get(out dataTable) != SlpErrCode.OK)
                        return;
                    f.m_dataTable = dataTable;

                    // launch a form (modal) which will allow the user to access the list
                    f.ShowDialog();
                }
            }
            catch (Exception exp)
            {
                SlpClient.m_EventLog.LogException(exp);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, exp.Message);
            }
        }

        /// <summary>
        /// Returns the first stored paste node, or null when the list is empty or its first item is
        /// not a TreeNode.
        /// </summary>
        public TreeNode GetPasteTreeNode()
        {
            if (m_aPasteTreeNodes.Count == 0)
                return null;
            return m_aPasteTreeNodes[0] as TreeNode;
        }

        /// <summary>
        /// Maps the SelectDb result to user feedback. SLPERR_INVALID_DATABASE shows a change-failed
        /// message, and OK and SLPERR_NO_CHANGE_DATABASE show nothing. Any other code shows the
        /// client's last error text, or DbOpenError when that text is empty.
        /// </summary>
        void menuChangeDb_Click(object sender, EventArgs e)
        {
            switch (ClientUtils.SelectDb(m_SlpClient))
            {
                case SlpErrCode.SLPERR_INVALID_DATABASE:
                    ClientUtils.ShowErrorMessage(SlpErrCode.SLPERR_CHANGEDB_FAILED);
                    break;
                case SlpErrCode.OK:
                    break;
                case SlpErrCode.SLPERR_NO_CHANGE_DATABASE:
                    break;
                default:
                    if (m_SlpClient.m_sLastError != "")
                        MessageBox.Show(m_SlpClient.m_sLastError, SlpApp.theApp.sSoftName);
                    else
                        ClientUtils.ShowErrorMessage(SlpErrCode.DbOpenError);
                    break;
            }
        }

        /// <summary>
        /// Gives the same feedback as menuChangeDb_Click, but also returns the SelectDb code so a
        /// caller can act on it after the message.
        /// </summary>
        SlpErrCode DoChangeDb()
        {
            SlpErrCode nErrCode = ClientUtils.SelectDb(m_SlpClient);

            switch (nErrCode)
            {
                case SlpErrCode.SLPERR_INVALID_DATABASE:
                    ClientUtils.ShowErrorMessage(SlpErrCode.SLPERR_CHANGEDB_FAILED);
                    break;
                case SlpErrCode.OK:
                    break;
                case SlpErrCode.SLPERR_NO_CHANGE_DATABASE:
                    break;
                default:
                    if (m_SlpClient.m_sLastError != "")
                        MessageBox.Show(m_SlpClient.m_sLastError, SlpApp.theApp.sSoftName);
                    else
                        ClientUtils.ShowErrorMessage(SlpErrCode.DbOpenError);
                    break;
            }
            return nErrCode;
        }
    }
}
