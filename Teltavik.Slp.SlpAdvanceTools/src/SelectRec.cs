/*
 * Shows a small modal dialog that asks for one record number and, in delete mode, offers a "Delete
 * All" checkbox that disables the number box. The caller sets m_bIsDelMode, TitleText and
 * LabelText before showing the form, because the Load handler reads them once to build the window
 * text, label text and checkbox visibility. Clicking OK copies the entered number into SelectedRec
 * and sets m_bIsDelAll and m_bIsOk. Cancel only clears m_bIsOk. Callers read these public fields
 * after the form closes.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;

using Teltavik.Slp.AppLogic;
using Teltavik.Slp.UI;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpAdvanceTools
{
    public class SelectRec : FormEx
    {
        private ButtonEx buttonCancel;
        private ButtonEx buttonOk;
        public SlpClient m_SlpClient;
        private LabelTitleEx lblNo;
        private NumTextBoxCtrl txtNumNo;
        /// <summary>
        /// Read only in SelectRec_Load, so changing it after the form has loaded does not show or
        /// hide the checkbox.
        /// </summary>
        public bool m_bIsDelMode = false;
        private CheckBoxEx checkBoxIsDelAll;

        public bool m_bIsDelAll = false;
        public int m_nLabelNo;
        public int m_nMinLabelNo;
        public int m_nMaxLabelNo;
        /// <summary>
        /// SelectRec_Load replaces this value with ResourceManage.GetString of it, so any text set
        /// through TitleText must be in place before the form loads.
        /// </summary>
        private string m_sTitleText = "Specify Teltavik.Slp.UI.WinControls.LabelTitleEx Format Number";
        private string m_sLabelText = "Format No.";
        public SlpDataTableId m_nTableId = SlpDataTableId.SetupLabel;
        public bool m_bIsOk = false;
        /// <summary>
        /// Stays -1 until OK is clicked, and Cancel leaves it unchanged, so -1 means no number was
        /// accepted.
        /// </summary>
        private int m_nSelectedRecNo = -1;
        private System.ComponentModel.Container components = null;

        //
        // propertyes
        //

        public int SelectedRec
        {
            get { return m_nSelectedRecNo; }
        }

        public string TitleText
        {
            set { m_sTitleText = value; }
            get { return m_sTitleText; }
        }

        public string LabelText
        {
            set { m_sLabelText = value; }
            get { return m_sLabelText; }
        }

        //
        // constructor
        //
        public SelectRec()
        {

            InitializeComponent();

            // Runs after InitializeComponent because it walks the child controls that method
            // creates.
            ResourceManage.ChangeControlText(this.Controls);
        }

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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectRec));
            this.lblNo = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
            this.checkBoxIsDelAll = new Teltavik.Slp.UI.WinControls.CheckBoxEx();
            this.buttonCancel = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.buttonOk = new Teltavik.Slp.UI.WinControls.ButtonEx();
            this.txtNumNo = new Teltavik.Slp.SlpClientTools.NumTextBoxCtrl();
            this.SuspendLayout();
            // 
            // lblNo
            // 
            this.lblNo.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblNo.Location = new System.Drawing.Point(27, 62);
            this.lblNo.Name = "lblNo";
            this.lblNo.Size = new System.Drawing.Size(107, 19);
            this.lblNo.TabIndex = 0;
            this.lblNo.Text = "lblNo.";
            // 
            // checkBoxIsDelAll
            // 
            this.checkBoxIsDelAll.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkBoxIsDelAll.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.checkBoxIsDelAll.Location = new System.Drawing.Point(27, 23);
            this.checkBoxIsDelAll.Name = "checkBoxIsDelAll";
            this.checkBoxIsDelAll.Size = new System.Drawing.Size(126, 20);
            this.checkBoxIsDelAll.TabIndex = 1;
            this.checkBoxIsDelAll.Text = "Delete All";
            this.checkBoxIsDelAll.CheckedChanged += new System.EventHandler(this.checkBoxIsDelAll_CheckedChanged);
            // 
            // buttonCancel
            // 
            this.buttonCancel.BackImage = null;
            this.buttonCancel.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Cancel;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Image")));
            this.buttonCancel.Location = new System.Drawing.Point(162, 117);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(62, 30);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOk
            // 
            this.buttonOk.BackImage = null;
            this.buttonOk.ButtonType = Teltavik.Slp.UI.WinControls.ButtonEx.ButtonTypes.Ok;
            this.buttonOk.Image = ((System.Drawing.Image)(resources.GetObject("buttonOk.Image")));
            this.buttonOk.Location = new System.Drawing.Point(94, 117);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(62, 30);
            this.buttonOk.TabIndex = 2;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = false;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // txtNumNo
            // 
            this.txtNumNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.txtNumNo.Location = new System.Drawing.Point(138, 61);
            this.txtNumNo.Name = "txtNumNo";
            this.txtNumNo.Size = new System.Drawing.Size(111, 22);
            this.txtNumNo.TabIndex = 4;
            // 
            // SelectRec
            // 
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(319, 180);
            this.Controls.Add(this.txtNumNo);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.checkBoxIsDelAll);
            this.Controls.Add(this.lblNo);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SelectRec";
            this.ShowInTaskbar = false;
            this.Text = "SelectRec";
            this.Load += new System.EventHandler(this.SelectRec_Load);
            this.ResumeLayout(false);

        }

        //
        // form load
        //

        private void SelectRec_Load(object sender, EventArgs e)
        {
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;

            // set resource text
            m_sTitleText = ResourceManage.GetString(m_sTitleText);
            m_sLabelText = ResourceManage.GetString(m_sLabelText);
            this.Text = m_sTitleText;
            lblNo.Text = m_sLabelText;

            // The checkbox can still be checked while hidden only if code sets it; RefreshItems
            // reads Checked either way.
            if (m_bIsDelMode == true)
            {
                checkBoxIsDelAll.Visible = true;
            }
            else
            {
                checkBoxIsDelAll.Visible = false;
            }

            // Sets the number box's enabled state from the checkbox's current state, before the
            // user changes anything.
            RefreshItems();
        }

        private void RefreshItems()
        {
            // Keeps m_bIsDelAll in step with the checkbox on every change, not only when OK is
            // clicked.
            m_bIsDelAll = checkBoxIsDelAll.Checked;
            if (m_bIsDelAll == true)
            {
                txtNumNo.Enabled = false;
            }
            else
            {
                txtNumNo.Enabled = true;
            }
        }

        private void checkBoxIsDelAll_CheckedChanged(object sender, EventArgs e)
        {
            RefreshItems();
        }

        //
        // Buttons
        //
        private void buttonOk_Click(object sender, EventArgs e)
        {
            m_bIsOk = true;
            // The number is read even when Delete All is checked and the box is disabled, so a
            // caller should test m_bIsDelAll before using SelectedRec.
            m_nSelectedRecNo = this.txtNumNo.NumValue;
            if (checkBoxIsDelAll.Checked == true)
            {
                m_bIsDelAll = true;
            }
            else
            {
                m_bIsDelAll = false;
            }
            // The OK button has no DialogResult assigned, so callers tell OK from Cancel through
            // m_bIsOk.
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            m_bIsOk = false;
            this.Close();
        }
    }
}
