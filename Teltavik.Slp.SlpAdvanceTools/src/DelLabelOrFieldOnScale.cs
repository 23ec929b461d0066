/*
 * A modal dialog that deletes either one numbered record or all records of table m_nTableId on the
 * scales in m_aScales, then shows a progress dialog for the request. The caller sets m_SlpClient,
 * m_aScales and m_bIsDelMode before showing it, and may replace TitleText and LabelText; on Load
 * both strings go through the resource lookup. OK sends the command and closes the dialog. m_bIsOk
 * tells OK from Cancel, because Close on a modal form with no DialogResult set makes ShowDialog
 * return Cancel.
 */
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.UI.WinControls;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Teltavik.Slp.SlpAdvanceTools
{
    public class DelLabelOrFieldOnScale : FormEx
    {
        /// <summary>
        /// Defaults to label information; the caller can point the delete at another table.
        /// </summary>
        public SlpDataTableId m_nTableId = SlpDataTableId.SLP_LABELINFO;
        private ButtonEx buttonCancel;
        private ButtonEx buttonOk;
        private LabelTitleEx lblNo;
        private NumTextBoxCtrl txtNumNo;
        private CheckBoxEx checkBoxIsDelAll;

        public SlpClient m_SlpClient;

        public ArrayList m_aScales;

        public bool m_bIsDelMode;
        public bool m_bIsDelAll;
        public int m_nLabelNo;

        /// <summary>
        /// Both are 0 for delete all. Otherwise both hold the entered number, so the range covers
        /// one record: entering 12 sends the range 12 to 12.
        /// </summary>
        public int m_nStartRecNo;
        public int m_nEndRecNo;

        /// <summary>
        /// Set true by OK even when sending the delete command fails.
        /// </summary>
        public bool m_bIsOk;

        private string m_sTitleText = "Specify Label Format Number";
        private string m_sLabelText = "Format No.";
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private Container components;

        public string TitleText
        {
            set
            {
                m_sTitleText = value;
            }
            get
            {
                return m_sTitleText;
            }
        }

        public string LabelText
        {
            set
            {
                m_sLabelText = value;
            }
            get
            {
                return m_sLabelText;
            }
        }

        ///	constructor
        public DelLabelOrFieldOnScale()
        {
            InitializeComponent();
            ResourceManage.ChangeControlText(Controls);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Teltavik.Slp.SlpAdvanceTools.DelLabelOrFieldOnScale));
            lblNo = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            checkBoxIsDelAll = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
            buttonCancel = new Teltavik.Slp.UI.WinControls.ButtonEx();
            buttonOk = new Teltavik.Slp.UI.WinControls.ButtonEx();
            txtNumNo = new Teltavik.Slp.SlpClientTools.NumTextBoxCtrl();
            SuspendLayout();
            // 
            // lblNo
            // 
            lblNo.Location = new System.Drawing.Point(22, 62);
            lblNo.Name = "lblNo";
            lblNo.Size = new System.Drawing.Size(103, 19);
            lblNo.TabIndex = 0;
            lblNo.Text = "lblNo.";
            // 
            // checkBoxIsDelAll
            // 
            checkBoxIsDelAll.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            checkBoxIsDelAll.Location = new System.Drawing.Point(21, 21);
            checkBoxIsDelAll.Name = "checkBoxIsDelAll";
            checkBoxIsDelAll.Size = new System.Drawing.Size(125, 20);
            checkBoxIsDelAll.TabIndex = 1;
            checkBoxIsDelAll.Text = "Delete All";
            checkBoxIsDelAll.CheckedChanged += checkBoxIsDelAll_CheckedChanged;
            // 
            // buttonCancel
            // 
            buttonCancel.BackImage = null;
            buttonCancel.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Cancel;
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            buttonCancel.Image = (System.Drawing.Image)resources.GetObject("buttonCancel.Image");
            buttonCancel.Location = new System.Drawing.Point(162, 126);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(62, 30);
            buttonCancel.TabIndex = 3;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = false;
            buttonCancel.Click += buttonCancel_Click;
            // 
            // buttonOk
            // 
            buttonOk.BackImage = null;
            buttonOk.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Delete;
            buttonOk.Image = (System.Drawing.Image)resources.GetObject("buttonOk.Image");
            buttonOk.Location = new System.Drawing.Point(94, 126);
            buttonOk.Name = "buttonOk";
            buttonOk.Size = new System.Drawing.Size(62, 30);
            buttonOk.TabIndex = 2;
            buttonOk.Text = "OK";
            buttonOk.UseVisualStyleBackColor = false;
            buttonOk.Click += buttonOk_Click;
            // 
            // txtNumNo
            // 
            txtNumNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            txtNumNo.Location = new System.Drawing.Point(131, 60);
            txtNumNo.Name = "txtNumNo";
            txtNumNo.Size = new System.Drawing.Size(111, 20);
            txtNumNo.TabIndex = 4;
            // 
            // DelLabelOrFieldOnScale
            // 
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            ClientSize = new System.Drawing.Size(319, 192);
            Controls.Add(txtNumNo);
            Controls.Add(buttonCancel);
            Controls.Add(buttonOk);
            Controls.Add(checkBoxIsDelAll);
            Controls.Add(lblNo);
            Font = new System.Drawing.Font("Tahoma", 9F);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Name = "DelLabelOrFieldOnScale";
            ShowInTaskbar = false;
            Text = "DelLabelDig";
            Load += DelLabelOrFieldOnScale_Load;
            ResumeLayout(false);
        }

        /// <summary>
        /// The checkbox is visible only in delete mode, so outside that mode the entered number is
        /// always used. After Load the title and label fields hold the looked-up text, which the
        /// properties then return.
        /// </summary>
        void DelLabelOrFieldOnScale_Load(object sender, EventArgs e)
        {
            MaximizeBox = false;
            MinimizeBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;

            m_sTitleText = ResourceManage.GetString(m_sTitleText);
            m_sLabelText = ResourceManage.GetString(m_sLabelText);
            Text = m_sTitleText;
            lblNo.Text = m_sLabelText;

            if (m_bIsDelMode)
                checkBoxIsDelAll.Visible = true;
            else
                checkBoxIsDelAll.Visible = false;
        }

        /// <summary>
        /// Keeps m_bIsDelAll in step with the checkbox and disables the number box while delete all
        /// is checked.
        /// </summary>
        void RefreshItems()
        {
            m_bIsDelAll = checkBoxIsDelAll.Checked;
            if (m_bIsDelAll)
            {
                txtNumNo.Enabled = false;
            }
            else
            {
                txtNumNo.Enabled = true;
            }
        }

        void checkBoxIsDelAll_CheckedChanged(object sender, EventArgs e)
        {
            RefreshItems();
        }

        void buttonOk_Click(object sender, EventArgs e)
        {
            m_bIsOk = true;
            DoDelOnScale();
            Close();
        }

        void buttonCancel_Click(object sender, EventArgs e)
        {
            m_bIsOk = false;
            Close();
        }

        void DoDelOnScale()
        {

            if (checkBoxIsDelAll.Checked)
            {
                m_nStartRecNo = 0;
                m_nEndRecNo = 0;
            }
            else
            {
                m_nStartRecNo = txtNumNo.NumValue;
                m_nEndRecNo = txtNumNo.NumValue;
            }


            SlpErrCode nErrCode = SlpErrCode.OK;
            int nReqId;

            nErrCode = m_SlpClient.SendCmdToScale(m_aScales, SlpScaleOp.slpScaleOpDelete, m_nTableId, m_nStartRecNo, m_nEndRecNo, out nReqId);

            // The progress dialog is shown only when the command was accepted; any other code ends
            // here with no message.
            if (nErrCode == SlpErrCode.OK)
            {
                using (ScaleCommsProgress f = new ScaleCommsProgress())
                {
                    f.m_nRequestId = nReqId;
                    f.m_SlpClient = m_SlpClient;
                    f.ShowDialog();
                }
            }
        }
    }
}
