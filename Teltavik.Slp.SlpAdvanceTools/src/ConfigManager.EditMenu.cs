/*
 * Implements the Edit, Label, Logo, Titles and Comms menus of the MDI host form, plus the
 * label-dump and grid commands. Each menu's Popup handler enables or shows its items just before
 * it opens. It reads the selected library tree node (m_bufferTreeNode), the active MDI child (a
 * LibraryManager tree or an EditLabel designer), the state of the matching toolbar buttons, and
 * the operation and table permissions reported by m_SlpClient. Click handlers route Cut, Copy,
 * Paste, Delete, Undo and Redo to whichever child is active. The label dump builds a fixed-width
 * text table from a label format's units, writes it to a user-chosen file and can open that file.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Text;
using System.Windows.Forms;
using System.IO;

using System.Xml.Serialization;

using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.SlpClientTools;

using Teltavik.Slp.Resource;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// Summary description for ConfigManager.
	/// </summary>
	public partial class ConfigManager : System.Windows.Forms.Form
	{
        private void menuViewUnitList_Click(object sender, System.EventArgs e)
        {
            DoOpenUnitListForm();
        }
        /// <summary>
        /// Label->Dump Label Content To File EventHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuDumpLblContent_Click(object sender, System.EventArgs e)
        {
            DoDumpLblContent();
        }

        private void DoEditLabelFormat()
        {
            // A second EditLabel window is not opened while one is running.
            if (IsRunning("EditLabel"))
            {
                return;
            }
            try
            {
                // Only a buffered tree node that holds a label format can be edited; for any other
                // node this does nothing.
                if (m_bufferTreeNode != null && m_bufferTreeNode.Tag is SlpLabelFormat)
                {
                    // The format is handed to each LibraryManager found among the MDI children,
                    // and the loop does not stop after the first one.
                    foreach (Form form in this.MdiChildren)
                    {
                        if (form != null && form is LibraryManager)
                        {
                            LibraryManager libMgr = (LibraryManager)form;
                            SlpLabelFormat slpLblFmt = (SlpLabelFormat)m_bufferTreeNode.Tag;
                            libMgr.EditLabelFormat(slpLblFmt);
                            // Each unit overwrites the Disabled-fields menu visibility, so the
                            // final state comes from the last unit in m_aUnits. With no units, the
                            // visibility is left as it was.
                            foreach (SlpLabelUnit slpLblUnit in slpLblFmt.m_aUnits)
                            {
                                // A unit counts as disabled when it is flagged invalid or has no
                                // print id (0).
                                if (!slpLblUnit.m_bIsValid || slpLblUnit.m_nPrintId == 0)
                                {
                                    this.menuEditDisabled.Visible = true;

                                }
                                else
                                {
                                    this.menuEditDisabled.Visible = false;
                                }
                                }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Errors are logged and then shown to the user as a generic system failure that
                // carries the exception text.
                SlpClient.m_EventLog.LogException(ex);
                ClientUtils.ShowErrorMessage(SlpErrCode.SLP_ERR_SYSTEM_FAILURE, ex.Message);
            }
        }


        /// <summary>
        /// Do Label content dump
        /// </summary>
        private void DoDumpLblContent()
        {
            try
            {
                // The label is taken from the library tree's current node, or from the open label
                // editor. The editor check runs second, so it would win if both applied.
                TreeNode node = null;
                SlpLabelFormat label = null;
                if (this.ActiveMdiChild is LibraryManager)
                {
                    node = ((LibraryManager)this.ActiveMdiChild).treeView1.CurrentNode;
                    if (node != null && node.Tag is SlpLabelFormat)
                    {
                        label = (SlpLabelFormat)node.Tag;
                    }
                }
                if (this.ActiveMdiChild is EditLabel)
                {
                    label = ((EditLabel)this.ActiveMdiChild).m_SlpLabelFormat;
                }
                // Neither window supplied a label, for example the tree node is a folder or a
                // logo, so a failure message is shown and no file dialog opens.
                if (label == null)
                {
                    MessageBox.Show(this, ResourceManage.GetString("MsgErrDumpToFileFailed"));
                    return;
                }
                else
                {
                    using (SaveFileDialog sfDlg = new SaveFileDialog())
                    {
                        sfDlg.Filter = "Text Files(*.txt)|*.txt|All Files(*.*)|*.*";
                        // The user must confirm before an existing file is replaced. Dump2File
                        // then rewrites it from scratch.
                        sfDlg.OverwritePrompt = true;
                        if (sfDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // The file is written before the user is asked whether to view it, so
                            // declining still leaves the dump on disk.
                            Dump2File(sfDlg.FileName, label);
                            if (MessageBox.Show(this, ResourceManage.GetString("MsgAskViewFile"), SlpApp.theApp.sSoftName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                ViewFile(sfDlg.FileName);
                            }
                            else
                            {
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex);
                ClientUtils.ShowErrorMessage(SlpErrCode.SLP_ERR_SYSTEM_FAILURE, ex.Message);
            }
        }

        /// <summary>
        /// dump label content to text file
        /// </summary>
        /// <param name="sFile"></param>
        private void Dump2File(string sFile, SlpLabelFormat slpLabelFormat)
        {
            // Each string already ends in "\r\n", and WriteLine adds another line break, so a
            // blank line follows each of the first three lines.
            string sFormatName = "       Label Field List  - " + slpLabelFormat.m_sLabelName + "\r\n";
            // For example, format 5 at 60 by 40 gives " Label No. 5  :  Width = 60mm Height =
            // 40mm".
            string sDetails = " Label No. " + slpLabelFormat.m_Header.m_nFormatNo.ToString() + "  :  Width = " + slpLabelFormat.m_Header.m_nWidth.ToString() + "mm" + " Height = " + slpLabelFormat.m_Header.m_nHeight.ToString() + "mm" + "\r\n";
            // The row array is sized from the unit count, not from the number of content rows. Any
            // entry left unset stays null and is written as an empty line.
            string[] sFields = new string[slpLabelFormat.m_aUnits.Count];
            int lenChar = 35;
            int lenNumb = 10;
            // Column headings use the same widths as the data rows below, so each heading lines up
            // over its values.
            string sHeader = this.CharPadRight("No.", lenNumb, ' ')
                + this.CharPadRight("X", lenNumb, ' ')
                + this.CharPadRight("Y", lenNumb, ' ')
                + this.CharPadRight("Width", lenNumb, ' ')
                + this.CharPadRight("Height", lenNumb, ' ')
                + this.CharPadRight("Print ID", lenChar, ' ')
                + this.CharPadRight("Data", lenChar, ' ') + "\r\n";
            ArrayList content = new ArrayList();
            LibraryManager libManage = GetMasterLibraryManagerForm();
            SlpLabelFormat slpLblFormat = null;
            // The text-id list comes from the active window's format. In the designer that is
            // panelDesign.LabelFormat, not the m_SlpLabelFormat that DoDumpLblContent passed in.
            if (this.ActiveMdiChild is EditLabel)
            {
                slpLblFormat = ((EditLabel)this.ActiveMdiChild).panelDesign.LabelFormat;
            }
            else if (this.ActiveMdiChild is LibraryManager)
            {
                TreeNode node = null;
                node = ((LibraryManager)this.ActiveMdiChild).treeView1.CurrentNode;
                if (node != null && node.Tag is SlpLabelFormat)
                {
                    slpLblFormat = (SlpLabelFormat)node.Tag;
                }
            }

            // GetMasterLibraryManagerForm must return a form here; its active text ids decide
            // which texts GetLabelContents resolves for the rows.
            SlpArrayList textIdList = libManage.GetActiveTextIdList(slpLblFormat);

            // Content rows are string arrays read by index 0 to 6: number, X, Y, width, height,
            // print id and data. Each row needs at least seven entries.
            slpLabelFormat.GetLabelContents(ref content, textIdList);
            if (content.Count > 0)
            {
                int i = 0;
                foreach (string[] drow in content)
                {
                    // Padding never truncates, so a value longer than its column pushes the later
                    // columns of that row to the right.
                    sFields[i] = this.CharPadRight(drow[0], lenNumb, ' ') + this.CharPadRight(drow[1], lenNumb, ' ') + this.CharPadRight(drow[2], lenNumb, ' ') + this.CharPadRight(drow[3], lenNumb, ' ') + this.CharPadRight(drow[4], lenNumb, ' ') + this.CharPadRight(drow[5], lenChar, ' ') + this.CharPadRight(drow[6], lenChar, ' ');
                    i++;
                }
            }
            // The StreamWriter creates or overwrites the file, and the using block flushes and
            // closes it even if a write throws.
            using (StreamWriter sw = new StreamWriter(sFile))
            {
                sw.WriteLine(sFormatName);
                sw.WriteLine(sDetails);
                sw.WriteLine(sHeader);
                if (sFields != null)
                {
                    foreach (string sField in sFields)
                    {
                        sw.WriteLine(sField);
                    }
                }
            }
        }

        /// <summary>
        /// open a file with its associated program
        /// </summary>
        /// <param name="dir">path of the file</param>
        private void ViewFile(string dir)
        {
            // FileName replaces the "notepad" passed to the constructor. With UseShellExecute set,
            // the shell opens the path with the program associated with its extension.
            ProcessStartInfo psi = new ProcessStartInfo("notepad");
            psi.FileName = dir;
            psi.UseShellExecute = true;
            Process p = new Process();
            p.StartInfo = psi;
            p.Start();
        }

        /// <summary>
        /// Pads src on the right with c up to length characters. For example, ("X", 10, ' ') gives
        /// "X" plus nine spaces, and null gives ten spaces. A string already longer than length is
        /// returned whole.
        /// </summary>
        private string CharPadRight(string src, int length, char c)
        {
            if (src == null)
            {
                src = "";
            }
            if (src.Length > length)
            {
                return src;
            }
            return src + new string(c, length - src.Length);
        }

        /// <summary>
        /// Edit PopUp event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuItemEdit_Popup(object sender, System.EventArgs e)
        {
            if (IsValidEditNode())
            {
                // These eight permission flags are fields read later by ShowLibEditMenuEnable and
                // ShowLabelEditMenuEnable, so they must be refreshed here before either is called.
                // Each needs both the operation and the table-level right.
                bShowLabelSts = (m_SlpClient.IsOperationSupported(SlpOperationId.LABEL_REGISTRATION) && m_SlpClient.IsDataViewSupported(SlpDataTableId.LabelFormat));
                bEditLabelSts = (m_SlpClient.IsOperationSupported(SlpOperationId.LABEL_REGISTRATION) && m_SlpClient.IsDataUpdateSupported(SlpDataTableId.LabelFormat));
                bDelLabelSts = (m_SlpClient.IsOperationSupported(SlpOperationId.LABEL_REGISTRATION) && m_SlpClient.IsDataDeleteSupported(SlpDataTableId.LabelFormat));
                bShowLogoSts = (m_SlpClient.IsOperationSupported(SlpOperationId.LOGO_REGISTRATION) && m_SlpClient.IsDataViewSupported(SlpDataTableId.Logos));
                bEditLogoSts = (m_SlpClient.IsOperationSupported(SlpOperationId.LOGO_REGISTRATION) && m_SlpClient.IsDataUpdateSupported(SlpDataTableId.Logos));
                bDelLogoSts = (m_SlpClient.IsOperationSupported(SlpOperationId.LOGO_REGISTRATION) && m_SlpClient.IsDataDeleteSupported(SlpDataTableId.Logos));
                bEditTitleSts = (m_SlpClient.IsOperationSupported(SlpOperationId.FIELD_TITLE_REGISTRATION) && m_SlpClient.IsDataUpdateSupported(SlpDataTableId.FieldTitles));
                bDelTitleSts = (m_SlpClient.IsOperationSupported(SlpOperationId.FIELD_TITLE_REGISTRATION) && m_SlpClient.IsDataDeleteSupported(SlpDataTableId.FieldTitles));

                // In the library tree, the label-only items are hidden and cut, copy, paste and
                // delete follow the selected node and its permissions.
                if (this.ActiveMdiChild != null && (this.ActiveMdiChild is LibraryManager))
                {
                    this.ShowLabelEditMenuVisual(false);
                    ShowLibEditMenuEnable();
                }
                else if (this.ActiveMdiChild != null && (this.ActiveMdiChild is EditLabel) && m_SlpClient.IsDataUpdateSupported(SlpDataTableId.LabelFormat))
                {
                    // In the label designer, the label items are shown and enabled from the shape
                    // selection and the undo and redo stacks.
                    ShowLabelEditMenuVisual(true);
                    ShowLabelEditMenuEnable();

                }
                else if (this.ActiveMdiChild != null && (this.ActiveMdiChild is EditLabelUnitList) && m_SlpClient.IsDataUpdateSupported(SlpDataTableId.LabelFormat))
                {
                    // While the unit list window is active, every Edit item is disabled and the
                    // label-only items are hidden.
                    foreach (MenuItem item in this.menuItemEdit.MenuItems)
                    {
                        item.Enabled = false;
                    }
                    this.ShowLabelEditMenuVisual(false);

                }
                else
                {
                    // Any other active window, or none, gets a plain Edit menu with the clipboard
                    // and delete items disabled.
                    this.menuCut.Enabled = false;
                    this.menuCopy.Enabled = false;
                    this.menuPaste.Enabled = false;
                    this.menuDelete.Enabled = false;
                    this.ShowLabelEditMenuVisual(false);
                }
            }
            else
            {
                // With no usable node selected, the menu falls back to the same disabled state.
                this.menuCut.Enabled = false;
                this.menuCopy.Enabled = false;
                this.menuPaste.Enabled = false;
                this.menuDelete.Enabled = false;
                this.ShowLabelEditMenuVisual(false);
            }
        }
        /// <summary>
        /// A node is editable when it holds a label format, logo or field title, or when the label
        /// designer is the active window. In every case the buffered node must exist and have a
        /// non-null Tag.
        /// </summary>
        private bool IsValidEditNode()
        {
            bool bSts = false;
            if (this.m_bufferTreeNode != null && m_bufferTreeNode.Tag != null)
            {
                // The EditLabel check lets the Edit menu work in the designer even when the
                // buffered node is a folder or a scale node.
                if (this.m_bufferTreeNode.Tag is SlpLabelFormat || this.m_bufferTreeNode.Tag is SlpLogo || this.m_bufferTreeNode.Tag is SlpFieldTitle || (this.ActiveMdiChild != null && (this.ActiveMdiChild is EditLabel)))
                {
                    bSts = true;
                }
            }
            return bSts;
        }
        /// <summary>
        /// Sets the library-tree Edit items. Delete depends on the selected object's type, while
        /// copy and paste also accept the category folder nodes.
        /// </summary>
        private void ShowLibEditMenuEnable()
        {
            bool bCreateSts = false;
            // Delete is allowed only for label, logo and title objects, each gated by its own
            // delete permission.
            if (this.m_bufferTreeNode != null)
            {
                if (this.m_bufferTreeNode.Tag is SlpLabelFormat)
                {
                    this.menuDelete.Enabled = bDelLabelSts;
                }
                else if (this.m_bufferTreeNode.Tag is SlpLogo)
                {
                    this.menuDelete.Enabled = bDelLogoSts;
                }
                else if (this.m_bufferTreeNode.Tag is SlpFieldTitle)
                {
                    this.menuDelete.Enabled = bDelTitleSts;
                }
                else
                {
                    this.menuDelete.Enabled = false;
                }
            }
            else
            {
                this.menuDelete.Enabled = false;
            }

            if (this.m_bufferTreeNode != null)
            {
                // The create right (bCreateSts) comes from the edit permission of the node's
                // category, whether the node is the folder (ViewLibraryImages value) or an object
                // inside it.
                if ((this.m_bufferTreeNode.Tag is LibraryManager.ViewLibraryImages && this.m_bufferTreeNode.Tag.Equals(LibraryManager.ViewLibraryImages.Label)) || this.m_bufferTreeNode.Tag is SlpLabelFormat)
                {
                    bCreateSts = bEditLabelSts;
                }
                else if ((this.m_bufferTreeNode.Tag is LibraryManager.ViewLibraryImages && this.m_bufferTreeNode.Tag.Equals(LibraryManager.ViewLibraryImages.Logo)) || this.m_bufferTreeNode.Tag is SlpLogo)
                {
                    bCreateSts = bEditLogoSts;
                }
                else if ((this.m_bufferTreeNode.Tag is LibraryManager.ViewLibraryImages && this.m_bufferTreeNode.Tag.Equals(LibraryManager.ViewLibraryImages.Title)) || this.m_bufferTreeNode.Tag is SlpFieldTitle)
                {
                    bCreateSts = bEditTitleSts;
                }
                else
                {
                    bCreateSts = false;
                }
            }
            else
            {
                bCreateSts = false;
            }

            // Copy needs a copyable node and the create right. Cut additionally excludes scale
            // configuration nodes.
            this.menuCopy.Enabled = IfCanCopy() & bCreateSts;
            this.menuCut.Enabled = this.menuCopy.Enabled && (this.m_bufferTreeNode != null && !(this.m_bufferTreeNode.Tag is SlpScaleConfig));
            TreeNode sourceNode = null;
            // Only the first buffered paste node is checked, and it stands in for the whole set
            // passed to DoPasteMultiNode.
            if (m_aPasteTreeNodes.Count > 0)
            {
                sourceNode = (TreeNode)m_aPasteTreeNodes[0];
            }
            // The single & still calls IfCanPaste when bCreateSts is false, but the result is
            // false either way.
            this.menuPaste.Enabled = IfCanPaste(this.m_bufferTreeNode, sourceNode) & bCreateSts;
        }

        /// <summary>
        /// Assumes the active MDI child is an EditLabel; the cast throws otherwise.
        /// menuItemEdit_Popup calls it only in that case.
        /// </summary>
        private void ShowLabelEditMenuEnable()
        {
            this.menuCut.Enabled = false;
            this.menuCopy.Enabled = false;
            this.menuPaste.Enabled = false;
            this.menuDelete.Enabled = false;
            this.menuDisableField.Enabled = false;

            // The clipboard, delete and disable-field items are enabled only when at least one
            // shape is selected, so Paste also needs a selection here.
            foreach (Shape shape in ((EditLabel)this.ActiveMdiChild).panelDesign.ShapeList)
            {
                if (shape.SelectFlag)
                {
                    this.menuCut.Enabled = this.bEditLabelSts;
                    this.menuCopy.Enabled = this.bEditLabelSts;
                    this.menuPaste.Enabled = this.bEditLabelSts;
                    this.menuDelete.Enabled = this.bEditLabelSts;
                    this.menuDisableField.Enabled = this.bEditLabelSts;
                    break;
                }
            }
            // Undo and Redo also need label edit permission, and are enabled only when their stack
            // holds a command.
            if (((EditLabel)this.ActiveMdiChild).panelDesign.CommandUndoStack.Count > 0)
            {
                this.menuUndo.Enabled = this.bEditLabelSts;
            }
            else
            {
                this.menuUndo.Enabled = false;
            }
            if (((EditLabel)this.ActiveMdiChild).panelDesign.CommandRedoStack.Count > 0)
            {
                this.menuRedo.Enabled = this.bEditLabelSts;
            }
            else
            {
                this.menuRedo.Enabled = false;
            }
        }

        /// <summary>
        /// Any buffered node except a category folder (a ViewLibraryImages tag) can be copied.
        /// </summary>
        private bool IfCanCopy()
        {
            if (this.m_bufferTreeNode == null)
            {
                return false;
            }
            if (this.m_bufferTreeNode.Tag is LibraryManager.ViewLibraryImages)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Decides whether sourceNode may be pasted onto targetNode. The checks run in order, and
        /// the first match decides.
        /// </summary>
        private bool IfCanPaste(TreeNode targetNode, TreeNode sourceNode)
        {
            // With nothing buffered, paste is never possible.
            if (sourceNode == null)
            {
                return false;
            }
            // A whole scale model node can be pasted only onto a node whose Tag equals the same
            // model.
            if (sourceNode.Tag is SlpScaleModel && targetNode != null && targetNode.Tag.Equals(sourceNode.Tag))
            {
                return true;
            }
            // No target, or a folder as the source, ends the check. From here on targetNode is
            // non-null.
            if (targetNode == null || sourceNode.Tag is LibraryManager.ViewLibraryImages)
            {
                return false;
            }
            // Within the same scale model, an object may go onto an object of the same type or
            // onto that type's folder. For example, a logo can go onto a logo or onto the Logo
            // folder.
            if (GetNodeScaleModel(targetNode) == GetNodeScaleModel(sourceNode))
            {
                if (sourceNode.Tag is SlpScaleConfig && ((targetNode.Tag is SlpScaleConfig) || ((targetNode.Tag is LibraryManager.ViewLibraryImages) && targetNode.Tag.Equals(LibraryManager.ViewLibraryImages.Config))))
                {
                    return true;
                }
                if (sourceNode.Tag is SlpLabelFormat && ((targetNode.Tag is SlpLabelFormat) || ((targetNode.Tag is LibraryManager.ViewLibraryImages) && targetNode.Tag.Equals(LibraryManager.ViewLibraryImages.Label))))
                {
                    return true;
                }
                if (sourceNode.Tag is SlpFieldTitle && ((targetNode.Tag is SlpFieldTitle) || ((targetNode.Tag is LibraryManager.ViewLibraryImages) && targetNode.Tag.Equals(LibraryManager.ViewLibraryImages.Title))))
                {
                    return true;
                }
                if (sourceNode.Tag is SlpLogo && ((targetNode.Tag is SlpLogo) || ((targetNode.Tag is LibraryManager.ViewLibraryImages) && targetNode.Tag.Equals(LibraryManager.ViewLibraryImages.Logo))))
                {
                    return true;
                }
            }

            // Across models, logos and field titles always pass, and label formats pass only
            // between compatible models. For example, an IP2000 label dropped on a Titan label
            // folder fails the same-model block, then passes through IsCompatible.
            if (sourceNode.Tag is SlpLogo || sourceNode.Tag is SlpFieldTitle || (sourceNode.Tag is SlpLabelFormat && IsCompatible(targetNode, sourceNode)))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Two nodes are compatible when their scale models are equal, or when one is MODEL_TITAN
        /// and the other MODEL_IP2000, in either order. Two null nodes both give MODEL_UNDEF and
        /// count as equal.
        /// </summary>
        public bool IsCompatible(TreeNode targetNode, TreeNode sourceNode)
        {
            bool bResult = false;
            SlpScaleModel targetScnModel = GetNodeScaleModel(targetNode);
            SlpScaleModel sourceScnModel = GetNodeScaleModel(sourceNode);
            if (targetScnModel == sourceScnModel)
            {
                return true;
            }
            // Titan and IP2000 are the only pair of different models accepted here; every other
            // mismatch returns false.
            if (targetScnModel == SlpScaleModel.MODEL_TITAN)
            {
                if (sourceScnModel == SlpScaleModel.MODEL_IP2000)
                {
                    bResult = true;
                }
            }
            else if (targetScnModel == SlpScaleModel.MODEL_IP2000)
            {
                if (sourceScnModel == SlpScaleModel.MODEL_TITAN)
                {
                    bResult = true;
                }
            }
            return bResult;
        }
        /// <summary>
        /// Gets a node's scale model from its Tag: directly for a model node, from the parent for a
        /// folder, and from the m_nModel field for each library object type.
        /// </summary>
        private SlpScaleModel GetNodeScaleModel(TreeNode node)
        {
            SlpScaleModel scFamily = SlpScaleModel.MODEL_UNDEF;
            // A null node, or a Tag of any other type, yields MODEL_UNDEF.
            if (node == null)
            {
                return scFamily;
            }
            if (node.Tag is SlpScaleModel)
            {
                scFamily = (SlpScaleModel)node.Tag;
            }
            else if (node.Tag is LibraryManager.ViewLibraryImages)
            {
                // A folder node's parent must carry an SlpScaleModel Tag; any other parent makes
                // this cast throw.
                scFamily = (SlpScaleModel)node.Parent.Tag;
            }
            else if (node.Tag is SlpScaleConfig)
            {
                scFamily = ((SlpScaleConfig)node.Tag).m_ScaleConfigSetup.m_nModel;
            }
            else if (node.Tag is SlpLabelFormat)
            {
                scFamily = ((SlpLabelFormat)node.Tag).m_nModel;
            }
            else if (node.Tag is SlpLogo)
            {
                scFamily = ((SlpLogo)node.Tag).m_nModel;
            }
            else if (node.Tag is SlpFieldTitle)
            {
                scFamily = ((SlpFieldTitle)node.Tag).m_nModel;
            }
            return scFamily;
        }

        /// <summary>
        /// Shows or hides, as one group, the Edit items that apply only inside the label designer.
        /// </summary>
        private void ShowLabelEditMenuVisual(bool bSts)
        {
            this.menuUndo.Visible = bSts;
            this.menuRedo.Visible = bSts;
            this.menuEditSep1.Visible = bSts;
            this.menuEditSep2.Visible = bSts;
            this.menuViewUnitList1.Visible = bSts;
            this.menuEditField.Visible = bSts;
            this.menuEditProperty.Visible = bSts;
            this.menuDisableField.Visible = bSts;
            this.menuEditDisabled.Visible = bSts;
            this.menuEditSep3.Visible = bSts;
            this.menuDumpLblContent1.Visible = bSts;
        }

        /// <summary>
        /// The Label menu copies the enabled state of the toolbar buttons, so both stay in step.
        /// Edit Property and Dump follow the Edit Label button.
        /// </summary>
        private void menuItemLabel_Popup(object sender, System.EventArgs e)
        {
            this.menuNewLabel.Enabled = this.toolBarNewLabel.Enabled;
            this.menuEditLabel.Enabled = this.toolBarEditLabel.Enabled;
            this.menuEditLblProperty.Enabled = this.toolBarEditLabel.Enabled;
            this.menuViewUnitList.Enabled = this.toolBarListUnit.Enabled;
            this.menuDumpLblContent.Enabled = this.toolBarEditLabel.Enabled;
        }

        private void menuItemLogo_Popup(object sender, System.EventArgs e)
        {
            // Saving a bitmap also needs logo update permission on top of the Edit Logo button's
            // state.
            bool bUpdateState = m_SlpClient.IsOperationSupported(SlpOperationId.LOGO_REGISTRATION) && m_SlpClient.IsDataUpdateSupported(SlpDataTableId.Logos);
            this.menuNewLogo.Enabled = this.toolBarNewLogo.Enabled;
            this.menuEditLogo.Enabled = this.toolBarEditLogo.Enabled;
            this.menuSaveBMP.Enabled = this.toolBarEditLogo.Enabled && bUpdateState;
            this.menuLogoList.Enabled = this.toolBarListLogo.Enabled;
        }

        private void menuItemTitles_Popup(object sender, System.EventArgs e)
        {
            // Delete Title needs field-title delete permission as well as the Edit Title button's
            // state.
            bool bUpdateState = m_SlpClient.IsOperationSupported(SlpOperationId.FIELD_TITLE_REGISTRATION) && m_SlpClient.IsDataDeleteSupported(SlpDataTableId.FieldTitles);
            this.menuNewTitle.Enabled = this.toolBarNewTitle.Enabled;
            this.menuEditTitle.Enabled = this.toolBarEditTitle.Enabled;
            this.menuDeleteTitle.Enabled = this.toolBarEditTitle.Enabled && bUpdateState;
            this.menuItemImportTitle.Enabled = this.toolBarNewTitle.Enabled;
            // The product and all-titles items appear for the Title folder when
            // SlpUtils.IsAcOrBc4000 accepts the parent's model. A folder's parent must hold an
            // SlpScaleModel for this cast.
            if (this.m_bufferTreeNode != null && this.m_bufferTreeNode.Tag != null && this.m_bufferTreeNode.Tag is LibraryManager.ViewLibraryImages && (LibraryManager.ViewLibraryImages)this.m_bufferTreeNode.Tag == LibraryManager.ViewLibraryImages.Title &&
                (this.m_bufferTreeNode.Parent.Tag != null && SlpUtils.IsAcOrBc4000((SlpScaleModel)m_bufferTreeNode.Parent.Tag)))
            {
                this.menuTitleSep1.Visible = true;
                this.menuProductTitle.Visible = true;
                this.menuAllTitle.Visible = true;
            }
            else if (this.m_bufferTreeNode != null && this.m_bufferTreeNode.Tag != null && this.m_bufferTreeNode.Tag is SlpFieldTitle && SlpUtils.IsAcOrBc4000(((SlpFieldTitle)this.m_bufferTreeNode.Tag).m_nModel))
            {
                this.menuTitleSep1.Visible = true;
                this.menuProductTitle.Visible = true;
                this.menuAllTitle.Visible = true;
            }
            else
            {
                this.menuTitleSep1.Visible = false;
                this.menuProductTitle.Visible = false;
                this.menuAllTitle.Visible = false;
            }
        }

        private void menuItemComms_Popup(object sender, System.EventArgs e)
        {
            // Deleting on the scale requires the library tree to be the active window, label
            // delete permission and an enabled Send button.
            bool bUpdateState = this.ActiveMdiChild != null && (this.ActiveMdiChild is LibraryManager);
            bool bDeleteState = m_SlpClient.IsOperationSupported(SlpOperationId.LABEL_REGISTRATION) && m_SlpClient.IsDataDeleteSupported(SlpDataTableId.LabelFormat);

            this.menuSendToScale.Enabled = this.toolBarSend.Enabled;
            this.menuRecFromScale.Enabled = this.toolBarReceive.Enabled;
            // The label delete item depends on the selected node's image index being 3, not on the
            // type of its Tag.
            if (this.m_bufferTreeNode != null && this.m_bufferTreeNode.Tag != null && this.m_bufferTreeNode.ImageIndex == 3)
            {
                this.menuDelLabOnScale.Enabled = (bUpdateState && bDeleteState) && this.toolBarSend.Enabled;
            }
            else
            {
                this.menuDelLabOnScale.Enabled = false;
            }

            // Likewise, the title delete item requires image index 6.
            if (this.m_bufferTreeNode != null && this.m_bufferTreeNode.Tag != null && this.m_bufferTreeNode.ImageIndex == 6)
            {
                this.menuDelTitleOnScale.Enabled = (bUpdateState && bDeleteState) && this.toolBarSend.Enabled;
            }
            else
            {
                this.menuDelTitleOnScale.Enabled = false;
            }
        }

        private void menuEditDisabled_Click(object sender, System.EventArgs e)
        {
            DoEditDisabledField();
        }

        /// <summary>
        /// Edit menu copy EventHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuCopy_Click(object sender, System.EventArgs e)
        {
            // Copy goes to the designer's shape clipboard or to the library tree, depending on the
            // active child. Failures are only logged, with no message shown.
            try
            {
                Form frmActive = this.ActiveMdiChild;
                if (frmActive == null)
                {
                    return;
                }
                if (frmActive is EditLabel)
                {
                    ((EditLabel)frmActive).panelDesign.CopyShape();
                }
                else if (frmActive is LibraryManager)
                {
                    ((LibraryManager)frmActive).DoCopyNodes();
                }
            }
            catch (Exception ex)
            {
                // Unlike Undo and Redo, copy, cut, paste and delete failures show no error dialog.
                SlpClient.m_EventLog.LogException(ex);
            }
        }
        /// <summary>
        /// Edit menu cut EventHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuCut_Click(object sender, System.EventArgs e)
        {
            try
            {
                Form frmActive = this.ActiveMdiChild;
                if (frmActive == null)
                {
                    return;
                }
                if (frmActive is EditLabel)
                {
                    ((EditLabel)frmActive).panelDesign.CutShape();
                }
                else if (frmActive is LibraryManager)
                {
                    ((LibraryManager)frmActive).DoCutNodes();
                }
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex);
            }
        }
        /// <summary>
        /// Edit menu paste EventHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuPaste_Click(object sender, System.EventArgs e)
        {
            try
            {
                Form frmActive = this.ActiveMdiChild;
                if (frmActive == null)
                {
                    return;
                }
                if (frmActive is EditLabel)
                {
                    ((EditLabel)frmActive).panelDesign.PasteShape();
                }
                else if (frmActive is LibraryManager)
                {
                    LibraryManager libFrm = (LibraryManager)frmActive;
                    TreeNode currentNode = libFrm.treeView1.CurrentNode;
                    // Library paste uses the tree's current node as the target and the form's
                    // buffered node list as the source.
                    libFrm.DoPasteMultiNode(currentNode, this.m_aPasteTreeNodes);
                }
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex);
            }
        }
        /// <summary>
        /// Edit menu delete EventHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuDelete_Click(object sender, System.EventArgs e)
        {
            try
            {
                Form frmActive = this.ActiveMdiChild;
                if (frmActive == null)
                {
                    return;
                }
                if (frmActive is EditLabel)
                {
                    ((EditLabel)frmActive).panelDesign.DeleteShape();
                }
                else if (frmActive is LibraryManager)
                {
                    ((LibraryManager)frmActive).DoDeleteNodes();
                }
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex);
            }
        }

        /// <summary>
        /// Edit menu Undo action EventHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuUndo_Click(object sender, System.EventArgs e)
        {
            // Undo and Redo apply only in the label designer and do nothing for other windows.
            try
            {
                Form frmActive = this.ActiveMdiChild;
                if (frmActive != null && frmActive is EditLabel)
                {
                    ((EditLabel)frmActive).panelDesign.Undo();
                }
            }
            catch (Exception ex)
            {
                // Failures here are logged and also reported to the user.
                SlpClient.m_EventLog.LogException(ex);
                ClientUtils.ShowErrorMessage(SlpErrCode.SLP_ERR_SYSTEM_FAILURE, ex.Message);
            }
        }

        /// <summary>
        /// Edit menu Redo action EventHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuRedo_Click(object sender, System.EventArgs e)
        {
            try
            {
                Form frmActive = this.ActiveMdiChild;
                if (frmActive != null && frmActive is EditLabel)
                {
                    ((EditLabel)frmActive).panelDesign.Redo();
                }
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex);
                ClientUtils.ShowErrorMessage(SlpErrCode.SLP_ERR_SYSTEM_FAILURE, ex.Message);
            }
        }

        /// <summary>
        /// Lets the user edit the designer grid and then applies it to the label and its setup.
        /// </summary>
        private void menuGrid_Click(object sender, System.EventArgs e)
        {
            try
            {
                // If the active child is not an EditLabel, this cast throws and the catch below
                // reports it.
                EditLabel elLabel = (EditLabel)this.ActiveMdiChild;
                using (EditGrid egDlg = new EditGrid())
                {
                    // The dialog starts from the label's current grid. Cancel returns before
                    // anything is changed.
                    egDlg.m_Grid = elLabel.m_SlpLabelFormat.m_Grid;
                    if (egDlg.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                    // The grid is stored in both the label format and its setup label so they stay
                    // the same.
                    elLabel.m_SlpLabelFormat.m_Grid = egDlg.m_Grid;
                    elLabel.m_SlpSetupLabel.m_Grid = egDlg.m_Grid;
                    // Sizes are recalculated before the repaint so the panel draws with the new
                    // grid.
                    elLabel.panelDesign.SetSizeData();
                    elLabel.panelDesign.Invalidate();
                    // The grid is also saved per scale model, keyed by the label's m_nModel.
                    this.SaveGridToSetup(elLabel.m_SlpLabelFormat.m_nModel, egDlg.m_Grid);
                }
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex);
                ClientUtils.ShowErrorMessage(SlpErrCode.SLP_ERR_SYSTEM_FAILURE, ex.Message);
            }
        }
    }
}
