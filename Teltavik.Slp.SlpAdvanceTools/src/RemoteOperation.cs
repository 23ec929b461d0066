/*
 * Lets the user pick scales from a status list, choose a remote operation status in a combo box
 * and send it to those scales. On load it builds the column headers and widths, fills the list
 * with scale statuses for every model except GSU, and fills the combo from the SlpRemoteOpeStatus
 * values. Send collects the ids of the selected rows and logs the request. It then issues one
 * REMOTE_OPERATION command through the client, waits on a modal progress dialog, and reads each
 * scale's outcome into a per-scale dictionary. RefreshScaleLst draws that dictionary as the fourth
 * column. m_SlpClient must be set before the form loads, because Load passes it to the list
 * control and reads the database name from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Teltavik.Slp.AppLogic;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.Utils;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpAdvanceTools
{
    public class RemoteOperation : FormEx
    {                
        public SlpClient            m_SlpClient;
        /// <summary>
        /// Filled through the out parameter of GetScaleList; RefreshScaleLst builds one display row
        /// per entry, in this order.
        /// </summary>
        public SlpArrayList         m_scaleStsList      = new SlpArrayList();
        private ArrayList           m_aColHead;
        
        /// <summary>
        /// Maps scale id to the text shown in the result column. Entries are kept across sends, so
        /// a scale shows its last result until a later send overwrites it; scales never sent to
        /// show an empty cell.
        /// </summary>
        private Dictionary<int, string> m_dicRemoteOpeResults = new Dictionary<int, string>();

        private IContainer              components;
        private ScaleStatusControlIView listViewScale;
        private LabelTitleEx            labelRemoteOpe;
        private ButtonEx                btnAll;
        private ButtonEx                btnClear;
        private ButtonEx                btnSend;
        private ComboBoxEx              comboRemoteOpe;

        public RemoteOperation()
        {                        
            Application.EnableVisualStyles();
            InitializeComponent();
            // Runs after InitializeComponent so the controls it receives already exist.
            Resource.ResourceManage.ChangeControlText(this.Controls);
        }
      
        #region event
        private void RemoteOperation_Load(object sender, EventArgs e)
        {            
            //fill list
            listViewScale.m_SlpClient = m_SlpClient;            
            // The order of these four headers must match the column indexes 0 to 3 written in
            // RefreshScaleLst, and the width list below has one entry per header.
            m_aColHead = new ArrayList();
            m_aColHead.Add(Resource.ResourceManage.GetString("columnHead0"));           //scale name
            m_aColHead.Add(Resource.ResourceManage.GetString("columnHead3"));           //scale id
            m_aColHead.Add(Resource.ResourceManage.GetString("columnHead4"));           //scale status
            m_aColHead.Add(Resource.ResourceManage.GetString("columnHead7"));           //result            
 
            //colwidths 
            ArrayList aColWidths = new ArrayList();
            aColWidths.Add(240);
            aColWidths.Add(35);
            aColWidths.Add(110);
            aColWidths.Add(131);
            listViewScale.SetColWidths(aColWidths);

            // Must follow the header setup, because RefreshScaleLst sizes its data array from
            // m_aColHead.
            RefreshScale();
            InitRemoteOpeCombo();

            // For example, a title of "Remote Operation" becomes "Remote Operation - " followed by
            // the database name.
            this.Text = this.Text + " - " + m_SlpClient.GetDBName;
        }
        
        /// <summary>
        /// Gives the list focus once the form is visible, so keyboard selection starts there.
        /// </summary>
        private void RemoteOperation_Shown(object sender, EventArgs e)
        {
            listViewScale.Focus();
        }

        private void btnAll_Click(object sender, EventArgs e)
        {
            // Adds only indexes not yet selected, so rows that are already selected are left as
            // they are.
            for (int nIndex = 0; nIndex < listViewScale.LstItems.Count; nIndex++)
            {
                if (listViewScale.LstSelectedIndices.Contains(nIndex) == false)
                {
                    listViewScale.LstSelectedIndices.Add(nIndex);
                }
            }

            listViewScale.Focus();
        }
        
        private void btnClear_Click(object sender, EventArgs e)
        {
            listViewScale.LstSelectedIndices.Clear();
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            ArrayList arrScaleIds = new ArrayList();
            string    strInfo = string.Empty;
            SlpScaleSts ScaleSts = null;
            
            try
            {
                //get scale status id
                foreach (int nIndex in listViewScale.LstSelectedIndices)
                {
                    // The selected row index is used directly as an index into the control's
                    // status list, so that list must be in the same order as the displayed rows.
                    ScaleSts = (SlpScaleSts)((ArrayList)listViewScale.m_scaleStsListLst)[nIndex];
                    arrScaleIds.Add(ScaleSts.m_nId);

                    // Builds a comma-separated id string only for the log message; ids 3 and 7
                    // give "3, 7".
                    if (!String.IsNullOrEmpty(strInfo)) strInfo += ", ";
                    strInfo += ScaleSts.m_nId.ToString();
                }

                // With no selected rows nothing is logged or sent.
                if (arrScaleIds.Count > 0)
                {
                    string strMsg = string.Format("Send Remote Operation. [Status]={0}:{1} [Target ScaleId]={2}", comboRemoteOpe.SelectedValue, comboRemoteOpe.Text, strInfo);
                    SlpClient.m_EventLog.LogMessage(strMsg);

                    SendRemoteOperation(arrScaleIds);
                }
            }
            catch (Exception ex)
            {
                // The return code of SendRemoteOperation is not checked here, since that method
                // shows its own error when the request is rejected.
                SlpClient.m_EventLog.LogException(ex);
                ClientUtils.ShowErrorMessage(SlpErrCode.ERR_SLPCLIENT, ex.Message);
            }
        }
        #endregion        
     
        /// <summary>
        /// Call form refresh scale list
        /// </summary>
        public void RefreshScale()
        {
            List<SlpScaleModel> aScale = new List<SlpScaleModel>();
            foreach (SlpScaleModel e in Enum.GetValues(typeof(SlpScaleModel)))
            {
                //Not include BCap
                if (e != SlpScaleModel.GSU) aScale.Add(e);
            }

            //get scale status list
            listViewScale.GetScaleList(out m_scaleStsList, aScale);
            // Rebuilds the displayed rows from the status list just fetched.
            RefreshScaleLst();
        }

        /// <summary>
        /// Call form refresh scale status icon
        /// </summary>
        public void RefreshScaleIcon()
        {
            listViewScale.RefreshScaleStatusIcon();
        }

        /// <summary>
        /// Refesh scale status list control
        /// </summary>
        public void RefreshScaleLst()
        {
            //get data            
            string[,] strData = new string[m_scaleStsList.Count, m_aColHead.Count];
            // Produces one row per status entry, using the scale definition for the name and id
            // and the stored result for the last column.
            for (int nIndex = 0; nIndex < m_scaleStsList.Count; nIndex++)
            {
                // A row that throws is left with null cells in strData, and the loop goes on to
                // the next entry.
                try
                {
                    SlpScaleSts sts = (SlpScaleSts)m_scaleStsList[nIndex];
                    SlpScaleDef def = SlpClient.m_Setup.m_ScaleSettings.GetScaleDef(sts.m_nId);

                    strData[nIndex, 0] = def.m_sName;                           //Scale name
                    strData[nIndex, 1] = def.m_nId.ToString();                  //Scale id                
                    strData[nIndex, 2] = sts.m_nStatusId.ToString();            //Scale status
                    if (m_dicRemoteOpeResults.ContainsKey(def.m_nId))
                    {
                        strData[nIndex, 3] = m_dicRemoteOpeResults[def.m_nId];  //remote operation result
                    }
                    else
                    {
                        strData[nIndex, 3] = "";                                //remote operation result
                    }
                }
                catch
                {
                    // 실제 스캘 대수보다 Timer 에서 갱신한 개수가 많아질 경우
                    // 예외처리
                }
            }

            //refresh
            listViewScale.RefreshScaleStatusLst(m_aColHead.Count, m_aColHead, strData, (int)SlpScaleListCols.DEF_COL_SCALEID_INDEX, (int)SlpScaleListCols.DEF_COL_SCALEMODEL_INDEX);            
        }

        #region　INTERNAL FUNCTION
        private void InitRemoteOpeCombo()
        {            
            List<DictionaryEntry> aStatusList = new List<DictionaryEntry>();
            foreach (SlpRemoteOpeStatus sts in Enum.GetValues(typeof(SlpRemoteOpeStatus)))
            {
                // Each entry pairs the enum's integer value with its display name.
                aStatusList.Add(new DictionaryEntry((int)sts, SlpUtils.GetRemoteOperationName(sts)));
            }

            comboRemoteOpe.Items.Clear();
            comboRemoteOpe.DataSource       = aStatusList;
            // The combo shows each entry's name, while SelectedValue yields the integer key that
            // SendRemoteOperation casts back to int.
            comboRemoteOpe.DisplayMember    = "value";
            comboRemoteOpe.ValueMember      = "key";
            // Selects the first status so that a value is chosen before the first send.
            comboRemoteOpe.SelectedIndex    = 0;
        }

        /// <summary>
        /// Send request apply
        /// </summary>
        private SlpErrCode SendRemoteOperation(ArrayList m_arrScaleIds)
        {
            int nRequestId;
            int nRemoteOpeStsId = (int)comboRemoteOpe.SelectedValue;

            //set scale command
            ArrayList aScaleCmds = new ArrayList();
            // One command carries the chosen status in both of its last two arguments, and every
            // target scale receives this same command.
            SlpScaleCmd scaleCmd = new SlpScaleCmd(
                                                    SlpScaleOp.REMOTE_OPERATION,
                                                    (int)SlpRemoteOpeCmdType.CurrentStatus,
                                                    nRemoteOpeStsId,
                                                    nRemoteOpeStsId);
            aScaleCmds.Add(scaleCmd);

            //Request apply (sync)
            SlpErrCode ret = m_SlpClient.RequestScaleOp(m_arrScaleIds, aScaleCmds, out nRequestId);
            // Results are read only when the request was accepted; otherwise the error is shown
            // and the stored results stay unchanged.
            if (ret == SlpErrCode.OK)
            {
                //open progress
                using (ScaleCommsProgress progress = new ScaleCommsProgress())
                {
                    progress.m_nRequestId = nRequestId;
                    progress.m_SlpClient = m_SlpClient;
                    // ShowDialog blocks until the progress dialog closes, so the per-scale results
                    // below are read only after the request has run.
                    progress.ShowDialog();
                }

                int nResult;
                string strResult = string.Empty;
                foreach (int nScaleId in m_arrScaleIds)
                {
                    // The return value is ignored, and nResult alone decides the text stored for
                    // this scale.
                    m_SlpClient.GetRemoteOperationResult(nScaleId, out nResult);
                    
                    //judge success or failed
                    switch (nResult)
                    {
                        case (int)SlpRequestStatus.STS_REQUEST_APPLY_SUCCEED:            //succeed
                            // A success shows the chosen operation's display name instead of a
                            // fixed word.
                            strResult = comboRemoteOpe.Text;
                            break;

                        case (int)SlpRequestStatus.STS_REQUEST_APPLY_FAILED:             //failed
                            strResult = Resource.ResourceManage.GetString("Failed");                            
                            break;

                        // Any other status stores an empty string, clearing a result left by an
                        // earlier send.
                        default:
                            strResult = string.Empty;
                            break;
                    }

                    //result update
                    if (m_dicRemoteOpeResults.ContainsKey(nScaleId))
                    {
                        m_dicRemoteOpeResults[nScaleId] = strResult;
                    }
                    else
                    {
                        m_dicRemoteOpeResults.Add(nScaleId, strResult);
                    }
                }

                //refresh
                RefreshScaleLst();
            }
            else
            {
                ClientUtils.ShowErrorMessage(ret);
            }
            
            return ret;
        }               
        #endregion

        #region dispose
        /// <summary>
        /// Disposes the container only when called from Dispose, not from a finalizer, and then
        /// lets the base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region designer
        /// <summary>
        /// Creates the list on the left, with the title, combo and three buttons on the right. Only
        /// the three buttons' Click handlers and the form's Load and Shown handlers are wired here,
        /// and the form opens at a fixed position because StartPosition is Manual.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RemoteOperation));
            this.listViewScale  = new ScaleStatusControlIView();
            this.labelRemoteOpe = new LabelTitleEx();
            this.btnAll         = new ButtonEx();
            this.btnClear       = new ButtonEx();
            this.btnSend        = new ButtonEx();
            this.comboRemoteOpe = new ComboBoxEx();
            this.SuspendLayout();
            // 
            // listViewScale
            // 
            this.listViewScale.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.listViewScale.Font = new Font("Microsoft Sans Serif", 9F);
            this.listViewScale.Location = new Point(0, 0);
            this.listViewScale.MultiSelect = true;
            this.listViewScale.Name = "listViewScale";
            this.listViewScale.Size = new Size(520, 463);
            this.listViewScale.TabIndex = 0;
            // 
            // labelRemoteOpe
            // 
            this.labelRemoteOpe.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.labelRemoteOpe.Font = new Font("Tahoma", 9F, FontStyle.Bold);
            this.labelRemoteOpe.Location = new Point(530, 41);
            this.labelRemoteOpe.Name = "labelRemoteOpe";
            this.labelRemoteOpe.Size = new Size(165, 32);
            this.labelRemoteOpe.TabIndex = 1;
            this.labelRemoteOpe.Text = "Remote Operation";
            // 
            // btnAll
            // 
            this.btnAll.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnAll.BackImage = null;
            this.btnAll.ButtonType = ButtonEx.ButtonTypes.SelectAll;
            this.btnAll.Font = new Font("Microsoft Sans Serif", 9F);
            this.btnAll.Image = (Image)resources.GetObject("btnAll.Image");
            this.btnAll.ImeMode = ImeMode.NoControl;
            this.btnAll.Location = new Point(530, 92);
            this.btnAll.Name = "btnAll";
            this.btnAll.Size = new Size(62, 30);
            this.btnAll.TabIndex = 3;
            this.btnAll.Text = "Select All";
            this.btnAll.UseVisualStyleBackColor = false;
            this.btnAll.Click += new EventHandler(this.btnAll_Click);
            // 
            // btnClear
            // 
            this.btnClear.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnClear.BackImage = null;
            this.btnClear.ButtonType = ButtonEx.ButtonTypes.ClearAll;
            this.btnClear.Font = new Font("Microsoft Sans Serif", 9F);
            this.btnClear.Image = (Image)resources.GetObject("btnClear.Image");
            this.btnClear.ImeMode = ImeMode.NoControl;
            this.btnClear.Location = new Point(598, 92);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new Size(62, 30);
            this.btnClear.TabIndex = 4;
            this.btnClear.Text = "Clear All";
            this.btnClear.UseVisualStyleBackColor = false;
            this.btnClear.Click += new EventHandler(this.btnClear_Click);
            // 
            // btnSend
            // 
            this.btnSend.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnSend.BackImage = null;
            this.btnSend.ButtonType = ButtonEx.ButtonTypes.Send;
            this.btnSend.Font = new Font("Microsoft Sans Serif", 9F);
            this.btnSend.Image = (Image)resources.GetObject("btnSend.Image");
            this.btnSend.ImeMode = ImeMode.NoControl;
            this.btnSend.Location = new Point(802, 92);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new Size(62, 30);
            this.btnSend.TabIndex = 5;
            this.btnSend.Text = "Send";
            this.btnSend.UseVisualStyleBackColor = false;
            this.btnSend.Click += new EventHandler(this.btnSend_Click);
            // 
            // comboRemoteOpe
            // 
            this.comboRemoteOpe.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.comboRemoteOpe.DrawMode = DrawMode.OwnerDrawVariable;
            this.comboRemoteOpe.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboRemoteOpe.Font = new Font("Microsoft Sans Serif", 9F);
            this.comboRemoteOpe.ItemHeight = 15;
            this.comboRemoteOpe.Location = new Point(696, 37);
            this.comboRemoteOpe.Name = "comboRemoteOpe";
            this.comboRemoteOpe.Size = new Size(168, 21);
            this.comboRemoteOpe.TabIndex = 2;
            // 
            // RemoteOperation
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.AutoScroll = true;
            this.ClientSize = new Size(872, 463);
            this.Controls.Add(this.comboRemoteOpe);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.btnAll);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.labelRemoteOpe);
            this.Controls.Add(this.listViewScale);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Location = new Point(15, 60);
            this.MaximizeBox = false;
            this.Name = "RemoteOperation";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Remote Operation";
            this.Load += new EventHandler(this.RemoteOperation_Load);
            this.Shown += new EventHandler(this.RemoteOperation_Shown);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
