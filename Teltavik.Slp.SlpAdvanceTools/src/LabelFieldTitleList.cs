/*
 * A window that manages the ordered list of field-title strings in m_aFieldTitle through a
 * SelectionListControl. The control calls back into this form through delegates to fetch rows and
 * to add, edit, delete or close. Each title's number is its list position plus one. Because of
 * that, new titles are appended, edits replace in place, only the last title may be deleted, and
 * adding stops at 50. Every successful change sets m_bIsModified.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using Teltavik.Slp;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// Summary description for LabelFieldTitleList.
	/// </summary>
	public class LabelFieldTitleList : Teltavik.Slp.UI.WinControls.FormEx
	{
		private System.ComponentModel.Container components = null;
		private Teltavik.Slp.SlpClientTools.SelectionListControl selectionList;
		/// <summary>
		/// Position in this list defines each title's number (index 0 is title 1).
		/// </summary>
		public Teltavik.Slp.Setup.SlpArrayList m_aFieldTitle = new Teltavik.Slp.Setup.SlpArrayList();
		/// <summary>
		/// This text is passed to ResourceManage.GetString as the lookup key for the delete
		/// warning.
		/// </summary>
		private string sMessage = "You can only delete the final title in the list! (This is to ensure the sequence numbers for the titles remains unchanged.)";
		public SlpClient m_SlpClient;
		/// <summary>
		/// Set by add, edit and delete; nothing in this class ever clears it.
		/// </summary>
		public bool	m_bIsModified = false;

		public LabelFieldTitleList()
		{
			InitializeComponent();
			ResourceManage.ChangeControlText(this.Controls);

			// The single column matches the one string that GetItemData writes into aStrings[0].
			selectionList.m_aColumns.Add(new SelectionListCtrlColumn(100, ResourceManage.GetString("Field Text")));
			selectionList.GetItemData = new SelectionListControl.GetItemDataDelegate(GetItemData);	
            selectionList.DoAdd = new SelectionListControl.DoAddDelegate(DoAdd);
            selectionList.DoEdit = new SelectionListControl.DoEditDelegate(DoEdit);
            selectionList.DoDelete = new SelectionListControl.DoDeleteDelegate(DoDelete);
			selectionList.DoCancel = new SelectionListControl.DoCancelDelegate(DoClose); 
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
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LabelFieldTitleList));
		this.selectionList = new Teltavik.Slp.SlpClientTools.SelectionListControl();
		this.SuspendLayout();
		// 
		// selectionList
		// 
		this.selectionList.BackColor = System.Drawing.Color.WhiteSmoke;
		this.selectionList.DataTableId = SlpDataTableId.FieldTitles;
		this.selectionList.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
		this.selectionList.Location = new System.Drawing.Point(-1, 0);
		this.selectionList.Name = "selectionList";
		this.selectionList.Size = new System.Drawing.Size(393, 451);
		this.selectionList.TabIndex = 5;
		// 
		// LabelFieldTitleList
		// 
		this.ClientSize = new System.Drawing.Size(391, 452);
		this.Controls.Add(this.selectionList);
		this.Font = new System.Drawing.Font("Tahoma", 9F);
		this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		this.Name = "LabelFieldTitleList";
		this.ShowInTaskbar = false;
		this.Text = "LabelFieldTitleList";
		this.Load += new System.EventHandler(this.LabelFieldTitleList_Load);
		this.Closing += new System.ComponentModel.CancelEventHandler(this.LabelFieldTitleList_Closing);
		this.ResumeLayout(false);

		}
		#endregion

		private bool GetItemData(int nIdx, ref string[] aStrings, ref Object listViewItemTag)
		{			
			// Returning false for an index past the end tells the control there are no more rows.
			if (nIdx < m_aFieldTitle.Count)
			{
				aStrings[0] = this.m_aFieldTitle[nIdx].ToString();

				// Re-evaluated on every row fetched, so the Add button is disabled once the list
				// holds 50 titles or more.
				if ( m_aFieldTitle.Count >= 50 )
					selectionList.buttonAdd.Enabled = false;
				else
					selectionList.buttonAdd.Enabled = true;
			
				return true;
			}

			return false;
		}

		private bool DoAdd(ref int nIdx, ref bool bIsNew)
		{
			using (FieldTitleList dlg = new FieldTitleList())
			{
				dlg.m_SlpClient	= m_SlpClient;
				dlg.m_titlesType = FieldTitle.NewFieldTitle;
				// The proposed number follows the rows shown; for example, with 3 rows the new
				// title is number 4.
				dlg.m_nTitleNo = (this.selectionList.listItem.Items.Count + 1);

				if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return false;

				// The new title's index is its number minus one (4 becomes 3), which is where Add
				// places it at the end of the list.
				nIdx = dlg.m_nTitleNo - 1;
				this.m_aFieldTitle.Add(dlg.m_strTitleText);			
			}

			bIsNew = true;
			m_bIsModified = true;
			return true;
		}
		private bool DoEdit(ref int nIdx, ref bool bIsNew)
		{
			using (FieldTitleList dlg = new FieldTitleList())
			{
				dlg.m_SlpClient	= m_SlpClient;
				dlg.m_titlesType = FieldTitle.EditFieldTitle;
				dlg.m_strTitleText = this.m_aFieldTitle[nIdx].ToString();
				// The title number is shown one-based, while nIdx is zero-based.
				dlg.m_nTitleNo = (nIdx + 1);

				// Check the return value it is ok then only all other stuff
				if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return false;

				this.m_aFieldTitle[nIdx] = dlg.m_strTitleText;
			}

			bIsNew = false;
			m_bIsModified = true;
			return true;
		}

		private bool DoDelete(int nIdx)
		{
			if (nIdx >= m_aFieldTitle.Count)
				return false;

			// Deleting any title but the last would renumber every title after it, so the user is
			// warned instead and nothing is removed.
			if (nIdx != (m_aFieldTitle.Count - 1))
			{
				MessageBox.Show(ResourceManage.GetString(sMessage),  SlpApp.theApp.sSoftName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}

			m_aFieldTitle.RemoveAt(nIdx);
			m_bIsModified = true;

			return true;
		}

		private void DoClose()
		{
			this.Close();
		}

		private void LabelFieldTitleList_Load(object sender, System.EventArgs e)
		{
			selectionList.RefreshItems();
		}

		private void LabelFieldTitleList_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		
		}
	}
}
