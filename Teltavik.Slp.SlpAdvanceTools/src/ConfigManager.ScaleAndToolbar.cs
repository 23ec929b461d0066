/*
 * Handles the zoom, receive, send and toolbar commands of the ConfigManager MDI parent window,
 * working on the active EditLabel or LibraryManager child. Send commands read the active child and
 * its current tree node's Tag and ImageIndex. They first rebuild the matching tables in the
 * library through UpdateLabelFormatTable, UpdateLogoTable or UpdateFieldTitleTable, then hand off
 * to SendCmdToScale or DoSendDataToScale. Both of those ask ClientUtils.SelectScales for targets,
 * submit one request through m_SlpClient and follow it in a modal ScaleCommsProgress dialog.
 * DoReceiveData runs the opposite way: it picks a scale, runs the ReceiveData dialog, and then
 * adds or refreshes nodes in the master LibraryManager tree. The Send menu's enable state comes
 * from m_bufferTreeNode and the client's supported operations.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.Utils;
using Teltavik.Slp.UI.CommandBars;

namespace Teltavik.Slp.SlpAdvanceTools
{
    public partial class ConfigManager : Form
    {
        /// <summary>
        /// Lets the user change the design grid of the active label, then pushes the new grid to
        /// the label, its setup copy, the design panel and the stored label setup. Any exception,
        /// including one from the cast of ActiveMdiChild, is logged and shown as an unknown
        /// edit-label error.
        /// </summary>
        private void menuZoom_Click(object sender, System.EventArgs e)
        {
            // set zoom factor to current label

            try
            {
                EditLabel frmEditLabel = (EditLabel)ActiveMdiChild;
                using (EditZoom dlg = new EditZoom())
                {
                    // The dialog opens with the label's current grid, so confirming it without
                    // changes writes back the same value.
                    dlg.m_Grid = frmEditLabel.m_SlpLabelFormat.m_Grid;
                    // On cancel nothing is changed, neither in memory nor in the stored setup.
                    if (dlg.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                    // The grid goes to both the label format and its setup object so they agree,
                    // and ReArrangeSize redraws the design panel at the new size straight away.
                    frmEditLabel.m_SlpLabelFormat.m_Grid = dlg.m_Grid;
                    frmEditLabel.m_SlpSetupLabel.m_Grid = dlg.m_Grid;
                    frmEditLabel.panelDesign.ReArrangeSize(dlg.m_Grid);
                    // Save to Database Setup also
                    this.SaveGridToSetup(frmEditLabel.m_SlpLabelFormat.m_nModel, dlg.m_Grid);
                }
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex);
                ClientUtils.ShowErrorMessage(SlpErrCode.ERR_EDITLABLE_UNKNOWN_ERROR, ex.Message);
            }
        }

        /// <summary>
        /// Reads the whole LabelFormat setup list from the client, changes the grid of the entry
        /// for the given model, and writes the whole list back with PutSetupObject. If the read
        /// fails, an error message is shown and the setup is left as it was.
        /// </summary>
        private void SaveGridToSetup(SlpScaleModel nModel, SlpGrid grid)
        {
            object setupObject;
            SlpErrCode nError = m_SlpClient.GetSetupObject(SlpSetupType.LabelFormat, false, out setupObject);
            if (nError != SlpErrCode.OK)
            {
                ClientUtils.ShowErrorMessage(nError);
                return;
            }
            // Only the entry for this scale model changes; the entries for other models in the
            // list keep their grids.
            SlpSetupLabel LabelSetup1 = ((SlpSetupLabelList)setupObject).GetSetupForScale(nModel);
            LabelSetup1.m_Grid = grid;
            m_SlpClient.PutSetupObject(SlpSetupType.LabelFormat, (SlpSetupLabelList)setupObject);
            return;
        }

        /// <summary>
        /// Receive from scale; shares DoReceiveData with the Receive toolbar button.
        /// </summary>
        private void menuRecFromScale_Click(object sender, System.EventArgs e)
        {
            DoReceiveData();
        }

        /// <summary>
        /// Pulls data from one chosen scale and then mirrors the result in the master library tree.
        /// It returns without a message at each point where the user cancels or the transfer does
        /// not succeed. Exceptions are only logged and not shown.
        /// </summary>
        void DoReceiveData()
        {
            try
            {
                ArrayList arSelectScales = new ArrayList();
                ArrayList arrSelectScaleModel = new ArrayList();
                SelectScalesSortedList dlgSelect = new SelectScalesSortedList(this.m_SlpClient);
                // Single selection, so the model list later holds one entry and ScalesModel[0] is
                // the model of that scale.
                dlgSelect.m_bMultiSelect = false;
                // When no choice is needed, the dialog is not shown, and the selection lists are
                // still read from the dialog object below.
                if (dlgSelect.IsSelectNeeded()) // plural scales are connected or activated -> show Scale Selection Dialog
                {
                    if ((dlgSelect.ShowDialog(this) != DialogResult.OK) || (dlgSelect.m_SelectScales.Count <= 0))
                    {
                        return;
                    }
                }
                arSelectScales = (ArrayList)dlgSelect.m_SelectScales;
                arrSelectScaleModel = (ArrayList)dlgSelect.m_SelectScalesModel;
                // Both the scale list and the model list must have entries; otherwise there is
                // nothing to receive from.
                if (arSelectScales.Count <= 0 || arrSelectScaleModel.Count <= 0)
                {
                    return;
                }
                using (ReceiveData dlgReceiveData = new ReceiveData())
                {
                    dlgReceiveData.m_SlpClient = this.m_SlpClient;
                    dlgReceiveData.SelectedScales = arSelectScales;
                    dlgReceiveData.ScalesModel = arrSelectScaleModel;
                    dlgReceiveData.ShowDialog();
                    // The library is only touched when the dialog was confirmed and the transfer
                    // itself finished with OK.
                    if (dlgReceiveData.m_bOK == false)
                    {
                        return;
                    }
                    if (dlgReceiveData.CommsRetSts != SlpErrCode.OK)
                    {
                        return;
                    }

                    // Stays null when no master LibraryManager is open, which decides below
                    // whether to open the master library or just activate it.
                    LibraryManager frmLib = null;

                    foreach (Form child in MdiChildren)
                    {
                        // Only the first master library window found is updated, because of the
                        // break at the end of this block.
                        if (child is LibraryManager && ((LibraryManager)child).m_bMaster)
                        {
                            frmLib = (LibraryManager)child;
                            // get master list
                            ArrayList array;
                            // Column 2 of each ConfigDataSet record holds the scale model, the
                            // same layout GetDataSetId relies on.
                            SlpErrCode ret = m_SlpClient.GetAllRecords(SlpDataTableId.ConfigDataSet, null, out array);
                            SlpScaleModel curModel = (SlpScaleModel)dlgReceiveData.ScalesModel[0];
                            // Adds a root node for the received model when the tree has none yet.
                            // When several data set records share the model, the first one adds
                            // the node and the later ones find it, so no duplicate root appears.
                            foreach (ArrayList rec in array)
                            {
                                SlpScaleModel model = (SlpScaleModel)rec[2];
                                if (model == curModel)
                                {
                                    string sModel = SlpUtils.GetScaleModelName(model);
                                    bool bAdd = false;
                                    // Root nodes carry their SlpScaleModel in Tag, and the match
                                    // is made on that value.
                                    foreach (TreeNode node in frmLib.treeView1.Nodes)
                                    {
                                        if ((SlpScaleModel)node.Tag == model)
                                        {
                                            bAdd = true;
                                            break;
                                        }
                                    }
                                    if (bAdd == false)
                                    {
                                        // add node if new model
                                        frmLib.AddRootNode(model, sModel);
                                    }
                                }
                            }
                            // refresh tables of model
                            foreach (TreeNode node in frmLib.treeView1.Nodes)
                            {
                                if ((SlpScaleModel)node.Tag == curModel)
                                {
                                    if (dlgReceiveData.LabelChecked)
                                    {
                                        frmLib.RefreshTreeNode(node, SlpDataTableId.LabelFormat);
                                    }
                                    if (dlgReceiveData.LogoChecked)
                                    {
                                        frmLib.RefreshTreeNode(node, SlpDataTableId.Logos);
                                    }
                                    if (dlgReceiveData.TitleChecked)
                                    {
                                        frmLib.RefreshTreeNode(node, SlpDataTableId.FieldTitles);
                                    }
                                    frmLib.m_bIsModified = true;
                                    break;
                                }
                            }
                            break;
                        }
                    }
                    // Without an open master library, DoMasterLibrary is called instead of
                    // updating a tree.
                    if (frmLib == null)
                    {
                        DoMasterLibrary();
                    }
                    else
                    {
                        frmLib.Activate();
                    }
                }
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex);
            }
        }

        /// <summary>
        /// Recomputes the enable state of every Send submenu item each time the menu opens, from
        /// the active child, m_bufferTreeNode and what the client supports.
        /// </summary>
        private void menuSendToScale_Popup(object sender, System.EventArgs e)
        {
            bool bLibActived = false;
            bool bSupport = false;
            if (ActiveMdiChild != null && ActiveMdiChild is LibraryManager)
            {
                bLibActived = true;
            }
            // The same support check gates all send items, including logos and titles, and needs
            // both the label update operation and label format data updates.
            if (m_SlpClient.IsOperationSupported(SlpOperationId.SLP_OPER_LABEL_UPDATE)
                && m_SlpClient.IsDataUpdateSupported(SlpDataTableId.LabelFormat))
            {
                bSupport = true;
            }
            // Only a master library window enables the library send items; a non-master library
            // leaves them disabled.
            bool bMaster = false;
            if (bLibActived)
            {
                bMaster = ((LibraryManager)ActiveMdiChild).m_bMaster;
            }
            
            // Sending the current label is allowed for a master library whose buffered node holds
            // a label. In EditLabel it is allowed whenever any node is buffered and sending is
            // supported.
            this.menuSendCurrentLab.Enabled = ((bMaster && bLibActived && m_bufferTreeNode != null && m_bufferTreeNode.Tag is SlpLabelFormat) && bSupport);
            if (ActiveMdiChild is EditLabel && m_bufferTreeNode != null && bSupport)
            {
                this.menuSendCurrentLab.Enabled = true;
            }
            // ImageIndex picks the kind of node: 3 is used for label nodes, 4 for logos and 6 for
            // field titles, the same values the send methods check. Send-all-data needs a node
            // whose Tag is a scale model.
            this.menuSendAllLabInDb.Enabled = ((bMaster && bLibActived && m_bufferTreeNode != null && m_bufferTreeNode.ImageIndex == 3) && bSupport);
            this.menuSendAllLogosInDb.Enabled = ((bMaster && bLibActived && m_bufferTreeNode != null && m_bufferTreeNode.ImageIndex == 4) && bSupport);
            this.menuSendAllTitlesInDb.Enabled = ((bMaster && bLibActived && m_bufferTreeNode != null && m_bufferTreeNode.ImageIndex == 6) && bSupport);
            this.menuSendAllDataInDb.Enabled = ((bMaster && bLibActived && m_bufferTreeNode != null && m_bufferTreeNode.Tag is SlpScaleModel) && bSupport);
        }

        private void menuSendCurrentLab_Click(object sender, System.EventArgs e)
        {
            DoSendCurrentLabels();
        }

        /// <summary>
        /// Returns the first MDI child that is a master LibraryManager, or null when none is open.
        /// </summary>
        public LibraryManager GetMasterLibraryManagerForm()
        {
            foreach (Form child in MdiChildren)
            {
                if (child is LibraryManager && ((LibraryManager)child).m_bMaster)
                {
                    return (LibraryManager)child;
                }
            }
            return null;
        }

        // Send Current Label to Scale  
        void DoSendCurrentLab()
        {
            // Sends one label. In EditLabel it uses the label on the design panel and the master
            // library's table; in LibraryManager it uses the label on the current tree node. Start
            // and end record are both the label's format number, so exactly one record is updated
            // and sent.
            try
            {
                TreeNode node = null;
                SlpLabelFormat label = null;
                int nLabelNo = -1;
                SlpErrCode nError = SlpErrCode.OK;
                if (ActiveMdiChild is EditLabel)
                {
                    label = ((EditLabel)ActiveMdiChild).panelDesign.LabelFormat;
                    nLabelNo = label.m_Header.m_nFormatNo;
                    // Update Label Table
                    LibraryManager manager = GetMasterLibraryManagerForm();
                    // Without an open master library the label table cannot be updated, so nothing
                    // is sent.
                    if (manager == null)
                    {
                        return;
                    }
                    nError = manager.UpdateLabelFormatTable(label.m_nModel, nLabelNo, nLabelNo);
                }
                else if (ActiveMdiChild is LibraryManager)
                {
                    node = ((LibraryManager)ActiveMdiChild).treeView1.CurrentNode;
                    if (node != null && node.Tag is SlpLabelFormat)
                    {
                        label = (SlpLabelFormat)node.Tag;
                        nLabelNo = label.m_Header.m_nFormatNo;
                        // Update Label Table
                        nError = ((LibraryManager)ActiveMdiChild).UpdateLabelFormatTable(label.m_nModel, nLabelNo, nLabelNo);
                    }
                }
                // Returns silently when the active child held no label (for example a tree node
                // that is not a label) or the table update failed.
                if (label == null || nError != SlpErrCode.OK)
                {
                    return;
                }
                // Send Current Label to All Active Scales
                SendCmdToScale(SlpScaleOp.SCALEOP_dn, SlpDataTableId.LabelFormat, nLabelNo, nLabelNo, label.m_nModel);
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex);
            }
        }

        private void menuSendAllLabInDb_Click(object sender, System.EventArgs e)
        {
            DoSendAllLabelInDb();
        }

        /// <summary>
        /// Sends all labels of a model. The current node may be a label, whose parent is the group
        /// node, or the group node itself. The group's parent is the root node that carries the
        /// scale model.
        /// </summary>
        void DoSendAllLabelInDb()
        {
            try
            {
                TreeNode node = null;
                TreeNode modelNode = null;
                if (ActiveMdiChild is LibraryManager)
                {
                    node = ((LibraryManager)ActiveMdiChild).treeView1.CurrentNode;
                }
                if (node == null)
                {
                    return;
                }
                if (node.Tag is SlpLabelFormat)
                {
                    modelNode = node.Parent;
                }
                if (node.Tag is LibraryManager.ViewLibraryImages)
                {
                    modelNode = node;
                }
                if (modelNode == null)
                {
                    return;
                }
                // This cast relies on the tree shape root model node, then group node, then item.
                // A group node directly under another kind of node would throw, and the catch
                // below would log it.
                SlpScaleModel model = (SlpScaleModel)modelNode.Parent.Tag;
                // The model's label setup gives the highest label number. Without a setup, nothing
                // is updated or sent.
                SlpSetupLabel setup = SlpApp.theApp.theSetup.m_LabelFormatSetup.GetSetupForScale(model);
                if (setup == null)
                {
                    return;
                }
                // Update Label Table
                ((LibraryManager)ActiveMdiChild).UpdateLabelFormatTable(model, 0, setup.m_nMaxLabelNo);
                // The table is rebuilt for any label or group node, but the send is only made when
                // the selected node has the label image index 3.
                if (node.ImageIndex == 3)
                {
                    ArrayList tables = new ArrayList();
                    tables.Add(SlpDataTableId.LabelFormat);
                    // Send All Labels to Scale
                    DoSendDataToScale(tables, model);
                }
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex);
            }
        }

        private void menuSendAllLogosInDb_Click(object sender, System.EventArgs e)
        {
            DoSendAllLogoInDb();
        }

        /// <summary>
        /// Sends all logos of a model, with the same node handling as the label version. The range
        /// comes from LogoTable.GetMaxRecNo, so no label setup is needed.
        /// </summary>
        public void DoSendAllLogoInDb()
        {
            try
            {
                TreeNode node = null;
                TreeNode modelNode = null;
                if (ActiveMdiChild is LibraryManager)
                {
                    node = ((LibraryManager)ActiveMdiChild).treeView1.CurrentNode;
                }
                if (node == null)
                {
                    return;
                }
                if (node.Tag is SlpLogo)
                {
                    modelNode = node.Parent;
                }
                if (node.Tag is LibraryManager.ViewLibraryImages)
                {
                    modelNode = node;
                }
                if (modelNode == null)
                {
                    return;
                }
                SlpScaleModel model = (SlpScaleModel)modelNode.Parent.Tag;
                // Update Logo Table
                ((LibraryManager)ActiveMdiChild).UpdateLogoTable(model, 0, SlpApp.LogoTable.GetMaxRecNo(model));
                // As with labels, the logo table is always rebuilt, but the send only happens for
                // nodes with image index 4.
                if (node.ImageIndex == 4)
                {
                    ArrayList tables = new ArrayList();
                    tables.Add(SlpDataTableId.Logos);
                    // Send All Logos to Scale
                    DoSendDataToScale(tables, model);
                }
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex);
            }
        }

        private void menuSendAllTitlesInDb_Click(object sender, System.EventArgs e)
        {
            DoSendAllTitleInDb();
        }

        /// <summary>
        /// Sends all field titles of a model, with the same node handling as the label version.
        /// </summary>
        void DoSendAllTitleInDb()
        {
            try
            {
                TreeNode node = null;
                TreeNode modelNode = null;
                if (ActiveMdiChild is LibraryManager)
                {
                    node = ((LibraryManager)ActiveMdiChild).treeView1.CurrentNode;
                }
                if (node == null)
                {
                    return;
                }
                if (node.Tag is SlpFieldTitle)
                {
                    modelNode = node.Parent;
                }
                if (node.Tag is LibraryManager.ViewLibraryImages)
                {
                    modelNode = node;
                }
                if (modelNode == null)
                {
                    return;
                }
                SlpScaleModel model = (SlpScaleModel)modelNode.Parent.Tag;
                SlpSetupLabel LabelSetup = SlpApp.theApp.theSetup.m_LabelFormatSetup.GetSetupForScale(model);
                // The title table is only rebuilt when a label setup exists for the model, because
                // it supplies m_nMaxTitleNo. The send below still runs without a setup.
                if (LabelSetup != null)
                {
                    // Update Field Title Table
                    ((LibraryManager)ActiveMdiChild).UpdateFieldTitleTable(model, 0, LabelSetup.m_nMaxTitleNo);
                }
                if (node.ImageIndex == 6)
                {
                    ArrayList tables = new ArrayList();
                    tables.Add(SlpDataTableId.FieldTitles);
                    // Send All Titles to Scale
                    DoSendDataToScale(tables, model);
                }
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex);
            }
        }

        private void menuSendAllDataInDb_Click(object sender, System.EventArgs e)
        {
            DoSendAllDataInDb();
        }

        /// <summary>
        /// Sends labels, logos and field titles of one model together. It only acts when the
        /// current node has image index 1, which the code treats as a root node whose Tag is the
        /// scale model.
        /// </summary>
        void DoSendAllDataInDb()
        {
            try
            {
                TreeNode node = null;
                if (ActiveMdiChild is LibraryManager)
                {
                    node = ((LibraryManager)ActiveMdiChild).treeView1.CurrentNode;
                }
                if (node == null)
                {
                    return;
                }
                if (node.ImageIndex == 1)
                {
                    SlpScaleModel model = (SlpScaleModel)node.Tag;
                    LibraryManager info = (LibraryManager)ActiveMdiChild;
                    SlpSetupLabel LabelSetup = SlpApp.theApp.theSetup.m_LabelFormatSetup.GetSetupForScale(model);
                    // Without a label setup none of the three tables is rebuilt, but the combined
                    // send still goes ahead.
                    if (LabelSetup != null)
                    {
                        // Update Label Format, Logo, Field Title Table
                        info.UpdateLabelFormatTable(model, 0, LabelSetup.m_nMaxLabelNo);
                        info.UpdateLogoTable(model, 0, SlpApp.LogoTable.GetMaxRecNo(model));
                        info.UpdateFieldTitleTable(model, 0, LabelSetup.m_nMaxTitleNo);
                    }
                    // All three tables go into one request, so the user picks scales once and sees
                    // a single progress dialog.
                    ArrayList tables = new ArrayList();
                    tables.Add(SlpDataTableId.LabelFormat);
                    tables.Add(SlpDataTableId.Logos);
                    tables.Add(SlpDataTableId.FieldTitles);
                    // Send All Data to Scale
                    DoSendDataToScale(tables, (SlpScaleModel)node.Tag);
                }
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex);
            }
        }

        /// <summary>
        /// Sends one command over a record range to scales of the given model that the user picks.
        /// Returns SLPERR_SLP_CANT_SEND without a message when no scales are selected. On success
        /// it shows a modal progress dialog; on failure it shows the error. The result code is
        /// returned either way.
        /// </summary>
        public SlpErrCode SendCmdToScale(SlpScaleOp scaleOpCmd, SlpDataTableId nTableId, long nStartRec, long nEndRec, SlpScaleModel nModel)
        {
            int nRequestID;    // Request ID by user
            ArrayList SelectedScales;  // Selected Scale List
            SlpErrCode nRetCode = SlpErrCode.OK;

            // Scale selection
            SelectedScales = ClientUtils.SelectScales(m_SlpClient, nModel, true);
            if (SelectedScales == null)
            {
                return SlpErrCode.SLPERR_SLP_CANT_SEND;
            }

            // The client returns a request id, which the progress dialog uses to follow this
            // request.
            nRetCode = m_SlpClient.SendCmdToScale(SelectedScales, scaleOpCmd, nTableId, nStartRec, nEndRec, out nRequestID);
            if (nRetCode == SlpErrCode.OK)
            {
                using (ScaleCommsProgress dlg = new ScaleCommsProgress())
                {
                    dlg.m_nRequestId = nRequestID;
                    dlg.m_SlpClient = m_SlpClient;
                    dlg.ShowDialog();
                }
            }
            else
            {
                ClientUtils.ShowErrorMessage(nRetCode);
            }

            return nRetCode;
        }

        /// <summary>
        /// Like the range version, but it builds one SlpScaleCmd per record number, each with the
        /// same start and end record, and submits them all as one request. Every entry in aRecLists
        /// must be a boxed int, or the foreach cast throws. An empty list still submits a request
        /// with no commands.
        /// </summary>
        public SlpErrCode SendCmdToScale(SlpScaleOp scaleOpCmd, SlpDataTableId nTableId, ArrayList aRecLists, SlpScaleModel nModel)
        {
            int nRequestID;    // Request ID by user
            ArrayList SelectedScales;  // Selected Scale List
            SlpErrCode nRetCode = SlpErrCode.OK;

            // Scale selection
            SelectedScales = ClientUtils.SelectScales(m_SlpClient, nModel, true);
            if (SelectedScales == null)
            {
                return SlpErrCode.SLPERR_SLP_CANT_SEND;
            }
            ArrayList cmd = new ArrayList();
            foreach (int rec in aRecLists)
            {
                SlpScaleCmd scaleOp = new SlpScaleCmd(scaleOpCmd, (int)nTableId, rec, rec);
                cmd.Add(scaleOp);
            }
            nRetCode = m_SlpClient.RequestScaleOp(SelectedScales, cmd, out nRequestID);
            if (nRetCode == SlpErrCode.OK)
            {
                using (ScaleCommsProgress dlg = new ScaleCommsProgress())
                {
                    dlg.m_nRequestId = nRequestID;
                    dlg.m_SlpClient = m_SlpClient;
                    dlg.ShowDialog();
                }
            }
            else
            {
                ClientUtils.ShowErrorMessage(nRetCode);
            }

            return nRetCode;
        }

        /// <summary>
        /// Finds the data set id for a scale model under the current country version. It returns
        /// column 0 of the first ConfigDataSet record whose column 3 equals m_nCountryVersion and
        /// whose column 2 equals the model. If the read fails or nothing matches, it returns -1.
        /// Example: with country version 2, a record [5, …, model, 2] gives 5.
        /// </summary>
        private int GetDataSetId(SlpScaleModel slpModel)
        {
            int nDataSetNo = -1;
            ArrayList arDataset;
            if (m_SlpClient.GetAllRecords(SlpDataTableId.ConfigDataSet, null, out arDataset) != SlpErrCode.OK)
            {
                return nDataSetNo;
            }
            foreach (ArrayList arRecord in arDataset)
            {
                if (Convert.ToInt32(arRecord[3]) == (int)SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion
                    && slpModel == (SlpScaleModel)arRecord[2])
                {
                    return Convert.ToInt32(arRecord[0]);
                }
            }
            return nDataSetNo;
        }

        /// <summary>
        /// Keeps only the records that belong to data set nDataSetNo, checking the column that
        /// holds the data set for each table. That is column 2 for SLP_TBLID_LGI, label formats and
        /// logos, column 1 for field titles, and column 0 for any other table. With nDataSetNo -1,
        /// only records holding -1 in that column stay.
        /// </summary>
        private ArrayList GetTableRecCount(ArrayList aRecords, int nDataSetNo, SlpDataTableId slpTableId)
        {
            int nIndex = 0;
            ArrayList arSelectedRecord = new ArrayList();

            switch (slpTableId)
            {
                case SlpDataTableId.SLP_TBLID_LGI:
                    nIndex = 2;
                    break;
                case SlpDataTableId.LabelFormat:
                    nIndex = 2;
                    break;
                case SlpDataTableId.Logos:
                    nIndex = 2;
                    break;
                case SlpDataTableId.FieldTitles:
                    nIndex = 1;
                    break;
                default:
                    break;
            }
            foreach (ArrayList rec in aRecords)
            {
                if (Convert.ToInt32(rec[nIndex]) == nDataSetNo)
                {
                    arSelectedRecord.Add(rec);
                }
            }

            return arSelectedRecord;
        }

        /// <summary>
        /// Builds one download command per table, covering that table's lowest to capped highest
        /// record number for the model's data set, and submits them together. The summed record
        /// count goes to the progress dialog as both sent and total. bFilebased is never set to
        /// true here, so the dialog always gets false. Returns silently when no scales are picked.
        /// </summary>
        private void DoSendDataToScale(ArrayList aTables, SlpScaleModel nModel)
        {
            int nRequestID;    // Request ID by user
            int nFileTotalRec = 0;
            bool bFilebased = false;

            ArrayList aScaleCmd = new ArrayList();
            // Scale selection
            ArrayList SelectedScales = ClientUtils.SelectScales(m_SlpClient, nModel, true);
            if (SelectedScales == null)
            {
                return;
            }
            foreach (SlpDataTableId slpDataTableId in aTables)
            {
                int nStartRec = 0;
                int nEndRec = 0;
                // A table with no records for the data set still adds a command, with range 0 to
                // 0, and adds 0 to the total.
                nFileTotalRec += GetTableRecCount(slpDataTableId, nModel, ref nStartRec, ref nEndRec);
                aScaleCmd.Add(new SlpScaleCmd(SlpScaleOp.SCALEOP_dn, (int)slpDataTableId, nStartRec, nEndRec));
            }

            // Request to SVAS Server
            SlpErrCode nRetCode = m_SlpClient.RequestScaleOp(SelectedScales, aScaleCmd, out nRequestID);
            if (nRetCode == SlpErrCode.OK)
            {
                using (ScaleCommsProgress dlg = new ScaleCommsProgress())
                {
                    dlg.m_nRequestId = nRequestID;
                    dlg.m_nFilebasedSendRec = nFileTotalRec;
                    dlg.m_nFilebasedTotalRec = nFileTotalRec;
                    dlg.m_bIsFilebased = bFilebased;
                    dlg.m_SlpClient = m_SlpClient;
                    dlg.ShowDialog();
                }
            }
            else
            {
                ClientUtils.ShowErrorMessage(nRetCode);
            }
        }

        /// <summary>
        /// Returns how many records of a table belong to the model's data set, and sets the first
        /// and last record numbers to send. When the client has no such table it returns 0 and
        /// leaves both refs unchanged; callers set them to 0 first. Example: filtered record
        /// numbers 3, 10 and 250 with MaxRecNo 200 give start 3, end 200, and a count of 3 that
        /// includes the record above the cap.
        /// </summary>
        public int GetTableRecCount(SlpDataTableId nTableId, SlpScaleModel model, ref int nStartRecNo, ref int nEndRecNo)
        {
            SlpDbTable tblInfo = m_SlpClient.GetTable(nTableId);
            if (tblInfo == null)
            {
                return 0;
            }

            int tblMinRecNo = 0;
            int tblMaxRecNo = 0;
            ArrayList records;
            m_SlpClient.GetAllRecords(nTableId, null, out records);
            int nDataSetNo = GetDataSetId(model);
            records = GetTableRecCount(records, nDataSetNo, nTableId);
            if (records.Count > 0)
            {
                // Sorting by the number in column 0 puts the lowest record number first and the
                // highest last.
                IComparer myComparer = new ArrayComparerByNumeric(0);
                records.Sort(myComparer);
                ArrayList arRecMax = (ArrayList)records[records.Count - 1];
                tblMinRecNo = Convert.ToInt32(((ArrayList)records[0])[0]);
                tblMaxRecNo = Convert.ToInt32(arRecMax[0]);
            }

            nStartRecNo = tblMinRecNo;
            // The end is capped at the table's MaxRecNo, so a higher record number in the data
            // never widens the range.
            nEndRecNo = (int)Math.Min(tblInfo.MaxRecNo, tblMaxRecNo);

            return records.Count;
        }

        /// <summary>
        /// Swaps each tooltip for the resource string found under its current text. The key is
        /// overwritten, so this must run once per toolbar; a second run would look up the already
        /// translated text.
        /// </summary>
        private void ChangeToolBarItemTipText(ToolBarItemCollection button_collection)
        {
            foreach (ToolBarItem btn in button_collection)
            {
                btn.ToolTip = Teltavik.Slp.Resource.ResourceManage.GetString(btn.ToolTip);
            }
        }

        void toolBarFileOpen_Click(object sender, System.EventArgs e)
        {
            DoOpenLibrary();
        }

        void toolBarFileSave_Click(object sender, System.EventArgs e)
        {
            DoToolBarSaveLibrary();
        }

        // Setup Library
        void toolBarCfgLib_Click(object sender, System.EventArgs e)
        {
            DoConfigLib();
        }

        // Comms status
        void toolBarCommsStatus_Click(object sender, System.EventArgs e)
        {
            DoCommsStatus();
        }

        // open error log file
        void toolBarErrLog_Click(object sender, System.EventArgs e)
        {
            DoErrorLog();
        }

        // Backup/Restore Setup
        void toolBarBackup_Click(object sender, System.EventArgs e)
        {
            DoBackupRestore();
        }

        void toolBarProgUpdate_Click(object sender, System.EventArgs e)
        {
            DoProgUpdate();
        }

        // Journal
        void toolBarJournal_Click(object sender, System.EventArgs e)
        {
            DoJournal();
        }

        // New Label Format
        void toolBarNewLabel_Click(object sender, System.EventArgs e)
        {
            DoAddLabelProperties();
        }

        // Edit Label Format
        void toolBarEditLabel_Click(object sender, System.EventArgs e)
        {
            DoEditLabelFormat();
        }

        //  Label Unit list
        private void toolBarListUnit_Click(object sender, System.EventArgs e)
        {
            DoOpenUnitListForm();
        }

        // New Logo
        void toolBarNewLogo_Click(object sender, System.EventArgs e)
        {
            DoLogoInsertBmp();
        }

        // Edit Logo
        void toolBarEditLogo_Click(object sender, System.EventArgs e)
        {
            DoEditLogo();
        }

        //  logo list
        private void toolBarListLogo_Click(object sender, System.EventArgs e)
        {
            DoShowLogoList();
        }

        /// <summary>
        /// Sends whatever fits the active window. In EditLabel it sends the current label. In
        /// LibraryManager, a root model node sends all data. A group node or an item under a group
        /// sends either that item or its whole table, chosen by image index (3 labels, 4 logos, 6
        /// titles). Errors are logged and shown.
        /// </summary>
        void toolBarSend_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (ActiveMdiChild is EditLabel)
                {
                    DoSendCurrentLab();
                }
                else if (ActiveMdiChild is LibraryManager)
                {
                    TreeNode node = ((LibraryManager)ActiveMdiChild).treeView1.CurrentNode;
                    if (node == null)
                    {
                        return;
                    }
                    if (node.Tag is SlpScaleModel)
                    {
                        DoSendAllDataInDb();
                    }
                    else if (node.Tag is LibraryManager.ViewLibraryImages
                        || node.Parent.Tag is LibraryManager.ViewLibraryImages)
                    {
                        if (node.ImageIndex == 3)
                        {
                            if (node.Tag is SlpLabelFormat)
                            {
                                DoSendCurrentLabels();
                            }
                            else
                            {
                                DoSendAllLabelInDb();
                            }
                        }
                        if (node.ImageIndex == 4)
                        {
                            if (node.Tag is SlpLogo)
                            {
                                // Logos are sent one by one only when the node's scale model
                                // supports it; otherwise the whole logo table is sent, even for a
                                // single selected logo.
                                if (SlpUtils.IsSupportedOnebyOneLogo(((LibraryManager)ActiveMdiChild).GetNodeScaleModel(node)))
                                {
                                    DoSendCurrentLogos();
                                }
                                else
                                {
                                    DoSendAllLogoInDb();
                                }
                            }
                            else // Logo Image
                            {
                                DoSendAllLogoInDb();
                            }
                        }
                        if (node.ImageIndex == 6)
                        {
                            if (node.Tag is SlpFieldTitle)
                            {
                                DoSendCurrentTitles();
                            }
                            else
                            {
                                DoSendAllTitleInDb();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex);
                ClientUtils.ShowErrorMessage(SlpErrCode.ERR_EDITLABLE_UNKNOWN_ERROR, ex.Message);
            }
        }

        void toolBarReceive_Click(object sender, System.EventArgs e)
        {
            DoReceiveData();
        }

        void toolBarSetup_Click(object sender, System.EventArgs e)
        {
            // The setup utility can change settings, so the enable state is refreshed when it
            // returns.
            DoSetupUtility();
            this.RefreshEnable();
        }

        /// <summary>
        /// Sub label buttons pass 1 to 8, and the All button passes 0.
        /// </summary>
        void toolBarSubLabel1_Click(object sender, System.EventArgs e)
        {
            DoSubLabel(1);
        }

        void toolBarSubLabel2_Click(object sender, System.EventArgs e)
        {
            DoSubLabel(2);
        }

        void toolBarSubLabel3_Click(object sender, System.EventArgs e)
        {
            DoSubLabel(3);
        }

        void toolBarSubLabel4_Click(object sender, System.EventArgs e)
        {
            DoSubLabel(4);
        }

        void toolBarSubLabel5_Click(object sender, System.EventArgs e)
        {
            DoSubLabel(5);
        }

        void toolBarSubLabel6_Click(object sender, System.EventArgs e)
        {
            DoSubLabel(6);
        }

        void toolBarSubLabel7_Click(object sender, System.EventArgs e)
        {
            DoSubLabel(7);
        }

        void toolBarSubLabel8_Click(object sender, System.EventArgs e)
        {
            DoSubLabel(8);
        }

        void toolBarSubLabelAll_Click(object sender, System.EventArgs e)
        {
            DoSubLabel(0);
        }

        // toolBarEx2 sub label buttons check state
        void DoToolBarSubLabelCheck(int nOperation)
        {
            // Items with Index 0 to 7 stand for sub labels 1 to 8. A positive nOperation leaves
            // only item nOperation-1 checked: for example 3 checks item 2 and clears the rest.
            // Zero or less checks all eight.
            if (nOperation > 0)
            {
                foreach (ToolBarItem tBI in this.toolBarEx2.Items)
                {
                    // The loop stops at the first Index above 7, so it relies on items being
                    // enumerated in index order.
                    if (tBI.Index > 7) break;
                    if (tBI.Checked && tBI.Index != (nOperation - 1))
                    {
                        tBI.Checked = false;
                    }
                    if (!tBI.Checked && tBI.Index == (nOperation - 1))
                    {
                        tBI.Checked = true;
                    }
                }
            }
            else
            {
                foreach (ToolBarItem tBI in this.toolBarEx2.Items)
                {
                    if (tBI.Index > 7) break;
                    if (!tBI.Checked)
                    {
                        tBI.Checked = true;
                    }
                }
            }
            // pause a short time so the user can see the change
            System.Threading.Thread.Sleep(100);
        }

        // dump label contents
        private void menuDumpLblContent1_Click(object sender, EventArgs e)
        {
            DoDumpLblContent();
        }

        /// <summary>
        /// Disables only the first selected shape on the design panel, because of the break. Does
        /// nothing when the active child is not an EditLabel.
        /// </summary>
        private void menuDisableField_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (ActiveMdiChild != null && (ActiveMdiChild is EditLabel))
                {
                    EditLabel base0 = (EditLabel)ActiveMdiChild;
                    foreach (Shape baseField in base0.panelDesign.ShapeList)
                    {
                        if (baseField.SelectFlag)
                        {
                            ((EditLabel)ActiveMdiChild).panelDesign.DisableField(baseField);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex);
                ClientUtils.ShowErrorMessage(SlpErrCode.ERR_EDITLABLE_UNKNOWN_ERROR, ex.Message);
            }
        }

        private void menuEditProperty_Click(object sender, System.EventArgs e)
        {
            DoEditProperties();
        }

        private void menuEditField_Click(object sender, System.EventArgs e)
        {
            DoEditFields();
        }

        private void menuNewLogo_Click(object sender, System.EventArgs e)
        {
            DoLogoInsertBmp();
        }

        private void menuEditLogo_Click(object sender, System.EventArgs e)
        {
            DoEditLogo();
        }

        private void menuLogoList_Click(object sender, System.EventArgs e)
        {
            DoShowLogoList();
        }

        private void menuNewTitle_Click(object sender, System.EventArgs e)
        {
            DoAddFieldTitle();
        }

        private void menuEditTitle_Click(object sender, System.EventArgs e)
        {
            DoEditFieldTitle();
        }

        private void menuDeleteTitle_Click(object sender, System.EventArgs e)
        {
            DoDelFieldTitles();
        }

        private void menuItemImportTitle_Click(object sender, System.EventArgs e)
        {
            DoImportTitle();
        }

        /// <summary>
        /// Edits the active label's field title list in a dialog. The list is written back only
        /// when the dialog reports a change, and nothing happens when the active child is not an
        /// EditLabel.
        /// </summary>
        private void DoEditFields()
        {
            try
            {
                if (ActiveMdiChild is EditLabel)
                {
                    EditLabel frmEditLabel = (EditLabel)ActiveMdiChild;
                    using (LabelFieldTitleList labelFieldTitleList = new LabelFieldTitleList())
                    {
                        labelFieldTitleList.m_SlpClient = m_SlpClient;
                        labelFieldTitleList.m_aFieldTitle = frmEditLabel.m_SlpLabelFormat.m_aTitles;
                        labelFieldTitleList.ShowDialog();
                        // An unchanged list is not written back, so closing the dialog without
                        // edits leaves the label as it was.
                        if (!labelFieldTitleList.m_bIsModified)
                        {
                            return;
                        }
                        frmEditLabel.m_SlpLabelFormat.m_aTitles = labelFieldTitleList.m_aFieldTitle;
                    }
                }
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex);
                ClientUtils.ShowErrorMessage(SlpErrCode.ERR_EDITLABLE_UNKNOWN_ERROR, ex.Message);
            }
        }
    }
}
