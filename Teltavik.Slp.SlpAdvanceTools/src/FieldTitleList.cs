/*
 * A dialog for entering or changing the text of one numbered field title. Before ShowDialog, the
 * caller sets m_SlpClient, m_titlesType, m_nTitleNo and, when editing, m_strTitleText. On load the
 * form fills the number label and the text box from those fields. On OK, or on Yes at the save
 * prompt, it writes the number and text back into m_nTitleNo and m_strTitleText for the caller to
 * read.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

using Teltavik.Slp;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;


namespace Teltavik.Slp.SlpAdvanceTools
{
    /// <summary>
    /// Summary description for FieldTitleList.
    /// </summary>
    public class FieldTitleList : Teltavik.Slp.UI.WinControls.FormEx
	{
		private Teltavik.Slp.UI.WinControls.LabelTitleEx lblNum;
		private Teltavik.Slp.UI.WinControls.LabelTitleEx lblNo;
		private Teltavik.Slp.UI.WinControls.LabelTitleEx lblText;
		private System.Windows.Forms.TextBox txbText;
		private Teltavik.Slp.UI.WinControls.ButtonEx btnOK;
		private Teltavik.Slp.UI.WinControls.ButtonEx btnCancel;

		public System.Collections.ArrayList		aFieldTitles;
		public FieldTitle	m_titlesType;
		/// <summary>
		/// Holds the text box contents as they were at load time; Closing compares against it to
		/// detect unsaved edits.
		/// </summary>
		private string		m_sTitles = "";
		/// <summary>
		/// Set by both buttons so that Closing does not raise the save prompt for a close the user
		/// chose explicitly.
		/// </summary>
		private bool		m_bIsbuttonClose;
		public int			m_nTitleNo;
		public string		m_strTitleText;
		public SlpClient	m_SlpClient;
		private System.ComponentModel.Container components = null;

		public FieldTitleList()
		{
			InitializeComponent();
			ResourceManage.ChangeControlText(this.Controls);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FieldTitleList));
			this.lblNum = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.lblText = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.lblNo = new Teltavik.Slp.UI.WinControls.LabelTitleEx();
			this.txbText = new System.Windows.Forms.TextBox();
			this.btnOK = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.btnCancel = new Teltavik.Slp.UI.WinControls.ButtonEx();
			this.SuspendLayout();
			// 
			// lblNum
			// 
			this.lblNum.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblNum.Location = new System.Drawing.Point(20, 16);
			this.lblNum.Name = "lblNum";
			this.lblNum.Size = new System.Drawing.Size(53, 19);
			this.lblNum.TabIndex = 0;
			this.lblNum.Text = "No.";
			// 
			// lblText
			// 
			this.lblText.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblText.Location = new System.Drawing.Point(20, 50);
			this.lblText.Name = "lblText";
			this.lblText.Size = new System.Drawing.Size(53, 20);
			this.lblText.TabIndex = 1;
			this.lblText.Text = "Text";
			// 
			// lblNo
			// 
			this.lblNo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblNo.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblNo.Location = new System.Drawing.Point(80, 14);
			this.lblNo.Name = "lblNo";
			this.lblNo.Size = new System.Drawing.Size(59, 19);
			this.lblNo.TabIndex = 2;
			// 
			// txbText
			// 
			this.txbText.Location = new System.Drawing.Point(80, 48);
			this.txbText.Name = "txbText";
			this.txbText.Size = new System.Drawing.Size(302, 22);
			this.txbText.TabIndex = 3;
			this.txbText.KeyPress += new KeyPressEventHandler(this.onKeyPress);
			// 
			// btnOK
			// 
			this.btnOK.BackImage = null;
			this.btnOK.ButtonType = ButtonEx.ButtonTypes.OK;
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Image = ((System.Drawing.Image)(resources.GetObject("btnOK.Image")));
			this.btnOK.Location = new System.Drawing.Point(134, 90);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(62, 30);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = false;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.BackImage = null;
			this.btnCancel.ButtonType = ButtonEx.ButtonTypes.Cancel;
			this.btnCancel.Image = ((System.Drawing.Image)(resources.GetObject("btnCancel.Image")));
			this.btnCancel.Location = new System.Drawing.Point(202, 90);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(62, 30);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = false;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// FieldTitleList
			// 
			this.AcceptButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(416, 141);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.txbText);
			this.Controls.Add(this.lblNo);
			this.Controls.Add(this.lblText);
			this.Controls.Add(this.lblNum);
			this.Font = new System.Drawing.Font("Tahoma", 9F);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FieldTitleList";
			this.ShowInTaskbar = false;
			this.Text = "Edit Field Title";
			this.Load += new System.EventHandler(this.FieldTitleList_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FieldTitleList_Closing);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void FieldTitleList_Load(object sender, System.EventArgs e)
		{
			this.lblNum.Text = ResourceManage.GetString("lblNum");
			this.lblText.Text = ResourceManage.GetString("lblText");

			// If the field-title records can't be read, the handler returns before the controls
			// are filled and before the text snapshot is taken.
			if (m_SlpClient.GetAllRecords(SlpDataTableId.FieldTitles, null, out this.aFieldTitles) != SlpErrCode.OK)
				return;

			if (m_titlesType == FieldTitle.EditFieldTitle)
				InitEditTitles();
			if(m_titlesType == FieldTitle.NewFieldTitle)
				InitNewTitles();
			
			// The snapshot is taken after InitEditTitles so that the prefilled text in edit mode
			// does not count as a change.
			m_sTitles =	txbText.Text;			
			SlpUtils.ModifyFonts(txbText);
		}

		private void FieldTitleList_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Only a close that did not come from a button, with changed text, asks whether to
			// save. Cancel keeps the form open; No closes it without copying any values.
			if ( (m_sTitles != txbText.Text) && (!m_bIsbuttonClose))
			{
				DialogResult retVal = MessageBox.Show(ResourceManage.GetString("MsgSaveChanges"), SlpApp.theApp.sSoftName, MessageBoxButtons.YesNoCancel);

				if (retVal == DialogResult.Cancel)
				{
					e.Cancel = true;
				}
				else if (retVal == DialogResult.Yes)
				{
					// Yes mirrors btnOK_Click, reading the title number back from the label text.
					m_nTitleNo = Convert.ToInt32(this.lblNo.Text);
					m_strTitleText = this.txbText.Text;
					this.DialogResult = System.Windows.Forms.DialogResult.OK;
				}
			}
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// The designer gives btnOK DialogResult.OK, so the form closes with OK after this
			// handler has copied the values.
			m_bIsbuttonClose = true;
			m_nTitleNo = Convert.ToInt32(this.lblNo.Text);
			m_strTitleText = this.txbText.Text;
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			m_bIsbuttonClose = true;
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}

		private void InitNewTitles()
		{			
			// A new title shows only its number, and the text box starts empty.
			this.lblNo.Text = m_nTitleNo.ToString();
		}

		private void InitEditTitles()
		{
			this.lblNo.Text = m_nTitleNo.ToString();
			this.txbText.Text = m_strTitleText.ToString();
		}

		private void onKeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			SlpUtils.OnKeypress(sender, e);
		}
	}
}
